/// <summary>
/// How a shot unit meets an enemy: it pushes it away, bounces off it, or passes through it.
/// Values start at 1 (the aiming arrow picks its sprite by value - 1).
/// </summary>
public enum AttackType
{
	PUSH = 1,
	REFLECTION,
	PENETRATION,
}
