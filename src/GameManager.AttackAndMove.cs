/*
 * Runs the attack-and-move part of a turn as coroutine state handlers on GameManager. On a user
 * turn, a press-drag-release on the main camera launches the attacking unit. On an enemy turn, the
 * first mob that is alive and allowed to attack acts and is launched. In the move state, the frame
 * loop handles skill input while the fixed-update coroutine steps the physics, until
 * CheckEndAttack reports the end. In multiplayer the shooting side records unit snapshots into
 * replay at tick 0, at active-skill ticks and at tick -1 (end); with replayMode set, the other
 * side overwrites unit state whenever its own tick matches. The fields tick, stiffenAction,
 * updateMove, sendReplay and replayMode are shared between the move-state handlers, so they must
 * count and reset in step.
 */
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class GameManager : StateMachineBase
{
	/// <summary>
	/// Resets the skip flag, the turn timer and the replay, plays the turn intro, then polls input
	/// once per frame. It ends only when the turn timer sets skipMyTurn or a drag is released past
	/// the cancel radius.
	/// </summary>
	private IEnumerator UserTurnStateEnter()
	{
		this.IsTouchUI = true;
		this.skipMyTurn = false;
		this.checkMyTurnElapsedTime = false;
		this.myTurnElapsedTime = 0f;
		this.replay.Reset();
		this.replay.userOid = this.MyUserOid;
		this.ChangeActiveUnit();
		this.UIActiveUserStatusFlameGlow(this.ActiveUnit);
		// The climax banner plays once per game, the first time the boss HP progress is 0.3 or
		// less.
		if (!this.playedClimaxUI && this.uiData.uiBossHp.CurrentProgress <= 0.3f)
		{
			this.playedClimaxUI = true;
			yield return base.StartCoroutine(this.ShowCritialPointExceed());
		}
		yield return base.StartCoroutine(this.ShowUIAniNextTurnUserAndMyTurn());
		this.ShowUserTurnMark(this.ActiveUnit);
		this.SpawnGameItem();
		this.AttackUnit.PlaySound(Unit.UnitSoundEffectType.Ready);
		List<Unit> aliveUnitList = EntityManager.ActiveUnitList;
		for (int i = 0; i < aliveUnitList.Count; i++)
		{
			// The round-start buff check runs only on the first turn of a round
			// (currentTurnInRound == 0).
			if (this.data.currentTurnInRound == 0)
			{
				aliveUnitList[i].CheckBuffStateRound();
			}
		}
		yield return new WaitForSeconds(0.1f);
		this.ActiveUnit.CheckBuffStateMyTurnEnter();
		yield return new WaitForSeconds(0.3f);
		// Gesture state: a drag counts once it passes 0.1 world units, and a pull shorter than 0.5
		// (0.25 squared) is a cancel. waitTime throttles arrow sync: the first send comes after
		// about 0.1 s, then about one per second.
		bool movedTouch = false;
		float movedTouchDistance = 0.1f;
		bool slingshotReady = false;
		bool slingshotCancel = true;
		float toucheCancleRadiusSqr = 0.25f;
		Vector3 beginTouchPosition = Vector3.zero;
		Vector3 endTouchPosition = Vector3.zero;
		float waitTime = 0.1f;
		// The 20-second timer starts only here, so the intro animations and waits above do not use
		// up the player's time.
		this.checkMyTurnElapsedTime = true;
		this.myTurnElapsedTime = 0f;
		this.ShowUILabelCount();
		for (;;)
		{
			// When the timer expires, the host reports a skip and moves to SkipState. A guest only
			// reports no action and leaves the coroutine without changing state.
			if (this.skipMyTurn)
			{
				if (this.IsHost)
				{
					base.StartCoroutine(this.CachedGameSocketManager.CallGameSkipTurn(this.MyUserOid, this.AttackUnit.Uid));
					this.ChangeState(GameManager.GameState.SkipState);
				}
				else
				{
					base.StartCoroutine(this.CachedGameSocketManager.CallGameNoAction(this.AttackUnit.Uid));
				}
				yield break;
			}
			bool inputDown = Input.GetMouseButtonDown(0);
			Vector3 inputPosition = this.CachedMainCamera.ScreenToWorldPoint(Input.mousePosition);
			// A press counts only at world y of -3 or more, inside the camera's horizontal pixel
			// range, and not over the UI.
			if (inputDown && inputPosition.y >= -3f && Input.mousePosition.x >= this.CachedMainCamera.pixelRect.xMin && Input.mousePosition.x <= this.CachedMainCamera.pixelRect.xMax && !UICamera.isOverUI)
			{
				this.SetAnimationFenceAttack(true);
				slingshotReady = true;
				slingshotCancel = true;
				movedTouch = false;
				beginTouchPosition = this.GetMousePosition();
				this.touchArrow.SetTarget(this.AttackUnit);
				this.touchArrow.Ready();
				this.AttackUnit.SetAnimationPull(true);
				this.CachedSoundManager.PlayEFT(FGSoundDefine.EFFECT_SLINGSHOT_READY, 1f);
				if (this.IsMultiPlay)
				{
					base.StartCoroutine(this.CachedGameSocketManager.CallGameUnitTouchArrowData(Vector3.zero, true, false));
				}
				// While pulling, every active unit shows its barrier FX and skill or knockback
				// icons, and users hide their area marker. Mouse-up and UserTurnStateExit undo
				// these.
				for (int j = 0; j < EntityManager.ActiveUnitList.Count; j++)
				{
					Unit unit = EntityManager.ActiveUnitList[j];
					unit.SetActiveFXBarrier(true);
					if (unit.IsUser)
					{
						unit.User.SetActiveUIIconActiveSkill(true);
						unit.SetActiveFXAreaPosition(false);
					}
					if (unit.IsMob)
					{
						unit.Mob.SetActiveUIIconIgnoreKnockback(true);
					}
				}
			}
			if (slingshotReady && Input.GetMouseButton(0))
			{
				endTouchPosition = this.GetMousePosition();
				// Once movedTouch is set it stays true until the next press, even if the finger
				// returns near the start.
				if (Vector3.Distance(beginTouchPosition, endTouchPosition) > movedTouchDistance)
				{
					movedTouch = true;
				}
				if (movedTouch)
				{
					// The shot direction is start minus current, so the unit flies opposite to the
					// drag. Example: start (0,0), drag to (0.3,-0.4) gives (-0.3,0.4); its
					// sqrMagnitude of 0.25 is not below the cancel limit, so the arrow shows and
					// the camera zooms to 0.93.
					Vector3 direction = beginTouchPosition - endTouchPosition;
					this.AttackUnit.Direction = direction;
					this.AttackUnit.LookAtDirection = direction;
					if (direction.sqrMagnitude >= toucheCancleRadiusSqr)
					{
						slingshotCancel = false;
						this.touchArrow.SetActiveArrow(true);
						CameraExtension.ZoomCamera(new Vector3(0f, 0f, 0f), 0.93f, 0.3f, 0.3f, EaseType.EaseOutQuad, EaseType.EaseOutQuad);
					}
					else
					{
						slingshotCancel = true;
						this.touchArrow.SetActiveArrow(false);
					}
				}
			}
			if (Input.GetMouseButtonUp(0))
			{
				// The FX and icon reset runs on every mouse-up, even when no slingshot was armed.
				for (int k = 0; k < EntityManager.ActiveUnitList.Count; k++)
				{
					Unit unit2 = EntityManager.ActiveUnitList[k];
					unit2.SetActiveFXBarrier(false);
					if (unit2.IsUser)
					{
						unit2.User.SetActiveUIIconActiveSkill(false);
						unit2.SetActiveFXAreaPosition(true);
					}
					if (unit2.IsMob)
					{
						unit2.Mob.SetActiveUIIconIgnoreKnockback(false);
					}
				}
				this.SetAnimationFenceAttack(false);
				endTouchPosition = this.GetMousePosition();
				if (slingshotReady)
				{
					CameraExtension.ZoomCamera(Vector3.zero, 1f, 0.3f, 0.3f, EaseType.EaseOutQuad, EaseType.EaseOutQuad);
					slingshotReady = false;
					this.touchArrow.End();
					// A cancelled pull restores the idle pose and turn mark and tells peers to
					// hide the arrow. The loop keeps running, so the player can pull again.
					if (slingshotCancel)
					{
						this.AttackUnit.SetAnimationPull(false);
						this.ShowUserTurnMark(this.ActiveUnit);
						if (this.IsMultiPlay)
						{
							base.StartCoroutine(this.CachedGameSocketManager.CallGameUnitTouchArrowData(Vector3.zero, false, false));
						}
					}
					else
					{
						// The final direction comes from the release position. Its length scales
						// the arrow, and in multiplayer it is also stored in replay.
						Vector3 direction = beginTouchPosition - endTouchPosition;
						this.touchArrow.SetTouchArrowDirection(direction);
						this.touchArrow.SetTouchArrowScale(direction.magnitude);
						this.ShootUnit(this.AttackUnit, direction);
						if (this.IsMultiPlay)
						{
							base.StartCoroutine(this.CachedGameSocketManager.CallGameUnitTouchArrowData(direction, true, true));
							this.replay.shootDirection = new Vector2Serialize(direction);
						}
						this.ChangeState(GameManager.GameState.MoveState);
						break;
					}
				}
			}
			// While armed, the arrow follows the pointer every frame. Peers get updates only when
			// waitTime drops below zero.
			if (slingshotReady)
			{
				Vector3 mousePosition = this.GetMousePosition();
				Vector3 direction = beginTouchPosition - mousePosition;
				this.touchArrow.SetTouchArrowDirection(direction);
				this.touchArrow.SetTouchArrowScale(direction.magnitude);
				if (this.IsMultiPlay)
				{
					if (waitTime < 0f)
					{
						waitTime = 1f;
						base.StartCoroutine(this.CachedGameSocketManager.CallGameUnitTouchArrowData(direction, true, false));
					}
					else
					{
						waitTime -= Time.deltaTime;
					}
				}
			}
			yield return null;
		}
		yield return null;
	}

	private void UserTurnStateUpdate()
	{
		// UserTurnStateUpdateCo never yields before it ends, so it runs to completion inside
		// StartCoroutine on each update call.
		base.StartCoroutine(this.UserTurnStateUpdateCo());
	}

	private IEnumerator UserTurnStateUpdateCo()
	{
		// The timer counts only in multiplayer with more than one connected user, after input
		// polling has begun. It uses unscaled time, so time scale does not stretch it.
		if (this.IsMultiPlay && this.ConnectedUserCount > 1 && this.checkMyTurnElapsedTime)
		{
			this.myTurnElapsedTime += Time.unscaledDeltaTime;
			if (this.ActiveUnit.OwnerUserOid == this.MyUserOid)
			{
				UIUserStatus pinfo;
				if (this.GetUIUserStatus(this.ActiveUnit, out pinfo))
				{
					// The countdown label shows the remaining seconds rounded up (elapsed 3.2
					// shows 17), and only the local owner's status updates it. The 20-second
					// timeout applies whoever owns the active unit.
					pinfo.SetLabelCountValue(Mathf.CeilToInt(20f - this.myTurnElapsedTime));
				}
			}
			if (this.myTurnElapsedTime >= 20f)
			{
				this.skipMyTurn = true;
				this.HideUILabelCount();
			}
		}
		yield break;
	}

	private IEnumerator UserTurnStateExit()
	{
		// Undoes everything the gesture may have left on (fence animation, ultimate skill,
		// countdown, arrow, unit FX, icons, zoom), however the user turn ended.
		this.IsTouchUI = false;
		this.SetAnimationFenceAttack(false);
		this.UltimateSkillOff(this.AttackUnit, false);
		this.HideUILabelCount();
		this.touchArrow.End();
		for (int i = 0; i < EntityManager.ActiveUnitList.Count; i++)
		{
			Unit unit = EntityManager.ActiveUnitList[i];
			unit.SetActiveFXBarrier(false);
			if (unit.IsUser)
			{
				unit.User.SetActiveUIIconActiveSkill(false);
				unit.SetActiveFXAreaPosition(true);
			}
			if (unit.IsMob)
			{
				unit.Mob.SetActiveUIIconIgnoreKnockback(false);
			}
		}
		CameraExtension.ZoomCamera(Vector3.zero, 1f, 0.3f, 0.3f, EaseType.EaseOutQuad, EaseType.EaseOutQuad);
		yield return null;
		yield break;
	}

	private IEnumerator EnemyAttackStateEnter()
	{
		// The climax banner shows once, as in the user turn. The enemy-turn banner is skipped when
		// the previous turn was already an enemy turn, so back-to-back mob attacks do not repeat
		// it.
		if (!this.playedClimaxUI && this.uiData.uiBossHp.CurrentProgress <= 0.3f)
		{
			this.playedClimaxUI = true;
			yield return base.StartCoroutine(this.ShowCritialPointExceed());
			if (this.PreviousTurnType != GameManager.GameTurnType.TurnTypeEnemy)
			{
				yield return base.StartCoroutine(this.ShowUIAniNextTurnEnermy());
			}
		}
		else if (this.PreviousTurnType != GameManager.GameTurnType.TurnTypeEnemy)
		{
			yield return base.StartCoroutine(this.ShowUIAniNextTurnEnermy());
		}
		List<Unit> mobUnitList = EntityManager.MobUnitList;
		// The attacker is the first mob in MobUnitList order that is alive and has enableAttack
		// set.
		for (int i = 0; i < mobUnitList.Count; i++)
		{
			Unit unit = mobUnitList[i];
			if (unit.IsAlive && unit.IsMob && unit.Mob.enableAttack)
			{
				this.AttackUnit = unit;
				break;
			}
		}
		this.AttackUnit.Attacker = true;
		this.AttackUnit.feedbackData.Reset();
		yield return null;
		Vector3 direction;
		// Act picks the launch direction from the active units. In multiplayer only the host
		// renews the mob skill data and sends the shot to peers; single play renews it locally.
		this.AttackUnit.Mob.Act(EntityManager.ActiveUnitList, out direction);
		if (this.IsMultiPlay)
		{
			if (this.IsHost)
			{
				this.AttackUnit.RenewMobActiveSkillData();
				base.StartCoroutine(this.CachedGameSocketManager.CallGameShootingMobUnit(this.AttackUnit, direction));
			}
		}
		else
		{
			this.AttackUnit.RenewMobActiveSkillData();
		}
		yield return base.StartCoroutine(this.ShootMobUnit(this.AttackUnit, direction));
		yield break;
	}

	private IEnumerator MoveStateEnter()
	{
		// tick and sendReplay restart for each move, and MoveStateFixedUpdateCo and MoveStateExit
		// rely on them.
		this.tick = 0;
		this.sendReplay = false;
		this.touchArrow.End();
		List<Unit> aliveUnitList = EntityManager.ActiveUnitList;
		if (this.AttackUnit.IsUser)
		{
			this.AttackUnit.SetAnimation(Unit.UnitAnimationType.ANIM_PULL, false);
			this.AttackUnit.SetAnimation(Unit.UnitAnimationType.ANIM_RUN, true);
		}
		else if (this.AttackUnit.Mob.CurrentMobPattern == MobPattern.SlingShot)
		{
			this.AttackUnit.SetAnimation(Unit.UnitAnimationType.ANIM_PULL, false);
			this.AttackUnit.SetAnimation(Unit.UnitAnimationType.ANIM_RUN, true);
		}
		this.stiffenAction = false;
		bool useSkill = false;
		float delayTime = 0.15f;
		float currentTime = 0f;
		// The shooting user's side records a tick 0 snapshot. In replay mode the first stored
		// snapshot, if it is tick 0, is applied and removed. The user loop assumes exactly four
		// user units.
		if (this.IsMultiPlay)
		{
			if (!this.replayMode)
			{
				if (this.tick == 0 && this.AttackUnit.IsUser)
				{
					RoomJsonReplayTickData data = new RoomJsonReplayTickData();
					data.tick = 0;
					data.RecordUserUnitList(EntityManager.UserUnitList);
					data.RecordMobUnitList(EntityManager.MobUnitList);
					this.replay.replayTickDataList.Add(data);
				}
			}
			else if (this.replay.replayTickDataList.Count > 0)
			{
				RoomJsonReplayTickData redata = this.replay.replayTickDataList[0];
				if (redata.tick == 0)
				{
					for (int i = 0; i < 4; i++)
					{
						RoomJsonDataUserUnit unitData = redata.userUnitList[i];
						Unit unit = EntityManager.UserUnitList[i];
						unit.CenterPosition = (Vector3)unitData.p;
						unit.Direction = (Vector3)unitData.d;
						unit.CurrentMoveSpeed = unitData.speed;
						unit.currentMoveDistance = unitData.dist;
					}
					for (int j = 0; j < redata.mobUnitList.Count; j++)
					{
						RoomJsonDataMobUnit unitData2 = redata.mobUnitList[j];
						Unit unit2 = EntityManager.MobUnitList[j];
						unit2.CenterPosition = (Vector3)unitData2.p;
						unit2.Direction = (Vector3)unitData2.d;
						unit2.CurrentMoveSpeed = unitData2.speed;
						unit2.currentMoveDistance = unitData2.dist;
						unit2.SetHP(unitData2.hp);
					}
					this.replay.replayTickDataList.RemoveAt(0);
				}
			}
		}
		// Each frame: wait out any hit-stiffness, fire mob active or ultimate skills, handle user
		// ultimate and active-skill taps, then re-enable movement and test for the end of the
		// attack.
		for (;;)
		{
			// With updateMove false, fixed updates skip the physics step while stiffness waits or
			// skill coroutines run, though tick still advances.
			this.updateMove = false;
			// Stiffness holds the frame loop for up to 0.15 s. A tap during it is kept in
			// useSkill, so skill input is not lost.
			while (this.stiffenAction && currentTime <= delayTime)
			{
				if (!useSkill && !UICamera.isOverUI)
				{
					useSkill = Input.GetMouseButtonDown(0);
				}
				currentTime += Time.deltaTime;
				yield return null;
			}
			this.stiffenAction = false;
			currentTime = 0f;
			if (this.AttackUnit.IsMob && this.AttackUnit.Mob.EnableMobActiveSkill)
			{
				// A mob's active skill fires at most once per move, only for patterns Active_01 to
				// Active_04. The flag is cleared before the coroutine starts.
				if (this.AttackUnit.Mob.CurrentMobPattern == MobPattern.Active_01 || this.AttackUnit.Mob.CurrentMobPattern == MobPattern.Active_02 || this.AttackUnit.Mob.CurrentMobPattern == MobPattern.Active_03 || this.AttackUnit.Mob.CurrentMobPattern == MobPattern.Active_04)
				{
					this.AttackUnit.Mob.EnableMobActiveSkill = false;
					this.replay.ultimateSkillTick = this.tick;
					yield return base.StartCoroutine(this.UseMobActiveSkill(this.AttackUnit, true, null));
				}
			}
			if (this.AttackUnit.IsMob && this.AttackUnit.Mob.EnableMobUltimateSkill)
			{
				// A mob's ultimate fires when its pattern is UltimateStand or once it has hit
				// anything during this attack.
				if (this.AttackUnit.Mob.CurrentMobPattern == MobPattern.UltimateStand || this.AttackUnit.feedbackData.AccumulatedHitCount > 0)
				{
					this.AttackUnit.Mob.EnableMobUltimateSkill = false;
					this.replay.ultimateSkillTick = this.tick;
					yield return base.StartCoroutine(this.UseUltimateSkill());
				}
			}
			// A user ultimate sets sendReplay and sends the replay to the other side before the
			// skill plays, so MoveStateExit will not send it again.
			if (!UICamera.isOverUI && this.AttackUnit.IsUltimateSkillOn && (useSkill || Input.GetMouseButtonDown(0)) && this.AttackUnit.IsUser)
			{
				this.replay.ultimateSkillTick = this.tick;
				this.sendReplay = true;
				if (this.IsMultiPlay)
				{
					if (this.IsHost)
					{
						base.StartCoroutine(this.CachedGameSocketManager.CallGameReplayDataToGuest(this.replay));
					}
					else
					{
						base.StartCoroutine(this.CachedGameSocketManager.CallGameReplayDataToHost(this.replay));
					}
				}
				yield return base.StartCoroutine(this.UseUltimateSkill());
			}
			// The active skill is skipped in replay mode because replay triggers it by
			// activeSkillTick in the fixed update. Using it stops and brakes the unit, and in
			// multiplayer a snapshot is saved at that tick.
			if (!this.replayMode && !UICamera.isOverUI && (useSkill || Input.GetMouseButtonDown(0)) && this.AttackUnit.EnableActiveSkill && this.AttackUnit.IsUser)
			{
				this.replay.activeSkillTick = this.tick;
				this.AttackUnit.UseActiveSkill();
				this.ClearUnitCollisionList(this.AttackUnit);
				this.AttackUnit.CurrentMoveSpeed = 0f;
				this.AttackUnit.currentMoveDistance = 0f;
				this.AttackUnit.Breaking = true;
				if (this.IsMultiPlay)
				{
					RoomJsonReplayTickData data2 = new RoomJsonReplayTickData();
					data2.tick = this.tick;
					data2.RecordUserUnitList(EntityManager.UserUnitList);
					data2.RecordMobUnitList(EntityManager.MobUnitList);
					this.replay.replayTickDataList.Add(data2);
				}
			}
			this.updateMove = true;
			if (this.CheckEndAttack())
			{
				break;
			}
			if (this.stiffenAction)
			{
				currentTime = 0f;
			}
			yield return null;
		}
		// After the attack ends, play moves to KillUnitState.
		this.ChangeState(GameManager.GameState.KillUnitState);
		yield break;
	}

	private void MoveStateFixedUpdate()
	{
		// Like the user-turn update, the coroutine finishes inside StartCoroutine, so each fixed
		// update does one complete step.
		base.StartCoroutine(this.MoveStateFixedUpdateCo());
	}

	private IEnumerator MoveStateFixedUpdateCo()
	{
		List<Unit> aliveUnitList = EntityManager.ActiveUnitList;
		List<Unit> userUnitList = EntityManager.UserUnitList;
		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;
		// Under stiffness neither tick nor the physics advance, so both sides keep counting the
		// same ticks.
		if (this.stiffenAction)
		{
			yield break;
		}
		this.tick++;
		if (this.updateMove && !this.ultimateSkillMode)
		{
			// All four skill collision checks run, but each assignment replaces the last, so
			// stiffenAction keeps the mob ultimate check's result.
			this.stiffenAction = SkillManager.CheckForCollisionUltimateSkill(EntityManager.ActiveUnitList);
			this.stiffenAction = SkillManager.CheckForCollisionActiveSkill(EntityManager.ActiveUnitList);
			this.stiffenAction = SkillManager.CheckForCollisionMobActiveSkill(EntityManager.ActiveUnitList);
			this.stiffenAction = SkillManager.CheckForCollisionMobUltimateSkill(EntityManager.ActiveUnitList);
			this.CheckSkillObjectCollision();
			this.KillSkillObject();
			// Step order: clear wall flags and update units, then detect and resolve unit
			// collisions, then walls, then skill objects, then item pickups.
			for (int i = 0; i < aliveUnitList.Count; i++)
			{
				Unit unit = aliveUnitList[i];
				unit.collisionWall = false;
				unit.UpdateUnit();
			}
			this.CheckForCollision();
			this.ResolveCollisions();
			for (int j = 0; j < aliveUnitList.Count; j++)
			{
				Unit unit2 = aliveUnitList[j];
				this.CheckForCollisionWall(unit2, true, true);
			}
			for (int k = 0; k < skillObjectList.Count; k++)
			{
				SkillObject shape = skillObjectList[k];
				shape.UpdateMove();
			}
			List<GameItem> gameItemList = EntityManager.GameItemList;
			// Walking from the end keeps the loop valid if DeleteGameItem removes the item from
			// this list. An item goes to the first alive user whose distance is within the two
			// radii summed; once Used, later users skip it.
			for (int l = gameItemList.Count - 1; l >= 0; l--)
			{
				GameItem item = gameItemList[l];
				for (int m = 0; m < userUnitList.Count; m++)
				{
					Unit unit3 = userUnitList[m];
					if (!item.Used && unit3.IsAlive)
					{
						float distance = Vector3.Distance(item.transform.position, unit3.CenterPosition);
						if (distance <= item.Radius + unit3.Radius)
						{
							item.OnUnitCollision(unit3);
						}
					}
				}
				if (item.Used)
				{
					EntityManager.DeleteGameItem(item);
				}
			}
		}
		if (this.IsMultiPlay && this.replayMode)
		{
			if (this.replay.replayTickDataList.Count > 0)
			{
				RoomJsonReplayTickData redata = this.replay.replayTickDataList[0];
				// Only the head snapshot is checked, and it is applied only when its tick equals
				// the current tick, so snapshots must be stored in tick order.
				if (redata.tick == this.tick)
				{
					for (int i2 = 0; i2 < 4; i2++)
					{
						RoomJsonDataUserUnit unitData = redata.userUnitList[i2];
						Unit unit4 = EntityManager.UserUnitList[i2];
						unit4.CenterPosition = (Vector3)unitData.p;
						unit4.Direction = (Vector3)unitData.d;
						unit4.CurrentMoveSpeed = unitData.speed;
						unit4.currentMoveDistance = unitData.dist;
					}
					for (int j2 = 0; j2 < redata.mobUnitList.Count; j2++)
					{
						RoomJsonDataMobUnit unitData2 = redata.mobUnitList[j2];
						Unit unit5 = EntityManager.MobUnitList[j2];
						unit5.CenterPosition = (Vector3)unitData2.p;
						unit5.Direction = (Vector3)unitData2.d;
						unit5.CurrentMoveSpeed = unitData2.speed;
						unit5.currentMoveDistance = unitData2.dist;
						unit5.SetHP(unitData2.hp);
					}
					this.replay.replayTickDataList.Remove(redata);
				}
			}
			// On a device that does not own the active unit, the owner's active skill and ultimate
			// are replayed at the same tick they were recorded.
			if (this.IsUserTurn && this.IsMultiPlay && this.ActiveUnit.OwnerUserOid != this.MyUserOid)
			{
				if (this.replay.activeSkillTick == this.tick)
				{
					this.AttackUnit.CurrentMoveSpeed = 0f;
					this.AttackUnit.currentMoveDistance = 0f;
					this.AttackUnit.UseActiveSkill();
					this.ClearUnitCollisionList(this.AttackUnit);
				}
				if (this.replay.ultimateSkillTick == this.tick)
				{
					base.StartCoroutine(this.UseUltimateSkill());
				}
			}
		}
		yield break;
	}

	private IEnumerator MoveStateExit()
	{
		// Waits one frame first. A user who used the ultimate then has its IB_SP set to 0.
		yield return null;
		if (this.AttackUnit.IsUser && this.AttackUnit.IsUltimateSkillOn)
		{
			this.AttackUnit.SetData("IB_SP", 0, null);
		}
		if (this.IsUserTurn)
		{
			List<Unit> aliveUnitList = EntityManager.ActiveUnitList;
			for (int i = 0; i < aliveUnitList.Count; i++)
			{
				aliveUnitList[i].CheckBuffState();
				aliveUnitList[i].CheckTurnBuff();
			}
		}
		if (this.IsMultiPlay && this.IsUserTurn)
		{
			// The replaying side applies the end snapshot (tick -1) wherever it sits in the list.
			// When ultimateSkillTick is -1, HP, each of the four users' SP and the attacker's hit
			// and damage totals come from the replay.
			if (this.replayMode)
			{
				if (this.replay.replayTickDataList.Count > 0)
				{
					RoomJsonReplayTickData redata = this.replay.replayTickDataList.Find((RoomJsonReplayTickData r) => r.tick == -1);
					if (redata != null && redata.tick == -1)
					{
						for (int i2 = 0; i2 < 4; i2++)
						{
							RoomJsonDataUserUnit unitData = redata.userUnitList[i2];
							Unit unit = EntityManager.UserUnitList[i2];
							unit.CenterPosition = (Vector3)unitData.p;
							unit.Direction = (Vector3)unitData.d;
							unit.CurrentMoveSpeed = unitData.speed;
							unit.currentMoveDistance = unitData.dist;
						}
						for (int j = 0; j < redata.mobUnitList.Count; j++)
						{
							RoomJsonDataMobUnit unitData2 = redata.mobUnitList[j];
							Unit unit2 = EntityManager.MobUnitList[j];
							unit2.CenterPosition = (Vector3)unitData2.p;
							unit2.Direction = (Vector3)unitData2.d;
							unit2.CurrentMoveSpeed = unitData2.speed;
							unit2.currentMoveDistance = unitData2.dist;
							unit2.SetHP(unitData2.hp);
						}
						this.replay.replayTickDataList.Remove(redata);
					}
				}
				if (this.replay.ultimateSkillTick == -1)
				{
					Unit.UserHP = this.replay.hp;
					for (int i3 = 0; i3 < 4; i3++)
					{
						EntityManager.UserUnitList[i3].SetData("IB_SP", this.replay.sp[i3], null);
					}
					this.AttackUnit.feedbackData.AccumulatedHitCount = this.replay.hitCount;
					this.AttackUnit.feedbackData.AccumulatedSlingShotHitCount = this.replay.slingShotHitCount;
					this.AttackUnit.feedbackData.AccumulatedDamage = this.replay.totalDamage;
				}
			}
			else if (!this.sendReplay)
			{
				RoomJsonReplayTickData replayData = new RoomJsonReplayTickData();
				replayData.tick = -1;
				replayData.RecordUserUnitList(EntityManager.UserUnitList);
				replayData.RecordMobUnitList(EntityManager.MobUnitList);
				this.replay.replayTickDataList.Add(replayData);
				base.StartCoroutine(this.replay.Record(EntityManager.UserUnitList, this.AttackUnit));
			}
			if (!this.sendReplay)
			{
				if (this.IsHost)
				{
					if (this.ActiveUnit.OwnerUserOid == this.MyUserOid)
					{
						base.StartCoroutine(this.CachedGameSocketManager.CallGameReplayDataToGuest(this.replay));
					}
				}
				else if (this.ActiveUnit.OwnerUserOid == this.MyUserOid)
				{
					base.StartCoroutine(this.CachedGameSocketManager.CallGameReplayDataToHost(this.replay));
				}
			}
			this.replay.Reset();
		}
		// SP bonus by kills in this attack: 2 gives 5, 3 gives 10, 4 gives 20, 5 gives 35; other
		// counts give none.
		int killCount = this.AttackUnit.feedbackData.KillCount;
		if (killCount != 1)
		{
			if (killCount != 2)
			{
				if (killCount != 3)
				{
					if (killCount == 4)
					{
						base.StartCoroutine(this.UserTeamSpUp(20));
					}
					else if (killCount == 5)
					{
						base.StartCoroutine(this.UserTeamSpUp(35));
					}
				}
				else
				{
					base.StartCoroutine(this.UserTeamSpUp(10));
				}
			}
			else
			{
				base.StartCoroutine(this.UserTeamSpUp(5));
			}
		}
		// A guest that owns the active unit also sends the attack-end state of all units, then
		// waits one frame.
		if (this.IsMultiPlay && this.IsGuest && this.IsUserTurn && this.ActiveUnit.OwnerUserOid == this.MyUserOid)
		{
			RoomJsonAttackEndData attackEndData = new RoomJsonAttackEndData();
			base.StartCoroutine(attackEndData.Record(EntityManager.UserUnitList, EntityManager.MobUnitList, this.AttackUnit));
			base.StartCoroutine(this.CachedGameSocketManager.CallGameAttackEndData(attackEndData));
			yield return null;
		}
		int currentMobUnitCount = EntityManager.GetActiveMobUnitCount();
		base.StartCoroutine(this.ShowFeedbackMultiKill(killCount, this.data.currentTurnInRound, currentMobUnitCount));
		base.StartCoroutine(this.UIUpdateSP());
		if (this.IsUserTurn)
		{
			this.ActiveUnit.CheckBuffStateMyTurnExit();
		}
		// Contact lists are cleared for the next attack, and replayMode is turned off so the next
		// move starts without replay.
		for (int i4 = 0; i4 < EntityManager.ActiveUnitList.Count; i4++)
		{
			EntityManager.ActiveUnitList[i4].ContactList.Clear();
		}
		this.replayMode = false;
		yield break;
	}
}
