/*
 * Describes one novel entry from JSON and works out its unlock and new flags from the user's saved
 * novel data, which DataManager looks up by pidx.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ExportNovelPerson
{
    [JsonProperty("pidx")]
    public int pidx;
    [JsonProperty("team_id")]
    public int team_id;
    [JsonProperty("person_id")]
    public int person_id;
    [JsonProperty("novel_type")]
    public NovelType novel_type;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("title")]
    public string title;
    [JsonProperty("res_thumb")]
    public string res_thumb;
    [JsonProperty("res_cover")]
    public string res_cover;
    [JsonProperty("res_text")]
    public string res_text;

    /// <summary>
    /// JsonIgnore keeps Newtonsoft from reading or writing this list, so after deserialization it
    /// stays null until assigned.
    /// </summary>
    [SerializeField]
    [JsonIgnore]
    public List<ExportNovelPage> exNovelPageList;


    [SerializeField]
    [JsonIgnore]
    private bool isUnlock;

    /// <summary>
    /// Once true, the cached flag short-circuits; while false, every read queries DataManager
    /// again, and any non-null user record makes it true for good.
    /// </summary>
    public bool IsUnlock {
        get {
            if (isUnlock) return isUnlock;

            var userParam = Singleton<DataManager>.Instance.GetNovelUserParam(pidx);
            if (userParam != null) isUnlock = true;

            return isUnlock;
        }
    }

    [JsonIgnore]
    [SerializeField]
    private bool isNewNovel;
    /// <summary>
    /// The setter can clear the flag, but the next read refetches is_new and may set it back to
    /// true.
    /// </summary>
    public bool IsNewNovel {
        get {
            if (isNewNovel) return true;

            var userParam = Singleton<DataManager>.Instance.GetNovelUserParam(pidx);
            if (userParam != null) {
                isNewNovel = userParam.is_new;
            }
            return isNewNovel;
        }
        set { this.isNewNovel = value; }
    }
}
