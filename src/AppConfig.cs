using System;
using Newtonsoft.Json;

/// <summary>
/// Game settings the server side may change without an app update (Resources
/// ExportAppConfigs.json): energy recharge, crystal prices and friend points.
/// </summary>
[Serializable]
public class AppConfig
{
	/// <summary>
	/// Seconds for one point of energy (AP) to come back.
	/// </summary>
	[JsonProperty("ap_recharge_time")]
	public int ap_recharge_time;

	/// <summary>
	/// Crystals a full energy refill costs.
	/// </summary>
	[JsonProperty("ap_buy_crystal")]
	public int ap_buy_crystal;

	/// <summary>
	/// Crystals one unit inventory extension costs.
	/// </summary>
	[JsonProperty("inventory_buy_crystal")]
	public int inventory_buy_crystal;

	/// <summary>
	/// Largest unit inventory size that can be bought.
	/// </summary>
	[JsonProperty("inventory_max")]
	public int inventory_max;

	/// <summary>
	/// Friend points for using a friend's helper unit, and for a recommended (not yet friend) one.
	/// </summary>
	[JsonProperty("help_friend_point")]
	public int help_friend_point;

	[JsonProperty("help_recommend_point")]
	public int help_recommend_point;
}
