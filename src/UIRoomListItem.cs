/*
 * Renders one multiplayer room in a room list. It shows the owner's unit, the stage boss as
 * target, the area, chapter and stage names, the player count and, when the owner is in the friend
 * list, a friend point bar. Awake caches the child widgets and builds the unit slot from a prefab.
 * SetApiMultiRoomListInfo then fills everything from one ApiMultiRoomListInfo, treating a room
 * whose owner unit cannot be resolved as empty. Clicks on the item or its slot both reach onClick
 * with this item.
 */
using UnityEngine;

public class UIRoomListItem : MonoBehaviour 
{
	public const string PrefabItem						= "prefabs/GNBMulti/ui_roomlist_item";

	UIUnitSlot ui_unit_slot;
	UILabel ui_user_name;
	UILabel ui_act_name;
	UILabel ui_quest_name;
	UILabel ui_stage_name;
	UILabel ui_acount_num;
	UITexture ui_target_icon;
	UISprite ui_target_element;
	GameObject ui_target_empty;
	Transform trans_emblem;
	GameObject ui_friend_point;
	
	ApiMultiRoomListInfo multiRoomInfo;
	
	public System.Action<UIRoomListItem> onClick;
	
	public ApiMultiRoomListInfo multiRoomListInfo 
	{ 
		get { return multiRoomInfo; }
	}
	
	public UserCharacter userCharacter { get { return ui_unit_slot.userCharacter; } }
	
	void Awake()
	{
		Transform trans = transform;
		
		ui_user_name = trans.FindChild( "ui_user_name" ).GetComponent<UILabel>();
		ui_act_name = trans.FindChild( "ui_act_name" ).GetComponent<UILabel>();
		ui_quest_name = trans.FindChild( "ui_quest_name" ).GetComponent<UILabel>();
		ui_stage_name = trans.FindChild( "ui_stage_name" ).GetComponent<UILabel>();
        ui_acount_num = trans.FindChild("ui_acount_num").GetComponent<UILabel>();
        trans_emblem = trans.FindChild( "ui_emblem" );
		ui_friend_point = trans.FindChild("ui_friend_point").gameObject;
		
		// The slot is placed at a fixed offset and gets a UIUnitSlot added with AddComponent. Its
		// click is routed through OnClickUnitSlot, so item and slot clicks behave the same.
		GameObject ui_unitslot = NGUITools.AddChild( gameObject, ResourceHelper.LoadPrefab( "prefabs/Unit/ui_unit_slot" ) );
		ui_unitslot.transform.localPosition = new Vector3(-228.0f, -126.0f, 0);
		ui_unit_slot = ui_unitslot.AddComponent<UIUnitSlot>();
		ui_unit_slot.onClick = OnClickUnitSlot;
		ui_unit_slot.infoType = UIUnitSlot.InfoType.None;
		
		ui_target_icon = trans.FindChild("ui_target/icon").GetComponent<UITexture>();
		ui_target_element = trans.FindChild("ui_target/element").GetComponent<UISprite>();
		ui_target_empty = trans.FindChild("ui_target/empty").gameObject;
	}

	void OnClick()
	{
		// The item-level click reuses the slot handler, passing the cached slot.
		OnClickUnitSlot(ui_unit_slot);
	}

	void OnClickUnitSlot(UIUnitSlot item)
	{
		if (onClick != null)
		{
			onClick(this);
		}
	}

