/// <summary>
/// Element of a character. Values start at 1: value n is bit n-1 of CharacterElemntBitMask and
/// the n-th ultimate frame in GameManager (fire, water, tree, light, dark).
/// </summary>
public enum CharacterElement
{
	FIRE = 1,
	WATER,
	TREE,
	LIGHT,
	DARK,
}
