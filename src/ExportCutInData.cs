/*
 * Carries one cut-in entry loaded from JSON: an image resource plus separate 2D placement for the
 * ultimate and ability displays, with properties that turn the raw float arrays and angles into
 * Unity transform values.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ExportCutInData
{
    [JsonProperty("no")]
    public int no;
    [JsonProperty("cutin_id")]
    public int cutin_id;
    [JsonProperty("res_image")]
    public string res_image;

    [JsonProperty("ultimate_pos")]
    public float[] ultimate_position;
    [JsonProperty("ultimate_rot")]
    public float ultimate_rotate;
    [JsonProperty("ultimate_scale")]
    public float[] ultimate_scale;

    [JsonProperty("ability_pos")]
    public float[] ability_position;
    [JsonProperty("ability_rot")]
    public float ability_rotate;
    [JsonProperty("ability_scale")]
    public float[] ability_scale;

    /// <summary>
    /// Each getter builds a new Vector3 from the first two array elements with z left at 0, so the
    /// arrays need at least two entries; a null or shorter array throws when the property is read.
    /// </summary>
    public Vector3 UltimatePosition { get { return new Vector3(ultimate_position[0], ultimate_position[1]); } }
    /// <summary>
    /// Rotation is about the z axis only, with the stored float taken as degrees by
    /// Quaternion.Euler.
    /// </summary>
    public Quaternion UltimateRoate { get { return Quaternion.Euler(new Vector3(0, 0, ultimate_rotate)); } }
    public Vector3 UltimateScale { get { return new Vector3(ultimate_scale[0], ultimate_scale[1]); } }


    public Vector3 AbilityPosition { get { return new Vector3(ability_position[0], ability_position[1]); } }
    public Quaternion AbilityRotate { get { return Quaternion.Euler(new Vector3(0, 0, ability_rotate)); } }
    public Vector3 AbilityScale { get { return new Vector3(ability_scale[0], ability_scale[1]); } }
}
