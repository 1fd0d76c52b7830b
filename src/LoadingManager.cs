/*
 * Drives the loading screen between the main menu and the Game scene as a state machine whose
 * steps are the LoadingState members, each with a matching ...StateEnter coroutine, and moves
 * between them only by assigning CurrentState. OnAwake reads the single/host/save-game flags,
 * fills the character card and a random tip, and registers a socket packet handler in multiplayer.
 * IntroState then routes to the single, single-from-save, host or guest path. The single and host
 * paths call a start API and go to LoadGameSceneState on success or LoadMainSceneState on failure.
 * Guests wait for the host's load-scene room message, which ProcessPacket applies. Disconnect
 * packets add user ids to DataManager.disconnectedUserList, and WaitHostStateEnter polls that
 * list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// 로딩
public class LoadingManager : StateMachineBase
{
	/// 상태
	public enum LoadingState
	{
		IntroState = 0,
		LoadSingleState,
		LoadSingleSaveState,
		LoadMultiState,
		WaitHostState,
		LoadGameSceneState,
		LoadMainSceneState,
		ShowDisconnectedPopupState
	}

	private DataManager _cachedDataManager;

	private ApiManager _cachedApiManger;

	private GameSocketManager _cachedGameSocketManager;

	// 싱글
	private bool singlePlay;

	// 호스트
	private bool host;

	// 세이브 게임 모드
	private bool isSaveGameMode;

	/// <summary>
	/// Incremented once per start-request attempt. The save-game path uses it to cap retries:
	/// attempts run at counts 1, 2 and 3, and an HTTP error at count 3 gives up.
	/// </summary>
	public int requestCount;

	private Transform myTrnasform;

	/// <summary>
	/// Seconds spent in WaitHostState, measured in unscaled time and compared against the 30-second
	/// limit.
	/// </summary>
	private float waitHostTime;

	/// <summary>
	/// Fetched from Singleton&lt;DataManager&gt; on first access and reused while the cached field
	/// is non-null; the other two cached properties follow the same pattern.
	/// </summary>
	public DataManager CachedDataManager
	{
		get
		{
			if (_cachedDataManager == null)
			{
				_cachedDataManager = Singleton<DataManager>.Instance;
			}
			return _cachedDataManager;
		}
	}

	public ApiManager CachedApiManager
	{
		get
		{
			if (_cachedApiManger == null)
			{
				_cachedApiManger = Singleton<ApiManager>.Instance;
			}
			return _cachedApiManger;
		}
	}

	public GameSocketManager CachedGameSocketManager
	{
		get
		{
			if (_cachedGameSocketManager == null)
			{
				_cachedGameSocketManager = Singleton<GameSocketManager>.Instance;
			}
			return _cachedGameSocketManager;
		}
	}

	// 싱글 여부
	private bool IsSinglePlay
	{
		get
		{
			return singlePlay;
		}
	}

	// 멀티 여부
	private bool IsMultiPlay
	{
		get
		{
			return !singlePlay;
		}
	}

	// 호스트 여부
	private bool IsHost
	{
		get
		{
			return host;
		}
	}

	// 게스트 여부
	private bool IsGuest
	{
		get
		{
			return !host;
		}
	}

	protected override void OnAwake()
	{
		myTrnasform = transform;
		// Cleared before anything else so entries left from an earlier session cannot send
		// WaitHostState straight to the disconnect popup.
		CachedDataManager.disconnectedUserList.Clear();
		// The flags must be read here, before IsMultiPlay is checked below, because IsMultiPlay is
		// derived from singlePlay.
		singlePlay = CachedDataManager.IsSinglePlay;
		host = CachedDataManager.IsHost;
		isSaveGameMode = GameSave.SaveGameMode;
		Transform tipTransform = myTrnasform.FindChild("lable_tip");
		UILabel tipLabel = tipTransform.GetComponent<UILabel>();
		Transform infoTransform = myTrnasform.FindChild("ui_info");
		UILabel nameLabel = infoTransform.FindChild("ui_name").GetComponent<UILabel>();
		UILabel descLabel = infoTransform.FindChild("ui_desc").GetComponent<UILabel>();
		UISprite gradeSprite = infoTransform.FindChild("ui_grade").GetComponent<UISprite>();
		UITexture imageTexture = myTrnasform.FindChild("ui_image").GetComponent<UITexture>();
		ExCharacterData exportCharacter = CachedDataManager.GetExportCharacter(CachedDataManager.GetLoadingCharacterId());
		// When no export character is found for the loading character id, the whole info panel is
		// hidden instead of showing empty labels.
		if (exportCharacter != null)
		{
			nameLabel.text = exportCharacter.name;
			descLabel.text = exportCharacter.info;
			gradeSprite.spriteName = SpriteNameHelper.GetGradeNameBig(exportCharacter.grade);
			imageTexture.mainTexture = ResourceHelper.LoadCharacterImage(exportCharacter.resourceData.resImage);
		}
		else
		{
			infoTransform.gameObject.SetActive(false);
		}
		ExportGameTip randomGameTipData = CachedDataManager.GetRandomGameTipData();
		tipLabel.text = randomGameTipData.text;
		if (IsMultiPlay)
		{
			// Registered only in multiplayer; OnDestroy removes it under the same condition, and
			// LoadMainSceneStateEnter also removes it before closing the socket.
			CachedGameSocketManager.AddPacketHandler(OnEventPacketHandler);
		}
		// Assigned last so every field and label above is ready before the first state runs.
		CurrentState = LoadingState.IntroState;
	}

	public void OnDestroy()
	{
		if (IsMultiPlay)
		{
			CachedGameSocketManager.RemovePacketHandler(OnEventPacketHandler);
		}
	}

	/// <summary>
	/// Routing: single play goes to LoadSingleSaveState when save-game mode is on and to
	/// LoadSingleState otherwise; in multiplayer, the host goes to LoadMultiState and a guest goes
	/// to WaitHostState.
	/// </summary>
	private IEnumerator IntroStateEnter()
	{
		if (IsSinglePlay)
		{
			if (!isSaveGameMode)
			{
				CurrentState = LoadingState.LoadSingleState;
			}
			else
			{
				CurrentState = LoadingState.LoadSingleSaveState;
			}
		}
		else if (IsHost)
		{
			CurrentState = LoadingState.LoadMultiState;
		}
		else
		{
			CurrentState = LoadingState.WaitHostState;
		}
		yield return null;
	}

	private IEnumerator LoadSingleStateEnter()
	{
		StartCoroutine(ProcessSingleGameNetwork());
		yield return null;
	}

	private IEnumerator LoadSingleSaveStateEnter()
	{
		StartCoroutine(ProcessSingleSaveGameNetwork());
		yield return null;
	}

	private IEnumerator LoadMultiStateEnter()
	{
		// The host waits half a second before sending the multiplayer start request.
		yield return new WaitForSeconds(0.5f);
		StartCoroutine(ProcessMultiGameNetwork());
		yield return null;
	}

	/// <summary>
	/// Polled once per frame. The loop leaves for the disconnect popup when the socket is not
	/// connected, when the host's oid is in disconnectedUserList, or after 30 seconds. Unscaled
	/// time keeps the timeout running even when the time scale is zero. Moving on to loading is
	/// left to ProcessPacket.
	/// </summary>
	private IEnumerator WaitHostStateEnter()
	{
		waitHostTime = 0f;
		bool socketClosed = false;
		while (true)
		{
			socketClosed = !CachedGameSocketManager.IsConnected || CachedDataManager.disconnectedUserList.Contains(CachedGameSocketManager.HostUserOid);
			if (socketClosed)
			{
				CurrentState = LoadingState.ShowDisconnectedPopupState;
				break;
			}
			if (waitHostTime >= 30f)
			{
				waitHostTime = 0f;
				CurrentState = LoadingState.ShowDisconnectedPopupState;
				break;
			}
			waitHostTime += Time.unscaledDeltaTime;
			yield return null;
		}
		yield return null;
	}

	private IEnumerator LoadGameSceneStateEnter()
	{
		ResourceHelper.ClearCache();
		AsyncOperation async = Application.LoadLevelAsync("Game");
		async.allowSceneActivation = false;
		while (async.progress < 0.9f)
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
		async.allowSceneActivation = true;
		// Fades the main BGM to zero volume over half a second, and the wait below lets that fade
		// finish.
		Singleton<FGSoundManager>.Instance.FadeToVolume(Singleton<FGSoundManager>.Instance.GetPlayingID(FGSoundDefine.BGM_MAIN), 0.5f, 0f, 0f);
		yield return new WaitForSeconds(0.5f);
		if (IsHost)
		{
			// After the scene activates, the host calls CallLoadGameScene again;
			// ProcessMultiGameNetwork already called it once before entering this state.
			StartCoroutine(CachedGameSocketManager.CallLoadGameScene());
		}
		yield return null;
	}

	private IEnumerator LoadMainSceneStateEnter()
	{
		// In multiplayer the handler is detached before the socket is closed, so no packet is
		// processed while leaving. This check reads DataManager directly rather than the cached
		// singlePlay flag.
		if (CachedDataManager.IsMultiPlay)
		{
			CachedGameSocketManager.RemovePacketHandler(OnEventPacketHandler);
			CachedGameSocketManager.SocketClose();
		}
		// Resets the save-game flag, friend character and GNB layer so the main scene opens on its
		// default layer.
		GameSave.SaveGameMode = false;
		CachedDataManager.SetFriendCharacter(null);
		MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
		Application.LoadLevel(SceneMode.MainGNB.ToString());
		yield return null;
	}

	private IEnumerator ShowDisconnectedPopupStateEnter()
	{
		UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
		popup.PopupText = Singleton<DataManager>.Instance.GetGameText("game_socket_close");
		// Confirming the popup removes it and returns to the main scene; nothing else leaves this
		// state.
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
			CurrentState = LoadingState.LoadMainSceneState;
		};
		yield return null;
	}

	/// <summary>
	/// On an HTTP error the flow returns to the main scene at once. On an API error it shows the
	/// error popup first, then returns. On success it saves and loads the game.
	/// </summary>
	private IEnumerator ProcessSingleGameNetwork()
	{
		requestCount++;
		StartCoroutine(CachedApiManager.ApiGameStart(CachedDataManager.SelectedStageId, CachedDataManager.GetCurrentBattleTeam(), delegate(ApiHttpResult result)
		{
			if (result.isHttpStatusError)
			{
				CurrentState = LoadingState.LoadMainSceneState;
			}
			else if (result.isApiError)
			{
				Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, delegate
				{
					CurrentState = LoadingState.LoadMainSceneState;
				});
			}
			else if (result.isSuccess)
			{
				// Save has no yield return, so StartCoroutine runs its whole body immediately and
				// the save file exists before the state changes.
				StartCoroutine(Save());
				CurrentState = LoadingState.LoadGameSceneState;
			}
		}));
		yield return null;
	}

	private IEnumerator ProcessSingleSaveGameNetwork()
	{
		requestCount++;
		GameSaveData data;
		GameSave.ResultLoad rl = GameSave.Load(out data);
		// The save's index, stage id and helper data are copied into DataManager before the
		// request. A retry reloads the file and copies them again.
		CachedDataManager.GameDataIndex = data.GameDataIndex;
		CachedDataManager.SelectedStageId = data.selectedStageId;
		CachedDataManager.CreateHelperDataFromSaveGame(data);
		StartCoroutine(CachedApiManager.ApiGetGameStartData(data.GameDataIndex, data.selectedStageId, delegate(ApiHttpResult result)
		{
			if (result.isHttpStatusError)
			{
				// Example: the first call makes requestCount 1 and a failure retries; it becomes 2
				// and retries again; at 3 the save file is deleted and the flow returns to the
				// main scene.
				if (requestCount < 3)
				{
					StartCoroutine(ProcessSingleSaveGameNetwork());
				}
				else
				{
					GameSave.RemoveSaveFile();
					CurrentState = LoadingState.LoadMainSceneState;
				}
			}
			else if (result.isApiError)
			{
				Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, delegate
				{
					// An API error also discards the save file, so the same save is not offered
					// again.
					GameSave.RemoveSaveFile();
					CurrentState = LoadingState.LoadMainSceneState;
				});
			}
			else
			{
				CurrentState = LoadingState.LoadGameSceneState;
			}
		}));
		yield return null;
	}

	private IEnumerator ProcessMultiGameNetwork()
	{
		requestCount++;
		StartCoroutine(CachedApiManager.ApiMultiGameStart(delegate(ApiHttpResult result)
		{
			if (result.isHttpStatusError)
			{
				CurrentState = LoadingState.LoadMainSceneState;
				return;
			}
			if (result.isApiError)
			{
				Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, delegate
				{
					CurrentState = LoadingState.LoadMainSceneState;
				});
				return;
			}
			// For the host, CallLoadGameScene is started here to tell the room to load; guests go
			// straight to the game scene.
			if (IsHost)
			{
				StartCoroutine(CachedGameSocketManager.CallLoadGameScene());
			}
			CurrentState = LoadingState.LoadGameSceneState;
		}));
		yield return null;
	}

	/// <summary>
	/// Skipped in tutorial mode. Otherwise it writes a snapshot of the run to start: stage, user
	/// HP, game and loot lists, team characters and the friend's helper data.
	/// </summary>
	private IEnumerator Save()
	{
		if (CachedDataManager.IsTutorialMode)
		{
			yield break;
		}
		BattleTeam battleTeam = CachedDataManager.GetCurrentBattleTeam();
		GameSaveData save = new GameSaveData();
		save.loaded = false;
		// loadedCode is GameDataIndex XOR the user oid; for example, an index of 6 with an oid of
		// 3 gives 5.
		save.loadedCode = (long)CachedDataManager.GameDataIndex ^ (long)Singleton<AppManager>.Instance.userInfo.user_oid;
		save.userOid = (long)Singleton<AppManager>.Instance.userInfo.user_oid;
		save.version = "1.0.4";
		save.saveVersion = "1.0.0";
		save.selectedStageId = CachedDataManager.SelectedStageId;
		save.userHP = Unit.UserHP;
		save.userMaxHP = Unit.UserMaxHP;
		save.GameDataIndex = CachedDataManager.GameDataIndex;
		save.gameDataList = CachedDataManager.GameDataList;
		save.lootDataList = CachedDataManager.LootDataList;
		save.lootGameItemDataList = CachedDataManager.LootGameItemDataList;
		save.SaveUserCharacterData(battleTeam.userCharacters.ToList());
		// The friend's user oid, read from the team, selects which helper record is saved.
		ApiUserFriend user = CachedDataManager.GetUserHelper(battleTeam.GetFriendCharacter().UserUnit.user_oid);
		save.helper = new UserSaveData(user);
		GameSave.Save(save);
	}

	public void OnEventPacketHandler(SocketCommon.PacketBase pb)
	{
		// Each packet gets its own coroutine, so a packet that waits (the room JSON case) does not
		// block the ones after it.
		StartCoroutine(ProcessPacket(pb));
	}

	private IEnumerator ProcessPacket(SocketCommon.PacketBase pb)
	{
		// Handling is deferred by one frame after the packet arrives.
		yield return null;
		switch (pb.cmdCode)
		{
		case 1001002u:
		{
			SocketCommon.ErrorPacket errorPacket = (SocketCommon.ErrorPacket)pb;
			// On an error packet the host's oid, not the sender's, is recorded, so
			// WaitHostStateEnter reacts on its next poll; the list never holds duplicates.
			if (!CachedDataManager.disconnectedUserList.Contains(CachedGameSocketManager.HostUserOid))
			{
				CachedDataManager.disconnectedUserList.Add(CachedGameSocketManager.HostUserOid);
			}
			break;
		}
		case 1001010u:
		{
			SocketCommon.RoomJsonData_Ack roomJsonDataAck = pb as SocketCommon.RoomJsonData_Ack;
			RoomJson roomJson = new RoomJson(roomJsonDataAck.jsonData);
			// Only the LoadGameScene room message is handled; other room JSON types are ignored.
			if (roomJson.type.Equals(RoomJsonDataType.RoomJsonData_LoadGameScene))
			{
				// Waits in 0.1-second steps until the guest reaches WaitHostState, so a message
				// that arrives during IntroState is not lost.
				while ((LoadingState)CurrentState != LoadingState.WaitHostState)
				{
					yield return new WaitForSeconds(0.1f);
				}
				RoomJsonInitGameData roomJsonInitGameData = JsonHelper.DeserializeObjectWithCompression<RoomJsonInitGameData>(roomJson.data);
				CachedDataManager.GameDataList = roomJsonInitGameData.gameDataList;
				CachedDataManager.LootDataList = roomJsonInitGameData.lootDataList;
				CachedDataManager.LootGameItemDataList = roomJsonInitGameData.lootGameItemDataList;
				yield return null;
				// The state is checked again because the popup may have taken over while the data
				// was being applied; only a guest still waiting moves on to LoadMultiState.
				if ((LoadingState)CurrentState == LoadingState.WaitHostState)
				{
					CurrentState = LoadingState.LoadMultiState;
				}
			}
			break;
		}
		case 1001012u:
		{
			if (!CachedDataManager.disconnectedUserList.Contains(CachedGameSocketManager.HostUserOid))
			{
				CachedDataManager.disconnectedUserList.Add(CachedGameSocketManager.HostUserOid);
			}
			break;
		}
		case 1001013u:
		{
			SocketCommon.RoomOut_Ack roomOutAck = (SocketCommon.RoomOut_Ack)pb;
			long playerOid = roomOutAck.playeroid;
			// The oid of the player who left the room is recorded, skipping duplicates.
			if (!CachedDataManager.disconnectedUserList.Contains(playerOid))
			{
				CachedDataManager.disconnectedUserList.Add(playerOid);
			}
			break;
		}
		}
	}
}
