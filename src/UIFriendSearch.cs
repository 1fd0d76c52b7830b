/*
 * Runs the friend-search screen. Start opens a popup where the player types a numeric user id.
 * SearchFriend checks it locally, asks the server for that user and fills a hidden friend card,
 * which Awake builds once, from AppManager.userSearchInfo. The no-match popup, the cancel button
 * and a search for one's own id all lead back to Start, so the search popup can open many times.
 * The request button sends a friend request to the user from the last successful search.
 */
using System;
using UnityEngine;

public class UIFriendSearch : UIGNBLayer
{
	private Transform trans;

	private GameObject btn_cancel;

	private GameObject btn_request;

	private GameObject frienditem;

	private void Awake()
	{
		trans = base.transform;

		// Each button gets its own UIEventTrigger, and its click handler is added to that
		// trigger's onClick list.
		btn_cancel = trans.FindChild("btn_cancel").gameObject;
		UIEventTrigger trigger = btn_cancel.AddComponent<UIEventTrigger>();
		trigger.onClick.Add(new EventDelegate(new EventDelegate.Callback(ReSearch)));

		btn_request = trans.FindChild("btn_request").gameObject;
		trigger = btn_request.AddComponent<UIEventTrigger>();
		trigger.onClick.Add(new EventDelegate(new EventDelegate.Callback(RequestButton)));

		frienditem = NGUITools.AddChild(trans.gameObject
			, ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem"));
		frienditem.transform.localPosition = new Vector3(0f, 255f);

		// The unit slot prefab is placed under the card's "ui_unit_slot" child and given the same
		// name, so SearchFriend can find it at the path "ui_unit_slot/ui_unit_slot".
		GameObject ob = NGUITools.AddChild(frienditem.transform.FindChild("ui_unit_slot").gameObject
			, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
		ob.name = "ui_unit_slot";

		// The card stays hidden until a search succeeds. ReSearch hides it again.
		frienditem.SetActive(false);
	}

	private void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("friend_search", GNBTitleType.SubTitle);

		// The callback below captures this flag. It is cleared only when the entered id is the
		// player's own, and then the popup is reopened after it has been popped.
		bool SearchTrue = true;
		UIPopupBase searchPopup = UIPopupBase.Push("ui_popup_friend_search");
		// Shows the player's own id with N0 grouping, so 12345678 appears as "12,345,678".
		searchPopup.transform.FindChild("id").GetComponent<UILabel>().text
			= string.Format("{0:N0}", Singleton<AppManager>.Instance.userInfo.user_oid);

		searchPopup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				string uiID = searchPopup.transform.FindChild("bg/toucharea/label").GetComponent<UILabel>().text;
				if (uiID != null && uiID != string.Empty)
				{
					// The entered label text is parsed as a whole number; anything that cannot be
					// read as one is shown as no match.
					long seachOid;
					if (!long.TryParse(uiID, out seachOid))
					{
						FriendNoMatchPopup();
					}
					else if (seachOid == (long)Singleton<AppManager>.Instance.userInfo.user_oid)
					{
						SearchTrue = false;
					}
					else
					{
						SearchFriend(seachOid);
					}
				}else
				{
					FriendNoMatchPopup();
				}
			}
			else if( popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				OnGNBLayerBack();
			}

			// The popup is popped on every outcome, before any reopen by Start, so search popups
			// never stack.
			UIPopupBase.Pop(popupBase);

			if (SearchTrue == false)
			{
				Start();
			}
		};
	}

	private void ClickSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
	}

	private void SearchFriend(long _friendOid)
	{
		// Ids below 10000000 are rejected at once with the no-match popup, and no request is sent.
		// For example, 9999999 is rejected but 10000000 is sent.
		if (_friendOid >= 10000000)
		{
			ApiManager apimanger = Singleton<ApiManager>.Instance;
			StartCoroutine(apimanger.ApiGetUserSearchInfo(_friendOid, delegate(ApiHttpResult result)
			{
				// HTTP status errors return without any popup, so the card keeps its previous
				// state.
				if (result.isHttpStatusError)
				{
					return;
				}

				if (result.isApiError)
				{
					FriendNoMatchPopup();
					return;
				}
				if (result.isSuccess)
				{
					// The displayed values are read from AppManager.userSearchInfo, not from the
					// result object.
					frienditem.SetActive(true);

					UILabel friendlabel = frienditem.transform.FindChild("nickname").GetComponent<UILabel>();
					friendlabel.text = Singleton<AppManager>.Instance.userSearchInfo.nickname;

					friendlabel = frienditem.transform.FindChild("rank").GetComponent<UILabel>();
					friendlabel.text = Singleton<AppManager>.Instance.userSearchInfo.user_level.ToString();

					friendlabel = frienditem.transform.FindChild("login_time").GetComponent<UILabel>();
					TimeSpan span = Singleton<TimeManager>.Instance.Now
						- Singleton<AppManager>.Instance.userSearchInfo.last_login_time;
					// Days take priority over hours, and hours over minutes. A gap of 2 days 5
					// hours shows only "2" plus the day text. The number and the unit get separate
					// NGUI colour tags.
					if (span.Days > 0)
					{
						friendlabel.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]", span.Days
							, Singleton<DataManager>.Instance.GetGameText("text_day"));
					}
					else if (span.Hours > 0)
					{
						friendlabel.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]", span.Hours
							, Singleton<DataManager>.Instance.GetGameText("text_hour"));
					}
					else
					{
						// With Unity's int Clamp, a 0 minute value becomes 1. A login 30 seconds
						// ago therefore shows as 1 minute, not 0.
						friendlabel.text = string.Format("[01C7FF]{0}[-][8090A3]{1}[-]"
							, Mathf.Clamp(span.Minutes, 1, span.Minutes)
							, Singleton<DataManager>.Instance.GetGameText("text_minute"));
					}

					UIUnitSlot uiUnitSlot = frienditem.transform.FindChild("ui_unit_slot/ui_unit_slot")
						.GetComponent<UIUnitSlot>();
					uiUnitSlot.SetUserCharacter(Singleton<AppManager>.Instance.userSearchInfo.userCharacter, true);
					// The click handler is assigned, not added, so repeated searches do not stack
					// handlers.
					uiUnitSlot.onClick = OnClickUnitSlot;
				}
			}));
		}
		else
		{
			FriendNoMatchPopup();
		}
	}

	private void FriendNoMatchPopup()
	{
		UIPopupBase uiPopupBaes = UIPopupBase.Push("ui_popup_simplemessage");
		uiPopupBaes.PopupTextKey = "text_friend_id_no_match";
		uiPopupBaes.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			// Only Ok reopens the search popup. Any other message just closes this one.
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				Start();
			}
			UIPopupBase.Pop(popupBase);
		};
	}

	private void ReSearch()
	{
		ClickSound();

		frienditem.SetActive(false);
		Start();
	}

	private void RequestButton()
	{
		ClickSound();

		UIPopupBase uIPopupBase = UIPopupBase.Push("ui_popup_friend_request");

		// Shows the player's friendship points with N0 grouping before the player confirms the
		// request.
		uIPopupBase.transform.FindChild("friendpoint").GetComponent<UILabel>().text
			= string.Format("{0:N0}", Singleton<AppManager>.Instance.userInfo.friendship_point);
		uIPopupBase.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Ok)
			{
				ApiRequestFriend();
			}
			UIPopupBase.Pop(popupBase);
		};
	}

	void ApiRequestFriend()
	{
		Singleton<ApiManager>.Instance.ShowProgress = true;
		// The target is userSearchInfo.user_oid, which is the user from the most recent search.
		StartCoroutine(Singleton<ApiManager>.Instance.ApiSetFriendRequest(Singleton<AppManager>.Instance.userSearchInfo.user_oid, delegate(ApiHttpResult result)
		{
			// The progress indicator is hidden before any branch, so it clears on every outcome,
			// including HTTP errors.
			Singleton<ApiManager>.Instance.ShowProgress = false;
			if (result.isHttpStatusError)
			{
				return;
			}
			if (result.isApiError)
			{
				Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, null);
				return;
			}
			if (result.isSuccess)
			{
				UIPopupBase uIPopupBase = UIPopupBase.Push("ui_popup_simplemessage");
				uIPopupBase.PopupTextKey = "text_friend_invite_ok";

				uIPopupBase.onPopupMessage = delegate(UIPopupBase popupBase)
				{
					// Closing the success message leaves the search layer.
					OnGNBLayerBack();
					UIPopupBase.Pop(popupBase);
				};
			}
		}));
	}


	private void OnClickUnitSlot(UIUnitSlot item)
	{
		ClickSound();
		UIPopupUnitDetail uIPopupUnitDetail 
			= (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail_small");
		// The detail popup shows only an Ok button. It displays the character of the slot that was
		// clicked.
		uIPopupUnitDetail.SetButtonType(UIPopupButtonType.Ok);
		uIPopupUnitDetail.userCharacter = item.userCharacter;
		uIPopupUnitDetail.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
		};
	}
}
