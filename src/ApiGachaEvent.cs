using System;
using UnityEngine;



using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;




// 가차 이벤트 정보
[System.Serializable]
public class ApiGachaEvent
{
    // 이벤트 종료 여부
    [JsonProperty("is_event")]
    public bool is_event;

    // 소환 종류
    [JsonConverter(typeof(StringEnumConverter))]
    [JsonProperty("gacha_kind")]
    public GachaKind gacha_kind;

    // 이벤트 img url
    [JsonProperty("event_banner_img")]
    public string event_banner_img;
    
    // 이벤트 시작 일자
    [JsonProperty("begin_date")]
    public DateTime begin_date;

    // 이벤트 종료 일자
    [JsonProperty("end_date")]
    public DateTime end_date;
};
