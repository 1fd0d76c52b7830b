/*
 * Shows a scrolling list of slots, one for each ExCharacterData the data manager returns, each
 * wrapped in a new UserCharacter. OnAwake loads the slot prefab and finds the scroll view and the
 * reusable grid. OnStart fills arrUnitList and passes its count to the grid, which calls
 * OnMakeReuseCellUnitSlot to create or refill a cell for each index it shows. A long press opens a
 * unit detail popup for that slot's character, a plain click does nothing further, and the cancel
 * button closes the popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIPopupEditorUnitList : UIPopupBase
{
    protected GameObject prefabUnitSlot;
    UIScrollView ui_unit_scroll;
    UIGridReuse ui_unit_grid;

    List<UserCharacter> arrUnitList = new List<UserCharacter>();

    protected DataManager dataManager;

	protected override void OnAwake()
	{
        dataManager = Singleton<DataManager>.Instance;
        prefabUnitSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");

        Transform trans = transform;
        ui_unit_scroll = trans.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
        ui_unit_grid = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

        FGEventListener.Get(trans.FindChild("btn_pop_cancel").gameObject).onClick = OnClickBtnCancel;
	}

    static PopupMessage bdp;

    protected override void OnStart()
    {
        LoadUnitList();
    }

    private void LoadUnitList()
    {
        // Clearing first keeps a repeated load from appending duplicates, which would leave the
        // list out of step with the count given to the grid.
        arrUnitList.Clear();

        List<ExCharacterData> exDatas = dataManager.GetExCharacterList();
        for (int i = 0; i < exDatas.Count; i++)
        {
            arrUnitList.Add(new UserCharacter(exDatas[i]));
        }

        ui_unit_grid.InitGrid(arrUnitList.Count, OnMakeReuseCellUnitSlot);
    }

    /// <summary>
    /// A null reuseCell means the grid has no spare cell, so a new one is made from the prefab with
    /// drag-scroll support. Otherwise the existing cell's click handlers and character are
    /// overwritten for the new index.
    /// </summary>
    protected virtual GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
    {
        if (reuseCell == null)
        {
            reuseCell = GameObject.Instantiate(prefabUnitSlot) as GameObject;
            reuseCell.AddComponent<UIDragScrollView>();
        }

        UIUnitSlot item = reuseCell.GetComponent<UIUnitSlot>();
        item.onClick = OnClickUnitSlot;
        item.onLongClick = OnLongClickUnitSlot;
        item.infoType = UIUnitSlot.InfoType.None;

        item.SetUserCharacter(arrUnitList[index], true);

        return reuseCell;
    }
    

    void OnClickUnitSlot(UIUnitSlot item) 
    {
        if (item.userCharacter == null)
        {
            return;
        }
    }

    void OnLongClickUnitSlot(UIUnitSlot item)
    {
        UIPopupUnitDetail popup = UIPopupUnitDetail.Push("ui_popup_unit_detail") as UIPopupUnitDetail;
        popup.SetButtonType(UIPopupButtonType.Ok);
        popup.userCharacter = item.userCharacter;
        // The detail popup pops only itself when its message fires, and this list stays open
        // underneath.
        popup.onPopupMessage = (popupBase) => { UIPopupBase.Pop(popupBase); };
    }


    void OnClickBtnCancel()
    {
        OnPopupCancel();
    }
}
