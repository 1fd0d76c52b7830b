/*
 * Shows one player seat in a multiplayer room: turn number, unit slot, name, level and, for player
 * one, a team emblem. SetRoomCharacter switches between three views: an empty seat, a leader view
 * of characterUnit1 and a sub view of characterUnit2. Empty and sub seats run a waiting-dots
 * animation, which each call stops before deciding whether to restart it. The emblem is loaded
 * only inside SetRoomCharacter, and only when the turn number is already 1, so SetTurnNumber must
 * come first for it to appear. Tapping or long-pressing the unit slot opens the unit detail.
 */
using UnityEngine;
using System.Collections;

public class UIRoomPlayerItem : MonoBehaviour 
{
	public const string PrefabItem						= "prefabs/GNBMulti/ui_room_player_item";

	public System.Action<UIRoomPlayerItem> onClick;

	UIUnitSlot ui_unit_slot;
	UILabel ui_turn;
	UILabel ui_name;
	UILabel ui_level;
	/// <summary>
	/// Colour read from the level label in Awake. It is restored for leader seats after a sub seat
	/// has recoloured the label.
	/// </summary>
	Color level_color;
	Transform trans_emblem;
	GameObject ui_emblem_empty;
	UITexture ui_emblem_icon;
	GameObject ui_unit_empty;
	UILabel ui_wait_text;
	/// <summary>
	/// Dots under the waiting bar, in child order. The array stays null when the bar is missing or
	/// has no children, which makes the animation do nothing.
	/// </summary>
	Transform[] trans_wait_dot;

	int turn_number;

	MultiRoomCharacter roomCharacterData;

	public MultiRoomCharacter roomCharacter { get { return roomCharacterData; } }

	public UserCharacter userCharacter { get { return ui_unit_slot.userCharacter; } }

	void Awake()
	{
		Transform trans = transform;

		ui_turn							= trans.FindChild("ui_turn").GetComponent<UILabel>();
		ui_name							= trans.FindChild("ui_name").GetComponent<UILabel>();
		ui_level						= trans.FindChild("ui_level").GetComponent<UILabel>();
		level_color 					= ui_level.color;
		trans_emblem 					= trans.FindChild( "ui_emblem" );
		ui_emblem_empty 				= trans_emblem.FindChild( "empty" ).gameObject;
		ui_emblem_icon 					= trans_emblem.FindChild( "icon" ).GetComponent<UITexture>();
		ui_unit_empty					= trans.FindChild("ui_unit_empty").gameObject;
		ui_wait_text					= trans.FindChild("ui_wait_text").GetComponent<UILabel>();

		Transform wait_bar = trans.FindChild("ui_wait_text/ui_waiting_bar");
		if (wait_bar != null && wait_bar.childCount > 0)
		{
			trans_wait_dot = new Transform[ wait_bar.childCount ];
			for (int i=0; i<wait_bar.childCount; i++)
			{
				trans_wait_dot[i] = wait_bar.GetChild(i);
			}
		}
		
		GameObject ui_unitslot = NGUITools.AddChild( gameObject, ResourceHelper.LoadPrefab( "prefabs/Unit/ui_unit_slot" ) );
		ui_unitslot.transform.localPosition = new Vector3(-226.0f, 0.0f);
        ui_unitslot.transform.localScale = new Vector3(0.9f, 0.9f);
        ui_unit_slot = ui_unitslot.GetComponent<UIUnitSlot>();
		// Tap and long press both open the detail popup with a touch sound.
		ui_unit_slot.onClick = PopupDetail;
		ui_unit_slot.onLongClick = PopupDetail;
		ui_unit_slot.infoType = UIUnitSlot.InfoType.None;

		// The seat starts empty. turn_number is still 0 here, so no emblem is loaded.
		SetRoomCharacter(null);
	}

