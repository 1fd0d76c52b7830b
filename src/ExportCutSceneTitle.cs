/*
 * Describes the header row of one cut scene from JSON: its stage, its scene_type, and its
 * background and music resource names.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ExportCutSceneTitle
{
    [JsonProperty("cutscene_id")]
    public int cutscene_id;
    [JsonProperty("stage_id")]
    public int stage_id;
    [JsonProperty("scene_type")]
    public SceneType scene_type;
    [JsonProperty("res_bg")]
    public string res_bg;
    [JsonProperty("sound_bgm")]
    public string sound_bgm;

    /// <summary>
    /// Explicit numbers fix each value no matter how the members are ordered.
    /// </summary>
    public enum SceneType {
        GameIntro = 1,
        GameExit = 2,
    }

}
