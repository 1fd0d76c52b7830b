/*
 * Describes one game item from JSON; the key val fills value and type fills itemType, while radius
 * is a nested GameMeterData object.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class GameItemData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("type")]
    public GameItemType itemType;
    [JsonProperty("name")]
    public string name;
    [JsonProperty("radius")]
    public GameMeterData radius;
    [JsonProperty("val")]
    public int value;
}
