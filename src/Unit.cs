using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using VELRALIX.Game;

/// <summary>
/// A unit of the battle, on the user team or a mob: its stats and buffs, HP and SP, its shot and
/// knockback movement, its hits, its skills, animation, effects and voice. The user team shares one
/// HP pool (UserHP); SP runs from 0 to 100 and is kept as data "IB_SP".
/// </summary>
public class Unit : Entity
{
	public enum Type
	{
		User,
		Mob,
	}

	[Flags]
	public enum Relation
	{
		ME = 1 << 0,
		TEAM = 1 << 1,
		ENEMY = 1 << 2,
	}

	/// <summary>
	/// Each member is an animator bool of the same name.
	/// </summary>
	public enum UnitAnimationType
	{
		ANIM_PULL,
		ANIM_RUN,
		ANIM_ULTIMATE_SKILL,
		ANIM_FAIL,
		ANIM_DEAD,
		ANIM_FRONT,
		ANIM_VICTORY,
	}

	public enum UnitSoundEffectType
	{
		Ready,
		Boss,
		Defeat,
		UltimateSkill,
		Victory,
	}

	public enum UnitFXType
	{
		FX_FAINTING,
	}

	const string SP_KEY = "IB_SP";

	public int SP { get { return GetData(SP_KEY); } }
	const string ATTACK_DAMAGE = "IB_ATTACK_DAMAGE";

	#region Team HP
	static int userHP;
	static int userMaxHP;

	/// <summary>
	/// HP of the whole user team; the HUD follows it through GameEventSetUserHP.
	/// </summary>
	public static int UserHP {
		get { return userHP; }
		set {
			userHP = value;
			GameEvent e = new GameEvent(GameEvent.GAME_EVENT_SET_USER_HP);
			e.intParameter = userHP;
			GameEventManager.DispatchEvent(e);
		}
	}

	public static int UserMaxHP {
		get { return userMaxHP; }
		set {
			userMaxHP = value;
			// The zero a new team sum starts from is not sent: the HUD divides by its max.
			if(userMaxHP == 0)
				return;
			GameEvent e = new GameEvent(GameEvent.GAME_EVENT_SET_USER_MAX_HP);
			e.intParameter = userMaxHP;
			GameEventManager.DispatchEvent(e);
		}
	}
	#endregion

	/// <summary>
	/// ME is the unit itself, TEAM another unit of the same type, ENEMY a unit of the other type.
	/// True when the relation of b to a is in mask.
	/// </summary>
	public static bool IsRelation(Unit a, Unit b, Relation mask) {
		Relation relation;
		if (a == b) {
			relation = Relation.ME;
		} else if (a.UnitType == b.UnitType) {
			relation = Relation.TEAM;
		} else {
			relation = Relation.ENEMY;
		}
		return (relation & mask) != 0;
	}

	public static bool IsEnemyRelationship(Unit a, Unit b) {
		return IsRelation(a, b, Relation.ENEMY);
	}

	#region Identity
	public Type UnitType { get; set; }
	public bool IsUser { get { return UnitType == Type.User; } }
	public bool IsMob { get { return UnitType == Type.Mob; } }

	// Links made at run time, not in the prefab.
	[NonSerialized] public UnitUser User;
	[NonSerialized] public UnitMob Mob;
	[NonSerialized] public UserCharacter userCharacter;
	[NonSerialized] public Unit NextUnit;
	[NonSerialized] public UnitSelector unitSelector;

	public int orderNo;
	public string UnitName;
	public long UserOid;
	public long OwnerUserOid;
	public long Uid;
	public int Id;
	public int PersonId;
	public int TeamId;
	public CharacterGrade Grade;
	public CharacterJob Job;
	public int Level;
	public CharacterElement Element;

	[NonSerialized] public ExCharacterResourceData resourceData;
	[NonSerialized] public ExCharacterSoundData soundData;
	[NonSerialized] public ApiLootData lootData;
	public UnitFeedbackData feedbackData = new UnitFeedbackData();

	public void SetLootData(ApiLootData lootData) {
		this.lootData = lootData;
	}
	#endregion

	#region Stats
	/// <summary>
	/// state1 holds the base values, state3 the base values with every buff added in (ApplyState).
	/// </summary>
	public UnitState state1 = new UnitState();
	public UnitState state3 = new UnitState();

	public int DefaultHPMax;
	public float DefaultMovementDistanceUserMeter;
	public float DefaultMovemnetSpeedUserMeter;
	public float DefaultKnockbackDistanceUserMeter;
	public float DefaultKnockbackSpeedUserMeter;

	public int MultiHitNum;
	public float MultiHitTime;
	public AttackType attackType;
	public bool ignoreKnockback;
	/// <summary>
	/// Percent by which each slingshot hit of a move raises the next one (negative lowers it).
	/// </summary>
	public float hitCountBonus;

	int hpMax;
	GameMeterData movementDistance;
	GameMeterData movementSpeed;
	Dictionary<string, int> dataDic = new Dictionary<string, int>();

