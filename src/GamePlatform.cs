/// <summary>
/// Platform a multi-play room link came from; None when the room was not opened from one.
/// </summary>
public enum GamePlatform
{
	None,
	Line,
}
