using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A unit as the user has it: the server's ApiUserUnit (null for a unit shown only from the
/// character table) over its ExCharacterData row (Origin). SetCurrentUnitStat works out level,
/// experience bars and stats from them and the level tables. A grade's last level is the one past
/// its last ExportUnitLevelExp row (row L holds the total experience that reaches level L+1); each
/// over-level step lifts the level cap by 15 and a grade g unit has g-1 steps; the ultimate skill
/// goes from level 1 to 5 by the ExportUnitUltimateLevelExp rows the same way.
/// </summary>
[System.Serializable]
public class UserCharacter
{
	const int LevelUpgradeStep = 15;
	const int UltimateLevelMax = 5;

	public ApiUserUnit UserUnit;
	public ExCharacterData Origin;

	/// <summary>
	/// Copied from Origin, so a screen can show another grade without changing the table row.
	/// </summary>
	public CharacterGrade grade;

	public long uid;
	public int level;
	public int level_upgrade;
	public int luck_point;
	public int boost_attack;
	public int boost_hp;
	public int boost_distance;

	public int exp_min_total;
	public int exp_max_total;
	public int exp_now_total;
	public int ultimate_level;
	public int exp_min_total_ultimate;
	public int exp_max_total_ultimate;
	public int exp_now_total_ultimate;

	public int attack;
	public int hp;
	public int attackDistance;

	/// <summary>
	/// The user's collection entry of this character (null when it has none), set by
	/// SetCollectionState.
	/// </summary>
	public ApiCollectionData collection;

	int maxLevelFinal;
	List<int> battleTeamIndexList = new List<int>();

	public UserCharacter(ApiUserUnit userUnit)
	{
		SetApiUserUnit(userUnit);
	}

	/// <summary>
	/// A unit from the table alone: no UserUnit, level 0 and the table's base stats.
	/// </summary>
	public UserCharacter(ExCharacterData exCharacterData)
	{
		Origin = exCharacterData;
		grade = Origin.grade;
		SetCurrentUnitStat();
	}

	#region Table data
	public int index { get { return Origin.index; } }
	public int char_id { get { return Origin.char_id; } }
	public int personId { get { return Origin.personId; } }
	public int teamId { get { return Origin.teamId; } }
	public string name { get { return Origin.name; } }
	public string info { get { return Origin.info; } }
	public string cv_name { get { return Origin.cv_name; } }
	public CharacterType char_type { get { return Origin.char_type; } }
	public CharacterJob job { get { return Origin.job; } }
	public CharacterElement property { get { return Origin.element; } }
	public GameMeterData size { get { return Origin.size; } }
	public int multiHitNum { get { return Origin.multiHitNum; } }
	public float multiHitTime { get { return Origin.multiHitTime; } }
	public int skillActive { get { return Origin.skillActive; } }
	public int skillAbility1 { get { return Origin.skillAbility1; } }
	public int skillAbility2 { get { return Origin.skillAbility2; } }
	public int skillAbility3 { get { return Origin.skillAbility3; } }
	public int skillUltimate { get { return Origin.skillUltimate; } }
	public int teamCost { get { return Origin.teamCost; } }
	public int ultimateExp { get { return Origin.ultimateExp; } }
	public int mutation_id { get { return Origin.mutation_id; } }
	public int max_luck_point { get { return Origin.max_luck_point; } }

	public int attackSpeed { get { return Origin.characterStat.speed; } }
	public int knockbackDistance { get { return Origin.characterStat.knockbackDistance; } }
	public int knockbackSpeed { get { return Origin.characterStat.knockbackSpeed; } }
	public AttackType attackType { get { return Origin.characterStat.attackType; } }
	public bool ignoreKnockback { get { return Origin.characterStat.ignoreKnockback; } }

	public ExCharacterResourceData resourceData { get { return Origin.resourceData; } }
	public ExCharacterSoundData soundData { get { return Origin.soundData; } }
	public string resCharacter { get { return Origin.resourceData.resCharacter; } }
	public string resImage { get { return Origin.resourceData.resImage; } }
	public string resIcon { get { return Origin.resourceData.resIcon; } }
	#endregion

	/// <summary>
	/// The boosts count up to the table's maximum for each stat.
	/// </summary>
	public int boostAttackValue { get { return Mathf.Min(boost_attack, Origin.max_boost_attack); } }
	public int boostHpValue { get { return Mathf.Min(boost_hp, Origin.max_boost_hp); } }
	public int boostDistanceValue { get { return Mathf.Min(boost_distance, Origin.max_boost_distance); } }

