/*
 * Shows one helper candidate: nickname, rank, attack type, stat gauge and a unit slot created at
 * runtime from a prefab. Assigning userFriend stores the friend record and calls ApplyData, which
 * fills the widgets. ApplyData calls Awake itself when the slot does not exist yet, so the setter
 * works even before Unity has awakened the object. Clicks on the item or its slot both go to
 * onClick, while a long press on the slot plays a touch sound and opens the unit detail.
 */
using UnityEngine;

public class UIHelperUnit : MonoBehaviour
{
	public const string PrefabHelperUnit				= "prefabs/GNBSingle/ui_helper_unit";

	UILabel ui_nickname;
	UILabel ui_rank;
	UISprite ui_attack_type;
	UILabel ui_friend_type;
	UILabel ui_friend_point;

	UIUnitSlot unitSlot;
	UIMainStatGage ui_stat_gage;

	public System.Action<UIHelperUnit> onClick;

	ApiUserFriend userFriendData;

	public ApiUserFriend userFriend 
	{
		get { return userFriendData; }
		set 
		{ 
			userFriendData = value; 
			ApplyData(); 
		}
	}

	public UserCharacter userCharacter { get { return unitSlot.userCharacter; } }

	void Awake()
	{
		Transform trans = transform;
		
		ui_nickname		= trans.FindChild( "ui_nickname" ).GetComponent< UILabel >();
		ui_rank			= trans.FindChild( "ui_rank" ).GetComponent< UILabel >();
		ui_stat_gage	= trans.FindChild( "ui_stat_gage" ).GetComponent< UIMainStatGage >();
		ui_stat_gage.InitUI();
		ui_attack_type	= trans.FindChild( "ui_attack_type" ).GetComponent< UISprite >();
        ui_friend_type  = trans.FindChild("ui_friend_type").GetComponent<UILabel>();
        ui_friend_point = trans.FindChild("ui_friend_point").GetComponent<UILabel>();
		
		// This guard stops a second Awake from adding another slot, whether Unity's Awake runs
		// after ApplyData already called it or the other way round. The child lookups and InitUI
		// above still run each time.
		if (unitSlot == null)
		{
			GameObject prefabUnitSlot = ResourceHelper.LoadPrefab( "prefabs/Unit/ui_unit_slot" );
			unitSlot = NGUITools.AddChild(gameObject, prefabUnitSlot).GetComponent<UIUnitSlot>();
			unitSlot.name = prefabUnitSlot.name;
            unitSlot.transRoot.localPosition = new Vector3(-220.0f, 20.0f);
			unitSlot.infoType = UIUnitSlot.InfoType.Level;
			unitSlot.onClick = OnClickUnitSlot;

			// Adds UIDragScrollView only when the slot prefab does not already carry one, so the
			// component is never duplicated.
			if (unitSlot.GetComponent<UIDragScrollView>() == null)
				unitSlot.gameObject.AddComponent<UIDragScrollView>();
        }
	}

	void Start()
	{
		ui_stat_gage.IsVisibleGageMax = true;
		ui_stat_gage.IsVisibleGageAfter = false;
	}

	void ApplyData()
	{
		if ( unitSlot == null )
		{
			Awake();
		}

		// With no friend, the slot and gauge are cleared, but the nickname, rank, attack type and
		// point labels keep their previous text.
		if (userFriendData == null)
		{
			unitSlot.SetUserCharacter(null, true);
			ui_stat_gage.SetUserCharacter(null, false);
			return;
		}

		DataManager dataMgr = DataManager.Instance;

		unitSlot.SetUserCharacter(userFriendData.userCharacter, true);
		unitSlot.onLongClick = OnClickUnitDetail;
		ui_stat_gage.SetUserCharacter(userFriendData.userCharacter, true);

		ui_nickname.text	= userFriendData.nickname;
        ui_rank.text        = string.Format( "[00BEF2]Rank[-] {0}", userFriendData.user_level  );
		// The attack type is read back from the slot, so SetUserCharacter above must run first.
		ui_attack_type.spriteName = unitSlot.userCharacter.GetAttackTypeImgName();

        // Only friends with Complete status get the friend point value and the friend label. Every
        // other status is shown as recommended, with the recommend point value from the app
        // config.
        if (userFriendData.status == FriendStatus.Complete)
        {
            ui_friend_point.text = string.Format("[FF4E00]{0}[-] [00BEF2]FP[-]", AppManager.Instance.appConfig.help_friend_point);
            ui_friend_type.text = string.Format("[b][i]{0}", dataMgr.GetGameText("helper_type_friend"));
        }
        else
        {
            ui_friend_point.text = string.Format("{0} [00BEF2]FP[-]", AppManager.Instance.appConfig.help_recommend_point);
            ui_friend_type.text = string.Format("[b][i]{0}", dataMgr.GetGameText("helper_type_recommend"));
        }
	}
	
	void OnClick()
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	void OnClickUnitSlot(UIUnitSlot item)
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	void OnClickUnitDetail(UIUnitSlot item)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		item.ShowUnitDetail(false);
	}
}
