/// <summary>
/// Kind of a user unit's active skill. The string of each member names the ActiveSkill class
/// that SkillFactory makes for it; values follow MobActiveSkillType with the prefix 1.
/// </summary>
public enum ActiveSkillType
{
	[StringValue("None")]
	NONE,

	[StringValue("ActiveSkillAttack")]
	ScopeAttack = 1001,

	[StringValue("ActiveSkillRecovery")]
	ScopeRecovery,

	[StringValue("ActiveSkillDiffusion")]
	Diffusion,
}
