/*
 * Background resource record mapping res_bg_id to a bg_back name.
 */
using UnityEngine;

[System.Serializable]
public class ExResBg
{
	[Newtonsoft.Json.JsonProperty("res_bg_id")]
	public int id;
	
	[Newtonsoft.Json.JsonProperty("bg_back")]
	public string bgBack;
}