	public int HPMax { get { return hpMax; } }
	public GameMeterData MovementSpeed { get { return movementSpeed; } }
	public float KnockbackSpeed { get; private set; }
	public float KnockbackDistance { get; private set; }

	/// <summary>
	/// Makes state3 again from state1 and the buffs, then the values that come from it: max HP,
	/// attack damage, movement and knockback. HP above the new maximum is cut down.
	/// </summary>
	public void ApplyState() {
		state3 = new UnitState();
		state3.attack = state1.attack;
		state3.backAttackBonus = state1.backAttackBonus;
		for (int i = 0; i < buffList.Count; i++) {
			buffList[i].Apply(state3);
		}

		hpMax = DefaultHPMax * (100 + state3.hpMaxPercent) / 100;
		SetData(ATTACK_DAMAGE, Mathf.Max(0, state3.attack * (100 + state3.attackBonusPercent - state3.attackPenaltyPercent) / 100));
		movementDistance.MeterUser = DefaultMovementDistanceUserMeter * (100 + state3.movementPowerBonus - state3.movementPowerPenalty) * 0.01f;
		movementSpeed.MeterUser = DefaultMovemnetSpeedUserMeter;
		KnockbackDistance = GameMeterData.UserMeterToGameMeter(DefaultKnockbackDistanceUserMeter);
		KnockbackSpeed = GameMeterData.UserMeterToGameMeter(DefaultKnockbackSpeedUserMeter);

		if (IsMob && Mob.IsBoss) {
			GameEvent e = new GameEvent(GameEvent.GAME_EVENT_SET_BOSS_MAX_HP, this);
			e.intParameter = hpMax;
			GameEventManager.DispatchEvent(e);
		}
		if (hp > hpMax) {
			SetHP(hpMax);
		}
	}

	public int GetData(string key) {
		int value;
		dataDic.TryGetValue(key, out value);
		return value;
	}

	/// <summary>
	/// SP is kept within 0 to 100, and each change is sent as GameEventSPChanged with from as the
	/// other unit.
	/// </summary>
	public void SetData(string key, int value, Unit from = null) {
		if (key == SP_KEY) {
			value = Mathf.Clamp(value, 0, 100);
		}
		dataDic[key] = value;
		if (key == SP_KEY) {
			GameEvent e = new GameEvent(GameEvent.GAME_EVENT_SP_CHANGED, this);
			e.otherUnit = from;
			GameEventManager.DispatchEvent(e);
		}
	}

	public float GetElementAttackBonus(CharacterElement element) {
		return state3.ElementAttackBonus[(int)element - 1];
	}

	public float GetElementDefenceBonus(CharacterElement element) {
		return state3.ElementDefenseBonus[(int)element - 1];
	}

	public float GetJobAttackBonus(CharacterJob job) {
		return job == CharacterJob.None ? 0 : state3.JobAttackBonus[(int)job - 1];
	}

	public float GetJobDefenceBonus(CharacterJob job) {
		return job == CharacterJob.None ? 0 : state3.JobDefenseBonus[(int)job - 1];
	}

	public float GetTeamAttackBonus(int teamId) {
		int value;
		state3.TeamAttackBonus.TryGetValue(teamId, out value);
		return value;
	}

	public float GetTeamDefenceBonus(int teamId) {
		int value;
		state3.TeamDefenseBonus.TryGetValue(teamId, out value);
		return value;
	}

	public float GetBackAttackBonus() {
		return state3.backAttackBonus;
	}
	#endregion

	#region HP
	int hp;
	bool alive = true;

	public int HP { get { return hp; } }
	public bool IsAlive { get { return alive; } }
	public bool IsDead { get { return !alive; } }
	/// <summary>
	/// Alive again also wakes the unit.
	/// </summary>
	public bool Alive {
		set {
			alive = value;
			if (alive) {
				Sleep = false;
			}
		}
	}
	/// <summary>
	/// A mob whose HP reached 0 sleeps until KillUnitState kills it.
	/// </summary>
	public bool Sleep { get; private set; }
	public bool IsStandBy { get; set; }

	/// <summary>
	/// HP is kept within 0 and HPMax. A mob at 0 sleeps; its status bar and, for a boss, the boss
	/// bar (GameEventSetBossHP) follow.
	/// </summary>
	public void SetHP(int value) {
		hp = Mathf.Clamp(value, 0, hpMax);
		if (IsMob) {
			Sleep = hp <= 0;
			if (Mob.UIMobStatus != null) {
				Mob.UIMobStatus.SetHP(hp);
			}
			if (Mob.IsBoss) {
				GameEvent e = new GameEvent(GameEvent.GAME_EVENT_SET_BOSS_HP, this);
				e.intParameter = hp;
				GameEventManager.DispatchEvent(e);
			}
		}
	}

	public void DamageHP(Unit attacker, int damage, float delay) {
		StartCoroutine(DamageHPWithDelay(attacker, damage, delay));
	}

