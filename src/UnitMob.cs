using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The mob side of a unit: its turn pattern, its aim and its status bar. The pattern is a list of
/// MobPattern values, one for each turn of the battle: StandBy waits, any other value is the
/// action the mob takes in that turn. The head of CurrentPaturnList is the entry of the turn now
/// (a used action becomes StandBy), the rest are the entries to come; the pattern starts again when
/// they run out.
/// </summary>
public class UnitMob : MonoBehaviour
{
	public int MobId;
	/// <summary>
	/// Set when the head of the pattern is an action: the mob takes the next enemy turn.
	/// </summary>
	public bool enableAttack;

	private Unit unit;
	private bool boss;
	private List<int> patternList = new List<int>();
	private List<int> currentPatternList = new List<int>();
	private UIMobStatus uiMobStatus;
	private GameObject iconIgnoreKnockback;

	/// <summary>
	/// Armed by Act for an active or ultimate action; the move fires the skill and disarms it.
	/// </summary>
	public bool EnableMobActiveSkill { get; set; }
	public bool EnableMobUltimateSkill { get; set; }

	public bool Boss
	{
		set { boss = value; }
	}

	public bool IsBoss
	{
		get { return boss; }
	}

	public UIMobStatus UIMobStatus
	{
		get { return uiMobStatus; }
	}

	public List<int> CurrentPaturnList
	{
		get { return currentPatternList; }
		set
		{
			currentPatternList = value;
			UpdatePatternState();
		}
	}

	/// <summary>
	/// The entry of the turn now (None before the pattern is set).
	/// </summary>
	public MobPattern CurrentMobPattern
	{
		get { return currentPatternList.Count > 0 ? (MobPattern)currentPatternList[0] : MobPattern.None; }
	}

	/// <summary>
	/// User turns to wait until the next action comes to the head.
	/// </summary>
	private int RemainTurn
	{
		get
		{
			int index = currentPatternList.FindIndex(p => p != (int)MobPattern.StandBy);
			if (index < 0)
			{
				index = currentPatternList.Count + Mathf.Max(0, patternList.FindIndex(p => p != (int)MobPattern.StandBy));
			}
			return index;
		}
	}

	private void Awake()
	{
		unit = GetComponent<Unit>();
	}

	/// <summary>
	/// pattern is MobPattern values separated by commas, e.g. "1,2": wait a turn, then shoot. The
	/// first entry comes after the first user turn.
	/// </summary>
	public void SetPattern(string pattern)
	{
		patternList.Clear();
		string[] values = pattern.Split(',');
		for (int i = 0; i < values.Length; i++)
		{
			patternList.Add(int.Parse(values[i].Trim()));
		}
		List<int> list = new List<int>();
		list.Add((int)MobPattern.StandBy);
		list.AddRange(patternList);
		CurrentPaturnList = list;
	}

	/// <summary>
	/// A user turn has passed: the next entry of the pattern comes to the head.
	/// </summary>
	public void UpdateTurn()
	{
		if (currentPatternList.Count > 0)
		{
			currentPatternList.RemoveAt(0);
		}
		if (currentPatternList.Count == 0)
		{
			currentPatternList.AddRange(patternList);
		}
		UpdatePatternState();
	}

	/// <summary>
	/// After the mob has acted: the action of this turn is used up.
	/// </summary>
	public void ResetTurn()
	{
		if (currentPatternList.Count > 0)
		{
			currentPatternList[0] = (int)MobPattern.StandBy;
		}
		UpdatePatternState();
	}

	/// <summary>
	/// The mob waits turn more turns (fainting) before the rest of its pattern.
	/// </summary>
	public void AddTurn(int turn)
	{
		for (int i = 0; i < turn; i++)
		{
			currentPatternList.Insert(Mathf.Min(1, currentPatternList.Count), (int)MobPattern.StandBy);
		}
		UpdatePatternState();
	}

	private void UpdatePatternState()
	{
		enableAttack = currentPatternList.Count > 0 && currentPatternList[0] != (int)MobPattern.StandBy;
		if (uiMobStatus != null)
		{
			uiMobStatus.SetTrunNumber(RemainTurn);
		}
	}

	/// <summary>
	/// Takes aim at the nearest living user unit and arms the skill of the action.
	/// </summary>
	public void Act(List<Unit> unitList, out Vector3 direction)
	{
		MobPattern pattern = CurrentMobPattern;
		EnableMobActiveSkill = pattern >= MobPattern.Active_01 && pattern <= MobPattern.Active_04;
		EnableMobUltimateSkill = pattern == MobPattern.UltimateMove || pattern == MobPattern.UltimateStand;

		Unit target = null;
		float targetDistance = float.MaxValue;
		for (int i = 0; i < unitList.Count; i++)
		{
			Unit u = unitList[i];
			float distance = Vector3.Distance(u.CenterPosition, unit.CenterPosition);
			if (u.IsUser && u.IsAlive && distance < targetDistance)
			{
				target = u;
				targetDistance = distance;
			}
		}

		direction = target != null ? target.CenterPosition - unit.CenterPosition : unit.LookAtDirection;
		unit.LookAtDirection = direction;
		unit.CheckAnimationDirection();
	}

	/// <summary>
	/// The aiming arrow swings in from one side and settles on direction.
	/// </summary>
	public void ShowArrow(Vector3 direction)
	{
		Vector3 first = Quaternion.AngleAxis(Random.Range(10f, 20f), Vector3.forward) * direction;
		Vector3 second = Quaternion.AngleAxis(-Random.Range(10f, 20f), Vector3.forward) * direction;
		unit.unitSelector.ShowEnemyArrowAnimation(direction, first, second);
	}

	public void ShowUIMobStatus(float delay = 0f)
	{
		StartCoroutine(ShowUIMobStatusWithDelay(delay));
	}

	/// <summary>
	/// The bar is made on first use under the UI root and follows the mob.
	/// </summary>
	private IEnumerator ShowUIMobStatusWithDelay(float delay)
	{
		if (delay > 0f)
		{
			yield return new WaitForSeconds(delay);
		}
		if (uiMobStatus == null)
		{
			GameObject go = NGUITools.AddChild(GameUtil.GetUIRoot().gameObject, ResourceHelper.LoadPrefab("prefabs/GameUI/ui_mob_status"));
			uiMobStatus = go.GetComponent<UIMobStatus>();
		}
		uiMobStatus.gameObject.SetActive(true);
		uiMobStatus.TargetUnit = unit;
		uiMobStatus.SetTrunNumber(RemainTurn);
	}

	/// <summary>
	/// Shown only for a mob that ignores knockback.
	/// </summary>
	public void SetActiveUIIconIgnoreKnockback(bool value)
	{
		if (iconIgnoreKnockback == null)
		{
			iconIgnoreKnockback = Instantiate(ResourceHelper.LoadPrefab("Game/IconIgnoreKnockback")) as GameObject;
			iconIgnoreKnockback.transform.parent = transform;
			iconIgnoreKnockback.transform.position = unit.HeadPosition;
		}
		iconIgnoreKnockback.SetActive(value && unit.ignoreKnockback);
	}
}
