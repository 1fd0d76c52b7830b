/// <summary>
/// Kind of gacha an event is for; the server sends the name.
/// </summary>
public enum GachaKind
{
	BASEPRIMIUMGACHA,
	BASEFRIENDGACHA,
	EXTRABATMANGACHA,
}
