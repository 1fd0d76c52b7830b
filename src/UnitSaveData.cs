using System;
using System.Collections.Generic;
using VELRALIX.Game;

/// <summary>
/// A unit in a saved battle. A user unit keeps its ApiUserUnit values (to be made again), its SP
/// and battle record; a mob keeps its HP, turn pattern, armed skills and timed buffs. Both keep
/// their place on the field.
/// </summary>
[Serializable]
public class UnitSaveData
{
	public long unitOid;
	public long userOid;
	public int id;
	public int totalExp;
	public int level;
	public int levelUpgrade;
	public int luckPoint;
	public int boostAttack;
	public int boostDistance;
	public int boostHP;
	public int ultimateSkillUid;
	public int ultimateSkillExp;

	public int sp;
	public UnitFeedbackData feedback;

	public Vector2Serialize position;
	public bool alive;
	public int hp;
	public bool enableMobUltimateSkill;
	public bool enableMobActiveSkill;
	public List<int> currentPatternList;
	public List<GameBuffSaveData> buffList;
}
