using Newtonsoft.Json;

/// <summary>
/// A character's voices (ExCharacterData.res_sound): the sound names for each moment, one picked
/// at random each time.
/// </summary>
[System.Serializable]
public class ExCharacterSoundData
{
	[JsonProperty("res_sound")]
	public int id;

	/// <summary>
	/// Spoken when the unit is touched in its detail view.
	/// </summary>
	[JsonProperty("sound_base")]
	public string[] soundBase;
	[JsonProperty("sound_upgrade")]
	public string[] soundUpgrade;
	[JsonProperty("sound_mvp")]
	public string[] soundMVP;

	[JsonProperty("sound_ready")]
	public string[] soundReady;
	[JsonProperty("sound_boss")]
	public string[] soundBoss;
	[JsonProperty("sound_defeat")]
	public string[] soundDefeat;
	[JsonProperty("sound_ultimate")]
	public string[] soundUltimate;
	[JsonProperty("sound_victory")]
	public string[] soundVictory;

	public string GetRandomBaseSound()
	{
		return GetRandom(soundBase);
	}

	public string GetRandomUpgradeSound()
	{
		return GetRandom(soundUpgrade);
	}

	/// <summary>
	/// Null when the character has no voice of the kind.
	/// </summary>
	static string GetRandom(string[] names)
	{
		if (names == null || names.Length == 0)
			return null;
		return names[UnityEngine.Random.Range(0, names.Length)];
	}
}
