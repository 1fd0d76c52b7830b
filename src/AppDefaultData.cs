using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Data the app ships with (Resources AppDefaultData): the Google achievements it unlocks, the
/// sound played at start and the sound list.
/// </summary>
public class AppDefaultData : ScriptableObject
{
	public List<AchieveConfig> achieveConfigList;
	public AudioClip defaultStartSound;
	public List<ExportSoundData> defaultSoundList;
}