	/// <summary>
	/// A user unit takes the damage from the team HP. A mob that reaches 0 falls asleep, is reported
	/// as GameEventUnitDead and gives its attacker the attacker's kill SP bonus.
	/// </summary>
	IEnumerator DamageHPWithDelay(Unit attacker, int damage, float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		if (IsUser) {
			UserHP = UserHP - damage;
		} else {
			if (Sleep || IsDead) {
				yield break;
			}
			SetHP(hp - damage);
			if (Sleep) {
				GameEventManager.DispatchEvent(new GameEvent(GameEvent.GAME_EVENT_UNIT_DEAD, this));
				if (attacker != null && attacker.state3.spBonusKill > 0) {
					attacker.SetData(SP_KEY, attacker.GetData(SP_KEY) + attacker.state3.spBonusKill, this);
				}
			}
		}
		ShowDamage(damage);
	}

	/// <summary>
	/// No damage when the unit holds an anti-skill for skillType.
	/// </summary>
	public void DamageHPWithCheckAntiSkill(Unit attacker, int damage, int skillType) {
		if (state3.AntiSkillList.Contains(skillType)) {
			return;
		}
		DamageHP(attacker, damage, 0f);
	}

	public void RecoveryHPPercent(Unit from, float percent, float delay) {
		StartCoroutine(RecoveryHPWithDelay(percent, delay));
	}

	/// <summary>
	/// A user unit heals the team by a percent of the team's maximum; a mob heals itself. The number
	/// shown is what was regained, up to the maximum.
	/// </summary>
	IEnumerator RecoveryHPWithDelay(float percent, float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		int amount;
		if (IsUser) {
			amount = Mathf.Min(Mathf.CeilToInt(UserMaxHP * percent * 0.01f), UserMaxHP - UserHP);
			UserHP += amount;
		} else {
			amount = Mathf.Min(Mathf.CeilToInt(hpMax * percent * 0.01f), hpMax - hp);
			SetHP(hp + amount);
		}
		ShowRecovery(amount);
	}

	public void RecoverySP(Unit from, int value, float delay) {
		StartCoroutine(RecoverySPWithDelay(from, value, delay));
	}

