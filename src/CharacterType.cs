/// <summary>
/// Kind of character (table "char_type"): a fighting unit, a unit that only gives boost stats
/// when used as material, or a unit that is only material.
/// </summary>
public enum CharacterType
{
	Normal,
	Boost,
	Material,
}
