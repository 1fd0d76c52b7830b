using System;

using UnityEngine;


using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;




// 연성 이벤트 정보
[System.Serializable]
public class ApiEnchantEvent
{
    // 이벤트 종료 여부
    [JsonProperty("is_event")]
    public bool is_event;

    // 이벤트 시작 일자
    [JsonProperty("begin_date")]
    public DateTime begin_date;

    // 이벤트 종료 일자
    [JsonProperty("end_date")]
    public DateTime end_date;
};
