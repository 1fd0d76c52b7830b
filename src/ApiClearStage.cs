using System;
using UnityEngine;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;



// 스테이지 클리어 등급 정보
[System.Serializable]
public class ApiClearStage
{
    // 스테이지 id
    [JsonProperty("stage_id")]
    public int stage_id;

    // 스테이지 등급
    [JsonProperty("cleargrade")]
    [JsonConverter(typeof(StringEnumConverter))]
    public StageRank stage_rank;
};
