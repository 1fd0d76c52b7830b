/*
 * Lets the player pick a unit for one slot of the current battle team. The team editor opens this
 * list and sets SelectTeamPosition, LastTeamIndex, IsModifyTeam and SavePosition on it. The setter
 * caches the unit already in that slot. A click either fills an empty slot straight away or, for
 * an occupied slot, first shows a comparison popup. After the team is changed, OnGNBLayerBack
 * hands the flags and scroll position back to whichever layer opened the list. OnGNBLayerChange
 * saves the team through the API only when the team index changed or IsModifyTeam is set.
 */
using UnityEngine;


public class UIUnitListTeamSet : UIUnitList
{
	private BattleTeam		currentBattleTeam = null;
	/// <summary>
	/// Unit currently in the slot being edited; null when that slot is empty.
	/// </summary>
	private UserCharacter	selectUnit = null;
	[SerializeField]
	private int				selectTeamPosition;
	public int				SelectTeamPosition
	{
		get { return selectTeamPosition; }
		// Dereferences currentBattleTeam, so OnAwake must have run first. The team is refetched
		// from DataManager only when one is already held.
		set
		{
			selectTeamPosition = value;
			if (currentBattleTeam != null)
				currentBattleTeam = dataManager.GetCurrentBattleTeam();
			selectUnit = currentBattleTeam.GetUserCharacter(selectTeamPosition);
		}
	}

	public int	LastTeamIndex { get; set; }
	public bool IsModifyTeam { get; set; }

	public float SavePosition { get; set; }

	/// <summary>
	/// Set in OnAwake; every other member that reads it runs after that.
	/// </summary>
	private DataManager		dataManager;
	private static PopupMessage	cachedPopupMessage;
	
	protected override void OnAwake()
	{
		dataManager = Singleton<DataManager>.Instance;
		currentBattleTeam = dataManager.GetCurrentBattleTeam();
	}

