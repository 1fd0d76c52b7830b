/// <summary>
/// Rank of a character. Values start at 1: value n is bit n-1 of CharacterGradeBitMask and of
/// UnitSortGrade above ALL. The lower-cased names name art and child objects ("n", "r", "sr"), and
/// ApiEquipEmblem sends the names. SILVER and GOLD come after SSR: GameUtil counts every grade up
/// to SILVER as normal loot and GOLD as special.
/// </summary>
public enum CharacterGrade
{
	N = 1,
	R,
	SR,
	SSR,
	SILVER,
	GOLD,
}
