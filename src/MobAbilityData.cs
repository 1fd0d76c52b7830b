/*
 * Plain data holder pairing a mob ability skill type with a float value, team ID, job class and
 * secondary effect.
 */
using UnityEngine;
using SocketCommon;

public class MobAbilityData
{
	public MobAbilitySkillType mobAbilitySkillType;
	public float fAbilityValue;
	public int nTeamID;
	public int nJobClass;
	public SkillSecondaryEffect effectType;
}
