/*
 * Shows a scrollable list of multiplayer rooms fetched from the server and joins the room the user
 * taps. Awake caches the grid and managers and empties the list. Start puts the search button into
 * the title bar and makes the first request. Each successful response replaces the stored room
 * list and rebuilds the grid, which asks OnMakeReuseCell to fill cells by index. Leaving the layer
 * asks for confirmation when a game platform is set.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIMultiRoomList : UIGNBLayer
{
    GameObject prefab_item;
    UIScrollView ui_scroll;
    UIGridReuse ui_grid;
    Transform btn_search;

    ApiManager apiManager;
    DataManager dataManager;

    GamePlatform currentGamePlatform;
    /// <summary>
    /// Rooms from the last successful load; the grid's cell indices map into this list.
    /// </summary>
    List<ApiMultiRoomListInfo> mutilRoomListInfo;

    void Awake()
    {
        prefab_item = ResourceHelper.LoadPrefab("prefabs/GNBMulti/ui_roomlist_item");
        apiManager = Singleton<ApiManager>.Instance;
        dataManager = Singleton<DataManager>.Instance;

        currentGamePlatform = dataManager.multiRoomSetting.platform_type;

        Transform tr = transform;
        ui_scroll = tr.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
        ui_grid = tr.FindChild("ui_list/ui_scroll/ui_grid").GetComponent<UIGridReuse>();
        btn_search = tr.FindChild("btn_search");
        FGEventListener.Get(btn_search.gameObject).onClick = OnClickButtonSearch;
        // Hidden here; Start passes it to the title bar with an offset of -90 on x.
        btn_search.gameObject.SetActive(false);

        ClearRoomList();
    }
    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("title_multi_gamelist", GNBTitleType.SubTitle, btn_search, new Vector3(-90f, 0f));
        LoadApiDataList();
    }

    public override void OnGNBLayerChange(Action<bool> onComplete)
    {
        // When a platform is set, leaving needs confirmation. onComplete(true) lets the change go
        // ahead, and any other popup answer passes false.
        if (currentGamePlatform != GamePlatform.None)
        {
            var popup = UIPopupBase.Push("ui_popup_common_OkCancel");
            popup.PopupText = dataManager.GetGameText("multi_line_status_out");
            popup.onPopupMessage = popupBase =>
            {
                UIPopupBase.Pop(popup);
                if (popupBase.popupParam.msg == UIPopupMsg.OK)
                {
                    onComplete(true);
                }
                else
                {
                    onComplete(false);
                }
            };
        }
        else
        {
            onComplete(true);
        }
    }

    public override UIGNBLayer OnGNBLayerBack()
    {
        return base.OnGNBLayerBack();
    }

    void ClearRoomList()
    {
        ui_grid.ClearGrid();
    }

    void LoadApiDataList()
    {
        // The room request is filtered by the password number from the current room settings.
        int passwordNumber = dataManager.multiRoomSetting.GetPasswordNumber();

        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiMultiRoomList(passwordNumber, (result, dataList) =>
        {
            apiManager.ShowProgress = false;

            if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, null);
                return;
            }

            // Only a successful result replaces the list. Any other result without an API error
            // leaves the old rooms shown.
            if (result.isSuccess)
            {
                mutilRoomListInfo = dataList;
                LoadRoomList();
            }
        }));
    }

    void LoadRoomList()
    {
        ClearRoomList();

        if (mutilRoomListInfo != null)
            ui_grid.InitGrid(mutilRoomListInfo.Count, OnMakeReuseCell);
    }

    protected virtual GameObject OnMakeReuseCell(GameObject reuseCell, int index)
    {
        // A null cell means the grid needs a new one. A reused cell keeps its drag component and
        // is only rebound to the room at index.
        if (reuseCell == null)
        {
            reuseCell = GameObject.Instantiate(prefab_item);
            reuseCell.AddComponent<UIDragScrollView>();
        }
        UIRoomListItem roomListItem = reuseCell.GetComponent<UIRoomListItem>();
        roomListItem.onClick = OnClickRoomListItem;
        roomListItem.SetApiMultiRoomListInfo(mutilRoomListInfo[index]);
        return reuseCell;
    }

    void OnClickRoomListItem(UIRoomListItem item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        // Stage data is checked locally before joining, so a room with an unknown stage shows a
        // data error without any server call.
        ExStageData stageData = dataManager.GetStageDataById(item.multiRoomListInfo.stage_id);
        if (stageData == null)
        {
            Singleton<ApiManager>.Instance.ShowApiErrorPopup(-1, dataManager.GetGameText("error_data_msg"), popupBase =>
            {
            });
            return;
        }

        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiMultiRoomJoin(item.multiRoomListInfo.room_keyid, item.multiRoomListInfo.roompasswd, result =>
        {
            apiManager.ShowProgress = false;

            if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, null);
                return;
            }

            if (result.isSuccess)
            {
                // The joined room's stage becomes the selected stage before the waiting-room layer
                // loads.
                dataManager.SelectedStageId = item.multiRoomListInfo.stage_id;
                UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_RoomWaiting);
            }
        }));
    }

    void OnClickButtonSearch()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        LoadApiDataList();
    }
}
