using System;
using System.Collections.Generic;

/// <summary>
/// A unit's stat values: the base ones it is made with, or those with its buffs added in
/// (GameBuff.Apply adds into it). Percent values are in whole percent; the element and job arrays
/// are indexed by value - 1 and the team dictionaries by team id.
/// </summary>
public class UnitState
{
	public int attack;
	public float backAttackBonus;

	public int attackBonusPercent;
	public int attackPenaltyPercent;
	public int hpMaxPercent;
	public int hpDamageFixed;
	public int movementPowerBonus;
	public int movementPowerPenalty;

	public int[] ElementAttackBonus = new int[Enum.GetValues(typeof(CharacterElement)).Length];
	public int[] ElementDefenseBonus = new int[Enum.GetValues(typeof(CharacterElement)).Length];
	public int[] JobAttackBonus = new int[Enum.GetValues(typeof(CharacterJob)).Length];
	public int[] JobDefenseBonus = new int[Enum.GetValues(typeof(CharacterJob)).Length];
	public Dictionary<int, int> TeamAttackBonus = new Dictionary<int, int>();
	public Dictionary<int, int> TeamDefenseBonus = new Dictionary<int, int>();

	public int spBonusKill;
	public int spBonusRound;
	public int spBonusTurn;
	public int spBonusThreeHit;

	public List<int> AntiSkillList = new List<int>();
	public bool silence;
}
