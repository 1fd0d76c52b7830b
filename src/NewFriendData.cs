using System;
using Newtonsoft.Json;

/// <summary>
/// What the user keeps about a friend in the prefs: not yet seen, and marked as a favourite.
/// </summary>
[Serializable]
public class NewFriendData
{
	[JsonProperty("new")]
	public bool isNew;

	[JsonProperty("favorites")]
	public bool MyFavorites;
}
