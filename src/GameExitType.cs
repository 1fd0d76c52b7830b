/// <summary>
/// How a multiplayer game ended, sent as its number in the room's game-end message: 0 is a normal
/// end; a guest that receives 1 fails the stage.
/// </summary>
public enum GameExitType
{
	Normal,
}
