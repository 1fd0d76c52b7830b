using UnityEngine;

/// <summary>
/// The lobby's main screen. It shows no title, and leads to the layers the tree hangs under it:
/// the play-mode select, the post box and the achievements. The post box and achievement buttons
/// carry the counts of unread mail and of achievements ready to collect.
/// </summary>
public class UIGNBMain : UIGNBLayer
{
	MainNoticeButton btn_postbox;
	MainNoticeButton btn_achievement;

	void Awake()
	{
		btn_postbox = transform.FindChild("btn_postbox").GetComponent<MainNoticeButton>();
		btn_postbox.onClick = delegate { OnClickPostBox(); };
		btn_achievement = transform.FindChild("btn_achievement").GetComponent<MainNoticeButton>();
		btn_achievement.onClick = delegate { OnClickAchievement(); };
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitle(string.Empty, GNBTitleType.None);

		AppManager.AddChangeDataEvent(OnApiChangeData);
		OnApiChangeData(ApiChangeEventType.PostDataList);
		OnApiChangeData(ApiChangeEventType.AchievementList);
	}

	void OnDestroy()
	{
		AppManager.RemoveChangeDataEvent(OnApiChangeData);
	}

	void OnApiChangeData(ApiChangeEventType eventType)
	{
		AppManager appManager = Singleton<AppManager>.Instance;
		switch(eventType)
		{
		case ApiChangeEventType.PostDataList:
			btn_postbox.SetNotiCount(appManager.AmountNewPostCount());
			break;
		case ApiChangeEventType.AchievementList:
			btn_achievement.SetNotiCount(appManager.AmountAchieveSuccess() + appManager.AmountAchieveWeeklySuccess());
			break;
		}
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
