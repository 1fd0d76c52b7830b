/*
 * Builds the standard-mode quest screen, with a strip of unlocked acts that centers one act at a
 * time above a scroll list of the chosen act's unlocked chapters. Awake restores the last act,
 * chapter and stage selection for this mode from prefs into DataManager, wires the act strip, then
 * builds the act items. Centering an act, by swipe, arrow button or code, runs OnCenterActItem,
 * which saves the area id and rebuilds the chapter list and arrow visibility. Start can animate to
 * a newly unlocked act and, if a standard event dungeon has closed, refreshes event info before
 * rebuilding chapters. Tapping a chapter stores it and opens the stage layer.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIQuestAct : UIGNBLayer {
	private GameObject prefab_act_item;
	private GameObject prefab_chapter_item;
	private GameObject btn_mode;

	private UIScrollView ui_act_scroll;
	private UIGrid ui_act_grid;
	private UICenterOnChild ui_act_center;
	private UIButton btn_left;
	private UIButton btn_right;

	private UIScrollView ui_chapter_scroll;
	private UIGrid ui_chapter_grid;

	private DataManager dataManager;

	/// <summary>
	/// Sibling index in the act grid of the item to scroll to on load. LoadActData resets it to 0,
	/// so the first unlocked act is used when the saved area is not among them.
	/// </summary>
	private int indexAct = -1;
	/// <summary>
	/// Set by LoadChapterItem to the data-list position of the saved chapter, or to 0 when none
	/// matches.
	/// </summary>
	private int indexChapter = -1;
	/// <summary>
	/// Sibling index of a newly unlocked act that is not the saved one. When it is 0 or more, Start
	/// centers on it after half a second. SerializeField makes this private field show in the
	/// inspector.
	/// </summary>
	[SerializeField] private int indexNewUnlockAct = -1;

	private void Awake() {
		dataManager = Singleton<DataManager>.Instance;
		// The mode must be set before loading prefs because the saved selection is looked up by
		// mode. With no entry for Standard, the Selected ids keep whatever DataManager already
		// held.
		dataManager.SelectedMode = SingleModeType.Standard;
		PrefsStageInfo prefsStageInfo = dataManager.PrefsStageDataLoad();
		if (prefsStageInfo.stage_data.ContainsKey(dataManager.SelectedMode)) {
			PrefsStageData prefsStageData = prefsStageInfo.stage_data[dataManager.SelectedMode];
			dataManager.SelectedAreaId = prefsStageData.act_id;
			dataManager.SelectedChapterId = prefsStageData.chapter_id;
			dataManager.SelectedStageId = prefsStageData.stage_id;
		}

		Transform transMain = transform;
		btn_mode = transMain.FindChild("btn_mode").gameObject;
		btn_mode.SetActive(false);
		FGEventListener.Get(btn_mode).onClick = OnClickButtonMode;

		ui_act_scroll = transMain.FindChild("ui_act/ui_scroll").GetComponent<UIScrollView>();
		ui_act_grid = transMain.FindChild("ui_act/ui_scroll/ui_grid").GetComponent<UIGrid>();
		ui_act_center = ui_act_grid.GetComponent<UICenterOnChild>();
		// Whenever the centering component settles on a child, OnCenterActItem runs, and that is
		// what loads chapters.
		ui_act_center.onCenter = OnCenterActItem;
		btn_left = transMain.FindChild("ui_act/btn_left").GetComponent<UIButton>();
		btn_right = transMain.FindChild("ui_act/btn_right").GetComponent<UIButton>();

		// A separate drag area reports presses to OnPressActArea, which turns a horizontal swipe
		// into a single step left or right.
		FGEventListener.Get(transMain.FindChild("ui_act/ui_scroll_drag").gameObject).onPress = OnPressActArea;
		FGEventListener.Get(btn_left.gameObject).onClick = OnclickActLeft;
		FGEventListener.Get(btn_right.gameObject).onClick = OnClickActRight;

		ui_chapter_scroll = transMain.FindChild("ui_chapter/ui_scroll").GetComponent<UIScrollView>();
		ui_chapter_grid = transMain.FindChild("ui_chapter/ui_scroll/ui_grid").GetComponent<UIGrid>();

		// The item templates sit in the hierarchy and are disabled, so only the clones added to
		// the grids show.
		prefab_act_item = transMain.FindChild("ui_act/ui_act_item").gameObject;
		prefab_act_item.SetActive(false);
		prefab_chapter_item = transMain.FindChild("ui_chapter/ui_chapter_item").gameObject;
		prefab_chapter_item.SetActive(false);

		// Acts are built in Awake so the grid children exist before Start looks up
		// indexNewUnlockAct.
		LoadActData();
	}

	private IEnumerator Start() {
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_standard", GNBTitleType.SubTitle, btn_mode.transform, new Vector3(-110f, 0f), -1);

		// Centering here fires OnCenterActItem, which saves the new act as the selected area.
		if (indexNewUnlockAct > -1) {
			yield return new WaitForSeconds(0.5f);
			Transform selectAct = ui_act_grid.transform.GetChild(indexNewUnlockAct);
			ui_act_center.CenterOn(selectAct);
		}

		// When any standard event dungeon has already closed, event info is requested again and on
		// success the chapter list is rebuilt. HTTP and API errors leave the current list as it
		// is; the progress indicator is hidden in every case.
		if (CheckEventTimeOver()) {
			Singleton<ApiManager>.Instance.ShowProgress = true;
			StartCoroutine(Singleton<ApiManager>.Instance.ApiEventInfomation(result => {
				Singleton<ApiManager>.Instance.ShowProgress = false;
				if (result.isHttpStatusError) {
					return;
				}
				if (result.isApiError) {
					return;
				}
				if (result.isSuccess) {
					LoadChapterItem();
				}
			}));
		}
	}

	public override LayerBGType GetLayerBGType() {
		return LayerBGType.BG_Quest;
	}

	private float touchStartX;

	/// <summary>
	/// Records the touch x on press and compares it on release. A move right of more than 0.3 world
	/// units goes to the previous act, and a move left of more than 0.3 goes to the next. Example:
	/// press at 1.0 and release at 1.5 gives 0.5, so OnclickActLeft runs; release at 1.2 gives 0.2
	/// and nothing happens.
	/// </summary>
	public void OnPressActArea(bool pressed) {
		if (pressed) {
			touchStartX = UICamera.lastWorldPosition.x;
		} else {
			float sensitivity = 0.3f;
			float touchX = UICamera.lastWorldPosition.x - touchStartX;
			if (touchX > sensitivity) {
				OnclickActLeft();
			}
			if (touchX < -sensitivity) {
				OnClickActRight();
			}
		}
	}

	private void ClearActData() {
		Transform transGrid = ui_act_grid.transform;
		// Iterates from the last child to the first, so the loop stays valid even if each destroy
		// detaches its child at once.
		for (int i = transGrid.childCount - 1; i >= 0; i--) {
			NGUITools.Destroy(transGrid.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Rebuilds the act strip from the mode's area list, adding only unlocked areas in list order.
	/// The saved area sets indexAct. Otherwise, an area flagged as newly unlocked sets
	/// indexNewUnlockAct, with a later one overwriting an earlier one, and its flag is cleared on
	/// the data object.
	/// </summary>
	private void LoadActData() {
		ClearActData();

		indexAct = 0;
		bool isAct = false;
		List<ExAreaData> saveList = dataManager.GetAreaDataListByMode(dataManager.SelectedMode);
		for (int i = 0; i < saveList.Count; i++) {
			if (!saveList[i].IsUnlock) {
				continue;
			}

			isAct = true;
			GameObject item = NGUITools.AddChild(ui_act_grid.gameObject, prefab_act_item);
			item.SetActive(true);
			// Names use the area's list position, not its sibling index. For example, the fourth
			// area is item_03 even when earlier areas were skipped.
			item.name = string.Format("item_{0:00}", i);

			UIActImage actImage = item.GetComponent<UIActImage>();
			actImage.AreaInfo = saveList[i];

			if (saveList[i].id == dataManager.SelectedAreaId) {
				indexAct = item.transform.GetSiblingIndex();
			} else if (saveList[i].IsNewUnlock) {
				indexNewUnlockAct = item.transform.GetSiblingIndex();
				saveList[i].IsNewUnlock = false;
			}
		}

		// Skipped when no area is unlocked, since GetChild(indexAct) would throw on an empty grid.
		if (isAct) {
			ui_act_grid.Reposition();
			ui_act_scroll.ResetPosition();
			FGUtil.ScrollOnCenter(ui_act_scroll, ui_act_grid.transform.GetChild(indexAct));
		}
	}

	private void ClearChapterItem() {
		for (int i = ui_chapter_grid.transform.childCount - 1; i >= 0; i--) {
			NGUITools.Destroy(ui_chapter_grid.transform.GetChild(i).gameObject);
		}
	}

	/// <summary>
	/// Rebuilds the chapter list for DataManager.SelectedAreaId from its unlocked chapters. A
	/// chapter gets an event dungeon attached when one matches its chapter id and the current time
	/// lies between that dungeon's start and close dates, both inclusive.
	/// </summary>
	private void LoadChapterItem() {
		ClearChapterItem();

		indexChapter = -1;
		bool isChapter = false;
		List<ExChapterData> dataList = dataManager.GetChapterDataListByAreaId(dataManager.SelectedAreaId);
		for (int i = 0; i < dataList.Count; i++) {
			if (!dataList[i].IsUnlock) {
				continue;
			}

			isChapter = true;
			GameObject item = NGUITools.AddChild(ui_chapter_grid.gameObject, prefab_chapter_item);
			item.SetActive(true);
			item.name = string.Format("item_{0:00}", i);

			UIChapterItem itemChapter = item.GetComponent<UIChapterItem>();
			itemChapter.SetChapterData(dataList[i]);
			itemChapter.onClickItem = OnClickChapterItem;

			ApiSpecialDungeon dungeon = dataManager.GetStandardDungeonList()
				.Where(a => a.chapter_id == dataList[i].id).SingleOrDefault();
			if (dungeon != null) {
				DateTime nowTime = Singleton<TimeManager>.Instance.Now;
				if (dungeon.start_date <= nowTime && dungeon.close_date >= nowTime) {
					itemChapter.SetEventDungeon(dungeon);
				}
			}

			if (dataList[i].id == dataManager.SelectedChapterId) {
				// i counts positions in the full data list, locked chapters included.
				indexChapter = i;
			}
		}

		if (indexChapter < 0) {
			indexChapter = 0;
		}

		if (isChapter) {
			ui_chapter_grid.Reposition();
			ui_chapter_scroll.ResetPosition();
		}
	}

	private int CompareChapterItem(ExChapterData a, ExChapterData b) {
		return a.no.CompareTo(b.no);
	}


	/// <summary>
	/// Saves the centered act's area id to prefs, then rebuilds that act's chapters and updates
	/// which arrows show.
	/// </summary>
	private void OnCenterActItem(GameObject centeredObject) {
		if (centeredObject == null) {
			return;
		}

		UIActImage actImage = centeredObject.GetComponent<UIActImage>();
		dataManager.SelectedAreaId = actImage.AreaInfo.id;
		dataManager.PrefsStageDataSave();

		LoadChapterItem();
		OnActButtonState();
	}

	/// <summary>
	/// Returns true at the first standard dungeon whose close date is before now. Sorting by close
	/// date means the earliest-closing event is checked first.
	/// </summary>
	private bool CheckEventTimeOver() {
		var events = dataManager.GetStandardDungeonList().OrderBy(a => a.close_date).ToList();
		bool isOver = false;
		for (int i = 0; i < events.Count; i++) {
			if (events[i].close_date < Singleton<TimeManager>.Instance.Now) {
				isOver = true;
				break;
			}
		}
		return isOver;
	}

	//チャプターセレクト
	private void OnClickChapterItem(UIChapterItem item) {
		// Saves the chapter choice to prefs and passes the item's event dungeon through
		// DataManager before switching to the stage layer.
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		if (!item.ChapterInfo.IsUnlock) return;

		dataManager.SelectedChapterId = item.ChapterInfo.id;
		dataManager.PrefsStageDataSave();
		dataManager.SelectedEventDungeon = item.eventInfo;

		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Stage);
	}

	private void OnclickActLeft() {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		if (ui_act_center.centeredObject == null) {
			return;
		}

		// Steps one sibling to the left. The bounds checks stop at the first act, so pressing left
		// there only plays the sound.
		int index = (int)ui_act_center.centeredObject.transform.GetSiblingIndex() - 1;
		if (index < 0) {
			return;
		}
		if (index >= ui_act_grid.transform.childCount) {
			return;
		}
		Transform selectAct = ui_act_grid.transform.GetChild(index);
		ui_act_center.CenterOn(selectAct);
	}

	private void OnClickActRight() {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		if (ui_act_center.centeredObject == null) {
			return;
		}

		// Same as the left move but one sibling to the right, stopping at the last act.
		int index = (int)ui_act_center.centeredObject.transform.GetSiblingIndex() + 1;
		if (index < 0) {
			return;
		}
		if (index >= ui_act_grid.transform.childCount) {
			return;
		}
		Transform selectAct = ui_act_grid.transform.GetChild(index);
		ui_act_center.CenterOn(selectAct);
	}

	/// <summary>
	/// Shows the left arrow only when an act exists before the centered one, and the right arrow
	/// only when one exists after it. For example, with 3 acts and index 2 centered, only the left
	/// arrow shows.
	/// </summary>
	private void OnActButtonState() {
		int index = ui_act_center.centeredObject.transform.GetSiblingIndex();
		btn_left.gameObject.SetActive(false);
		btn_right.gameObject.SetActive(false);
		if (index - 1 >= 0) {
			btn_left.gameObject.SetActive(true);
		}
		if (index + 1 < ui_act_grid.transform.childCount) {
			btn_right.gameObject.SetActive(true);
		}
	}

	private void OnClickBack() {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		OnGNBLayerBack();
	}

	/// <summary>
	/// Switches to the special quest layer.
	/// </summary>
	private void OnClickButtonMode() {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Special);
	}

}
