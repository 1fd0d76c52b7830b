/// <summary>
/// What a buff or debuff does to its unit (GameBuff.Apply). Saved as its number.
/// </summary>
public enum GameStatusEffectType
{
	None,
	AttackUp,
	AttackDown,
	HpUp,
	HpDown,
	MoveUp,
	MoveDown,
	BackAttackUp,
	ElementAttackUp,
	ElementDefenseUp,
	JobAttackUp,
	JobDefenseUp,
	TeamAttackUp,
	TeamDefenseUp,
	SpBonusHit,
	SpBonusKill,
	SpBonusRound,
	SpBonusTurn,
	AntiSkill,
	DamageFixed,
	Silence,
}
