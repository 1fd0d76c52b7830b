/// <summary>
/// Bits of what a character may not be used for (table "limit_type"): a battle team, a sale, or
/// being the base unit of an upgrade.
/// </summary>
[System.Flags]
public enum CharacterLimitType
{
	NO_BATTLE	= 1 << 0,
	NO_SELL		= 1 << 1,
	NO_TRAINING	= 1 << 2,
}
