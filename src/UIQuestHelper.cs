/*
 * Shows the helpers to pick a friend's unit from before a quest, using a reusing grid that asks
 * for cells on demand. When DataManager already holds at least 10 helpers, the list is drawn in
 * Awake. Otherwise it is fetched from the server after the layer's first fade finishes. Cells come
 * from a hidden cache container or the ui_helper_unit prefab. Tapping one stores the friend's
 * character and opens the team layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIQuestHelper : UIGNBLayer {
	private GameObject prefabHelperUnit;
	private Transform transUnitCache;
	private UIScrollView ui_scroll;
	private UIGridReuse ui_grid;
	private ApiManager apiManager;

	private List<ApiUserFriend> userHelperList;

	/// <summary>
	/// Set at the end of the first fade callback, so later fades never fetch again.
	/// </summary>
	private bool is_load_list = false;

	private void Awake() {
		apiManager = Singleton<ApiManager>.Instance;

		Transform transMain = transform;
		ui_scroll = transMain.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
		ui_grid = transMain.FindChild("ui_list/ui_scroll/ui_grid").GetComponent<UIGridReuse>();
		transUnitCache = transMain.FindChild("ui_list/ui_unit_cache");
		transUnitCache.gameObject.SetActive(false);

		ui_grid.ClearGrid();

		userHelperList = Singleton<DataManager>.Instance.GetUserHelperList();
		// Ten or more cached helpers are enough to show without asking the server.
		if (userHelperList != null && userHelperList.Count >= 10) {
			LoadScrollList();
		}
	}

	public override LayerBGType GetLayerBGType() {
		return LayerBGType.BG_Quest;
	}

	public override void OnGNBFadeMode(GNBFadeMode fadeMode, float delay, System.Action onFinished) {
		// The fetch waits for the base fade to finish, and onFinished runs before is_load_list is
		// set.
		base.OnGNBFadeMode(fadeMode, delay, () => {
			if (!is_load_list) {
				if (userHelperList == null || userHelperList.Count < 10) {
					LoadUserHelperList();
				}
			}
			if (onFinished != null) {
				onFinished();
			}

			is_load_list = true;
		});
	}

	private void Start() {
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_helper_select", GNBTitleType.SubTitle);
	}

	/// <summary>
	/// On success the list is re-read from DataManager and drawn. On an HTTP or API error it is
	/// retried only in tutorial mode, with no limit on attempts. An API error first shows an error
	/// popup and retries from that popup's callback. Outside tutorial mode the list stays
	/// unchanged.
	/// </summary>
	private void LoadUserHelperList() {
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiGetUserHelperList((result) => {
			apiManager.ShowProgress = false;

			if (result.isSuccess) {
				userHelperList = Singleton<DataManager>.Instance.GetUserHelperList();
				LoadScrollList();
				return;
			}
			if (result.isHttpStatusError) {
				if (Singleton<DataManager>.Instance.IsTutorialMode) {
					//チュートリアル中は処理を繰り返しリトライ
					LoadUserHelperList();
				}
				return;
			}
			if (result.isApiError) {
				apiManager.ShowApiErrorPopup(result, popupBase => {
					if (Singleton<DataManager>.Instance.IsTutorialMode) {
						//チュートリアル中は処理を繰り返しリトライ
						LoadUserHelperList();
					}
				});
				return;
			}
		}));
	}

	private void LoadScrollList() {
		userHelperList.Sort(CompareHelper);
		ui_grid.InitGrid(userHelperList.Count, OnMakeReuseCell);
	}

	/// <summary>
	/// Puts friends whose status is Complete before all others. List.Sort is not stable, so order
	/// within each group is not kept.
	/// </summary>
	private int CompareHelper(ApiUserFriend x, ApiUserFriend y) {
		int xStatus = (x.status == FriendStatus.Complete) ? 1 : 0;
		int yStatus = (y.status == FriendStatus.Complete) ? 1 : 0;

		// 降順
		return yStatus.CompareTo(xStatus);
	}

	/// <summary>
	/// The grid passes a null cell when it needs a new one. The first cached child is used if
	/// present; otherwise the prefab is loaded once and instantiated. In every case the cell is
	/// rebound to the helper at index.
	/// </summary>
	private GameObject OnMakeReuseCell(GameObject reuseCell, int index) {
		if (reuseCell == null) {
			if (transUnitCache.childCount > 0) {
				reuseCell = transUnitCache.GetChild(0).gameObject;
			} else {
				if (prefabHelperUnit == null) {
					prefabHelperUnit = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_helper_unit");
				}
				reuseCell = GameObject.Instantiate(prefabHelperUnit);
			}
		}

		UIHelperUnit unit = reuseCell.GetComponent<UIHelperUnit>();
		unit.onClick = OnClickHelperUnit;
		unit.userFriend = userHelperList[index];
		return reuseCell;
	}

	private void OnClickHelperUnit(UIHelperUnit item) {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		//選択されたフレンドの設定
		item.userCharacter.UserUnit.user_oid = item.userFriend.friend_oid;
		Singleton<DataManager>.Instance.SetFriendCharacter(item.userCharacter);

		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Team);
	}
}
