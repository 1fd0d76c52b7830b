/*
 * Describes skill master data read from JSON. ExportSkillData holds uid, id and level, and its
 * subclasses add the fields of player and mob active and ultimate skills, abilities and emblems.
 * Each active and ultimate class stores an info id and fetches the matching info object from
 * Singleton<DataManager> on first use, keeping it for later reads. The player classes take name
 * and description from that info, while the mob, ability and emblem classes read them from their
 * own JSON. ExportSkillStateCondition holds grade, element and job bit masks and a level range,
 * and ExActiveSkillInfo is the active skill record that the lookup returns.
 */
using System;
using System.ComponentModel;
using VELRALIX.Game;
using Newtonsoft.Json;
using UnityEngine;
/// <summary>
/// スキルのデータ。
/// </summary>
[Serializable]
public abstract class ExportSkillData
{
    /// <summary>
    /// Each property keeps a private backing field marked SerializeField for Unity and JsonIgnore
    /// for Json.NET, so Unity stores the field while the JSON goes through the public property and
    /// its key.
    /// </summary>
    [SerializeField, JsonIgnore]
    int _uid;
    /// <summary>
    /// gameSkill.json: uid
    /// </summary>
    [JsonProperty("uid")]
    public int Uid
    {
        get { return _uid; }
        set { _uid = value; }
    }

    [SerializeField, JsonIgnore]
    int _id;
    /// <summary>
    /// gameSkill.json: sk_id
    /// </summary>
    [JsonProperty("sk_id")]
    public int Id
    {
        get { return _id;}
        set { _id = value; }
    }

	/// <summary>
	/// With DefaultValueHandling.Populate, Json.NET assigns the DefaultValue of 1 when the "lv" key
	/// is absent, so a skill without a level reads as level 1 rather than 0.
	/// </summary>
	[SerializeField, JsonIgnore]
	int _level;
	/// <summary>
	/// gameSkill.json: sk_lv
	/// </summary>
	[DefaultValue(1)]
	[JsonProperty("lv", DefaultValueHandling = DefaultValueHandling.Populate)]
	public int Level
	{
		get { return _level; }
		set { _level = value; }
	}

    /// <summary>スキル名</summary>
    [JsonIgnore]
    public abstract string SkillName
    {
        get;
    }

    /// <summary>スキルの説明</summary>
    [JsonIgnore]
    public abstract string SkillDescription
    {
        get;
    }
}

/// <summary>
/// アクティブスキルのデータ。
/// </summary>
[Serializable]
public class ExActiveSkill : ExportSkillData
{
    /// <summary>
    /// gameSkill.json: sk_act_info_id
    /// </summary>
    [JsonProperty("sk_act_info_id")]
    public int activeSkillInfoId;

    /// <summary>
    /// gameSkill.json: sk_atk_ratio_val
    /// </summary>
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;

    /// <summary>
    /// Cache for SkillInfo; JsonIgnore keeps it out of the JSON, which carries only
    /// activeSkillInfoId.
    /// </summary>
    [SerializeField, JsonIgnore]
    ExActiveSkillInfo _skillInfo;

    [JsonIgnore]
    public override string SkillName
    {
        // Name and description come from the looked-up info, so they throw if SkillInfo resolves
        // to null.
        get { return this.SkillInfo.name; }
    }

    [JsonIgnore]
    public override string SkillDescription
    {
        get { return this.SkillInfo.description; }
    }

    [JsonIgnore]
    public ExActiveSkillInfo SkillInfo
    {
        get
        {
            // Looks the info up once by activeSkillInfoId and keeps it. If the lookup yields null,
            // nothing is cached and the next access asks DataManager again.
            if (_skillInfo == null) {
                _skillInfo = Singleton<DataManager>.Instance.GetActiveSkillInfo(this.activeSkillInfoId);
            }
            return _skillInfo;
        }
    }
}

/// <summary>
/// ULTスキルのデータ。
/// </summary>
[Serializable]
public class ExUltimateSkill : ExportSkillData
{
    /// <summary>
    /// gameSkill.json: sk_ult_info_id
    /// </summary>
    [JsonProperty("sk_ult_info_id")]
    public int ultimateSkillInfoId;

    /// <summary>
    /// gameSkill.json: sk_atk_ratio_val
    /// </summary>
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;

    [SerializeField]
    ExUltimateSkillInfo _skillInfo;

    [JsonIgnore]
    public override string SkillName
    {
        get { return this.SkillInfo.name; }
    }

