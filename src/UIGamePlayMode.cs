/*
 * Runs a three-panel selection screen inside a navigation layer: a mode panel (single, make multi
 * room, join multi), a platform panel for multiplayer rooms, and a quest type panel (standard,
 * special, scenario). Button handlers and the back handler swap panels by sliding the old one out
 * and the new one in, and block touch input until the incoming slide completes. ViewTrans records
 * which panel was opened last. Choices are written into the shared DataManager before another
 * layer is loaded. An event banner shows the first running special dungeon that has a resource
 * URL, and is refilled when a refresh request succeeds.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIGamePlayMode : UIGNBLayer
{
	/// <summary>
	/// Duration in seconds of each position and alpha tween in OnFadeMode; the two run side by
	/// side, so a panel swap takes 0.5 s.
	/// </summary>
	const float TWEEN_TIME = 0.5f;

	public enum SelectState {
		ModeSelect,
		TypeSelect,
		PlatformSelect,
	}

	private UITexture		ui_event_banner;
	private UILabel			ui_event_time;

	/// <summary>
	/// Panel opened last; only InitTitleLabel sets it, and OnGNBLayerBack compares it with the
	/// three panel transforms to pick where back goes.
	/// </summary>
	private Transform ViewTrans;

	private Transform trans_mode;
	private Transform trans_type;
	private Transform trans_platform;

	[SerializeField]
	private SelectState select_state;
	public SelectState selectState{
		get { return select_state;}
		set	{ select_state = value;}
	}
	
	private DataManager dataManager;

	/// <summary>
	/// Child objects are found by name, so a renamed child makes FindChild return null and the next
	/// member access throws. The banner starts hidden and becomes visible only once
	/// BannerTextureSetting has loaded its texture.
	/// </summary>
	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;

		dataManager.multiRoomSetting.SetPlatformInit();

		var trans = transform;
		trans_mode = trans.FindChild("ui_mode");
		trans_type = trans.FindChild("ui_type");
		trans_platform = trans.FindChild("ui_platform");

		ui_event_banner = trans.FindChild("ui_event_banner").GetComponent<UITexture>();
		ui_event_banner.gameObject.SetActive(false);
		// The time label must be the banner's first child.
		ui_event_time = ui_event_banner.transform.GetChild(0).GetComponent<UILabel>();

		FGEventListener.Get(ui_event_banner.gameObject).onClick = OnClickEventBanner;



		FGEventListener.Get(trans_mode.FindChild("btn_single").gameObject).onClick = OnClickModeSingle;
		FGEventListener.Get(trans_mode.FindChild("btn_multi_make").gameObject).onClick = OnClickModeMultiMake;
		FGEventListener.Get(trans_mode.FindChild("btn_multi_join").gameObject).onClick = OnClickModeMultiJoin;

		FGEventListener.Get(trans_type.FindChild("btn_standard").gameObject).onClick =  OnClickTypeStandard;
		FGEventListener.Get(trans_type.FindChild("btn_special").gameObject).onClick =  OnClickTypeSpecial;
		FGEventListener.Get(trans_type.FindChild("btn_senario").gameObject).onClick =  OnClickTypeSenario;

		FGEventListener.Get(trans_platform.FindChild("btn_make").gameObject).onClick =  OnClickPlatformMakeRoom;
		FGEventListener.Get(trans_platform.FindChild("btn_invite").gameObject).onClick =  OnClickPlatformInvite;

		// Runs here in Awake, so SelectedEventDungeon is already set before any click on the
		// banner.
		BannerEventCheck();

	}

	void Start()
	{
		CurrentStateCheck();
	}

	/// <summary>
	/// Chooses the first panel to show. When the current navigation layer is GNB_Main, the mode
	/// panel opens whatever SelectedPlayMode holds. Otherwise a stored MultiMode reopens the
	/// platform panel and SingleMode reopens the type panel. Any other value, such as
	/// MultiJoinMode, falls back to the mode panel.
	/// </summary>
	void CurrentStateCheck()
	{
		if(UIGlobalNavigation.Instance.currentLayer.gnbLayerMode == GNBLayerMode.GNB_Main)
		{
			InitTitleLabel(trans_mode);
			trans_platform.gameObject.SetActive(false);
			trans_type.gameObject.SetActive(false);
		}
		else if(dataManager.SelectedPlayMode == GamePlayMode.MultiMode)
		{
			trans_mode.gameObject.SetActive(false);
			InitTitleLabel(trans_platform);
			trans_type.gameObject.SetActive(false);
		}
		else if(dataManager.SelectedPlayMode == GamePlayMode.SingleMode)
		{
			trans_mode.gameObject.SetActive(false);
			trans_platform.gameObject.SetActive(false);
			InitTitleLabel(trans_type);
		}
		else
		{
			InitTitleLabel(trans_mode);
			trans_platform.gameObject.SetActive(false);
			trans_type.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Activates the panel, records it in ViewTrans and sets the subtitle. For the type panel it
	/// also recomputes the three "new" markers from unlock and clear state.
	/// </summary>
	void InitTitleLabel(Transform activeObj)
	{
		activeObj.gameObject.SetActive(true);
		ViewTrans = activeObj;
		if (trans_mode == activeObj)
		{
			UIGlobalNavigation.Instance.ShowGNBTitleKey("title_game_mode_select",GNBTitleType.SubTitle);
		}
		else if(trans_platform == activeObj)
		{
			UIGlobalNavigation.Instance.ShowGNBTitleKey("select_invite",GNBTitleType.SubTitle);
		}
		else
		{
			UIGlobalNavigation.Instance.ShowGNBTitleKey("title_quest_type_select",GNBTitleType.SubTitle);

			// Outside single mode the scenario button is tinted gray; OnClickTypeSenario ignores
			// clicks in that case.
			var senarioSpriteNew = trans_type.FindChild("btn_senario/new").GetComponent<UISprite>();
			if(dataManager.SelectedPlayMode == GamePlayMode.SingleMode)
			{
				trans_type.FindChild("btn_senario").GetComponent<UISprite>().color = Color.white;
				senarioSpriteNew.color = Color.white;
			}
			else {
				trans_type.FindChild("btn_senario").GetComponent<UISprite>().color = Color.gray;
				senarioSpriteNew.color = Color.gray;
			}
			// Each marker is cleared first and turned on only if an unlocked chapter still has
			// uncleared stages.
			senarioSpriteNew.enabled = false;

			var senarioData = dataManager.GetAreaData (SingleModeType.Senario, 1);
			// With no scenario area 1 this returns early, so the standard and special markers keep
			// whatever state they had before.
			if (senarioData == null) {
				return;
			}

			List <ExChapterData> chapterDataList = dataManager.GetChapterDataListByAreaId (senarioData.id);
			for (int i = 0; i < chapterDataList.Count; ++i) {
				if (chapterDataList [i].IsUnlock) {
					if (!chapterDataList [i].IsStageAllClear) {
						senarioSpriteNew.enabled = true;
						break;
					}
				}
			}

			var standardNew = trans_type.FindChild("btn_standard/new").GetComponent<UISprite>();
			standardNew.enabled = false;

			List<ExAreaData> areaList = dataManager.GetAreaDataListByMode(SingleModeType.Standard);
			// The break below leaves only the chapter loop, so later areas are still scanned. The
			// marker stays on once it is set.
			for (int i = 0; i < areaList.Count; ++i) {
				if (areaList [i].IsUnlock) {
					for (int j = 0; j < areaList [i].chapterDataList.Count; ++j) {
						if (areaList [i].chapterDataList [j].IsUnlock) {
							if (!areaList [i].chapterDataList [j].IsStageAllClear) {
								standardNew.enabled = true;
								break;
							}
						}
					}
				}
			}

			var specialNew = trans_type.FindChild("btn_special/new").GetComponent<UISprite>();
			specialNew.enabled = false;

			// For special dungeons only each entry's targetChapter is checked.
			var specialDungeonList = dataManager.GetSpecialDungeonSortList ();
			for (int i = 0; i < specialDungeonList.Count; ++i) {
				if (specialDungeonList [i].targetChapter.IsUnlock) {
					if (!specialDungeonList [i].targetChapter.IsStageAllClear) {
						specialNew.enabled = true;
						break;
					}

				}
			}
		}
	}

	public override  LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Quest;
	}

	/// <summary>
	/// Only the mode panel hands back to the base handler. The platform panel returns to the mode
	/// panel. The type panel returns to the mode panel in single mode and to the platform panel
	/// otherwise. Both of these cases animate inside this layer and return null.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		if(ViewTrans == trans_mode)
		{
			return base.OnGNBLayerBack();
		}
		else if (ViewTrans == trans_platform)
		{
			// Touch stays off while the panels move. Only the slide-in completion callback turns
			// it back on; the slide-out callback just deactivates its panel.
			UIGlobalNavigation.Instance.isTouchUI = false;
			UIGlobalNavigation.Instance.is_move_layer = true;
			OnFadeMode(GNBFadeMode.SlideOutRight, trans_platform,()=>{
				trans_platform.gameObject.SetActive(false);
				});
			// Runs between the two tweens, so the incoming panel is active and titled before it
			// slides in.
			InitTitleLabel(trans_mode);
			OnFadeMode(GNBFadeMode.SlideInRight, trans_mode,()=>{
				UIGlobalNavigation.Instance.isTouchUI = true;
				UIGlobalNavigation.Instance.is_move_layer = false;
				});
		}
		else
		{
			UIGlobalNavigation.Instance.isTouchUI = false;
			UIGlobalNavigation.Instance.is_move_layer = true;

			OnFadeMode(GNBFadeMode.SlideOutRight, trans_type, () => {
				trans_type.gameObject.SetActive(false);
			});
		
			if (dataManager.SelectedPlayMode == GamePlayMode.SingleMode) {
				InitTitleLabel (trans_mode);
				OnFadeMode (GNBFadeMode.SlideInRight, trans_mode, () => {
					UIGlobalNavigation.Instance.isTouchUI = true;
					UIGlobalNavigation.Instance.is_move_layer = false;
				});
			} else {
				InitTitleLabel (trans_platform);
				OnFadeMode (GNBFadeMode.SlideInRight, trans_platform, () => {
					UIGlobalNavigation.Instance.isTouchUI = true;
					UIGlobalNavigation.Instance.is_move_layer = false;
				});
			}
		}
	
		return null;
	}

	void SetTweenMode(Transform current, Transform after)
	{
		TweenParms tp = null;

		tp = new TweenParms ();
		tp.Prop ("localPosition", new Vector3 (640, 0));

	}

	/// <summary>
	/// Single play goes straight from the mode panel to the quest type panel.
	/// </summary>
	void OnClickModeSingle()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		dataManager.SelectedPlayMode = GamePlayMode.SingleMode;

		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;

		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_mode, () => {
			trans_mode.gameObject.SetActive(false);
		});

		InitTitleLabel(trans_type);

		OnFadeMode(GNBFadeMode.SlideInLeft, trans_type, () => {
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
	}

	/// <summary>
	/// Making a multi room goes through the platform panel first. The type panel is reached from
	/// there.
	/// </summary>
	void OnClickModeMultiMake()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		dataManager.SelectedPlayMode = GamePlayMode.MultiMode;

		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;

		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_mode, () => {
			trans_mode.gameObject.SetActive(false);
		});

		InitTitleLabel(trans_platform);

		OnFadeMode(GNBFadeMode.SlideInLeft, trans_platform, () => {
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
	}

	/// <summary>
	/// Joining switches layers at once, with no panel animation.
	/// </summary>
	void OnClickModeMultiJoin()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		dataManager.SelectedPlayMode = GamePlayMode.MultiJoinMode;
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_SelectTeam);
	}

	void OnClickTypeStandard()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		Singleton<DataManager>.Instance.SelectedMode = SingleModeType.Standard;
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Act);
	}

	void OnClickTypeSpecial()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		Singleton<DataManager>.Instance.SelectedMode = SingleModeType.Special;
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Special);

	}

	/// <summary>
	/// Outside single mode a click does nothing, not even the touch sound.
	/// </summary>
	void OnClickTypeSenario()
	{
		if(dataManager.SelectedPlayMode == GamePlayMode.SingleMode)
		{
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

			Singleton<DataManager>.Instance.SelectedMode = SingleModeType.Senario;
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Senario);
		}
	}

	/// <summary>
	/// Make Room and Invite differ only in the platform_type they store (None here, Line in the
	/// other). Both then continue to the type panel.
	/// </summary>
	void OnClickPlatformMakeRoom()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		dataManager.multiRoomSetting.platform_type = GamePlatform.None;
		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;
		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_platform,()=>{
			trans_platform.gameObject.SetActive(false);
		});
		InitTitleLabel(trans_type);
		OnFadeMode(GNBFadeMode.SlideInLeft, trans_type,() =>{
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
	}

	void OnClickPlatformInvite()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		dataManager.multiRoomSetting.platform_type = GamePlatform.Line;
		UIGlobalNavigation.Instance.isTouchUI = false;
		UIGlobalNavigation.Instance.is_move_layer = true;
		OnFadeMode(GNBFadeMode.SlideOutLeft, trans_platform,()=>{
			trans_platform.gameObject.SetActive(false);
		});
		InitTitleLabel(trans_type);
		OnFadeMode(GNBFadeMode.SlideInLeft, trans_type,() =>{
			UIGlobalNavigation.Instance.isTouchUI = true;
			UIGlobalNavigation.Instance.is_move_layer = false;
		});
	}

	/// <summary>
	/// Looks up the chapter of the selected event dungeon and stores its play mode, mode, area and
	/// chapter. If the chapter is not found, the stage layer still loads with the selections
	/// already held.
	/// </summary>
	void OnClickEventBanner()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		var chapter = dataManager.GetChapterDataById (dataManager.SelectedEventDungeon.chapter_id);
		if (chapter != null) {
			var area = dataManager.GetAreaDataById (chapter.areaId);
			dataManager.SelectedPlayMode = GamePlayMode.SingleMode;
			dataManager.SelectedMode = area.mode;
			dataManager.SelectedAreaId = chapter.areaId;
			dataManager.SelectedChapterId = chapter.id;
		}
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Stage);
	}

	/// <summary>
	/// The list read before any refresh is always applied. If a refresh is due and the request
	/// succeeds, the re-fetched list is applied as well. The identity check in BannerTextureSetting
	/// stops a download for a selection that has since been replaced from being shown.
	/// </summary>
	void BannerEventCheck() 
	{
		List<ApiSpecialDungeon> specialList = dataManager.GetSpecialDungeonSortList ();
		if (dataManager.CheckSpecialEventRefesh ()) {
			StartCoroutine (Singleton<ApiManager>.Instance.ApiEventInfomation (result => {
				if (result.isSuccess) {
					BannerTextureSetting (dataManager.GetSpecialDungeonSortList ());
				}
			}));
		}

		BannerTextureSetting (specialList);
	}

	/// <summary>
	/// Picks the first entry, in list order, whose window includes now at both ends and whose
	/// resource URL is not empty. For example, if the list holds [ended A, running B without URL,
	/// running C with URL], C is chosen. SelectedEventDungeon is cleared first, so no match hides
	/// the banner.
	/// </summary>
	void BannerTextureSetting (List<ApiSpecialDungeon> specialList)
	{
		var nowTime = Singleton<TimeManager>.Instance.Now;
		dataManager.SelectedEventDungeon = null;

		if (specialList != null && specialList.Count > 0) {
			for (int i = 0; i < specialList.Count; ++i) {
				if (specialList [i].start_date <= nowTime && nowTime <= specialList [i].close_date) {
					if (string.IsNullOrEmpty (specialList [i].resource_url) == false) {
						dataManager.SelectedEventDungeon = specialList [i];
						break;
					}
				}
			}
		}

		if (dataManager.SelectedEventDungeon == null) {
			ui_event_banner.gameObject.SetActive (false);
			return;
		}

		var eventDungeon = dataManager.SelectedEventDungeon;
		Singleton<AppManager>.Instance.LoadFromCacheOrDownload (eventDungeon.resource_url, (_www) => {
			// Drops a download that fails, or one that finishes after a later call has chosen a
			// different dungeon.
			if (string.IsNullOrEmpty (_www.error) && dataManager.SelectedEventDungeon == eventDungeon) {
				ui_event_banner.gameObject.SetActive (true);
				ui_event_banner.mainTexture = _www.texture;
				ui_event_banner.MakePixelPerfect ();
				// Shows only hours and minutes, without a date. A window from 9:05 to 21:30 reads
				// "09:05~21:30".
				ui_event_time.text = string.Format("{0:00}:{1:00}~{2:00}:{3:00}",
					dataManager.SelectedEventDungeon.start_date.Hour,
					dataManager.SelectedEventDungeon.start_date.Minute,
					dataManager.SelectedEventDungeon.close_date.Hour,
					dataManager.SelectedEventDungeon.close_date.Minute);
			}
		});
	}
	/// <summary>
	/// Moves the panel 640 units horizontally while fading its UIPanel alpha, adding a UIPanel if
	/// there is none. Tweens run with TimeScaleIndependentUpdate, so they still move when
	/// Time.timeScale is 0. onFinished fires only when the position tween completes. A fadeMode
	/// other than the four handled starts no tween and never calls onFinished.
	/// </summary>
	void OnFadeMode (GNBFadeMode fadeMode, Transform targetTrans, Action onFinished)
	{
		var updateType = UpdateType.TimeScaleIndependentUpdate;
		TweenParms tp;

		var panel = targetTrans.GetComponent<UIPanel>();
		if (panel == null) {
			panel = targetTrans.gameObject.AddComponent<UIPanel>();
		}

		if (fadeMode == GNBFadeMode.SlideInLeft)
		{
			// SlideInLeft starts at +640 and moves left to 0; it pairs with SlideOutLeft, which
			// moves from 0 to -640. The Right modes mirror this.
			targetTrans.localPosition = new Vector3 (640f, 0f, 0f);
			tp = new TweenParms ();
			tp.Prop ("localPosition", Vector3.zero);
			tp.UpdateType (updateType);
			tp.OnComplete (() => {
				// Snaps the panel to the exact end position before the callback runs.
				targetTrans.localPosition = Vector3.zero;
				if (onFinished != null) {
					onFinished();
				}
			});
			HOTween.To (targetTrans, TWEEN_TIME, tp);

			// Alpha is reset to 0 first, so a panel that was last faded out still fades back in
			// from invisible.
			panel.alpha = 0f;
			tp = new TweenParms ();
			tp.Prop ("alpha", 1f);
			tp.UpdateType (updateType);
			HOTween.To (panel, TWEEN_TIME, tp);
		}
		else if (fadeMode == GNBFadeMode.SlideInRight)
		{
			targetTrans.localPosition = new Vector3 (-640f, 0f, 0f);
			tp = new TweenParms ();
			tp.Prop ("localPosition", Vector3.zero);
			tp.UpdateType (updateType);
			tp.OnComplete (() => {
				targetTrans.localPosition = Vector3.zero;
				if (onFinished != null) {
					onFinished();
				}
			});
			HOTween.To (targetTrans, TWEEN_TIME, tp);

			panel.alpha = 0f;
			tp = new TweenParms ();
			tp.Prop ("alpha", 1f);
			tp.UpdateType (updateType);
			HOTween.To (panel, TWEEN_TIME, tp);

		}
		else if (fadeMode == GNBFadeMode.SlideOutLeft)
		{
			targetTrans.localPosition = Vector3.zero;
			tp = new TweenParms ();
			tp.Prop ("localPosition", new Vector3 (-640f, 0f, 0f));
			tp.UpdateType (updateType);
			tp.OnComplete (() => {
				targetTrans.localPosition =new Vector3 (-640f, 0f, 0f);
				if (onFinished != null) {
					onFinished();
				}
			});
			HOTween.To (targetTrans, TWEEN_TIME, tp);

			panel.alpha = 1f;
			tp = new TweenParms ();
			tp.Prop ("alpha", 0f);
			tp.UpdateType (updateType);
			HOTween.To (panel, TWEEN_TIME, tp);
		}
		else if (fadeMode == GNBFadeMode.SlideOutRight)
		{
			targetTrans.localPosition = Vector3.zero;
			tp = new TweenParms ();
			tp.Prop ("localPosition", new Vector3 (640f, 0f, 0f));
			tp.UpdateType (updateType);
			tp.OnComplete (() => {
				targetTrans.localPosition = new Vector3 (640f, 0f, 0f);
				if (onFinished != null) {
					onFinished();
				}

			});
			HOTween.To (targetTrans, TWEEN_TIME, tp);

			panel.alpha = 1f;
			tp = new TweenParms ();
			tp.Prop ("alpha", 0f);
			tp.UpdateType (updateType);
			HOTween.To (panel, TWEEN_TIME, tp);
		}
	}
}
