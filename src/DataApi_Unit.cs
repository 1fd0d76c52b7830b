using System;


using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;



[Serializable]
public class ApiEnchant
{
    // 연성 레벨
    [JsonProperty("level")]
    public int level;

    // 연성 경험치
    [JsonProperty("exp")]
    public int exp;

    // 연성 결과(성공, 실패)
    [JsonProperty("result")]
    public string result;

    /// <summary>
    /// Parameterless constructor kept for deserialization.
    /// </summary>
    public ApiEnchant()
    {

    }
}

// 연성/승급/진화/부활/돌연번 결과
public class ApiUnitResult
{
    /// <summary>
    /// Starts at 2, so 0 and 1 have no name; a server string outside this list fails
    /// StringEnumConverter.
    /// </summary>
    public enum UnitResultStatus
    {
        // 승급(부활)
        Awake = 2,
        // 레벨이 높은 연성 소모
        OverLevel,
        // 진화
        Evolution,
        // 돌연변이
        Mutation,
        // 연성
        Enchant,
        // 보유 재료
        Material
    }

    // 연성/승급/진화/부활/돌연번 - 베이스가 되는 유닛
    [JsonProperty("unit_oid")]
    public long unit_oid;


    // 연성/승급/진화/부활/돌연번 - 베이스가 되는 유닛 결과
    [JsonProperty("unit_status")]
    [JsonConverter(typeof(StringEnumConverter))]
    public UnitResultStatus unit_status;
};
