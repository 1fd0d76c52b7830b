using Newtonsoft.Json;

/// <summary>
/// One entry of a stage's game item set (ExStageData.gameItemInfoId): an item and its weight in
/// the random pick.
/// </summary>
[System.Serializable]
public class GameItemInfoData
{
	[JsonProperty("id")]
	public int id;
	[JsonProperty("item_id")]
	public int itemId;
	[JsonProperty("prob")]
	public int prob;
}
