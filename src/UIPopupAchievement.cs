/*
 * Shows one achievement, regular or weekly, with its title, text, reward and a button layout that
 * depends on its state. The caller pushes the popup, then sets AchieveData or AchieveWeeklyData
 * and the CHECK_WEEKLY and COMPLETE flags before Start runs. Awake caches the child widgets, and
 * Start reads CHECK_WEEKLY to pick which record fills them. Both fill paths use SetRewardData for
 * the reward icon, name and count, then rearrange btn_ok and btn_cancel.
 */
using UnityEngine;

public class UIPopupAchievement : UIPopupBase
{
	// 프리팹
	GameObject UnitSlotPrefab;
	
	// 업적 정보
	ApiAchieveData achieveData;
	ApiAchieveWeeklyData achieveWeeklyData;
	public bool CHECK_WEEKLY = false;
	public bool COMPLETE = false;
	
	// 업적 아이템 보상
	UISprite rewardItemIcon;
	UILabel rewardItemName;
	UILabel rewardItemCount;
	
	// 업적 정보 위젯
	UILabel title;
	UILabel text;
	
	#region property
	/// <summary>
	/// Write-only: it must be assigned before Start, which reads the field without a null check.
	/// </summary>
	public ApiAchieveData AchieveData
	{ set { this.achieveData = value; } }
	public ApiAchieveWeeklyData AchieveWeeklyData
	{ set { this.achieveWeeklyData = value; } }
	#endregion

	#region override
	// Use this for initialization
	void Awake () {

		Transform t = transform;
		
		title = t.FindChild("title").GetComponent<UILabel>();		
		text = t.FindChild("text").GetComponent<UILabel>();
		
		rewardItemIcon = t.FindChild("reward").GetComponent<UISprite>();
		rewardItemName = rewardItemIcon.transform.FindChild("item_name").GetComponent<UILabel>();
		rewardItemCount = rewardItemIcon.transform.FindChild("item_count").GetComponent<UILabel>();
		// Loaded once here, but SetRewardData instantiates it only for character rewards.
		UnitSlotPrefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		
        // Both buttons play the touch sound on click through OnClickBtnSound.
        FGEventListener.Get(t.FindChild("btn_ok").gameObject).onClick = OnClickBtnSound;
        FGEventListener.Get(t.FindChild("btn_cancel").gameObject).onClick = OnClickBtnSound;
	}

    void OnClickBtnSound()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }
	
	// Use this for initialization
	void Start () {
		// The flag picks which record fills the widgets, and only the regular path checks
		// COMPLETE.
		if( CHECK_WEEKLY ) {
			SetAchieveWeeklyData();
		}
		else {
			SetAchieveData();
		}
	}
	#endregion

	#region main
	void SetAchieveData()
	{
		title.text = achieveData.subject;
		text.text = achieveData.content;
		// Only the first reward entry is shown, so reward must hold at least one element.
		SetRewardData( (int)achieveData.reward[0].Reward , achieveData.reward[0].Count );
		
		// For a completed achievement, ok moves to x 0, y -209 and cancel is hidden, so a single
		// centred button remains.
		if( COMPLETE ) {
			transform.FindChild("btn_ok").localPosition = new Vector3(0,-209);
			transform.FindChild("btn_cancel").gameObject.SetActive(false);
		}
		else {
			// Achieved but not yet completed: ok keeps its place and is relabelled with the
			// receive text.
			if( achieveData.is_achieve ) {
				transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("text_receive");
			}
			else {
				// An achievement with no link (location type 0) hides ok and centres cancel at y
				// -209. Other location types turn ok into a challenge button with the friend sprite.
				if( achieveData.location_type == 0 ) {
					transform.FindChild("btn_ok").gameObject.SetActive(false);
						transform.FindChild("btn_cancel").localPosition = new Vector3(0,-209);
				}
				else {
					transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("now_challenge");
					transform.FindChild("btn_ok").GetComponent<UISprite>().spriteName = "btn_friend";
				}
			}
		}
	}

	/// <summary>
	/// Follows the same layout rules as SetAchieveData but has no COMPLETE branch, and the weekly
	/// record holds one reward type and value instead of an array.
	/// </summary>
	void SetAchieveWeeklyData()
	{
		title.text = achieveWeeklyData.subject;
		text.text = achieveWeeklyData.content;
		SetRewardData( (int)achieveWeeklyData.reward , achieveWeeklyData.reward_value );
		
		if( achieveWeeklyData.is_achieve ) {
			transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("text_receive");
		}
		else {
			if( achieveWeeklyData.location_type == 0 ) {
				transform.FindChild("btn_ok").gameObject.SetActive(false);
					transform.FindChild("btn_cancel").localPosition = new Vector3(0,-209);
			}
			else {
				transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("now_challenge");
				transform.FindChild("btn_ok").GetComponent<UISprite>().spriteName = "btn_friend";
			}
		}
	}

	/// <summary>
	/// Maps the reward to a currency sprite and label, and treats any other value as a character
	/// id. For example, a value that is not CRYSTAL, FRIENDPOINT, GOLD or AP loads that exported
	/// character, adds a unit slot prefab instance under the icon and uses the character's name as
	/// the label.
	/// </summary>
	void SetRewardData( int reward , int count )
	{
		switch( (RewardType)reward ) {
		case RewardType.CRYSTAL: {
			rewardItemIcon.spriteName = "icon_crystal";
			rewardItemName.text = Singleton<DataManager>.Instance.GetGameText("crystal");
			} break;
		case RewardType.FRIENDPOINT: {
			rewardItemIcon.spriteName = "icon_f-point";
			rewardItemName.text = Singleton<DataManager>.Instance.GetGameText("friend_point");
			} break;
		case RewardType.GOLD: {
			rewardItemIcon.spriteName = "icon_gold_l";
			rewardItemName.text = Singleton<DataManager>.Instance.GetGameText("gold");
			} break;
		case RewardType.AP: {
			rewardItemIcon.spriteName = "icon_ap";
			rewardItemName.text = "AP";
			} break;
		default : {
			ExCharacterData exchar = Singleton<DataManager>.Instance.GetExportCharacter(reward);
			UIUnitSlot unit = NGUITools.AddChild(rewardItemIcon.gameObject,UnitSlotPrefab).GetComponent<UIUnitSlot>();
			unit.infoType = UIUnitSlot.InfoType.None;
			unit.SetUserCharacter(new UserCharacter(exchar), true);
			rewardItemName.text = exchar.name;
			} break;
			}
			// Resizes the icon to its sprite's native size after the sprite name changes; a count
			// of 3 is shown as x3.
			rewardItemIcon.MakePixelPerfect();
			rewardItemCount.text = string.Format("x{0}",count);
	}
	#endregion
}
