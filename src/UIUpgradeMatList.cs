/*
 * Lets the player pick material units for upgrading a base unit from a scrollable list, and shows
 * the total material experience, the current and predicted level, and the upgrade cost.
 * SetSelectUnit fills the working selection and a backup copy, and stores the scroll position that
 * LoadUnitList and RefreshUnitList restore. Tapping a slot adds a unit to matUnitList or removes
 * it, up to ten units, and each change reruns InfoUpdate. Confirming hands the working selection
 * back to the upgrade screen, asking first when any chosen unit has grade 2 or higher; going back
 * hands back the backup copy instead.
 */
using UnityEngine;
using System.Linq;
using System.Collections.Generic;
using System;

/// <summary>
/// 유닛 강화재료 선택 리스트.
/// </summary> 
public class UIUpgradeMatList : UIUnitList {
	/// <summary>
	/// Working selection. Its order sets the number shown on each selected slot, so the unit at
	/// index 0 shows 1.
	/// </summary>
	[SerializeField]
	protected List<UserCharacter> matUnitList = new List<UserCharacter>();
	/// <summary>
	/// Copy of the selection passed into SetSelectUnit. OnGNBLayerBack returns this copy, so
	/// leaving without confirming gives back the earlier choice.
	/// </summary>
	private List<UserCharacter> backupMatUnitList = new List<UserCharacter>();

	// 강화대상.
	protected UserCharacter	baseUnit;
	/// <summary>
	/// Clone of the base unit, used only to predict its level once the chosen experience is
	/// applied.
	/// </summary>
	private UserCharacter	upgradeUserCharacter;

	// 셋팅값 저장. ==========
	// - 스크롤위치
	private float	savePosition;
	// =======================

	private UIButton btn_select;
	private UIButton btn_reset;

	private UILabel total_coin_value;
	private UILabel total_select_value;
	private UILabel unit_amount_value;
	private UILabel unit_amount_value2;

