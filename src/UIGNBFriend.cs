/*
 * Builds the friend menu layer. Its buttons open the invite, search, list and request-list layers,
 * and an optional event banner runs a banner action. Awake wires the buttons, loads the banner and
 * reads the cached friend lists from DataManager. Start then either shows the new-friend and
 * new-request badges right away or first fetches the lists from the server.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIGNBFriend : UIGNBLayer
{
	private List<ApiUserFriend> userFriendList;
	private List<ApiUserFriend> userFriendRequestList;

	private UILabel friendcount;
	private UILabel requestcount;
	private UITexture ui_event_banner;

	private void Awake()
	{
		Transform trans = base.transform;
		Transform btn_group = trans.FindChild("btn_group");

		friendcount = trans.FindChild("friendcount").GetComponent<UILabel>();
		requestcount = trans.FindChild("requestcount").GetComponent<UILabel>();
		ui_event_banner = trans.FindChild("ui_event_banner").GetComponent<UITexture>();

		FGEventListener listener = FGEventListener.Get(ui_event_banner.gameObject);
		listener.onClick = this.OnClickEventBanner;

		// Buttons are found by two-digit name and bound by method name, so btn_02 calls
		// OnClickButton02. A child missing under that name is skipped.
		for (int i = 0; i < btn_group.childCount; i++)
		{
			string index = string.Format("{0:00}", i);
			Transform btn = btn_group.FindChild("btn_" + index);
			if (btn != null)
			{
				UIEventTrigger trigger = btn.gameObject.AddComponent<UIEventTrigger>();
				trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + index));
			}
		}

		userFriendList = Singleton<DataManager>.Instance.GetUserFriendList();
		userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();

		AppManager appManager = Singleton<AppManager>.Instance;
		// Only the first banner entry is used, both here and on click. With no entries, the banner
		// is hidden.
		if (appManager.bannerFriendList == null || appManager.bannerFriendList.Count == 0)
		{
			ui_event_banner.gameObject.SetActive(false);
		}
		else
		{
			ui_event_banner.gameObject.SetActive(true);
			ApiBannerData bannerData = appManager.bannerFriendList[0];
			appManager.LoadFromCacheOrDownload(
				bannerData.resource_url
				, delegate(WWW _www)
				{
					// The downloaded texture is applied only when the download reports no error.
					// Otherwise the banner keeps its current texture.
					if (string.IsNullOrEmpty(_www.error))
					{
						ui_event_banner.mainTexture = _www.texture;
					}
				});
		}
	}

	private void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("helper_type_friend", GNBTitleType.RootTitle);

		// A null list means DataManager has no cached data yet, so the lists are fetched first.
		if (userFriendList != null)
		{
			ListCountingSetting();
		}
		else
		{
			LoadUserFriendList();
		}
	}

	private void OnClickButton00()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Invite);
	}

	private void OnClickButton01()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Search);
	}

	private void OnClickButton02()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_List);
	}

	private void OnClickButton03()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Friend_Request_List);
	}

	private void OnClickEventBanner()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		AppManager appManager = Singleton<AppManager>.Instance;
		if (appManager.bannerFriendList != null && appManager.bannerFriendList.Count > 0)
		{
			ApiBannerData bannerData = appManager.bannerFriendList[0];
			AppManager.BannerActionHandle(bannerData.type_id, bannerData.action_uri);
		}
	}

	private void ListCountingSetting()
	{
		int friendCount = Singleton<DataManager>.Instance.AmountNewFriendCount();
		// Each badge is only turned on here, and only for a count above zero. For example, 3 new
		// requests shows "3".
		if (friendCount > 0)
		{
			friendcount.gameObject.SetActive(true);
			friendcount.text = string.Format("{0:N0}", friendCount);
		}

		friendCount = Singleton<DataManager>.Instance.AmountNewFriendRequestCount();
		if (friendCount > 0)
		{
			requestcount.gameObject.SetActive(true);
			requestcount.text = string.Format("{0:N0}", friendCount);
		}
	}

	private void LoadUserFriendList()
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		// The progress indicator is turned off as soon as the callback runs, whatever the result.
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiGetUserFriendList(delegate(ApiHttpResult result)
		{
			apiManager.ShowProgress = false;
			if (result.isSuccess)
			{
				// Both lists are read again from DataManager after the fetch, and the badge counts
				// are refreshed.
				userFriendList = Singleton<DataManager>.Instance.GetUserFriendList();
				userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();

				ListCountingSetting();
			}
			else if (result.isApiError)
			{
				// An API error shows the error popup. An HTTP status error leaves the badges
				// unchanged.
				apiManager.ShowApiErrorPopup(result, null);
			}

		}));

	}
}
