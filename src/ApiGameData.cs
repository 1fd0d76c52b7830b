using System;
using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

using System.Runtime.Serialization;
using System.Runtime;


// 스테이지 진입을 위한 게임 데이터
[Serializable]
public class ApiGameData
{
    // 라운드 아이디
    [JsonProperty("round_id")]
    public int roundId;

    // 위치 아이디
    [JsonProperty("position_id")]
    public int positionId;

    // 몹 엔트리 아이디
    [JsonProperty("mob_entry_id")]
    public int mobEntryId;


    // ExRoundData
    [JsonIgnore]
    public ExRoundData roundData;

    // ExPosition
    [JsonIgnore]
    public ExPosition positionData;

    // ExMobEntry
    [JsonIgnore]
    public ExMobEntry mobEntryData;
    
    /// <summary>
    /// Runs after Json.NET fills the ids, so the table lookups see the received values. It needs
    /// DataManager's tables loaded; otherwise the lookups happen against empty tables.
    /// </summary>
    [OnDeserialized]
    internal void OnDeserializedMethod(StreamingContext context)
    {
        // A single lookup of the singleton is shared by all three table reads.
        DataManager dataManager = Singleton<DataManager>.Instance;

        // 라운드 데이터
        roundData = dataManager.GetRoundDataById(roundId);

        // 포시젼 데이터
        positionData = dataManager.GetExportPosition(positionId);

        // 몹 엔트리 데이터
        mobEntryData = dataManager.GetExportMobEntry(mobEntryId);
    }
}
