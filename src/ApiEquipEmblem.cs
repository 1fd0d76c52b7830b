using System;
using UnityEngine;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;




// 엠블렘 정보
[Serializable]
public class ApiEquipEmblem
{
    // 엠블렘 그룹 인덱스
    // 현재는 쓰지 않아서 사실 enum의 cnt랑 같음
    [JsonProperty("emblem_group")]
    public int emblem_group;

    // 엠블렘 속성 등급
    [JsonProperty("emblem_grade")]
    [JsonConverter(typeof(StringEnumConverter))]
    public CharacterGrade emblem_grade;
};
