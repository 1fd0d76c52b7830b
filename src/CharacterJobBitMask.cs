/// <summary>
/// Set of roles a skill applies to (table "sk_con_job"): bit n-1 stands for CharacterJob n.
/// </summary>
[System.Flags]
public enum CharacterJobBitMask
{
	Attacker	= 1 << 0,
	Defender	= 1 << 1,
	Supporter	= 1 << 2,
}
