/*
 * Data for one owned unit as the server sends it, with constructors that build the same type from
 * a friend entry, a user search result or a save record. ApiUserSearchInfo.userCharacter uses the
 * search-result constructor. Each constructor copies only the fields its source carries and stamps
 * take_time with the current TimeManager time, not a time from the source. Fields a source lacks
 * keep their defaults: 0, false, or 1 for unit_level.
 */
using System;
using System.Runtime.Serialization;
using Newtonsoft.Json;

[Serializable]
public class ApiUserUnit
{
	/// <summary>
	/// 유닛  oid
	/// </summary>
	[JsonProperty("unit_oid")]
	public long unit_oid;
	/// <summary>
	/// 유저 oid
	/// </summary>
	[JsonProperty("user_oid")]
	public long user_oid;
	/// <summary>
	/// 유닛테이블 인덱스
	/// </summary>
	[JsonProperty("unit_table_index")]
	public int unit_id;
	/// <summary>
	/// 경험치
	/// </summary>
	[JsonProperty("unit_total_exp")]
	public int unit_total_exp;  
	/// <summary>
	/// 초월 여부, 0:미초월, 1:초월
	/// </summary>
	[JsonProperty("unit_level_upgrade")]
	public int level_upgrade;
	/// <summary>
	/// 유닛 럭 수치 
	/// </summary>
	[JsonProperty("unit_luck_point")]
	public int unit_luck_point;
	/// <summary>
	/// 유닛 강화 - 부스트 공격력
	/// </summary>
	[JsonProperty("boost_attack")]
	public int boost_attack;
	/// <summary>
	///  유닛 강화 - 부스트 사거리
	/// </summary>
	[JsonProperty("boost_distance")]
	public int boost_distance;
	/// <summary>
	/// 유닛 강화 - 부스트 체력
	/// </summary>
	[JsonProperty("boost_hp")]
	public int boost_hp;
	/// <summary>
	/// 유닛이 장착한 필살기 skill 번호
	/// </summary>
	[JsonProperty("ultimateskill")]
	public int ultimateskill_uid;
	/// <summary>
	/// 유닛 강화 - 필살기 경험치
	/// </summary>
	[JsonProperty("ultimateskill_exp")]
	public int ultimateskill_exp;
	/// <summary>
	/// 유닛이 장착한 액티브 스킬 index
	/// </summary>
	[JsonProperty("activeskill")]
	public int activeskill_uid;
	/// <summary>
	/// 유닛이 장착한 더블 스킬 index
	/// </summary>
	[JsonProperty("doubleskill")]
	public int doubleskill_uid;
	/// <summary>
	///  유닛 잠금 여부
	/// </summary>
	[JsonProperty("ishold")]
	public bool ishold;
	/// <summary>
	///  유닛 생성 시간
	/// </summary>
	[JsonProperty("take_time")]
	public DateTime take_time;

	/// <summary>
	/// The initializer means both the empty constructor and JSON without unit_level leave the unit
	/// at level 1.
	/// </summary>
	[JsonProperty("unit_level")]
	public int unit_level = 1;

	public ApiUserUnit()
	{
	}

	public ApiUserUnit(ApiUserFriend friendInfo)
	{
		// A null entry throws with an explicit message before any field is read.
		if (friendInfo == null)
		{
			throw new NullReferenceException("Reference Null Friend Data");
		}
		// The friend's last used leader becomes the unit. ultimateskill_exp is copied, but
		// ultimateskill_uid, the active and double skills and ishold stay at 0 or false.
		unit_oid = friendInfo.lastused_leaderoid;
		user_oid = friendInfo.user_oid;
		unit_id = friendInfo.unit_table_index;
		unit_total_exp = friendInfo.unit_total_exp;
		unit_level = friendInfo.unit_level;
		level_upgrade = friendInfo.unit_level_upgrade;
		unit_luck_point = friendInfo.unit_luck_point;
		ultimateskill_exp = friendInfo.ultimateskill_exp;
		boost_attack = friendInfo.boost_attack;
		boost_distance = friendInfo.boost_distance;
		boost_hp = friendInfo.boost_hp;
		take_time = Singleton<TimeManager>.Instance.Now;
	}

	public ApiUserUnit(ApiUserSearchInfo friendInfo)
	{
		if (friendInfo == null)
		{
			throw new NullReferenceException("Reference Null Friend Data");
		}
		// A search result carries neither ultimate skill field, so both stay 0. Its three ability
		// slots and skills are not carried over.
		unit_oid = friendInfo.unit_oid;
		user_oid = friendInfo.user_oid;
		unit_id = friendInfo.unit_table_index;
		unit_total_exp = friendInfo.unit_total_exp;
		unit_level = friendInfo.unit_level;
		level_upgrade = friendInfo.unit_level_upgrade;
		unit_luck_point = friendInfo.unit_luck_point;
		boost_attack = friendInfo.boost_attack;
		boost_distance = friendInfo.boost_distance;
		boost_hp = friendInfo.boost_hp;
		take_time = Singleton<TimeManager>.Instance.Now;
	}


	/// <summary>
	/// There is no null check here, so a null record throws when unitOid is read. Both ultimate
	/// skill fields are copied, while the active and double skills and ishold stay at defaults.
	/// </summary>
	public ApiUserUnit(UnitSaveData unitSaveData)
	{
		unit_oid = unitSaveData.unitOid;
		user_oid = unitSaveData.userOid;
		unit_id = unitSaveData.id;
		unit_total_exp = unitSaveData.totalExp;
		unit_level = unitSaveData.level;
		level_upgrade = unitSaveData.levelUpgrade;

		unit_luck_point = unitSaveData.luckPoint;
		boost_attack = unitSaveData.boostAttack;
		boost_distance = unitSaveData.boostDistance;
		boost_hp = unitSaveData.boostHP;
		ultimateskill_uid = unitSaveData.ultimateSkillUid;
		ultimateskill_exp = unitSaveData.ultimateSkillExp;
		take_time = Singleton<TimeManager>.Instance.Now;
	}

	/// <summary>
	/// Copies every field, keeping the original take_time instead of stamping a new one.
	/// </summary>
	public ApiUserUnit Clone()
	{
		ApiUserUnit _info = new ApiUserUnit();
		_info.unit_oid = this.unit_oid;
		_info.user_oid = this.user_oid;
		_info.unit_id = this.unit_id;
		_info.unit_total_exp = this.unit_total_exp;
		_info.unit_level = this.unit_level;
		_info.level_upgrade = this.level_upgrade;
		_info.unit_luck_point = this.unit_luck_point;
		_info.boost_attack = this.boost_attack;
		_info.boost_distance = this.boost_distance;
		_info.boost_hp = this.boost_hp;
		_info.ultimateskill_uid = this.ultimateskill_uid;
		_info.ultimateskill_exp = this.ultimateskill_exp;

		_info.activeskill_uid = this.activeskill_uid;
		_info.doubleskill_uid = this.doubleskill_uid;
		_info.ishold = this.ishold;
		_info.take_time = this.take_time;
		return _info;
	}

	/// <summary>
	/// Json.NET calls this after populating the object; the body is empty.
	/// </summary>
	[OnDeserialized]
	internal void OnDeserializedMethod(StreamingContext context)
	{
	}
}