	/// <summary>
	/// Builds the bottom bar from a prefab, wires the confirm and reset buttons and finds the
	/// summary labels. It then fills the labels once through InfoUpdate. The confirm button starts
	/// disabled until InfoUpdate sees at least one material.
	/// </summary>
	protected override void OnStart() 
	{
		// 리스트 슬롯 크기 정리.
        SetReSizeScroll(640, 600);
		
		// Draw Top,Body,Bottom.==========================================================
        GameObject go_bottom = ResourceHelper.LoadPrefab("prefabs/GNB/ui_unit_upgrade_bottom");
		GameObject obj = NGUITools.AddChild(trans_bottom.gameObject, go_bottom);
		
		// Get Button.====================================================================
		btn_select = obj.transform.FindChild("btn_sale").GetComponent<UIButton>();
		btn_select.onClick.Add(new EventDelegate(OnClickButtonSelect));
		UILocaleText lTextBtnSel = btn_select.transform.GetChild(0).GetComponent<UILocaleText>();
		lTextBtnSel.findKey = "btn_confirm";
		lTextBtnSel.ApplyLableValue();
		
		btn_reset = obj.transform.FindChild("btn_reset").GetComponent<UIButton>();
		btn_reset.onClick.Add(new EventDelegate(OnClickButtonReset));
		
		btn_select.isEnabled = false;
		SetEnableAmount(false);
		
		// Get Label.=====================================================================
		total_coin_value = obj.transform.FindChild("ui_unit_sell_info/total_coin_value").GetComponent<UILabel>();
		total_coin_value.color = Color.white;
		total_select_value = obj.transform.FindChild("ui_unit_sell_info/total_select_value").GetComponent<UILabel>();
		unit_amount_value  = obj.transform.FindChild("ui_unit_sell_info/unit_amount_value").GetComponent<UILabel>();
		unit_amount_value2 = obj.transform.FindChild("ui_unit_sell_info/unit_amount_value2").GetComponent<UILabel>();
		UILocaleText lTextPrice = obj.transform.FindChild("ui_unit_sell_info/total_coin_text").GetComponent<UILocaleText>();
		lTextPrice.findKey = "total_needprice";
		lTextPrice.ApplyLableValue();
		
		UIGlobalNavigation.Instance.ShowGNBTitleKey("material_unit", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0));
		InfoUpdate();
	}

	/// <summary>
	/// Null entries in matList are skipped, so the list is compacted. For example, [A, null, B]
	/// becomes [A, B].
	/// </summary>
	public void SetSelectUnit (UserCharacter baseUnit, UserCharacter[] matList, float returnPosition)
	{
		this.baseUnit = baseUnit;
		matUnitList.Clear();
		backupMatUnitList.Clear();
		
		savePosition  = returnPosition;

        for (int i = 0; i < matList.Length; i++)
        {
            if (matList[i] != null)
            {
                matUnitList.Add(matList[i]);
                // Only the backup list survives a later reset; it is cleared above, so each call
                // replaces the backup with the current selection.
                backupMatUnitList.Add(matList[i]);
            }
        }
      
	}

	protected override void LoadUnitList()
	{
		// A saved position of 0 counts as no saved position, so the list keeps the scroll the base
		// class gives it.
		base.LoadUnitList();
		
		//리스트를 다시 불러올때 저장된 위치가 있으면 강제로 그곳으로 보내준다.
		if(savePosition != 0)
		{
			SetScrollPosition(savePosition);
		}
	}
	
	protected override void RefreshUnitList()
	{
		base.RefreshUnitList();
		
		//리스트를 다시 갱신할떄에 저장된 위치가 있으면 강제로 그곳으로 보내준다.
		if(savePosition != 0)
		{
			SetScrollPosition(savePosition);
		}
	}
	
	private void OnClickButtonReset()
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Only the working list is cleared. The backup stays, so going back still returns the
		// selection that was passed in.
		matUnitList.Clear();
		
		RefreshUnitList();
		InfoUpdate();
	}

	/// <summary>
	/// Adds up each material's experience toward the base unit, since the amount depends on both
	/// units. Shows the base level and the level a clone reaches with that experience. Takes the
	/// price from GetUpgradePrice using only the number of materials.
	/// </summary>
	private void InfoUpdate() {
		// 재료 총 경험치.
		int sum_mat_exp = 0;
		for(int i = 0; i < matUnitList.Count; i++)
		{
			// 캐릭터별 제공하는 재료경험치가 다름.
			sum_mat_exp += matUnitList[i].GetUpgradeMatExp(baseUnit);
		}

		total_select_value.text = string.Format("{0:N0}", sum_mat_exp);

		// 강화 레벨.
		unit_amount_value.text = baseUnit.level.ToString();

		// 강화후 레벨.
		if(baseUnit != null)
		{
			// Working on a clone keeps SetMaterialExp and SetCurrentUnitStat from changing the
			// real base unit.
			upgradeUserCharacter = baseUnit.Clone();
			upgradeUserCharacter.SetMaterialExp(sum_mat_exp);
			upgradeUserCharacter.SetCurrentUnitStat();
			unit_amount_value2.text = upgradeUserCharacter.level.ToString ();
		}

		// 금액 정보.
		int need_cost = 0;
        need_cost = baseUnit.GetUpgradePrice(matUnitList.Count);
        // The cost is coloured with NGUI [RRGGBB]…[-] tags: red when it is more than the player's
        // game money, gold otherwise.
        if( need_cost > Singleton<AppManager>.Instance.userInfo.game_money)
        {
            total_coin_value.text = string.Format ("[FF2814]{0:N0}[-]", need_cost);
        } 
        else 
        {
            total_coin_value.text = string.Format("[FFD700]{0:N0}[-]", need_cost);
        }
        
        btn_select.isEnabled = (matUnitList.Count > 0)? true : false;
    }
	
	/// <summary>
	/// Sets each slot's state in order. A unit on a battle team is inactive and shows the team
	/// marker. The base unit itself is inactive. Any other unit is active and, if selected,
	/// numbered by its list index plus one. After that, a held unit is forced inactive and shows
	/// the lock icon, whatever the earlier branch set.
	/// </summary>
	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		UIUnitSlot item = GetUnitSlot(reuseCell);
        item.onClick                = OnClickMatItem;
        item.onLongClick            = OnLongClickUnitSlot;

		item.sortInfoType 			= UIPopupUnitSort.SortMode;
		item.SetUserCharacter(UnitListData[index], true);
        
		// The same icon marks other units that share the base unit's personId; the base unit's own
		// slot clears it below.
		bool showSame = baseUnit.personId == item.userCharacter.personId;

        if (item.userCharacter.hasBattleTeam())
        {
            item.isActived              = false;
            item.showTeamMember         = true;
            item.showIconNumber         = -1;
        }
        else if (baseUnit == item.userCharacter)
		{
			item.isActived				= false;
			item.showTeamMember			= false;
			item.showIconNumber			= -1;
			showSame					= false;
		}
		else
		{
			int selectIndex = matUnitList.IndexOf(item.userCharacter);
			if(selectIndex > -1)
			{
				item.isActived			= true;
				item.showTeamMember		= false;
				item.showIconNumber		= selectIndex + 1;
			}
			else
			{
				item.isActived			= true;
				item.showTeamMember		= false;
				item.showIconNumber		= -1;
			}
		
		}

        if (item.userCharacter.UserUnit.ishold)
        {
            item.showUnLockIcon = true;
            item.isActived              = false;
        }
        else
        {
            item.showUnLockIcon = false;
        }

		item.showSameIcon = showSame;
		
		return item.gameObject;
	}

    /// <summary>
    /// Opens the detail popup. On close, if the unit is now held and its slot showed a selection
    /// number, the unit is dropped from the selection and the totals are recomputed. The list is
    /// refreshed in every case.
    /// </summary>
    protected override void OnLongClickUnitSlot(UIUnitSlot item)
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        if (item.userCharacter == null) return;
        UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
        popup.SetButtonType(UIPopupButtonType.Ok);
        popup.BGAlpha = 1.0f;
        popup.userCharacter = item.userCharacter;
        popup.onPopupMessage = (UIPopupBase popupBase) =>
        {
            if (item.userCharacter.UserUnit.ishold)
            {
                if (item.showIconNumber != -1)
                {
                    matUnitList.Remove(item.userCharacter);
                    InfoUpdate();
                }
            }
            RefreshUnitList();
            UIPopupBase.Pop(popupBase);
        };
    }
	
	protected void OnClickMatItem(UIUnitSlot item)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        // Held units ignore taps, so they can never be added to the selection.
        if (item.userCharacter.UserUnit.ishold)
        {
            return;
        }
		if(item.showIconNumber > -1) //선택의 순번이 있으면 취소해준다.
		{
			//리스트에서 등록된 유닛 제거
			int removeIndex = item.showIconNumber;
			matUnitList.Remove(item.userCharacter);
			// Removing a unit shifts the numbers of every unit chosen after it, so the whole list
			// is refreshed rather than this slot alone.
			RefreshUnitList();
			item.showIconNumber = removeIndex;
			item.SetIconNumber(-1);
		}
		else
		{
			// The selection is capped at ten, and taps beyond that are ignored.
			if (matUnitList.Count >= 10)
				return;
			//재료유닛 리스트에 등록.
            matUnitList.Add(item.userCharacter);
			// The new unit is appended, so its number equals the new count; the third pick shows
			// 3.
			item.SetIconNumber(matUnitList.Count);
		}
		InfoUpdate();
	}
	
	private void OnClickButtonSelect()
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		
        // If any chosen unit has grade 2 or higher, a confirmation popup lists only those units. A
        // reply of 0 continues to the upgrade screen with the full selection; any other reply
        // closes the popup and keeps the selection. Otherwise the code moves on straight away.
        for (int i = 0; i < matUnitList.Count; i++)
        {
            if ((int)matUnitList[i].grade >= 2)
            {
                UIPopupUnitUpgradeCheck popup = (UIPopupUnitUpgradeCheck)UIPopupBase.Push("ui_popup_unit_upgrade_check");
                popup.matUnitList = matUnitList.Where(a => (int)a.grade >= 2).ToList();
                popup.onPopupMessage = (popupbase) =>
                {
                    if ((int)popupbase.popupParam.msg == 0)
                    {
                        // 강화 진행. 화면으로
                        UIUpgradeUnit gnbLayer = (UIUpgradeUnit)OnGNBLayerBack();
                        // OnGNBLayerBack has already passed the backup to SetUpgradeUnit; this
                        // second call passes the working selection.
                        gnbLayer.SetUpgradeUnit(baseUnit, matUnitList.ToArray(), GetScrollPosition());
                    }

                    UIPopupBase.Pop(popupbase);
                };
                return;
            }
        }
        UIUpgradeUnit gLayer = (UIUpgradeUnit)OnGNBLayerBack();
        gLayer.SetUpgradeUnit(baseUnit, matUnitList.ToArray(), GetScrollPosition());
    }
	
	public override UIGNBLayer OnGNBLayerBack()
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);   
		
		// The previous layer returned by the base class is cast to UIUpgradeUnit, so this list
		// expects to be opened from that screen.
		UIUpgradeUnit gnbUpgradeUnit = (UIUpgradeUnit)base.OnGNBLayerBack();
		gnbUpgradeUnit.SetUpgradeUnit(baseUnit, backupMatUnitList.ToArray(), GetScrollPosition());
        return gnbUpgradeUnit;
	}
}
