/*
 * Lets a unit's level, luck, three boost stats and skill level be set with sliders. A unit slot
 * prefab is placed at a placeholder, and six sliders are built in a fixed order. SetUserCharacter
 * shows the unit and loads its current values and limits into the sliders. The edit button turns
 * each slider value into a field on the unit returned by Clone, deriving experience totals from
 * level tables.
 */
using UnityEngine;

public class UIPopupEditorUnit : UIPopupBase
{
	UIButton btn_edit = null;
	[SerializeField]
	UIPopupEditorUserInfo.UIEditorBarSlider[] arrSlider = null;
	UIUnitSlot baseUnit = null;

	UISlider ui_slider;
	UILabel ui_level_value;

	[SerializeField]
	UserCharacter base_character = null;

	protected override void OnAwake()
	{
		Transform cachedTransform = transform;

		UIButton ui_cancel = cachedTransform.FindChild("btn_pop_cancel").GetComponent<UIButton>();
		ui_cancel.onClick.Add (new EventDelegate(OnClickBtnCancel));

		btn_edit = cachedTransform.FindChild("btn_pop_edit").GetComponent<UIButton>();
		btn_edit.onClick.Add (new EventDelegate(OnClickBtnEdit));

		// The slot is created from a prefab at the position of the ui_unit_slot_temp placeholder.
		Vector3 unitPivot = cachedTransform.FindChild("ui_unit_slot_temp").localPosition;
		GameObject slotPrefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		GameObject unitSlotObj = NGUITools.AddChild(gameObject, slotPrefab);
		unitSlotObj.transform.localPosition = unitPivot;
		baseUnit = unitSlotObj.GetComponent<UIUnitSlot>();

		// The slider order is level, luck, boost HP, boost attack, boost distance (the
		// ui_boost_speed bar) and skill level; SetUserCharacter and OnClickBtnEdit index arrSlider
		// by this order.
		Transform sliderbar_parent = cachedTransform.FindChild("ui_slider_bar");
		arrSlider = new UIPopupEditorUserInfo.UIEditorBarSlider[6];
		arrSlider[0] = new UIPopupEditorUserInfo.UIEditorBarSlider(sliderbar_parent, "ui_level_bar");
		arrSlider[1] = new UIPopupEditorUserInfo.UIEditorBarSlider(sliderbar_parent, "ui_luck_bar");
		arrSlider[2] = new UIPopupEditorUserInfo.UIEditorBarSlider(sliderbar_parent, "ui_boost_hp");
		arrSlider[3] = new UIPopupEditorUserInfo.UIEditorBarSlider(sliderbar_parent, "ui_boost_attack");
		arrSlider[4] = new UIPopupEditorUserInfo.UIEditorBarSlider(sliderbar_parent, "ui_boost_speed");
		arrSlider[5] = new UIPopupEditorUserInfo.UIEditorBarSlider(sliderbar_parent, "ui_skill_level");		
	}


	protected override void OnStart()
	{
		// If no character was set before Start, the null call leaves the slot empty and the edit
		// button disabled.
		if (baseUnit.userCharacter == null)
		{
			SetUserCharacter(null);
		}
	}

	public void SetUserCharacter(UserCharacter usercharacter)
	{
		baseUnit.SetUserCharacter(usercharacter);
		base_character = usercharacter;

		// Without a unit, or with a unit_oid of 0 or less, the edit button is disabled and the
		// sliders keep whatever values they had.
		if (usercharacter == null || usercharacter.UserUnit == null || usercharacter.UserUnit.unit_oid <= 0)
		{
			btn_edit.isEnabled = false;
			return;
		}
		else
		{
			btn_edit.isEnabled = true;
		}
	

		arrSlider[0].SetDataMax(usercharacter.GetCurrentMaxLevel());
		arrSlider[0].SetCurrentValue(usercharacter.level);

		arrSlider[1].SetDataMax(usercharacter.max_luck_point);
		arrSlider[1].SetCurrentValue(usercharacter.luck_point);

		arrSlider[2].SetDataMax(usercharacter.Origin.max_boost_hp);
		arrSlider[2].SetCurrentValue(usercharacter.boost_hp);

		arrSlider[3].SetDataMax(usercharacter.Origin.max_boost_attack);
		arrSlider[3].SetCurrentValue(usercharacter.boost_attack);

		arrSlider[4].SetDataMax(usercharacter.Origin.max_boost_distance);
		arrSlider[4].SetCurrentValue(usercharacter.boost_distance);

		// Skill level has a fixed maximum of 5 rather than a per-unit limit.
		arrSlider[5].SetDataMax(5);
		arrSlider[5].SetCurrentValue(usercharacter.ultimate_level);
	}

	void OnClickBtnCancel()
	{
		base.OnPopupCancel();
	}

	/// <summary>
	/// Returns early when the slot has no character or no unit; otherwise it reads all six sliders
	/// in the order set in OnAwake.
	/// </summary>
	void OnClickBtnEdit()
	{
		if (baseUnit.userCharacter == null)
		{
			return;
		}
		if (baseUnit.userCharacter.UserUnit == null)
		{
			return;
		}

		ApiUserUnit unitupdate = baseUnit.userCharacter.UserUnit.Clone(); 
		DataManager dataManager = Singleton<DataManager>.Instance;

		int level = arrSlider[0].currentValue;
		int luck = arrSlider[1].currentValue;
		int boost_hp = arrSlider[2].currentValue;
		int boost_atk = arrSlider[3].currentValue;
		int boost_speed = arrSlider[4].currentValue;
		int ultimate_level = arrSlider[5].currentValue;

		unitupdate.unit_level = level;
		// Total experience defaults to 1 and takes next_exp from the level table row at level - 1
		// for the unit's grade; for level 10 that is row 9. A missing row keeps the value 1.
		unitupdate.unit_total_exp = 1;
		ExportUnitLevelExp unit_exp_data = dataManager.GetUnitLevelExp(level-1, baseUnit.userCharacter.grade);
		if (unit_exp_data != null)
		{
			unitupdate.unit_total_exp = unit_exp_data.next_exp;
		}
		// A luck value of 0 or below is stored as 1.
		unitupdate.unit_luck_point = luck > 0 ? luck : 1;
		unitupdate.boost_hp = boost_hp;
		unitupdate.boost_attack = boost_atk;
		unitupdate.boost_distance = boost_speed;

		// Ultimate skill experience is derived the same way, from the row at ultimate_level - 1,
		// and defaults to 1 when that row is missing.
		ExportUnitUltimateLevelExp unit_final_data = dataManager.GetUnitUltimateLevelExp(ultimate_level-1, baseUnit.userCharacter.grade);

		unitupdate.ultimateskill_exp = 1;
		if (unit_final_data != null)
		{
			unitupdate.ultimateskill_exp = unit_final_data.next_exp;
		}
	}
}
