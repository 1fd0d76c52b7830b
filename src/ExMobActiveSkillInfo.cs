/*
 * Mob active skill master data read from JSON, covering effect name, targeting, multi-hit and
 * knockback values.
 */
using UnityEngine;

//モブのアクティブスキルマスタデータ
[System.Serializable]
public class ExMobActiveSkillInfo
{
	/// <summary>
	/// Filled from the JSON key sk_act_info_id rather than id.
	/// </summary>
	[Newtonsoft.Json.JsonProperty("sk_act_info_id")]
	public int id;
	
	
	[Newtonsoft.Json.JsonProperty("name")]
	public string name;
	
	[Newtonsoft.Json.JsonProperty("desc")]
	public string description;
	
	
	[Newtonsoft.Json.JsonProperty("fx")]
	public string fxName;
	
	[Newtonsoft.Json.JsonProperty("icon")]
	public int icon;
	
	[Newtonsoft.Json.JsonProperty("type")]
	public MobActiveSkillType type;
	
	[Newtonsoft.Json.JsonProperty("scope")]
	public SkillScopeType scopeType;
	
	[Newtonsoft.Json.JsonProperty("qnty")]
	public int quantity;
	
	[Newtonsoft.Json.JsonProperty("size")]
	public GameMeterData size;

	//何回飛ばすか
	[Newtonsoft.Json.JsonProperty("hit_n")]
	public int multiHitNum;

	//飛ばす間隔
	[Newtonsoft.Json.JsonProperty("hit_t")]
	public float multiHitTime;

	[Newtonsoft.Json.JsonProperty("dir")]
	public SkillKnockbackDirectionType knockbackDirectionType;
	
	[Newtonsoft.Json.JsonProperty("dist")]
	public int knockbackDistance;
	
	[Newtonsoft.Json.JsonProperty("speed")]
	public int knockbackSpeed;
	
	/// <summary>
	/// Resolved on every read through DataManager's icon lookup using the icon id; JsonIgnore keeps
	/// it out of serialized JSON.
	/// </summary>
	[Newtonsoft.Json.JsonIgnore]
	public string IconName {
		get {
			return Singleton<DataManager>.Instance.GetIconSkillName (icon);
		}
	}
}
