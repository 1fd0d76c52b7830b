using Newtonsoft.Json;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable]
public class ApiSyncResult
{
	/// <summary>
	/// 업적의 미수신 서버의 업데이트 상황
	/// </summary>
	[JsonProperty("is_sync_achieve")]
	public bool is_sync_achieve;
	/// <summary>
	/// 우편  미수신 서버의 업데이트 상황 
	/// </summary>	
	[JsonProperty("is_sync_postbox")]
	public bool is_sync_postbox;
	/// <summary>
	/// 친구  미수신 서버의 업데이트 상황
	/// </summary>
	[JsonProperty("is_sync_friend")]
	public bool is_sync_friend;
	/// <summary>
	/// 콜렉션 미수신 서버의 업데이트 상황
	/// </summary>
	[JsonProperty("is_sync_collection")]
	public bool is_sync_collection;
	/// <summary>
	/// 엠블럼  미수신 서버의 업데이트 상황
	/// </summary>
	[JsonProperty("is_sync_emblem")]
	public bool is_sync_emblem;
	/// <summary>
	/// 출석부 미수신 서버의 업데이트 상황
	/// </summary>
	[JsonProperty("is_sync_attendance")]
	public bool is_sync_attendance;

	/// <summary>
	/// Merges with OR, so a flag raised by any response stays set until ResetAll clears it.
	/// </summary>
	public void Additive(ApiSyncResult syncResult)
	{
		is_sync_achieve |= syncResult.is_sync_achieve;
		is_sync_postbox |= syncResult.is_sync_postbox;
		is_sync_friend |= syncResult.is_sync_friend;
		is_sync_collection |= syncResult.is_sync_collection;
		is_sync_emblem |= syncResult.is_sync_emblem;
		is_sync_attendance |= syncResult.is_sync_attendance;
	}

	/// <summary>
	/// With the default false every flag is cleared; passing true marks all six areas as needing a
	/// sync.
	/// </summary>
	public void ResetAll(bool all_sync = false)
	{
		is_sync_achieve = all_sync;
		is_sync_postbox = all_sync;
		is_sync_friend = all_sync;
		is_sync_collection = all_sync;
		is_sync_emblem = all_sync;
		is_sync_attendance = all_sync;
	}
}
