/*
 * Unit-selection list for the upgrade screen. Each reused cell is filled from UnitListData, and
 * units whose limit type carries NO_TRAINING are shown selected, inactive and with a ban icon.
 * Tapping an enabled unit opens the upgrade layer, first asking for confirmation when the unit is
 * at a level or lucky-point cap. The material array given to SetMaterialUnit is handed to the
 * upgrade layer along with the chosen unit.
 */
using UnityEngine;


public class UIUpgradeList : UIUnitList
{
	UserCharacter[] matUnitList;
	
	protected override void OnStart()
	{
		// GNB
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3(-90, 0), -1);
		
		MaterialUnitRemove();
	}

	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{	
		UIUnitSlot item = GetUnitSlot(reuseCell);

		item.onClick = OnClickUnitSlot;
		item.onLongClick = OnLongClickUnitSlot;
		
		item.sortInfoType = UIPopupUnitSort.SortMode;
		item.SetUserCharacter(UnitListData[index], true);
		
		item.showBanIcon = false;
		
		// Bitwise test of the NO_TRAINING flag; marking these slots selected also makes
		// OnClickUnitSlot ignore them.
		if ((item.userCharacter.Origin.limitType & CharacterLimitType.NO_TRAINING) > 0)
		{
			item.isSelected = true;
			item.isActived = false;
			
			item.showBanIcon = true;
		}
		else
		{
			item.isSelected = false;
			item.isActived = true;
		}
		
		if(item.userCharacter.UserUnit.ishold) item.showUnLockIcon = true;
		else item.showUnLockIcon=false;
		
		//배틀에 설정되어있는 유닛인지 체크하는부분 추가.
		if(item.userCharacter.hasBattleTeam()){
			item.showTeamMember = true;
		}else{
			item.showTeamMember = false;
		}
		
		return item.gameObject;
	}

	protected override void OnClickUnitSlot(UIUnitSlot item)
	{
		// Selected slots, including every NO_TRAINING unit, return before the touch sound plays.
		if (item.isSelected == true) return;
		
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		string message = string.Empty;
		
		// GetUnitMaxLevel is checked before IsMaxLevel, and each branch picks its lucky-point
		// variant; with no cap the message stays empty and the upgrade opens at once.
		if (item.userCharacter.GetUnitMaxLevel() == true)
		{
			if (item.userCharacter.IsMaxLuckyPoint() == true)
			{
				message = GameTextManager.GetGameText("select_max_lv_luck_unit");
			}
			else
			{
				message = GameTextManager.GetGameText("select_maxlv_unit");
			}
		}
		else if (item.userCharacter.IsMaxLevel() == true)
		{
			if (item.userCharacter.IsMaxLuckyPoint() == true)
			{
				message = GameTextManager.GetGameText("select_limitlv_luck_unit");
			}
			else
			{
				message = GameTextManager.GetGameText("select_limitlv_unit");
			}
		}
		else if (item.userCharacter.IsMaxLuckyPoint() == true)
		{
			message = GameTextManager.GetGameText("select_maxluck_unit");
		}
		
		if (message != string.Empty)
		{
			UIPopupBase popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
			popupBase.PopupText = message;
			// Only Ok opens the upgrade layer; the popup is popped either way.
			popupBase.onPopupMessage = (popupMessageBase) =>
			{
				if (popupMessageBase.popupParam.msg == UIPopupMsg.Ok)
				{
					var unitUpgrade = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Upgrade) as UIUpgradeUnit;
					// matUnitList is whatever SetMaterialUnit last stored, and is null until it is
					// called.
					unitUpgrade.SetUpgradeUnit(item.userCharacter, matUnitList, 0f);
				}
				UIPopupBase.Pop(popupMessageBase);
			};
		}
		else
		{
			var unitUpgrade = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Upgrade) as UIUpgradeUnit;
			unitUpgrade.SetUpgradeUnit(item.userCharacter, matUnitList, 0f);
		}
	}
	
	public void SetMaterialUnit(UserCharacter[] matList)
	{
		// Keeps the array reference itself, so later changes to the caller's array are seen here.
		matUnitList = matList;
	}
}
