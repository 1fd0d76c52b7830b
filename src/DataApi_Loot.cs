using System;


using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;




// 라운드 유닛 소환 정보
[Serializable]
public class ApiLootData
{
    // 몹 아이디
    [JsonProperty("mob_id")]
    public int mobId;
    
    // 소환 유닛 아이디
    [JsonProperty("loot_unit_id")]
    public int lootUnitId;
}

// 클리어 기준 보상 정보
[Serializable]
public class ApiClearGameLootData
{
    // 기본 보상 여부 (0 or 1)
    [JsonProperty("general_loot")]
    public int general_loot;

    // 스테이지 평가 보상 여부 (0 or 1)
    [JsonProperty("rank_loot")]
    public int rank_loot;

    // 이벤트 보상 여부 (0 or 1)
    [JsonProperty("event_loot")]
    public int event_loot;
}

// 보너스 스테이지 보상 정보
[Serializable]
public class ApiBonusGameLootData
{
    // 보상 타입
    [JsonProperty("item1")]
    public int item1;

    // 몹 아이디
    [JsonProperty("item2")]
    public int item2;
}
