using UnityEngine;

/// <summary>
/// The lobby's main screen. It shows no title, and leads to the layers the tree hangs under it:
/// the play-mode select, the post box and the achievements.
/// </summary>
public class UIGNBMain : UIGNBLayer
{
	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitle(string.Empty, GNBTitleType.None);
	}

	public void OnClickGamePlay()
	{
		LoadLayer(GNBLayerMode.GamePlay_Mode_Select);
	}

	public void OnClickPostBox()
	{
		LoadLayer(GNBLayerMode.PostBoxList);
	}

	public void OnClickAchievement()
	{
		LoadLayer(GNBLayerMode.Achievement);
	}

	void LoadLayer(GNBLayerMode layerMode)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		UIGlobalNavigation.Instance.GNBLayerLoad(layerMode);
	}
}
