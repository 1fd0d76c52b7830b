/*
 * Boss ultimate skill master data from JSON: timing, hit count, knockback, and a secondary effect
 * whose parameters arrive as one array.
 */
using UnityEngine;


//ボスの必殺技のマスターデータ
[System.Serializable]
public class ExMobUltimateSkillInfo
{
	[Newtonsoft.Json.JsonProperty("sk_ult_info_id")]
	public int id;
	

	[Newtonsoft.Json.JsonProperty("name")]
	public string name;
	
	[Newtonsoft.Json.JsonProperty("desc")]
	public string description;


	//名前だけ取ってきて、パスは自分で決めて取ってくる
	[Newtonsoft.Json.JsonProperty("fx")]
	public string fx;
	
	[Newtonsoft.Json.JsonProperty("icon")]
	public int icon;


	[Newtonsoft.Json.JsonProperty("scope")]
	public SkillScopeType scopeType;


	[Newtonsoft.Json.JsonProperty("size")]
	public GameMeterData size;

	
	//何回飛ばすか
	[Newtonsoft.Json.JsonProperty("hit_n")]
	public int multiHitNum;
	
	
	//飛ばす間隔。
	[Newtonsoft.Json.JsonProperty("hit_t")]
	public float multiHitTime;


	//何秒で打ったやつが当たるか。
	[Newtonsoft.Json.JsonProperty("sk_attack_time")]
	public float attackTime;
	
	//何秒でアニメーションが終わるか。
	[Newtonsoft.Json.JsonProperty("sk_total_time")]
	public float totalTime;

	[Newtonsoft.Json.JsonProperty("dir")]
	public SkillKnockbackDirectionType knockbackDirectionType;

	[Newtonsoft.Json.JsonProperty("dist")]
	public int knockbackDistance;

	[Newtonsoft.Json.JsonProperty("speed")]
	public int knockbackSpeed;

	[Newtonsoft.Json.JsonProperty("s_ef_type")]
	public SkillSecondaryEffect secondaryEffectType;

	/// <summary>
	/// Private, but still filled by Json.NET because of JsonProperty; without SerializeField, Unity
	/// does not serialize it.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("s_ef_val")]
	private int[] secondaryEffectValueList;
	/// <summary>
	/// Element 0 is the effect value and element 1 is its target, so the JSON array needs at least
	/// two entries before either getter is read.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public int SecondaryEffectValue { get { return secondaryEffectValueList[0]; } }
	[Newtonsoft.Json.JsonIgnore]
	public int SecondaryEffectTarget { get { return secondaryEffectValueList[1]; } }

	
	/// <summary>
	/// Looked up through DataManager with the icon id on every read.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string IconName {
		get {
			return Singleton<DataManager>.Instance.GetIconSkillName (icon);
		}
	}

}
