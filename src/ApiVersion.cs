/*
 * Holds the server's version answer. IsDataCheckError flags a null or empty app or resource
 * version, or a null resource list; an empty list passes. Each resource entry packs its dotted
 * version into one integer once Json.NET finishes.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

[Serializable]
public class ApiGameVersion
{
	[JsonProperty("appVersion")]
	public string appVersion;
	[JsonProperty("resVersion")]
	public string resVersion;
	[JsonProperty("termsVersion")]
	public string termsVersion;
	[JsonProperty("resource")]
	public List<ApiResourceVersion> resourceList;
	[JsonProperty("force_update_url")]
	public string force_update_url;
	[JsonProperty("isNecessariness")]
	public bool isNecessariness;

	public bool IsDataCheckError()
	{
		if (string.IsNullOrEmpty(appVersion) || string.IsNullOrEmpty(resVersion) || resourceList == null)
		{
			return true;
		}
		return false;
	}
}

[Serializable]
public class ApiResourceVersion
{
	[JsonProperty("url")]
	public string url;
	[JsonProperty("version")]
	public string version;

	[JsonIgnore]
	private int verInt;

	public int VersionInt { get { return verInt; } }

	[OnDeserialized]
	internal void OnDeserializedMethod(StreamingContext context)
	{
		// Major, minor and build become one number: "2.5.13" gives 2005013. A two-part "2.5" has
		// Build -1 and gives 2004999. A null or malformed string throws here.
		System.Version ver = new System.Version(version);
		this.verInt = ver.Major * 1000000;
		this.verInt += ver.Minor * 1000;
		this.verInt += ver.Build;
	}
}
