/*
 * Runs a unit list in which tapping a unit opens the evolution upgrade screen with that unit as
 * its base. On start it sets a sub-title with a sort button and calls UnEvolutionUnitRemove. Each
 * reused cell is filled from UnitListData at its index, with the current sort mode, a team-member
 * marker and a hold icon.
 */
using UnityEngine;

public class UIEvolutionList : UIUnitList {

	protected override void OnStart() {
        UIGlobalNavigation.Instance.ShowGNBTitleKey( "title_unit_select", GNBTitleType.SubTitle, btn_sort, new Vector3( -90, 0 ), -1 );
        UnEvolutionUnitRemove();
	}

	protected override UnityEngine.GameObject OnMakeReuseCellUnitSlot( UnityEngine.GameObject reuseCell, int index ) {
        UIUnitSlot item = GetUnitSlot( reuseCell );
        item.onClick = OnClickUnitSlot;
        item.onLongClick = OnLongClickUnitSlot;
        item.sortInfoType = UIPopupUnitSort.SortMode;
        item.SetUserCharacter( UnitListData[index], true );
        item.showTeamMember = item.userCharacter.hasBattleTeam();
        item.showUnLockIcon = item.userCharacter.UserUnit.ishold;
        return item.gameObject;
	}

    protected override void OnClickUnitSlot( UIUnitSlot item ) {
        Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );
        // The cast expects the layer loaded for Unit_EvolutionUpgrade to be a UIEvolutionUpgrade.
        // Any other type throws InvalidCastException before SetBaseUnit runs.
        UIEvolutionUpgrade ui = ( UIEvolutionUpgrade )UIGlobalNavigation.Instance.GNBLayerLoad( GNBLayerMode.Unit_EvolutionUpgrade );
        ui.SetBaseUnit( item.userCharacter );
    }
}
