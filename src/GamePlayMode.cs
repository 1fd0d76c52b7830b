/// <summary>
/// How the user plays the chosen stage: alone, as the host of a multi-play room, or joining one.
/// Banner links name it ("Quest_Stage/SingleMode/...").
/// </summary>
public enum GamePlayMode
{
	SingleMode,
	MultiMode,
	MultiJoinMode,
}