	void PopupDetail( UIUnitSlot item )
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		item.ShowUnitDetail(false);
	}

	public void SetRoomCharacter( MultiRoomCharacter _roomCharacter, bool leaderUsed = true )
	{
		// Stops any running waiting animation first, so repeated calls never leave two coroutines
		// moving the same dots.
		StopAllCoroutines();

		roomCharacterData = _roomCharacter;

		if ( roomCharacterData == null )
		{
			// Room is empty state
			ui_unit_slot.SetUserCharacter(null, true);
			ui_unit_empty.SetActive(true);
			ui_wait_text.gameObject.SetActive(true);
			ui_unit_slot.gameObject.SetActive(false);
			ui_name.gameObject.SetActive(false);
			ui_level.gameObject.SetActive(false);

			StartCoroutine(PlayWaitingBarProgress());
		}
		else
		{
			ui_unit_empty.SetActive(false);
			ui_unit_slot.gameObject.SetActive(true);
			// With leaderUsed, the main unit is shown with the slot enabled and the player's name.
			// Otherwise the second unit is shown with the slot disabled, the waiting text on, no
			// name, and the level in a blue tint.
			if (leaderUsed)
			{
				//Main
				ui_unit_slot.isSlotEnabled = true;
				ui_unit_slot.SetUserCharacter(roomCharacterData.characterUnit1, true);
				ui_wait_text.gameObject.SetActive(false);
				ui_name.gameObject.SetActive(true);
				ui_level.gameObject.SetActive(true);
				ui_name.text = roomCharacterData.roomPlayer.RoomPlayer_Nickname;
				// userCharacter reads back the unit just given to the slot, so the level matches
				// the unit on screen.
				ui_level.text = string.Format("{0}", userCharacter.level );
				ui_level.color = level_color;
			}
			else
			{
				//Sub
				ui_unit_slot.isSlotEnabled = false;
				ui_unit_slot.SetUserCharacter(roomCharacterData.characterUnit2, true);
				ui_wait_text.gameObject.SetActive(true);
				ui_name.gameObject.SetActive(false);
				ui_level.gameObject.SetActive(true);
				ui_level.text = string.Format("{0}", userCharacter.level );
				ui_level.color = new Color(  0x1d / 255.0f, 0x83 / 255.0f, 0xa1 / 255.0f);

				StartCoroutine(PlayWaitingBarProgress());
			}
		}

		SetEmblemIcon();
	}

	void SetEmblemIcon()
	{
		// The emblem is only ever set here, never hidden or cleared. With no character or no
		// emblem data, the previous icon state stays.
		if (turn_number == 1)
		{
			if (userCharacter != null)
			{
				ExEmblemData eed = DataManager.Instance.GetEmblemDataByTeamId(userCharacter.teamId, userCharacter.grade);
				if (eed != null)
				{
					ui_emblem_empty.SetActive(false);
					ui_emblem_icon.gameObject.SetActive(true);
					ui_emblem_icon.mainTexture = ResourceHelper.LoadEmblemImage(eed.resource);
				}
			}
		}
	}
	
	public void SetTurnNumber( int number )
	{
		turn_number = number;
		// For example, 2 gives "2P". Turn 1 shows the emblem holder and a green badge; every other
		// number hides the holder and uses a grey-blue badge.
		ui_turn.text = string.Format("{0}P", turn_number );

		if (turn_number == 1)
		{
			trans_emblem.gameObject.SetActive(true);
			ui_turn.GetComponentInChildren<UISprite>().color = new Color(168/255f, 1f, 0f);
		}
		else
		{
			trans_emblem.gameObject.SetActive(false);
			ui_turn.GetComponentInChildren<UISprite>().color = new Color(0x63 / 255.0f, 0x73 / 255.0f, 0x8a / 255.0f );
		}
    }

	/// <summary>
	/// Every 0.5 s each dot moves to the next dot's position and the last takes the first dot's old
	/// position. With dots at A, B and C, one step puts them at B, C and A. The loop never ends by
	/// itself; it stops via StopAllCoroutines in SetRoomCharacter or when the GameObject is
	/// deactivated.
	/// </summary>
	IEnumerator PlayWaitingBarProgress()
	{
		if (trans_wait_dot != null)
		{
			while (true)
			{
				yield return new WaitForSeconds(0.5f);

				int i=0;
				Vector3 startPos = trans_wait_dot[i].localPosition;
				for (i=0; i<trans_wait_dot.Length-1; i++)
				{
					trans_wait_dot[i].localPosition = trans_wait_dot[i+1].localPosition;
				}
				trans_wait_dot[i].localPosition = startPos;
			}
		}
	}
}
