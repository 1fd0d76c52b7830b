/*
 * Holds one user rank row from JSON: next_exp for a level together with its max_bc, max_friend and
 * max_teamcost limits and level_reward.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ExportUserRank
{
    [JsonProperty("no")]
    public int no;
    [JsonProperty("level")]
    public int level;
    [JsonProperty("next_exp")]
    public int next_exp;
    [JsonProperty("max_bc")]
    public int max_bc;
    [JsonProperty("max_friend")]
    public int max_friend;
    [JsonProperty("max_teamcost")]
    public int max_teamcost;
    [JsonProperty("level_reward")]
    public int level_reward;

    /// <summary>
    /// Renders the row as a JSON string through JsonHelper.
    /// </summary>
    public override string ToString()
    {
        return JsonHelper.SerializeObject<ExportUserRank>(this);
    }
}
