using System;
using System.Collections.Generic;
using SocketCommon;
using UnityEngine;

/// <summary>
/// The multiplayer waiting room: makes the room (host) or enters the room joined from the list
/// (guest) on the room server, shows the four unit slots of the players in it, and starts the game
/// for everyone when the host taps start.
/// </summary>
public class UIMultiRoomWaiting : UIGNBLayer
{
	UIRoomPlayerItem[] ui_players = new UIRoomPlayerItem[4];
	GameObject btn_start;
	int playerCount;

	DataManager dataManager;
	ApiManager apiManager;
	GameSocketManager socketManager;

	bool IsRoomMaker
	{
		get { return dataManager.SelectedPlayMode == GamePlayMode.MultiMode; }
	}

	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		apiManager = Singleton<ApiManager>.Instance;
		socketManager = Singleton<GameSocketManager>.Instance;

		Transform tr = transform;
		GameObject ui_player_list = tr.FindChild("ui_player_list").gameObject;
		GameObject prefab_item = ResourceHelper.LoadPrefab(UIRoomPlayerItem.PrefabItem);
		for (int i = 0; i < ui_players.Length; i++)
		{
			GameObject item = NGUITools.AddChild(ui_player_list, prefab_item);
			item.transform.localPosition = new Vector3(0f, -120f * i);
			ui_players[i] = item.GetComponent<UIRoomPlayerItem>();
			ui_players[i].SetTurnNumber(i + 1);
		}

		btn_start = tr.FindChild("btn_start").gameObject;
		FGEventListener.Get(btn_start).onClick = OnClickButtonStart;
		// Only the player who made the room starts the game.
		btn_start.SetActive(IsRoomMaker);

		socketManager.AddPacketHandler(OnEventPacketHandler);
	}

	void Start()
	{
		if (IsRoomMaker)
		{
			CreateRoom();
		}
		else
		{
			socketManager.RoomEnter(false);
		}
	}

	void OnDestroy()
	{
		socketManager.RemovePacketHandler(OnEventPacketHandler);
	}

	/// <summary>
	/// Leaving the room any way but the game start closes the connection, which takes the player
	/// out of the room.
	/// </summary>
	public override void OnGNBLayerChange(Action<bool> onComplete)
	{
		socketManager.SocketClose();
		onComplete(true);
	}

	public override UIGNBLayer OnGNBLayerBack()
	{
		socketManager.SocketClose();
		return base.OnGNBLayerBack();
	}

	void CreateRoom()
	{
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiMultiRoomCreate(dataManager.multiRoomSetting.GetPasswordNumber(), result =>
		{
			apiManager.ShowProgress = false;

			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, popupBase => OnGNBLayerBack());
				return;
			}

			if (result.isSuccess)
			{
				socketManager.RoomEnter(true);
			}
		}));
	}

	void OnEventPacketHandler(PacketBase pb)
	{
		if (pb.cmdCode == CMDCodeDefine.CMDCode_RoomJoin_Ack)
		{
			SetRoomPlayers(((RoomJoin_Ack)pb).mgrs.PlayerList);
		}
		else if (pb.cmdCode == CMDCodeDefine.CMDCode_RoomJsonData_Ack)
		{
			RoomJson roomJson = new RoomJson(((RoomJsonData_Ack)pb).jsonData);
			if (roomJson.type == RoomJsonDataType.RoomJsonData_EnterLoadingScene)
			{
				LoadGame();
			}
		}
		else if (pb.cmdCode == CMDCodeDefine.CMDCode_Error || pb.cmdCode == CMDCodeDefine.CMDCode_Logout_Ack ||
			(pb.cmdCode == CMDCodeDefine.CMDCode_RoomOut_Ack && ((RoomOut_Ack)pb).playeroid == socketManager.HostUserOid))
		{
			ShowRoomClosed();
		}
	}

	/// <summary>
	/// Each player's leader takes a slot in room order; the slots left over show the players'
	/// second units in the same order, and the rest wait for players.
	/// </summary>
	void SetRoomPlayers(MultiGameRoomPlayerStruct[] players)
	{
		List<MultiRoomCharacter> characters = new List<MultiRoomCharacter>();
		if (players != null)
		{
			for (int i = 0; i < players.Length; i++)
			{
				if (players[i] != null && players[i].RoomPlayer_oid > 0)
				{
					characters.Add(new MultiRoomCharacter(players[i]));
				}
			}
		}
		playerCount = characters.Count;

		for (int i = 0; i < ui_players.Length; i++)
		{
			if (i < playerCount)
			{
				ui_players[i].SetRoomCharacter(characters[i]);
			}
			else if (i - playerCount < playerCount)
			{
				ui_players[i].SetRoomCharacter(characters[i - playerCount], false);
			}
			else
			{
				ui_players[i].SetRoomCharacter(null);
			}
		}
	}

	void ShowRoomClosed()
	{
		socketManager.SocketClose();
		UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
		popup.PopupText = dataManager.GetGameText("game_socket_close");
		popup.onPopupMessage = popupBase =>
		{
			UIPopupBase.Pop(popupBase);
			OnGNBLayerBack();
		};
	}

	void OnClickButtonStart()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		// The game needs a second player.
		if (playerCount < 2)
		{
			return;
		}
		StartCoroutine(socketManager.CallEnterLoadingScene());
		LoadGame();
	}

	/// <summary>
	/// Everyone goes to the loading scene with the connection open; there the host loads the
	/// battle data and sends it on.
	/// </summary>
	void LoadGame()
	{
		Application.LoadLevel(SceneMode.LoadingUI.ToString());
	}
}
