/*
 * Holds the player's profile, currencies and progress, kept in anti-cheat obscured types and
 * serialized through ApiUserInfoConverter. Each of the four timestamps is stored as obscured ticks
 * behind a DateTime property. ApplyData must run once user_level is set: it loads that level's
 * rank row from DataManager, which the cap and experience properties read, and then catches up
 * energy regeneration against TimeManager. The energy methods treat last_energy_check_time as the
 * moment the next point arrives.
 */
using UnityEngine;
using Newtonsoft.Json;
using System;
using CodeStage.AntiCheat.ObscuredTypes;

[Serializable, JsonConverter(typeof(ApiUserInfoConverter))]
public class ApiUserInfo
{
	/// <summary>
	/// user_oid
	/// </summary>
	[JsonProperty("user_oid")]
	public ObscuredLong user_oid;
	
	/// <summary>
	/// publisher id
	/// </summary>
	[JsonProperty("publisher_id")]
	public ObscuredString publisher_id;

	/// <summary>
	/// user nickname
	/// </summary>
	[JsonProperty("nickname")]
	public ObscuredString nickname;

	/// <summary>
	/// 유저 코멘트
	/// </summary>
	[JsonProperty("today_comment")]
	public ObscuredString todaycomment;

	/// <summary>
	/// 유닛 인벤토리 최대 개수(level up test)
	/// </summary>
	[JsonProperty("unit_inventory_max")]
	public ObscuredInt unit_inventory_max;

	/// <summary>
	///  입장 가능 최대 친구 수
	/// </summary>
	[JsonProperty("friend_count_max")]
	public ObscuredInt friend_count_max;

	/// <summary>
	/// last energy
	/// </summary>
	[JsonProperty("last_energy")]
	public ObscuredInt last_energy;

	/// <summary>
	/// 골드
	/// </summary>
	[JsonProperty("game_money")]
	public ObscuredLong game_money;

	/// <summary>
	/// 크리스탈
	/// </summary>
	[JsonProperty("cash")]
	public ObscuredInt cash;

	/// <summary>
	/// 우정
	/// </summary>
	[JsonProperty("friendship_point")]
	public ObscuredInt friendship_point;

	/// <summary>
	/// 경험치
	/// </summary>
	[JsonProperty("total_exp")]
	public ObscuredInt total_exp;

	/// <summary>
	/// 레벨
	/// </summary>
	[JsonProperty("user_level")]
	public ObscuredInt user_level;

	/// <summary>
	/// 튜토리얼 진행 상황
	/// </summary>
	[JsonProperty("tutorial_level")]
	public ObscuredInt tutorial_level;

	/// <summary>
	/// Ticks round-trip exactly, but DateTimeKind is not kept, so every value read back is
	/// Unspecified. An unset field reads as DateTime.MinValue.
	/// </summary>
	[JsonIgnore]
	private ObscuredLong _last_energy_check_time;

	[JsonProperty("last_energy_check_time")]
	public DateTime last_energy_check_time
	{
		get { return new DateTime(_last_energy_check_time); }
		set { _last_energy_check_time = value.Ticks; }
	}

	[JsonIgnore]
	private ObscuredLong _create_time;

	[JsonProperty("created_time")]
	public DateTime create_time
	{
		get { return new DateTime(_create_time); }
		set { _create_time = value.Ticks; }
	}

	[JsonIgnore]
	private ObscuredLong _last_login_time;

	[JsonProperty("last_login_time")]
	public DateTime last_login_time
	{
		get { return new DateTime(_last_login_time); }
		set { _last_login_time = value.Ticks; }
	}

	[JsonIgnore]
	private ObscuredLong _server_time;

	[JsonProperty("server_time")]
	public DateTime server_time
	{
		get { return new DateTime(_server_time); }
		set { _server_time = value.Ticks; }
	}


	/// <summary>
	/// Rank row for the current level, never serialized. While it is null, bc_max and exp_max
	/// return 1 and max_teamcost returns 0.
	/// </summary>
	[NonSerialized, JsonIgnore]
	public ExportUserRank exportUserRank;

	public ApiUserInfo() { }

	#region API 데이터 참조

	[JsonIgnore]
	public int bc_max
	{
		get
		{
			if (exportUserRank != null)
			{
				return exportUserRank.max_bc;
			}
			return 1;
		}
	}
	[JsonIgnore]
	public int exp_min
	{
		get
		{
			// A level starts where the previous level's next_exp ends, so level 5 reads the
			// level-4 row. A null lookup gives 0.
			ExportUserRank comp = Singleton<DataManager>.Instance.GetUserRankLevel(user_level - 1);
			if (comp != null)
			{
				return comp.next_exp;
			}
			return 0;
		}
	}

	[JsonIgnore]
	public int exp_max
	{
		get
		{
			if (exportUserRank != null)
			{
				return exportUserRank.next_exp;
			}
			return 1;
		}
	}

