using UnityEngine;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The collection's unit book layer (Unit_UnitBook): every unit of the character table that the
/// book shows (collection_visible), by its No., marked by the user's collection as UIEmblemInfo
/// marks a team's units. Its sort popup (UNIT_BOOK) filters by element and sorts by mode.
/// </summary>
public class UIUnitBook : UIGNBLayer
{
	UIGridReuse contents;
	Transform btn_sort;
	GameObject prefabUnitSlot;

	List<UserCharacter> bookList = new List<UserCharacter>();

	void Awake()
	{
		contents = transform.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
		prefabUnitSlot = ResourceHelper.LoadPrefab(UIUnitSlot.PrefabUnitSlot);

		btn_sort = transform.FindChild("btn_sort");
		FGEventListener.Get(btn_sort.gameObject).onClick = OnClickButtonSort;
		btn_sort.gameObject.SetActive(false);
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_unit_book", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0), -1);
		LoadBookList();
	}

	void LoadBookList()
	{
		bookList.Clear();
		foreach (ExCharacterData data in Singleton<DataManager>.Instance.GetExCharacterList())
		{
			if (data.collection_visible == 0)
				continue;

			UserCharacter character = new UserCharacter(data);
			character.level = 1;
			bookList.Add(character);
		}
		bookList = UIUnitList.GetFilterElementList(bookList, UIPopupUnitSort.SortElementBitMask);

		switch (UIPopupUnitSort.SortMode)
		{
			case UnitSortMode.Element:
				bookList = bookList.OrderBy(a => a.property).ThenBy(a => a.index).ToList();
				break;
			case UnitSortMode.Grade:
				bookList = bookList.OrderBy(a => a.grade).ThenBy(a => a.index).ToList();
				break;
			default:
				bookList = bookList.OrderBy(a => a.index).ToList();
				break;
		}

		contents.InitGrid(bookList.Count, OnMakeReuseCellUnitSlot);
	}

	GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		if (reuseCell == null)
		{
			reuseCell = UnityEngine.Object.Instantiate(prefabUnitSlot) as GameObject;
			reuseCell.AddComponent<UIDragScrollView>();
		}

		UIUnitSlot unitSlot = reuseCell.GetComponent<UIUnitSlot>();
		unitSlot.infoType = UIUnitSlot.InfoType.No;
		unitSlot.SetUserCharacter(bookList[index], true);

		UIEmblemInfo.ShowCollectionState(unitSlot);
		return reuseCell;
	}

	void OnClickButtonSort()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);

		// The book's popup has UNIT_BOOK set in its prefab: the element filter and the sort mode.
		UIPopupUnitSort popup = (UIPopupUnitSort)UIPopupBase.Push("ui_popup_unit_book_sort");
		UnitSortElement prevSortElement = UIPopupUnitSort.SortElementBitMask;
		UnitSortMode prevSortMode = UIPopupUnitSort.SortMode;

		popup.onPopupMessage = (popupBase) =>
		{
			if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				UIPopupUnitSort.SortElementBitMask = prevSortElement;
				UIPopupUnitSort.SortMode = prevSortMode;
			}
			else
			{
				LoadBookList();
			}
			UIPopupBase.Pop(popupBase);
		};
	}
}
