/*
 * Holds one tutorial message from JSON, keyed by id, mode, step and no.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ExportTutorialWord
{

    [JsonProperty("id")]
    public int id;
    [JsonProperty("mode")]
    public int mode;
    [JsonProperty("step")]
    public int step;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("word")]
    public string word;
}
