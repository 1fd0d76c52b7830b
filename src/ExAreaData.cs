/*
 * Area master data read from JSON, with a chapter list and an unlock flag derived from those
 * chapters.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class ExAreaData
{
	[Newtonsoft.Json.JsonProperty("id")]
	public int id;
	
	[Newtonsoft.Json.JsonProperty("mode")]
	public SingleModeType mode;
	
	[Newtonsoft.Json.JsonProperty("no")]
	public int no;
	
	[Newtonsoft.Json.JsonProperty("name")]
	public string name;
	
	[Newtonsoft.Json.JsonProperty("image")]
	public string image;
	
	public List<ExChapterData> chapterDataList;
	
	
	[SerializeField]
	private bool isUnlock;
	
	/// <summary>
	/// Becomes true once any chapter reports unlocked. That result is latched into isUnlock, so
	/// later reads skip the scan until the setter clears it.
	/// </summary>
	public bool IsUnlock
	{
		get
		{
			if(isUnlock)
				return true;
			
			if(chapterDataList != null)
			{
				for(int i = 0 ; i < chapterDataList.Count ; i++)
				{
					if(chapterDataList[i].IsUnlock)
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
	
	private bool isNewUnlock;
	public bool IsNewUnlock {
		set { isNewUnlock = value; }
		get { return isNewUnlock; }
	}
}
