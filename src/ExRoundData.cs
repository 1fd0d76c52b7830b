/*
 * Round record from JSON that ties a stage id and round number to arrays of position ids and mob
 * entry ids.
 */
using UnityEngine;

[System.Serializable]
public class ExRoundData
{
	[Newtonsoft.Json.JsonProperty("id")]
	public int id;

	[Newtonsoft.Json.JsonProperty("stage_id")]
	public int stageId;

	[Newtonsoft.Json.JsonProperty("round")]
	public int round;

	[Newtonsoft.Json.JsonProperty("bg_position_num")]
	public int bgPositionNum;

	[Newtonsoft.Json.JsonProperty("position_id")]
	public int[] positionIdList;
	
	[Newtonsoft.Json.JsonProperty("mob_entry_id")]
	public int[] mobEntryIdList;
}
