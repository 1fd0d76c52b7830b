/*
 * Shows the player's friends in a scrolling grid that reuses its rows. Awake caches child widgets
 * and changes some sort modes to Level. Start sets the navigation title and builds the list if
 * friend data exists. LoadSortUnitListData re-reads friends from DataManager and filters them by
 * element and grade bitmasks. It then sorts by the mode and direction held in static fields of
 * UIPopupUnitSort and updates the labels. Last it moves favorites to the top and gives UIGridReuse
 * the count and OnMakeReuseCellUnitSlot to fill each row. Closing the sort popup or the friend
 * detail popup can run the same pipeline again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class UIFriendList : UIGNBLayer
{
	private Transform trans;

	/// <summary>
	/// Holds the filtered and sorted list once LoadSortUnitListData has run. The grid passes row
	/// indexes into this list, so replacing it needs a fresh InitGrid call.
	/// </summary>
	private List<ApiUserFriend> userFriendList;

	private UIGridReuse contents;

	private GameObject friendItem;

	private UILabel friendcount;

	private UILabel sortText;

	private Transform btn_sort;

	private void Awake()
	{
		// The sort settings are static, so moving Mutation, Team or Acquire to Level also changes
		// the shared setting that later readers see.
		switch (UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.Mutation:
			UIPopupUnitSort.SortMode = UnitSortMode.Level;
			break;
		case UnitSortMode.Team:
			UIPopupUnitSort.SortMode = UnitSortMode.Level;
			break;
		case UnitSortMode.Acquire:
			UIPopupUnitSort.SortMode = UnitSortMode.Level;
			break;
		}
		trans = base.transform;
		// Start only checks this first fetch for null; LoadSortUnitListData fetches the list again
		// before using it.
		userFriendList = Singleton<DataManager>.Instance.GetUserFriendList();
		contents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		friendItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/friendItem");
		UILabel component = trans.FindChild("ui_bottom/ui_unit_amount/amount_max").GetComponent<UILabel>();
		// N0 adds group separators, so a max of 1200 shows as "/1,200" under an English culture.
		component.text = $"/{Singleton<AppManager>.Instance.userInfo.friend_count_max:N0}";
		friendcount = trans.FindChild("ui_bottom/ui_unit_amount/amount").GetComponent<UILabel>();
		btn_sort = trans.FindChild("btn_sort");
		FGEventListener.Get(btn_sort.gameObject).onClick = OnClickButtonSort;
		sortText = btn_sort.FindChild("name").GetComponent<UILabel>();
		// The hidden sort button is still handed to ShowGNBTitleKey in Start, together with a
		// position offset.
		btn_sort.gameObject.SetActive(value: false);
	}

	private void ClickSound()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
	}

	private void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("friend_list", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f), -1);
		// When there is no friend data the grid is never initialized, and the count and sort
		// labels keep their prefab text.
		if (userFriendList != null)
		{
			LoadSortUnitListData();
		}
	}

	/// <summary>
	/// UIGridReuse calls this for each visible row. A null reuseCell means a new row must be built;
	/// otherwise a recycled row is rebound to the given index. Every field below is set on each
	/// call because a recycled row still shows its previous friend.
	/// </summary>
	private GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = UnityEngine.Object.Instantiate(friendItem);
			// The inner slot is renamed so that the path "ui_unit_slot/ui_unit_slot" finds it,
			// both below and in OnClickFriendSlot.
			GameObject gameObject = NGUITools.AddChild(reuseCell.transform.FindChild("ui_unit_slot").gameObject, ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot"));
			gameObject.name = "ui_unit_slot";
			// The tap handler is attached only when the row is created and stays on the object
			// through reuse.
			UIEventListener.Get(reuseCell).onClick = OnClickFriendSlot;
		}
		UISlider component = reuseCell.transform.FindChild("friendpoint").GetComponent<UISlider>();
		// rspoint is divided by 100 to get the slider fraction, e.g. 45 gives 0.45. Nothing clamps
		// the value here.
		component.value = (float)userFriendList[index].rspoint / 100f;
		GameObject gameObject2 = reuseCell.transform.FindChild("ui_favorites").gameObject;
		NewFriendData newFriendData = Singleton<DataManager>.Instance.GetNewFriendData(userFriendList[index].friend_oid);
		gameObject2.SetActive(newFriendData.MyFavorites);
		UILabel component2 = reuseCell.transform.FindChild("rank").GetComponent<UILabel>();
		component2.text = $"{userFriendList[index].user_level}";
		component2 = reuseCell.transform.FindChild("nickname").GetComponent<UILabel>();
		component2.text = userFriendList[index].nickname;
		component2 = reuseCell.transform.FindChild("login_time").GetComponent<UILabel>();
		// Only the largest whole unit is shown: days if any, else hours, else minutes. For 1 day 5
		// hours the label shows "1" with the day text. NGUI color tags wrap the number and the
		// unit text.
		TimeSpan timeSpan = Singleton<TimeManager>.Instance.Now - userFriendList[index].last_login_time;
		if (timeSpan.Days > 0)
		{
			component2.text = $"[2B97F2]{timeSpan.Days}[-][CDD3D9]{Singleton<DataManager>.Instance.GetGameText("text_day")}[-]";
		}
		else if (timeSpan.Hours > 0)
		{
			component2.text = $"[2B97F2]{timeSpan.Hours}[-][CDD3D9]{Singleton<DataManager>.Instance.GetGameText("text_hour")}[-]";
		}
		else
		{
			// Clamp(m, 1, m) sets any value below 1 to 1, so 0 minutes, or a login time slightly
			// in the future, shows as 1 minute. 5 minutes stays 5.
			component2.text = $"[2B97F2]{Mathf.Clamp(timeSpan.Minutes, 1, timeSpan.Minutes)}[-][CDD3D9]{Singleton<DataManager>.Instance.GetGameText("text_minute")}[-]";
		}
		UIUnitSlot component3 = reuseCell.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
		component3.sortInfoType = UIPopupUnitSort.SortMode;
		component3.showNewIcon = Singleton<DataManager>.Instance.IsNewFriendDicData(userFriendList[index].friend_oid);
		// Writes the friend's oid onto the shared unit object. OnClickFriendSlot later reads it
		// back from the slot to mark this friend as read.
		userFriendList[index].userCharacter.UserUnit.user_oid = userFriendList[index].friend_oid;
		component3.SetUserCharacter(userFriendList[index].userCharacter, true);
		// A long press opens unit detail directly; a plain tap on the row goes to
		// OnClickFriendSlot.
		component3.onLongClick = OnClickUnitDetail;
		return reuseCell;
	}

	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		item.ShowUnitDetail(false);
	}

	private void OnClickFriendSlot(GameObject go)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIUnitSlot component = go.transform.FindChild("ui_unit_slot/ui_unit_slot").GetComponent<UIUnitSlot>();
		// A tap on a slot with no character bound does nothing.
		if (!(component.userCharacter == null))
		{
			// The first tap clears the new flag on the slot and reports the read to DataManager,
			// using the oid stamped during binding.
			if (component.showNewIcon)
			{
				component.showNewIcon = false;
				Singleton<DataManager>.Instance.ReadNewFriendData(component.userCharacter.UserUnit.user_oid);
			}
			UIPopupUnitDetail uIPopupUnitDetail = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail_friend");
			uIPopupUnitDetail.SetButtonType(UIPopupButtonType.Ok);
			uIPopupUnitDetail.userCharacter = component.userCharacter;
			// Ok rebuilds the whole list so it reflects any data changed in the popup; any other
			// message only closes it.
			uIPopupUnitDetail.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					LoadSortUnitListData();
				}
				UIPopupBase.Pop(popupBase);
			};
		}
	}

	private void OnClickButtonSort()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		UIPopupUnitSort uIPopupUnitSort = (UIPopupUnitSort)UIPopupBase.Push("ui_popup_unit_friend_sort");
		// The popup edits the four static sort settings directly, so they are saved here first.
		// Cancel restores them. Any other result reloads only if at least one setting changed.
		UnitSortElement prevSortElement = UIPopupUnitSort.SortElementBitMask;
		UnitSortGrade prevSortGrade = UIPopupUnitSort.SortGradeBitMask;
		UnitSortMode prevSortMode = UIPopupUnitSort.SortMode;
		UnitSortBy prevSortBy = UIPopupUnitSort.SortBy;
		uIPopupUnitSort.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupUnitSort.SortElementBitMask = prevSortElement;
				UIPopupUnitSort.SortGradeBitMask = prevSortGrade;
				UIPopupUnitSort.SortMode = prevSortMode;
				UIPopupUnitSort.SortBy = prevSortBy;
			}
			else if (prevSortMode != UIPopupUnitSort.SortMode || prevSortElement != UIPopupUnitSort.SortElementBitMask || prevSortGrade != UIPopupUnitSort.SortGradeBitMask || prevSortBy != UIPopupUnitSort.SortBy)
			{
				LoadSortUnitListData();
			}
			UIPopupBase.Pop(popupBase);
		};
	}

	/// <summary>
	/// Filters run before the sort, and the count label shows the filtered total. The favorite
	/// reordering happens last, inside LoadFriendList.
	/// </summary>
	protected void LoadSortUnitListData()
	{
		userFriendList = Singleton<DataManager>.Instance.GetUserFriendList();
		userFriendList = GetFilterElementList(userFriendList, UIPopupUnitSort.SortElementBitMask);
		userFriendList = GetFilterGradeList(userFriendList, UIPopupUnitSort.SortGradeBitMask);
		userFriendList = GetSortUnitList(userFriendList, UIPopupUnitSort.SortMode);
		SetSortText();
		SetFriendAmount();
		LoadFriendList();
	}

	private void LoadFriendList()
	{
		for (int i = 0; i < userFriendList.Count; i++)
		{
			// Copies each friend's favorite state onto the item so the ordering below can read it.
			userFriendList[i].favorite = Singleton<DataManager>.Instance.GetNewFriendData(userFriendList[i].friend_oid).MyFavorites;
		}
		// OrderByDescending is stable and puts true before false. Favorites therefore move to the
		// top while each group keeps the chosen sort order.
		userFriendList = userFriendList.OrderByDescending((ApiUserFriend a) => a.favorite == true).ToList();
		contents.InitGrid(userFriendList.Count, OnMakeReuseCellUnitSlot);
	}

	private void SetFriendAmount()
	{
		friendcount.text = $"{userFriendList.Count:N0}";
	}

	/// <summary>
	/// Returns the input list itself when the ALL bits are set or all five element bits are set.
	/// Otherwise it builds a new list, adding matches in the fixed order FIRE, WATER, TREE, LIGHT,
	/// DARK. The later sort replaces that order. A mask with none of these bits yields an empty
	/// list.
	/// </summary>
	protected List<ApiUserFriend> GetFilterElementList(List<ApiUserFriend> friendList, UnitSortElement sortElement)
	{
		UnitSortElement unitSortElement = UnitSortElement.FIRE | UnitSortElement.WATER | UnitSortElement.TREE | UnitSortElement.LIGHT | UnitSortElement.DARK;
		if ((sortElement & UnitSortElement.ALL) == UnitSortElement.ALL || sortElement == unitSortElement)
		{
			return friendList;
		}
		List<ApiUserFriend> list = new List<ApiUserFriend>();
		if ((sortElement & UnitSortElement.FIRE) == UnitSortElement.FIRE)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.property == CharacterElement.FIRE));
		}
		if ((sortElement & UnitSortElement.WATER) == UnitSortElement.WATER)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.property == CharacterElement.WATER));
		}
		if ((sortElement & UnitSortElement.TREE) == UnitSortElement.TREE)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.property == CharacterElement.TREE));
		}
		if ((sortElement & UnitSortElement.LIGHT) == UnitSortElement.LIGHT)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.property == CharacterElement.LIGHT));
		}
		if ((sortElement & UnitSortElement.DARK) == UnitSortElement.DARK)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.property == CharacterElement.DARK));
		}
		return list;
	}

	/// <summary>
	/// Works like the element filter for the grade mask: the list is returned unchanged for ALL or
	/// all four grades. Otherwise matches are added in the order N, R, SR, SSR, and a mask with
	/// none of these bits yields an empty list.
	/// </summary>
	protected List<ApiUserFriend> GetFilterGradeList(List<ApiUserFriend> friendList, UnitSortGrade sortElement)
	{
		UnitSortGrade unitSortGrade = UnitSortGrade.N | UnitSortGrade.R | UnitSortGrade.SR | UnitSortGrade.SSR;
		if ((sortElement & UnitSortGrade.ALL) == UnitSortGrade.ALL || sortElement == unitSortGrade)
		{
			return friendList;
		}
		List<ApiUserFriend> list = new List<ApiUserFriend>();
		if ((sortElement & UnitSortGrade.N) == UnitSortGrade.N)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.grade == CharacterGrade.N));
		}
		if ((sortElement & UnitSortGrade.R) == UnitSortGrade.R)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.grade == CharacterGrade.R));
		}
		if ((sortElement & UnitSortGrade.SR) == UnitSortGrade.SR)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.grade == CharacterGrade.SR));
		}
		if ((sortElement & UnitSortGrade.SSR) == UnitSortGrade.SSR)
		{
			list.AddRange(friendList.Where((ApiUserFriend a) => a.userCharacter.grade == CharacterGrade.SSR));
		}
		return list;
	}

	/// <summary>
	/// The direction comes from the static SortBy: ascending only for ASC, descending for any other
	/// value. Speed sorts by attackDistance, No by index and Acquire by uid. Level and every mode
	/// not listed sort by level. OrderBy is stable, so ties keep the order the filters produced.
	/// </summary>
	protected List<ApiUserFriend> GetSortUnitList(List<ApiUserFriend> friendList, UnitSortMode sortMode)
	{
		if (UIPopupUnitSort.SortBy == UnitSortBy.ASC)
		{
			if (sortMode == UnitSortMode.Element)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.property).ToList();
			}
			if (sortMode == UnitSortMode.Grade)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.grade).ToList();
			}
			if (sortMode == UnitSortMode.AttackType)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.attackType).ToList();
			}
			if (sortMode == UnitSortMode.HP)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.hp).ToList();
			}
			if (sortMode == UnitSortMode.Attack)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.attack).ToList();
			}
			if (sortMode == UnitSortMode.Speed)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.attackDistance).ToList();
			}
			if (sortMode == UnitSortMode.Class)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.job).ToList();
			}
			if (sortMode == UnitSortMode.No)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.index).ToList();
			}
			if (sortMode == UnitSortMode.Lucky)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.luck_point).ToList();
			}
			if (sortMode == UnitSortMode.Acquire)
			{
				return friendList.OrderBy((ApiUserFriend a) => a.userCharacter.uid).ToList();
			}
			return friendList.OrderBy((ApiUserFriend a) => (a.userCharacter.level)).ToList();
		}
		if (sortMode == UnitSortMode.Element)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.property).ToList();
		}
		if (sortMode == UnitSortMode.Grade)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.grade).ToList();
		}
		if (sortMode == UnitSortMode.AttackType)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.attackType).ToList();
		}
		if (sortMode == UnitSortMode.HP)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.hp).ToList();
		}
		if (sortMode == UnitSortMode.Attack)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.attack).ToList();
		}
		if (sortMode == UnitSortMode.Speed)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.attackDistance).ToList();
		}
		if (sortMode == UnitSortMode.Class)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.job).ToList();
		}
		if (sortMode == UnitSortMode.No)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.index).ToList();
		}
		if (sortMode == UnitSortMode.Lucky)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.luck_point).ToList();
		}
		if (sortMode == UnitSortMode.Acquire)
		{
			return friendList.OrderByDescending((ApiUserFriend a) => a.userCharacter.uid).ToList();
		}
		return friendList.OrderByDescending((ApiUserFriend a) => (a.userCharacter.level)).ToList();
	}

	/// <summary>
	/// Chooses the sort button label from the current SortMode. No uses a literal string, and every
	/// mode not listed falls back to the level text.
	/// </summary>
	protected virtual void SetSortText()
	{
		string empty = string.Empty;
		DataManager instance = Singleton<DataManager>.Instance;
		switch (UIPopupUnitSort.SortMode)
		{
		case UnitSortMode.HP:
			empty = instance.GetGameText("text_hp");
			break;
		case UnitSortMode.Attack:
			empty = instance.GetGameText("text_attack");
			break;
		case UnitSortMode.Speed:
			empty = instance.GetGameText("text_speed");
			break;
		case UnitSortMode.Awake:
			empty = instance.GetGameText("text_wakeup");
			break;
		case UnitSortMode.Acquire:
			empty = instance.GetGameText("text_acquire");
			break;
		case UnitSortMode.No:
			empty = "No.";
			break;
		case UnitSortMode.Element:
			empty = instance.GetGameText("text_element");
			break;
		case UnitSortMode.Grade:
			empty = instance.GetGameText("text_grade");
			break;
		case UnitSortMode.Lucky:
			empty = instance.GetGameText("text_lucky");
			break;
		case UnitSortMode.Mutation:
			empty = instance.GetGameText("text_mutation");
			break;
		case UnitSortMode.Team:
			empty = instance.GetGameText("text_team");
			break;
		case UnitSortMode.Class:
			empty = instance.GetGameText("unit_class");
			break;
		case UnitSortMode.AttackType:
			empty = instance.GetGameText("text_attack_type");
			break;
		default:
			empty = instance.GetGameText("text_level");
			break;
		}
		sortText.text = empty;
	}
}
