/*
 * Drives the turn cycle of a battle as a set of state-entry coroutines that hand control to one
 * another through ChangeState. A turn ends in KillUnitState, which syncs results between host and
 * guests and plays the kill and loot animations. CheckTurnState then advances turn counters,
 * brings in standby mobs and fires skill objects. It ends by choosing the next round, a defeat
 * with the revive offer, or ReadyState, which picks the next unit and sends play to UserTurnState,
 * EnemyAttackState or WaitingState. Fields such as skip, attackEndData, waitTimeInWatingState and
 * exitType carry state between these states, and ExitState reports the outcome to the server
 * before loading the next scene.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;


public partial class GameManager
{
	/// <summary>
	/// Between turns: the units stand still and apart, the next turn is chosen and the battle is
	/// saved; a mob turn goes to the mobs, a user turn to the player whose unit is next (the others
	/// wait).
	/// </summary>
	IEnumerator ReadyStateEnter()
	{
		// Units are reset and penetration is fully processed before the next turn is computed, so
		// the saved battle reflects settled positions.
		ResetUnitState();
		yield return StartCoroutine(ProcessPenetration());
		
		ComputeGameTurn();
		// The host rolls the item for everyone (a single player hosts his own game).
		if(IsUserTurn && IsHost)
		{
			// The roll comes before ToSaveData, so the saved state already includes the rolled
			// item.
			RollGameItemSpawn();
		}
		ToSaveData();
		
		UIMenuButtonSetEnable(true);
		
		if(IsUserTurn)
		{
			// In multiplay only the owner of NextUnit takes the turn locally; everyone else
			// watches from WaitingState.
			ChangeState(IsMultiPlay && NextUnit.OwnerUserOid != MyUserOid ? GameManager.GameState.WaitingState : GameManager.GameState.UserTurnState);
		}
		else
		{
			// Mob turns are run by the host or by a single player; guests wait for the host's
			// results.
			ChangeState(IsMultiPlay && !IsHost ? GameManager.GameState.WaitingState : GameManager.GameState.EnemyAttackState);
		}
	}
	
	IEnumerator KillUnitStateEnter()
	{
		yield return null;
		
		// The owner is captured on entry, and every sync decision below compares against this
		// value.
		long currnetUserUnitOid = ActiveUnit.OwnerUserOid;
		
		var activeUnitList = EntityManager.ActiveUnitList;
		var userUnitList = EntityManager.UserUnitList;
		var mobUnitList = EntityManager.MobUnitList;
		for(int i=0; i<userUnitList.Count; i++)
		{
			userUnitList[i].HideTextThinking();
			userUnitList[i].HideBoosterFX();
		}	
		
		HideUserTurnMark();
		
		yield return null;
		
		if(IsMultiPlay)
		{
			if(IsHost)
			{
				if(ConnectedUserCount > 1)
				{
					// On another player's user turn the host pulls that player's end-of-attack
					// snapshot, unless the turn was skipped. The lists are matched by index, so
					// user and mob units must be in the same order on every client.
					if(!skip && IsUserTurn && currnetUserUnitOid != MyUserOid)
					{
						yield return this.StartCoroutine(CheckAttackEndData());
						
						if(attackEndData != null)
						{
							for(int i=0; i<attackEndData.userUnitList.Count; ++i)
							{
								RoomJsonDataUserUnit dataUnit = attackEndData.userUnitList[i];
								Unit unit = EntityManager.UserUnitList[i];
								unit.CenterPosition = (Vector3)dataUnit.p;
								
								unit.SetData("IB_SP" , attackEndData.sp[i]);
							}
							
							for(int i=0; i<attackEndData.mobUnitList.Count; ++i)
							{
								RoomJsonDataMobUnit dataMob = attackEndData.mobUnitList[i];
								Unit unit = EntityManager.MobUnitList[i];
								unit.CenterPosition = (Vector3)dataMob.p;
								unit.SetHP(dataMob.hp);
							}
							
							Unit.UserHP = attackEndData.hp;
							AttackUnit.feedbackData.AccumulatedHitCount = attackEndData.hitCount;
							AttackUnit.feedbackData.AccumulatedSlingShotHitCount = attackEndData.slingShotHitCount;
							AttackUnit.feedbackData.AccumulatedDamage = attackEndData.totalDamage;
							attackEndData = null;
						}
						attackEndData = null;
					}
					
					// When the local player owns the turn, the sync is deferred until after the
					// kill animations (see the block after the kills); otherwise the host first
					// waits for every guest to reach KillStatus.
					if (IsUserTurn && currnetUserUnitOid == MyUserOid)
					{
						// 유저 턴이 종료되었다! -> KillUnitState
						yield return null;
					}
					else
					{
						yield return StartCoroutine(CheckGuest(NetworkUser.NetworkUserStatusCode.KillStatus));
					}
				}
			}
			else
			{
				if (IsUserTurn && currnetUserUnitOid == MyUserOid)
				{
					// 유저 턴이 종료되었다! -> KillUnitState
					yield return null;
				}
				else
				{
					// A guest waits for the host's KillStatus before killing anything, unless it
					// owns the finished turn.
					yield return StartCoroutine(WaitHost(NetworkUser.NetworkUserStatusCode.KillStatus));
				}
			}
		}
		
		// 밀렸던 연타수 애니를 재생하고 0으로 만든다.
		if(AttackUnit
			&& AttackUnit.IsUser)
		{
			uiData.uiTotalAttack.SetTotalAttackCount(AttackUnit.feedbackData.AccumulatedDamage);
			uiData.uiTotalAttack.Play();
		}
		
		// 유닛들의 SP 셋팅
		StartCoroutine(UIUpdateSP());
		
		float delay = 0f;
		int deadUnitCount = 0;
		
		// At round end every still-living mob is killed, sleeping or not; otherwise only active
		// units that are alive and flagged Sleep die.
		if(IsRoundEnd())
		{
			for(int i=0; i<mobUnitList.Count; ++i)
			{
				var unit = mobUnitList[i];
				if(unit.IsAlive)
				{
					deadUnitCount++;
					// The callback runs when the kill finishes. A lootUnitId of 0 means no loot,
					// and a normal-grade character flies to the normal card counter. The counter
					// text is parsed with Convert.ToInt32, so it must always hold an integer, and
					// it grows only when the card arrives.
					unit.Kill(delay, target => {
						Unit t = target as Unit;
						if(t.lootData != null && t.lootData.lootUnitId !=0)
						{
							ExCharacterData characterData = CachedDataManager.GetExportCharacter(t.lootData.lootUnitId);
							if(characterData != null)
							{
								if(GameUtil.IsNormalGrade(characterData.grade))
								{
									GameUnitCard card = Singleton<FXManager>.Instance.ActivateFX("FX@GameLootNormalCard", false) as GameUnitCard;
									card.from = GameUtil.worldToUIPoint(t.CenterPosition);
									card.targetTransform = uiData.cardNormal.transform;
									card.Play(delegate() {
										string value = uiData.cachedCardNumber.text;
										value = (Convert.ToInt32(value)+1).ToString();
										uiData.cachedCardNumber.text = value;
										data.normalCardCount++;
									});
								}
								else
								{
									GameUnitCard card = Singleton<FXManager>.Instance.ActivateFX("FX@GameLootSpecialCard", false) as GameUnitCard;
									card.from = GameUtil.worldToUIPoint(t.CenterPosition);
									card.targetTransform = uiData.cardSpecial.transform;
									card.Play(delegate() {
										string value = uiData.cachedBoxNumber.text;
										value = (Convert.ToInt32(value)+1).ToString();
										uiData.cachedBoxNumber.text = value;
										data.specialCardCount++;
									});
								}
							}
						}
					});
					// Kills are staggered by 0.0 to 0.35 s each. For example, steps of 0.1, 0.2
					// and 0.3 give start delays of 0, 0.1 and 0.3, and after the loop delay = 0.6,
					// so the wait lasts 1.4 s.
					delay += 0.1f + UnityEngine.Random.Range(-0.1f, 0.25f);
					EntityManager.RemoveActiveUnit(unit);
				}
			}
			yield return new WaitForSeconds(delay+0.8f);
		}
		else
		{
			// The loop runs from the end, so removing units during it through RemoveActiveUnit
			// cannot make it skip an entry if that call shrinks this list.
			for(int i=activeUnitList.Count-1; i>=0; i--)
			{
				Unit unit = activeUnitList[i];
				if(unit.IsAlive && unit.Sleep)
				{
					if(unit.IsMob) ++deadUnitCount;
					unit.Kill(delay, target => {
						Unit t = target as Unit;
						if(t.lootData != null && t.lootData.lootUnitId !=0)
						{
							ExCharacterData characterData = CachedDataManager.GetExportCharacter(t.lootData.lootUnitId);
							if(characterData != null)
							{
								if(GameUtil.IsNormalGrade(characterData.grade))
								{
									GameUnitCard card = Singleton<FXManager>.Instance.ActivateFX("FX@GameLootNormalCard", false) as GameUnitCard;
									card.from = GameUtil.worldToUIPoint(t.CenterPosition);
									card.targetTransform = uiData.cardNormal.transform;
									card.Play(delegate() {
										string value = uiData.cachedCardNumber.text;
										value = (Convert.ToInt32(value)+1).ToString();
										uiData.cachedCardNumber.text = value;
										data.normalCardCount++;
									});
								}
								else
								{
									GameUnitCard card = Singleton<FXManager>.Instance.ActivateFX("FX@GameLootSpecialCard", false) as GameUnitCard;
									card.from = GameUtil.worldToUIPoint(target.CenterPosition);
									card.targetTransform = uiData.cardSpecial.transform;
									card.Play(delegate() {
										string value = uiData.cachedBoxNumber.text;
										value = (Convert.ToInt32(value)+1).ToString();
										uiData.cachedBoxNumber.text = value;
										data.specialCardCount++;
									});
								}
							}
						}
					});
					delay += 0.1f + UnityEngine.Random.Range(-0.1f, 0.25f);
					EntityManager.RemoveActiveUnit(unit);
				}
			}
			yield return new WaitForSeconds(delay + 0.8f);
		}
		
		uiData.cachedUIHitCombo.Hide();
		
		// skip is consumed here after it suppressed the attack-end snapshot above; it is set again
		// only by SkipStateEnter.
		skip = false;
		
		// This is the deferred sync for the turn owner, done after its own kills have played.
		if(IsMultiPlay)
		{
			if (IsUserTurn && currnetUserUnitOid == MyUserOid)
			{
				if(IsHost)
				{
					if(ConnectedUserCount > 1)
					{
						yield return StartCoroutine(CheckGuest(NetworkUser.NetworkUserStatusCode.KillStatus));
					}
				}
				else
				{
					yield return StartCoroutine(WaitHost(NetworkUser.NetworkUserStatusCode.KillStatus));
				}
			}
		}
		
		// Dead mobs are moved to a fixed spot and deactivated only after all kill delays and syncs
		// have elapsed.
		for(int i=0; i<mobUnitList.Count; i++)
		{
			Unit unit = mobUnitList[i];
			if(unit.IsDead)
			{
				unit.CenterPosition = new Vector3(10f, -10f);
				unit.gameObject.SetActive(false);
			}
		}
		
		ChangeState(GameManager.GameState.CheckTurnState);
	}

	IEnumerator CheckTurnStateEnter()
	{
		var activeUnitList = EntityManager.ActiveUnitList;
		var skillObjectList = EntityManager.SkillObjectList;
		
		UIResetUserStatus();

		yield return new WaitForSeconds(0.05f);				// 아직 지뢰가 다 안떨어진 시점에 지뢰를 지워버리면 스턴이 안걸리기 때문에...
		// At round end every remaining LandMine is destroyed, walking from the end so that
		// removals during the loop do not shift the entries still to be visited.
		if(IsRoundEnd())
		{
			// 남아있는 지뢰 모두 파괴
			for(int i=skillObjectList.Count-1; i>=0; i--)
			{
				var so = skillObjectList[i];
				if(so is LandMine)
				{
					GameObject.Destroy(so.gameObject);
				}
			}
		}
		
		yield return null;
		
		Unit unit;
		// After a user attack, every mob and skill object ticks one turn, and the turn counters
		// advance unless this was the end of the final round. After a mob attack, only that mob's
		// turn is reset.
		if(AttackUnit.IsUser)
		{
			unit = null;
			// 몹의 턴 초기화
			for(int i=0; i<activeUnitList.Count; i++)
			{
				unit = activeUnitList[i];
				// 버프 유지 턴 초기화
				if(unit.IsMob)
				{
					unit.Mob.UpdateTurn();
				}
			}
			
			// 몹 스킬 오브젝트의 턴 초기화
			for(int i=0; i<skillObjectList.Count; i++)
			{
				skillObjectList[i].UpdateTurn();
			}
			
			yield return new WaitForSeconds(0.1f);
			
			// The counters are skipped only when both the round has ended and it is the final
			// round.
			if(!IsRoundEnd() || !IsFinalRound)
			{
				data.currentTurn++;
				data.currentTurnInRound++;
				uiData.uiRankCount.SetStageInfo(GetCurrentStageRank(), GetCurrnetStageCount());
			}
		}
		else if(AttackUnit.IsMob)
		{
			// 몹의 턴을 초기화 한다.
			AttackUnit.Mob.ResetTurn();
		}
		
		if(!IsGameClear())
		{
			int deadUnitCount = 0;
			int standByUnitCount = 0;
			int enterUnitCount = 0;
			var delay = 0f;
			var mobUnitList = EntityManager.MobUnitList;
							
			for(int i=0; i<mobUnitList.Count; ++i)
			{
				unit = mobUnitList[i];
				if(unit.IsDead)
				{
					deadUnitCount++;
				}
				else if(unit.IsStandBy)
				{
					standByUnitCount++;
				}
			}
			// aliveUnit counts mobs that are neither dead nor in standby. For example, with 3
			// alive and 4 in standby, enterUnitCount = min(5-3, 4) = 2, so alive plus entering
			// never exceeds 5. If aliveUnit is 5 or more, the result is zero or negative and no
			// mob enters.
			var aliveUnit = mobUnitList.Count - deadUnitCount - standByUnitCount;
			enterUnitCount = Mathf.Min (5-aliveUnit, standByUnitCount);
			int count = 0;
			// 추가 등장한 몬스터
			List<Unit> newMobUnitList = new List<Unit>();
			if(enterUnitCount > 0)
			{
				for(int i=0; i<mobUnitList.Count; ++i)
				{
					unit = (Unit)mobUnitList[i];
					if(unit.IsStandBy)
					{
						unit.gameObject.SetActive(true);
						EntityManager.AddActiveUnit(unit);
						unit.IsStandBy = false;
						unit.gameObject.SetActive(true);
						
						// The k-th entering mob (count starting at 0) is placed at mob position
						// k+1, and each later mob starts 0.3 s after the previous one. With 2
						// entering, the wait below is 0.6 + 0.75 = 1.35 s.
						unit.DefulatCenterPosition = GameUtil.UserPositionToGamePosition(data.currentExportPositionData.GetMobPosition(count + 1));
						unit.MoveTo(unit.DefulatCenterPosition, delay, GameUtil.UserPositionToGamePosition(data.currentExportPositionData.GetMobPosition(count + 1)));
						delay += 0.3f;
						newMobUnitList.Add(unit);
						++count;
					}
					
					if(count == enterUnitCount)
					{
						break;
					}
				}
			}
			
			yield return new WaitForSeconds(delay+0.75f);
			
			// Status bars appear only after all entering mobs have finished moving.
			for(int i=0; i<newMobUnitList.Count; ++i)
			{
				unit = newMobUnitList[i];
				if(unit.IsMob)
				{
					unit.Mob.ShowUIMobStatus(1f);
				}
			}
			
			newMobUnitList.Clear();
			newMobUnitList = null;
		}
		
		UIUpdateMobCount();
		
		if(!IsRoundEnd())
		{
			bool bomb = false;
			for(int i=skillObjectList.Count-1; i>=0; i--)
			{
				var so = skillObjectList[i];
				// Because |= on bool does not short-circuit, Bomb() is called on every skill
				// object even after one has already returned true.
				bomb |= so.Bomb();
			}
			
			// 폭탄이 있으면 블럭游?파괴될 때까지 대기
			if(bomb)
			{
				yield return new WaitForSeconds(2f);
			}
		}

		yield return null;	// 유닛이 죽을 시간을 벌기 위해서, 한 프레임 쉰다.

		// Round end takes priority over defeat. The final round exits as cleared; otherwise the
		// round number is raised and the next round is loaded.
		if(IsRoundEnd())
		{
			if(IsFinalRound)
			{
				exitType = GameManager.GameExitType.ExitClear;
				ChangeState(GameManager.GameState.ExitState);
			}
			else
			{
				data.currentRound++;
				ChangeState(GameManager.GameState.LoadRoundState);
			}
		}
		else if(IsGameEnd())
		{
			UIMenuButtonSetEnable(false);
			HidePopupPause();
			for(int i=0; i<EntityManager.UserUnitList.Count; ++i)
			{
				unit = EntityManager.UserUnitList[i];
				unit.SetAnimation(Unit.UnitAnimationType.ANIM_FAIL, true);
				unit.SetAnimation(Unit.UnitAnimationType.ANIM_DEAD, true);	
			}
			
			// The continue BGM is restarted only if it is not already playing, so repeated defeats
			// do not restart it.
			if(!CachedSoundManager.IsPlaying(FGSoundDefine.BGM_BATTLE_CONTINUE))
			{
				CachedSoundManager.StopBGM();
				CachedSoundManager.PlayBGM(FGSoundDefine.BGM_BATTLE_CONTINUE, false, 1f);
			}
			
			Unit randomUnit = EntityManager.UserUnitList[UnityEngine.Random.Range(0, EntityManager.UserUnitList.Count)];
			randomUnit.PlaySound(Unit.UnitSoundEffectType.Defeat);
			
			yield return new WaitForSeconds(1.8f);
			
			// If some other path moved the game to ExitState during the 1.8 s wait, the revive
			// flow is abandoned.
			if((GameState)this.CurrentState == GameManager.GameState.ExitState) yield break;
			
			// Host and guests first sync on ReviveStatus. Then a single player or the host is
			// offered the revive popup, while a guest only waits for the host's choice.
			if(IsMultiPlay)
			{
				if(IsHost)
				{
					if(ConnectedUserCount > 1)
					{
						yield return StartCoroutine(CheckGuest(NetworkUser.NetworkUserStatusCode.ReviveStatus));
					}
				}
				else
				{
					yield return StartCoroutine(WaitHost(NetworkUser.NetworkUserStatusCode.ReviveStatus));
				}
			}

			if(!IsMultiPlay)
			{
				// HACK: Enimation / ReviveState 에서 중복으로 열려고 한다.
				StartCoroutine(ReadyReviveUnits());
				ShowPopupRevive();
			}
			else
			{
				if(IsHost)
				{
					StartCoroutine(ReadyReviveUnits());
					ShowPopupRevive();
				}
				else
				{
					StartCoroutine(ReadyReviveUnits());
					ChangeState(GameManager.GameState.ReviveWaitingState);
				}
			}
		}
		else
		{
			ChangeState(GameManager.GameState.ReadyState);
		}
	}

	IEnumerator WaitingStateEnter()
	{
		// Elapsed waiting time is reset here and accumulated by WaitingStateUpdateCo to detect
		// stalled turns.
		waitTimeInWatingState = 0f;
		
		if(IsUserTurn) 
		{
			// 플레이어 턴인 경우
			
			IsTouchUI = true;
			
			// UserTurnMark
			ChangeActiveUnit();
			UIActiveUserStatusFlameGlow(ActiveUnit);
			
			// 여기서 위급 UI 연결하면 됨
			if(!playedClimaxUI && uiData.uiBossHp.CurrentProgress <= 0.3f)
			{
				// 보스 HP 30% 미만시
				playedClimaxUI = true;
				yield return this.StartCoroutine(ShowCritialPointExceed());
			}
			
			yield return this.StartCoroutine(ShowUIAniNextTurnUserAndRemainingTurn());
			ShowUserTurnMark(ActiveUnit);
			
			SpawnGameItem();

			// Thinking~ Text
			ActiveUnit.ShowTextThinking();
						
			// 턴 방어막
			var activeUnitList = EntityManager.ActiveUnitList;
			for(int i=0; i<activeUnitList.Count; i++)
			{
				// Round-scoped buffs are checked only on the first turn of a round, when
				// currentTurnInRound is 0.
				if(data.currentTurnInRound == 0)
					activeUnitList[i].CheckBuffStateRound();
			}
			
			yield return new WaitForSeconds(0.1f);
			
			ActiveUnit.CheckBuffStateMyTurnEnter();
		}
		else
		{
			// 몹 턴인 경우
			var activeUnitList = EntityManager.ActiveUnitList;
			// The first alive, attack-enabled mob in active-list order becomes AttackUnit; if none
			// qualifies, AttackUnit keeps its previous value.
			foreach( Unit unit in activeUnitList ){
				if( unit.IsAlive && unit.IsMob && unit.Mob.enableAttack ){
					AttackUnit = unit;
					break;
				}
			}

			// 여기서 위급 UI 연결하면 됨
			if(!playedClimaxUI && uiData.uiBossHp.CurrentProgress <= 0.3f)
			{
				// 보스 HP 30% 미만시
				playedClimaxUI = true;
				yield return this.StartCoroutine(ShowCritialPointExceed());
				
				// Next Turn Monster
				if(PreviousTurnType != GameTurnType.TurnTypeEnemy) StartCoroutine(ShowUIAniNextTurnEnermy());
			}
			else
			{
				// Next Turn Monster
				if(PreviousTurnType != GameTurnType.TurnTypeEnemy) StartCoroutine(ShowUIAniNextTurnEnermy());
			}
		}
		
		yield return null;
	}
	
	private void WaitingStateUpdate()
	{
		// Started every update; the coroutine runs to its yield break at once, so each call is one
		// synchronous check.
		this.StartCoroutine(WaitingStateUpdateCo());
	}
	
	private IEnumerator WaitingStateUpdateCo()
	{
		if(IsHost)
		{
			// 유저가 나갔는데도 완료가 되지 않은 경우 Skip 해준다.
			NetworkUser networkUser = GetNetworkUser(AttackUnit.OwnerUserOid);
			// When the waited-on player is already listed as disconnected, the host tells the
			// server to skip that unit's turn and runs the skip locally.
			if(disconnectedNetworkUserList.Contains(networkUser))
			{
				StartCoroutine(CachedGameSocketManager.CallGameSkipTurn(AttackUnit.OwnerUserOid, AttackUnit.Uid));
				ChangeState(GameManager.GameState.SkipState);
			}
			else if(waitTimeInWatingState > 40f)
			{
				// After 40 s the host force-logs-out the stalled player. Resetting the timer to 20
				// means a further stall of 20 s triggers the same step again.
				waitTimeInWatingState = 20;
				AddDisconnectedUser(AttackUnit.OwnerUserOid);
				StartCoroutine(CachedGameSocketManager.CallForceLogout(AttackUnit.OwnerUserOid));
			}
		}
		else
		{
			if(waitTimeInWatingState > 50f)
			{
				waitTimeInWatingState = 0f;
				
				// After 50 s a guest gives up only when it is waiting on the host, either for a
				// host-owned unit or a mob turn that the host runs.
				if(AttackUnit.OwnerUserOid == HostUserOid || AttackUnit.IsMob)
				{
					ChangeState(GameManager.GameState.DisconnectedGuestState);
				}
			}
		}
		
		// Unscaled time is used so that the time scale cannot stretch the timeouts.
		waitTimeInWatingState += Time.unscaledDeltaTime;
		
		yield break;
	}
	
	IEnumerator WaitingStateExit()
	{
		touchArrow.End();
		UltimateSkillOff(AttackUnit);
		AttackUnit.HideTextThinking();
		yield return null;
	}
	
	// SkipState
	IEnumerator SkipStateEnter()
	{
		// Setting skip tells KillUnitStateEnter not to apply an attack-end snapshot for this turn.
		skip = true;
		
		HidePopupPause();
		UltimateSkillOff(AttackUnit);
		
		if(IsUserTurn)
		{
			// Buffs and turn buffs still tick on a skipped user turn, as if the turn had been
			// played.
			var activeUnitList = EntityManager.ActiveUnitList;
			for(int i=0; i<activeUnitList.Count; i++)
			{
				activeUnitList[i].CheckBuffState();
				activeUnitList[i].CheckTurnBuff();
			}
		}
		
		touchArrow.End();
		
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for(int i=0; i<userUnitList.Count; i++)
		{
			userUnitList[i].HideTextThinking();
		}
		
		yield return new WaitForSeconds(0.1f);	// 마지막 몬스터의 이동 경로가 보이지 않기 때문에...
		
		// The multiplay turn order is recomputed before the kill phase runs.
		ComputeMultiUserTurn();
		ChangeState(GameManager.GameState.KillUnitState);
	}
	
	IEnumerator ReviveStateEnter()
	{
		PlayBGM();
		
		// Revival restores the shared user HP to its maximum, sets every user unit's IB_SP to 100
		// and clears debuffs.
		Unit.UserHP = Unit.UserMaxHP;
		
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for(int i=0; i<userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i] as Unit;
			unit.gameObject.SetActive(true);
			unit.Alive = true;
			unit.RemoveDebuffs();
			unit.SetData("IB_SP" , 100);
			unit.SetAnimation(Unit.UnitAnimationType.ANIM_DEAD, false);
			unit.WhiteFX(0.5f, 0.1f, 1f);
			
			Singleton<FXManager>.Instance.ActivateFX("ef_birth", unit.BottomPosition, true);
		}
		StartCoroutine(UIUpdateSP());
		
		List<Unit> mobUnitList = EntityManager.MobUnitList;
		for(int i=0; i<mobUnitList.Count; ++i)
		{
			Unit mob = mobUnitList[i] as Unit;
			// Mob turn counters are reset so that the revived team does not face mobs
			// mid-countdown.
			mob.Mob.ResetTurn();
		}
		
		UIMenuButtonSetEnable(true);
		
		// The state change is made before the final yield, so the turn check resumes as if after a
		// normal turn.
		ChangeState(GameManager.GameState.CheckTurnState);
		
		yield return null;
	}
	
	/// <summary>
	/// OK buys the revival from the server and revives the team; cancel fails the stage. A refused
	/// purchase shows the server's error and asks again.
	/// </summary>
	void ShowPopupRevive()
	{
		UIPopupExitGameConfirm popup = UIPopupBase.Push("ui_popup_game_revive") as UIPopupExitGameConfirm;
		popup.SetNormalCardCount((int)data.normalCardCount);
		popup.SetSpecialCardCount((int)data.specialCardCount);
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
			// A refused purchase that is not an API error reopens the popup without showing a
			// message.
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiGameResurrection(IsSinglePlay, delegate(ApiHttpResult result) {
					if(result.isSuccess)
					{
						ChangeState(GameManager.GameState.ReviveState);
					}
					else if(result.isApiError)
					{
						Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, delegate { ShowPopupRevive(); });
					}
					else
					{
						ShowPopupRevive();
					}
				}));
			}
			else
			{
				exitType = GameManager.GameExitType.ExitFail;
				ChangeState(GameManager.GameState.ExitState);
			}
		};
	}

	IEnumerator ReviveWaitingStateEnter()
	{
		UIPopupExitGameConfirm popup = UIPopupBase.Push("ui_popup_game_revive_waiting") as UIPopupExitGameConfirm;
		popup.SetNormalCardCount((int)data.normalCardCount);
		popup.SetSpecialCardCount((int)data.specialCardCount);
		// The handler does nothing, so the guest cannot dismiss this popup; it is cleared only
		// when ReviveWaitingState exits.
		popup.onPopupMessage = o => {};
		yield return null;
	}
	
	IEnumerator ReviveWaitingStateExit()
	{
		UIPopupBase.Clear();
		yield return null;
	}

	IEnumerator ExitStateEnter()
	{
		CachedSoundManager.StopBGM();
		
		UIMenuButtonSetEnable(false);
		
		// User info, team and connected users are backed up before any exit path, so the backups
		// happen for clear, fail and surrender alike.
		CachedDataManager.BackupCurrentUserInfo();
		CachedDataManager.BackupCurrentBattleTeam();
		CachedDataManager.BackupConnectedNetworkUserList(this.connectedNetworkUserList);
		
		yield return new WaitForSeconds(0.1f);
		
		if(exitType == GameManager.GameExitType.ExitClear)
		{
			var activeUnitList = EntityManager.ActiveUnitList;
			for(int i=0; i<activeUnitList.Count; i++)
			{
				activeUnitList[i].SetAnimation(Unit.UnitAnimationType.ANIM_FRONT, true);
				activeUnitList[i].SetAnimation(Unit.UnitAnimationType.ANIM_VICTORY, true);
			}
			ActiveUnit.PlaySound(Unit.UnitSoundEffectType.Victory);
			
			CachedSoundManager.PlayBGM( FGSoundDefine.BGM_MISSIONCOMPLETE, false, 1f );
			
			yield return new WaitForSeconds(1.2f);
			yield return this.StartCoroutine(ShowUIAniStageClear());
			
			StartCoroutine( ProcessExit() );
		}
		else if(exitType == GameManager.GameExitType.ExitFail)
		{
			// On failure the save is removed first, and the main scene loads once the failed-stage
			// call answers, whatever its result.
			GameSave.RemoveSaveFile();
			
			yield return this.StartCoroutine(ShowUIAniStageFail());
			
			if(IsSinglePlay)
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiFailedStage(1, delegate(ApiHttpResult result) {
					MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
					Application.LoadLevel(SceneMode.MainGNB.ToString());
				}));
			}
			else
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiMultiFailedStage(1, delegate(ApiHttpResult result) {
					MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
					Application.LoadLevel(SceneMode.MainGNB.ToString());
				}));
			}
		}
		else if(exitType == GameManager.GameExitType.ExitSurrender)
		{
			// On surrender the failed-stage call is fired without waiting for it; the scene
			// changes right after the give-up animation.
			if(IsSinglePlay)
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiFailedStage(2, delegate(ApiHttpResult result) {

				}));
			}
			else
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiMultiFailedStage(2, delegate(ApiHttpResult result) {
					
				}));
			}
			
			for(int i=0; i<EntityManager.UserUnitList.Count; ++i)
			{
				Unit unit = EntityManager.UserUnitList[i];
				unit.SetAnimation(Unit.UnitAnimationType.ANIM_FAIL, true);
				unit.SetAnimation(Unit.UnitAnimationType.ANIM_DEAD, true);	
			}

			ActiveUnit.PlaySound(Unit.UnitSoundEffectType.Defeat);
			
			GameSave.RemoveSaveFile();
			
			yield return StartCoroutine(ShowUIAniGiveUp());
			
			MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
			Application.LoadLevel(SceneMode.MainGNB.ToString());
		}
	}

	IEnumerator DisconnectedGuestStateEnter()
	{
		// The socket is closed, any open popups are cleared, and a single message is shown.
		// Confirming it reports a failed stage with code 3 without waiting and returns to the main
		// scene.
		if(CachedGameSocketManager.IsConnected)
		{
			CachedGameSocketManager.SocketClose();
		}
		
		UIPopupBase.Clear();
		UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
		popup.PopupText = CachedDataManager.GetGameText("game_socket_close");
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
			StartCoroutine(Singleton<ApiManager>.Instance.ApiMultiFailedStage(3, null));
			MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
			Application.LoadLevel(SceneMode.MainGNB.ToString());
		};
		
		yield return null;
	}

	private IEnumerator UseMobActiveSkill(Unit target, bool renewData = true, int[] dataNumber = null)
	{
		target.Mob.EnableMobActiveSkill = false;
		// The active-skill index is the pattern's numeric value minus 3. For example, a pattern
		// value of 4 selects skill 1.
		var index = (int)target.Mob.CurrentMobPattern - 3;
		target.UseMobActiveSkill(index);
		yield break;
	}

	private IEnumerator ShootMobUnit(Unit target, Vector3 direction)
	{
		target.Attacker = true;

		// Only SlingShot and UltimateMove patterns aim and shoot, showing the arrow for 0.5 s
		// before Shoot. Every pattern then goes on to MoveState.
		if (target.Mob.CurrentMobPattern == MobPattern.SlingShot ||
				target.Mob.CurrentMobPattern == MobPattern.UltimateMove) {

			target.SetAnimation (Unit.UnitAnimationType.ANIM_PULL, true);
			target.SetAnimation (Unit.UnitAnimationType.ANIM_RUN, false);

			target.Direction = direction;

			target.Mob.ShowArrow (direction);
			yield return new WaitForSeconds (0.5f);
			target.Shoot (direction);

			target.SetAnimationPull (true);
			target.SetAnimationRun (true);
		}

		this.ChangeState(GameManager.GameState.MoveState);
	}
		
	#region Process Exit
	
	IEnumerator ProcessExit()
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		
		Unit mvpUnit = GetMVPUnit();
		
		Action<ApiHttpResult> action = delegate(ApiHttpResult result) {
			
			// An HTTP status error retries the whole exit at once with no limit. An API error
			// shows a popup, and once errorCount passes 3, closing it returns to the main scene
			// instead of retrying.
			Singleton<ApiManager>.Instance.ShowProgress = false;
			
			if(result.isHttpStatusError)
			{
				StartCoroutine(ProcessExit ());
				return;
			}
			
			if(result.isApiError)
			{
				Singleton<ApiManager>.Instance.ShowApiErrorPopup((FGHttpResult)result, delegate(UIPopupBase popupBase) 
				{
					if(++errorCount > 3)
					{
						MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
						Application.LoadLevel(SceneMode.MainGNB.ToString());
					}
					else
					{
						StartCoroutine(ProcessExit ());
					}
				});
				return;
			}
			
			// The save is removed only after the server has accepted the game end.
			GameSave.RemoveSaveFile();
			
			ExportCutSceneTitle exData = CachedDataManager.GetCutSceneTitleData(CachedDataManager.SelectedStageId, ExportCutSceneTitle.SceneType.GameExit);
			// A single-play stage with exit cut-scene data plays that scene before the result
			// scene loads.
			if(IsSinglePlay && exData != null)
			{
				StartCoroutine(ShowUIPopupCutSceneDialog(exData,delegate() {
					Application.LoadLevel(SceneMode.GameResult.ToString());
				}));
			}
			else
			{
				Application.LoadLevel(SceneMode.GameResult.ToString());
			}
		};
		
		feedback.ver = "1.0.4";
		feedback.userOid = MyUserOid;
		feedback.turn = data.currentTurn;
		feedback.userMaxHP = Unit.UserMaxHP;
		// The list is cleared first, so each retry of ProcessExit sends one entry per user unit
		// rather than adding duplicates.
		feedback.list.Clear();
		
		for(int i=0; i<EntityManager.UserUnitList.Count; i++)
		{
			Unit unit = EntityManager.UserUnitList[i];
			
			ApiFeedbackUnit feddbackUnit = new ApiFeedbackUnit();
			feddbackUnit.userOid = unit.UserOid;
			feddbackUnit.oid = unit.Uid;
			feddbackUnit.totDamage = unit.feedbackData.TotalAccumulatedDamage;
			feddbackUnit.maxDamage = unit.feedbackData.MaxAccumulatedDamage;
			feddbackUnit.totHit = unit.feedbackData.TotalAccumulatedHitCount;
			feddbackUnit.maxHit = unit.feedbackData.MaxAccumulatedHitCount;
			feddbackUnit.useUltimateCount = unit.feedbackData.UltimateCount;
			feedback.list.Add(feddbackUnit);
		}
		
		if(IsSinglePlay)
		{
			// The turn count sent to the server is currentTurn+1.
			StartCoroutine(apiManager.ApiGameEnd(mvpUnit.Uid, data.currentTurn+1, feedback, action));
		}
		else
		{
			// Multiplay also reports every other connected user's oid.
			var multiUserOidList = 
				connectedNetworkUserList.Where(u => u.UserOid != MyUserOid).Select(u => u.UserOid).ToArray();
			StartCoroutine(apiManager.ApiMultiGameEnd(mvpUnit.Uid, data.currentTurn+1, multiUserOidList, feedback, action));
		}
		
		yield return null;
	}
	#endregion
	
	/// <summary>
	/// Plays the cut scene and calls callback once the player has closed it.
	/// </summary>
	IEnumerator ShowUIPopupCutSceneDialog(ExportCutSceneTitle exData, Action callback)
	{
		bool closed = false;
		UIPopupCutScene popup = UIPopupCutScene.PushPopup(exData);
		popup.onPopupMessage = delegate(UIPopupBase popupBase) {
			UIPopupBase.Pop(popupBase);
			closed = true;
		};
		// The popup's handler sets closed, and this loop polls it once per frame before the
		// callback runs.
		while(!closed)
		{
			yield return null;
		}
		callback();
	}
	
	IEnumerator WaitGuestEnter()
	{
		readyGameStart = true;
		float waitTime = 0f;
		float callTime = 10f;
		float forceLogoutWaitTime = 60f;
		
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(CachedGameSocketManager.CallGameReady());
		// The first entry of networkUserList is marked connected before the wait loop begins.
		AddConnectedUser(networkUserList[0].UserOid);
		
		while(true)
		{
			// Each frame adds at most 0.05 s, so a long frame hitch cannot jump the timers ahead.
			waitTime += Mathf.Min(Time.deltaTime, 0.05f);
			
			// 10초가 지나면 한번 더 보낸다.
			if(waitTime > callTime)
			{
				// Ready is re-sent at 10, 15, 20 s and so on of waiting time.
				callTime += 5f;
				StartCoroutine(CachedGameSocketManager.CallGameReady());
			}
			
			// 60초 뒤에도 계속 대기할 경우 강제 종료시킨다.
			if(waitTime >= forceLogoutWaitTime)
			{
				// Force logout first runs at 60 s and then every 15 s (75, 90 and so on) for users
				// that are still not connected.
				forceLogoutWaitTime += 15f;
				
				List<Int64> newDisconnectedUserList = null;
				GetNewDisconnectedUserList(out newDisconnectedUserList);
				if(newDisconnectedUserList.Count > 0)
				{
					for(int i=0; i<newDisconnectedUserList.Count; ++i)
					{
						AddDisconnectedUser(newDisconnectedUserList[i]);
					}
					
					StartCoroutine(CachedGameSocketManager.CallForceLogout(newDisconnectedUserList.ToArray()));
				}
			}
			else if(ConnectedUserCount + DisconnectedUserCount == UserCount)
			{
				ComputeMultiUserTurn();
				break;
			}
			
			yield return null;
		}
		
		yield return new WaitForSeconds(1f);
		
		StartCoroutine(CachedGameSocketManager.CallGameStart());
	}
		
	IEnumerator WaitGameStart()
	{
		readyGameStart = true;
		gameStart = false;
		float waitngHostUserTime = 0f;
		
		while(true)
		{
			// gameStart is set elsewhere when the game starts. The wait gives up on socket loss or
			// after 90 s of frame time.
			if(gameStart)
			{
				break;
			}
			
			if(!CachedGameSocketManager.IsConnected)
			{
				ChangeState(GameManager.GameState.DisconnectedGuestState);
				break;
			}
			
			if(waitngHostUserTime >= 90f)
			{
				waitngHostUserTime = 0f;
				ChangeState(GameManager.GameState.DisconnectedGuestState);
				break;
			}
			
			waitngHostUserTime += Time.deltaTime;
			
			yield return null;
		}
	}
}
