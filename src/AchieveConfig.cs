using System;

/// <summary>
/// A Google achievement and what unlocks it: the tutorial done, or the stage atype_value cleared.
/// </summary>
[Serializable]
public class AchieveConfig
{
	public enum AchieveType
	{
		Tutorial,
		StageClear,
	}

	public string achieve_id;
	public AchieveType atype;
	public int atype_value;
}