	IEnumerator RecoverySPWithDelay(Unit from, int value, float delay) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		SetData(SP_KEY, GetData(SP_KEY) + value, from);
	}

	void ShowDamage(int damage) {
		FXData fx = Singleton<FXManager>.Instance.ActivateFX("FX@Damage", CenterPosition, false);
		UIDamage uiDamage = fx.GetComponent<UIDamage>();
		uiDamage.SetDamage(damage);
		uiDamage.SetDirection(Vector3.up);
		uiDamage.Play();
	}

	void ShowRecovery(int amount) {
		FXData fx = Singleton<FXManager>.Instance.ActivateFX("FX@Recovery", CenterPosition, false);
		fx.AutoRelease = false;
		UIRecovery uiRecovery = fx.GetComponent<UIRecovery>();
		uiRecovery.targetFX = fx;
		uiRecovery.SetText(amount.ToString());
		uiRecovery.Play();
	}

	protected override void OnKilling() {
		Singleton<FXManager>.Instance.ActivateFX("ef_dead", CenterPosition, true);
	}

	/// <summary>
	/// A killed unit is no longer alive (and stays asleep, so a killed boss ends its round); its
	/// model and its status bar are hidden.
	/// </summary>
	protected override void OnAfterKill() {
		alive = false;
		spriteObject.SetActive(false);
		if (IsMob && Mob.UIMobStatus != null) {
			Mob.UIMobStatus.gameObject.SetActive(false);
		}
	}
	#endregion

	#region Movement
	Vector3 direction;
	Vector3 lookAtDirection;

	/// <summary>
	/// Unit vector of the movement (zero stays zero).
	/// </summary>
	public Vector3 Direction {
		get { return direction; }
		set { direction = value.normalized; }
	}

	public Vector3 LookAtDirection {
		get { return lookAtDirection; }
		set { lookAtDirection = value; }
	}

	/// <summary>
	/// Speed in game meters per second and the distance left to go; moving holds until it is gone.
	/// </summary>
	public float CurrentMoveSpeed;
	public float currentMoveDistance;
	public bool moving;

	public bool Attacker;
	public bool Breaking;
	public bool collisionWall;
	public int currentAttackCount;
	/// <summary>
	/// Hits taken while against a wall this turn; each one halves slingshot damage to the unit.
	/// </summary>
	public int beShotCountCorner;

	List<Unit> contactList = new List<Unit>();
	public List<Unit> ContactList { get { return contactList; } }

	public void Shoot(Vector3 direction) {
		Shoot(direction, movementDistance.MeterGame, movementSpeed.MeterGame);
	}

	public void Shoot(Vector3 direction, float distance, float speed) {
		Direction = direction;
		currentMoveDistance = distance;
		CurrentMoveSpeed = speed;
		moving = true;
	}

	/// <summary>
	/// Knocks the unit along direction; a unit that ignores knockback stays put.
	/// </summary>
	public void Impulse(Vector3 direction, float speed, float distance, Unit attacker) {
		if (ignoreKnockback || direction == Vector3.zero) {
			return;
		}
		Shoot(direction, distance, speed);
	}

	/// <summary>
	/// A gravity field halves the speed of an enemy passing into it.
	/// </summary>
	public void ReduceMovement() {
		CurrentMoveSpeed *= 0.5f;
	}

	/// <summary>
	/// One physics step of movement at constant speed; the unit stops when its distance is used
	/// up, and an attacker's run is then over (a standing unit pushes nothing away).
	/// </summary>
	public void UpdateUnit() {
		if (!moving) {
			return;
		}
		float step = Mathf.Min(CurrentMoveSpeed * Time.fixedDeltaTime, currentMoveDistance);
		if (step <= 0f) {
			moving = false;
			Attacker = false;
			CurrentMoveSpeed = 0f;
			currentMoveDistance = 0f;
			SetAnimationRun(false);
			return;
		}
		CenterPosition += direction * step;
		currentMoveDistance -= step;
	}

	/// <summary>
	/// Walks to position, starting after delay, and then faces lookAtDirection.
	/// </summary>
	public void MoveTo(Vector3 position, float delay, Vector3 lookAtDirection) {
		StartCoroutine(MoveToWithDelay(position, delay, lookAtDirection));
	}

	IEnumerator MoveToWithDelay(Vector3 position, float delay, Vector3 lookAt) {
		if (delay > 0f) {
			yield return new WaitForSeconds(delay);
		}
		SetAnimationRun(true);
		Vector3 from = CenterPosition;
		const float duration = 1.0f;
		for (float time = 0f; time < duration; time += Time.deltaTime) {
			CenterPosition = Vector3.Lerp(from, position, time / duration);
			yield return null;
		}
		CenterPosition = position;
		SetAnimationRun(false);
		LookAtDirection = lookAt;
		CheckAnimationDirection();
	}

	/// <summary>
	/// Clears what one turn leaves on the unit.
	/// </summary>
	public void ResetData() {
		moving = false;
		CurrentMoveSpeed = 0f;
		currentMoveDistance = 0f;
		Breaking = false;
		collisionWall = false;
		currentAttackCount = 0;
		beShotCountCorner = 0;
	}
	#endregion

	#region Collision
	/// <summary>
	/// A shot unit hits each enemy it newly touches (from behind, with the back-attack bonus).
	/// </summary>
	public void OnUnitCollisionEnter(Unit other) {
		if (Attacker && IsRelation(this, other, Relation.ENEMY) && other.IsAlive && !other.Sleep) {
			bool backAttack = Vector3.Dot(other.LookAtDirection, other.CenterPosition - CenterPosition) > 0f;
			StartCoroutine(SlingShotAttack(other, backAttack));
		}
	}

	public void OnUnitCollisionStay(Unit other) {
		// A lasting contact deals no further hits; only Enter does.
	}

	public void OnUnitCollisionExit(Unit other) {
		// Leaving contact changes nothing; the pair can hit again on its next Enter.
	}

	public void OnIgnoreNockback() {
		Singleton<FXManager>.Instance.ActivateFX("ef_ignore_knockback", CenterPosition, true);
	}

	public IEnumerator OnWallCollision() {
		GameEventManager.DispatchEvent(new GameEvent(GameEvent.GAME_EVENT_COLLISION_WALL, this));
		yield break;
	}

	IEnumerator SlingShotAttack(Unit target, bool backAttack) {
		return HitMany(target, MultiHitNum, MultiHitTime, true, callback => GameUtil.CalculateSlingShotAttackDamage(this, target, backAttack, callback));
	}

	/// <summary>
	/// The skill's hits on target, with the skill's attack ratio.
	/// </summary>
	public IEnumerator SkillAttack(Unit target, Skill skill) {
		return HitMany(target, skill.GetMultiHitCount(), skill.GetMultiHitTime(), false, callback => GameUtil.CalculateSkillAttackDamage(this, target, skill.GetAttackRatio(), callback));
	}

	/// <summary>
	/// count hits (at least one), interval apart; currentAttackCount holds the hits still to land.
	/// A target that has fallen asleep takes no more hits.
	/// </summary>
	IEnumerator HitMany(Unit target, int count, float interval, bool slingShot, Func<Action<int>, IEnumerator> calculateDamage) {
		int hitCount = Mathf.Max(1, count);
		currentAttackCount += hitCount;
		for (int i = 0; i < hitCount; i++) {
			if (!target.Sleep) {
				int damage = 0;
				yield return calculateDamage(result => damage = result);
				Hit(target, damage, slingShot);
			}
			currentAttackCount--;
			if (i < hitCount - 1) {
				yield return new WaitForSeconds(interval);
			}
		}
	}

	/// <summary>
	/// Deals the damage and sends GameEventHit (its bool tells a slingshot hit). A target against
	/// a wall counts the hit for beShotCountCorner.
	/// </summary>
	void Hit(Unit target, int damage, bool slingShot) {
		target.DamageHP(this, damage, 0f);
		if (target.collisionWall) {
			target.beShotCountCorner++;
		}
		GameEvent e = new GameEvent(GameEvent.GAME_EVENT_HIT, target);
		e.otherUnit = this;
		e.intParameter = damage;
		e.boolParameter = slingShot;
		GameEventManager.DispatchEvent(e);
	}
	#endregion

	#region Buff
	public List<GameBuff> buffList = new List<GameBuff>();

	public IEnumerator AddBuff(GameBuff buff, bool immediately) {
		buffList.Add(buff);
		if (immediately) {
			ApplyState();
		}
		if (IsUser && User.UIUserStatus != null) {
			User.UIUserStatus.AddGameStatusEffect(buff.Type);
		}
		if (IsMob && Mob.UIMobStatus != null) {
			Mob.UIMobStatus.AddGameStatusEffect(buff.Type);
		}
		yield break;
	}

	public IEnumerator RemoveBuff(GameBuff buff) {
		buffList.Remove(buff);
		ApplyState();
		if (IsUser && User.UIUserStatus != null) {
			User.UIUserStatus.RemoveGameStatusEffect(buff.Type);
		}
		if (IsMob && Mob.UIMobStatus != null) {
			Mob.UIMobStatus.RemoveGameStatusEffect(buff.Type);
		}
		yield break;
	}

	/// <summary>
	/// The per-turn effect of the buffs: fixed damage from wounds.
	/// </summary>
	public void CheckBuffState() {
		if (state3.hpDamageFixed > 0 && IsAlive && !Sleep) {
			DamageHP(null, state3.hpDamageFixed, 0f);
		}
	}

	/// <summary>
	/// Counts down the timed buffs (turn above 0) and ends those that run out; turn 0 lasts.
	/// </summary>
	public void CheckTurnBuff() {
		GameBuff[] buffs = buffList.ToArray();
		for (int i = 0; i < buffs.Length; i++) {
			if (buffs[i].turn > 0 && --buffs[i].turn == 0) {
				buffs[i].Kill();
			}
		}
	}

	public void CheckBuffStateRound() {
		if (state3.spBonusRound > 0) {
			SetData(SP_KEY, GetData(SP_KEY) + state3.spBonusRound);
		}
	}

	public void CheckBuffStateMyTurnEnter() {
		if (state3.spBonusTurn > 0) {
			SetData(SP_KEY, GetData(SP_KEY) + state3.spBonusTurn);
		}
	}

	/// <summary>
	/// The hit SP bonus: spBonusThreeHit for every three hits of the turn.
	/// </summary>
	public void CheckBuffStateMyTurnExit() {
		int bonus = state3.spBonusThreeHit * (feedbackData.AccumulatedHitCount / 3);
		if (bonus > 0) {
			SetData(SP_KEY, GetData(SP_KEY) + bonus);
		}
	}

	public void RemoveDebuffs() {
		GameBuff[] buffs = buffList.ToArray();
		for (int i = 0; i < buffs.Length; i++) {
			GameStatusEffectType type = buffs[i].Type;
			if (type == GameStatusEffectType.AttackDown || type == GameStatusEffectType.HpDown || type == GameStatusEffectType.MoveDown
				|| type == GameStatusEffectType.DamageFixed || type == GameStatusEffectType.Silence) {
				buffs[i].Kill();
			}
		}
	}
	#endregion

	#region Skill
	ActiveSkill activeSkill;
	UltimateSkill ultimateSkill;
	List<AbilitySkill> abilitySkillList = new List<AbilitySkill>();
	List<MobActiveSkill> mobActiveSkillList = new List<MobActiveSkill>();
	List<MobUltimateSkill> mobUltimateSkillList = new List<MobUltimateSkill>();
	List<MobAbilitySkill> mobAbilitySkillList = new List<MobAbilitySkill>();
	MobUltimateSkill currentMobUltimateSkill;
	int mobUltimateSkillCount;

	public bool EnableActiveSkill = true;
	public bool IsUltimateSkillOn;

	public ExActiveSkill ActiveSkillData { get { return activeSkill != null ? activeSkill.SkillData : null; } }
	public ExUltimateSkill UltimateSkillData { get { return ultimateSkill != null ? ultimateSkill.SkillData : null; } }

	/// <summary>
	/// The active, ultimate and up to three ability skills of the character; the abilities apply
	/// their buffs at once.
	/// </summary>
	public void CreateUserSkill(UserCharacter userCharacter) {
		DataManager dataManager = Singleton<DataManager>.Instance;
		activeSkill = SkillFactory.Create(this, dataManager.GetExportActiveSkill(userCharacter.skillActive));
		ultimateSkill = SkillFactory.Create(this, dataManager.GetExportUltimateSkillData(userCharacter.skillUltimate, Mathf.Clamp(userCharacter.ultimate_level, 1, 5)));
		int[] abilityIds = { userCharacter.skillAbility1, userCharacter.skillAbility2, userCharacter.skillAbility3 };
		for (int i = 0; i < abilityIds.Length; i++) {
			if (abilityIds[i] != 0) {
				AbilitySkill abilitySkill = SkillFactory.Create(this, dataManager.GetExportAbilitySkill(abilityIds[i]));
				if (abilitySkill != null) {
					abilitySkillList.Add(abilitySkill);
					abilitySkill.Apply();
				}
			}
		}
	}

	public void CreateMobSkill(ExMobStatData mobStatData) {
		DataManager dataManager = Singleton<DataManager>.Instance;
		for (int i = 0; i < mobStatData.mobActiveSkillIdList.Length; i++) {
			MobActiveSkill skill = SkillFactory.Create(this, dataManager.GetExportMobActiveSkillData(mobStatData.mobActiveSkillIdList[i]));
			if (skill != null) {
				mobActiveSkillList.Add(skill);
			}
		}
		for (int i = 0; i < mobStatData.mobUltimateSkillIdList.Length; i++) {
			MobUltimateSkill skill = SkillFactory.Create(this, dataManager.GetExportMobUltimateSkillData(mobStatData.mobUltimateSkillIdList[i]));
			if (skill != null) {
				mobUltimateSkillList.Add(skill);
			}
		}
		for (int i = 0; i < mobStatData.mobAbilitySkillIdList.Length; i++) {
			MobAbilitySkill skill = SkillFactory.Create(this, dataManager.GetExportMobAbilitySkillData(mobStatData.mobAbilitySkillIdList[i]));
			if (skill != null) {
				mobAbilitySkillList.Add(skill);
				skill.Apply();
			}
		}
	}

	/// <summary>
	/// The team emblem gives its buff to every user unit.
	/// </summary>
	public void CreateEmblemSkill(ExEmblemData emblemData) {
		EmblemSkill emblemSkill = SkillFactory.Create(this, emblemData);
		if (emblemSkill != null) {
			emblemSkill.Apply();
		}
	}

	public UltimateSkill GetUltimateSkill() {
		return ultimateSkill;
	}

	public MobUltimateSkill GetMobUltimateSkillById(int id) {
		return mobUltimateSkillList.Find(s => s.Id == id);
	}

	/// <summary>
	/// Once a turn, and not while silenced.
	/// </summary>
	public void UseActiveSkill() {
		EnableActiveSkill = false;
		if (activeSkill != null && !state3.silence) {
			activeSkill.Execute(this);
		}
	}

	/// <summary>
	/// A user unit casts its ultimate skill; a mob casts its ultimate skills in turn, one a use.
	/// </summary>
	public void UseUltimateSkill() {
		if (IsUser) {
			if (ultimateSkill != null) {
				ultimateSkill.Execute(this);
			}
		} else if (mobUltimateSkillList.Count > 0) {
			currentMobUltimateSkill = mobUltimateSkillList[mobUltimateSkillCount++ % mobUltimateSkillList.Count];
			currentMobUltimateSkill.Execute(this);
		}
	}

	public void CheckUltimateSecondaryEffect() {
		if (IsUser && ultimateSkill != null) {
			ultimateSkill.CheckSecondaryEffect();
		}
	}

	public void CheckMobUltimateSecondaryEffect() {
		if (IsMob && currentMobUltimateSkill != null) {
			currentMobUltimateSkill.CheckSecondaryEffect();
		}
	}

	public void UseMobActiveSkill(int index) {
		if (index >= 0 && index < mobActiveSkillList.Count) {
			mobActiveSkillList[index].Execute(this);
		}
	}

	public void RenewMobActiveSkillData() {
		for (int i = 0; i < mobActiveSkillList.Count; i++) {
			mobActiveSkillList[i].RenewExDataList();
		}
	}

	/// <summary>
	/// The extra data (e.g. mine cells) of active skill slot index; null for an empty slot.
	/// </summary>
	public List<int> GetMobActiveSkillExDataList(int index) {
		return index < mobActiveSkillList.Count ? mobActiveSkillList[index].exDataList : null;
	}

	public void SetMobActiveSkillExDataList(int index, List<int> exDataList) {
		if (index < mobActiveSkillList.Count) {
			mobActiveSkillList[index].SetExDataList(exDataList);
		}
	}

	/// <summary>
	/// One effect for each ability skill, 0.3 s apart.
	/// </summary>
	public IEnumerator ShowAbilitySkillFX() {
		int count = IsUser ? abilitySkillList.Count : mobAbilitySkillList.Count;
		for (int i = 0; i < count; i++) {
			Singleton<FXManager>.Instance.ActivateFX("ef_ability_skill", CenterPosition, true);
			yield return new WaitForSeconds(0.3f);
		}
	}
	#endregion

	#region Look
	GameObject spriteObject;
	GameObject barrier;
	Dictionary<string, FXData> attachedFXDic = new Dictionary<string, FXData>();
	Dictionary<UnitSoundEffectType, string[]> soundDic = new Dictionary<UnitSoundEffectType, string[]>();

	/// <summary>
	/// The character's model becomes the "Entity Sprite" child, whose Animator the unit plays.
	/// </summary>
	public void AddSprite(string spriteName) {
		if (spriteObject != null) {
			Destroy(spriteObject);
		}
		spriteObject = Instantiate(ResourceHelper.LoadCharacterUnit(spriteName)) as GameObject;
		spriteObject.name = "Entity Sprite";
		spriteObject.transform.parent = transform;
		spriteObject.transform.localPosition = Vector3.zero;
		spriteObject.transform.localScale = Vector3.one;
		_animator = spriteObject.GetComponentInChildren<Animator>();
	}

	/// <summary>
	/// The barrier shows the unit's hit circle while the player aims; the selector its aim.
	/// </summary>
	public void AddBarrier() {
		if (barrier == null) {
			barrier = Instantiate(ResourceHelper.LoadPrefab("Game/Barrier")) as GameObject;
			barrier.transform.parent = transform;
			unitSelector = (Instantiate(ResourceHelper.LoadPrefab("Game/UnitSelector")) as GameObject).GetComponent<UnitSelector>();
			unitSelector.Owner = this;
		}
		barrier.transform.position = CenterPosition;
		barrier.transform.localScale = new Vector3(Radius / 0.5f / Scale, Radius / 0.5f / Scale, 1f);
		barrier.SetActive(false);
	}

	public void SetActiveFXBarrier(bool value) {
		barrier.SetActive(value);
	}

	public void SetAnimation(UnitAnimationType type, bool value) {
		if (animator != null) {
			animator.SetBool(type.ToString(), value);
		}
	}

	public void SetAnimationPull(bool value) {
		SetAnimation(UnitAnimationType.ANIM_PULL, value);
	}

	public void SetAnimationRun(bool value) {
		SetAnimation(UnitAnimationType.ANIM_RUN, value);
	}

	public void SetAnimationIdle() {
		SetAnimation(UnitAnimationType.ANIM_PULL, false);
		SetAnimation(UnitAnimationType.ANIM_RUN, false);
		SetAnimation(UnitAnimationType.ANIM_ULTIMATE_SKILL, false);
	}

	/// <summary>
	/// Turns the model to the side LookAtDirection points to (a straight up or down look keeps the
	/// side).
	/// </summary>
	public void CheckAnimationDirection() {
		if (spriteObject != null && lookAtDirection.x != 0f) {
			Vector3 scale = spriteObject.transform.localScale;
			scale.x = lookAtDirection.x < 0f ? -Mathf.Abs(scale.x) : Mathf.Abs(scale.x);
			spriteObject.transform.localScale = scale;
		}
	}

	/// <summary>
	/// A boss's entrance jump.
	/// </summary>
	public void ShowJump() {
		Sequence sequence = new Sequence();
		sequence.Append(HOTween.To(spriteObject.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f, 0.5f, 0f), true).Ease(EaseType.EaseOutQuad)));
		sequence.Append(HOTween.To(spriteObject.transform, 0.2f, new TweenParms().Prop("localPosition", new Vector3(0f, -0.5f, 0f), true).Ease(EaseType.EaseInQuad)));
		sequence.Play();
	}

	public void SetMaterialColor(Color color, float duration) {
		SpriteRenderer[] renderers = spriteObject.GetComponentsInChildren<SpriteRenderer>();
		for (int i = 0; i < renderers.Length; i++) {
			HOTween.To(renderers[i], duration, new TweenParms().Prop("color", color));
		}
	}

	/// <summary>
	/// Blinks the model every interval for duration, then leaves it at alpha.
	/// </summary>
	public void WhiteFX(float duration, float interval, float alpha) {
		StartCoroutine(Blink(duration, interval, alpha));
	}

	IEnumerator Blink(float duration, float interval, float alpha) {
		SpriteRenderer[] renderers = spriteObject.GetComponentsInChildren<SpriteRenderer>();
		bool visible = false;
		for (float time = 0f; time < duration; time += interval) {
			SetAlpha(renderers, visible ? alpha : 0f);
			visible = !visible;
			yield return new WaitForSeconds(interval);
		}
		SetAlpha(renderers, alpha);
	}

	void SetAlpha(SpriteRenderer[] renderers, float alpha) {
		for (int i = 0; i < renderers.Length; i++) {
			Color color = renderers[i].color;
			color.a = alpha;
			renderers[i].color = color;
		}
	}

	/// <summary>
	/// A lasting effect that follows the unit until it is hidden; showing it twice keeps one.
	/// </summary>
	void SetActiveAttachedFX(string fxName, bool value) {
		FXData fx;
		bool shown = attachedFXDic.TryGetValue(fxName, out fx);
		if (value && !shown) {
			fx = Singleton<FXManager>.Instance.ActivateFX(fxName, CenterPosition, true);
			fx.AutoRelease = false;
			fx.transform.parent = transform;
			attachedFXDic[fxName] = fx;
		} else if (!value && shown) {
			fx.Kill();
			attachedFXDic.Remove(fxName);
		}
	}

	public void ShowFXReadySkill() { SetActiveAttachedFX("ef_ready_skill", true); }
	public void HideFXReadySkill() { SetActiveAttachedFX("ef_ready_skill", false); }
	public void ShowFXReadyStandard() { SetActiveAttachedFX("ef_ready_standard", true); }
	public void HideFXReadyStandard() { SetActiveAttachedFX("ef_ready_standard", false); }
	public void ShowFXTargetCircle() { SetActiveAttachedFX("ef_target_circle", true); }
	public void HideFXTargetCircle() { SetActiveAttachedFX("ef_target_circle", false); }
	public void ShowBoosterFX() { SetActiveAttachedFX("ef_booster", true); }
	public void HideBoosterFX() { SetActiveAttachedFX("ef_booster", false); }
	public void ShowTextThinking() { SetActiveAttachedFX("ef_text_thinking", true); }
	public void HideTextThinking() { SetActiveAttachedFX("ef_text_thinking", false); }
	public void ShowFXBossArea() { SetActiveAttachedFX("ef_boss_area", true); }
	public void SetActiveFXAreaPosition(bool value) { SetActiveAttachedFX("ef_area_position", value); }

	public void ShowFX(UnitFXType type) {
		if (type == UnitFXType.FX_FAINTING) {
			Singleton<FXManager>.Instance.ActivateFX("ef_fainting", HeadPosition, true);
		}
	}

	/// <summary>
	/// The voices of the character by situation, from its sound data.
	/// </summary>
	public void MakeSoundDic() {
		soundDic.Clear();
		if (soundData != null) {
			soundDic[UnitSoundEffectType.Ready] = soundData.soundReady;
			soundDic[UnitSoundEffectType.Boss] = soundData.soundBoss;
			soundDic[UnitSoundEffectType.Defeat] = soundData.soundDefeat;
			soundDic[UnitSoundEffectType.UltimateSkill] = soundData.soundUltimate;
			soundDic[UnitSoundEffectType.Victory] = soundData.soundVictory;
		}
	}

	/// <summary>
	/// One of the voices for type, at random; none when the character has none.
	/// </summary>
	public void PlaySound(UnitSoundEffectType type) {
		string[] names;
		if (soundDic.TryGetValue(type, out names) && names != null && names.Length > 0) {
			Singleton<FGSoundManager>.Instance.PlayOneChanel(names[UnityEngine.Random.Range(0, names.Length)]);
		}
	}
	#endregion

	/// <summary>
	/// A pooled mob is made again from this: alive, unmoved, without buffs, skills, loot, effects or
	/// the data of its last use.
	/// </summary>
	public void Reset() {
		Scale = 1f;
		alive = true;
		Sleep = false;
		IsStandBy = false;
		Attacker = false;
		EnableActiveSkill = true;
		IsUltimateSkillOn = false;
		ResetData();
		contactList.Clear();
		feedbackData = new UnitFeedbackData();
		lootData = null;
		dataDic.Clear();

		for (int i = buffList.Count - 1; i >= 0; i--) {
			Destroy(buffList[i].gameObject);
		}
		buffList.Clear();
		for (int i = 0; i < mobActiveSkillList.Count; i++) {
			Destroy(mobActiveSkillList[i].gameObject);
		}
		for (int i = 0; i < mobUltimateSkillList.Count; i++) {
			Destroy(mobUltimateSkillList[i].gameObject);
		}
		for (int i = 0; i < mobAbilitySkillList.Count; i++) {
			Destroy(mobAbilitySkillList[i].gameObject);
		}
		mobActiveSkillList.Clear();
		mobUltimateSkillList.Clear();
		mobAbilitySkillList.Clear();
		currentMobUltimateSkill = null;
		mobUltimateSkillCount = 0;
		List<SkillObject> skillObjects = EntityManager.GetSkillObject(this);
		for (int i = 0; i < skillObjects.Count; i++) {
			Destroy(skillObjects[i].gameObject);
		}

		foreach (FXData fx in attachedFXDic.Values) {
			fx.Kill();
		}
		attachedFXDic.Clear();

		Mob.Boss = false;
		Mob.EnableMobActiveSkill = false;
		Mob.EnableMobUltimateSkill = false;
		if (Mob.UIMobStatus != null) {
			Mob.UIMobStatus.gameObject.SetActive(false);
		}
		gameObject.SetActive(true);
	}

	public override void FromJson(string json) {
		throw new NotSupportedException();
	}

	public override string ToJson() {
		throw new NotSupportedException();
	}
}
