/*
 * Drives a carousel of battle teams in a wrapping scroll view with a seven-page indicator.
 * Centering a team, by swipe, page click or the arrows, makes it DataManager's currentBattleTeam
 * and refreshes the stat panel, the emblem panel and the start button. Changes reach the server
 * only when the layer is left: OnGNBLayerChange calls the team-setting API if the current team
 * index differs from LastTeamIndex or IsModifyTeam is set. Clicking a team slot opens the unit
 * picker and hands it LastTeamIndex, IsModifyTeam and SavePosition, so unsaved state carries over.
 * Start checks inventory, the first slot, stage data and energy, then saves and loads the loading
 * scene.
 */
using System;
using UnityEngine;


public class UIQuestTeam : UIGNBLayer
{
	private UISprite			btn_start;

	private UIScrollView		ui_scroll;
	private UIWrapContent		ui_wrapcontent;
	private UICenterOnChild		ui_center_child;

	private UIPageList			ui_pagelist;
	private UITeamStatInfo   	ui_team_stat;

	// emblem
	private GameObject			ui_emblem_icon;

	private UILabel				ui_emblem_name;
	private UILabel				ui_emblem_desc;
	private UILabel				ui_no_emblem;

	private UILabel				ui_teamNum;

	private	DataManager			dataManager;
	private ApiManager			apiManager;

	// 서버에 동기화 된 modify team 데이터
	public bool					IsModifyTeam { get; set; }
	/// <summary>
	/// Team index as last synced with the server; compared with currentBattleTeam to decide whether
	/// a save is needed.
	/// </summary>
	public int					LastTeamIndex { get; set; }
	/// <summary>
	/// Only handed on to the unit picker in this code.
	/// </summary>
	public float				SavePosition { get; set; }

	private void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;
		apiManager	= Singleton<ApiManager>.Instance;

		InitUI();

		LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
		// OnClickPage wraps page numbers using this maximum, and pages map one-to-one onto the
		// wrap content's children.
		ui_pagelist.pageMax = 7;
	}

	private void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_team_select", GNBTitleType.SubTitle);

		LoadTeamList();
		// The carousel items are positioned in LoadTeamList before SelectedOnCenter looks one up
		// by currentBattleTeam.
		SelectedOnCenter();
	}

	public override void OnGNBLayerChange(Action<bool> onComplete)
	{
		if (LastTeamIndex != Singleton<DataManager>.Instance.currentBattleTeam || IsModifyTeam)
		{
			// 서버에 저장.
			ApplyApiTeamSetting((is_success) =>
			{
				if (is_success)
				{
					IsModifyTeam = false;
					LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
				}
				// On failure LastTeamIndex and IsModifyTeam stay as they were, so the next layer
				// change tries the save again.
				onComplete(is_success);
			});
		}
		else
		{
			onComplete(true);
		}
	}

	public override UIGNBLayer OnGNBLayerBack()
	{
		// Returns null at once; the real back step runs later through base.OnGNBLayerBack, and
		// only if the save succeeded, so on failure the player stays on this layer.
		OnGNBLayerChange((onComplete) =>
		{
			if (onComplete)
			{
				base.OnGNBLayerBack();
			}
		});

		return null;
	}

	private void InitUI()
	{
		Transform tf			= transform;
		ui_scroll				= tf.FindChild("ui_team/ui_scroll").GetComponent<UIScrollView>();
		ui_wrapcontent			= tf.FindChild("ui_team/ui_scroll/ui_contents").GetComponent<UIWrapContent>();
		ui_center_child			= ui_wrapcontent.GetComponent<UICenterOnChild>();

		ui_team_stat			= NGUITools.AddChild(gameObject, UITeamStatInfo.LoadPrefab()).GetComponent<UITeamStatInfo>();
		// The stat panel is created from its own prefab and placed 70 units above this layer's
		// origin.
		ui_team_stat.transform.localPosition = new Vector3(0.0f, 70.0f);

		ui_emblem_icon			= tf.FindChild("ui_team_desc/ui_icon").gameObject;
		ui_emblem_name			= tf.FindChild("ui_team_desc/ui_name").GetComponent<UILabel>();
		ui_emblem_desc			= tf.FindChild("ui_team_desc/ui_desc").GetComponent<UILabel>();
		ui_no_emblem			= tf.FindChild("ui_team_desc/ui_no_emblem").GetComponent<UILabel>();

		ui_teamNum				= tf.FindChild("ui_teamNum").GetComponent<UILabel>();
		ui_pagelist				= tf.FindChild("ui_page_list").GetComponent<UIPageList>();
		ui_pagelist.onClickPage = OnClickPage;

		// Button
		btn_start				= tf.FindChild("btn_start").GetComponent<UISprite>();
		FGEventListener.Get(btn_start.gameObject).onClick		= OnClickButtonStart;
		FGEventListener.Get(tf.FindChild("ui_team/btns/btn_left").gameObject).onClick = OnClickButtonLeft;
		FGEventListener.Get(tf.FindChild("ui_team/btns/btn_right").gameObject).onClick		= OnClickButtonRight;
	}

	private void SelectedOnCenter()
	{
		// 바운스 방지.
		SpringPanel spring_panel = ui_scroll.GetComponent<SpringPanel>();
		if (spring_panel != null)
		{
			spring_panel.enabled = false;
		}

		// snap for child element.
		ui_center_child.onCenter = OnCenterScrollView;
		Transform ctf = ui_wrapcontent.transform.GetChild(dataManager.currentBattleTeam);
		if (ctf != null)
		{
			FGUtil.ScrollOnCenter(ui_scroll, ctf);
			// Called directly so the stats, emblem and button are filled for the starting team
			// without waiting for a centering event.
			OnCenterScrollView(ctf.gameObject);
		}
	}

	private void ClearTeam()
	{
		Transform tf = ui_wrapcontent.transform;
		for (int i = tf.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(tf.GetChild(i).gameObject);
		}
		tf.DetachChildren();
	}

	private void LoadTeamList()
	{
		BattleTeam[] battleTeamList = dataManager.GetBattleTeamList();
		bool isGuestFriend = false;

		// Guest status is taken from the helper of the first team's friend character only; when
		// that helper's status is not Complete, every team's friend label reads GUEST.
		if (battleTeamList != null && dataManager.GetUserHelper((long)battleTeamList[0].GetFriendCharacter().UserUnit.user_oid).status != FriendStatus.Complete)
		{
			isGuestFriend = true;
		}

		if (battleTeamList != null)
		{
			for (int i = 0; i < battleTeamList.Length; ++i)
			{
				BattleTeam team = dataManager.GetBattleTeamIndex(i);

				// Existing children of the wrap content are reused by index rather than created;
				// child i is placed at i times itemSize on the x axis.
				UITeamSetIcon pIcon = ui_wrapcontent.transform.GetChild(i).GetComponent<UITeamSetIcon>();
				pIcon.name = string.Format("item_{0:00}", i);

				pIcon.transform.localPosition = new Vector3((float)i * ui_wrapcontent.itemSize, 0.0f);
				pIcon.transform.localScale = new Vector3(0.95f, 0.95f);
				pIcon.onClickUnitIcon = OnClickTeamUnit;
				pIcon.SetTeamUnit(team);

				if (isGuestFriend)
				{
					pIcon.transform.FindChild("ui_friend").GetComponent<UILabel>().text = "[b]GUEST";
				}
			}
		}
	}

	private void SetTeamStats()
	{
		BattleTeam team = dataManager.GetCurrentBattleTeam();
		ui_team_stat.SetTeamStats(team.ToUserCharacterList());
	}

	private void SetTeamEmblem()
	{
		BattleTeam team = dataManager.GetCurrentBattleTeam();
		ExEmblemData emblem_data = null;

		// The emblem shown comes from the character in slot 0.
		var character = team.GetUserCharacter(0);

		if (character != null)
			emblem_data = character.GetEmblemData();

		// The team number shown is the 1-based page, not the 0-based team index.
		ui_teamNum.text = string.Format("{0} {1}", dataManager.GetGameText("team"), ui_pagelist.pageNow);

		if (emblem_data == null)
		{
			
			ui_emblem_icon.gameObject.SetActive(false);
			ui_emblem_name.gameObject.SetActive(false);
			ui_emblem_desc.gameObject.SetActive(false);
			ui_no_emblem.gameObject.SetActive(true);
		
		}
		else
		{
			// The previous emblem object is destroyed first, so only one sits under the icon.
			if (ui_emblem_icon.transform.childCount > 0)
			{
				Destroy(ui_emblem_icon.transform.GetChild(0).gameObject);
			}

			ui_emblem_icon.gameObject.SetActive(true);
			ui_emblem_name.gameObject.SetActive(true);
			ui_emblem_desc.gameObject.SetActive(true);
			ui_no_emblem.gameObject.SetActive(false);

			GameObject emblem_object			= NGUITools.AddChild(ui_emblem_icon, ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_icon"));
			dataManager.EmblemObjectSetting(emblem_object, emblem_data.teamId);
			emblem_object.name					= "emblemObj";
			
			ui_emblem_name.text					= emblem_data.SkillName;
			ui_emblem_desc.text					= emblem_data.SkillDescription;
		}
	}

	// 스크롤 뷰 끝
	private void OnCenterScrollView(GameObject centeredObject)
	{
		// The centered child's index becomes both page and team. For the third child, index 2
		// gives page 3 and currentBattleTeam 2; nothing is refreshed when the page is unchanged.
		int current_index = -1;
		Transform tf = ui_wrapcontent.transform;
		for (int i = 0; i < tf.childCount; ++i)
		{
			if (tf.GetChild(i) == centeredObject.transform)
			{
				current_index = i;
				break;
			}
		}

		int current_page = current_index + 1;

		if (ui_pagelist.pageNow != current_page)
		{
			ui_pagelist.pageNow		= current_page;
			dataManager.currentBattleTeam = current_index;

			SetTeamStats();
			SetTeamEmblem();

			StartButtonCheck();
		}
	}

	private void OnClickButtonLeft()
	{
		int page_num = ui_pagelist.pageNow - 1;
		OnClickPage(page_num);
	}

	private void OnClickButtonRight()
	{
		int page_num = ui_pagelist.pageNow + 1;
		OnClickPage(page_num);
	}

	// 페이지 클릭 처리.
	private void OnClickPage(int page_num)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Out-of-range pages wrap around: with pageMax 7, Left from page 1 asks for 0, which
		// becomes 7, and Right from 7 asks for 8, which becomes 1.
		if (page_num < 1)
		{
			page_num = ui_pagelist.pageMax + page_num;
		}
		else if (ui_pagelist.pageMax < page_num)
		{
			page_num -= ui_pagelist.pageMax;
		}

		int scene_index = page_num - 1;
		Transform tf = ui_wrapcontent.transform.GetChild(scene_index);
		// CenterOn fires onCenter, and OnCenterScrollView then updates the selection and panels.
		ui_center_child.CenterOn(tf);
	}
	
	private void OnClickTeamUnit(BattleTeam battleTeam, int team_index)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Only slots 0 to 2 are accepted.
		if (team_index < 0 || 3 <= team_index)
			return;

		UIUnitListTeamSet gnbLayer = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_TeamSelect) as UIUnitListTeamSet;
		// Unsaved sync state is copied to the picker so it can carry on the comparison made in
		// OnGNBLayerChange.
		gnbLayer.SelectTeamPosition = team_index;
		gnbLayer.LastTeamIndex = LastTeamIndex;
		gnbLayer.IsModifyTeam = IsModifyTeam;
		gnbLayer.SavePosition = SavePosition;
	}

    private void ApplyApiTeamSetting(Action<bool> onSuccess)
    {
		ApiManager api_manager		= Singleton<ApiManager>.Instance;
		api_manager.ShowProgress	= true;
		
		StartCoroutine(
			api_manager.ApiTeamSettingAll((result) =>
				{
					api_manager.ShowProgress = false;
	
					// An API error calls back with false only after its popup is closed; any other
					// result passes result.isSuccess.
					if (result.isApiError)
					{
						api_manager.ShowApiErrorPopup(result, (popupBase) =>
							{
								if (onSuccess != null) onSuccess(false);
							});
						return;
					}
					else
					{
						if (onSuccess != null) onSuccess(result.isSuccess);
					}
				}));
    }

	private void StartButtonCheck()
	{
		var currentTeam = dataManager.GetCurrentBattleTeam();

		// All three slots need a character with a nonzero char_id; the first empty slot greys the
		// start button and disables its collider.
		for (int i = 0; i < 3; ++i)
		{
			var character = currentTeam.GetUserCharacter(i);
			if (character == null || character.char_id == 0)
			{
				btn_start.color = Color.grey;
				btn_start.GetComponent<BoxCollider2D>().enabled = false;
				return;
			}
		}

		btn_start.color = Color.white;
		btn_start.GetComponent<BoxCollider2D>().enabled = true;
	}

	private void OnClickButtonStart()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Nothing starts while the inventory check returns true.
		if (Singleton<AppManager>.Instance.UserInventoryMaxCheck())
		{
			return;
		}

		BattleTeam team = dataManager.GetCurrentBattleTeam();
		var character = team.GetUserCharacter(0);

		if (character == null || character.char_id == 0)
			return;

		// 사용 가능 스테미너 갱신.
		ExStageData stageData = dataManager.GetStageDataById(dataManager.SelectedStageId);

		if (stageData == null)
		{
			apiManager.ShowApiErrorPopup(-1, dataManager.GetGameText("error_data_msg"), (popupBase) =>
				{
				});
			return;
		}

		// Energy is checked again here with the same cost formula the stage list uses.
		int energy = dataManager.NowEventAP(stageData.bc_cost);

		if (Singleton<AppManager>.Instance.userInfo.last_energy < energy)
		{
			apiManager.ShowApiErrorPopup(-1, dataManager.GetGameText("error_action_point_lack"), (popupBase) =>
				{
				});
			return;
		}

		// The team is saved first, and the loading scene is loaded only if the save succeeded or
		// nothing needed saving.
		OnGNBLayerChange((is_complete) =>
			{
				if (is_complete)
				{
					Application.LoadLevel(SceneMode.LoadingUI.ToString());
				}
			});
	}
}
