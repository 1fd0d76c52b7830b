/// <summary>
/// Set of elements a skill applies to (table "sk_con_element"): bit n-1 stands for
/// CharacterElement n.
/// </summary>
[System.Flags]
public enum CharacterElemntBitMask
{
	FIRE	= 1 << 0,
	WATER	= 1 << 1,
	TREE	= 1 << 2,
	LIGHT	= 1 << 3,
	DARK	= 1 << 4,
}
