/*
 * Holds one numbered tip text read from JSON keys no and text.
 */
using System;

[Serializable]
public class ExportGameTip
{
    [Newtonsoft.Json.JsonProperty("no")]
    public int no;
    [Newtonsoft.Json.JsonProperty("text")]
    public string text;
}
