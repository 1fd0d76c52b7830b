/*
 * Chapter master data from JSON; its unlock state comes from its stages, and its completion checks
 * run over every stage.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ExChapterData
{
	[Newtonsoft.Json.JsonProperty("id")]
	public int id;
	
	[Newtonsoft.Json.JsonProperty("area_id")]
	public int areaId;

	[Newtonsoft.Json.JsonProperty("no")]
	public int no;
	
	[Newtonsoft.Json.JsonProperty("name")]
	public string name;
	
	[Newtonsoft.Json.JsonProperty("boss_unit_id")]
	public int boss_unit_id;
	
	
	public List<ExStageData> stageDataList;
	
	[SerializeField]
	private bool isUnlock;
	
	
	/// <summary>
	/// Latches true into isUnlock as soon as any stage reports unlocked.
	/// </summary>
	public bool IsUnlock
	{
		get
		{
			if(isUnlock)
				return true;
			
			if(stageDataList != null)
			{
				for(int i = 0 ; i < stageDataList.Count ; i++)
				{
					if(stageDataList[i].IsUnlock)
					{
						isUnlock = true;
						return true;
					}
				}
			}
			
			return false;
		}
		set
		{
			isUnlock = value;
		}
	}
	
	/// <summary>
	/// Reads the backing field rather than IsUnlock, so it stays false until the getter has latched
	/// the flag or the setter has set it. An empty stage list counts as all clear, but a null one
	/// does not.
	/// </summary>
	public bool IsStageAllClear
	{
		get
		{
			if(!isUnlock)
				return false;
			
			if(stageDataList != null)
			{
				for(int i = 0 ; i < stageDataList.Count ; i++)
				{
					if(!stageDataList[i].IsClear)
					{
						return false;
					}
				}
				
				return true;
			}
			
			return false;
		}
	}

	/// <summary>
	/// Follows the same rules as IsStageAllClear, but every stage must have ClearRank StageRank.S.
	/// </summary>
	public bool IsStageAllPerfect
	{
		get
		{
			if(!isUnlock)
				return false;
		
			if(stageDataList != null)
			{
				for(int i = 0 ; i < stageDataList.Count ; i++)
				{
					if(stageDataList[i].ClearRank != StageRank.S)
					{
						return false;
					}
				}
				
				return true;
			}
			
			return false;
		}
	}
}
