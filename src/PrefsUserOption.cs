using System;
using Newtonsoft.Json;

/// <summary>
/// The user's options kept in the prefs as JSON: which result animations to skip, and whether the
/// element buttons show in battle.
/// </summary>
[Serializable]
public class PrefsUserOption
{
	[JsonProperty("upgrade_skip")]
	public bool upgrade_skip;

	[JsonProperty("overLevel_skip")]
	public bool overLevel_skip;

	[JsonProperty("evolution_skip")]
	public bool evolution_skip;

	[JsonProperty("mutation_skip")]
	public bool mutation_skip;

	[JsonProperty("game_option")]
	public bool game_option;
}
