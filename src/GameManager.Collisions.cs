/*
 * Runs the collision and turn-flow side of the match controller. Each movement step calls
 * CheckForCollision first, which fills the shared collisionList with overlapping unit pairs, and
 * then ResolveCollisions, which changes positions and directions and sends enter, stay and exit
 * callbacks through each unit's ContactList. Wall checks, skill-object contacts and end-of-attack
 * tests run over EntityManager.ActiveUnitList in the same way. Coroutines coordinate network
 * turns: the host waits for every connected guest to report a status code, and a guest waits for
 * the host to accept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;



public partial class GameManager : StateMachineBase
{
	public enum GameState
	{
		IntroState,
		LoadSaveGameState,
		LoadRoundState,  // 로컬 세이브 레이스 정보를 가져온다.
		ReadyState,  // 초기 Round에서 어떠한 Unit도 움직이지 않는 상태.
		UserTurnState,
		EnemyAttackState, // 애니메이션이 포함된 공격 하는 턴

		MoveState, //Unit, bullet등의 Object들이 코드에 의해 이동하는 trun이며, mouse Touch를 통한 조작이 블가 하는 state 입니다.
		KillUnitState, // Trun이 넘어가면서, 체력이 0이된 Unit을 Kill 시키는 state
		CheckTurnState, // User, Enemy State 중 다음 Trun을 결정하는 state.
		WaitingState, //인터넷 모드 진행 중 계를 연결 하는 시간 동안 대기 하는 상태

		SkipState,
		ReviveState, //배틀 모드 처음 진입시 살리는 역할을 담당 함. 주로 필요한 모듈을 Loading함.
		ReviveWaitingState,

		ExitState,

		//대전 네트워크
		DisconnectedGuestState,

		Nothing,
	}

	public enum GameTurnType
	{
		TurnTypeNone,
		TurnTypeUser,
		TurnTypeEnemy
	}

	private enum GameExitType
	{
		ExitClear,
		ExitFail,
		ExitSurrender,
	}

	/// <summary>
	/// Serializable so the scene references below can be assigned in the Unity inspector as one
	/// grouped value.
	/// </summary>
	[Serializable]
	public struct GameManagerUIData
	{
		public Camera mainCamera;
		public Camera uiCamera;

		//UI Btn
		public UIButton uiMenuButton;
		public UIElementsButton uiElementsButton;

		//UI status
		public UIUserStatus[] uiUserStatusList;
		public UIUserHp uiUserHp;
		public UIBossHp uiBossHp;
		public UILabel cachedBlockNumber;
		public UILabel cachedMobNumber;
		public UILabel cachedCardNumber;
		public UILabel cachedBoxNumber;
		public UIHitCombo cachedUIHitCombo;
		public UITotalAttack uiTotalAttack;
		public UIRankCount uiRankCount;
		public GameObject uiNexturnUser;
		public GameObject uiNexturnEnemy;
		public GameObject uiRound;
		public GameObject cardNormal;
		public GameObject cardSpecial;

		public GameObject[] uiUltimate;

		public GameObject[] uiFeedbackMultiKill;
		public GameObject uiCritialPintExceed;

		//Boss Spawn
		public GameObject uiCutinBoss;
		public GameObject uiWarningBoss;

		//Stage Result
		public GameObject uiStageClear;
		public GameObject uiStageFail;
		public GameObject uiStageGiveUp;

		public GameObject uiSystemMessage;
		public GameObject uiTextWaitingOtherPlayer;
	}

	/// <summary>
	/// Host-side barrier: it resumes every frame until each connected user reports the same status
	/// code as the host, then computes the next multi-user turn and sends the recorded turn
	/// snapshot to the server.
	/// </summary>
	private IEnumerator CheckGuest(NetworkUser.NetworkUserStatusCode code)
	{
		float waitingUserTime = 0.0f;
		checkNetworkUserList.Add(networkUserList[0]);

		// The host marks itself first, so its own entry in connectedNetworkUserList passes the
		// check below.
		NetworkUser networkUser = GetNetworkUser(HostUserOid);
		networkUser.code = code;

		while (true)
		{
			bool check = true;

			for (int i = 0; i < connectedNetworkUserList.Count; ++i)
			{
				networkUser = connectedNetworkUserList[i];

				if (networkUser.code != code)
				{
					check = false;
				}
			}

			if (check)
			{
				break;
			}
			else
			{
				waitingUserTime += Time.deltaTime;

				// After 40 seconds of accumulated frame time, units owned by guests who have not
				// reported are handed to the host. The timer is not reset, so this pass repeats on
				// every later frame until the loop ends.
				if (waitingUserTime >= 40.0f)
				{
					var newDisconnectedList = new List<long>();

					for (int i = 0; i < EntityManager.UserUnitList.Count; i++)
					{
						Unit unit = EntityManager.UserUnitList[i];

						long ownerUserOid = unit.OwnerUserOid;

						if (ownerUserOid == HostUserOid)
						{
							continue;
						}

						bool exist = false;

						for (int j = 0; j < connectedNetworkUserList.Count; ++j)
						{
							networkUser = connectedNetworkUserList[j];

							if (networkUser.code == code && ownerUserOid == networkUser.UserOid)
							{
								exist = true;
								break;
							}
						}

						if (!exist)
						{
							long ownerUserOid2 = unit.OwnerUserOid;
							if (!newDisconnectedList.Contains(ownerUserOid2))
							{
								newDisconnectedList.Add(ownerUserOid2);
							}

							// Ownership moves before the status label is refreshed, so the lookup
							// below finds the host and the panel shows the host's nickname.
							unit.OwnerUserOid = HostUserOid;

							UIUserStatus uiUserStatus;
							if (GetUIUserStatus(unit, out uiUserStatus))
							{
								networkUser = GetNetworkUser(unit.OwnerUserOid);

								if (networkUser != null)
								{
									uiUserStatus.SetName(networkUser.Nickname);
								}
							}
						}
					}

					if (newDisconnectedList.Count > 0)
					{
						for (int i = 0; i < newDisconnectedList.Count; ++i)
						{
							AddDisconnectedUser(newDisconnectedList[i]);

							// Only the host asks the server to log out the missing users; every
							// peer still records them as disconnected.
							if (IsHost)
							{
								StartCoroutine(CachedGameSocketManager.CallForceLogout(newDisconnectedList[i]));
							}
						}

						newDisconnectedList.Clear();
					}
				}
			}

			yield return null;
		}

		ComputeMultiUserTurn();

		// Codes are cleared so the next barrier starts with nobody counted as having reported.
		for (int i = 0; i < networkUserList.Count; ++i)
		{
			networkUserList[i].code = NetworkUser.NetworkUserStatusCode.None;
		}

		RoomJsonCheckTurnData checkTurnData = new RoomJsonCheckTurnData();
		StartCoroutine(checkTurnData.Record(EntityManager.UserUnitList, EntityManager.MobUnitList, connectedNetworkUserList, disconnectedNetworkUserList, this.data.gameItemSpawnData));

		checkNetworkUserList.Clear();

		// The short wait gives the Record coroutine started above time to run before its data is
		// sent.
		yield return new WaitForSeconds(0.1f);
		StartCoroutine(CachedGameSocketManager.CallGameCheckCompleteTurn(checkTurnData));

		yield return null;
	}

	/// <summary>
	/// Guest-side wait: it sends this client's status code and then polls every frame until
	/// acceptHost becomes true. It moves to DisconnectedGuestState if the socket drops or 70
	/// seconds pass first.
	/// </summary>
	private IEnumerator WaitHost(NetworkUser.NetworkUserStatusCode code)
	{
		// Cleared before the status is sent, so an acceptance from an earlier turn cannot end this
		// wait at once.
		acceptHost = false;
		float waitngHostUserTime = 0.0f;

		StartCoroutine(CachedGameSocketManager.CallGameNetworkUserStatus((int)code));

		while (true)
		{
			if (acceptHost)
			{
				break;
			}

			if (!CachedGameSocketManager.IsConnected)
			{
				ChangeState(GameManager.GameState.DisconnectedGuestState);
				break;
			}

			if (waitngHostUserTime >= 70.0f)
			{
				waitngHostUserTime = 0.0f;
				ChangeState(GameManager.GameState.DisconnectedGuestState);
				break;
			}

			waitngHostUserTime += Time.deltaTime;
			yield return null;
		}
	}

	/// <summary>
	/// Polls for up to 10 seconds for attackEndData to arrive. On timeout it ends with no error, so
	/// the caller must check attackEndData itself.
	/// </summary>
	private IEnumerator CheckAttackEndData()
	{
		float waitingUserTime = 0.0f;

		while (true)
		{
			if (attackEndData != null)
			{
				break;
			}

			if (waitingUserTime >= 10.0f)
			{
				waitingUserTime = 0.0f;

				break;
			}

			yield return null;

			// Unscaled time makes the limit ten real seconds even when the game's time scale is
			// changed.
			waitingUserTime += Time.unscaledDeltaTime;
		}

		yield return null;
	}

	/// <summary>
	/// Brings every user unit back to life with 100 IB_SP, then gives each mob one extra turn
	/// through AddTurn(1).
	/// </summary>
	private IEnumerator ReadyReviveUnits()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;

		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];

			unit.gameObject.SetActive(true);
			unit.Alive = true;
			unit.SetData("IB_SP", 100, null);
		}

		StartCoroutine(UIUpdateSP());

		List<Unit> mobUnitList = EntityManager.MobUnitList;

		for (int i = 0; i < mobUnitList.Count; ++i)
		{
			mobUnitList[i].Mob.AddTurn(1);
		}

		yield return null;
	}

	/// <summary>
	/// Heals half of the missing user HP, rounded up. Example: max 100 and HP 31 leave 69 missing,
	/// 34.5 rounds up to 35, so HP becomes 66. A game loaded from a save file keeps its stored HP.
	/// </summary>
	private IEnumerator RecoveryUserHP()
	{
		if (!IsLoadFromSaveFile)
		{
			Unit.UserHP = Mathf.Clamp(Unit.UserHP + Mathf.CeilToInt((Unit.UserMaxHP - Unit.UserHP) * 0.5f), 0, Unit.UserMaxHP);
		}

		yield return null;
	}

	private Vector3 GetMousePosition()
	{
		// Gives the pointer position in world space, relative to the CameraExtension transform
		// rather than to the world origin.
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0.0f)) - CameraExtension.MyTransform.position;
	}

	/// <summary>
	/// Order-insensitive linear search, so (A, B) and (B, A) count as the same pair.
	/// </summary>
	public bool CollisionRecordedAlready(Entity entity1, Entity entity2)
	{
		for (int i = 0; i < collisionList.Count; ++i)
		{
			var temp1 = collisionList[i].entity1;
			var temp2 = collisionList[i].entity2;
			if ((temp1 == entity1 && temp2 == entity2) || (temp1 == entity2 && temp2 == entity1))
				return true;
		}
		return false;
	}
	/// <summary>
	/// Rebuilds collisionList from scratch and returns 1 if any two living active units overlap,
	/// otherwise 0. ResolveCollisions must run after this call, because it reads only this list.
	/// </summary>
	public int CheckForCollision()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;

		collisionList.Clear();

		int result = 0;

		for (int i = 0; i < activeUnitList.Count; ++i)
		{
			Unit unit1 = activeUnitList[i];

			if (unit1.IsDead)
			{
				continue;
			}

			for (int j = 0; j < activeUnitList.Count; ++j)
			{
				Unit unit2 = activeUnitList[j];

				if (unit2.IsDead)
				{
					continue;
				}

				// The duplicate check keeps each unordered pair to one entry, stored in the order
				// of the first unit found in the outer loop.
				if (unit1 != unit2 && !CollisionRecordedAlready(unit1, unit2))
				{
					Vector3 distVector = unit1.CenterPosition - unit2.CenterPosition;
					float unitRadiusSum = unit1.Radius + unit2.Radius;

					// Negative or zero means the circles touch or overlap. Example: radii 0.5 and
					// 0.3 with centres 0.7 apart give -0.1, so the pair is recorded.
					float dist = distVector.magnitude - unitRadiusSum;

					if (dist <= 0)
					{
						Vector3 c = (unit1.CenterPosition + unit2.CenterPosition) / 2;
						Vector3 collisionPoint = c;
								
						// The normal points from unit2 toward unit1. If the centres coincide,
						// Unity's Normalize leaves a zero vector.
						Vector3 collisionNormal = distVector;
						collisionNormal.Normalize();

						FGCollision c2 = new FGCollision();
						c2.entity1 = unit1;
						c2.entity2 = unit2;
						c2.collisionNormal = collisionNormal;
						c2.collisionPoint = collisionPoint;

						collisionList.Add(c2);

						result = 1;
					}
					else
					{
						// Pairs that have moved apart get exit callbacks, and only partners still
						// in a ContactList are affected.
						SendUnitCollisionMessage(unit1, unit2, false);
					}
					
				}
			}
		}

		return result;
	}

	/// <summary>
	/// Applies one response per recorded pair and then sends a contact message for it. When one
	/// unit is attacking, it is swapped into unit1 so the branches below can treat unit1 as the
	/// active shooter.
	/// </summary>
	public void ResolveCollisions()
	{
		for (int i = 0; i < collisionList.Count; ++i)
		{
			FGCollision temp = collisionList[i];
			Unit unit1 = temp.entity1 as Unit;
			Unit unit2 = temp.entity2 as Unit;

			if (unit2.Attacker)
			{
				Unit swap = unit1;
				unit1 = unit2;
				unit2 = swap;
			}

			float currentDist = Vector3.Distance(unit1.CenterPosition, unit2.CenterPosition);
			float unit1Radius = unit1.Radius;
			float unit2Radius = unit2.Radius;
			float unitRadiusSum = unit1Radius + unit2Radius;

			Vector3 dist = unit1.CenterPosition - unit2.CenterPosition;
			Vector3 dist2 = unit2.CenterPosition - unit1.CenterPosition;

			bool contact = true;

			// Attacker branch. The other unit is the one pushed, except when it ignores knockback
			// during a PUSH attack.
			if (unit1.Attacker)
			{
				// stiffenAction is set once, on the first new contact with an enemy while it is
				// still false.
				if (!stiffenAction && !unit1.ContactList.Contains(unit2))
				{
					if (Unit.IsRelation(unit1, unit2, Unit.Relation.ENEMY))
					{
						stiffenAction = true;
					}
				}

				if (unit1.Breaking)
				{
					if (!unit1.ContactList.Contains(unit2))
					{
						// A breaking attacker, as during an ultimate skill, knocks each newly
						// touched unit away from it. When the centres coincide, the push falls
						// back to a vertical push toward y = 0.
						Vector3 impulse = dist2;

						if (impulse == Vector3.zero)
						{
							impulse = unit2.CenterPosition.y >= 0 ? Vector3.down : Vector3.up;
						}

						unit2.Impulse(impulse, GameMeterData.UserMeterToGameMeter(30.0f), unit2.currentMoveDistance * 0.7f, unit1);
					}
				}
				else if (Unit.IsRelation(unit1, unit2, Unit.Relation.TEAM))
				{
					Vector3 impulse = dist2;
					if (impulse == Vector3.zero)
					{
						impulse = unit2.CenterPosition.y >= 0 ? Vector3.down : Vector3.up;
					}

					// Teammates are nudged aside with a fixed speed of 30 and distance of 20 user
					// meters, not the attacker's knockback values.
					unit2.Impulse(impulse, GameMeterData.UserMeterToGameMeter(30.0f), GameMeterData.UserMeterToGameMeter(20.0f), unit1);
				}
				else
				{
					if (unit1.attackType == AttackType.REFLECTION)
					{
						if (!unit1.ContactList.Contains(unit2))
						{
							if (currentDist < unitRadiusSum)
							{
								// These steps move unit1 back along its own path to the point
								// where the two circles just touch. stradegy_2 is the point on
								// that path nearest unit2, and hypo is unit2's distance from it.
								// Since hypo is never greater than the centre distance, which is
								// less than the radius sum R, Acos gets a valid argument, and hypo
								// * tan(acos(hypo/R)) equals sqrt(R² - hypo²). Example: R = 1 and
								// hypo = 0.6 give a step back of 0.8.
								Vector3 stradegy_1 = Vector3.Project(dist2, unit1.Direction);
								Vector3 stradegy_2 = unit1.CenterPosition + stradegy_1;
								float hypo = Vector3.Distance(unit2.CenterPosition, stradegy_2);

								if (Mathf.Approximately(hypo, 0f))
								{
									unit1.CenterPosition = unit2.CenterPosition - unit1.Direction * unitRadiusSum;
								}
								else
								{
									float angle = Mathf.Acos(hypo / (unit1.Radius + unit2.Radius));
									float baseSize = hypo * Mathf.Tan(angle);
									Vector3 result = stradegy_2 - unit1.Direction * baseSize;

									unit1.CenterPosition = result;
								}

							}

							// Mirrors the attacker's heading about the contact normal, then pushes
							// unit2 along -dist, which points from unit1 to unit2.
							Vector3 reflectedVector = Vector3.Reflect(unit1.Direction, dist.normalized);

							unit1.Direction = reflectedVector;
							unit1.LookAtDirection = unit1.Direction;

							if (unit1.Direction.sqrMagnitude <= float.Epsilon)
							{
								unit1.moving = false;
							}
							else
							{
								unit1.moving = true;
							}

							unit2.Impulse(-dist, unit1.KnockbackSpeed, unit1.KnockbackDistance, unit1);
						}
					}
					else if (unit1.attackType == AttackType.PUSH)
					{
						if (unit2.ignoreKnockback)
						{
							if (!unit1.ContactList.Contains(unit2))
							{
								Vector3 vec1 = unit1.Direction * unit1.CurrentMoveSpeed;
								Vector3 vec2 = unit2.Direction * unit2.CurrentMoveSpeed;

								// dy and dx are the cosine and sine of the contact normal. unit1
								// takes unit2's normal velocity component and keeps its own
								// tangential one, as in an equal-mass elastic bounce off the unit
								// that will not move.
								float dx = dist.y / dist.magnitude;
								float dy = dist.x / dist.magnitude;

								float vec1n = vec2.x * dy + vec2.y * dx;
								float vec1t = vec1.x * -dx + vec1.y * dy;
								Vector3 result = new Vector3(vec1n * dy + vec1t * -dx, vec1n * dx + vec1t * dy, 0f);
								// A zero result, for example when unit2 is still and unit1 hit
								// head on, turns unit1 straight back.
								if (result == Vector3.zero)
								{
									unit1.Direction = new Vector3(-unit1.Direction.x, -unit1.Direction.y, 0f);
								}
								else
								{
									unit1.Direction = result;
								}

								unit1.LookAtDirection = unit1.Direction;

								if (unit1.Direction.sqrMagnitude <= float.Epsilon)
								{
									unit1.moving = false;
								}
								else
								{
									unit1.moving = true;
								}
							}

							unit2.OnIgnoreNockback();
						}
						else
						{
							Vector3 impulseDir = unit2.CenterPosition - unit1.CenterPosition;
							unit2.Impulse(impulseDir, unit1.KnockbackSpeed, unit1.KnockbackDistance, unit1);
						}
					}
					else if (unit1.attackType == AttackType.PENETRATION)
					{
						Vector3 impulse = unit2.CenterPosition - unit1.CenterPosition;
					}
				}
			}
			else
			{
				// Neither unit is attacking. The normal velocity components are swapped and the
				// tangential ones kept, with the same equal-mass elastic exchange as above.
				Vector3 vec1 = unit1.Direction * unit1.CurrentMoveSpeed;
				Vector3 vec2 = unit2.Direction * unit2.CurrentMoveSpeed;

				float dx = dist.y / dist.magnitude;
				float dy = dist.x / dist.magnitude;

				float vec2n = vec2.x * dy + vec2.y * dx; //Normal
				float vec1n = vec1.x * dy + vec1.y * dx;
				float vec1t = vec1.x * -dx + vec1.y * dy; //Tangential
				float vec2t = vec2.x * -dx + vec2.y * dy;

				Vector3 resultVecUnit1 = new Vector3(vec2n * dy + vec1t * -dx, vec2n * dx + vec1t * dy, 0.0f);
				Vector3 resultVecUnit2 = new Vector3(vec1n * dy + vec2t * -dx, vec1n * dx + vec2t * dy, 0.0f);

				// Overlap depth. Each unit that accepts knockback is shifted by the cosine part of
				// it, so only the x coordinate changes.
				float newDiff = unit1Radius + unit2Radius - currentDist;
				if (newDiff > float.Epsilon)
				{
					float theta = Mathf.Atan2(dist.y, dist.x);
					float theta2 = Mathf.Atan2(-dist.y, -dist.x);

					if (!unit1.ignoreKnockback)
					{
						unit1.CenterPosition = new Vector3(unit1.CenterPosition.x + newDiff * Mathf.Cos(theta), unit1.CenterPosition.y, 0.0f);
					}

					if (!unit2.ignoreKnockback)
					{
						unit2.CenterPosition = new Vector3(unit2.CenterPosition.x + newDiff * Mathf.Cos(theta2), unit2.CenterPosition.y, 0.0f);
					}
				}

				// Units that ignore knockback keep their direction.
				if (resultVecUnit1 != Vector3.zero || resultVecUnit2 != Vector3.zero)
				{
					if (!unit1.ignoreKnockback)
					{
						unit1.Direction = resultVecUnit1;
					}

					if (!unit2.ignoreKnockback)
					{
						unit2.Direction = resultVecUnit2;
					}
				}
			}

			// contact is always true here, so every recorded pair gets enter or stay callbacks.
			SendUnitCollisionMessage(unit1, unit2, contact);
		}
	}

	/// <summary>
	/// Bounces one unit off every wall it touches or has crossed. wall.line is used as a direction,
	/// and the projection gives the nearest point on the wall's line when that direction has unit
	/// length. With checkDirection false, a moving unit is handled even if it is heading away from
	/// the wall.
	/// </summary>
	public void CheckForCollisionWall(Unit unit, bool checkDirection = true, bool showFx = true)
	{
		Wall wall = null;

		for (int i = 0; i < walls.Length; ++i)
		{
			wall = walls[i];

			Vector3 v = unit.CenterPosition - wall.transform.position;
			Vector3 w = wall.line;

			Vector3 proj = Vector3.Dot(v, w)*w;

			Vector3 vector = wall.transform.position + proj;

			float distanceToWall = Vector3.Distance(vector, unit.CenterPosition) - unit.Radius;

			Vector3 dist = unit.CenterPosition - vector;

			// It counts as a hit when the unit is within its radius of the line or its centre is
			// behind the wall's normal.
			if (distanceToWall <= 0 || Vector3.Dot(dist, wall.normal) < 0)
			{
				unit.collisionWall = true;

				if (unit.CurrentMoveSpeed == 0)
				{
					// A stationary unit is nudged 0.05 off the wall, and its direction is mirrored
					// using d - 2(d·n)n.
					Vector3 offsetWall = wall.normal * 0.05f;
					unit.CenterPosition += offsetWall;
					unit.Direction += Vector3.Dot(-unit.Direction,wall.normal) * wall.normal * 2.0f;
				}
				else
				{
					float distanceCollision = Vector3.Dot(unit.Direction, wall.normal);

					if (!checkDirection || distanceCollision < 0)
					{
						float distanceToMove = -distanceToWall;
						Vector3 offsetWall;
						// testWall is the cosine between the reversed heading and the normal.
						// Backing up penetration / testWall along the path removes exactly the
						// penetration along the normal. Example: a penetration of 0.1 at a cosine
						// of 0.5 gives a step back of 0.2.
						float testWall = Vector3.Dot(-unit.Direction.normalized, wall.normal);
						if (Mathf.Approximately(testWall, 0f))
						{
							// When the heading runs along the wall, dividing would blow up, so a
							// small step along the normal is used instead.
							offsetWall = wall.normal * 0.05f;
						}
						else
						{
							offsetWall = ((wall.normal * distanceToMove).magnitude / (testWall)) * -(unit.Direction.normalized);
						}

						unit.CenterPosition += offsetWall;

						unit.Direction += Vector3.Dot(-unit.Direction, wall.normal) * wall.normal * 2.0f;
						if (showFx)
						{
							var temp2 = Singleton<FXManager>.Instance.ActivateFX("ef_fence_hit", unit.CenterPosition - wall.normal * unit.Radius, true);
							temp2.gameObject.transform.localRotation = Quaternion.FromToRotation(Vector3.up, wall.normal);
						}
						StartCoroutine(unit.OnWallCollision());
					}

				}
			}
		}
	}

	/// <summary>
	/// Hard correction: any active unit that overlaps a wall or sits on or behind it is placed
	/// exactly one radius in front of it along the normal. Its direction is not changed. Returns
	/// true if any unit was moved.
	/// </summary>
	public bool ResolveWallCollisions()
	{
		bool result = false;

		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		Unit unit = null;
		Wall wall = null;

		for (int i = 0; i < activeUnitList.Count; ++i)
		{
			unit = activeUnitList[i];

			for (int j = 0; j < walls.Length; ++j)
			{
				wall = walls[j];

				Vector3 v = unit.CenterPosition - wall.transform.position;
				Vector3 w = wall.line;

				Vector3 proj = Vector3.Dot(v, w) * w;

				Vector3 nearest = wall.transform.position + proj;

				float distanceToWall = Vector3.Distance(nearest, unit.CenterPosition);
				float unitRadius = unit.Radius;
				float distanceAbleToMove = distanceToWall - unitRadius;

				Vector3 dist = unit.CenterPosition - nearest;

				if (distanceAbleToMove < 0 || Vector3.Dot(dist, wall.normal) <= 0)
				{
					unit.CenterPosition = nearest + wall.normal * unitRadius;

					result = true;
				}
			}
		}

		return result;
	}

	/// <summary>
	/// It is the enemy's turn if any living mob in the active list can attack, otherwise the
	/// user's.
	/// </summary>
	public void ComputeGameTurn()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		Unit unit = null;

		bool find = false;

		for (int i = 0; i < activeUnitList.Count; ++i)
		{
			unit = activeUnitList[i];

			if (unit.IsMob && unit.IsAlive && unit.Mob.enableAttack)
			{
				CurrentTurnType = GameManager.GameTurnType.TurnTypeEnemy;

				find = true;

				break;
			}
		}

		if (!find)
		{
			CurrentTurnType = GameManager.GameTurnType.TurnTypeUser;		
		}
	}
	
	/// <summary>
	/// The attack phase is over only when no user or mob skill is running, no living active unit is
	/// still moving, and the attacking unit has no attacks left to make.
	/// </summary>
	public bool CheckEndAttack()
	{
		bool result = true;

		if (SkillManager.GetActiveSkillCount() > 0 || SkillManager.GetUltimateSkillCount() > 0 || SkillManager.GetMobActiveSkillCount() > 0 || SkillManager.GetMobUltimateSkillCount() > 0)
		{
			result = false;
		}

		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		Unit unit = null;

		for (int i = 0; i < activeUnitList.Count; ++i)
		{
			unit = activeUnitList[i];

			if (unit.IsDead)
			{
				continue;
			}

			if (unit.moving)
			{
				result = false;
			}
		}

		if (AttackUnit.currentAttackCount > 0)
		{
			result = false;
		}

		return result;
	}

	/// <summary>
	/// Removes the unit from each partner's list and then empties its own, keeping both sides
	/// matched. No exit callbacks are sent.
	/// </summary>
	private void ClearUnitCollisionList(Unit unit)
	{
		List<Unit> contactList = unit.ContactList;

		for (int i = 0; i < contactList.Count; ++i)
		{
			contactList[i].ContactList.Remove(unit);
		}

		contactList.Clear();
	}

	/// <summary>
	/// Keeps the two contact lists matched. A new contact adds the partner and calls Enter, an
	/// existing one calls Stay, and a separation removes the partner and calls Exit only if it was
	/// listed.
	/// </summary>
	private void SendUnitCollisionMessage(Unit unitA, Unit unitB, bool isContact)
	{
		List<Unit> unitAContactList = unitA.ContactList;
		List<Unit> unitBContactList = unitB.ContactList;

		if (isContact)
		{
			if (unitAContactList.Contains(unitB))
			{
				unitA.OnUnitCollisionStay(unitB);
			}
			else
			{
				unitAContactList.Add(unitB);
				unitA.OnUnitCollisionEnter(unitB);
			}

			if (unitBContactList.Contains(unitA))
			{
				unitB.OnUnitCollisionStay(unitA);
			}
			else
			{
				unitBContactList.Add(unitA);
				unitB.OnUnitCollisionEnter(unitA);
			}
		}
		else
		{
			if (unitAContactList.Contains(unitB))
			{
				unitAContactList.Remove(unitB);
				unitA.OnUnitCollisionExit(unitB);
			}

			if (unitBContactList.Contains(unitA))
			{
				unitBContactList.Remove(unitA);
				unitB.OnUnitCollisionExit(unitA);
			}
		}
	}

	/// <summary>
	/// Adds value to IB_SP for each non-null living user unit. No upper limit is applied here.
	/// </summary>
	public IEnumerator UserTeamSpUp(int value)
	{
		List<Unit> unitList = EntityManager.UserUnitList;
		for (int i = 0; i < unitList.Count; ++i)
		{
			if (unitList[i] != null && unitList[i].IsAlive)
				unitList[i].SetData("IB_SP", unitList[i].GetData("IB_SP") + value, null);
		}
		yield return null;
	}
	private void ShowUserTurnMark(Unit targetUnit)
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			Unit unit = userUnitList[i];

			// The target circle is shown on the chosen unit but is not hidden on the others; only
			// the ready marker is switched off.
			if (unit == targetUnit)
			{
				unit.ShowFXTargetCircle();
				unit.ShowFXReadyStandard();
			}
			else
			{
				unit.HideFXReadyStandard();
			}
		}
	}

	private void HideUserTurnMark()
	{
		List<Unit> userUnitList = EntityManager.UserUnitList;
		for (int i = 0; i < userUnitList.Count; ++i)
		{
			userUnitList[i].HideFXTargetCircle();
			userUnitList[i].HideFXReadySkill();
			userUnitList[i].HideFXReadyStandard();
		}
	}

	/// <summary>
	/// Clears per-turn flags and data on each active unit: attacker role, skill availability,
	/// ultimate flag and feedback counters.
	/// </summary>
	private void ResetUnitState()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;
		for (int i = 0; i < activeUnitList.Count; ++i)
		{
			Unit unit = activeUnitList[i];
            unit.SetAnimationIdle();
            unit.Attacker = false;
			unit.EnableActiveSkill = true;
			unit.IsUltimateSkillOn = false;

			unit.ResetData();

			unit.feedbackData.Reset();
		}
	}
	/// <summary>
	/// Sends enter, stay and exit callbacks between each skill object and each active unit, using
	/// the skill object's own contact list.
	/// </summary>
	private void CheckSkillObjectCollision()
	{
		List<Unit> activeUnitList = EntityManager.ActiveUnitList;

		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;
		for (int i = 0; i < skillObjectList.Count; ++i)
		{
			SkillObject skillObject = skillObjectList[i];
			List<Unit> contactUnitList = skillObject.contactUnitList;

			for (int j = 0; j < activeUnitList.Count; ++j)
			{
				Unit unit = activeUnitList[j];

				if (Entity.IsCollision(unit, skillObject))
				{
					if (contactUnitList.Contains(unit))
					{
						skillObject.OnUnitCollisionStay(unit);
					}
					else
					{
						contactUnitList.Add(unit);
						skillObject.OnUnitCollisionEnter(unit);
					}
				}
				else
				{
					if (contactUnitList.Contains(unit))
					{
						contactUnitList.Remove(unit);
						skillObject.OnUnitCollisionExit(unit);
					}
				}

				// Once a skill object is marked dead, the units not yet checked are skipped and
				// their contact entries are left as they were.
				if (skillObject.die)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Destroys the game object of every skill object flagged die.
	/// </summary>
	private void KillSkillObject()
	{
		List<SkillObject> skillObjectList = EntityManager.SkillObjectList;

		for (int i = skillObjectList.Count - 1; i >= 0; --i)
		{
			SkillObject skillObject = skillObjectList[i];

			if (skillObject.die)
			{
				Destroy(skillObject.gameObject);
			}
		}
	}
	/// <summary>
	/// Plays an ultimate skill in order: freeze contacts, dim the scene, cut-in or sound,
	/// animation, restore the scene, fire the skill, then step skill collisions until every
	/// ultimate effect has ended.
	/// </summary>
	private IEnumerator UseUltimateSkill()
	{
		// Emptying the contact lists makes every unit touched during the skill count as a new
		// contact.
		ClearUnitCollisionList(AttackUnit);

		// Breaking makes ResolveCollisions knock away each unit this one touches.
		AttackUnit.Breaking = true;
		ultimateSkillMode = true;

		FadeVolume(0.5f, 0.3f);

		Singleton<FXManager>.Instance.ActivateFX("ef_dust", AttackUnit.BottomPosition, true);

		CameraExtension.ZoomCamera(AttackUnit.transform.position, 2f, 0.3f, 0.3f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);
		ShowGroundRectBlack();

		for (int i = 0; i < EntityManager.ActiveUnitList.Count; ++i)
		{
			Unit u = EntityManager.ActiveUnitList[i];
			if (u != AttackUnit)
				u.SetMaterialColor(new Color(0.2f, 0.2f, 0.2f), 0.5f);
		}

		if (AttackUnit.IsUser)
		{
			yield return StartCoroutine(ShowCutInUltimate(AttackUnit));
		}
		else
		{
			AttackUnit.PlaySound(Unit.UnitSoundEffectType.UltimateSkill);
			yield return new WaitForSeconds(1f);
		}

		AttackUnit.SetAnimationRun(false);
		AttackUnit.SetAnimation(Unit.UnitAnimationType.ANIM_ULTIMATE_SKILL, true);

		yield return new WaitForSeconds(skillDelay1);
		CameraExtension.ZoomCamera(Vector3.zero, 1f, 0.2f, 0.2f, Holoville.HOTween.EaseType.EaseOutQuad, Holoville.HOTween.EaseType.EaseOutQuad);

		yield return new WaitForSeconds(skillDelay2);

		for (int i = 0; i < EntityManager.ActiveUnitList.Count; ++i)
		{
			Unit u = EntityManager.ActiveUnitList[i];
			if (u != AttackUnit)
				u.SetMaterialColor(new Color(1f, 1f, 1f), 0.3f);
		}
		FadeVolume(0.5f, 1f);

		EntityManager.ResumeAnimation();


		AttackUnit.CurrentMoveSpeed = 0.0f;

		AttackUnit.currentMoveDistance = 0.0f;

		AttackUnit.UseUltimateSkill();

		++AttackUnit.feedbackData.UltimateCount;

		AttackUnit.EnableActiveSkill = false;
		AttackUnit.IsUltimateSkillOn = false;

		// Skill hit checks run once per physics step, and the loop ends only when no user or mob
		// ultimate skill remains.
		while (true)
		{
			SkillManager.CheckForCollisionUltimateSkill(EntityManager.ActiveUnitList);
			SkillManager.CheckForCollisionMobUltimateSkill(EntityManager.ActiveUnitList);

			if (SkillManager.GetUltimateSkillCount() == 0 && SkillManager.GetMobUltimateSkillCount() == 0)
			{
				break;
			}

			yield return new WaitForFixedUpdate();
		}

        AttackUnit.SetAnimationIdle();

        AttackUnit.CheckUltimateSecondaryEffect();
		AttackUnit.CheckMobUltimateSecondaryEffect();

		HideGroundRectBlack();

		ultimateSkillMode = false;
	}
	/// <summary>
	/// Marks the unit as the attacker before launching it, so ResolveCollisions treats it as the
	/// active shooter.
	/// </summary>
	private void ShootUnit(Unit unit, Vector3 direction)
	{
		unit.Attacker = true;
		unit.Shoot(direction);
		unit.ShowBoosterFX();
		CachedSoundManager.PlayEFT(FGSoundDefine.EFFECT_SLINGSHOT_SHOOTING, 1.0f);
	}
}
