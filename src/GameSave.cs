using System.IO;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// The file that keeps a started battle, so it can be offered again and resumed at the next start.
/// </summary>
public static class GameSave
{
	public enum ResultLoad
	{
		Success,
		Empty_Data,
	}

	/// <summary>
	/// Set when the player chose to resume the saved battle; the loading screen and the battle read
	/// it.
	/// </summary>
	public static bool SaveGameMode { get; set; }

	private static string FilePath
	{
		get { return Path.Combine(Application.persistentDataPath, "game_save.json"); }
	}

	public static void Save(GameSaveData data)
	{
		File.WriteAllText(FilePath, JsonConvert.SerializeObject(data));
	}

	/// <summary>
	/// With no file or unreadable data, data is a new GameSaveData (not loaded) and the result is
	/// Empty_Data.
	/// </summary>
	public static ResultLoad Load(out GameSaveData data)
	{
		data = Exists() ? JsonHelper.DeserializeObject<GameSaveData>(File.ReadAllText(FilePath)) : null;
		if (data == null)
		{
			data = new GameSaveData();
			return ResultLoad.Empty_Data;
		}
		return ResultLoad.Success;
	}

	public static bool Exists()
	{
		return File.Exists(FilePath);
	}

	public static void RemoveSaveFile()
	{
		File.Delete(FilePath);
	}
}