    [JsonIgnore]
    public override string SkillDescription
    {
        get { return this.SkillInfo.description; }
    }

    public ExUltimateSkillInfo SkillInfo
    {
        get
        {
            // Same lazy lookup as ExActiveSkill.SkillInfo, keyed by ultimateSkillInfoId, with a
            // null result retried on the next access.
            if (_skillInfo == null) {
                _skillInfo = Singleton<DataManager>.Instance.GetUltimateSkillInfo(this.ultimateSkillInfoId);
            }
            return _skillInfo;
        }
    }

    /// <summary>
    /// Each of these pass-throughs reads SkillInfo, so whichever is read first triggers the
    /// DataManager lookup.
    /// </summary>
    public string fx { get { return this.SkillInfo.fx; } }

    public SkillScopeType scopeType { get { return this.SkillInfo.scopeType; } }
    /// <summary>
    /// Returns the MeterGame value of the stored GameMeterData rather than the GameMeterData
    /// itself.
    /// </summary>
    public float size { get { return this.SkillInfo.size.MeterGame; } }
    public int multiHitNum { get { return this.SkillInfo.multiHitNum; } }
    public float multiHitTime { get { return this.SkillInfo.multiHitTime; } }
    public float attackTime { get { return this.SkillInfo.attackTime; } }
    public float totalTime { get { return this.SkillInfo.totalTime; } }

    public SkillKnockbackDirectionType knockbackDirectionType { get { return this.SkillInfo.knockbackDirectionType; } }
    [JsonIgnore]
    public int SecondaryEffectValue
    {
        get
        {
            return SkillInfo.SecondaryEffectValue;
        }
    }
}

/// <summary>
/// Mobアクティブスキルのデータ。
/// </summary>
[Serializable]
public class ExMobActiveSkill : ExportSkillData
{
    [JsonProperty("name")]
    [SerializeField]
    protected string name;

    [JsonProperty("desc")]
    [SerializeField]
    protected string description;
    /// <summary>
    /// gameSkill.json: sk_act_info_id
    /// </summary>
    [JsonProperty("sk_act_info_id")]
    public int mobActiveSkillInfoId;

    /// <summary>
    /// gameSkill.json: sk_atk_ratio_val
    /// </summary>
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;

    [SerializeField, JsonIgnore]
    ExMobActiveSkillInfo _skillInfo;

    [JsonIgnore]
    public override string SkillName
    {
        // Mob skills take their name and description from their own "name" and "desc" keys, not
        // from the looked-up info.
        get { return this.name; }
    }

    [JsonIgnore]
    public override string SkillDescription
    {
        get { return this.description; }
    }

    [JsonIgnore]
    public ExMobActiveSkillInfo SkillInfo
    {
        get
        {
            if (_skillInfo == null)
            {
                // Lazy, cached lookup by mobActiveSkillInfoId; a null result is not cached and is
                // retried on the next access.
                _skillInfo = Singleton<DataManager>.Instance.GetMobActiveSkillInfo(this.mobActiveSkillInfoId);
            }
            return _skillInfo;
        }
    }
}

/// <summary>
/// MobULTスキルのデータ。
/// </summary>
[Serializable]
public class ExMobUltimateSkill : ExportSkillData
{
    [JsonProperty("name")]
    [SerializeField]
    protected string name;

    [JsonProperty("desc")]
    [SerializeField]
    protected string description;
    /// <summary>
    /// gameSkill.json: sk_ult_info_id
    /// </summary>
    [JsonProperty("sk_ult_info_id")]
    public int mobUltimateSkillInfoId;

    /// <summary>
    /// gameCharacterSkill.json: sk_atk_ratio_val
    /// </summary>
    [JsonProperty("sk_atk_ratio_val")]
    public int attackRatioValue;

    [SerializeField, JsonIgnore]
    ExMobUltimateSkillInfo _skillInfo;

    public override string SkillName
    {
        get { return this.name; }
    }

    public override string SkillDescription
    {
        get { return this.description; }
    }

    [JsonIgnore]
    public ExMobUltimateSkillInfo SkillInfo
    {
        get
        {
            if (_skillInfo == null)
            {
                // Same caching pattern, keyed by mobUltimateSkillInfoId.
                _skillInfo = Singleton<DataManager>.Instance.GetMobUltimateSkillInfo(this.mobUltimateSkillInfoId);
            }
            return _skillInfo;
        }
    }

    public string fx { get { return this.SkillInfo.fx; } }

