/*
 * Pairs a text name with its string, read from JSON keys name and text.
 */
using System;

[Serializable]
public class ExportGameText
{
    [Newtonsoft.Json.JsonProperty("name")]
    public string name;
    [Newtonsoft.Json.JsonProperty("text")]
    public string text;
}
