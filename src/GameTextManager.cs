/// <summary>
/// Static access to the game text table held by DataManager.
/// </summary>
public static class GameTextManager
{
	public static string GetGameText(string key)
	{
		return Singleton<DataManager>.Instance.GetGameText(key);
	}
}
