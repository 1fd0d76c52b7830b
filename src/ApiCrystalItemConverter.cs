using System;

/// <summary>
/// Reads and writes a shop crystal item (ApiCrystalItem) under its JsonProperty names, member by
/// member, as ApiUserInfoConverter does for the user info.
/// </summary>
public class ApiCrystalItemConverter : ApiUserInfoConverter
{
	public override bool CanConvert(Type objectType)
	{
		return objectType == typeof(ApiCrystalItem);
	}
}
