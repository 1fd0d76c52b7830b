/*
 * Pairs a skill icon id with its name as read from JSON.
 */
using UnityEngine;

[System.Serializable]
public class ExIconSkill
{
	[Newtonsoft.Json.JsonProperty ("id")]
	public int id;
	
	
	[Newtonsoft.Json.JsonProperty ("name")]
	public string name;

}
