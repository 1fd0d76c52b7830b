/*
 * Shows one novel team: its emblem, an unlocked-of-total count, and a thumbnail for every person
 * in the team. UIMiniNovel calls SetNovelTeam after loading this layer, which rebuilds the grid
 * and stores the list's scroll value. Start then picks the title from the team, and going back
 * restores that scroll value on UIMiniNovel.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMiniNovelTeam : UIGNBLayer {

	GameObject prefabThumbnail;

	UILabel 	ui_team_count;
	UIGrid 		ui_grid_team;
	UITexture	ui_emblem;

	float 		scroll_val;
	ExportNovelTeam novelTeam;
	List<UINovelThumbnail> novelThumbnailList = new List<UINovelThumbnail>();

	void Awake()
	{
		prefabThumbnail = ResourceHelper.LoadPrefab("prefabs/GNBUnit/ui_novel_thumbnail");

		Transform thisTransform = this.transform;
		ui_team_count		= thisTransform.FindChild("ui_team_count").GetComponent<UILabel>();
		ui_grid_team 		= thisTransform.FindChild("ui_team/ui_list").GetComponent<UIGrid>();
		ui_emblem			= thisTransform.FindChild("ui_emblem").GetComponent<UITexture>();

		// Hidden until Start finds a team, because it is shown only alongside a team title.
		ui_team_count.gameObject.SetActive(false);
	}

	void Start () 
	{
		DataManager dataManager = Singleton<DataManager>.Instance;

		// Reads novelTeam, so the team title appears only if SetNovelTeam ran before Start;
		// otherwise, or when the team data is missing, the generic mini-novel title is used.
		if (novelTeam == null)
		{
			string titleName = dataManager.GetGameText("text_mininovel");
			UIGlobalNavigation.Instance.ShowGNBTitle(titleName, GNBTitleType.SubTitle);
		}
		else
		{
			ExTeamData teamData = Singleton<DataManager>.Instance.GetTeamDataById(novelTeam.team_id);
			string titleName = teamData == null? dataManager.GetGameText("text_mininovel") : teamData.name;
			UIGlobalNavigation.Instance.ShowGNBTitle(titleName, GNBTitleType.SubTitle, ui_team_count.transform, new Vector3(-90,0), 610);
			ui_team_count.gameObject.SetActive(true);
		}
	}

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Novel;		
	}

	public void SetNovelTeam(ExportNovelTeam novel_team, float scroll_value = 0)
	{
		novelTeam = novel_team;
		// Kept only to hand back to UIMiniNovel in OnGNBLayerBack.
		scroll_val = scroll_value;

		ApplyData();
	}

	void ApplyData()
	{
		// Thumbnails are destroyed and rebuilt on every call; a null team leaves an empty grid, a
		// blank emblem and 0/0.
		FGUtil.DestroyChild(ui_grid_team.transform);
		novelThumbnailList.Clear();

		if (novelTeam == null)
		{
			ui_emblem.mainTexture = null;
			SetTeamCount(0,0);
			return;
		}

		DataManager dataManager = Singleton<DataManager>.Instance;

		SetTeamCount(novelTeam.UnLockCount, novelTeam.PersonCount);

		ExEmblemData emblemData = dataManager.GetEmblemDataByUid(novelTeam.emblem_uid);
		// When no emblem data is found, the previous texture is left in place.
		if (emblemData != null)
		{
			ui_emblem.mainTexture = ResourceHelper.LoadEmblemImage(emblemData.resource);
		}		

		// Every person gets a thumbnail, locked or not; OnClickNovelThumbnail decides which ones
		// open.
		for (int i = 0 ; i < novelTeam.exNovelPersonList.Count ; i++)
		{
			ExportNovelPerson person = novelTeam.exNovelPersonList[i];

			GameObject obj = NGUITools.AddChild(ui_grid_team.gameObject, prefabThumbnail);
			obj.name = string.Format("ui_thumbnail_{0}", i);

			UINovelThumbnail thumbnail =  obj.GetComponent<UINovelThumbnail>();
			thumbnail.NovelPerson 	= 	person;
			thumbnail.onClick = this.OnClickNovelThumbnail;

			novelThumbnailList.Add(thumbnail);
		}

		ui_grid_team.Reposition();
	}

	public override UIGNBLayer OnGNBLayerBack ()
	{
		// Returns to the list layer and restores the scroll value it passed in through
		// SetNovelTeam.
		UIMiniNovel miniNovel = UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_MiniNovel) as UIMiniNovel;
		miniNovel.SetScrollPosition(scroll_val);
		return miniNovel;
	}
	

	void OnClickButtonBack()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		OnGNBLayerBack ();
	}

	void		SetTeamCount(int min, int max)
	{
		// NGUI colour tags tint the "/max" part: 3 of 10 unlocked becomes 3[00D8FF]/10[-].
		ui_team_count.text = string.Format("{0}[00D8FF]/{1}[-]", min, max);	
	}

	void OnClickNovelThumbnail(UINovelThumbnail novelThumbnail)
	{
		if (novelThumbnail.NovelPerson == null) return;
		
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		
		if (novelThumbnail.NovelPerson.novel_type == NovelType.Show && novelThumbnail.NovelPerson.IsUnlock)
		{
			UIPopupNovelView popup = UIPopupBase.Push("ui_popup_novelview") as UIPopupNovelView;
			popup.SetNovelTeam(novelThumbnail.NovelPerson, novelThumbnail.transform.position, novelThumbnail.GetThumbnailSize());
			popup.onPopupMessage = (UIPopupBase popupBase)=>{
				UIPopupBase.Pop(popupBase);
				
				RefreshList();
			};			
		}
	}

	/// <summary>
	/// Existing thumbnails only reapply their data after the popup closes; the grid is not rebuilt.
	/// </summary>
	void RefreshList()
	{
		for (int i = 0 ; i < novelThumbnailList.Count ; i++)
		{
			novelThumbnailList[i].ApplyData();
		}
	}
	
	
}