	protected override void OnStart()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f));
	}

	public override void OnGNBLayerChange(System.Action<bool> onComplete)
	{
		// Saves only when the player paged to another team than the one last saved, or edited a
		// slot. Otherwise it completes at once with success.
		if (this.LastTeamIndex != this.dataManager.currentBattleTeam || this.IsModifyTeam)
		{
			ApplyApiTeamSetting((is_success) =>
			{
				// Both values are reset whatever is_success is, and the result is then forwarded.
				this.IsModifyTeam = false;
				this.LastTeamIndex = this.dataManager.currentBattleTeam;
				onComplete(is_success);
			});
		}
		else
		{
			onComplete (true);
		}
	}

	/// <summary>
	/// The layer to return to depends on the mode this list was opened in. That layer gets back the
	/// team index, the edit flag and this list's scroll position. For UIUnitTeam, this lets its own
	/// OnGNBLayerChange later save the edits made here.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		if (gnbLayerMode == GNBLayerMode.Unit_Select)
		{
			UIUnitTeam unit_team = (UIUnitTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_Team);
			if (unit_team != null)
			{
				unit_team.LastTeamIndex = this.LastTeamIndex;
				unit_team.IsModifyTeam = this.IsModifyTeam;
				unit_team.SavePosition = this.GetScrollPosition();
			}
			
			return unit_team;
		}	
		else if (gnbLayerMode == GNBLayerMode.Quest_TeamSelect)
		{
			UIQuestTeam quest_team = (UIQuestTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Team);
			if (quest_team != null)
			{
				quest_team.LastTeamIndex = this.LastTeamIndex;
				quest_team.IsModifyTeam = this.IsModifyTeam;
				quest_team.SavePosition = this.GetScrollPosition();
			}
			return quest_team;
		}
		else if (gnbLayerMode == GNBLayerMode.Multi_TeamUnitSelect)
		{
			UIMultiSelectTeam multi_team = (UIMultiSelectTeam)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Multi_SelectTeam);
			if (multi_team != null)
			{
				multi_team.LastTeamIndex = this.LastTeamIndex;
				multi_team.IsModifyTeam = this.IsModifyTeam;
				multi_team.SavePosition = this.GetScrollPosition();
			}
			return multi_team;
		}

		// Any other mode falls back to the base class.
		return base.OnGNBLayerBack();
	}

	/// <summary>
	/// Starts the team upload as a coroutine with the progress indicator shown. onSuccess may be
	/// null. On an API error it reports false only once the error popup closes. Otherwise it
	/// reports the server's isSuccess.
	/// </summary>
	private void ApplyApiTeamSetting(System.Action<bool> onSuccess)
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		
		StartCoroutine( apiManager.ApiTeamSettingAll((result) =>
		{
			apiManager.ShowProgress = false;
			if (result.isApiError == true)
			{
				apiManager.ShowApiErrorPopup(result, (popupBase) =>
				{
					if (onSuccess != null) 
						onSuccess(false);
				});
				return;			
			}
			
			if (onSuccess != null) 
				onSuccess(result.isSuccess);

		}) );
	}

	protected override void LoadUnitList()
	{
		base.LoadUnitList();
		// A position of 0 means nothing was saved, so the base layout is kept.
		if( SavePosition != 0f ) SetScrollPosition(SavePosition);
	}

	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		// Cells are reused while scrolling, so every property is assigned again on each call.
		UIUnitSlot item = GetUnitSlot(reuseCell);
		item.onClick 		= OnClickUnitItem;
		item.onLongClick 	= OnLongClickUnitSlot;
		item.sortInfoType 	= UIPopupUnitSort.SortMode;
		item.SetUserCharacter(UnitListData[index], true);
		
		// Units marked NO_BATTLE, and the unit already in the edited slot, cannot be picked.
		if (item.userCharacter.IsLimitType(CharacterLimitType.NO_BATTLE))
		{
			item.isActived = false;
		}
		
		else
		{
			if (item.userCharacter == selectUnit)
				item.isActived = false;
			else
				item.isActived = true;
		}
		
		// Marks units that already belong to the current team, in any slot.
		item.showTeamMember = item.userCharacter.IsBattleTeamIndex(currentBattleTeam.TeamIndex);
		item.showUnLockIcon = item.userCharacter.UserUnit.ishold;
		return item.gameObject;
	}
	
	private void OnClickUnitItem(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// Clicking the unit already in the slot does nothing.
		if (item.userCharacter == selectUnit)
			return;

		// 팀에 들어가 있는 유닛 검사	
		if (currentBattleTeam.CheckSameUnit(selectTeamPosition, item.userCharacter))
		{
			UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
			popup.PopupTextKey = "text_same_unit";
			popup.onPopupMessage = (popupBase) =>
			{			
				UIPopupBase.Pop(popupBase);
			};
			
			return;
		}
				
		// Empty slot: no comparison is needed. If the unit sits in another slot of this team, it
		// moves here; because selectUnit is null, its old slot is emptied. The layer then goes
		// back at once.
		if (selectUnit == null)
		{
			IsModifyTeam = true;
			if (item.userCharacter.IsBattleTeamIndex(currentBattleTeam.TeamIndex))
			{
				int position = currentBattleTeam.GetTeamPosition(item.userCharacter);
				currentBattleTeam.SetUserCharacter(selectTeamPosition, null);
				currentBattleTeam.SetUserCharacter(position, selectUnit);
				currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
			}
			else
				currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
				
			OnGNBLayerBack();
			return;
		}

		// Occupied slot: the old and new units are compared in a popup. The change is applied only
		// on Ok.
		UIPopupUnitCompare unit_compare = (UIPopupUnitCompare)UIPopupBase.Push("ui_popup_unit_compare");
		unit_compare.SetUnitInfo(selectUnit, item.userCharacter);
		unit_compare.onPopupMessage = (popupBase) =>
		{			
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{				
				IsModifyTeam = true;
				// Swap: the clicked unit's old slot receives selectUnit, and the edited slot
				// receives the clicked unit. For example, with A in slot 0 being edited and B in
				// slot 2, clicking B gives slot 0 = B and slot 2 = A.
				if (item.userCharacter.IsBattleTeamIndex(currentBattleTeam.TeamIndex))
				{
					int position = currentBattleTeam.GetTeamPosition(item.userCharacter);
					currentBattleTeam.SetUserCharacter(selectTeamPosition, null);
					currentBattleTeam.SetUserCharacter(position, selectUnit);
					currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
				}
				else
					currentBattleTeam.SetUserCharacter(selectTeamPosition, item.userCharacter);
				
				OnGNBLayerBack();
			}
			
			UIPopupBase.Pop(popupBase);
		};		
	}

	/// <summary>
	/// Sums teamCost over slots 0 to 2, skipping empty slots and teamPosition. For example, costs
	/// 5, 7 and an empty slot with teamPosition 1 give 5.
	/// </summary>
	private int GetTeamCostExclusion(int teamPosition)
	{
		int teamCost = 0;
		for(int i = 0; i < 3; i++)
		{
			UserCharacter unitElement = currentBattleTeam.GetUserCharacter(i);
			if (unitElement == null)
				continue;
			
			if (i == teamPosition)
				continue;
		
			teamCost += unitElement.teamCost;
		}
		
		return teamCost;
	}
}