	/// <summary>
	/// Share of the current level's experience band; a full bar where the band is empty (the last
	/// level).
	/// </summary>
	public float expRatio
	{
		get { return GetRatio(exp_now_total, exp_min_total, exp_max_total); }
	}

	public float expRatio_Ultimate
	{
		get { return GetRatio(exp_now_total_ultimate, exp_min_total_ultimate, exp_max_total_ultimate); }
	}

	static float GetRatio(int now, int min, int max)
	{
		if (max <= min)
			return 1f;
		return (float)(now - min) / (max - min);
	}

	public ExUltimateSkill UltimateSkillData
	{
		get { return Singleton<DataManager>.Instance.GetExportUltimateSkillData(skillUltimate, ultimate_level); }
	}

	/// <summary>
	/// Icon of the active skill; empty for a unit without one.
	/// </summary>
	public string ResIconActiveSkill
	{
		get
		{
			ExActiveSkill activeSkill = Singleton<DataManager>.Instance.GetExportActiveSkill(skillActive);
			return activeSkill != null ? activeSkill.SkillInfo.IconName : string.Empty;
		}
	}

	/// <summary>
	/// Takes the server's unit, with the table row of its character (a mutation changes it), and
	/// works out the stats again.
	/// </summary>
	public void SetApiUserUnit(ApiUserUnit userUnit)
	{
		UserUnit = userUnit;
		Origin = Singleton<DataManager>.Instance.GetExportCharacter(userUnit.unit_id);
		grade = Origin.grade;
		SetCurrentUnitStat();
	}

	/// <summary>
	/// Reads the ids, luck, boosts and experience from UserUnit (kept as they are when there is
	/// none), finds the levels the experience reaches within the caps, and sums each stat: the
	/// table's base, the level table's row for level, grade and job, and the boost.
	/// </summary>
	public void SetCurrentUnitStat()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;

		maxLevelFinal = 1;
		while (dataManager.GetUnitLevelExp(maxLevelFinal, grade) != null)
			maxLevelFinal++;

		if (UserUnit != null)
		{
			uid = UserUnit.unit_oid;
			level_upgrade = UserUnit.level_upgrade;
			luck_point = UserUnit.unit_luck_point;
			boost_attack = UserUnit.boost_attack;
			boost_hp = UserUnit.boost_hp;
			boost_distance = UserUnit.boost_distance;

			exp_now_total = UserUnit.unit_total_exp;
			level = 1;
			exp_min_total = 0;
			ExportUnitLevelExp levelExp = dataManager.GetUnitLevelExp(level, grade);
			while (levelExp != null && level < GetCurrentMaxLevel() && exp_now_total >= levelExp.next_exp)
			{
				exp_min_total = levelExp.next_exp;
				level++;
				levelExp = dataManager.GetUnitLevelExp(level, grade);
			}
			exp_max_total = levelExp != null ? levelExp.next_exp : exp_min_total;

			exp_now_total_ultimate = UserUnit.ultimateskill_exp;
			ultimate_level = 1;
			exp_min_total_ultimate = 0;
			ExportUnitUltimateLevelExp ultimateLevelExp = dataManager.GetUnitUltimateLevelExp(ultimate_level, grade);
			while (ultimateLevelExp != null && ultimate_level < UltimateLevelMax && exp_now_total_ultimate >= ultimateLevelExp.next_exp)
			{
				exp_min_total_ultimate = ultimateLevelExp.next_exp;
				ultimate_level++;
				ultimateLevelExp = dataManager.GetUnitUltimateLevelExp(ultimate_level, grade);
			}
			exp_max_total_ultimate = ultimateLevelExp != null ? ultimateLevelExp.next_exp : exp_min_total_ultimate;
		}

		ExCharacterStatData stat = Origin.characterStat;
		attack = stat.attack + boostAttackValue;
		hp = stat.hp + boostHpValue;
		attackDistance = stat.distance + boostDistanceValue;

