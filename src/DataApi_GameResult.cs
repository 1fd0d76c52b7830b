using System;
using UnityEngine;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;



#region 실시간 게임 클리어 정보
/// <summary>
/// Per-round result; stage_clear_rank is read as an enum name string.
/// </summary>
[System.Serializable]
public class ApiGameClearResult
{    
    // 스테이지 id
    [JsonProperty("stage_id")]
    public int stage_id;

    // 스테이지 등급
    [JsonProperty("stage_clear_rank")]
    [JsonConverter(typeof(StringEnumConverter))]
    public StageRank stage_clear_rank;
    
    // 해당 라운드의 mvp 리더유닛 oid

    [JsonProperty("mvp_unit")]
    public long mvp_unit;
  

};
#endregion


#region 스테이지 순위정보, 챕터 보상 정보

/// <summary>
/// reward_value counts units of what reward_oid names, e.g. 5 means five of that item.
/// </summary>
public class ApiChapterReward
{
    // 챕터별 보상 id
    [JsonProperty("reward_oid")]
    public int reward_oid;

    // reward_vlaue는 고유 reward_oid에 대한 값을 나타냅니다. 예로 reward_value 5의 경우 비금속 2회 소환권 5장의 의미
    [JsonProperty("reward_value")]
    public int reward_value;

    // 보상 정보 수령 상태
    [JsonProperty("is_achieve")]
    public bool is_achieve;

    /// <summary>
    /// Can be null when the JSON has no li_unit; check before iterating.
    /// </summary>
    [JsonProperty("li_unit")]
    public ApiUserUnit[] li_unit;


}

// 보상 리스트
public class ApiRelationshipReward
{
    // 합사 정보 리스트
    [JsonProperty("li_relationship")]
    public ApiUserFriend[] li_relationship;

    // 보상유닛 리스트
    [JsonProperty("li_unit")]
    public ApiUserUnit[] li_unit;
}
#endregion
