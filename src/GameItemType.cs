/// <summary>
/// What a field item restores when a shot unit takes it.
/// </summary>
public enum GameItemType
{
	HP = 1,
	SP,
}
