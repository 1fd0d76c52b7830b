using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Screen listing incoming friend requests, with accept or decline per request and a decline-all
/// button on the title bar.
/// </summary>
public class UIFriendRequestList : UIGNBLayer
{
	private Transform trans;

	private List<ApiUserFriend> userFriendRequestList;

	private UIGridReuse contents;

	private GameObject friendItem;

	private Transform btn_sort;

	private void Awake()
	{
		trans = base.transform;

		btn_sort = trans.FindChild("btn_sort");
		FGEventListener fGEventListener = FGEventListener.Get(btn_sort.gameObject);
		fGEventListener.onClick = new System.Action(OnClickAllDenial);

		// The sort button is hidden here and handed to the title bar in Start, so it shows only as
		// part of the title.
		btn_sort.gameObject.SetActive(false);
		contents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		friendItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem");
		// Taken once from DataManager; the accept path redraws from this same reference, so it
		// relies on DataManager changing this list in place.
		userFriendRequestList = Singleton<DataManager>.Instance.GetUserFriendRequestList();
	}

	private void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("friend_request_list"
			, GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f), -1);
		GridListSetting();
	}

	private void GridListSetting()
	{
		// An empty list draws no grid and shows a notice whose OK closes the whole screen, so an
		// accept or decline that empties the list leaves the screen.
		if (userFriendRequestList.Count > 0)
		{
			contents.InitGrid(userFriendRequestList.Count, OnMakeReuseCellUnitSlot);
		}
		else
		{
			UIPopupBase uIPopupBase = UIPopupBase.Push("ui_popup_Ok");
			uIPopupBase.PopupText
				= Singleton<DataManager>.Instance.GetGameText("text_request_null");
			uIPopupBase.PopupTitleKey = "friend_acceptance";

			uIPopupBase.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
				OnGNBLayerBack();
			};
		}
	}

	/// <summary>
	/// Grid callback: a null reuseCell means build a new row, otherwise refill a recycled row for
	/// the entry at index.
	/// </summary>
	private GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = (UnityEngine.Object.Instantiate(friendItem) as GameObject);

			GameObject gameObject = NGUITools.AddChild(reuseCell.transform.FindChild("ui_unit_slot").gameObject
				, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
			// Renamed so the "ui_unit_slot/ui_unit_slot" lookup below and in OnClickItemSlot can
			// find the instantiated slot instead of its "(Clone)" name.
			gameObject.name = "ui_unit_slot";

			UIEventListener uIEventListener = UIEventListener.Get(reuseCell);
			// Hooked only when the row is built, since recycled rows keep their listener.
			uIEventListener.onClick = OnClickItemSlot;
		}

		// Friendship points are not shown for requests; reset on every refill because rows are
		// recycled.
		reuseCell.transform.FindChild("friendpoint").gameObject.SetActive(false);

		UIUnitSlot component = reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot")
			.GetComponent<UIUnitSlot>();

		UILabel component2 = reuseCell.transform.FindChild("rank").GetComponent<UILabel>();
		component2.text = userFriendRequestList[index].user_level.ToString();

		component2 = reuseCell.transform.FindChild("nickname").GetComponent<UILabel>();
		component2.text = userFriendRequestList[index].nickname;

		component2 = reuseCell.transform.FindChild("login_time").GetComponent<UILabel>();
		TimeSpan span = Singleton<TimeManager>.Instance.Now
			- userFriendRequestList[index].last_login_time;
		// Shows only the largest whole unit: 2 days 5 hours reads as 2 days, 3 hours 40 minutes as
		// 3 hours.
		if (span.Days > 0)
		{
			component2.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]", span.Days
				, Singleton<DataManager>.Instance.GetGameText("text_day"));
		}
		else if (span.Hours > 0)
		{
			component2.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]", span.Hours
				, Singleton<DataManager>.Instance.GetGameText("text_hour"));
		}
		else
		{
			// Under a minute still reads as 1 minute, so a fresh login never shows 0.
			component2.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]"
				, Mathf.Clamp(span.Minutes, 1, span.Minutes)
				, Singleton<DataManager>.Instance.GetGameText("text_minute"));
		}

		component.sortInfoType = UIPopupUnitSort.SortMode;
		component.showNewIcon
			= Singleton<DataManager>.Instance.IsNewFriendRequestData(userFriendRequestList[index].friend_oid);
		component.onClick = OnClickUnitSlot;

		if (userFriendRequestList[index].userCharacter != null)
		{
			// The card's user_oid is set to the requester's ID so the accept, decline and read
			// calls that read it from the slot target the right player.
			userFriendRequestList[index].userCharacter.UserUnit.user_oid 
				= userFriendRequestList[index].friend_oid;
			component.SetUserCharacter(userFriendRequestList[index].userCharacter, true);
		}
		// Long press opens the full detail view; a short tap on the slot opens the small popup
		// below.
		component.onLongClick = OnClickUnitDetail;

		return reuseCell;
	}

	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		item.ShowUnitDetail(false);
	}

	/// <summary>
	/// Row tap: Confirm accepts the request, Custom declines it, any other result just closes the
	/// popup.
	/// </summary>
	private void OnClickItemSlot(GameObject go)
	{
		ClickSound();
		UIUnitSlot component = go.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
		// Rows whose entry had no character never got one set, so no accept popup is offered for
		// them.
		if (component.userCharacter != null)
		{
			UIPopupBase uIPopupBase = UIPopupBase.Push("ui_popup_friend_acceptance");

			uIPopupBase.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					ApiManager apimanager = Singleton<ApiManager>.Instance;
					apimanager.ShowProgress = true;
					StartCoroutine(apimanager.ApiSetFriendAgree(component.userCharacter.UserUnit.user_oid, delegate(ApiHttpResult result)
					{
						apimanager.ShowProgress = false;
						if (result.isHttpStatusError)
						{
							return;
						}
						if (result.isApiError)
						{
							apimanager.ShowApiErrorPopup(result, null);
							return;
						}
						if (result.isSuccess)
						{
							GridListSetting();
						}
					}));
				}
				else if (popupBase.popupParam.msg == UIPopupMsg.Custom)
				{
					ApiManager apimanager = Singleton<ApiManager>.Instance;
					apimanager.ShowProgress = true;
					StartCoroutine(apimanager.ApiSetFriendCancel(component.userCharacter.UserUnit.user_oid, delegate(ApiHttpResult result)
					{
						apimanager.ShowProgress = false;
						if (result.isHttpStatusError)
						{
							return;
						}
						if (result.isApiError)
						{
							apimanager.ShowApiErrorPopup(result, null);
							return;
						}
						if (result.isSuccess)
						{
							// Decline reloads the list from DataManager before redrawing, while
							// accept redraws from the list already held.
							userFriendRequestList
								= Singleton<DataManager>.Instance.GetUserFriendRequestList();
							GridListSetting();
						}
					}));
				}

				UIPopupBase.Pop(popupBase);
			};
		}
	}

	private void OnClickUnitSlot(UIUnitSlot item)
	{
		ClickSound();

		UIPopupUnitDetail uIPopupUnitDetail
			= (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail_small");
		uIPopupUnitDetail.SetButtonType(UIPopupButtonType.Ok);
		uIPopupUnitDetail.userCharacter = item.userCharacter;
		uIPopupUnitDetail.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			// The new mark is cleared only when the popup closes, and only once per slot.
			if (item.showNewIcon)
			{
				item.showNewIcon = false;
				Singleton<DataManager>.Instance.ReadNewFriendRequestData(item.userCharacter.UserUnit.user_oid);
			}

			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Declines every pending request; the confirm text gets the current request count as its first
	/// format argument.
	/// </summary>
	private void OnClickAllDenial()
	{
		ClickSound();

		UIPopupBase uIPopupBase = UIPopupBase.Push("ui_popup_OkCancel");
		uIPopupBase.PopupText
			= string.Format(Singleton<DataManager>.Instance.GetGameText("text_friend_denial")
			, userFriendRequestList.Count);
		uIPopupBase.PopupTitleKey = "all_denial";

		uIPopupBase.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				StartCoroutine(Singleton<ApiManager>.Instance.ApiSetALLFriendCancel(delegate(ApiHttpResult result)
				{
					// Only on success does the screen close; errors leave it open with no message.
					if (result.isSuccess)
					{
						OnGNBLayerBack();
					}
				}));
			}

			UIPopupBase.Pop(popupBase);
		};
	}

	private void ClickSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
	}
}
