/*
 * Handles incoming room packets for the game state machine and drives the in-game UI around them.
 * ProcessPacket is a coroutine that waits one frame, then branches on the packet's command code
 * and, for room JSON packets, on the JSON type. Its branches update the connected and disconnected
 * user sets, read compressed JSON payloads, sync units, and move the state machine with
 * ChangeState; many of them act only while the state is WaitingState. The UI half preloads effect
 * and banner prefabs once, hidden, so later calls only toggle them with SetActive and wait for the
 * Animator clip to finish. Portraits in uiUserStatusList are matched to units by Owner, and the
 * popupPause field decides whether HidePopupPause sends a resume event.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VELRALIX.Game;
using Holoville.HOTween;
using SocketCommon;
using UnityEngine;
using Holoville.HOTween.Core;


public partial class GameManager : StateMachineBase
{
	// 네트워크 패킷 처리
	private IEnumerator ProcessPacket(PacketBase pb)
	{
		// Nothing below runs until the coroutine resumes after this first yield, so each packet is
		// handled at least one frame after it is passed in.
		yield return null;

		// For this code the host marks every other connected user as disconnected and closes its
		// socket, while a guest moves to DisconnectedGuestState; once the game is exiting, nothing
		// is done.
		if (pb.cmdCode == 1001002u)
		{
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}

			if (IsHost)
			{
				// 방장은 나머지 유저를 끊긴 유저로 처리
				CachedGameSocketManager.SocketClose();
				// The host's own oid is skipped, so only guests are marked, and users already
				// disconnected are skipped so AddDisconnectedUser is not called again for them.
				for (int i = 0; i < networkUserList.Count; ++i)
				{
					NetworkUser networkUser = networkUserList[i];
					if (networkUser.UserOid != HostUserOid && networkUser.IsConnected)
					{
						AddDisconnectedUser(networkUser.UserOid);
					}
				}

				HideUILabelCount();
				// Turn order is recomputed from the reduced user set before any state change below
				// reads it.
				ComputeMultiUserTurn();
				// The host is forced onward only when it was waiting on a turn; during the user's
				// turn each active unit's buff state and turn buffs are checked before moving to
				// KillUnitState.
				if ((GameState)CurrentState == GameState.WaitingState)
				{
					if (IsUserTurn)
					{
						List<Unit> activeUnitList = EntityManager.ActiveUnitList;
						for (int i = 0; i < activeUnitList.Count; ++i)
						{
							activeUnitList[i].CheckBuffState();
							activeUnitList[i].CheckTurnBuff();
						}
					}
					ChangeState(GameState.KillUnitState);
				}
			}
			else
			{
				ChangeState(GameState.DisconnectedGuestState);
			}
		}
		else if (pb.cmdCode == 1001010u)
		{
			// roomJson.type selects the branch below; roomJson.data holds compressed JSON for most
			// types, but for GameEnterComplete it holds a plain oid string.
			RoomJsonData_Ack roomJsonDataAck = pb as RoomJsonData_Ack;
			RoomJson roomJson = new RoomJson(roomJsonDataAck.jsonData);

			if (roomJson.type == RoomJsonDataType.RoomJsonData_GameReady)
			{
				// GameReady is answered with the enter-complete call only once readyGameStart has
				// been set.
				if (readyGameStart)
				{
					StartCoroutine(CachedGameSocketManager.CallGameEnterComplete());
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameStart)
			{
				gameStart = true;
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameShootingMobUnit)
			{
				RoomJsonGameShootingMobUnit gameShootUnit = JsonHelper.DeserializeObjectWithCompression<RoomJsonGameShootingMobUnit>(roomJson.data);
				// The shot is applied only in WaitingState, polled every half second with no
				// timeout, so this coroutine keeps polling for as long as the state stays
				// elsewhere.
				long targetMobUid = gameShootUnit.uid;

				// 대기 상태가 될 때까지 기다린다
				while ((GameState)CurrentState != GameState.WaitingState)
				{
					yield return new WaitForSeconds(0.5f);
				}

				// If the attacking unit here is not the unit the sender shot with, the shot is not
				// replayed: this client moves to DisconnectedGuestState and closes its socket.
				if (AttackUnit == null || AttackUnit.Uid != targetMobUid)
				{
					ChangeState(GameState.DisconnectedGuestState);
					CachedGameSocketManager.SocketClose();
				}
				else
				{
					List<RoomJsonGameUseMobActiveSkill> skillList = gameShootUnit.skill;
					// At most four skill slots are copied, so a list of six entries fills slots 0
					// to 3; a slot whose exDataList is null keeps its current data.
					for (int i = 0; i < 4 && i < skillList.Count; ++i)
					{
						if (skillList[i].exDataList != null)
						{
							AttackUnit.SetMobActiveSkillExDataList(i, skillList[i].exDataList);
						}
					}
					StartCoroutine(ShootMobUnit(AttackUnit, (Vector3)gameShootUnit.direction));
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameEnterComplete)
			{
				// The payload is the entering user's oid as text, converted with Convert.ToInt64,
				// which throws on a string that is not a number.
				long oid = Convert.ToInt64(roomJson.data);
				AddConnectedUser(oid);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameReplay_ToHost)
			{
				// The old replay object is reset before the reference is replaced by the newly
				// read one.
				replay.Reset();
				replay = JsonHelper.DeserializeObjectWithCompression<RoomJsonReplay>(roomJson.data);
				// The host replays only from WaitingState: it forwards the replay to guests,
				// closes the pause popup and shoots the attacker in the recorded direction, with a
				// frame between steps, then enters MoveState.
				if ((GameState)CurrentState == GameState.WaitingState)
				{
					StartCoroutine(CachedGameSocketManager.CallGameReplayDataToGuest(replay));
					yield return null;
					replayMode = true;
					HidePopupPause();
					yield return null;
					ShootUnit(AttackUnit, (Vector3)replay.shootDirection);
					ChangeState(GameState.MoveState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameReplay)
			{
				replay.Reset();
				replay = JsonHelper.DeserializeObjectWithCompression<RoomJsonReplay>(roomJson.data);
				yield return null;
				HidePopupPause();
				yield return null;
				// Guests close the pause popup whatever the state, but they replay only from
				// WaitingState and only shots from other users, so the sender never replays its
				// own shot.
				if ((GameState)CurrentState == GameState.WaitingState && replay.userOid != MyUserOid)
				{
					ShootUnit(AttackUnit, (Vector3)replay.shootDirection);
					replayMode = true;
					ChangeState(GameState.MoveState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameAttackEndData)
			{
				// Only stored here for later use; no state changes on this message.
				attackEndData = JsonHelper.DeserializeObjectWithCompression<RoomJsonAttackEndData>(roomJson.data);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameUnitToucheArrow)
			{
				RoomJsonUnitToucheArrowData arrowData = JsonHelper.DeserializeObjectWithCompression<RoomJsonUnitToucheArrowData>(roomJson.data);
				// A remote player's aiming is mirrored on the touch arrow only while waiting with
				// an attacker present: enable readies and shows the arrow, disable ends and hides
				// it, and the direction is lerped toward the sent one.
				if (AttackUnit != null && (GameState)CurrentState == GameState.WaitingState)
				{
					AttackUnit.SetAnimationPull(true);
					touchArrow.SetTarget(AttackUnit);
					if (arrowData.enable)
					{
						if (touchArrow.IsReady == false)
						{
							touchArrow.Ready();
						}
						touchArrow.SetActiveArrow(true);
					}
					else
					{
						touchArrow.End();
						touchArrow.SetActiveArrow(false);
					}
					touchArrow.SetTouchArrowScale(1f);
					touchArrow.SetTouchArrowDirectionLerp((Vector3)arrowData.direction);

					if (arrowData.shoot && (GameState)CurrentState == GameState.WaitingState)
					{
						// A reported shot zeroes the waiting-state timer.
						waitTimeInWatingState = 0f;
					}
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameUnitUltimate)
			{
				RoomJsonUnitUltimate ultimateData = JsonHelper.DeserializeObjectWithCompression<RoomJsonUnitUltimate>(roomJson.data);
				// The ultimate toggle is applied only in WaitingState and only when the sent unit
				// oid equals AttackUnit's Uid.
				if ((GameState)CurrentState == GameState.WaitingState && ultimateData.unitOid == AttackUnit.Uid)
				{
					if (ultimateData.enable)
					{
						UltimateSkillOn(AttackUnit, false, false);
					}
					else
					{
						UltimateSkillOff(AttackUnit, false);
					}
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameNetworkUserStatus)
			{
				// The sent status code is cast straight to the enum; oids with no matching network
				// user are ignored.
				RoomJsonDataReady statusData = JsonHelper.DeserializeObjectWithCompression<RoomJsonDataReady>(roomJson.data);
				NetworkUser networkUser = GetNetworkUser(statusData.userOid);
				if (networkUser != null)
				{
					networkUser.code = (NetworkUser.NetworkUserStatusCode)statusData.code;
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameCheckCompleteTurn)
			{
				RoomJsonCheckTurnData turnData = JsonHelper.DeserializeObjectWithCompression<RoomJsonCheckTurnData>(roomJson.data);

				for (int i = 0; i < turnData.connectedUserList.Count; ++i)
				{
					AddConnectedUser(turnData.connectedUserList[i].userOid);
				}

				for (int i = 0; i < turnData.disconnectedUserList.Count; ++i)
				{
					AddDisconnectedUser(turnData.disconnectedUserList[i].userOid);
				}

				// 유저 유닛 동기화
				int syncUserUnitCount = Math.Min(turnData.userUnitList.Count, Math.Min(EntityManager.UserUnitList.Count, turnData.sp.Count()));
				for (int i = 0; i < syncUserUnitCount; ++i)
				{
					RoomJsonDataUserUnit dataUnit = turnData.userUnitList[i];
					Unit unit = EntityManager.UserUnitList[i];
					unit.CenterPosition = (Vector3)dataUnit.p;
					unit.SetData("IB_SP", turnData.sp[i], null);
				}

				// 몬스터 유닛 동기화
				int syncMobUnitCount = Math.Min(turnData.mobList.Count, EntityManager.MobUnitList.Count);
				for (int i = 0; i < syncMobUnitCount; ++i)
				{
					RoomJsonDataMobUnitEx dataMob = turnData.mobList[i];
					Unit unit = EntityManager.MobUnitList[i];
					unit.CenterPosition = (Vector3)dataMob.p;
					unit.SetHP(dataMob.hp);
					// Mobs are also matched by position; each one takes its position, HP and
					// current pattern list from the sent data.
					unit.Mob.CurrentPaturnList = dataMob.currentPatternList;
				}

				data.gameItemSpawnData = turnData.gameItemSpawnData;
				Unit.UserHP = turnData.hp;
				ComputeMultiUserTurn();
				// Item spawn data, shared user HP and turn order are replaced, then acceptHost is
				// set after the sync.
				acceptHost = true;
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameNoAction)
			{
				RoomJsonDataSkip skipData = JsonHelper.DeserializeObjectWithCompression<RoomJsonDataSkip>(roomJson.data);
				// A no-action message starts the skip-turn call for the named user and unit, then
				// moves to SkipState.
				StartCoroutine(CachedGameSocketManager.CallGameSkipTurn(skipData.userOid, skipData.unitUid));
				ChangeState(GameState.SkipState);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameSkipTurn)
			{
				ChangeState(GameState.SkipState);
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameEnd)
			{
				RoomJsonDataGameEnd endData = JsonHelper.DeserializeObjectWithCompression<RoomJsonDataGameEnd>(roomJson.data);
				// Only guests react, and only to this exitType value; they leave with ExitFail.
				if (IsGuest && endData.exitType == 1)
				{
					exitType = GameExitType.ExitFail;
					ChangeState(GameState.ExitState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_GameRevive)
			{
				// Every client closes the pause popup, but only guests enter ReviveState, one
				// frame later.
				HidePopupPause();
				yield return null;
				if (IsGuest)
				{
					ChangeState(GameState.ReviveState);
				}
			}
			else if (roomJson.type == RoomJsonDataType.RoomJsonData_EmojiMessage)
			{
				RoomJsonEmojiMessage emojiMessage = JsonHelper.DeserializeObjectWithCompression<RoomJsonEmojiMessage>(roomJson.data);
				// The emoji is shown one frame after the payload is read.
				yield return null;
				ShowUIEmojiMessage(emojiMessage.userOid, emojiMessage.emojiId);
			}
		}
		else if (pb.cmdCode == 1001012u)
		{
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}

			// The game moves to DisconnectedGuestState only when the stage is not cleared; after a
			// clear this message changes nothing.
			if (IsGameClear() == false)
			{
				ChangeState(GameState.DisconnectedGuestState);
			}
		}
		else if (pb.cmdCode == 1001013u)
		{
			// A direct cast, done before the exit check, so a packet of another type throws here.
			RoomOut_Ack roomOutAck = (RoomOut_Ack)pb;
			if ((GameState)CurrentState == GameState.ExitState)
			{
				yield break;
			}

			// The user who left the room is marked as disconnected unless the game is already
			// exiting.
			AddDisconnectedUser(roomOutAck.playeroid);
		}
	}

	// The pause popup while it is open.
	private UIPopupBase popupPause;

	public bool IsTouchUITop
	{
		// 탑 UI가 아닌 나머지 UI
		get
		{
			// The top panel's BoxCollider2D is the flag itself, looked up with GetComponent on
			// every get and set.
			return CachedUITopPanel.GetComponent<BoxCollider2D>().enabled;
		}
		set
		{
			CachedUITopPanel.GetComponent<BoxCollider2D>().enabled = value;
		}
	}

	private IEnumerator InitializeUIData()
	{
		// 메뉴 버튼 비활성화
		UIMenuButtonSetEnable(false);

		// 원소 버튼
		UIElementButtonSetActive(AppManager.Instance.GameOption);

		List<Unit> userUnitList = EntityManager.UserUnitList;

		// 뒤쪽 쿼드
		fullRectBlack = transform.FindChild("game_full_rect_black").gameObject;

		// 유닛 상세팝업
		uiPopupUnitDetail.gameObject.SetActive(true);
		// The detail popup is activated only so SetButtonType runs on an active object, then
		// hidden until a portrait is pressed.
		uiPopupUnitDetail.SetButtonType(UIPopupButtonType.None);
		uiPopupUnitDetail.gameObject.SetActive(false);

		// 유저 상태 초기화  
		for (int i = 0; i < uiData.uiUserStatusList.Length; ++i)
		{
			var uiUserStatus = uiData.uiUserStatusList[i];
			uiUserStatus.onClickItem = OnClickUIUserStatus;
			uiUserStatus.onPressItem = OnPressUIUserStatus;
		}

		// 멀티는 닉네임 표시
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];
			// Portraits are taken by unit index, so uiUserStatusList must have at least as many
			// entries as there are user units.
			UIUserStatus portrait = uiData.uiUserStatusList[i];
			if (IsMultiPlay == true)
			{
				portrait.SetActiveNameWindow(true);
				NetworkUser networkUser = GetNetworkUser(unit.OwnerUserOid);
				if (networkUser != null)
				{
					portrait.SetName(networkUser.Nickname);
				}
			}
		}

		uiUltimateSkillWindow.onClickCancel = OnClickCancelUIUltimateSkillWindow;

		// Both coroutines update their labels right away and finish after one yield.
		StartCoroutine(UIUpdateSP());
		StartCoroutine(UIUpdateRound());

		// The loot card counts; KillUnitState counts on from these labels.
		uiData.cachedCardNumber.text = data.normalCardCount.ToString();
		uiData.cachedBoxNumber.text = data.specialCardCount.ToString();

		// 솔플은 항상 표시
		uiData.uiRankCount.SetStageInfo(GetCurrentStageRank(), GetCurrnetStageCount());

		// Emoji input is enabled only in multiplayer.
		uiEmojiControl.IsEnable = IsMultiPlay;

		yield return null;
	}

	protected override void OnChangeState()
	{
		// 이모지 처리
		if (IsMultiPlay)
		{
			// The emoji control hears about state changes only in multiplayer, matching IsEnable
			// set during init.
			uiEmojiControl.OnChangeGameState();
		}
	}

	// 다른 유저의 이모지 표시
	private void ShowUIEmojiMessage(long userOid, int emojiId)
	{
		uiEmojiControl.ShowEmojiMessage(userOid, emojiId);
	}

	// touch관련
	public bool IsTouchUI
	{
		get
		{
			// CheckUserStatus reads this flag before it allows an ultimate.
			return isTouchUI;
		}
		set
		{
			isTouchUI = value;
		}
	}

	// touch관련
	// ui, skill, arrow 등 자주 발생되는 gameobject는 미리 생성해서 겟컴포넌트하거나 셋액티브 함수만 호출한다
	// 가비지 및 시간 최소화
	private void PreLoadUIPrefab()
	{
		// Arrow
		touchArrow = (Instantiate(ResourceHelper.LoadGame("GameArrow")) as GameObject).GetComponent<GameTouchArrow>();

		// skill
		gameSkillArea = (Instantiate(ResourceHelper.LoadGame("SkillArea")) as GameObject).GetComponent<GameSkillArea>();

		// 궁극기 이펙트
		uiData.uiUltimate = new GameObject[5];
		// Slot order matters: ShowCutInUltimate picks slot Element - 1, so an Element value of 1
		// uses slot 0.
		uiData.uiUltimate[0] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_fire"));
		uiData.uiUltimate[1] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_water"));
		uiData.uiUltimate[2] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_tree"));
		uiData.uiUltimate[3] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_glow"));
		uiData.uiUltimate[4] = NGUITools.AddChild(CachedUIDefault, ResourceHelper.LoadGame("ef_cut_in_scene_dark"));
		for (int i = 0; i < 5; ++i)
		{
			uiData.uiUltimate[i].SetActive(false);
		}
		
		// MultiKill 피드백 이펙트들
		uiData.uiFeedbackMultiKill = new GameObject[6];

		// 이펙트들을 묶을 부모 GameObject
		GameObject feedbackMultiKill = GameObjectExtension.FindChildGameObject(CachedUIDefault, "ui_feedback_multi_kill");

		// ShowFeedbackMultiKill reads slot killCount - 1 for kill counts 2 to 5, so 2 kills show
		// slot 1, and it reads slot 5 for the extra clear effect.
		uiData.uiFeedbackMultiKill[0] = NGUITools.AddChild(feedbackMultiKill, ResourceHelper.LoadGame("ef_hit_open_the_grave"));
		uiData.uiFeedbackMultiKill[1] = NGUITools.AddChild(feedbackMultiKill, ResourceHelper.LoadGame("ef_hit_amazing_blow"));
		uiData.uiFeedbackMultiKill[2] = NGUITools.AddChild(feedbackMultiKill, ResourceHelper.LoadGame("ef_hit_you_destroyer"));
		uiData.uiFeedbackMultiKill[3] = NGUITools.AddChild(feedbackMultiKill, ResourceHelper.LoadGame("ef_hit_apocalypse"));
		uiData.uiFeedbackMultiKill[4] = NGUITools.AddChild(feedbackMultiKill, ResourceHelper.LoadGame("ef_hit_ragnaroker"));
		uiData.uiFeedbackMultiKill[5] = NGUITools.AddChild(feedbackMultiKill, ResourceHelper.LoadGame("ef_hit_fate_extinctional"));
		for (int i = 0; i < 6; ++i)
		{
			uiData.uiFeedbackMultiKill[i].SetActive(false);
		}

		// 크리티컬 포인트 한계 달성
		uiData.uiCritialPintExceed = NGUITools.AddChild(feedbackMultiKill, ResourceHelper.LoadGame("ef_critical_point_exceed"));
		uiData.uiCritialPintExceed.SetActive(false);

		// 컷인 보스
		uiData.uiCutinBoss = NGUITools.AddChild(CachedUIBottomPanel, ResourceHelper.LoadGame("ef_cut_in_scene_boss"));
		uiData.uiCutinBoss.SetActive(false);

		// 보스 경고
		uiData.uiWarningBoss = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadGame("ui_ingame_ani_boss_alert"));
		uiData.uiWarningBoss.SetActive(false);

		// 턴 유저
		uiData.uiNexturnUser = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadGame("ui_ingame_ani_next_turn"));
		uiData.uiNexturnUser.SetActive(false);
		// 턴 몬스터
		uiData.uiNexturnEnemy = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadGame("ui_ingame_ani_enermy_turn"));
		uiData.uiNexturnEnemy.SetActive(false);
		// 라운드 표시
		uiData.uiRound = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadPrefab("prefabs/GameUI/ui_ingame_ani_block"));
		uiData.uiRound.SetActive(false);

		// 스테이지 클리어
		uiData.uiStageClear = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadGame("ui_ingame_ani_stage_clear"));
		uiData.uiStageClear.SetActive(false);
		// 스테이지 실패
		uiData.uiStageFail = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadGame("ui_ingame_ani_stage_fail"));
		uiData.uiStageFail.SetActive(false);
		// 스테이지 포기
		uiData.uiStageGiveUp = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadGame("ui_ingame_ani_stage_giveup"));
		uiData.uiStageGiveUp.SetActive(false);

		uiData.uiSystemMessage = NGUITools.AddChild(CachedUITopPanel, ResourceHelper.LoadPrefab("prefabs/GameUI/ui_ingame_ani_sub"));
		uiData.uiSystemMessage.SetActive(false);
	}

	//유저 상태 확인
	private IEnumerator CheckUserStatus(Unit unit, Action<bool> callback)
	{
		//유닛이랑 스킬 액티브가 다른경우 리턴
		if (unit != ActiveUnit)
		{
			// The first failing check reports false: a unit other than the active one, touch UI
			// off, SP below 100, a state other than UserTurnState, or silence; the callback runs
			// before the single yield.
			callback(false);
		}
		//스킬창 페이드인이 끝나지 않은 경우 리턴
		else if (IsTouchUI == false)
		{
			callback(false);
		}
		//유닛의 sp가 100 미만인 경우 리턴
		else if (unit.GetData("IB_SP") < 100)
		{
			callback(false);
		}
		// 유저턴이 아니면 리턴
		else if ((GameState)CurrentState != GameState.UserTurnState)
		{
			callback(false);
		}
		// 무음상태
		else if (unit.state3.silence == true)
		{
			callback(false);
		}
		//통과한 경우 콜백이 트루
		else
		{
			callback(true);
		}

		yield return null;
	}

	//애니메이션이 끝나는걸 기다림
	private IEnumerator WaitForAnimationEnd(GameObject go)
	{
		// Without an Animator the coroutine ends at once; otherwise it waits a frame so layer 0's
		// state is current, then waits the clip length less one frame, so a 1.5 s clip at a 0.016
		// s delta waits 1.484 s.
		Animator animator = go.GetComponent<Animator>();
		if (animator != null)
		{
			// COMMENT 2014-12-02
			// UIRect related bugs disappear by this
			yield return new WaitForEndOfFrame();
			
			AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(stateInfo.length - Time.deltaTime);
		}
	}

	//캐릭터 초상화 클릭
	private IEnumerator OnClickUIUserStatus(UIUserStatus item)
	{
		Unit target = item.Owner;
		// When allowed, the ultimate is turned on only if it was off; when refused, it is turned
		// off, in multiplayer only for this user's own units.
		StartCoroutine(CheckUserStatus(target, delegate(bool result) {
			// 스킬 사용이 가능하다!
			if (result)
			{
				if (target.IsUltimateSkillOn == false)
				{
					target.IsUltimateSkillOn = true;
					UltimateSkillOn(target, true, true);
				}
			}
			else
			{
				// 싱글에서 켜지고 꺼지는 궁극기는 그 유닛이 하는거다.
				if (IsSinglePlay == true)
				{
					target.IsUltimateSkillOn = false;
					UltimateSkillOff(target, true);
				}
				else
				{
					if (target.OwnerUserOid == MyUserOid)
					{
						target.IsUltimateSkillOn = false;
						UltimateSkillOff(target, true);
					}
				}
			}
		}));

		yield return null;
	}

	private IEnumerator OnPressUIUserStatus(UIUserStatus item, bool isPressed)
	{
		if (isPressed == true)
		{
			// Pressing closes the emoji box and shows the unit's details; releasing hides them.
			uiEmojiControl.IsOpenEmojiBox = false;
			ShowUnitDetail(item.Owner);
		}
		else
		{
			HideUnitDetail();
		}

		yield return null;
	}

	// 초상화를 누르고 있는 동안 유닛 상세 표시
	private void ShowUnitDetail(Unit unit)
	{
		// Activated before the character is set, because the popup's setter needs what its Awake
		// finds.
		uiPopupUnitDetail.gameObject.SetActive(true);
		uiPopupUnitDetail.userCharacter = unit.userCharacter;
	}

	private void HideUnitDetail()
	{
		uiPopupUnitDetail.gameObject.SetActive(false);
	}

	//스킬창의 취소버튼 클릭
	private IEnumerator OnClickCancelUIUltimateSkillWindow()
	{
		//취소를 누른 경우 스킬을 끈다
		Unit target = ActiveUnit;
		// Cancel always targets the active unit, clearing its flag before UltimateSkillOff.
		target.IsUltimateSkillOn = false;
		UltimateSkillOff(ActiveUnit, true);
		yield return null;
	}

	private IEnumerator UIUpdateRound()
	{
		// NGUI color markup colors only the final round: round 3 of 10 gives "3/[00C7FF]10[-]".
		string stringRoundNumber = string.Format("{0}/[00C7FF]{1}[-]", data.currentRound, data.finalRound);
		uiData.cachedBlockNumber.text = stringRoundNumber;

		yield return null;
	}

	public void UIUpdateMobCount()
	{
		// 살아있는 몬스터 수 표시
		List<Unit> mobUnitList = EntityManager.MobUnitList;
		// Only mobs with IsAlive count, so dead units still in the list are not shown.
		int count = 0;
		for (int i = 0; i < mobUnitList.Count; ++i)
		{
			if (mobUnitList[i].IsAlive == true)
			{
				count++;
			}
		}

		uiData.cachedMobNumber.text = count.ToString();
	}

	public bool GetUIUserStatus(Unit unit, out UIUserStatus uiUserStatus)
	{
		// The out value is null on a miss; the first portrait whose Owner is the unit wins.
		uiUserStatus = null;

		for (int i = 0; i < uiData.uiUserStatusList.Length; ++i)
		{
			if (uiData.uiUserStatusList[i].Owner == unit)
			{
				uiUserStatus = uiData.uiUserStatusList[i];
				return true;
			}
		}

		return false;
	}

	public bool GetUIUserStatus(int index, out UIUserStatus uiUserStatus)
	{
		uiUserStatus = null;

		// An index outside the array returns false with a null portrait instead of throwing.
		if (index < 0 || index >= uiData.uiUserStatusList.Length)
		{
			return false;
		}

		uiUserStatus = uiData.uiUserStatusList[index];
		return true;
	}

	// 해당 유닛의 초상화에 있는 SP를 설정
	public IEnumerator UIUpdateSP()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];

			if (unit != null)
			{
				// Each non-null user unit's portrait SP is set from its stored SP value.
				SetUserSP(unit, unit.GetData("IB_SP"));
			}
		}
		yield return null;
	}

	public void SetUserSP(Unit unit, int value)
	{
		// 해당 유저 초상화 찾기
		// 없으면 실패
		for (int i = 0; i < uiData.uiUserStatusList.Length; ++i)
		{
			// Only the first portrait owned by the unit is updated; a unit with no portrait
			// changes nothing.
			if (uiData.uiUserStatusList[i].Owner == unit)
			{
				uiData.uiUserStatusList[i].SetSpValue(value, true);
				break;
			}
		}
	}

	public void ShowBossHP(Unit target)
	{
		uiData.uiBossHp.Show();
		// The bar is shown first, then pointed at its unit.
		uiData.uiBossHp.TargetUnit = target;
	}

	public void HideBossHP()
	{
		uiData.uiBossHp.Hide();
	}

	//궁극기 스킬 UI 숨기기
	public void OnUltimateSkillHide()
	{
		uiUltimateSkillWindow.HideUI();
	}

	//멀티킬 연출 애니
	private IEnumerator ShowFeedbackMultiKill(int killCount, int currentTurnInRound, int currentMobUnitCount)
	{
		// Kill counts outside 2 to 5 show nothing.
		if (killCount < 2 || killCount > 5)
		{
			yield break;
		}

		GameObject go = uiData.uiFeedbackMultiKill[killCount - 1];
		go.SetActive(true);
		Animator animator = go.GetComponent<Animator>();
		yield return new WaitForEndOfFrame();
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForSeconds(stateInfo.length - Time.deltaTime);
		go.SetActive(false);

		// On the round's first turn, killing every mob present, for example 3 of 3, also plays
		// slot 5 after the kill-count effect.
		if (currentTurnInRound == 0 && currentMobUnitCount == killCount)
		{
			go = uiData.uiFeedbackMultiKill[5];
			go.SetActive(true);
			animator = go.GetComponent<Animator>();
			yield return new WaitForEndOfFrame();
			stateInfo = animator.GetCurrentAnimatorStateInfo(0);
			yield return new WaitForSeconds(stateInfo.length - Time.deltaTime);
		}
	}

	//크리티컬포인트 한계점 초과 연출 애니
	private IEnumerator ShowCritialPointExceed()
	{
		GameObject go = uiData.uiCritialPintExceed;
		go.SetActive(true);
		Animator animator = go.GetComponent<Animator>();
		yield return new WaitForEndOfFrame();
		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// The effect is hidden a frame's delta before its clip length ends.
		yield return new WaitForSeconds(stateInfo.length - Time.deltaTime);
		go.SetActive(false);
	}

	//보스
	private IEnumerator ShowCutInBoss(Unit unit)
	{
		uiData.uiCutinBoss.SetActive(true);

		if (unit.userCharacter != null)
		{
			// The name label is set only for units with a userCharacter; otherwise the cut-in
			// keeps its current text.
			UILabel unit_name = GameObjectExtension.FindComponentInChildren<UILabel>(uiData.uiCutinBoss, "Cut_in_NameTag/Label");
			unit_name.text = "[b]" + unit.UnitName + "[-]";
		}

		Animator animator = uiData.uiCutinBoss.GetComponent<Animator>();
		yield return new WaitForEndOfFrame();

		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		// The full clip length is waited, then 0.1 s more after hiding.
		yield return new WaitForSeconds(stateInfo.length);
		
		uiData.uiCutinBoss.SetActive(false);
		yield return new WaitForSeconds(0.1f);
	}

	//궁극기
	private IEnumerator ShowCutInUltimate(Unit unit)
	{
		// The Element value picks the slot, so it must be 1 to 5 to index the five preloaded
		// cut-ins.
		uiData.uiUltimate[(int)unit.Element - 1].SetActive(true);
		if (unit.userCharacter != null)
		{
			UITexture unit_image = GameObjectExtension.FindComponentInChildren<UITexture>(uiData.uiUltimate[(int)unit.Element - 1], "Cut_in_Character");
			unit_image.mainTexture = ResourceHelper.LoadCharacterImage(unit.resourceData.resImage);
			UILabel skill_name = GameObjectExtension.FindComponentInChildren<UILabel>(uiData.uiUltimate[(int)unit.Element - 1], "Cut_in_NameTag/Label");
			skill_name.text = unit.UltimateSkillData.SkillName;
		}

		Animator animator = uiData.uiUltimate[(int)unit.Element - 1].GetComponent<Animator>();
		yield return new WaitForEndOfFrame();

		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_LARGECUTIN, 1f);
		// The large cut-in sound plays, and the ultimate voice plays on AttackUnit, not on the
		// unit passed in.
		AttackUnit.PlaySound(Unit.UnitSoundEffectType.UltimateSkill);

		AnimatorStateInfo stateInfo = animator.GetCurrentAnimatorStateInfo(0);
		yield return new WaitForSeconds(stateInfo.length);

		uiData.uiUltimate[(int)unit.Element - 1].SetActive(false);
		yield return new WaitForSeconds(0.1f);
	}

	// Plays a UI animation to its end; a turn banner is hidden again, a stage result stays.
	private IEnumerator ShowUIAni(GameObject go, bool hideAtEnd)
	{
		go.SetActive(true);
		// The caller is held until the animation ends, since the wait is chained through yield
		// return.
		yield return StartCoroutine(WaitForAnimationEnd(go));
		if (hideAtEnd)
		{
			go.SetActive(false);
		}
	}

	//보스 경고
	private IEnumerator ShowUIAniBossWarning()
	{
		yield return StartCoroutine(ShowUIAni(uiData.uiWarningBoss, true));
	}

	//유저 턴
	private IEnumerator ShowUIAniNextTurnUserAndMyTurn()
	{
		yield return StartCoroutine(ShowUIAni(uiData.uiNexturnUser, true));
	}

	// In multiplayer the same user-turn banner opens the waiting state.
	private IEnumerator ShowUIAniNextTurnUserAndRemainingTurn()
	{
		yield return StartCoroutine(ShowUIAni(uiData.uiNexturnUser, true));
	}

	//몬스터 턴
	private IEnumerator ShowUIAniNextTurnEnermy()
	{
		yield return StartCoroutine(ShowUIAni(uiData.uiNexturnEnemy, true));
	}

	//스테이지 클리어
	private IEnumerator ShowUIAniStageClear()
	{
		// Stage results pass false, so the banner stays on screen.
		yield return StartCoroutine(ShowUIAni(uiData.uiStageClear, false));
	}

	//스테이지 실패
	private IEnumerator ShowUIAniStageFail()
	{
		yield return StartCoroutine(ShowUIAni(uiData.uiStageFail, false));
	}

	//스테이지 포기
	private IEnumerator ShowUIAniGiveUp()
	{
		yield return StartCoroutine(ShowUIAni(uiData.uiStageGiveUp, false));
	}

	//바닥 깜짝 이펙트
	public void ShowGroundRectBlack()
	{
		fullRectBlack.SetActive(true);

		Color colorStart = Color.black;
		colorStart.a = 0f;
		// The quad starts fully transparent and fades to about 63% black over 0.2 s; the callback
		// sets the exact end color after the tween.
		fullRectBlack.GetComponent<SpriteRenderer>().color = colorStart;

		Color colorEnd = Color.black;
		colorEnd.a = 0.627451f;
		Holoville.HOTween.Sequence grow = new Holoville.HOTween.Sequence();
		grow.AppendInterval(0f);
		grow.Append(HOTween.To(fullRectBlack.GetComponent<SpriteRenderer>(), 0.2f, new TweenParms().Prop("color", colorEnd)));
		grow.AppendCallback(delegate() {
			fullRectBlack.GetComponent<SpriteRenderer>().color = colorEnd;
		});
		grow.Play();
	}
	public void HideGroundRectBlack()
	{
		Color color = Color.black;
		color.a = 0f;
		Holoville.HOTween.Sequence grow = new Holoville.HOTween.Sequence();
		// The fade-out takes 2 s, and the quad is deactivated only in the callback after it ends.
		grow.Append(HOTween.To(fullRectBlack.GetComponent<SpriteRenderer>(), 2f, new TweenParms().Prop("color", color)));
		grow.AppendCallback(delegate() {
			fullRectBlack.GetComponent<SpriteRenderer>().color = color;
			fullRectBlack.SetActive(false);
		});
		grow.Play();
	}

	public void OnClickMenu()
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// 멈추고 팝업창을 띄운다
		GameEventManager.DispatchEvent(new BaseEvent("BaseEventPause"));
		ShowPopupPause();
	}

	/// <summary>
	/// OK (and the back key) closes it and resumes; cancel asks whether to give up the stage, which
	/// ends it as a surrender.
	/// </summary>
	public void ShowPopupPause()
	{
		// The field is set here so HidePopupPause can tell whether a pause is open.
		popupPause = UIPopupPause.Push();
		((UIPopupPause)popupPause).SetClearData(data.stageData.sRankClearTurn, GetCurrentStageRank());
		popupPause.onPopupMessage = delegate(UIPopupBase popupBase) {
			// Any message other than Ok opens the give-up confirm, which shows the current card
			// counts.
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				HidePopupPause();
				return;
			}

			UIPopupExitGameConfirm confirm = (UIPopupExitGameConfirm)UIPopupExitGameConfirm.Push();
			confirm.SetNormalCardCount((int)data.normalCardCount);
			confirm.SetSpecialCardCount((int)data.specialCardCount);
			confirm.onPopupMessage = delegate(UIPopupBase confirmBase) {
				if (confirmBase.popupParam.msg == UIPopupMsg.Ok)
				{
					HidePopupPause();
					exitType = GameExitType.ExitSurrender;
					ChangeState(GameState.ExitState);
				}
				else
				{
					// Declining pops only the confirm, so the pause popup stays open.
					UIPopupBase.Pop(confirmBase);
				}
			};
		};
	}

	/// <summary>
	/// Closes the pause popup, and the give-up question over it, and resumes; nothing happens when
	/// it is not open.
	/// </summary>
	public void HidePopupPause()
	{
		// Without an open pause nothing is cleared and no resume is sent, so pause and resume
		// events stay paired.
		if (popupPause != null)
		{
			popupPause = null;
			// UIPopupBase.Clear closes every stacked popup, including a give-up confirm on top of
			// the pause popup.
			UIPopupBase.Clear();
			GameEventManager.DispatchEvent(new BaseEvent("BaseEventResume"));
		}
	}

	public void UIMenuButtonSetActive(bool value)
	{
		uiData.uiMenuButton.gameObject.SetActive(value);
	}

	public void UIMenuButtonSetEnable(bool value)
	{
		uiData.uiMenuButton.isEnabled = value;
	}

	public void UIElementButtonSetActive(bool value)
	{
		uiData.uiElementsButton.gameObject.SetActive(value);
	}
	
	// UI 유저 초상화를 원래대로
	private void UIResetUserStatus()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;

		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];
			UIUserStatus uiUserStatus;
			if (GetUIUserStatus(unit, out uiUserStatus) == true)
			{
				// Every user portrait's flame glow is turned off.
				uiUserStatus.SetActiveFlameGlow(false);
			}
		}
	}

	// 유닛하고 매칭되는 UI 유저상태 불 효과 on
	private void UIActiveUserStatusFlameGlow(Unit target)
	{
		// All glows are cleared first, so at most one portrait glows afterward.
		UIResetUserStatus();

		UIUserStatus uiUserStatus;
		if (GetUIUserStatus(target, out uiUserStatus) == true)
		{
			uiUserStatus.SetActiveFlameGlow(true);
		}
	}

	private void HideUILabelCount()
	{
		for (int i = 0; i < uiData.uiUserStatusList.Length; ++i)
		{
			uiData.uiUserStatusList[i].SetActiveLabelCount(false);
		}
	}

	// 연속 몇킬인지 표시하는 라벨
	private void ShowUILabelCount()
	{
		// 멀티 only
		if (IsMultiPlay == true)
		{
			// 우선 모두 숨기고
			HideUILabelCount();

			// 자기 유닛만 표시
			UIUserStatus uiUserStatus;
			// The count label is shown, starting at 0, only with more than one connected user and
			// when the active unit belongs to this user.
			if (ConnectedUserCount > 1 && 
				ActiveUnit.OwnerUserOid == MyUserOid && 
				GetUIUserStatus(ActiveUnit, out uiUserStatus) == true)
			{
				uiUserStatus.SetActiveLabelCount(true);
				uiUserStatus.SetLabelCountValue(0);
			}
		}
	}
}
