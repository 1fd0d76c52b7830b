/*
 * Defines JSON-mapped records for unit stats, grade costs and evolution, mutation and over-level
 * recipes, plus the message payloads of a multiplayer room. RoomJson pairs a RoomJsonDataType tag
 * with a payload string and can parse or serialize itself whole. The Record coroutines copy live
 * Unit lists, the static Unit.UserHP and per-unit IB_SP values into payload objects. The unit
 * entries share position, direction, speed and distance through RoomJsonDataUnit, with mob and
 * pattern fields added by subclasses. MultiRoomSetting turns room password and platform strings
 * into range-checked values.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using System;

/// <summary>
/// Per-level stat row of a unit, identified by no and level; each JsonProperty name is the key used
/// in the JSON data rather than the field name.
/// </summary>
[System.Serializable]
public class ExportUnitLevelStat
{
    [JsonProperty("no")]
    public int no;
    [JsonProperty("level")]
    public int level;
    [JsonProperty("job")]
    public CharacterJob job;
    [JsonProperty("grade")]
    public CharacterGrade grade;
    [JsonProperty("attack")]
    public int attack;
    [JsonProperty("hp")]
    public int hp;
    [JsonProperty("distance")]
    public int distance;

    public override string ToString()
    {
		return JsonHelper.SerializeObject<ExportUserRank>(this);
    }
}

/// <summary>
/// Awakening counterpart of ExportUnitLevelStat, with the same keys plus skill_level.
/// </summary>
[System.Serializable]
public class ExportUnitAwakeStat
{
    [JsonProperty("no")]
    public int no;
    [JsonProperty("level")]
    public int level;
    [JsonProperty("job")]
    public CharacterJob job;
    [JsonProperty("grade")]
    public CharacterGrade grade;
    [JsonProperty("attack")]
    public int attack;
    [JsonProperty("hp")]
    public int hp;
    [JsonProperty("distance")]
    public int distance;
    [JsonProperty("skill_level")]
    public int skill_level;

    public override string ToString()
    {
        return JsonHelper.SerializeObject<ExportUserRank>(this);
    }
}

/// <summary>
/// Costs and limits keyed by CharacterGrade rather than by a unit number, so one row covers every
/// unit of that grade.
/// </summary>
[System.Serializable]
public class ExportUnitGradeCost
{
	[JsonProperty("grade")]
	public CharacterGrade grade;
	[JsonProperty("overlevel_count")]
	public int overlevel_count;
    [JsonProperty("upgrade_ultimate_exp")]
    public int upgrade_ultimate_exp;
	[JsonProperty("upgrade_price")]
	public int upgrade_price;
    [JsonProperty("awake_price")]
    public int awake_price;
	[JsonProperty("sell_price")]
	public int sell_price;

	public override string ToString()
	{
		return JsonHelper.SerializeObject<ExportUnitGradeCost>(this);
	}
}

/// <summary>
/// Material requirements are held in two separate int arrays, mat_unit_id and mat_unit_count, both
/// null until filled by deserialization.
/// </summary>
[System.Serializable]
public class ExportUnitEvolution
{
	[JsonProperty("no")]
	public int no;
	[JsonProperty("evolution_id")]
	public int evolution_id;
	[JsonProperty("evo_unit_id")]
	public int evo_unit_id;
	[JsonProperty("price")]
	public int price;
	[JsonProperty("mat_unit_id")]
	public int[] mat_unit_id;
	[JsonProperty("mat_unit_count")]
	public int[] mat_unit_count;

    public override string ToString()
    {
		return JsonHelper.SerializeObject<ExportUserRank>(this);
    }
}

[System.Serializable]
public class ExportUnitMutation
{
	[JsonProperty("no")]
	public int no;
	[JsonProperty("mutation_id")]
	public int mutation_id;
	[JsonProperty("mut_unit_id")]
	public int mut_unit_id;
	[JsonProperty("price")]
	public int price;
	[JsonProperty("mat_unit_id")]
	public int[] mat_unit_id;
	[JsonProperty("mat_unit_count")]
	public int[] mat_unit_count;

    public override string ToString()
    {
		return JsonHelper.SerializeObject<ExportUserRank>(this);
    }
}

[System.Serializable]
public class ExportUnitOverLevel
{
	[JsonProperty("no")]
	public int no;
	[JsonProperty("overlevel_id")]
	public int overlevel_id;
	[JsonProperty("level_upgrade")]
	public int level_upgrade;
	[JsonProperty("price")]
	public int price;
	[JsonProperty("mat_unit_id")]
	public int[] mat_unit_id;
	[JsonProperty("mat_unit_count")]
	public int[] mat_unit_count;

    public override string ToString()
    {
		return JsonHelper.SerializeObject<ExportUserRank>(this);
    }
}

/// <summary>
/// Carries no JsonProperty attributes, so its JSON keys are the field names type and data.
/// </summary>
[System.Serializable]
public class RoomJson
{
    /// <summary>
    /// The tag that tells a reader which payload class the data string holds.
    /// </summary>
    public RoomJsonDataType type;
    public string data;

    public RoomJson()
    {
    }

    public RoomJson(RoomJsonDataType type)
    {
        this.type = type;
    }

    public RoomJson(RoomJsonDataType type, string data)
    {
        this.type = type;
        this.data = data;
    }

    /// <summary>
    /// A constructor cannot replace this, so the JSON is deserialized into a temporary RoomJson and
    /// its two fields are copied over.
    /// </summary>
    public RoomJson(string jsonData)
    {
        var temp = JsonHelper.DeserializeObject<RoomJson>(jsonData);
        this.type = temp.type;
        this.data = temp.data;
    }

    /// <summary>
    /// Produces the same kind of text that the string constructor parses.
    /// </summary>
    public string Serialize()
    {
        return JsonHelper.SerializeObject<RoomJson>(this);
    }
}

[System.Serializable]
public class RoomJsonUserData
{
    public Int64 userOid = 0;

    public RoomJsonUserData()
    {
    }
}

/// <summary>
/// All three lists start null, so a reader must handle a payload in which any of them was never
/// set.
/// </summary>
[System.Serializable]
public class RoomJsonInitGameData
{
    public List<ApiGameData> gameDataList = null;
    /// <summary>
    /// One inner list per outer entry; an inner list can be empty while the outer one is not.
    /// </summary>
    public List<List<ApiLootData>> lootDataList = null;
    public List<List<int>> lootGameItemDataList = null;

    public RoomJsonInitGameData()
    {
    }
}

/// <summary>
/// An instance from the empty constructor serializes with null direction and null skill.
/// </summary>
[System.Serializable]
public class RoomJsonGameShootingMobUnit
{
    public int entityId = 0;
    public Int64 uid = 0;
    public Vector2Serialize direction = null;
    public List<RoomJsonGameUseMobActiveSkill> skill = null;

    public RoomJsonGameShootingMobUnit()
    {
    }
}

[System.Serializable]
public class RoomJsonGameUseMobActiveSkill
{
    public int entityId = 0;
    public int uid = 0;
    public List<int> exDataList = null;

    public RoomJsonGameUseMobActiveSkill()
    {
    }
}

/// <summary>
/// Turn snapshot; the lists start empty and sp starts with four slots, so Record can append and
/// index without creating anything.
/// </summary>
[System.Serializable]
public class RoomJsonCheckTurnData
{
    public List<RoomJsonUserData> connectedUserList = new List<RoomJsonUserData>();
    public List<RoomJsonUserData> disconnectedUserList = new List<RoomJsonUserData>();

    public List<RoomJsonDataUserUnit> userUnitList = new List<RoomJsonDataUserUnit>();
    public List<RoomJsonDataMobUnitEx> mobList = new List<RoomJsonDataMobUnitEx>();

    public int hp;
    public int[] sp;
    public VELRALIX.Game.GameItemSpawnData gameItemSpawnData;

    public RoomJsonCheckTurnData()
    {
		sp = new int[4];
	}

    /// <summary>
    /// Fills this snapshot from live game state. As an iterator method, none of the body runs until
    /// the enumerator is first advanced, for example by StartCoroutine or MoveNext. It then runs to
    /// the end in one step, and yield break finishes it. Entries are appended, so calling Record
    /// twice on one object duplicates every unit and user.
    /// </summary>
    public IEnumerator Record(
        List<Unit> unitList,
        List<Unit> mobUnitList,
        List<NetworkUser> _connectedUserList,
        List<NetworkUser> _disconnectedUserList,
        VELRALIX.Game.GameItemSpawnData spawnData)
    {
		// Unit i writes sp[i], so more than four user units throws IndexOutOfRangeException; with
		// two units, sp ends as [sp0, sp1, 0, 0].
		for (int i = 0; i < unitList.Count; i++)
		{
			var unit = unitList[i];
			userUnitList.Add(new RoomJsonDataUserUnit(unit));
			sp[i] = unit.GetData("IB_SP");
		}
		// hp comes from the static Unit.UserHP, a single value shared by all units, not from any
		// unit in the list.
		hp = Unit.UserHP;

		for (int i = 0; i < mobUnitList.Count; i++)
		{
			mobList.Add(new RoomJsonDataMobUnitEx(mobUnitList[i]));
		}
        gameItemSpawnData = spawnData;

        // Only the UserOid of each NetworkUser is kept.
        RecordUserList(_connectedUserList, _disconnectedUserList);

        yield break;
    }

    /// <summary>
    /// Converts each NetworkUser into a RoomJsonUserData holding just its UserOid and keeps the
    /// list order; empty lists add nothing.
    /// </summary>
    private void RecordUserList(List<NetworkUser> _connectedUserList, List<NetworkUser> _disconnectedUserList)
    {
        for (int i = 0; i < _connectedUserList.Count; i++)
        {
            RoomJsonUserData crs = new RoomJsonUserData();
            crs.userOid = _connectedUserList[i].UserOid;
            this.connectedUserList.Add(crs);
        }

        for (int i = 0; i < _disconnectedUserList.Count; i++)
        {
			RoomJsonUserData crs = new RoomJsonUserData();
			crs.userOid = _disconnectedUserList[i].UserOid;
			this.disconnectedUserList.Add(crs);
        }
    }
}

/// <summary>
/// The numeric JsonProperty keys replace the field names in the JSON, so hp is written under "10"
/// and userUnitList under "00".
/// </summary>
[System.Serializable]
public class RoomJsonAttackEndData
{
    [JsonProperty("10")]
    public int hp;
    [JsonProperty("11")]
    public int[] sp;
    [JsonProperty("00")]
    public List<RoomJsonDataUserUnit> userUnitList = new List<RoomJsonDataUserUnit>();
    [JsonProperty("01")]
    public List<RoomJsonDataMobUnit> mobUnitList = new List<RoomJsonDataMobUnit>();
    [JsonProperty("50")]
    public int hitCount;
    [JsonProperty("51")]
    public int slingShotHitCount;
    [JsonProperty("52")]
    public Int64 totalDamage;

    public RoomJsonAttackEndData()
    {
		sp = new int[4];
	}

	/// <summary>
	/// Same deferred running and four-unit sp limit as RoomJsonCheckTurnData.Record. Mobs are
	/// stored as RoomJsonDataMobUnit without pattern lists, and the attacker's accumulated counters
	/// are added at the end.
	/// </summary>
	public IEnumerator Record(
        List<Unit> unitList,
        List<Unit> mobList,
        Unit attackUnit)
	{
		for (int i = 0; i < unitList.Count; i++)
		{
			var unit = unitList[i];
			userUnitList.Add(new RoomJsonDataUserUnit(unit));
			sp[i] = unit.GetData("IB_SP");
		}
		hp = Unit.UserHP;

		for (int i = 0; i < mobList.Count; i++)
		{
			mobUnitList.Add(new RoomJsonDataMobUnit(mobList[i]));
		}

        // These are the attacker's running totals as of the moment this body runs, not as of the
        // moment Record was called.
        hitCount = attackUnit.feedbackData.AccumulatedHitCount;
        slingShotHitCount = attackUnit.feedbackData.AccumulatedSlingShotHitCount;
        totalDamage = attackUnit.feedbackData.AccumulatedDamage;

        yield break;
    }
}

/// <summary>シリアライズ可能なリプレイデータ</summary>
[System.Serializable]
public class RoomJsonReplay
{
    /// <summary>
    /// The keys "00" to "52" must not repeat within the class, or Json.NET rejects the type.
    /// </summary>
    [JsonProperty("00")]
    public Int64 userOid = 0L;
    [JsonProperty("10")]
    public Vector2Serialize shootDirection = null;
    // これ大きくなったらめんどうだからIntになったり同期処理にとってかわっても問題ない
    [JsonProperty("11")]
    public List<RoomJsonReplayTickData> replayTickDataList;
    /// <summary>
    /// Starts at -1 in the field initializer, the constructor and Reset alike; a real tick replaces
    /// it.
    /// </summary>
    [JsonProperty("30")]
    public int activeSkillTick = -1;
    [JsonProperty("31")]
    public int ultimateSkillTick = -1;
    [JsonProperty("40")]
    public int hp = 0;
    [JsonProperty("41")]
    public int[] sp = null;

    [JsonProperty("50")]
    public int hitCount = 0;
    [JsonProperty("51")]
    public int slingShotHitCount = 0;
    [JsonProperty("52")]
    public Int64 totalDamage = 0L;

    /// <summary>
    /// Creates the shootDirection, replayTickDataList and sp objects that Reset later clears in
    /// place instead of replacing.
    /// </summary>
    public RoomJsonReplay()
    {
        userOid = 0L;
        shootDirection = new Vector2Serialize(0f, 0f);
        replayTickDataList = new List<RoomJsonReplayTickData>();
        activeSkillTick = -1;
        ultimateSkillTick = -1;
        sp = new int[4];
    }

    /// <summary>
    /// Restores the constructed state but keeps the same shootDirection, list and sp instances, so
    /// any references to them stay attached to this replay. All three must be non-null here, which
    /// the constructor ensures.
    /// </summary>
    public void Reset()
    {
        userOid = 0L;
        shootDirection.x = 0f;
        shootDirection.y = 0f;
        replayTickDataList.Clear();
        activeSkillTick = -1;
        ultimateSkillTick = -1;
        hp = 0;

        hitCount = 0;
        slingShotHitCount = 0;
        totalDamage = 0L;

		// Zeroes every slot of sp, whatever its length.
		for (int i = 0; i < sp.Length; i++)
		{
			sp[i] = 0;
		}
	}

    /// <summary>
    /// Stores only sp, hp and the attacker's totals, not unit positions. Like the other Record
    /// methods, it writes sp[i] per unit and so allows at most four units.
    /// </summary>
    public IEnumerator Record(List<Unit> list, Unit attackUnit)
    {
		for (int i = 0; i < list.Count; i++)
		{
			var unit = list[i];
			sp[i] = unit.GetData("IB_SP");
		}
		hp = Unit.UserHP;

        hitCount = attackUnit.feedbackData.AccumulatedHitCount;
        slingShotHitCount = attackUnit.feedbackData.AccumulatedSlingShotHitCount;
        totalDamage = attackUnit.feedbackData.AccumulatedDamage;

        yield break;
    }
}

/// <summary>リプレイデータのTick単位の記録用</summary>
[System.Serializable]
public class RoomJsonReplayTickData
{
    /// <summary>
    /// The tick this entry was captured at; entries are appended in call order and not sorted by
    /// tick.
    /// </summary>
    [JsonProperty("00")]
    public int tick;
    [JsonProperty("01")]
    public int hp;
    [JsonProperty("10")]
    public List<RoomJsonDataUserUnit> userUnitList = new List<RoomJsonDataUserUnit>();
    [JsonProperty("11")]
    public List<RoomJsonDataMobUnit> mobUnitList = new List<RoomJsonDataMobUnit>();

    public RoomJsonReplayTickData()
    {
    }

    /// <summary>
    /// Appends one entry per unit in list order without clearing first, so calling it twice on one
    /// tick duplicates the units.
    /// </summary>
    public void RecordUserUnitList(List<Unit> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            this.userUnitList.Add(new RoomJsonDataUserUnit(list[i]));
        }
    }

    /// <summary>
    /// Mob entries also store each unit's HP, taken when this runs.
    /// </summary>
    public void RecordMobUnitList(List<Unit> list)
    {
        for (int i = 0; i < list.Count; i++)
        {
            this.mobUnitList.Add(new RoomJsonDataMobUnit(list[i]));
        }
    }
}

/// <summary>Unitデータ</summary>
[System.Serializable]
public class RoomJsonDataUnit
{
    /// <summary>
    /// p is the unit's center position and d its direction; both are new Vector2Serialize objects
    /// built at construction.
    /// </summary>
    [JsonProperty("1")]
    public Vector2Serialize p = null;
    [JsonProperty("2")]
    public Vector2Serialize d = null;
    [JsonProperty("3")]
    public float speed;
    [JsonProperty("4")]
    public float dist;

    public RoomJsonDataUnit()
    {
    }

    /// <summary>
    /// Reads each value once, so later movement of the unit does not change this record.
    /// </summary>
    public RoomJsonDataUnit(Unit unit)
    {
        this.p = new Vector2Serialize(unit.CenterPosition);
        this.d = new Vector2Serialize(unit.Direction);
        this.speed = unit.CurrentMoveSpeed;
        this.dist = unit.currentMoveDistance;
    }
}

/// <summary>ユーザーUnitのデータ</summary>
[System.Serializable]
public class RoomJsonDataUserUnit : RoomJsonDataUnit
{
    public RoomJsonDataUserUnit()
    {
    }

    public RoomJsonDataUserUnit(Unit unit) : base(unit)
    {
    }
}

/// <summary>Mobユニットのデータ</summary>
[System.Serializable]
public class RoomJsonDataMobUnit : RoomJsonDataUnit
{
    /// <summary>
    /// Key "10" does not clash with the base keys "1" to "4", so the subclass fields sit in the
    /// same JSON object.
    /// </summary>
    [JsonProperty("10")]
    public int hp;

    public RoomJsonDataMobUnit()
    {
    }

    public RoomJsonDataMobUnit(Unit unit) : base(unit)
    {
        this.hp = unit.HP;
    }
}

/// <summary>Mobユニットのデータ拡張パターンINDEX付き</summary>
[System.Serializable]
public class RoomJsonDataMobUnitEx: RoomJsonDataMobUnit
{
    [JsonProperty("100")]
    public List<int> currentPatternList = null;

    public RoomJsonDataMobUnitEx()
    {

    }

    /// <summary>
    /// unit.Mob is dereferenced, so this constructor works only for units that have a Mob.
    /// </summary>
    public RoomJsonDataMobUnitEx(Unit unit) : base(unit)
    {
        this.currentPatternList = unit.Mob.CurrentPaturnList;
    }
}

/// <summary>タッチ矢のデータ</summary>
[System.Serializable]
public class RoomJsonUnitToucheArrowData
{
    /// <summary>
    /// userOid names the sending user and unitOid the unit; enable and shoot are separate flags,
    /// both false by default.
    /// </summary>
    public Int64 userOid = 0;
    public Int64 unitOid = 0;
    public bool enable = false;
    public bool shoot = false;
    public Vector2Serialize direction = null;

    public RoomJsonUnitToucheArrowData()
    {
    }
}

/// <summary>ULTスキル準備データ</summary>
[System.Serializable]
public class RoomJsonUnitUltimate
{
    public Int64 userOid = 0L;
    public Int64 unitOid = 0L;
    public bool enable = false;

    public RoomJsonUnitUltimate()
    {
    }
}

[System.Serializable]
public class RoomJsonDataReady
{
    public Int64 userOid = 0L;
    public int code = 0;

    public RoomJsonDataReady()
    {
    }
}

/// <summary>スキップ操作</summary>
[System.Serializable]
public class RoomJsonDataSkip
{
    public Int64 userOid = 0L;
    public Int64 unitUid = 0L;

    public RoomJsonDataSkip()
    {
    }
}

[System.Serializable]
public class RoomJsonDataGameEnd
{
    /// <summary>
    /// Stored as the int value of GameExitType, so the JSON holds a number rather than the enum
    /// name.
    /// </summary>
    public int exitType = (int) GameExitType.Normal;

    public RoomJsonDataGameEnd()
    {
    }
}

[System.Serializable]
public class RoomJsonEmojiMessage
{
    public Int64 userOid = 0;
    public int emojiId = 0;
    public RoomJsonEmojiMessage() { }
}

[System.Serializable]
public class MultiRoomSetting
{
	/// <summary>
	/// パスワードを使用するかどうか.
	/// </summary>
	public bool password_used;

	/// <summary>
	/// パスワードの値.
	///\n		以下の値に身がれていなかったら明らかに異常な値なので不正な値として扱います.
	///\n		0 ≦ PasswordValue ≦ 9999
	///\n		Error -> 99999
	/// </summary>
	public string password_value;

    /// <summary>
    /// プラットフォームの種類
    /// </summary>
    public GamePlatform platform_type;

    /// <summary>
    /// プラットフォーム側で管理しているUid(対戦できずらいようにするための腹案)
    /// </summary>
	public long platform_uid;

	/// <summary>
	/// Returns the password as a number from 0 to 9999, or 99999 otherwise. With password_used
	/// false it gives 99999; "0042" gives 42; "12345" and "-1" give 99999. For "abc", TryParse
	/// fails and sets value to 0, so the explicit reset to 99999 is needed.
	/// </summary>
	public int GetPasswordNumber()
	{
		int value = 99999;	// 無効な値.
		if ( password_used )
		{
			if ( !int.TryParse(password_value, out value) )	value = 99999;
			if ( value < 0 || 9999 < value )	value = 99999;
		}
		return ( value );
	}

    /// <summary>
    /// プラットフォーム設定の初期化
    /// </summary>
    public void SetPlatformInit()
    {
        platform_uid = 0;
        platform_type = GamePlatform.None;
    }

    /// <summary>
    /// プラットフォームの種類を設定
    /// </summary>
    public void SetFlatformType(string str_flatform)
    {
        // string.Equals compares ordinally and case-sensitively, so only exactly "line" selects
        // Line; "LINE", "" and null all give None.
        if ( string.Equals( str_flatform, "line" ) )
        {
            platform_type = GamePlatform.Line;
        }
        else
        {
            platform_type = GamePlatform.None;
        }
    }

    /// <summary>
    /// プラットフォームのuidを設定
    /// </summary>
    public void SetFlatformUid(string str_uid)
    {
        // long.TryParse writes 0 on failure anyway, so "abc", null or a number beyond the long
        // range all leave platform_uid at 0.
        platform_uid = 0;
        long.TryParse(str_uid, out platform_uid);
    }

}
