/// <summary>
/// Kind of a user unit's ability (passive) skill; values follow MobAbilitySkillType with the
/// prefix 4.
/// </summary>
public enum AbilitySkillType
{
	SK_ATTACK_UP = 4001,
	SK_HP_UP,
	SK_MOVE_POWER_UP,
	SK_BACK_ATTACK_UP,

	SK_ELEMENT_ATTACK_UP,
	SK_ELEMENT_DEFENSE_UP,

	SK_JOB_ATTACK_UP,
	SK_JOB_DEFENSE_UP,

	SK_TEAM_ATTACK_UP,
	SK_TEAM_DEFENSE_UP,

	SK_SP_HIT,
	SK_SP_KILL,
	SK_SP_ROUND,
	SK_SP_TURN,

	SK_ANTI_SKILL = 4020,
}
