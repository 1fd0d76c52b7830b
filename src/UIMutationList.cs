/*
 * A unit list used to pick a unit for mutation: it titles the screen with the sort button
 * attached, binds recycled cells to unit data, and on tap opens the mutation choice layer with
 * that unit as base.
 */
using UnityEngine;

public class UIMutationList : UIUnitList
{

	protected override void OnStart()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("mutation_unit", GNBTitleType.SubTitle,
		                                            btn_sort, new Vector3(-90,0), -1);

		UnMutationUnitRemove ();
	}
	/// <summary>
	/// Cells are recycled, so callbacks, sort info and icon flags are all reassigned for this row's
	/// unit each time.
	/// </summary>
	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		UIUnitSlot item = GetUnitSlot(reuseCell);

		item.onClick		= this.OnClickUnitSlot;	

		item.onLongClick= this.OnLongClickUnitSlot;					
		item.sortInfoType = UIPopupUnitSort.SortMode;
		item.SetUserCharacter(UnitListData[index], true);

		item.showTeamMember = item.userCharacter.hasBattleTeam ();
		item.showUnLockIcon = item.userCharacter.UserUnit.ishold;

		
		return item.gameObject;
	}
	protected override void OnClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		UIMutationChoice mutationChoice = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MutationChoice) as UIMutationChoice;
		mutationChoice.SetBaseUnit(item.userCharacter);
		
	}

}
