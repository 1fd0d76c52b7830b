/// <summary>
/// Names of the atlas sprites (and the aura effect prefab) that show an element, a grade or a
/// stage rank, built from the value's name.
/// </summary>
public class SpriteNameHelper
{
	public static string GetElementName(CharacterElement element)
	{
		return "icon_element_" + element.ToString().ToLower();
	}

	public static string GetSlotBgName(CharacterElement element)
	{
		return "slot_bg_" + element.ToString().ToLower();
	}

	public static string GetGradeName(CharacterGrade grade)
	{
		return "icon_grade_" + grade.ToString().ToLower();
	}

	public static string GetGradeNameBig(CharacterGrade grade)
	{
		return "icon_grade_" + grade.ToString().ToLower() + "_big";
	}

	public static string GetSlotFlameName(CharacterGrade grade)
	{
		return "slot_frame_" + grade.ToString().ToLower();
	}

	public static string GetStageRankName(StageRank rank)
	{
		return "rank_" + rank.ToString().ToLower();
	}

	public static string GetStageRankNameSmall(StageRank rank)
	{
		return "rank_" + rank.ToString().ToLower() + "_s";
	}

	/// <summary>
	/// The prefab path of the aura effect shown behind a unit's illustration.
	/// </summary>
	public static string GetUnitAuraEffectName(CharacterElement element, CharacterGrade grade)
	{
		return "UI/ef_aura_" + element.ToString().ToLower() + "_" + grade.ToString().ToLower();
	}
}
