/// <summary>
/// Role of a character (table "job"). None (0) has no role and shows no role label; the others
/// start at 1, value n being bit n-1 of CharacterJobBitMask, and show the text of
/// "text_" + the lower-cased name.
/// </summary>
public enum CharacterJob
{
	None = 0,
	Attacker,
	Defender,
	Supporter,
}
