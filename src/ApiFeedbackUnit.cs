/*
 * Holds per-unit combat statistics read from JSON by Newtonsoft; it has no behaviour and no
 * Serializable attribute.
 */
using UnityEngine;

using Newtonsoft;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;





public class ApiFeedbackUnit
{

    // USER UNMAGLVLPK 테이블의 USER OID
    [JsonProperty("userOid")]
    public long userOid;

    /// <summary>
    /// Read from the JSON key oid, separate from userOid.
    /// </summary>
    [JsonProperty("oid")]
    public long oid;

    // total damage
    [JsonProperty("totDamage")]
    public long totDamage;

    [JsonProperty("maxDamage")]
    public long maxDamage;

    // total hit
    [JsonProperty("totHit")]
    public long totHit;

    [JsonProperty("maxHit")]
    public long maxHit;

    // deliver hit
    [JsonProperty("accHit")]
    public long accHit;

    /// <summary>
    /// The only int counter; every other statistic here is a long.
    /// </summary>
    [JsonProperty("useUltimateCount")]
    public int useUltimateCount;
};
