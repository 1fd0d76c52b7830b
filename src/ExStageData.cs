/*
 * Stage master data from JSON plus per-player progress: unlock, clear and rank. A stage unlocks
 * when it has no unlockTarget or when that target is cleared. The BGM names come from fixed slots
 * of bgmList.
 */
using UnityEngine;

[System.Serializable]
public class ExStageData
{
	[Newtonsoft.Json.JsonIgnore]
	private const int IDX_BGM_BATTLE = 0;
	[Newtonsoft.Json.JsonIgnore]
	private const int IDX_BGM_BOSS = 1;
	[Newtonsoft.Json.JsonIgnore]
	private const int IDX_BGM_CLIMAX = 2;
	
	[Newtonsoft.Json.JsonProperty("id")]
	public int id;
	
	[Newtonsoft.Json.JsonProperty("chapter_id")]
	public int chapterId;
	
	[Newtonsoft.Json.JsonProperty("no")]
	public int no;
	
	[Newtonsoft.Json.JsonProperty("name")]
	public string name;
	
	[Newtonsoft.Json.JsonProperty("bc_cost")]
	public int bc_cost;
	
	[Newtonsoft.Json.JsonProperty("s_rank_clear_turn")]
	public int sRankClearTurn;
	
	[Newtonsoft.Json.JsonProperty("unit_exp")]
	public int unitExp;
	
	[Newtonsoft.Json.JsonProperty("user_exp")]
	public int userExp;
	
	[Newtonsoft.Json.JsonProperty("reward_id")]
	public int rewardId;
	
	[Newtonsoft.Json.JsonProperty("game_item_info_id")]
	public int gameItemInfoId;
	
	[Newtonsoft.Json.JsonProperty("unlock_stage_id")]
	public int unlockStageId;
	
	[Newtonsoft.Json.JsonProperty("boss_unit_id")]
	public int boss_unit_id;
	
	[Newtonsoft.Json.JsonProperty("res_bg_id")]
	public int resBgId;
	
	[Newtonsoft.Json.JsonProperty("res_bgm")]
	public string[] bgmList;
	
	/// <summary>
	/// The stage whose clear unlocks this one; null means the stage is unlocked from the start.
	/// </summary>
	public ExStageData unlockTarget;
	
	[Newtonsoft.Json.JsonIgnore]
	public string BGMBattle {
		get {
			return bgmList[IDX_BGM_BATTLE];
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public string BGMBoss {
		get {
			return bgmList[IDX_BGM_BOSS];
		}
	}
	
	[Newtonsoft.Json.JsonIgnore]
	public string BGMClimax {
		get {
			return bgmList[IDX_BGM_CLIMAX];
		}
	}
	
	
	
	[SerializeField]
	private bool isUnlock;
	
	[SerializeField]
	private bool isClear;
	
	[SerializeField]
	private StageRank clearRank;
	
	/// <summary>
	/// Once true, the result is stored in isUnlock, so a later change to unlockTarget does not
	/// relock the stage; only the setter can.
	/// </summary>
	public bool IsUnlock {
		
		get {
			if(isUnlock)
				return true;
			
			if(unlockTarget == null) {
				isUnlock = true;
				return true;
			}
			
			if(unlockTarget.IsClear) {
				isUnlock = true;
				return true;
			}
			
			return false;
		}
		
		set {
			isUnlock = value;
		}
		
	}
	
	public bool IsClear {
		get {
			return isClear;
		}
		
		set {
			isClear = value;
		}
	}
	
	public StageRank ClearRank {
		get {
			return clearRank;
		}
		
		set {
			clearRank = value;
		}
	}
	
	/// <summary>
	/// Integer division of chapterId by 100, so chapterId 305 gives 3 and 99 gives 0.
	/// </summary>
	public int AreaID {
		get { return chapterId / 100; }
	}
}