    public SkillScopeType scopeType { get { return this.SkillInfo.scopeType; } }
    /// <summary>
    /// As in ExUltimateSkill, the MeterGame value of the info's size.
    /// </summary>
    public float size { get { return this.SkillInfo.size.MeterGame; } }
    public int multiHitNum { get { return this.SkillInfo.multiHitNum; } }
    public float multiHitTime { get { return this.SkillInfo.multiHitTime; } }
    public float attackTime { get { return this.SkillInfo.attackTime; } }
    public float totalTime { get { return this.SkillInfo.totalTime; } }

    public SkillKnockbackDirectionType knockbackDirectionType { get { return this.SkillInfo.knockbackDirectionType; } }
    [JsonIgnore]
    public int SecondaryEffectValue
    {
        get
        {
            return SkillInfo.SecondaryEffectValue;
        }
    }

    public int Maxlevel
    {
        get
        {
            // A fixed 5 for every mob ultimate skill; no data changes it.
            return 5;
        }
    }
}
/// <summary>
/// アビリティスキルのデータ。
/// </summary>
[Serializable]
public class ExAbilitySkill : ExportSkillData
{
    [JsonProperty("name")]
    [SerializeField]
    protected string name;

    [JsonProperty("desc")]
    [SerializeField]
    protected string description;
    /// <summary>
    /// アビリティスキルタイプ
    /// </summary>
    [JsonProperty("type")]
    public AbilitySkillType type;

    /// <summary>
    /// アビリティ値。
    /// 消費アクティブポイント軽減：sk_val:[value,target]
    /// 蘇生率追加             ：sk_val:[value,target]
    /// ダメージエフェクト追加  ：sk_val:[value,target]
    /// 戦闘力UP                ：sk_val[value,target]
    /// コレクトブースト        ：sk_val[value,target]
    /// </summary>
    [JsonProperty("sk_val")]
    public int[] value;

    /// <summary>アビリティスキル名</summary>
    [JsonIgnore]
    public override string SkillName
    {
        get { return this.name; }
    }

    /// <summary>アビリティスキルの説明</summary>
    [JsonIgnore]
    public override string SkillDescription
    {
        get { return this.description; }
    }

    /// <summary>アビリティ値</summary>
    [JsonIgnore]
    public int SkillValue
    {
        // value must hold at least two entries, index 0 the value and index 1 the target as in
        // sk_val:[value,target]; a shorter or null array throws here.
        get { return this.value[0]; }
    }

    /// <summary>アビリティ対象</summary>
    [JsonIgnore]
    public int SkillTarget
    {
        get { return this.value[1]; }
    }

    /// <summary>最大レベル</summary>
    [JsonIgnore]
    public int Maxlevel
    {
        // Fixed at 3 for every ability skill.
        get { return 3; }
    }
}

/// <summary>
/// MobAbilityアビリティスキルのデータ。
/// </summary>
[Serializable]
public class ExMobAbilitySkill : ExportSkillData
{
    [JsonProperty("name")]
    [SerializeField]
    protected string name;

    [JsonProperty("desc")]
    [SerializeField]
    protected string description;

    /// <summary>
    /// アビリティスキルタイプ
    /// </summary>
    [JsonProperty("type")]
    public MobAbilitySkillType type;

    /// <summary>
    /// アビリティ値。
    /// 消費アクティブポイント軽減：sk_val:[value,target]
    /// </summary>
    [JsonProperty("sk_val")]
    public int[] value;

    /// <summary>MobAbilityアビリティスキル名</summary>
    public override string SkillName
    {
        get { return this.name; }
    }

    /// <summary>MobAbilityアビリティスキルの説明</summary>
    public override string SkillDescription
    {
        get { return this.description; }
    }

    /// <summary>アビリティ値</summary>
    public int SkillValue
    {
        // Same two-entry requirement on value as ExAbilitySkill.
        get { return this.value[0]; }
    }

    /// <summary>アビリティ対象</summary>
    public int SkillTarget
    {
        get { return this.value[1]; }
    }

    /// <summary>ABR 要素アビリティ</summary>
    public int Maxlevel
    {
        // Fixed at 1 for every mob ability.
        get { return 1; }
    }
}

/// <summary>
/// スキルの発動条件データ。
/// </summary>
[Serializable]
public class ExportSkillStateCondition
{
    /// <summary>
    /// gameSkill.json: 条件グレードビットマスク
    /// </summary>
    [JsonProperty("sk_con_grade")]
    [BitMask(typeof(CharacterGradeBitMask))]
    public CharacterGradeBitMask gradeBitMask;

