/*
 * Chapter resource info read from JSON; targetChapter is JsonIgnore'd, so deserialization leaves
 * it null.
 */
using System;
using UnityEngine;

using Newtonsoft.Json;


// 리소스 로딩을 위한 챕터 정보
[Serializable]
public class ApiSpecialDungeon
{
    [JsonProperty("chapter_id")]
    public int chapter_id;

    [JsonProperty("resource_url")]
    public string resource_url;

    [JsonProperty("start_date")]
    public DateTime start_date;

    [JsonProperty("close_date")]
    public DateTime close_date;

    /// <summary>
    /// Arrives as an integer here, while is_half_stamina is a bool.
    /// </summary>
    [JsonProperty("is_event")]
    public int is_event;

	// 스테미너 반값 이벤트	
	[JsonProperty("is_half_stamina")]
	public bool is_half_stamina;

	[JsonProperty("sort_idx")]
	public int sort_idx;

    // ExChapterData
    [JsonIgnore]
    public ExChapterData targetChapter;
}
