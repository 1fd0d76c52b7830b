/*
 * Holds one row of ultimate level data from JSON, giving next_exp for a level and character grade;
 * ToString goes through JsonHelper.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ExportUnitUltimateLevelExp
{
    [JsonProperty("no")]
    public int no;

    [JsonProperty("level")]
    public int level;

    [JsonProperty("grade")]
    public CharacterGrade grade;

    [JsonProperty("next_exp")]
    public int next_exp;

    public override string ToString()
    {
        return JsonHelper.SerializeObject<ExportUserRank>(this);
    }
}
