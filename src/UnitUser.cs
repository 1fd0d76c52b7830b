using UnityEngine;

/// <summary>
/// The user side of a unit: its portrait in the HUD (which also shows its buffs) and the icon that
/// tells, while the player aims, that its active skill can still be used.
/// </summary>
public class UnitUser : MonoBehaviour
{
	private Unit unit;
	private UIUserStatus uiUserStatus;
	private GameObject iconActiveSkill;

	public UIUserStatus UIUserStatus
	{
		get { return uiUserStatus; }
	}

	private void Awake()
	{
		unit = GetComponent<Unit>();
	}

	public void SetUIUserStatus(UIUserStatus info)
	{
		uiUserStatus = info;
		uiUserStatus.Owner = unit;
	}

	/// <summary>
	/// Shown only while the unit still has its active skill this turn and is not silenced.
	/// </summary>
	public void SetActiveUIIconActiveSkill(bool value)
	{
		if (iconActiveSkill == null)
		{
			iconActiveSkill = Instantiate(ResourceHelper.LoadPrefab("Game/IconActiveSkill")) as GameObject;
			iconActiveSkill.transform.parent = transform;
			iconActiveSkill.transform.position = unit.HeadPosition;
		}
		iconActiveSkill.SetActive(value && unit.EnableActiveSkill && !unit.state3.silence);
	}
}