    /// <summary>
    /// gameSkill.json: 条件属性ビットマスク
    /// </summary>
    [JsonProperty("sk_con_element")]
    [BitMask(typeof(CharacterElemntBitMask))]
    public CharacterElemntBitMask elementBitMask;

    /// <summary>
    /// gameSkill.json: 条件職業ビットマスク
    /// </summary>
    [JsonProperty("sk_con_job")]
    [BitMask(typeof(CharacterJobBitMask))]
    public CharacterJobBitMask jobBitMask;

    /// <summary>
    /// gameSkill.json: 発動レベル(最小)
    /// </summary>
    [JsonProperty("sk_lv_min")]
    [DefaultValue(0)]
    public int levelMin;

    /// <summary>
    /// gameSkill.json: 発動レベル(最大)
    /// </summary>
    [JsonProperty("sk_lv_max")]
    [DefaultValue(999)]
    public int levelMax;
}

/// <summary>
/// エンブレム効果データ。
/// </summary>
[Serializable]
public class ExEmblemData : ExportSkillData
{
    /// <summary>
    /// Unlike the classes above, name and desc here have JsonProperty but no SerializeField. Unity
    /// therefore does not serialize these protected fields, while Json.NET still maps them.
    /// </summary>
    [JsonProperty("name")]
    protected string name;

    [JsonProperty("desc")]
    protected string description;
    /// <summary>
    /// emblem.json: team_id
    /// </summary>
    [JsonProperty("team_id")]
    public int teamId;

    /// <summary>
    /// emblem.json: res
    /// </summary>
    [JsonProperty("res")]
    public string resource;

    /// <summary>
    /// エンブレム効果タイプ
    /// </summary>
    [JsonProperty("type")]
    public EmblemEffectType type;

    /// <summary>
    /// エンブレム値。
    /// 消費アクティブポイント増減：sk_val:[value,target]
    /// スキルなし                ：sk_val:[null,null]
    /// </summary>
    [JsonProperty("sk_val")]
    public int[] value;

    /// <summary>エンブレムスキル名</summary>
    public override string SkillName
    {
        get { return this.name; }
    }

    /// <summary>エンブレムスキルの説明</summary>
    public override string SkillDescription
    {
        get { return this.description; }
    }

    /// <summary>エンブレム値</summary>
    public int SkillValue
    {
        // Indexes value directly, so an emblem whose sk_val is empty or null throws on this read.
        get { return this.value[0]; }
    }

    /// <summary>エンブレム対象</summary>
    public int SkillTarget
    {
        get { return this.value[1]; }
    }
}

/// <summary>
/// アクティブスキル情報。
/// </summary>
[Serializable]
public class ExActiveSkillInfo
{
    /// <summary>公開用ID</summary>
    [JsonProperty("sk_act_info_id")]
    public int id;

    /// <summary>名前</summary>
    [JsonProperty("name")]
    public string name;

    /// <summary>説明文</summary>
    [JsonProperty("desc")]
    public string description;

    /// <summary>エフェクト名</summary>
    [JsonProperty("fx")]
    public string fxName;

	/// <summary>アイコン名(スキル効果ID)</summary>
	[JsonProperty("icon")]
	public int icon;

    /// <summary>アクティブスキルの種類</summary>
    [JsonProperty("type")]
    public ActiveSkillType type;

    /// <summary>スキルの対象範囲</summary>
    [JsonProperty("scope")]
    public SkillScopeType scopeType;

    /// <summary>スキルの効果数(感電，火傷プラズマ)</summary>
    [JsonProperty("qnty")]
    public int quantity;

    /// <summary>スキルの対象の大きさ</summary>
    [JsonProperty("size")]
    public GameMeterData size;

    /// <summary>スキルヒット回数</summary>
    [JsonProperty("hit_n")]
    public int multiHitNum;

    /// <summary>スキル連続ヒット時間</summary>
    [JsonProperty("hit_t")]
    public float multiHitTime;

    /// <summary>スキルのノックバック方向</summary>
    [JsonProperty("dir")]
    public SkillKnockbackDirectionType knockbackDirectionType;

    /// <summary>スキルのノックバック距離</summary>
    [JsonProperty("dist")]
    public int knockbackDistance;

    /// <summary>スキルのノックバック速度</summary>
    [JsonProperty("speed")]
    public int knockbackSpeed;

    /// <summary>アイコン名</summary>
    [JsonIgnore]
    public string IconName
    {
        // Not cached: each read asks DataManager to turn the numeric icon id into a name.
        get { return Singleton<DataManager>.Instance.GetIconSkillName(this.icon); }
    }
}
