/*
 * Unit list layer that filters the inherited list when it starts and, when a slot is tapped, opens
 * the over-level upgrade layer for that unit.
 */
using UnityEngine;

public class UIOverLevelList : UIUnitList
{
	public UIOverLevelList()
	{
		
	}

	protected override void OnStart()
	{
		// unit select
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_select",
			GNBTitleType.SubTitle,
			btn_sort, new Vector3(-90, +0), -1);

		// 메테리얼 유닛 표시 제거
		MaterialUnitRemove();

		// 초월이 가능한 유닛만
		UnOverLevelUnitRemove();
	}

	/// <summary>
	/// Fills a recycled cell for row index. A tap opens the upgrade and a long tap uses the
	/// inherited handler, while the team and lock icons follow the unit's state.
	/// </summary>
	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		UIUnitSlot item = GetUnitSlot(reuseCell);		
		item.onClick = OnClickOverLevelItem;
		item.onLongClick = OnLongClickUnitSlot;
		item.sortInfoType = UIPopupUnitSort.SortMode;
		item.SetUserCharacter(UnitListData[index], true);
		item.showTeamMember = item.userCharacter.hasBattleTeam();
		item.showUnLockIcon = item.userCharacter.UserUnit.ishold;
		return item.gameObject;
	}

	protected void OnClickOverLevelItem(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		
		UIOverLevelUpgrade list = (UIOverLevelUpgrade)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_OverLevelUpgrade);
		list.SetBaseUnit(item.userCharacter);
	}
}
