/// <summary>
/// How far a unit is in the user's collection; the server sends the number. Experience: seen
/// only; Get: owned once, so it can be raised.
/// </summary>
public enum CollectionState
{
	Experience,
	Get,
}
