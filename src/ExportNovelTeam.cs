/*
 * Groups novel entries under one team and sums them up: whether any entry is new, how many entries
 * there are and how many are unlocked.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

[Serializable]
public class ExportNovelTeam
{
    [JsonProperty("team_id")]
    public int team_id;
    [JsonProperty("no")]
    public int no;
    [JsonProperty("emblem_uid")]
    public int emblem_uid;
    [JsonProperty("res_thumb")]
    public string res_thumb;

    [JsonIgnore]
    [SerializeField]
    public List<ExportNovelPerson> exNovelPersonList;

    /// <summary>
    /// Stops at the first new entry; each IsNewNovel read may query DataManager, and a null list
    /// counts as no new novel.
    /// </summary>
    public bool HasNewNovel {
        get {
            if (exNovelPersonList != null) {
                for (int i = 0; i < exNovelPersonList.Count; i++) {
                    if (exNovelPersonList[i].IsNewNovel) return true;
                }
            }
            return false;
        }
    }

    public int PersonCount { get { return exNovelPersonList != null ? exNovelPersonList.Count : 0; } }
    /// <summary>
    /// Reads IsUnlock on every entry, so this may query DataManager once for each entry still
    /// locked; a null list gives 0.
    /// </summary>
    public int UnLockCount { get { return exNovelPersonList != null ? exNovelPersonList.Count(a => a.IsUnlock) : 0; } }
}