		ExportUnitLevelStat levelStat = dataManager.GetUnitLevelStat(level, grade, job);
		if (levelStat != null)
		{
			attack += levelStat.attack;
			hp += levelStat.hp;
			attackDistance += levelStat.distance;
		}
	}

	/// <summary>
	/// A copy to change freely: its UserUnit and team list are copies too.
	/// </summary>
	public UserCharacter Clone()
	{
		UserCharacter clone = (UserCharacter)MemberwiseClone();
		if (UserUnit != null)
			clone.UserUnit = UserUnit.Clone();
		clone.battleTeamIndexList = new List<int>(battleTeamIndexList);
		return clone;
	}

	#region Levels
	/// <summary>
	/// Number of over-level steps a unit of this grade can take.
	/// </summary>
	public int GetUpgradeLevelCountMax()
	{
		return (int)grade - 1;
	}

	/// <summary>
	/// The grade's last level, reached after every over-level step.
	/// </summary>
	public int GetMaxLevelFinal()
	{
		return maxLevelFinal;
	}

	/// <summary>
	/// The level cap for the over-level steps taken so far.
	/// </summary>
	public int GetCurrentMaxLevel()
	{
		return maxLevelFinal - LevelUpgradeStep * (GetUpgradeLevelCountMax() - level_upgrade);
	}

	public bool IsMaxLevel()
	{
		return level >= GetCurrentMaxLevel();
	}

	/// <summary>
	/// True at the grade's last level.
	/// </summary>
	public bool GetUnitMaxLevel()
	{
		return level >= maxLevelFinal;
	}

	public bool IsMaxUltimateLevel()
	{
		return ultimate_level >= UltimateLevelMax;
	}

	public bool IsMaxLuckyPoint()
	{
		return luck_point >= max_luck_point;
	}

	/// <summary>
	/// An over-level step needs the current cap reached and a step left.
	/// </summary>
	public bool IsTargetOverLevel()
	{
		return IsMaxLevel() && level_upgrade < GetUpgradeLevelCountMax();
	}

	/// <summary>
	/// Evolution and mutation need a character that has one and the grade's last level.
	/// </summary>
	public bool IsTargetEvolution()
	{
		return Origin.evolution_id != 0 && GetUnitMaxLevel();
	}

	public bool IsTargetMutation()
	{
		return Origin.mutation_id != 0 && GetUnitMaxLevel();
	}
	#endregion

	#region Upgrade
	/// <summary>
	/// Experience this unit gives as upgrade material; it is the table's, whatever the base.
	/// </summary>
	public int GetUpgradeMatExp(UserCharacter baseCharacter)
	{
		return Origin.matarialExp;
	}

	/// <summary>
	/// Coin an upgrade of this unit costs: the grade's price for each material.
	/// </summary>
	public int GetUpgradePrice(int materialCount)
	{
		return Singleton<DataManager>.Instance.GetUnitGradeCost(grade).upgrade_price * materialCount;
	}

	public void SetMaterialExp(int exp)
	{
		UserUnit.unit_total_exp += exp;
	}

	public void SetMaterialSkillExp(int exp)
	{
		UserUnit.ultimateskill_exp += exp;
	}

	public int GetSellPrice()
	{
		return Origin.sellPrice;
	}
	#endregion

	#region Battle teams
	public void AttachBattleTeamIndex(int teamIndex)
	{
		if (!battleTeamIndexList.Contains(teamIndex))
			battleTeamIndexList.Add(teamIndex);
	}

	public void DettachBattleTeamIndex(int teamIndex)
	{
		battleTeamIndexList.Remove(teamIndex);
	}

	public bool IsBattleTeamIndex(int teamIndex)
	{
		return battleTeamIndexList.Contains(teamIndex);
	}

	public bool hasBattleTeam()
	{
		return battleTeamIndexList.Count > 0;
	}
	#endregion

	public bool IsLimitType(CharacterLimitType limitType)
	{
		return (Origin.limitType & limitType) != 0;
	}

	public ExEmblemData GetEmblemData()
	{
		return Singleton<DataManager>.Instance.GetEmblemDataByTeamId(teamId, grade);
	}

	public bool IsNewUserCharacter()
	{
		return Singleton<DataManager>.Instance.IsNewUnitData(uid);
	}

	public void SetCollectionState()
	{
		collection = Singleton<DataManager>.Instance.collectionList.Find(a => a.unit_table_index == char_id);
	}

	public string GetAttackTypeImgName()
	{
		return "icon_atk_type_" + attackType.ToString().ToLower();
	}
}
