using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The post box layer: lists AppManager.postBoxDataList (fetched first when not loaded yet), opens
/// a message in UIPopupPostBox, where it is received, held or removed, and receives every unread
/// message in turn. The list is redrawn after each popup and whenever the post data changes.
/// </summary>
public class UIPostBoxList : UIGNBLayer
{
	AppManager appManager;
	UIGridReuse ui_grid;
	GameObject prefabItem;
	List<ApiPostBoxData> postBoxList = new List<ApiPostBoxData>();

	void Awake()
	{
		appManager = Singleton<AppManager>.Instance;
		ui_grid = transform.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		prefabItem = ResourceHelper.LoadPrefab("prefabs/GNB/ui_postbox_item");
		AppManager.AddChangeDataEvent(OnApiChangeData);
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_postbox", GNBTitleType.SubTitle);

		if(appManager.postBoxDataList != null)
		{
			LoadList();
			return;
		}

		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;
		StartCoroutine(apiManager.ApiPostBoxList(delegate(ApiHttpResult result)
		{
			apiManager.ShowProgress = false;
			if(result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, null);
			}
		}));
	}

	void OnDestroy()
	{
		AppManager.RemoveChangeDataEvent(OnApiChangeData);
	}

	void OnApiChangeData(ApiChangeEventType eventType)
	{
		if(eventType == ApiChangeEventType.PostDataList)
		{
			LoadList();
		}
	}

	void LoadList()
	{
		postBoxList = appManager.postBoxDataList ?? new List<ApiPostBoxData>();
		ui_grid.InitGrid(postBoxList.Count, OnMakeReuseCell);
	}

	GameObject OnMakeReuseCell(GameObject reuseCell, int index)
	{
		if(reuseCell == null)
		{
			reuseCell = (GameObject)Instantiate(prefabItem);
			UIEventListener.Get(reuseCell).onClick = OnClickItem;
		}

		ApiPostBoxData data = postBoxList[index];
		Transform trans = reuseCell.transform;
		trans.FindChild("ui_subject").GetComponent<UILabel>().text = data.subject;
		trans.FindChild("ui_date").GetComponent<UILabel>().text = data.receive_date.ToString("yyyy.MM.dd");
		trans.FindChild("ui_new").gameObject.SetActive(!data.is_read);
		trans.FindChild("ui_lock").gameObject.SetActive(data.is_hold);
		return reuseCell;
	}

	void OnClickItem(GameObject cell)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		UIPopupPostBox popup = (UIPopupPostBox)UIPopupBase.Push("ui_popup_postbox");
		popup.PostBoxData = postBoxList[cell.GetComponent<UIReuseCell>().Index];
		// Every answer (received, hold changed, removed, reloaded or closed) ends the popup, and
		// the list shows the message's new state.
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
			LoadList();
		};
	}

	public void OnClickReceiveAll()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		StartCoroutine(ReceiveAll());
	}

	/// <summary>
	/// Receives the unread messages one by one, and stops at the first error.
	/// </summary>
	IEnumerator ReceiveAll()
	{
		ApiManager apiManager = Singleton<ApiManager>.Instance;
		List<ApiPostBoxData> unreadList = postBoxList.FindAll(a => !a.is_read);
		bool is_error = false;

		apiManager.ShowProgress = true;
		for(int i = 0; i < unreadList.Count && !is_error; i++)
		{
			yield return StartCoroutine(apiManager.ApiPostBoxReward(unreadList[i].postbox_oid, delegate(ApiHttpResult result)
			{
				if(!result.isSuccess)
				{
					is_error = true;
					if(result.isApiError)
					{
						apiManager.ShowApiErrorPopup(result, null);
					}
				}
			}));
		}
		apiManager.ShowProgress = false;
		LoadList();
	}
}
