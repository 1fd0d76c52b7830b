/*
 * Saves a shape as an integer type plus an etc string under keys 00 and 01.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class GameShapeSaveData
{
    [JsonProperty("00")]
    public int type;
    [JsonProperty("01")]
    public string etc;
}
