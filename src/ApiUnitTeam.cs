using System;
using Newtonsoft.Json;

/// <summary>
/// The units are referenced by unit_oid; 0 presumably means an empty slot.
/// </summary>
[Serializable]
public class ApiUnitTeam
{
	/// <summary>
	/// 덱 oid
	/// </summary>
	[JsonProperty("deck_oid")]
	public long deck_oid;
	/// <summary>
	/// 슬롯 번호
	/// </summary>
	[JsonProperty("slotnum")]
	public int slotnum;
	/// <summary>
	/// 덱의 리더
	/// </summary>
	[JsonProperty("leader")]
	public long leader;
	
	/// <summary>
	/// 1번 위치 유닛 
	/// </summary>
	[JsonProperty("unit1")]
	public long unit1;

	/// <summary>
	///  2번 위치 유닛 
	/// </summary>
	[JsonProperty("unit2")]
	public long unit2;

	[JsonProperty("is_use")]
	public bool is_use;
}
