/*
 * Shows the player's seven battle teams as pages in a centring scroll view. Centring a page makes
 * it DataManager's current team and redraws the stats, the emblem and the reset button. Tapping a
 * unit slot opens the unit picker for that slot and hands over the edit flag, the saved team index
 * and the scroll position. Reset, auto-fill and slot edits change both the page widgets and
 * DataManager, and set IsModifyTeam. Leaving the screen uploads the teams first, but only if the
 * current team changed or something was edited.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class UIUnitTeam : UIGNBLayer 
{
	private Transform		trans_root;

	private UIScrollView	ui_scroll;
	private UIWrapContent	ui_wrapcontent;
	private UICenterOnChild ui_center_child;
	private UIPageList		ui_pagelist;

	private UITeamStatInfo	ui_team_stat;
	private GameObject		ui_emblem_icon;
	private UILabel			ui_emblem_name;
	private UILabel			ui_emblem_desc;
	private UILabel			ui_no_emblem;
	private UILabel			ui_teamNum;

	private UISprite		btn_reset;

	public bool IsModifyTeam { get; set; }
	/// <summary>
	/// Team index at the last successful save; a change from it triggers an upload on leaving.
	/// </summary>
	public int	LastTeamIndex { get; set; }
	
	public float SavePosition { get; set; }

	void Awake()
	{
		InitUI();
		// Starts from the current team, so only a later change of page or an edit causes a save.
		LastTeamIndex = Singleton<DataManager>.Instance.currentBattleTeam;
		// Matches the seven pages that LoadTeamSet fills.
		ui_pagelist.pageMax = 7;
	}	
	
	void Start () 
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("title_unit_team", GNBTitleType.SubTitle);
		// The pages are filled first, because centring reads the child with the current team's
		// index.
		LoadTeamSet();
		SelectedOnCenter();
	}
	
	public override void OnGNBLayerChange(Action<bool> onComplete)
	{
		
		if (this.LastTeamIndex != Singleton<DataManager>.Instance.currentBattleTeam || IsModifyTeam)
		{
			ApplyApiTeamSetting((is_success) =>
			{				
				// The saved state is updated only on success, so a failed upload is tried again on
				// the next leave.
				if (is_success == true)
				{
					this.IsModifyTeam	= false;
					LastTeamIndex 		= Singleton<DataManager>.Instance.currentBattleTeam;
				}

				onComplete(is_success);
			});
		}
		else
		{
			onComplete (true);
		}
	}

	/// <summary>
	/// Always returns null at once; the real step back happens only after the save reports success.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		OnGNBLayerChange((onComplete) =>
		{
			if (onComplete == true)
				base.OnGNBLayerBack();
		});

		return null;
	}
	
	private void InitUI()
	{
		trans_root 		= transform;

		// Paths are fixed names in the prefab; a missing child makes FindChild return null and the
		// next call throws.
		ui_scroll 		= trans_root.FindChild("ui_team/ui_scroll").GetComponent<UIScrollView>();
		ui_wrapcontent 	= trans_root.FindChild("ui_team/ui_scroll/contents").GetComponent<UIWrapContent>();
		ui_center_child = ui_wrapcontent.GetComponent<UICenterOnChild>();
		
		ui_team_stat = NGUITools.AddChild(gameObject, UITeamStatInfo.LoadPrefab()).GetComponent<UITeamStatInfo>();
		ui_team_stat.transform.localPosition = new Vector3(0, 70f);

		ui_pagelist 	= trans_root.FindChild("ui_pagelist").GetComponent<UIPageList>();
		ui_pagelist.onClickPage = OnClickPage;
		ui_emblem_icon 	= trans_root.FindChild("ui_team_desc/ui_icon").gameObject;
		ui_emblem_name	= trans_root.FindChild("ui_team_desc/ui_name").GetComponent<UILabel>();
		ui_emblem_desc 	= trans_root.FindChild("ui_team_desc/ui_desc").GetComponent<UILabel>();
		ui_no_emblem	= trans_root.FindChild("ui_team_desc/ui_no_emblem").GetComponent<UILabel>();
		ui_teamNum		= trans_root.FindChild("ui_teamNum").GetComponent<UILabel>();

		FGEventListener.Get( trans_root.FindChild("ui_team/btns/btn_left").gameObject).onClick 	= OnClickButtonLeft;
		FGEventListener.Get( trans_root.FindChild("ui_team/btns/btn_right").gameObject).onClick 	= OnClickButtonRight;

		btn_reset = trans_root.FindChild("btn_reset").GetComponent<UISprite>();
		FGEventListener.Get( btn_reset.gameObject).onClick 	= OnClickButtonReset;
		
		FGEventListener.Get( trans_root.FindChild("btn_auto").gameObject).onClick 	= OnClickButtonAuto;
	}	
	
	private void SelectedOnCenter()
	{
		// Turns off any running spring motion so it cannot override the jump to the current team.
		SpringPanel sp = ui_scroll.GetComponent<SpringPanel>();
		if (sp != null)
			sp.enabled = false;
		
		ui_center_child.onCenter = OnCenterScrollView;
		
		Transform target = ui_wrapcontent.transform.GetChild(Singleton<DataManager>.Instance.currentBattleTeam);
		if (target != null)
		{
			FGUtil.ScrollOnCenter(ui_scroll, target);
			// Called directly so the page number and the info panels show the current team right
			// away.
			OnCenterScrollView(target.gameObject);
		}
	}

	private void LoadTeamSet()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		// Needs at least seven children under the wrap content. Page i is placed at x = i *
		// itemSize; with itemSize 600, page 3 sits at 1800.
		for(int i = 0; i < 7; i++)
		{
			BattleTeam battleTeam = dataManager.GetBattleTeamIndex(i);

			GameObject obj = ui_wrapcontent.transform.GetChild(i).gameObject;
			obj.name = string.Format("teamset_{0:00}", i);
			obj.transform.localPosition = new Vector3(i * ui_wrapcontent.itemSize, 0);
			
			UITeamSet teamSet = obj.GetComponent<UITeamSet>();
			teamSet.onClickUnit = OnClickTeamSetUnit;
			for(int j = 0; j < 3 ; j++)
			{
				teamSet.SetTeamUnit(j, battleTeam.GetUserCharacter(j));
			}
		}

	}

	private void ClearTeamSet()
	{
		Transform contents = ui_wrapcontent.transform;
		// Walks backwards so that the remaining indices stay valid during the loop.
		for(int i = contents.childCount-1; i >=0 ; i--)
		{
			NGUITools.Destroy(contents.GetChild(i).gameObject);
		}

		// Object destruction in Unity takes effect later in the frame, so detaching empties
		// childCount right away.
		contents.DetachChildren();
	}

	private void ResetButtonEnable()
	{
		DataManager dataManager = Singleton<DataManager>.Instance;
		int index = dataManager.currentBattleTeam;
		// Team 0 cannot be reset; its button is greyed and its collider turned off.
		if (index == 0)
		{
			btn_reset.color = Color.grey;
			btn_reset.GetComponent<BoxCollider2D>().enabled = false;
		}
		else
		{
			btn_reset.color = Color.white;
			btn_reset.GetComponent<BoxCollider2D>().enabled = true;
		}
	}

	private void SetTeamStats()
	{
		// ui_team_stat
		BattleTeam battleTeam = Singleton<DataManager>.Instance.GetCurrentBattleTeam();
		ui_team_stat.SetTeamStats(battleTeam.GetMyUserCharacterList());
	}

	private void SetCurrentTeamInfo()
	{
		BattleTeam 		battleTeam 	= Singleton<DataManager>.Instance.GetCurrentBattleTeam();
		ExEmblemData 	emblem 		= null;

		// The emblem comes only from the unit in slot 0; an empty slot 0 shows the no-emblem
		// label.
		UserCharacter 	emblemUnit 	= battleTeam.GetUserCharacter(0);
		if (emblemUnit != null)
			emblem = emblemUnit.GetEmblemData();

		// pageNow is 1-based, so team index 2 is labelled as team 3.
		ui_teamNum.text = string.Format("{0} {1}", Singleton<DataManager>.Instance.GetGameText("team"), ui_pagelist.pageNow );

		if (emblem == null)
		{
			ui_emblem_icon.gameObject.SetActive(false);
			ui_emblem_name.gameObject.SetActive(false);
			ui_emblem_desc.gameObject.SetActive(false);

			ui_no_emblem.gameObject.SetActive(true);
		}
		else
		{
			// Only the first child is destroyed before the new icon is added under the same
			// parent.
			if (ui_emblem_icon.transform.childCount > 0)
			{
				UnityEngine.Object.Destroy(ui_emblem_icon.transform.GetChild(0).gameObject);
			}
			
			ui_emblem_icon.gameObject.SetActive(true);
			ui_emblem_name.gameObject.SetActive(true);
			ui_emblem_desc.gameObject.SetActive(true);
			
			ui_no_emblem.gameObject.SetActive(false);			
			
			GameObject emblemObj = NGUITools.AddChild( ui_emblem_icon, ResourceHelper.LoadPrefab("prefabs/Unit/ui_emblem_icon"));
			Singleton<DataManager>.Instance.EmblemObjectSetting(emblemObj, emblem.teamId, false);
			emblemObj.name = "emblemObj";
			
			ui_emblem_name.text = emblem.SkillName;
			ui_emblem_desc.text = emblem.SkillDescription;
		}

	}

	/// <summary>
	/// Shows the progress indicator during the upload. onSuccess may be null. On an API error it
	/// reports false only after the error popup closes. Otherwise it reports the server's
	/// isSuccess.
	/// </summary>
	private void ApplyApiTeamSetting(Action<bool> onSuccess)
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine( apiManager.ApiTeamSettingAll((result) =>
		{
			apiManager.ShowProgress = false;
			if (result.isApiError == true)
			{
				apiManager.ShowApiErrorPopup(result, (popupBase) =>
				{
					if (onSuccess != null) 
						onSuccess(false);
				});
				return;			
			}
			
			if (onSuccess != null) 
				onSuccess(result.isSuccess);
			
		}) );
	}

	private void OnClickPage(int page_num)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// Wraps by one full turn, so 0 becomes 7 and 8 becomes 1. This covers the single steps
		// from the arrow buttons.
		if (page_num < 1)
		{
			page_num = ui_pagelist.pageMax + page_num;
		}
		else if (page_num > ui_pagelist.pageMax)
		{
			page_num = page_num - ui_pagelist.pageMax;
		}
		
		int index = page_num - 1;
		Transform target = ui_wrapcontent.transform.GetChild(index);

		ui_center_child.CenterOn(target);
	}
	
	/// <summary>
	/// Finds the centred page's index by scanning the children. The team and panels are updated
	/// only when the page number actually changes.
	/// </summary>
	private void OnCenterScrollView(GameObject centeredObject)
	{
		int nIndex = -1;
		
		Transform contents = ui_wrapcontent.transform;
		for(int i = 0; i < contents.childCount; i++)
		{
			if (contents.GetChild(i) == centeredObject.transform)
			{
				nIndex = i;
				break;
			}
		}

		int pageNum = nIndex + 1;
		if (ui_pagelist.pageNow != pageNum)
		{
			ui_pagelist.pageNow = pageNum;
			
			// This is the only place where paging changes the current team; later saves and edits
			// act on this index.
			Singleton<DataManager>.Instance.currentBattleTeam = nIndex;
			
			SetTeamStats();
			SetCurrentTeamInfo();
			ResetButtonEnable();
		}
	}

	private void OnClickTeamSetUnit(UITeamSet teamSet, int index)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// The setter of SelectTeamPosition reads the current team, which centring has already set.
		// The state is passed so the picker can hand it back when it returns.
		UIUnitListTeamSet ui_unit = (UIUnitListTeamSet)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Select);
		ui_unit.SelectTeamPosition 	= index;
		ui_unit.LastTeamIndex 		= this.LastTeamIndex;
		ui_unit.IsModifyTeam 		= this.IsModifyTeam;
		ui_unit.SavePosition		= this.SavePosition;
	}

	private void OnClickButtonLeft()
	{		
		int page = ui_pagelist.pageNow - 1;
		OnClickPage(page);
	}
	
	private void OnClickButtonRight()
	{
		int page = ui_pagelist.pageNow + 1;
		OnClickPage(page);
	}
	
	private void OnClickButtonReset()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		DataManager dataManager = Singleton<DataManager>.Instance;
		int index = dataManager.currentBattleTeam;
		// Team 0 is never cleared, matching ResetButtonEnable.
		if (index == 0)
			return;
		

		UITeamSet teamSet = ui_wrapcontent.transform.GetChild(index).GetComponent<UITeamSet>();
		if (teamSet != null)
		{
			teamSet.SetTeamUnit(0, null);
			teamSet.SetTeamUnit(1, null);
			teamSet.SetTeamUnit(2, null);
						
			// A uid of 0 is written for each emptied slot, both here and in auto-fill.
			dataManager.SetUserCharacter(index, 0, 0);
			dataManager.SetUserCharacter(index, 1, 0);
			dataManager.SetUserCharacter(index, 2, 0);
			IsModifyTeam = true;
		}
		
		SetTeamStats();
		SetCurrentTeamInfo();
	}
	
	private void OnClickButtonAuto()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		DataManager dataManager = Singleton<DataManager>.Instance;
		int index = dataManager.currentBattleTeam;
		
		// Empties the team, then fills it with the three strongest eligible units. Units marked
		// NO_BATTLE are skipped, as are those CheckSameUnit rejects. If fewer qualify, the
		// remaining slots stay empty.
		UITeamSet teamSet = ui_wrapcontent.transform.GetChild(index).GetComponent<UITeamSet>();
		for(int i = 0; i < 3; i++)
		{
			teamSet.SetTeamUnit(i, null);
			dataManager.SetUserCharacter(index, i, 0);
		}
		
		List<UserCharacter> units = dataManager.GetUserCharacterList();
		// Sorted strongest first by CompareUserCharacter.
		units.Sort(CompareUserCharacter);
		
		int sett = 0;
		for(int i = 0; i < units.Count; i++)
		{
			if (sett >= 3)
				break;

			if (units[i].IsLimitType(CharacterLimitType.NO_BATTLE))
				continue;
			
			if (teamSet.CheckSameUnit(units[i])) continue;
			teamSet.SetTeamUnit(sett, units[i]);
			dataManager.SetUserCharacter(index, sett, units[i].uid);
			
			sett++;
		}
		
		IsModifyTeam = true;
		
		SetTeamStats();
		SetCurrentTeamInfo();
	}
	
	/// <summary>
	/// Compares by attack + hp + attackDistance, strongest first: y is compared to x, which
	/// reverses the order. For example, x summing 500 and y summing 800 gives 1, so y sorts ahead.
	/// </summary>
	private int CompareUserCharacter(UserCharacter x, UserCharacter y) 
	{
		
		int xsum = x.attack + x.hp + x.attackDistance;
		int ysum = y.attack + y.hp + y.attackDistance;

		return ysum.CompareTo(xsum);
	}
}
