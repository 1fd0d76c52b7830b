/*
 * Lists the unlocked chapters of the scenario mode's area 1 as special items, and tapping one
 * plays a sub-scenario directly. The tap starts a fixed chain of steps. A stage-name banner shows
 * for about a second, then the GameIntro cut scene of the chapter's first stage plays. Then a
 * clear animation plays while ApiSubScenarioGameEnd reports the end, followed by an optional
 * reward popup and a return to the main layer. DataManager carries the selected area, chapter and
 * stage through each step.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UIQuestSenario : UIGNBLayer
{
	private GameObject prefab_special_item;

	private UIGrid ui_grid;
	private UIScrollView ui_scroll;

	private Transform btn_mode;

	private DataManager dataManager;


	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		// The mode is set first because the saved selection is looked up by mode.
		dataManager.SelectedMode = SingleModeType.Senario;
		PrefsStageInfo prefsStageInfo = dataManager.PrefsStageDataLoad();
		if (prefsStageInfo.stage_data.ContainsKey(dataManager.SelectedMode))
		{
			PrefsStageData prefsStageData = prefsStageInfo.stage_data[dataManager.SelectedMode];
			dataManager.SelectedAreaId = prefsStageData.act_id;
			dataManager.SelectedChapterId = prefsStageData.chapter_id;
			dataManager.SelectedStageId = prefsStageData.stage_id;
		}

		// InitUI must run before LoadSenarioItem, which uses ui_grid.
		InitUI();

		LoadSenarioItem();
	}

	/// <summary>
	/// UI初期化
	/// </summary>
	void InitUI()
	{
		Transform transMain = this.transform;

		ui_scroll = transMain.FindChild("ui_chapter/ui_scroll").GetComponent<UIScrollView>();
		ui_grid = transMain.FindChild("ui_chapter/ui_scroll/ui_grid").GetComponent<UIGrid>();

		btn_mode = transMain.FindChild ("btn_mode");
		FGEventListener.Get (btn_mode.gameObject).onClick = OnClickButtonMode;
		// The mode button's first child label shows the standard title text, since the button
		// leads back to the act screen.
		btn_mode.GetChild (0).GetComponent<UILabel> ().text = dataManager.GetGameText ("title_standard");

		prefab_special_item = transMain.FindChild("ui_chapter/ui_special_item").gameObject;
		prefab_special_item.SetActive(false);
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("title_substory", GNBTitleType.SubTitle, btn_mode, new Vector3(-110f,0f), -1);
	}

	private void LoadSenarioItem()
	{
		ClearSenarioItem ();
		//特殊ダンジョン設定
		int indexSpecial = 0;
		// Only area 1 of the scenario mode is listed. With no such area the grid stays empty and
		// SelectedAreaId keeps its earlier value.
		ExAreaData data = dataManager.GetAreaData(dataManager.SelectedMode, 1);
        if (data == null)
        {
            return;
        }
        dataManager.SelectedAreaId = data.id;
        List<ExChapterData> dataList = dataManager.GetChapterDataListByAreaId(dataManager.SelectedAreaId);
		for (int i = 0; i < dataList.Count; i++) {
			if (!dataList [i].IsUnlock) {
				continue;
			}
			// A new ApiSpecialDungeon is built around each unlocked chapter and passed to
			// SetSpecialChapter with false.
			ApiSpecialDungeon dungeon = new ApiSpecialDungeon ();
			dungeon.chapter_id = dataList [i].id;
			dungeon.targetChapter = dataList [i];
			if (dungeon.targetChapter == null) {
				continue;
			}
			if (!dungeon.targetChapter.IsUnlock) {
				continue;
			}
				
			GameObject item = NGUITools.AddChild (ui_grid.gameObject, prefab_special_item);
			item.SetActive (true);
			// Names count only the items added, e.g. item_00, item_01, so skipped chapters leave
			// no gaps.
			item.name = string.Format ("item_{0:00}", indexSpecial);
			UISpecialItem itemSpecial = item.GetComponent<UISpecialItem> ();
			itemSpecial.SetSpecialChapter (dungeon, false);
			itemSpecial.onClick = OnClickSpecialItem;
			indexSpecial++;
		}

		if (indexSpecial > 0) {
			ui_grid.Reposition ();
			ui_scroll.ResetPosition();
		}
	}

	private void ClearSenarioItem()
	{
		for (int i = ui_grid.transform.childCount - 1; i >= 0; i--) {
			NGUITools.Destroy (ui_grid.transform.GetChild (i).gameObject);
		}
	}

	private void OnClickButtonMode() {
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.Quest_Act);
	}

	/// <summary>
	/// 特殊ダンジョンタップ
	/// </summary>
	/// <param name="item">Item.</param>
	private void OnClickSpecialItem(UISpecialItem item)
	{
		// Selects the chapter's area, the chapter and its first stage. stageDataList must hold at
		// least one stage, or indexing [0] throws.
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		if (item.ChapterInfo == null) {
			return;
		}
		if (!item.ChapterInfo.IsUnlock)
		{
			return;
		}

		dataManager.SelectedAreaId = item.ChapterInfo.areaId;
		dataManager.SelectedChapterId = item.ChapterInfo.id;
		dataManager.SelectedStageId = item.ChapterInfo.stageDataList[0].id;

		//サブタイトルをポップアップで表示
		GameObject prefab = ResourceHelper.LoadPrefab("prefabs/GameUI/ui_ingame_ani_stage_name");
		var go = GameObject.Instantiate(prefab);
		var popup = UIPopupBase.Push (go);
		popup.popupTween = UIPopupTween.None;
		go.SetActive(true);

		// The coroutine starts before the labels are filled, but its first step waits a second, so
		// the texts are set before it touches the popup.
		StartCoroutine (SubNamePrefabControll (popup));

		go.transform.FindChild ("bar/stage_name").GetComponent<UILabel> ().text = item.ChapterInfo.stageDataList [0].name;

		var label = go.transform.FindChild ("bar/stage_name_01").GetComponent<UILabel> ();
		label.text = item.ChapterInfo.name;
		// Chapter names wider than 570 are shrunk to fit a 570 by 35 box.
		if (label.width > 570) {
			label.overflowMethod = UILabel.Overflow.ShrinkContent;
			label.width = 570;
			label.height = 35;
		}

		ResourceHelper.UnLoadPrefab ("prefabs/GameUI/ui_ingame_ani_stage_name");
	}

	/// <summary>
	/// After one second, sets the animator's end flag and checks each frame until layer 0 is in the
	/// end state. It then waits 0.1 s, closes the banner and opens the cut scene.
	/// </summary>
	private IEnumerator SubNamePrefabControll(UIPopupBase popup)
	{
		yield return new WaitForSeconds(1f);
		Animator ani = popup.gameObject.GetComponent<Animator>();
		ani.SetBool ("end", true);
		while(!ani.GetCurrentAnimatorStateInfo(0).IsName("ui_ingame_ani_stage_name_end"))
		{
			yield return null;
		}
		yield return new WaitForSeconds(0.1f);
		UIPopupBase.Pop (popup);
		CutScenePopup ();
	}

	/// <summary>
	/// Shows the GameIntro cut scene for the selected stage on a fully opaque background. When the
	/// popup sends its message, the clear sequence starts, and that sequence later pops the
	/// cut-scene popup.
	/// </summary>
	private void CutScenePopup()
	{
		ExportCutSceneTitle oneSceneData = dataManager.GetCutSceneTitleData(dataManager.SelectedStageId, ExportCutSceneTitle.SceneType.GameIntro);

		var popup = UIPopupCutScene.PushPopup(oneSceneData);
		popup.IMG_REMAIN = true;
		popup.BGAlpha = 1f;

		popup.onPopupMessage = (UIPopupBase popupBase) => {
			StartCoroutine (StageClearPopup(popupBase));
		};
	}

	/// <summary>
	/// Plays the clear music and animation while reporting the sub-scenario end. It goes on only
	/// after the animation end event has fired and the API call has succeeded, checking each every
	/// 0.1 s.
	/// </summary>
	private IEnumerator StageClearPopup(UIPopupBase popupbase)
	{
		bool nextStep = false;

		bool animationEnd = false;

		Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MISSIONCOMPLETE, false, 1f, 0f);

		var prefab = ResourceHelper.LoadGame("ui_ingame_ani_stage_clear");
		GameObject go = GameObject.Instantiate(prefab);
		var popup = UIPopupBase.Push(go);
		popup.popupTween = UIPopupTween.None;

		AnimationEventTrigger eventAnimation = go.GetComponent<AnimationEventTrigger> ();
		eventAnimation.onAnimationEnd.Add (new EventDelegate (() => {
			animationEnd = true;
			// The handler clears itself, so it sets the flag only once.
			eventAnimation.onAnimationEnd.Clear();
		}));

		var apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiSubScenarioGameEnd(dataManager.SelectedStageId,  result => {
			if (result.isSuccess)
			{
				apiManager.ShowProgress = false;
				nextStep = true;
			}
		}));

		while (!animationEnd) {
			yield return new WaitForSeconds (0.1f);
		}

		while (!nextStep) {
			yield return new WaitForSeconds(0.1f);
		}

		// When ChapterReward.is_achieve is set, the reward popup restarts the main music on close.
		// Otherwise the music restarts below, after the layer switch.
		if (dataManager.ChapterReward.is_achieve)
		{
			RewardItemPopup();
		}

		UIGlobalNavigation.Instance.GNBLayerLoad (GNBLayerMode.GNB_Main);

		yield return new WaitForSeconds(0.1f);
		if (!dataManager.ChapterReward.is_achieve)
		{
			Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 1f, 0f);
		}

		// The clear popup and the cut-scene popup close only after the main layer has been loaded.
		UIPopupBase.Pop(popup);
		UIPopupBase.Pop(popupbase);
		yield break;
	}

	/// <summary>
	/// サブシナリオクリア報酬
	/// </summary>
	private void RewardItemPopup()
	{
		// Shows the clear rewards from ChapterReward on a tweened popup; its message handler
		// restarts the main music and pops the popup.
		var popup = UIPopupBase.Push("ui_popup_relationship") as UIPopupRelationship;
		popup.popupTween = UIPopupTween.Tween;

		popup.OnKeyBack();
		popup.PopupTitleKey = "text_clear_rewards";
		popup.SetRewardItem(dataManager.ChapterReward);
		popup.SetBgTexture(true);

		popup.onPopupMessage = popupBase =>
		{
			Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true, 1f, 0f);
			UIPopupBase.Pop(popupBase);
		};

	}
}
