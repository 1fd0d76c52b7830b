/*
 * Shows the list of special (event) chapters and lets the player pick one. Awake switches the
 * selected mode to Special and restores that mode's last saved area, chapter and stage from prefs.
 * It then looks up the UI parts and builds the list, first refreshing event data from the server
 * when the data manager reports it stale. Clicking an entry stores its area, chapter and event
 * dungeon in the shared DataManager before the stage layer is loaded. The mode button opens either
 * the scenario or the act layer, depending on the current play mode.
 */
using System.Collections.Generic;
using UnityEngine;


public class UIQuestSpecial : UIGNBLayer
{
	private GameObject			prefab_special_item;

	private UIGrid				ui_grid;
	private UIScrollView		ui_scroll;

	private Transform			btn_mode;

	private	DataManager			dataManager;

	private List<ExAreaData>	areaDataList;

	private void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		// The mode is set first because it is the key used to look up the saved stage data just
		// below.
		dataManager.SelectedMode = SingleModeType.Special;

		// Param setting.
		PrefsStageInfo prefs_stage_info = dataManager.PrefsStageDataLoad();
		// With no saved entry for this mode, the selected area, chapter and stage keep whatever
		// values the data manager already had.
		if (prefs_stage_info.stage_data.ContainsKey(dataManager.SelectedMode))
		{
			PrefsStageData prefs_stage_data = prefs_stage_info.stage_data[dataManager.SelectedMode];
			dataManager.SelectedAreaId		= prefs_stage_data.act_id;
			dataManager.SelectedChapterId	= prefs_stage_data.chapter_id;
			dataManager.SelectedStageId		= prefs_stage_data.stage_id;
		}

		// InitUI must come first: LoadChapterItem, which InitData can call right away, clones
		// prefab_special_item into ui_grid.
		InitUI();
		InitData();
	}

	private void InitUI()
	{
		Transform tf			= transform;
		ui_scroll				= tf.FindChild("ui_chapter/ui_scroll").GetComponent<UIScrollView>();
		ui_grid					= tf.FindChild("ui_chapter/ui_scroll/ui_grid").GetComponent<UIGrid>();

		btn_mode				= tf.FindChild("btn_mode");
		FGEventListener.Get(btn_mode.gameObject).onClick = OnClickButtonMode;
		// The label and sprite chosen here and the layer loaded in OnClickButtonMode both branch
		// on SelectedPlayMode, so a change to one needs the same change to the other.
		if (dataManager.SelectedPlayMode == GamePlayMode.SingleMode)
		{
			btn_mode.GetChild(0).GetComponent<UILabel>().text = dataManager.GetGameText("title_substory");
			btn_mode.GetComponent<UISprite>().spriteName = "btn_sub";
		}
		else
		{
			btn_mode.GetChild(0).GetComponent<UILabel>().text = dataManager.GetGameText("title_standard");
			btn_mode.GetComponent<UISprite>().spriteName = "btn_standard";
		}

		// The in-scene item is a hidden template; each clone is switched on in LoadChapterItem.
		prefab_special_item		= tf.FindChild("ui_chapter/ui_special_item").gameObject;
		prefab_special_item.SetActive(false);
	}

	private void Start()
	{
		// Start runs after Awake, so btn_mode is already found and can be handed to the title bar
		// with a -110 x offset.
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_specials", GNBTitleType.SubTitle, btn_mode, new Vector3(-110f, 0f, 0f));
	}

	private void InitData()
	{
		// 시즌 이벤트가 갱신된 상태인지 체크후 리스트 갱신
		if (dataManager.CheckSpecialEventRefesh())
		{
			Singleton<ApiManager>.Instance.ShowProgress = true;
			// The list is built only after a successful refresh; on an HTTP or API error no items
			// are created.
			StartCoroutine(Singleton<ApiManager>.Instance.ApiEventInfomation((result) =>
				{
					Singleton<ApiManager>.Instance.ShowProgress = false;

					if (result.isHttpStatusError)
					{
						return;
					}
					else if (result.isApiError)
					{
						Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, (popupBase) =>
							{
							});
						return;
					}
					else if (result.isSuccess)
					{
						LoadChapterItem();
						return;
					}
				}));
		}
		else
		{
			LoadChapterItem();
		}
	}

	private bool CheckEventTimeOver()
	{
		List<ApiSpecialDungeon> datas = dataManager.GetSpecialDungeonSortList();
		bool is_over = false;

		for (int i = 0; i < datas.Count; i++)
		{
			if (datas[i].close_date < Singleton<TimeManager>.Instance.Now)
			{
				is_over = true;
				break;
			}
		}

		return is_over;
	}

	private void LoadChapterItem()
	{
		// Old entries are removed first, so calling this again does not duplicate items.
		ClearChapterItem();

		int child_index = 0;
		List<ApiSpecialDungeon> event_datas = dataManager.GetSpecialDungeonSortList();
		if (event_datas == null)
			return;
		for (int i = 0; i < event_datas.Count; i++)
		{
			ApiSpecialDungeon event_data = event_datas[i];
			// Chapters that are missing or still locked are skipped. child_index counts only the
			// shown items, so the names stay contiguous: if the second of three entries is locked,
			// the items are item_00 and item_01.
			if (event_data.targetChapter == null)
				continue;
			if (event_data.targetChapter.IsUnlock == false)
				continue;

			GameObject child_obj = NGUITools.AddChild(ui_grid.gameObject, prefab_special_item);
			child_obj.SetActive(true);
			child_obj.name = string.Format("item_{0:00}", child_index);
			UISpecialItem child = child_obj.GetComponent<UISpecialItem>();
			child.SetSpecialChapter(event_data);
			child.onClick = OnClickSpecialItem;
			child_index++;
		}

		// The grid and scroll view are laid out again only when at least one item was added.
		if ( 0 < child_index)
		{
			ui_grid.Reposition();
			ui_scroll.ResetPosition();
		}
	}

	private void ClearChapterItem()
	{
		// Children are destroyed from the last index down to the first.
		for (int i = ui_grid.transform.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(ui_grid.transform.GetChild(i).gameObject);
		}
	}

	private void OnClickButtonMode()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		if (dataManager.SelectedPlayMode == GamePlayMode.SingleMode)
		{
			// 메인 화면 전환
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Senario);
		}
		else
		{
			// 메인 화면 전환
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Act);
		}
	}

	private void OnClickSpecialItem(UISpecialItem item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		if (item.ChapterInfo == null)
			return;
		if (item.ChapterInfo.IsUnlock == false)
			return;

		// UIQuestStage reads SelectedChapterId in its InitData to find the chapter whose stages it
		// lists.
		dataManager.SelectedAreaId									= item.ChapterInfo.areaId;
		dataManager.SelectedChapterId								= item.ChapterInfo.id;
		dataManager.SelectedEventDungeon = item.SpecialDataInfo;
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Stage);
	}
}