	public void SetApiMultiRoomListInfo(ApiMultiRoomListInfo roomListInfo)
	{
		multiRoomInfo = roomListInfo;
        DataManager dataMgr = DataManager.Instance;

		// uc stays null when the room is null or the owner's unit index has no character data.
		// That null selects the empty-room branch below.
		UserCharacter uc = null;
		if (multiRoomInfo != null)
		{
			ExCharacterData cd = dataMgr.GetExportCharacter(multiRoomInfo.owner_unit_table_index);
			if (cd != null)
			{
				uc = new UserCharacter( cd );
			}
		}
		
		ui_unit_slot.SetUserCharacter(uc, true);
		
		// The target section depends only on the stage, not on uc. A boss id of 0 means no boss
		// and shows the empty placeholder instead of icon and element.
		ExStageData stageData = roomListInfo != null ? dataMgr.GetStageDataById(roomListInfo.stage_id) : null;
		if (stageData != null && stageData.boss_unit_id != 0)
		{
			ExCharacterData bosschar = dataMgr.GetExportCharacter(stageData.boss_unit_id);

			ui_target_icon.enabled = true;
			ui_target_icon.mainTexture = ResourceHelper.LoadCharacterIcon(bosschar.resourceData.resIcon);
		
			ui_target_element.enabled = true;
			ui_target_element.spriteName = SpriteNameHelper.GetElementName(bosschar.element);
			ui_target_empty.SetActive(false);
		}
		else
		{
			ui_target_icon.enabled = false;
			ui_target_element.enabled = false;
			ui_target_empty.SetActive(true);
		}
		
		// In the empty state all name labels are cleared and the count reads 0/4, with "/4"
		// coloured by the [4DDCFE] tag. The friend point object is left as it was.
		if (uc == null)
		{
			//room empty state
			ui_user_name.text = null;
			ui_act_name.text = null;
			ui_quest_name.text = null;
			ui_stage_name.text = null;
            ui_acount_num.text = string.Format("{0}[4DDCFE]/4[-]", 0 );
		}
		else
		{
			ui_user_name.text = multiRoomInfo.owner_nickname;
            int pcount = multiRoomInfo.GetPlayerCount();
            // Four is treated as the room capacity: 4 players shows "Full", while for example 2
            // shows "2/4".
            if (pcount == 4)
            {
                ui_acount_num.text = "Full";
            }
            else
            {
                ui_acount_num.text = string.Format("{0}[4DDCFE]/4[-]", pcount);
            }

			ExStageData stage = dataMgr.GetStageDataById( multiRoomInfo.stage_id );
			if (stage != null)
			{
                // Names longer than 11 characters are cut to their first 10 plus "...". A
                // 12-character name becomes 10 characters and an ellipsis, while an 11-character
                // name is shown whole.
                if (stage.name.Length > 11)
                {
                    ui_stage_name.text = string.Format("{0}...", stage.name.Substring(0, 10));
                }
                else
                {
                    ui_stage_name.text = stage.name;
                }

				// The quest label comes from the stage's chapter, looked up by chapterId; without
				// chapter data it is cleared.
				ExChapterData chapter = dataMgr.GetChapterDataById(stage.chapterId);
				if (chapter != null)
				{
                    if (chapter.name.Length > 11)
                    {
                        ui_quest_name.text = string.Format("{0}...", chapter.name.Substring(0, 10));
                    }
                    else
                    {
                        ui_quest_name.text = chapter.name;
                    }
                }
                else
                {
                    ui_quest_name.text = null;
                }

                // The act label comes from the stage's area, looked up separately from the
                // chapter, so either one can be missing on its own.
                ExAreaData area = dataMgr.GetAreaDataById( stage.AreaID );

                if (area != null)
				{
                    if (area.name.Length > 11)
                    {
                        ui_act_name.text = string.Format("{0}...", area.name.Substring(0, 10));
                    }
                    else
                    {
                        ui_act_name.text = area.name;
                    }
                }
                else
                {
                    ui_act_name.text = null;
                }
			}
			else
			{
                // Without stage data, all three location labels are cleared.
                ui_act_name.text = null;
                ui_stage_name.text = null;
                ui_quest_name.text = null;
			}

            // The bar appears only when the room owner is in the local friend list. rspoint is
            // divided by 100, so 50 fills half the bar and 100 fills all of it.
            ApiUserFriend userFriend = dataMgr.GetUserFriend(multiRoomInfo.roomowner_oid);
            if (userFriend != null)
            {
                ui_friend_point.SetActive(true);
                UIProgressBar fp_bar = ui_friend_point.GetComponent<UIProgressBar>();
                fp_bar.value = userFriend.rspoint / 100.0f;
            }
            else
            {
                ui_friend_point.SetActive(false);
            }
        }
	}

    void SetAcountNumber()
    {
    }
}
