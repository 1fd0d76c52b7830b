/*
 * Player ultimate skill master data from JSON: timing, hit count, knockback, and a secondary
 * effect whose parameters are packed into one array.
 */
using UnityEngine;

[System.Serializable]
public class ExUltimateSkillInfo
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
	/// Filled by Json.NET through JsonProperty and kept by Unity through SerializeField.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("s_ef_val")]
	[SerializeField]
	private int[] secondaryEffectValueList;
	/// <summary>
	/// Index 0 is the value and index 1 is the target, so with fewer than two entries these getters
	/// throw.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public int SecondaryEffectValue { get { return secondaryEffectValueList[0]; } }
	[Newtonsoft.Json.JsonIgnore]
	public int SecondaryEffectTarget { get { return secondaryEffectValueList[1]; } }
	
	/// <summary>
	/// Resolved on every read via DataManager using the icon id.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string IconName {
		get {
			return Singleton<DataManager>.Instance.GetIconSkillName (icon);
		}
	}
}
