/*
 * Holds one line of cut scene dialogue from JSON, tied to a scene by cutscene_id, with a speaker
 * name, image, sound and effect.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ExportCutSceneWord
{
    [JsonProperty("index")]
    public int index;
    [JsonProperty("cutscene_id")]
    public int cutscene_id;
    [JsonProperty("name")]
    public string name;
    [JsonProperty("res_image")]
    public string res_image;
    [JsonProperty("res_sound")]
    public string res_sound;
    [JsonProperty("ftype")]
    public EffectType ftype;
    [JsonProperty("words")]
    public string words;

    /// <summary>
    /// None is 0, so an entry whose ftype key is absent keeps the default and applies no effect.
    /// </summary>
    public enum EffectType {
        None = 0,
        BGFadeInBlack = 1,
        BGFadeOutBlack = 2,
    }
}
