/*
 * Maps an emoji id to its image resource name, read from JSON.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ExportEmojiData
{
    [JsonProperty("id")]
    public int id;
    [JsonProperty("res_image")]
    public string res_image;
}
