/*
 * Holds one page image of a novel, matched to a novel through pidx and ordered by page.
 */
using System;
using Newtonsoft.Json;

[Serializable]
public class ExportNovelPage
{
    [JsonProperty("pidx")]
    public int pidx;
    [JsonProperty("page")]
    public int page;
    [JsonProperty("res_image")]
    public string res_image;
}
