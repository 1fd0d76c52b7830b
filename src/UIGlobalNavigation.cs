/*
 * Runs the game's global navigation bar as a single scene object: the top status strip (nickname,
 * rank, experience, action points, gold, cash), the bottom tab buttons, a title panel and the
 * per-layer background textures. Reading Instance spawns the prefab into a new UI root if none
 * exists, and that object's Awake claims the static slot and binds every child widget by hierarchy
 * path in OnInit. Start subscribes to AppManager data-change events and primes every badge and
 * label. Screen changes go through GNBLayerLoad or GNBLayerBack, which lock input while the
 * outgoing and incoming layers animate and swap current_layer when the incoming animation
 * completes. LoadChangeDataList drains pending server syncs one request at a time before running a
 * completion callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using Holoville.HOTween;
using Holoville.HOTween.Core;

public class UIGlobalNavigation : MonoBehaviour
{
    /// <summary>
    /// Nested enum that no shown member reads; layer transitions use GNBFadeMode instead.
    /// </summary>
    public enum FadeMode
    {
        FadeInLeft = 0,
        FadeInRight,
        FadeOutLeft,
        FadeOutRight
    };

    /// <summary>
    /// Assigned only in Awake and cleared only in OnDestroy, so it points to the live navigation
    /// object or is null.
    /// </summary>
    static UIGlobalNavigation instance;
    public static UIGlobalNavigation Instance
    {
        get
        {
			// LoadNavigation only instantiates the prefab, so a non-null result depends on the
			// spawned object's Awake having set instance before this returns.
			UIGlobalNavigation.LoadNavigation();
			return instance;
        }
    }

	/// <summary>
	/// While true, a UserInfo change event plays the crystal flight effect instead of refreshing
	/// the labels; CrystalIncreaseEFT clears it and raises the event again.
	/// </summary>
	public bool is_crystal_increase = false;
	public Transform crystal_start_target = null;

	/// <summary>
	/// Changes only when a transition finishes, so during a slide or fade it still refers to the
	/// outgoing layer.
	/// </summary>
	[SerializeField] UIGNBLayer current_layer;
	public UIGNBLayer currentLayer { get { return current_layer; } }
	/// <summary>
	/// True from the start of a layer transition until the incoming layer's completion callback
	/// runs.
	/// </summary>
	public bool is_move_layer { get; set; }
	public GNBTitleType titleType { get { return title_type; } set { title_type = value; } }

	UICamera rootCamera;
	Transform	global_top;
	Transform	global_bottom;
	Transform	global_title;
	UIPanel		panel_title;
	UILabel		gnb_title;
	UISprite	gnb_title_bg;
	UILabel		gnb_title_sub;
	UISprite	gnb_title_sub_bg;
	Transform 	trans_title_pattern;
	/// <summary>
	/// None means the title panel is hidden; ShowGNBTitle branches on this to choose between fade
	/// in, fade out or flip.
	/// </summary>
	GNBTitleType title_type = GNBTitleType.None;

	/// <summary>
	/// Indexed by (int)LayerBGType in ShowGNBBG, so the child order under bg_layer has to match
	/// that enum's values.
	/// </summary>
	UITexture[] layerBGList;
	UITexture current_layer_bg = null;
	
	/// <summary>
	/// OnApiChangeData addresses these by fixed index 0 to 4 (event, enchant, crystal, gacha,
	/// friends badges), so the hierarchy must keep at least five active tab buttons in that order.
	/// </summary>
	GNBTabButton[] tab_buttons;
	GNBTabButton tab_focus = null;

	UILabel ui_NickName;
	UILabel ui_UserRank;
	UIProgressBar ui_ExpProgress;
	UIProgressBar ui_ActProgress;
	UISprite ui_ActGaugeUp;

	UILabel ui_ExpText;
	UILabel ui_ActText;
	UILabel ui_ActTime;
	UILabel ui_Gold;
	UILabel ui_Cash;

	/// <summary>
	/// Moment the next action point is due; BattleCostTimeCheck counts down to it.
	/// </summary>
	DateTime	bc_next_time;
	AppManager appManager;
	DataManager dataManager;

	int act_cost_now;
	int act_cost_max;

	/// <summary>
	/// The getter reports only useTouch, while the setter switches touch and mouse input together.
	/// </summary>
	public bool isTouchUI { get { return rootCamera.useTouch; }
	  set
	  {
		rootCamera.useTouch = value;
		rootCamera.useMouse = value;
	  }
	}
	/// <summary>
	/// Setting this redraws the action bar using the current ActCostMax, so the maximum has to be
	/// set first.
	/// </summary>
	public int ActCostNow { get { return act_cost_now; }
	  set
	  { 
		act_cost_now = value;
		SetActionPointBarUI();
	  }
	}
	public int ActCostMax { get { return act_cost_max; } set { act_cost_max = value; } }

	public string NickName { set { ui_NickName.text = string.Format("[b]{0}", value); } }
	public int UserRank { set { ui_UserRank.text = string.Format("{0}", value); } }

	public float ExpProgress { get { return ui_ExpProgress.value; } set { ui_ExpProgress.value = value; } }
	public float ActProgress { get { return ui_ActProgress.value; } set { ui_ActProgress.value = value; } }

	/// <summary>
	/// Amounts above 999,999,999 show a fixed capped text; smaller ones use N0 grouping, e.g.
	/// 1234567 becomes 1,234,567 under a comma-grouping culture.
	/// </summary>
	public long UserGold { set { if(value > 999999999) { ui_Gold.text = "+999,999,999"; }
											else { ui_Gold.text = value.ToString("N0"); } } }
	public int UserCash { set { ui_Cash.text = value.ToString("N0"); } }

	private Coroutine timeCheckRoutine = null;

	/// <summary>
	/// Does nothing when an instance already exists; otherwise builds a fresh UI root panel and
	/// instantiates the navigation prefab under it, keeping the prefab's name.
	/// </summary>
	public static void LoadNavigation()
	{
		if(UIGlobalNavigation.instance == null)
		{
			UIPanel panel = NGUITools.CreateUI(false, 8);
			GameObject prefab = ResourceHelper.LoadPrefab("prefabs/GNB/ui_global_navigation");
			GameObject obj = NGUITools.AddChild(panel.gameObject, prefab);
			obj.name = prefab.name;
		}
	}
	
	/// <summary>
	/// Later copies destroy themselves and return before any setup, so only the first object binds
	/// widgets and loads layer data.
	/// </summary>
	void Awake()
	{
        if(instance == null)
		{
			instance = this;
		}
		else if(instance != this)
		{
			Destroy(gameObject);
			return;
		}

		UIGNBLayer.LayerInfoLoad();
		appManager = Singleton<AppManager>.Instance;
		dataManager = Singleton<DataManager>.Instance;
		OnInit();
    }
	
	// Use this for initialization
	void Start()
	{
		if(!Singleton<FGSoundManager>.Instance.IsPlaying(FGSoundDefine.BGM_MAIN))
		{
			Singleton<FGSoundManager>.Instance.StopAll();
			Singleton<FGSoundManager>.Instance.PlayBGM(FGSoundDefine.BGM_MAIN, true);
		}

		// Registers for change events, then calls the handler once for each type so labels and
		// badges are correct before any server event arrives.
		AppManager.AddChangeDataEvent(OnApiChangeData);
		OnApiChangeData(ApiChangeEventType.UserInfo);
		OnApiChangeData(ApiChangeEventType.NewUnitData);
		OnApiChangeData(ApiChangeEventType.NewFriendData);
		OnApiChangeData(ApiChangeEventType.EventData);
		Reset();
		ResetTeamFriend();
	}

	/// <summary>
	/// Refreshes the top strip whenever the object is re-enabled; UserInfoDataChange returns early
	/// while no user info exists yet.
	/// </summary>
	void OnEnable()
	{
		UserInfoDataChange();
	}

	void OnDestroy()
	{
		AppManager.RemoveChangeDataEvent(OnApiChangeData);
		// A destroyed duplicate must not clear the slot held by the live instance.
		if(instance == this)
		{
			instance = null;
		}
	}

	/// <summary>
	/// Each lookup uses a fixed child path; a missing child throws here and leaves the rest of the
	/// fields unbound. The title panel and every layer background start hidden until a layer asks
	/// for them.
	/// </summary>
	void OnInit()
	{
		Transform trans = transform;
		rootCamera = UICamera.FindCameraForLayer(gameObject.layer);
		global_top = trans.FindChild("ui_gnb_top");
		global_bottom = trans.FindChild("ui_gnb_bottom");
		global_title = trans.FindChild("ui_gnb_title");
		trans_title_pattern = global_title.FindChild("ui_pattern");
		panel_title = global_title.GetComponent<UIPanel>();
		gnb_title = global_title.FindChild("ui_title").GetComponent<UILabel>();
		gnb_title_bg = global_title.FindChild("ui_title/ui_bg").GetComponent<UISprite>();
		gnb_title_sub = global_title.FindChild("ui_title_sub").GetComponent<UILabel>();
		gnb_title_sub_bg = global_title.FindChild("ui_title_sub/ui_bg").GetComponent<UISprite>();
		FGEventListener.Get(global_title.FindChild("ui_title/ui_bg").gameObject).onClick = OnClickTitleBack;
		FGEventListener.Get(global_title.FindChild("ui_title_sub/ui_bg").gameObject).onClick = OnClickTitleBack;
		FGEventListener.Get(global_title.FindChild("ui_title_sub/btn_back").gameObject).onClick = OnClickTitleBack;
		panel_title.gameObject.SetActive(false);

		// Passing true includes inactive textures, so every background is collected even if hidden
		// in the prefab.
		layerBGList = trans.FindChild("ui_background/bg_layer").GetComponentsInChildren<UITexture>(true);
		for(int i = 0; i < layerBGList.Length; i++)
		{
			layerBGList[i].gameObject.SetActive(false);
		}
		
		tab_buttons = global_bottom.GetComponentsInChildren<GNBTabButton>();
		for(int i = 0; i < tab_buttons.Length; i++)
		{
			tab_buttons[i].onClick = OnClickGNBTab;
		}

		ui_NickName = global_top.FindChild("ui_username").GetComponent<UILabel>();
		ui_UserRank = global_top.FindChild("ui_user_rank/ui_rank_num").GetComponent<UILabel>();
		ui_ExpProgress = global_top.FindChild("ui_exp_gauge/ui_progress").GetComponent<UIProgressBar>();
		ui_ActProgress = global_top.FindChild("ui_act_gauge/ui_progress").GetComponent<UIProgressBar>();
		ui_ActGaugeUp = global_top.FindChild("ui_act_gauge/ui_progress/ui_gauge_up").GetComponent<UISprite>();
		ui_ExpText = global_top.FindChild("ui_exp_gauge/ui_exp_text").GetComponent<UILabel>();
		ui_ActText = global_top.FindChild("ui_act_gauge/ui_act_text").GetComponent<UILabel>();
		ui_ActTime = global_top.FindChild("ui_act_gauge/ui_time_text").GetComponent<UILabel>();
		ui_Gold = global_top.FindChild("ui_gold").GetComponent<UILabel>();
		ui_Cash = global_top.FindChild("ui_cash").GetComponent<UILabel>();
		FGEventListener.Get(ui_Cash.gameObject).onClick = OnClickCashPlus;
		FGEventListener.Get(global_top.FindChild("btn_cash_plus").gameObject).onClick = OnClickCashPlus;
	}

	void OnClickTitleBack()
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		if(current_layer != null)
		{
			current_layer.OnGNBLayerBack();
		}
	}

	/// <summary>
	/// Turns off save game mode and deletes any existing save file on entering this scene.
	/// </summary>
	void Reset()
    {
        GameSave.SaveGameMode = false;

        if (GameSave.Exists())
        {
            GameSave.RemoveSaveFile();
        }
    }
	
	void OnApiChangeData(ApiChangeEventType eventType)
	{
		switch(eventType)
		{
		// The crystal effect re-raises this event after clearing is_crystal_increase, so the label
		// refresh is deferred until the flight animation finishes.
		case ApiChangeEventType.UserInfo:
			if(is_crystal_increase)
			{
				CrystalIncreaseEFT(crystal_start_target);
			}
			else
			{
				UserInfoDataChange();
			}
			break;
		case ApiChangeEventType.NewUnitData:
			break;
		case ApiChangeEventType.NewFriendData:
			// The friends badge shows new friends plus new friend requests, e.g. 2 + 3 shows 5.
			tab_buttons[4].SetNotiCount(dataManager.AmountNewFriendCount() + dataManager.AmountNewFriendRequestCount());
			break;
		case ApiChangeEventType.EventData:
			// The event badge starts cleared and is set by the first special dungeon whose window
			// includes now (both ends inclusive) and which has a resource url.
			appManager.eventTime = false;
			tab_buttons[0].SetNotiEvent(false);
			List<ApiSpecialDungeon> dungeons = dataManager.GetSpecialDungeonSortList();
			DateTime now = Singleton<TimeManager>.Instance.Now;
			for(int i = 0; i < dungeons.Count; i++)
			{
				ApiSpecialDungeon dungeon = dungeons[i];
				if (dungeon.start_date <= now && now <= dungeon.close_date && !String.IsNullOrEmpty(dungeons[i].resource_url))
				{
					appManager.eventTime = true;
					tab_buttons[0].SetNotiEvent(true);
					break;
				}
			}

			// Enchant and crystal badges follow the event flag of their objects and are cleared
			// when no object is loaded.
			if(appManager.EnchantEvent != null)
			{
				tab_buttons[1].SetNotiEvent(appManager.EnchantEvent.is_event);
			}
			else
			{
				tab_buttons[1].SetNotiEvent(false);
			}

			if(appManager.crystalProduct != null)
			{
				tab_buttons[2].SetNotiEvent(appManager.crystalProduct.is_event);
			}
			else
			{
				tab_buttons[2].SetNotiEvent(false);
			}

			// The gacha badge lights only if some gacha event is flagged and now lies within its
			// begin and end dates inclusive.
			tab_buttons[3].SetNotiEvent(false);
			if(appManager.GachaEvent != null)
			{
				DateTime time = Singleton<TimeManager>.Instance.Now;
				for(int i = 0; i < appManager.GachaEvent.Count; i++)
				{
					if(appManager.GachaEvent[i].is_event && time >= appManager.GachaEvent[i].begin_date && time <= appManager.GachaEvent[i].end_date)
					{
						tab_buttons[3].SetNotiEvent(true);
						break;
					}
				}
			}
			break;
		}
	}

	/// <summary>
	/// Copies the stored user info into the top strip and restarts the action point countdown; does
	/// nothing while no user info has been received.
	/// </summary>
	void UserInfoDataChange()
	{
		ApiUserInfo userInfo = Singleton<AppManager>.Instance.userInfo;
		if(userInfo == null)
		{
			return;
        }

        userInfo.ApPointTimeCommit();
        NickName = userInfo.nickname;
		UserRank = userInfo.user_level;
		UserGold = userInfo.game_money;
		UserCash = userInfo.cash;
		ExpProgress = userInfo.exp_progress;
		// Shows the experience still needed, e.g. exp_max 1200 and total_exp 950 shows 250.
		ui_ExpText.text = string.Format("[b]{0}", userInfo.exp_max - (int)userInfo.total_exp);
		// Maximum is assigned before current because the ActCostNow setter redraws the bar with
		// ActCostMax.
		ActCostMax = userInfo.bc_max;
		ActCostNow = (int)userInfo.last_energy;
		bc_next_time = userInfo.GetNextBattleCostTime();
		// Stopping the previous coroutine keeps exactly one countdown running.
		if(timeCheckRoutine != null)
		{
			StopCoroutine(timeCheckRoutine);
		}
		timeCheckRoutine = StartCoroutine(BattleCostTimeCheck());
    }

	/// <summary>
	/// Updates the countdown once per second after skipping one frame. When action points are full
	/// it shows Max and ends; when the due time passes it refreshes user info, which starts a new
	/// countdown.
	/// </summary>
	IEnumerator BattleCostTimeCheck()
	{
		yield return null;
		
		while(true)
		{
			if(ActCostNow >= ActCostMax)
			{
				SetBattleCost(TimeSpan.Zero);
				break;
			}

            TimeSpan subTime = bc_next_time.Subtract(Singleton<TimeManager>.Instance.Now);
			SetBattleCost(subTime);
			if(subTime.TotalSeconds <= 0)
            {
				// Cleared before UserInfoDataChange so that call does not try to stop this
				// coroutine, which ends right after.
				timeCheckRoutine = null;
				UserInfoDataChange();
                yield break;
			}
						
			yield return new WaitForSeconds(1f);
        }
		timeCheckRoutine = null;
	}

	/// <summary>
	/// Only the minute and second components are shown, so hours are dropped, e.g. 1:05:30 displays
	/// 05:30; a negative span shows 00:00.
	/// </summary>
	void SetBattleCost(TimeSpan time)
	{
		int m = time.Minutes;
		int s = time.Seconds;

        if (time.TotalSeconds < 0)
        {
            m = 0;
            s = 0;
        }

        if (ActCostNow >= ActCostMax)
        {
            ui_ActTime.text = "[b]Max";
        }
        else
        {
          ui_ActTime.text = string.Format("[b]{0:00}:{1:00}", m, s);
        }
	}
		
	/// <summary>
	/// Points above the maximum use a different color and show the gauge-up sprite. The bar fill is
	/// the plain ratio, so 12 of 10 gives 1.2.
	/// </summary>
	void SetActionPointBarUI()
	{
		if(ActCostNow > ActCostMax)
		{
			ui_ActText.text = string.Format("[b][F1B210]{0}[-][C2C2C2]/{1}[-]", ActCostNow, ActCostMax);
			ui_ActGaugeUp.gameObject.SetActive(true);
		}
		else
		{
      ui_ActText.text = string.Format("[b][A8FF00]{0}[-][C2C2C2]/{1}[-]", ActCostNow, ActCostMax);
			ui_ActGaugeUp.gameObject.SetActive(false);
		}
        
		ActProgress = (float)ActCostNow / ActCostMax;
	}

	/// <summary>
	/// Places the top strip at +568 times the screen aspect and the bottom strip at the negative of
	/// that, keeping them symmetric about the center.
	/// </summary>
	void ChangeScreenPosition()
	{
		float aspect = CameraResolution.GetAspectScreen();
		float height = 568f * aspect;

		Vector3 local_pos = global_top.localPosition;
		local_pos.y = height;
		global_top.localPosition = local_pos;

		local_pos = global_bottom.localPosition;
		local_pos.y = -height;
		global_bottom.localPosition = local_pos;
	}

	/// <summary>
	/// Unfocuses the previous tab, then focuses the first button whose layerMode matches; with no
	/// match, no tab stays focused.
	/// </summary>
	void SetTabFocus(GNBLayerMode layerMode)
	{
		if(tab_focus != null)
		{
			tab_focus.SetTabFocus(false);
		}

		for(int i = 0; i < tab_buttons.Length; i++)
		{
			if(tab_buttons[i].layerMode == layerMode)
			{
				tab_buttons[i].SetTabFocus(true);
				tab_focus = tab_buttons[i];
				break;
			}
		}
	}

	/// <summary>
	/// Tapping the tab of the layer already shown does nothing. Otherwise the current layer is
	/// asked to leave, and the new layer loads only if its callback reports completion.
	/// </summary>
	void OnClickGNBTab(GNBTabButton button)
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		if(current_layer != null)
		{
			if(current_layer.gnbLayerMode == button.layerMode)
			{
				return;
			}

			current_layer.OnGNBLayerChange(delegate(bool is_complete)
			{
				if(is_complete)
				{
					GNBLayerLoad(button.layerMode);
				}
			});
		}
        else
        {
            GNBLayerLoad(button.layerMode);
        }
    }

	/// <summary>
	/// Opens the crystal shop through the same leave-then-load handshake as the tabs; GNBLayerLoad
	/// returns early if the shop is already current.
	/// </summary>
	void OnClickCashPlus()
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		if(current_layer != null)
		{
			current_layer.OnGNBLayerChange(delegate(bool is_complete)
			{
				if(is_complete)
				{
					GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
				}
			});
		}
		else
		{
			GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
		}
	}

    /// <summary>
    /// Pushes an OK/Cancel popup whose message handler simply pops it again.
    /// </summary>
    void OnClickGNBButton(GameObject button)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

    UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
    popup.popupTween = UIPopupTween.Tween;
    popup.onPopupMessage = (popupBase) =>
    {
      UIPopupBase.Pop(popupBase);
    };
  }

    /// <summary>
    /// Picks the background for the layer's LayerBGType, or none for None. It fades the old one
    /// out, fades the new one in, or cross-fades both over the same duration; the same texture is
    /// left alone. current_layer_bg changes only when the fade-out or fade-in completes.
    /// </summary>
    void ShowGNBBG(UIGNBLayer showLayer, float duration)
	{
		UITexture change_bg = null;
		LayerBGType type = showLayer.GetLayerBGType();
		if(type != LayerBGType.None)
		{
			change_bg = layerBGList[(int)type];
		}

		if(change_bg == null)
		{
			if(current_layer_bg != null)
			{
				HOTween.To(current_layer_bg, duration, new TweenParms()
					.Prop("alpha", 0f))
					.ApplyCallback(CallbackType.OnComplete, delegate ()
				{
						current_layer_bg.gameObject.SetActive(false);
						current_layer_bg = null;
					});
			}
			return;
		}

		// First background: start transparent, activate, then fade to full.
		if(current_layer_bg == null)
		{
			current_layer_bg = change_bg;
			current_layer_bg.alpha = 0f;
			current_layer_bg.gameObject.SetActive(true);

			HOTween.To(current_layer_bg, duration, new TweenParms()
				.Prop("alpha", 1f))
				.ApplyCallback(CallbackType.OnComplete, delegate ()
			{
					current_layer_bg = change_bg;
				});
		}
		else if(current_layer_bg != change_bg)
		{
			float duration2 = duration * .5f;
			HOTween.To(current_layer_bg, duration, new TweenParms()
				.Prop("alpha", 0f))
				.ApplyCallback(CallbackType.OnComplete, delegate()
			{
					current_layer_bg.gameObject.SetActive(false);
					current_layer_bg = change_bg;
				});
				
			change_bg.alpha = 0f;
			change_bg.gameObject.SetActive(true);
			HOTween.To(change_bg, duration, new TweenParms()
				.Prop("alpha", 1f));
		}
		else if(current_layer_bg == change_bg)
		{
			return;
		}
	}

	/// <summary>
	/// A negative bg_width sizes the backing sprite from the label, e.g. label width 200 gives 350;
	/// RootTitle uses the main label, every other type the sub label, and the unused one is hidden.
	/// </summary>
	void SetGNBTitleName(GNBTitleType title_type, string title_name, int bg_width)
	{
		if (title_type == GNBTitleType.RootTitle)
		{
			gnb_title.text = title_name;
			gnb_title_bg.width = (bg_width < 0) ? gnb_title.width + 150 : bg_width;
			gnb_title.gameObject.SetActive(true);
			gnb_title_sub.gameObject.SetActive(false);
		}
		else
		{
			gnb_title_sub.text = title_name;
			gnb_title_sub_bg.width = (bg_width < 0) ? gnb_title_sub.width + 150 : bg_width;
			gnb_title.gameObject.SetActive(false);
			gnb_title_sub.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Clears everything under the pattern holder first, so at most one attached child remains;
	/// null only clears. The child is reparented, reset to identity rotation and offset by margin.
	/// </summary>
	public void SetGNBTitleAttachChild(Transform child, Vector3 margin)
	{
		FGUtil.DestroyChild(trans_title_pattern);
		if (child != null)
		{
			child.parent = trans_title_pattern;
			child.localRotation = Quaternion.identity;
			child.localPosition = margin;
			child.gameObject.SetActive(true);
			NGUITools.MarkParentAsChanged(child.gameObject);
		}
	}

	/// <summary>
	/// Resolves title_key to game text and shows it with no attached child and automatic background
	/// width.
	/// </summary>
	public void ShowGNBTitleKey(string title_key, GNBTitleType show_title_type = GNBTitleType.SubTitle)
	{
		string title_name = Singleton<DataManager>.Instance.GetGameText(title_key);
		ShowGNBTitle(title_name, show_title_type, null, Vector3.zero, -1);
	}

	/// <summary>
	/// Resolves title_key to game text and forwards the child, margin and width unchanged.
	/// </summary>
	public void ShowGNBTitleKey(string title_key, GNBTitleType show_title_type, Transform child, Vector3 margin, int bg_width = -1)
	{
		string title_name = Singleton<DataManager>.Instance.GetGameText(title_key);
		ShowGNBTitle(title_name, show_title_type, child, margin, bg_width);
	}

	public void ShowGNBTitle(string title_name, GNBTitleType show_title_type = GNBTitleType.SubTitle)
	{
		ShowGNBTitle(title_name, show_title_type, null, Vector3.zero, -1);
	}

	/// <summary>
	/// From hidden it fades the panel in over 0.5s; to None it fades out, then clears state,
	/// removes the child and hides the panel. Otherwise it flips global_title to 90 degrees on X
	/// over 0.25s, swaps text and child while edge-on so the change is not seen, and turns back
	/// over 0.25s. titleType updates at once only when starting from hidden.
	/// </summary>
	public void ShowGNBTitle(string title_name, GNBTitleType show_title_type, Transform child, Vector3 margin, int bg_width = -1) 
	{
		float duration = 0.5f;
	
		if(titleType == GNBTitleType.None)// 이전 타이틀이 없을때
		{
				titleType = show_title_type;
				if (show_title_type == GNBTitleType.None)//타이틀을 감추기
				{
					panel_title.gameObject.SetActive(false);
				}
				else//타이틀을 출력
				{
					SetGNBTitleName(show_title_type, title_name, bg_width);
					SetGNBTitleAttachChild(child, margin);
					panel_title.alpha = 0f;
					panel_title.gameObject.SetActive(true);
					HOTween.To(panel_title, duration, new TweenParms()
									.Prop("alpha", 1f));
				}
			}
		else // 이전 타이틀이 있을때
		{
			if(show_title_type == GNBTitleType.None) // 타이틀을 감출때
			{
				// 알파 0
				panel_title.alpha = 1f;
				HOTween.To(panel_title, duration, new TweenParms()
								.Prop("alpha", 0f))
								 .ApplyCallback(CallbackType.OnComplete, delegate()
								{
									titleType = show_title_type;
									FGUtil.DestroyChild(trans_title_pattern);
									panel_title.gameObject.SetActive(false);
								});
			}
			else // 타이틀을 갱신 시키기
			{
				Sequence sequence = new Sequence();

				TweenParms params2 = new TweenParms();
				params2.Prop("localRotation", Quaternion.Euler(90f, 0f, 0f));
				params2.OnComplete(delegate()
				{
					titleType = show_title_type;
					SetGNBTitleName(show_title_type, title_name, bg_width);
					SetGNBTitleAttachChild(child, margin);
				});
				sequence.Append(HOTween.To(global_title, duration * 0.5f, params2));
				params2 = new TweenParms();
				params2.Prop("localRotation", Quaternion.Euler(0f, 0f, 0f));
				sequence.Append(HOTween.To(global_title, duration * 0.5f, params2));
				sequence.Play();
			}
		}
	}

	/// <summary>
	/// Variant of ShowGNBTitle with a start delay, time-scale-independent tweens and an onFinished
	/// callback that runs after titleType is updated; it never attaches a child and always sizes
	/// the background automatically.
	/// </summary>
	void ShowGNBTitle1(GNBTitleType show_title_type, string title_name, float duration, float delay, Action onFinished)
	{
		UpdateType updateType = UpdateType.TimeScaleIndependentUpdate;
		
		Action onShowFinished = delegate()
		{
			titleType = show_title_type;
			if(onFinished != null)
			{
				onFinished();
			}
		};

		if(titleType == GNBTitleType.None)
		{
			if(show_title_type == GNBTitleType.None)
			{
				panel_title.gameObject.SetActive(false);
				onShowFinished();
			}
			else
			{
				panel_title.gameObject.SetActive(true);
				
				panel_title.alpha = 0f;
				TweenParms params2 = new TweenParms();
				params2.Prop("alpha", 1f);
				params2.Delay(delay);
				params2.UpdateType(updateType);
				params2.OnComplete(delegate()
				{
					onShowFinished();
				});
				HOTween.To(panel_title, duration, params2);

				// Label text is set right after the fade-in starts, while the panel is still
				// transparent.
				SetGNBTitleName(show_title_type, title_name, -1);
			}
		}
		else
		{
			if(show_title_type == GNBTitleType.None)
			{
				panel_title.alpha = 1f;
				TweenParms params2 = new TweenParms();
				params2.Prop("alpha", 0f);
				params2.Delay(delay);
				params2.UpdateType(updateType);
				params2.OnComplete(delegate()
				{
					panel_title.gameObject.SetActive(false);
					onShowFinished();
				});
				HOTween.To(panel_title, duration, params2);
			}
			else
			{
				Sequence sequence = new Sequence();
				TweenParms params2 = new TweenParms();
				params2.Prop("localRotation", Quaternion.Euler(90f, 0f, 0f));
				params2.Delay(delay);
				params2.UpdateType(updateType);
				// The text swap happens at the edge-on midpoint; onFinished waits for the second
				// half of the flip.
				params2.OnComplete(delegate()
				{
					SetGNBTitleName(show_title_type, title_name, -1);
				});
				sequence.Append(HOTween.To(global_title, duration * 0.5f, params2));
				params2 = new TweenParms();
				params2.Prop("localRotation", Quaternion.Euler(0f, 0f, 0f));
				params2.UpdateType(updateType);
				params2.OnComplete(delegate()
				{
					onShowFinished();
				});
				sequence.Append(HOTween.To(global_title, duration * 0.5f, params2));
				sequence.Play();
			}
		}
	}
	
    /// <summary>
    /// Returns the current layer when the mode is already shown and null when the layer fails to
    /// load, leaving state unchanged. The first layer appears at once with no background fade.
    /// Later switches disable input, fade when the main layer is on either side and slide left
    /// otherwise, and only the incoming layer's completion unloads the old layer and restores
    /// input.
    /// </summary>
    public UIGNBLayer GNBLayerLoad(GNBLayerMode layerMode)
	{
		if(current_layer != null && current_layer.gnbLayerMode == layerMode)
		{
			return current_layer;
		}

		UIGNBLayer loadLayer = UIGNBLayer.LayerLoad(layerMode);
		if(loadLayer == null)
		{
			return null;
		}
		// Tab focus follows the root mode of the loaded layer, so nested screens keep their parent
		// tab highlighted.
		GNBLayerMode gnbType = UIGNBLayer.LayerRoot(loadLayer.gnbLayerMode);
		SetTabFocus(gnbType);

		if(current_layer == null)
		{
			is_move_layer = false;
			current_layer = loadLayer;
			ShowGNBBG(current_layer, 0f);
			return loadLayer;
		}

		isTouchUI = false;
		is_move_layer = true;
		if(current_layer.gnbLayerMode == GNBLayerMode.GNB_Main || loadLayer.gnbLayerMode == GNBLayerMode.GNB_Main)
		{
			// The outgoing layer gets no callback; all bookkeeping waits for the incoming
			// animation.
			current_layer.OnGNBFadeMode(GNBFadeMode.FadeOut, 0f, null);
			loadLayer.OnGNBFadeMode(GNBFadeMode.FadeIn, 0f, delegate ()
			{
				UIGNBLayer.UnLoadLayer(current_layer);
				current_layer = loadLayer;
				isTouchUI = true;
				is_move_layer = false;
            });
			ShowGNBBG(loadLayer, 0.5f);
			return loadLayer;
		}

		current_layer.OnGNBFadeMode(GNBFadeMode.SlideOutLeft, 0f, null);
		loadLayer.OnGNBFadeMode(GNBFadeMode.SlideInLeft, 0f, delegate ()
		{
			UIGNBLayer.UnLoadLayer(current_layer);
			current_layer = loadLayer;
			isTouchUI = true;
			is_move_layer = false;
		});
		ShowGNBBG(loadLayer, 0.5f);
		return loadLayer;
	}

	/// <summary>
	/// Mirror of GNBLayerLoad for going back: the same early returns and main-layer fade, but
	/// non-main layers slide right.
	/// </summary>
	public UIGNBLayer GNBLayerBack(GNBLayerMode backLayerMode)
	{
		if(current_layer != null && current_layer.gnbLayerMode == backLayerMode)
		{
			return current_layer;
		}

        UIGNBLayer parentLayer = UIGNBLayer.LayerLoad(backLayerMode);
		if(parentLayer == null)
		{
			return null;
		}

		GNBLayerMode gnbType = UIGNBLayer.LayerRoot(parentLayer.gnbLayerMode);
		SetTabFocus(gnbType);

		if(current_layer == null)
		{
			is_move_layer = false;
			current_layer = parentLayer;
			ShowGNBBG(current_layer, 0f);
			return parentLayer;
		}

		isTouchUI = false;
		is_move_layer = true;
		if(current_layer.gnbLayerMode == GNBLayerMode.GNB_Main || parentLayer.gnbLayerMode == GNBLayerMode.GNB_Main)
		{
			current_layer.OnGNBFadeMode(GNBFadeMode.FadeOut, 0f, null);
			parentLayer.OnGNBFadeMode(GNBFadeMode.FadeIn, 0f, delegate ()
			{
				UIGNBLayer.UnLoadLayer(current_layer);
				current_layer = parentLayer;
				isTouchUI = true;
				is_move_layer = false;
			});
			ShowGNBBG(parentLayer, 0.5f);
			return parentLayer;
		}

		current_layer.OnGNBFadeMode(GNBFadeMode.SlideOutRight, 0f, null);
		parentLayer.OnGNBFadeMode(GNBFadeMode.SlideInRight, 0f, delegate ()
		{
			UIGNBLayer.UnLoadLayer(current_layer);
			current_layer = parentLayer;
			isTouchUI = true;
			is_move_layer = false;
		});
		ShowGNBBG(parentLayer, 0.5f);
		return parentLayer;
	}

    /// <summary>
    /// If the current battle team has a friend character, its helper entry is removed by user_oid
    /// and the friend slot is cleared.
    /// </summary>
    private void ResetTeamFriend()
    {
        DataManager dataManager = Singleton<DataManager>.Instance;
        BattleTeam team = dataManager.GetCurrentBattleTeam();

        if (team != null)
        {
            UserCharacter character = team.GetFriendCharacter();

            if (character != null)
            {
                dataManager.RemoveUserHelperData(character.UserUnit.user_oid);
                dataManager.SetFriendCharacter(null);
            }
        }
    }

	/// <summary>
	/// Runs after every pending sync finishes. The first time, tracked by the static is_notice_once
	/// flag, a handled URL scheme stops here; otherwise the web notice opens and the attendance
	/// popup follows when it closes. Later calls go straight to the attendance popup when
	/// attendance is due.
	/// </summary>
	public void EventViewHandler()
	{
        StartCoroutine(LoadChangeDataList(delegate ()
        {
            appManager.GoogleAchieveHandle();
			if(!MainGNBScene.is_notice_once)
			{
				MainGNBScene.is_notice_once = true;
				if(AppManager.UrlSchemeHandle(Singleton<NativeManager>.Instance.GetUrlScheme()))
				{
					return;
				}
				AppManager.WebViewNotice(null, delegate(){
					if(UIPopupAttendance.IsAttendance)
					{
						UIPopupAttendance.ShowPopupAttendance();
					}
				});
			}
			else if(UIPopupAttendance.IsAttendance)
			{
				UIPopupAttendance.ShowPopupAttendance();
			}
        }));
    }

	public void ReloadChangeData()
	{
		StartCoroutine(LoadChangeDataList(null));
	}

	/// <summary>
	/// Runs synchronously and yields nothing. Each call issues at most one request, for the first
	/// pending flag in the order attendance, achievements, postbox, friends, collection. The result
	/// handler calls this method again, so the chain ends only once every flag checked here is
	/// false; then the progress indicator is hidden and onComplete runs if given.
	/// </summary>
	public IEnumerator LoadChangeDataList(Action onComplete)
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		
		Action<ApiHttpResult> actionResult = delegate(ApiHttpResult result)
		{
			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result,
					new PopupMessage(delegate(UIPopupBase popupBase)
					{
						StartCoroutine(LoadChangeDataList(onComplete));
					})
				);
				return;
			}

			// This runs on success. After an error the list is reloaded when the popup is
			// confirmed.
			StartCoroutine(LoadChangeDataList(onComplete));
		};

		if (apiManager.SyncResult.is_sync_attendance)
		{
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiAttendance(actionResult));
		}
		else if(Singleton<TimeManager>.Instance.Now.DayOfYear != appManager.AttendanceEvent.regdate.DayOfYear)
		{
			apiManager.SyncResult.is_sync_attendance = true;
			StartCoroutine(LoadChangeDataList(onComplete));
		}
		else if (apiManager.SyncResult.is_sync_achieve)
		{
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiAchievementList(actionResult));
		}
		else if (apiManager.SyncResult.is_sync_postbox)
		{
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiPostBoxList(actionResult));
		}
		else if (apiManager.SyncResult.is_sync_friend)
		{
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiGetUserFriendList(actionResult));
		}
		else if (apiManager.SyncResult.is_sync_collection)
		{
			apiManager.ShowProgress = true;
			StartCoroutine(apiManager.ApiCollection(actionResult));
		}
		else
		{
			apiManager.ShowProgress = false;
			if (onComplete != null)
			{
				onComplete();
			}
		}
		yield break;
	}

	/// <summary>
	/// Flies a crystal trail from start_target, or from its spawn point when null, to the cash
	/// label over one second along a curved path. On arrival the shine appears and the trail is
	/// destroyed, and the shine is removed one second later.
	/// </summary>
	public void CrystalIncreaseEFT(Transform start_target)
	{
		GameObject tailEff = NGUITools.AddChild(gameObject, ResourceHelper.LoadPrefab("UI/ef_crystal_tail"));
		GameObject shineEff = NGUITools.AddChild(gameObject, ResourceHelper.LoadPrefab("UI/ef_crystal_shine"));
		Transform target = ui_Cash.transform;
		Transform start = tailEff.transform;

		if(start_target != null)
		{
			start.position = start_target.position;
		}
		shineEff.transform.position = target.position;
		shineEff.SetActive(false);

		// Control points sit 10%, 30% and 60% along the line, pushed sideways by the perpendicular
		// (y, -x); e.g. direction (10,0,0) puts the first point at start plus (1,-1,0). The middle
		// point's offset is randomly scaled by 1 to 1.5.
		Vector3 target_dir = target.position - start.position;
		Vector3[] path = new Vector3[]{
			start.position + target_dir * 0.1f + new Vector3(target_dir.y, -target_dir.x, target_dir.z) * 0.1f,
			start.position + target_dir * 0.3f + new Vector3(target_dir.y, -target_dir.x, target_dir.z) * 0.15f * UnityEngine.Random.Range(1, 1.5f),
			start.position + target_dir * 0.6f + new Vector3(target_dir.y, -target_dir.x, target_dir.z) * 0.1f,
			target.position};

		Sequence sequence = new Sequence();
		sequence.Append(HOTween.To(start, 1f, new TweenParms()
				.Prop("position", new Holoville.HOTween.Plugins.PlugVector3Path(path, EaseType.EaseInOutCubic, PathType.Curved))
				.OnComplete(delegate ()
				{
					shineEff.SetActive(true);
					Destroy(tailEff);
				})));

		sequence.AppendInterval(1f);
		sequence.AppendCallback(delegate ()
		{
			Destroy(shineEff);
		});
		// At 1.5 seconds the flag is cleared before the UserInfo event is raised, so the handler
		// refreshes the labels instead of starting another effect.
		sequence.InsertCallback(1.5f, delegate ()
		{
			is_crystal_increase = false;
			start_target = null;
			AppManager.OnChangeExecute(ApiChangeEventType.UserInfo);
		});
		sequence.Play();
	}
}
