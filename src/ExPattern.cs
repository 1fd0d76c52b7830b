/*
 * Pattern record pairing an id with a pattern string read from the JSON key patt.
 */
using UnityEngine;

[System.Serializable]
public class ExPattern
{
	[Newtonsoft.Json.JsonProperty("id")]
	public int id;

	[Newtonsoft.Json.JsonProperty("patt")]
	public string pattern;
}
