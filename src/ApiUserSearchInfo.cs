using System;
using Newtonsoft.Json;

[Serializable]
public class ApiUserSearchInfo
{
	/// <summary>
	/// user_oid
	/// </summary>
	[JsonProperty("user_oid")]
	public long user_oid;

	/// <summary>
	/// publisher id
	/// </summary>
	[JsonProperty("publisher_id")]
	public string publisher_id;

	/// <summary>
	/// user nickname
	/// </summary>
	[JsonProperty("nickname")]
	public string nickname;

	/// <summary>
	/// 유저 코멘트
	/// </summary>
	[JsonProperty("todaycomment")]
	public string todaycomment;

	/// <summary>
	///  입장 가능 최대 친구 수
	/// </summary>
	[JsonProperty("friend_count_max")]
	public int friend_count_max;

	/// <summary>
	/// 경험치
	/// </summary>
	[JsonProperty("total_exp")]
	public int total_exp;

	/// <summary>
	/// 레벨
	/// </summary>
	[JsonProperty("user_level")]
	public int user_level;

	/// <summary>
	/// 플레이어가 게임에 마지막으로 접속한 
	/// </summary>
	[JsonProperty("last_login_time")]
	public DateTime last_login_time;

	/// <summary>
	/// 리더유닛 oid
	/// </summary>
	[JsonProperty("unit_oid")]
	public long unit_oid;

	/// <summary>
	///  유닛 테이블 인덱스
	/// </summary>
	[JsonProperty("unit_table_index")]
	public int unit_table_index;

	/// <summary>
	/// 유닛 경험치
	/// </summary>
	[JsonProperty("unit_total_exp")]
	public int unit_total_exp;

	/// <summary>
	/// 유닛 레벨
	/// </summary>
	[JsonProperty("unit_level")]
	public int unit_level;

	/// <summary>
	/// 유닛 초월
	/// </summary>
	[JsonProperty("unit_level_upgrade")]
	public int unit_level_upgrade;

	/// <summary>
	/// 유닛 럭 수치
	/// </summary>
	[JsonProperty("unit_luck_point")]
	public int unit_luck_point;

	/// <summary>
	/// 부스트 공격력
	/// </summary>
	[JsonProperty("boost_attack")]
	public int boost_attack;

	/// <summary>
	/// 부스트 사거리
	/// </summary>
	[JsonProperty("boost_distance")]
	public int boost_distance;

	/// <summary>
	/// 부스트 체력
	/// </summary>
	[JsonProperty("boost_hp")]
	public int boost_hp;

	/// <summary>
	/// 유닛 첫번모 어빌리티 슬롯 오픈 여부 
	/// </summary>
	[JsonProperty("abilityslot1")]
	public bool ability_slot1;

	/// <summary>
	/// 유닛 첫번쩨 어빌리티 id
	/// </summary>
	[JsonProperty("abilityskill1")]
	public int ability_skill1;

	/// <summary>
	/// 유닛 두번째 어빌리티 슬롯 오픈 여부 
	/// </summary>
	[JsonProperty("abilityslot2")]
	public bool ability_slot2;

	/// <summary>
	/// 유닛 두번째 어빌리티 id
	/// </summary>
	[JsonProperty("abilityskill2")]
	public int ability_skill2;

	/// <summary>
	/// 유닛 세번째 어빌리티 슬롯 오픈 여부 
	/// </summary>
	[JsonProperty("abilityslot3")]
	public bool ability_slot3;

	/// <summary>
	/// 유닛 세번째 어빌리티 id
	/// </summary>
	[JsonProperty("abilityskill3")]
	public int ability_skill3;

	/// <summary>
	/// Built lazily from this record on first read and then cached, so later field changes do not
	/// reach it.
	/// </summary>
	[NonSerialized]
	private UserCharacter userCharacterData;
	public UserCharacter userCharacter
	{
		get
		{
			if (userCharacterData == null)
			{
				userCharacterData = new UserCharacter(new ApiUserUnit(this));
			}
			return userCharacterData;
		}
	}

	/// <summary>
	/// Same lower bound as ApiUserInfo.exp_min: the previous level's next_exp, or 0 when no row
	/// exists.
	/// </summary>
	public int exp_min
	{
		get
		{
			ExportUserRank comp = Singleton<DataManager>.Instance.GetUserRankLevel(user_level - 1);
			if (comp != null)
			{
				return comp.next_exp;
			}
			return 0;
		}
	}

	public void Init()
	{
		this.user_oid = 0;
		user_level = 1;
		this.nickname = "InoBane";
		this.todaycomment = Singleton<AppManager>.Instance.GetSystemText("comment_default");
		this.friend_count_max = 30;
	}

	/// <summary>
	/// userCharacterData is not copied; the clone builds its own on first access.
	/// </summary>
	public ApiUserSearchInfo Clone()
	{
		ApiUserSearchInfo _info = new ApiUserSearchInfo();
		_info.user_oid = this.user_oid; _info.publisher_id = this.publisher_id;
		_info.nickname = this.nickname;
		_info.todaycomment = this.todaycomment;
		_info.friend_count_max = this.friend_count_max;
		_info.total_exp = this.total_exp;
		_info.user_level = this.user_level;
		_info.last_login_time = this.last_login_time;

		_info.unit_oid = this.unit_oid;
		_info.unit_table_index = this.unit_table_index;
		_info.unit_total_exp = this.unit_total_exp;
		_info.unit_level = this.unit_level;
		_info.unit_level_upgrade = this.unit_level_upgrade;
		_info.unit_luck_point = this.unit_luck_point;
		_info.boost_attack = this.boost_attack;
		_info.boost_distance = this.boost_distance;
		_info.boost_hp = this.boost_hp;

		_info.ability_slot1 = this.ability_slot1;
		_info.ability_skill1 = this.ability_skill1;
		_info.ability_slot2 = this.ability_slot2;
		_info.ability_skill2 = this.ability_skill2;
		_info.ability_slot3 = this.ability_slot3;
		_info.ability_skill3 = this.ability_skill3;
		
		return _info;
	}
}
