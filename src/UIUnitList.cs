/*
 * Builds and shows a scrolling list of the player's units. On Awake it caches child widgets and
 * fills arrUnitList from the data manager. Characters are grouped as Normal, Boost, then Material,
 * filtered by the static element and grade bitmasks, sorted by the static sort mode and direction,
 * and narrowed by the hold, team and Normal-type toggles kept on UIPopupUnitSort. On Start,
 * LoadUnitList narrows the list again by the current navigation layer mode and gives the count to
 * a reusing grid, which calls OnMakeReuseCellUnitSlot for each index it needs. The sort popup
 * rebuilds and reloads the list only when a sort setting changed, and closing the detail popup
 * refreshes the grid.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIUnitList : UIGNBLayer
{
	/// <summary>
	/// Working list the grid indexes into; the filter and sort steps replace it with new list
	/// objects, so UnitListData returns whichever list is current at the time of the call.
	/// </summary>
	List<UserCharacter>				arrUnitList = new List<UserCharacter>();
	protected GameObject			prefabUnitSlot;

	protected Transform 			trans_root; 
	protected Transform				trans_top; 
	protected Transform				trans_bottom;
	protected Transform				btn_sort;

	GameObject						ui_unit_amount;
	UILabel                      	ui_amount;
    UILabel                      	ui_amount_max;
    BoxCollider2D                	ui_scroll_collider;
	UIScrollView					ui_unit_scroll;
	UIGridReuse						ui_unit_grid;
    UILabel                      	ui_sort_name;

	protected DataManager dataManager;

	public List<UserCharacter> UnitListData 
	{
		get { return arrUnitList; }
	}

	protected virtual void OnAwake()
	{
	}

	protected virtual void OnStart()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("title_unit_list", GNBTitleType.SubTitle, btn_sort, new Vector3 (-90f, 0), -1);
	}

	/// <summary>
	/// Mutation and Team have no branch in GetSortUnitList, so without this reset the first build
	/// would sort into an empty list.
	/// </summary>
	void Awake()
	{
		// Reset Mutation and Team sort modes
		if(UIPopupUnitSort.SortMode == UnitSortMode.Mutation)
		{
			UIPopupUnitSort.SortMode = UnitSortMode.Level;
		}
		else if(UIPopupUnitSort.SortMode == UnitSortMode.Team)
		{
			UIPopupUnitSort.SortMode = UnitSortMode.Level;
		}

		// InitUI must run before InitData, because LoadSortUnitListData ends in SetSortText, which
		// writes to ui_sort_name assigned in InitUI.
		InitUI();
		InitData();

		OnAwake();
	}

	/// <summary>
	/// Runs after Awake has built arrUnitList; LoadUnitList only narrows and displays that existing
	/// list.
	/// </summary>
	void Start()
	{
		OnStart();
		LoadUnitList();
	}

	/// <summary>
	/// Returns each grid cell's slot to the static pool and detaches it, so it is not destroyed
	/// along with this object; this is skipped while the application is quitting.
	/// </summary>
	public void OnDestroy()
	{
		if(!Singleton<AppManager>.IsApplicationQuitting)
		{
			for(int i = 0; i < ui_unit_grid.reuseCellList.Count; ++i)
			{
				UIUnitSlot.unitSlotPool.Release(ui_unit_grid.reuseCellList[i].GetComponent<UIUnitSlot>());
				ui_unit_grid.reuseCellList[i].transform.parent = null;
			}
		}
	}

	/// <summary>
	/// Child paths are fixed names under this transform. The sort button is wired up and then
	/// deactivated; the base OnStart passes it to the navigation bar's title call.
	/// </summary>
	void InitUI()
	{
		trans_root 		= transform;
		trans_top 		= trans_root.FindChild("ui_top");
		trans_bottom 	= trans_root.FindChild("ui_bottom");

		ui_unit_amount	= trans_bottom.FindChild("ui_unit_amount").gameObject;
		ui_amount     	= trans_bottom.FindChild("ui_unit_amount/amount").GetComponent<UILabel>();
        ui_amount_max   = trans_bottom.FindChild("ui_unit_amount/amount_max").GetComponent<UILabel>();

		ui_unit_scroll	= trans_root.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
		ui_unit_grid	= trans_root.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		ui_scroll_collider = trans_root.FindChild("ui_list/ui_scroll_drag").GetComponent<BoxCollider2D>();

		btn_sort        = trans_root.FindChild("btn_sort");
		FGEventListener.Get(btn_sort.gameObject).onClick = OnClickButtonSort;
		ui_sort_name    = btn_sort.FindChild("name").GetComponent<UILabel>();
		btn_sort.gameObject.SetActive(false);
	}

	void InitData()
	{
		dataManager       = Singleton<DataManager>.Instance;
		prefabUnitSlot    = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

		// Builds the list during Awake so it is ready when Start calls LoadUnitList.
		LoadSortUnitListData();
	}

	protected void ClearUnitList()
	{
		ui_unit_grid.ClearGrid();
	}

	protected virtual void RefreshUnitList()
	{
		ui_unit_grid.ReFresh();
	}

	/// <summary>
	/// Each layer mode keeps only Normal units, then drops the units that cannot go through that
	/// screen's action. For example, with 10 units of which 4 are Normal and 1 of those has
	/// evolution_id 0, the evolution list shows 3. Other modes keep the list as built. The filters
	/// are repeatable, so calling this again without rebuilding gives the same list.
	/// </summary>
	protected virtual void LoadUnitList()
	{
		switch(UIGlobalNavigation.Instance.currentLayer.gnbLayerMode)
		{
		case GNBLayerMode.Unit_MutationList:
			MaterialUnitRemove();
			UnMutationUnitRemove();
			break;

		case GNBLayerMode.Unit_OverLevelList:
			MaterialUnitRemove();
			UnOverLevelUnitRemove();
			break;

		case GNBLayerMode.Unit_EvolutionList:
			MaterialUnitRemove();
			UnEvolutionUnitRemove();
			break;
			
		case GNBLayerMode.Unit_UpgradeList:
			MaterialUnitRemove();
			break;
		}

		// The amount label shows the filtered count, not the total owned, against the inventory
		// maximum.
		SetUnitAmount(arrUnitList.Count,	(int)Singleton<AppManager>.Instance.userInfo.unit_inventory_max);
		ui_unit_grid.InitGrid(arrUnitList.Count, OnMakeReuseCellUnitSlot);
	}

	protected void MaterialUnitRemove()
	{
		arrUnitList = arrUnitList.Where(a => a.char_type == CharacterType.Normal).ToList();
	}

	protected void UnEvolutionUnitRemove()
	{
		arrUnitList = arrUnitList.Where(a => a.Origin.evolution_id != 0).ToList();
	}

	protected void UnMutationUnitRemove()
	{
		arrUnitList = arrUnitList.Where(a => a.mutation_id != 0).ToList();
	}

	protected void UnOverLevelUnitRemove()
	{
		// Keeps units whose level_upgrade differs from GetUpgradeLevelCountMax().
		arrUnitList = arrUnitList.Where(a => a.GetUpgradeLevelCountMax() != a.level_upgrade).ToList();
	}

	/// <summary>
	/// A null reuseCell means the grid has no cell to recycle, so a slot is taken from the shared
	/// pool and given a UIDragScrollView if it lacks one, letting drags on the slot scroll the
	/// list.
	/// </summary>
	protected UIUnitSlot GetUnitSlot(GameObject reuseCell)
	{
		UIUnitSlot cell;
		if(reuseCell == null)
		{
			cell = UIUnitSlot.unitSlotPool.Get();
			if(cell.GetComponent<UIDragScrollView>() == null)
				cell.gameObject.AddComponent<UIDragScrollView>();
		}
		else
		{
			cell = reuseCell.GetComponent<UIUnitSlot>();
		}

		return cell;
	}

	/// <summary>
	/// Grid callback: index is a position in arrUnitList and must be below the count passed to
	/// InitGrid. Every field is set on each call because a recycled cell still holds the previous
	/// unit's state.
	/// </summary>
	protected virtual GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		var cell         = GetUnitSlot(reuseCell);
		cell.onClick     = OnClickUnitSlot;
		cell.onLongClick = OnLongClickUnitSlot;
		cell.sortInfoType= UIPopupUnitSort.SortMode;
		cell.showNewIcon = arrUnitList[index].IsNewUserCharacter();
		cell.showUnLockIcon = arrUnitList[index].UserUnit.ishold;
		cell.SetUserCharacter(arrUnitList[index], true);

		return cell.gameObject;
	}

	/// <summary>
	/// Resizes the panel's clip region to width by height. For example, a 600x400 clip resized to
	/// 500x300 gives padding 100,100: ui_list moves by +50,+50 and the grid contents move by
	/// -50,-50, so the contents do not follow the shifted panel.
	/// </summary>
	protected void SetReSizeScroll(int width, int height)
	{
		UIPanel scroll_view = ui_unit_scroll.GetComponent<UIPanel>();
		
		Vector4 per = scroll_view.baseClipRegion;
		float foregroundPadding_width = per.z - width;
		float foregroundPadding_height = per.w - height;
		per.z = width;
		per.w = height;
		scroll_view.baseClipRegion = per;
		
		trans_root.FindChild("ui_list").localPosition += new Vector3(foregroundPadding_width * 0.5f, foregroundPadding_height * 0.5f);
		ui_unit_grid.transform.localPosition -=  new Vector3(foregroundPadding_width * 0.5f, foregroundPadding_height * 0.5f);
		// The drag collider is matched to the new clip center and size so drags register over the
		// whole visible area.
		ui_scroll_collider.offset = new Vector2(per.x, per.y);
		ui_scroll_collider.size = new Vector2(per.z, per.w);

		if(ui_unit_grid.onProgressBar != null)
		{
			Transform trans = ui_unit_grid.onProgressBar.transform;
			// The progress bar is re-centred at y 0, and both of its widgets take the clip height
			// as their width.
			ui_unit_grid.onProgressBar.transform.localPosition = new Vector3(trans.localPosition.x, 0);
			ui_unit_grid.onProgressBar.backgroundWidget.width = height;
			ui_unit_grid.onProgressBar.foregroundWidget.width = height;
		}
	}
	
	protected void SetEnableAmount(bool enabled)
	{
		ui_unit_amount.SetActive(enabled);
	}

	protected void SetUnitAmount(int currentUnit, int maxUnit)
	{
		// For 37 units and a cap of 200, the labels read "37" and "/200".
		ui_amount.text     = string.Format("{0}", currentUnit);
		ui_amount_max.text = string.Format("/{0}", maxUnit);
	}

	public void SetScrollPosition(float scroll)
	{
		ui_unit_grid.SetProgress(scroll);
	}

	public float GetScrollPosition()
	{
		return ui_unit_grid.GetProgress();
	}

	/// <summary>
	/// The popup edits the static sort settings directly, so all seven are captured first to
	/// compare against when the popup reports back.
	/// </summary>
	void OnClickButtonSort()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		UIPopupUnitSort popup = (UIPopupUnitSort)UIPopupBase.Push("ui_popup_unit_sort");
		// Temporary save SortElement, SortGrade, SortMode
		UnitSortElement prevSortElement = UIPopupUnitSort.SortElementBitMask;
		UnitSortGrade   prevSortGrade   = UIPopupUnitSort.SortGradeBitMask;
		UnitSortMode	prevSortMode    = UIPopupUnitSort.SortMode;
		UnitSortBy      prevSortBy      = UIPopupUnitSort.SortBy;

		bool prev_is_hold = UIPopupUnitSort.IS_HOID;
		bool prev_is_setting = UIPopupUnitSort.IS_SETTING_UNIT;
		bool prev_is_material = UIPopupUnitSort.IS_MATERIAL;

		popup.onPopupMessage = (popupBase) => 
		{
			// On Cancel, only the mode, direction and both bitmasks are written back.
			if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupUnitSort.SortElementBitMask = prevSortElement;
				UIPopupUnitSort.SortGradeBitMask = prevSortGrade;
				UIPopupUnitSort.SortMode = prevSortMode;
				UIPopupUnitSort.SortBy = prevSortBy;
			}
			else
			{
				// Reload only when a sort condition has changed
				if(prevSortMode != UIPopupUnitSort.SortMode ||
				   prevSortElement != UIPopupUnitSort.SortElementBitMask ||
				   prevSortGrade != UIPopupUnitSort.SortGradeBitMask ||
				   prevSortBy != UIPopupUnitSort.SortBy ||
				   prev_is_hold != UIPopupUnitSort.IS_HOID ||
				   prev_is_setting != UIPopupUnitSort.IS_SETTING_UNIT ||
				   prev_is_material != UIPopupUnitSort.IS_MATERIAL)
				{
					// Final Sort
					LoadSortUnitListData();
					// Order matters: LoadSortUnitListData rebuilds the full list, then
					// LoadUnitList applies the layer-mode narrowing and resets the grid.
					LoadUnitList();
				}
			}

			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Level and any mode without a case fall to the default label; No uses a literal label instead
	/// of a text key.
	/// </summary>
	protected virtual void SetSortText()
	{
		string text;
		switch(UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.HP:
			text = dataManager.GetGameText("text_hp");
			break;

		case UnitSortMode.Attack:
			text = dataManager.GetGameText("text_attack");
			break;

		case UnitSortMode.Speed:
			text = dataManager.GetGameText("text_speed");
			break;

		case UnitSortMode.Awake:
			text = dataManager.GetGameText("text_wakeup");
			break;

		case UnitSortMode.Acquire:
			text = dataManager.GetGameText("text_acquire");
			break;

		case UnitSortMode.No:
			text = "No.";
			break;

		case UnitSortMode.Element:
			text = dataManager.GetGameText("text_element");
			break;

		case UnitSortMode.Grade:
			text = dataManager.GetGameText("text_grade");
			break;

		case UnitSortMode.Lucky:
			text = dataManager.GetGameText("text_lucky");
			break;

		case UnitSortMode.Mutation:
			text = dataManager.GetGameText("mutation");
			break;
			
		case UnitSortMode.Team:
			text = dataManager.GetGameText("text_team");
			break;

		case UnitSortMode.Class:
			text = dataManager.GetGameText("unit_class");
			break;

		case UnitSortMode.AttackType:
			text = dataManager.GetGameText("text_attack_type");
			break;

		default:
			text = dataManager.GetGameText("text_level");
			break;
		}

		ui_sort_name.text = text;
	}

	/// <summary>
	/// If the ALL bit is set or all five element flags are set, the input list itself is returned.
	/// Otherwise a new list is built in the order fire, water, tree, light, dark, keeping the input
	/// order within each element. For example, FIRE|DARK gives the fire units followed by the dark
	/// units, and a mask with no element bits gives an empty list.
	/// </summary>
	public static List<UserCharacter> GetFilterElementList(List<UserCharacter> unitList, UnitSortElement sortElement)
	{
		const UnitSortElement elementAll = UnitSortElement.FIRE 
									 | UnitSortElement.WATER 
									 | UnitSortElement.TREE 
									 | UnitSortElement.LIGHT 
									 | UnitSortElement.DARK;

		if((sortElement & UnitSortElement.ALL) != UnitSortElement.ALL && sortElement != elementAll)
		{
			List<UserCharacter> list = new List<UserCharacter>();

			if((sortElement & UnitSortElement.FIRE) == UnitSortElement.FIRE)
			{
				list.AddRange(unitList.Where(a => a.property == CharacterElement.FIRE));
			}
			if((sortElement & UnitSortElement.WATER) == UnitSortElement.WATER)
			{
				list.AddRange(unitList.Where(a => a.property == CharacterElement.WATER));
			}
			if((sortElement & UnitSortElement.TREE) == UnitSortElement.TREE)
			{
				list.AddRange(unitList.Where(a => a.property == CharacterElement.TREE));
			}
			if((sortElement & UnitSortElement.LIGHT) == UnitSortElement.LIGHT)
			{
				list.AddRange(unitList.Where(a => a.property == CharacterElement.LIGHT));
			}
			if((sortElement & UnitSortElement.DARK) == UnitSortElement.DARK)
			{
				list.AddRange(unitList.Where(a => a.property == CharacterElement.DARK));
			}

			return list;
		}
		
		return unitList;
	}

	/// <summary>
	/// Same pattern over N, R, SR and SSR, but units are taken from the arrUnitList field rather
	/// than the unitList parameter; LoadSortUnitListData passes that same list as unitList.
	/// </summary>
	protected List<UserCharacter> GetFilterGradeList(List<UserCharacter> unitList, UnitSortGrade sortElement)
	{
		const UnitSortGrade filterAll = UnitSortGrade.N 
										 | UnitSortGrade.R 
										 | UnitSortGrade.SR 
										 | UnitSortGrade.SSR;
		
		if((sortElement & UnitSortGrade.ALL) != UnitSortGrade.ALL && sortElement != filterAll)
		{
			List<UserCharacter> list = new List<UserCharacter>();
			
			if((sortElement & UnitSortGrade.N) == UnitSortGrade.N)
			{
				list.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.N));
			}
			if((sortElement & UnitSortGrade.R) == UnitSortGrade.R)
			{
				list.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.R));
			}
			if((sortElement & UnitSortGrade.SR) == UnitSortGrade.SR)
			{
				list.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.SR));
			}
			if((sortElement & UnitSortGrade.SSR) == UnitSortGrade.SSR)
			{
				list.AddRange(arrUnitList.Where(a => a.grade == CharacterGrade.SSR));
			}

			return list;
		}
		
		return unitList;
	}



	/// <summary>
	/// Any direction other than Ascending sorts descending. OrderBy is stable, so ties keep the
	/// incoming order, which is index-descending within the type groups. Speed sorts by
	/// attackDistance. Modes without a branch, such as Awake, Mutation and Team, return the empty
	/// starting list.
	/// </summary>
	protected List<UserCharacter> GetSortUnitList(List<UserCharacter> unitList, UnitSortMode sortMode)
	{
		List<UserCharacter> list = new List<UserCharacter>();

		if(UIPopupUnitSort.SortBy == UnitSortBy.Ascending)
		{
			if(sortMode == UnitSortMode.HP)
			{
				list = unitList.OrderBy(a => a.hp).ToList();
			}
			if(sortMode == UnitSortMode.Attack)
			{
				list = unitList.OrderBy(a => a.attack).ToList();
			}
			if(sortMode == UnitSortMode.Speed)
			{
				list = unitList.OrderBy(a => a.attackDistance).ToList();
			}
			if(sortMode == UnitSortMode.Level)
			{
				list = unitList.OrderBy(a => a.level).ToList();
			}
			if(sortMode == UnitSortMode.Grade)
			{
				list = unitList.OrderBy(a => a.grade).ToList();
			}
			if(sortMode == UnitSortMode.Element)
			{
				list = unitList.OrderBy(a => a.property).ToList();
			}
			if(sortMode == UnitSortMode.Acquire)
			{
				list = unitList.OrderBy(a => a.UserUnit.unit_oid).ToList();
			}
			if(sortMode == UnitSortMode.Lucky)
			{
				list = unitList.OrderBy(a => a.luck_point).ToList();
			}
			if(sortMode == UnitSortMode.AttackType)
			{
				list = unitList.OrderBy(a => a.attackType).ToList();
			}
			if(sortMode == UnitSortMode.Class)
			{
				list = unitList.OrderBy(a => a.job).ToList();
			}
			if(sortMode == UnitSortMode.No)
			{
				list = unitList.OrderBy(a => a.index).ToList();
			}
		}
		else
		{
			if(sortMode == UnitSortMode.HP)
			{
				list = unitList.OrderByDescending(a => a.hp).ToList();
			}
			if(sortMode == UnitSortMode.Attack)
			{
				list = unitList.OrderByDescending(a => a.attack).ToList();
			}
			if(sortMode == UnitSortMode.Speed)
			{
				list = unitList.OrderByDescending(a => a.attackDistance).ToList();
			}
			if(sortMode == UnitSortMode.Level)
			{
				list = unitList.OrderByDescending(a => a.level).ToList();
			}
			if(sortMode == UnitSortMode.Grade)
			{
				list = unitList.OrderByDescending(a => a.grade).ToList();
			}
			if(sortMode == UnitSortMode.Element)
			{
				list = unitList.OrderByDescending(a => a.property).ToList();
			}
			if(sortMode == UnitSortMode.Acquire)
			{
				list = unitList.OrderByDescending(a => a.UserUnit.unit_oid).ToList();
			}
			if(sortMode == UnitSortMode.Lucky)
			{
				list = unitList.OrderByDescending(a => a.luck_point).ToList();
			}
			if(sortMode == UnitSortMode.AttackType)
			{
				list = unitList.OrderByDescending(a => a.attackType).ToList();
			}
			if(sortMode == UnitSortMode.Class)
			{
				list = unitList.OrderByDescending(a => a.job).ToList();
			}
			if(sortMode == UnitSortMode.No)
			{
				list = unitList.OrderByDescending(a => a.index).ToList();
			}
		}

		return list;
	}

	/// <summary>
	/// Keeps only units whose UserUnit.ishold is true, in their current order.
	/// </summary>
	protected List<UserCharacter> GetSortHoldUnit(List<UserCharacter> unitList)
	{
		List<UserCharacter> list = new List<UserCharacter>();

		list.AddRange(unitList.Where(a => a.UserUnit.ishold == true).ToList());

		return list;
	}

	/// <summary>
	/// Keeps only units for which hasBattleTeam() is true.
	/// </summary>
	protected List<UserCharacter> GetSortSettingUnit(List<UserCharacter> unitList)
	{
		List<UserCharacter> list = new List<UserCharacter>();
		
		list.AddRange(unitList.Where(a => a.hasBattleTeam() == true).ToList());
		
		return list;
	}

	/// <summary>
	/// Keeps only units whose char_type is Normal.
	/// </summary>
	protected List<UserCharacter> GetSortMaterialUnit(List<UserCharacter> unitList)
	{
		List<UserCharacter> list = new List<UserCharacter>();
		
		list.AddRange(unitList.Where(a => a.char_type == CharacterType.Normal).ToList());
		
		return list;
	}

	/// <summary>
	/// Clears and rebuilds arrUnitList from the data manager, newest index first. Normal, Boost and
	/// Material units are appended in that order, and any other char_type is dropped. The element
	/// filter, grade filter, sort and optional toggles then run in sequence, each one narrowing the
	/// previous result.
	/// </summary>
	protected void LoadSortUnitListData()
	{
		arrUnitList.Clear();
		var srcUnitList = dataManager.GetUserCharacterList().OrderByDescending(a => a.index).ToList();
		arrUnitList.AddRange(srcUnitList.Where(a => a.char_type == CharacterType.Normal));
		arrUnitList.AddRange(srcUnitList.Where(a => a.char_type == CharacterType.Boost));
		arrUnitList.AddRange(srcUnitList.Where(a => a.char_type == CharacterType.Material));

		// Filter (Property, Grade)
		arrUnitList = GetFilterElementList(arrUnitList, UIPopupUnitSort.SortElementBitMask);
		arrUnitList = GetFilterGradeList(arrUnitList, UIPopupUnitSort.SortGradeBitMask);

		// Sort
		arrUnitList = GetSortUnitList(arrUnitList, UIPopupUnitSort.SortMode);

		// Hold Unit
		if(UIPopupUnitSort.IS_HOID)
		{
			arrUnitList = GetSortHoldUnit(arrUnitList);
		}
		// Setting Unit
		if(UIPopupUnitSort.IS_SETTING_UNIT)
		{
			arrUnitList = GetSortSettingUnit(arrUnitList);
		}
		// Material Unit
		if(UIPopupUnitSort.IS_MATERIAL)
		{
			arrUnitList = GetSortMaterialUnit(arrUnitList);
		}

		// Updates the sort button's label to match the mode the list was just built with.
		SetSortText();
	}

	/// <summary>
	/// Clearing showNewIcon updates the tapped slot at once; OnPopupUnitDetail records the unit as
	/// read in the data manager.
	/// </summary>
	protected virtual void OnClickUnitSlot(UIUnitSlot item)
	{
		item.showNewIcon = false;
		OnPopupUnitDetail(item.userCharacter);
	}

	/// <summary>
	/// A long press does the same thing as a click.
	/// </summary>
	protected virtual void OnLongClickUnitSlot(UIUnitSlot item)
	{
		item.showNewIcon = false;
		OnPopupUnitDetail(item.userCharacter);
	}
	
    /// <summary>
    /// The touch sound plays even when userCharacter is null, before the early return.
    /// </summary>
    public void OnPopupUnitDetail(UserCharacter userCharacter)
    {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

        if (userCharacter == null)
            return;


		// Marks the unit's new flag as read before the popup opens, so the later grid refresh
		// draws the slot without it.
		dataManager.ReadNewUnitData(userCharacter.uid);

        UIPopupUnitDetail popup = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
        popup.SetButtonType(UIPopupButtonType.Ok);
		popup.BGAlpha		 = 1f;
        popup.userCharacter  = userCharacter;
        popup.ShowBtnLock   	= true;

        // Closing the detail popup refreshes the grid so its slots are redrawn after any change
        // made in the popup.
        popup.onPopupMessage = (popupBase) =>
        {
            RefreshUnitList();
            UIPopupBase.Pop(popupBase);
        };
    }
}
