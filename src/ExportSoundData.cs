using System;
using Newtonsoft.Json;

/// <summary>
/// One entry of the sound list: the name the game plays a sound by, and the resource path of its
/// clip.
/// </summary>
[Serializable]
public class ExportSoundData
{
	[JsonProperty("name")]
	public string name;

	[JsonProperty("path")]
	public string path;
}
