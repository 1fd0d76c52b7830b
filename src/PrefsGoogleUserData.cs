using System;
using System.Collections.Generic;
using Newtonsoft.Json;

/// <summary>
/// The Google achievements unlocked for the Google account uid, kept in the prefs as JSON. An
/// entry is false until it has been sent to Google; achieve_modify marks entries waiting to go.
/// </summary>
[Serializable]
public class PrefsGoogleUserData
{
	[JsonProperty("uid")]
	public string uid;

	[JsonProperty("achieve_modify")]
	public bool achieve_modify;

	[JsonProperty("achieve_dic")]
	public Dictionary<string, bool> achieve_dic = new Dictionary<string, bool>();

	public bool HasAchieveItem(string achieveId)
	{
		return achieve_dic.ContainsKey(achieveId);
	}

	/// <summary>
	/// Adds the achievement as not yet sent.
	/// </summary>
	public void SetAchieveItem(string achieveId)
	{
		achieve_dic[achieveId] = false;
		achieve_modify = true;
	}

	public void ClearAchieve()
	{
		achieve_dic.Clear();
	}
}