	[JsonIgnore]
	public float exp_progress
	{
		get
		{
			// Fraction through the current level: exp_min 100, exp_max 300 and total_exp 200 give
			// 100 / 200 = 0.5. This is float division, so equal bounds yield infinity or NaN
			// instead of throwing.
			float exp_range = exp_max - exp_min;
			float exp_gap = total_exp - exp_min;
			return exp_gap / exp_range;
		}
	}

	[JsonIgnore]
	public int max_teamcost
	{
		get
		{
			if (exportUserRank == null)
				return 0;

			return exportUserRank.max_teamcost;
		}
	}
	#endregion API 데이터 참조

	public void Init()
	{
		// Sets local defaults only and leaves exportUserRank as it was, so rank-based values stay
		// stale until ApplyData runs.
		this.user_oid = 0;
		user_level = 1;
		this.nickname = "InoBane";
		this.todaycomment = Singleton<AppManager>.Instance.GetSystemText("comment_default");
		this.unit_inventory_max = 10;
		this.friend_count_max = 10;
		game_money = 10000;
		cash = 10;
		friendship_point = 100;
		last_energy = 10;
		last_energy_check_time = Singleton<TimeManager>.Instance.Now;
		
	}

	public ApiUserInfo Clone()
	{
		// server_time is not copied, and the rank row reference is shared with the original.
		ApiUserInfo _info = new ApiUserInfo();
		_info.user_oid = this.user_oid; _info.publisher_id = this.publisher_id;
		_info.nickname = this.nickname;
		_info.todaycomment = this.todaycomment;
		_info.unit_inventory_max = this.unit_inventory_max;
		_info.friend_count_max = this.friend_count_max;
		_info.last_energy = this.last_energy;
		_info.last_energy_check_time = this.last_energy_check_time;
		_info.game_money = this.game_money;
		_info.cash = this.cash;
		_info.friendship_point = this.friendship_point;
		_info.total_exp = this.total_exp;
		_info.user_level = this.user_level;
		_info.create_time = this.create_time;
		_info.last_login_time = this.last_login_time;
		_info.exportUserRank = this.exportUserRank;
		_info.tutorial_level = this.tutorial_level;
		return _info;
	}

	public void ApplyData()
	{

		// The rank row is loaded first because ApPointTimeCommit does nothing while it is null.
		exportUserRank = Singleton<DataManager>.Instance.GetUserRankLevel(user_level);
		ApPointTimeCommit();
	}
	/// <summary>
	/// 에너지 시간을 서버 시간과 동기화 
	/// </summary>
	public void ApPointTimeCommit()
	{
		if (exportUserRank == null)
			return;
		// Grants one point per whole recharge period plus one, then moves the check time forward
		// by the points granted. With recharge 300 s, energy 5 of 10 and 650 s elapsed: 650 / 300
		// truncates to 2, plus 1 gives 3, energy becomes 8, and the check time moves 900 s to 250
		// s past now. Nothing happens while the check time is still ahead.
		if (last_energy < exportUserRank.max_bc)
		{
			TimeSpan result = Singleton<TimeManager>.Instance.Now.Subtract(last_energy_check_time);
			if (result.TotalSeconds > 0)
			{
				int ap_resort_time = Singleton<AppManager>.Instance.appConfig.ap_recharge_time;   
				int addEnergyValue = (int)(result.TotalSeconds / ap_resort_time) + 1;
				last_energy = last_energy + addEnergyValue;
				if (last_energy > exportUserRank.max_bc)
				{
					// Points beyond the cap are handed back: from 9 of 10, the same 3 points give
					// 12, so 2 are removed, energy is set to 10 and the check time moves only 300
					// s.
					addEnergyValue -= (int)last_energy - exportUserRank.max_bc;
					last_energy = (ObscuredInt)exportUserRank.max_bc;
				}
				last_energy_check_time = last_energy_check_time.AddSeconds(ap_resort_time * addEnergyValue);
			}
    
		}
	}

	public DateTime GetNextBattleCostTime()
	{
		// After ApPointTimeCommit, this is when the next energy point arrives.
		return last_energy_check_time;
	}

	/// <summary>
	/// 에너지 최대 회복치 확인
	/// </summary>
	public DateTime GetApMaxServerTime()
	{
		// Needs exportUserRank set. The wait is the time to the next point plus one recharge for
		// each point after it. With max 10, energy 8, recharge 300 s and the next point in 120 s,
		// the result is 1 * 300 + 120 = 420 s from now. When energy is full, the check time is
		// returned.
		if (last_energy < exportUserRank.max_bc)
		{
			DateTime now = Singleton<TimeManager>.Instance.Now;
			TimeSpan ts = last_energy_check_time.Subtract(now);
			//남아있는 시간 분단위 초단위
			
			int remain_count = exportUserRank.max_bc - last_energy - 1;
			int remain_time = remain_count * Singleton<AppManager>.Instance.appConfig.ap_recharge_time + (int)ts.TotalSeconds;
			return now.AddSeconds(remain_time);
		}
		return last_energy_check_time;
	}
}
