/*
 * Builds the mini-novel landing layer: a history row of thumbnails filled from DataManager's
 * history list, and a grid of team covers with a background sized to its rows. Tapping a thumbnail
 * opens a novel-view popup. Tapping a cover loads the team layer and hands it the current scroll
 * value, which that layer returns through SetScrollPosition on the way back.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMiniNovel : UIGNBLayer {

	GameObject prefabCover;
	GameObject prefabThumbnail;

	UIScrollView ui_scroll;
	UIGrid 		ui_grid_history;
	UIGrid 		ui_grid_team;
	UISprite	ui_team_bg;
	DataManager dataManager;

	List<UINovelCover> teamCoverList = new List<UINovelCover>();
	List<UINovelThumbnail> historyThumbList = new List<UINovelThumbnail>();
	
	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;

		Transform thisTransform = this.transform;
		ui_scroll				= thisTransform.FindChild("ui_contents/ui_scroll").GetComponent<UIScrollView>();
		ui_grid_history 		= thisTransform.FindChild("ui_contents/ui_scroll/ui_history/ui_list").GetComponent<UIGrid>();
		ui_grid_team 			= thisTransform.FindChild("ui_contents/ui_scroll/ui_team/ui_list").GetComponent<UIGrid>();
		ui_team_bg				= thisTransform.FindChild("ui_contents/ui_scroll/ui_team").GetComponent<UISprite>();

		// Loaded before LoadHistoryNovel and LoadTeamNovel, which instantiate these prefabs.
		prefabCover = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_novel_cover");
		prefabThumbnail = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_novel_thumbnail");

		// 히스토리 팀리스트 불러오기
		LoadHistoryNovel();

		// NovelTeamList 불러오기
		LoadTeamNovel();

		ui_scroll.ResetPosition ();
	}

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Novel;		
	}

	// Use this for initialization
	void Start () 
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_mininovel", GNBTitleType.SubTitle);
	}

	/// <summary>
	/// Receives the value captured in OnClickNovelCover when returning from the team layer; it does
	/// nothing when the scroll view has no vertical scrollbar.
	/// </summary>
	public void SetScrollPosition(float scroll_val)
	{
		if (ui_scroll.verticalScrollBar != null)
			ui_scroll.verticalScrollBar.value = scroll_val;
	}

	void LoadHistoryNovel()
	{
		// Thumbnails already under the history grid are reused and emptied, so repeated calls do
		// not stack new ones.
		historyThumbList.Clear();		

		UINovelThumbnail[] array = ui_grid_history.GetComponentsInChildren<UINovelThumbnail>();
		if (array != null)
		{
			for (int i = 0 ; i < array.Length ; i++)
			{
				historyThumbList.Add(array[i]);
				historyThumbList[i].NovelPerson = null;
				historyThumbList[i].AddDragScrollView();
			}
		}

		// Tops the row up to at least three slots; with one existing slot, indices 1 and 2 are
		// created, and with three or more existing, none are.
		for (int i = array.Length ; i < 3 ; i++)
		{
			GameObject item = NGUITools.AddChild(ui_grid_history.gameObject, prefabThumbnail);
			item.name = string.Format("ui_thumbnail_{0}", i);
		
			historyThumbList.Add (item.GetComponent<UINovelThumbnail>());
			historyThumbList[i].NovelPerson = null;
			historyThumbList[i].AddDragScrollView();
		}

		ui_grid_history.Reposition ();

		int listIndex = 0;
		List<int> indexList = dataManager.GetNovelPersonHistoryList();
		// Persons that exist and are unlocked fill slots in history order until the slots run out;
		// leftover slots keep a null NovelPerson, which the click handler ignores.
		for (int i = 0; i < indexList.Count; i++) 
		{
			ExportNovelPerson person = dataManager.GetNovelPersonByIdx(indexList[i]);
			if (person != null && person.IsUnlock)
			{
				
				if (listIndex >= historyThumbList.Count) break;
				
				UINovelThumbnail item = historyThumbList [listIndex];
				item.NovelPerson = person;
				item.onClick = this.OnClickNovelThumbnail;

				listIndex++;
			}
		}

	}

	void LoadTeamNovel()
	{
		FGUtil.DestroyChild(ui_grid_team.transform);
		teamCoverList.Clear();

		List<ExportNovelTeam> novelTeamList = dataManager.GetNovelTeamList();
		for (int i = 0; i < novelTeamList.Count; i++) 
		{
			ExportNovelTeam item	= novelTeamList[i];
			
			ExTeamData teamData = dataManager.GetTeamDataById(item.team_id);
			// Teams without team data get no cover; cover names keep the source index, so skipped
			// teams leave gaps in the numbering.
			if (teamData == null) continue;

			GameObject obj = NGUITools.AddChild(ui_grid_team.gameObject, prefabCover);
			obj.name = string.Format("cover_{0}", i);

			UINovelCover cover	=  	obj.GetComponent<UINovelCover>();
			cover.NovelTeam 	= 	item;
			cover.AddDragScrollView();
			cover.onClick 		= 	this.OnClickNovelCover;

			teamCoverList.Add(cover);
		}

		ui_grid_team.Reposition();

		// The background grows with the number of grid rows, at least one: 7 covers at 3 per line
		// give ceil(2.33) = 3 rows, so the height is 100 + 3 × cellHeight.
		int lineCount = Mathf.CeilToInt((float)teamCoverList.Count / (float)ui_grid_team.maxPerLine);
		lineCount = lineCount<1? 1 : lineCount;
		ui_team_bg.height = 100+(int)(lineCount * ui_grid_team.cellHeight);
	}

	void RefreshNovelData()
	{
		// The history row is rebuilt, while team covers only reapply their data in place.
		LoadHistoryNovel();

		for (int i = 0 ; i < teamCoverList.Count ; i++)
		{
			UINovelCover cover = teamCoverList[i];
			cover.ApplyData();
		}
	}

	void OnClickNovelThumbnail(UINovelThumbnail novelThumbnail)
	{
		if (novelThumbnail.NovelPerson == null) return;

		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Only unlocked Show-type persons open the viewer; once the popup reports back, it is
		// popped and the history row is rebuilt from DataManager.
		if (novelThumbnail.NovelPerson.novel_type == NovelType.Show && novelThumbnail.NovelPerson.IsUnlock)
		{
			UIPopupNovelView popup = UIPopupBase.Push("ui_popup_novelview") as UIPopupNovelView;
			popup.SetNovelTeam(novelThumbnail.NovelPerson, novelThumbnail.transform.position, novelThumbnail.GetThumbnailSize());
			popup.onPopupMessage = (UIPopupBase popupBase)=>{
				UIPopupBase.Pop(popupBase);

				LoadHistoryNovel();
			};			
		}
	}

	void OnClickNovelCover(UINovelCover novelCover)
	{
		if (novelCover.NovelTeam == null) return;

		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// The scroll value is 0 when there is no scrollbar; the team layer stores it and passes it
		// back through its OnGNBLayerBack.
		float scroll_val = ui_scroll.verticalScrollBar == null? 0: ui_scroll.verticalScrollBar.value;

		UIMiniNovelTeam miniNovelTeam = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MiniNovelTeam) as UIMiniNovelTeam;
		miniNovelTeam.SetNovelTeam(novelCover.NovelTeam, scroll_val);
	}
}
