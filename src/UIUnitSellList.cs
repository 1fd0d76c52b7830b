/*
 * Lets the player choose up to ten of their units to sell. The order of choice is shown as numbers
 * 1 to 10 on the slots. sellUnitList holds the choices; each cell refresh reads its position to
 * draw the number. SaleInfoUpdate redraws the selected count, the inventory count and the summed
 * sell price. The sale button passes the list to a sale popup. If the popup confirms, the list is
 * cleared and the unit list is reloaded at the same scroll spot.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIUnitSellList : UIUnitList
{
	public const int MaxSellUnitCount = 10;
	
	private UIButton		btn_sale = null;
	private UIButton		btn_reset = null;
	private UILabel			total_coin_value = null;
	private UILabel			total_select_value = null;
	private UILabel			unit_amount_value = null;
	
	/// <summary>
	/// Units in the order they were picked; an item's position plus one is the number drawn on its
	/// slot.
	/// </summary>
	private List<UserCharacter> sellUnitList = new List<UserCharacter>();
	/// <summary>
	/// Scroll offset kept across a reload after a sale; 0 means none.
	/// </summary>
	private float			savePosition = 0f;
	
	protected override void OnStart()
	{
		SetReSizeScroll( 640, 650 );

		GameObject path = ResourceHelper.LoadPrefab("prefabs/GNB/ui_unit_sell_bottom");
		GameObject bottom = NGUITools.AddChild(trans_bottom.gameObject, path);
		bottom.transform.localPosition = new Vector3( 0f, -12f );

		btn_sale = bottom.transform.FindChild("btn_sale").GetComponent<UIButton>();
		btn_sale.onClick.Add( new EventDelegate(OnClickButtonSale));
		
		btn_reset = bottom.transform.FindChild("btn_reset").GetComponent<UIButton>();
		btn_reset.onClick.Add( new EventDelegate(OnClickButtonReset));
		
		// The list starts empty, so the sale button starts disabled.
		sellUnitList.Clear();
		btn_sale.isEnabled = false;
		SetEnableAmount(false);
		
		// The labels must be found before SaleInfoUpdate runs, because it writes to all three.
		total_coin_value = bottom.transform.FindChild("ui_unit_sell_info/total_coin_value").GetComponent<UILabel>();
		total_select_value = bottom.transform.FindChild("ui_unit_sell_info/total_select_value").GetComponent<UILabel>();
		unit_amount_value = bottom.transform.FindChild("ui_unit_sell_info/unit_amount_value").GetComponent<UILabel>();

		UIGlobalNavigation.Instance.ShowGNBTitleKey("btn_sell", GNBTitleType.SubTitle, btn_sort, new Vector3(-90f, 0f));
		SaleInfoUpdate();
	}
	
	protected override void LoadUnitList()
	{
		base.LoadUnitList();
		if( savePosition != 0f ) SetScrollPosition(savePosition);
		// Refreshes the counts after the list data was reloaded, for example after a sale.
		SaleInfoUpdate();
	}
	
	protected override GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
	{
		UIUnitSlot item = GetUnitSlot(reuseCell);
		item.onClick 		= OnClickSellUnit;
		item.onLongClick	= OnLongClickUnitSlot;
		item.sortInfoType 	= UIPopupUnitSort.SortMode;
		item.SetUserCharacter(UnitListData[index], true);
		
		
		// Team members, NO_SELL units and locked units are drawn inactive. A lock applies after
		// the other rules and overrides them. limitType is tested as a bit flag.
		if (item.userCharacter.hasBattleTeam())
		{
			item.isActived = false;
			item.showTeamMember = true;
			item.showIconNumber = -1;
		}
		else
		if ((item.userCharacter.Origin.limitType & CharacterLimitType.NO_SELL) > 0)
		{
			item.isActived = false;
			item.showTeamMember = false;
			item.showIconNumber = -1;
		}
		else
		{
			// IndexOf finds the unit's position in the selection. For example, the third pick has
			// index 2 and shows 3.
			int index1 = sellUnitList.IndexOf(item.userCharacter);
			if (index1 > -1)
			{
				item.isActived = true;
				item.showTeamMember = false;
				item.showIconNumber = index1 + 1;
			}
			else
			{
				item.isActived = true;
				item.showTeamMember = false;
				item.showIconNumber = -1;
			}
		}
		
		if (item.userCharacter.UserUnit.ishold)
		{
			item.showUnLockIcon = true;
			item.isActived 		= false;
		}
		else
			item.showUnLockIcon = false;
			
		return item.gameObject;
	}
	
	protected override void OnLongClickUnitSlot(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if (item.userCharacter == null)
			return;

		UIPopupUnitDetail unit_detail = (UIPopupUnitDetail)UIPopupBase.Push("ui_popup_unit_detail");
		unit_detail.SetButtonType(UIPopupButtonType.Ok);
		unit_detail.BGAlpha = 1f;
		unit_detail.userCharacter = item.userCharacter;
		unit_detail.ShowBtnLock = true;
		// The popup's lock button can lock a selected unit. When it closes, such a unit is dropped
		// from the selection before the list is redrawn.
		unit_detail.onPopupMessage = (popupBase) =>
		{			
			if (item.userCharacter.UserUnit.ishold && item.showIconNumber != -1)
			{
				// 유닛 잠금 설정
				sellUnitList.Remove(item.userCharacter);
				SaleInfoUpdate();
			}
			
			RefreshUnitList();

			UIPopupBase.Pop(popupBase);
		};
	}

	protected void OnClickSellUnit(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// Locked and NO_SELL units cannot be chosen.
		if (item.userCharacter.UserUnit.ishold || item.userCharacter.IsLimitType(CharacterLimitType.NO_SELL))
			return;

		// A number of 0 or more means the unit is selected. Removing it and refreshing renumbers
		// the rest. For example, picks A, B, C with B removed leave C showing 2.
		if (item.showIconNumber >= 0)
		{
			int index = item.showIconNumber;
			sellUnitList.Remove(item.userCharacter);
			RefreshUnitList();
			item.showIconNumber = index;
			item.SetIconNumber(-1);

		}
		else
		{		
			// Further picks are ignored once ten units are chosen.
			if (sellUnitList.Count >= MaxSellUnitCount)
				return;
			sellUnitList.Add(item.userCharacter);
			// The new unit's number is the new list size, so the fifth pick shows 5.
			item.SetIconNumber(sellUnitList.Count);
		}
		
		btn_sale.isEnabled = (sellUnitList.Count > 0) ? true : false;
		SaleInfoUpdate();
	}
	
	private void OnClickButtonSale()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		if (sellUnitList.Count > 0)
		{
			UIPopupUnitSale unitSale = (UIPopupUnitSale)UIPopupBase.Push("ui_popup_unit_sale");
			unitSale.SetSaleUnitList(sellUnitList.ToArray());
			unitSale.onPopupMessage = (popupBase) =>
			{			
				if (popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					// The scroll position is kept before the reload so that LoadUnitList can
					// restore it.
					savePosition = GetScrollPosition();
					sellUnitList.Clear();
					// The data is sorted again before the list is rebuilt.
					LoadSortUnitListData();
					LoadUnitList();
					btn_sale.isEnabled = false;
				}
				
				UIPopupBase.Pop(popupBase);
			};
		}
	}
	
	private void OnClickButtonReset()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		sellUnitList.Clear();
		RefreshUnitList();
		SaleInfoUpdate();
		// Clearing the saved position stops a later reload from jumping back to it.
		savePosition = 0f;
		btn_sale.isEnabled = false;
	}
	
	private void SaleInfoUpdate()
	{
		// 판매 개수 표시
		total_select_value.text = string.Format("{0}[3082C8]/{1}", sellUnitList.Count, MaxSellUnitCount);
		// The bracketed part is NGUI colour markup that colours the "/max" part of the text.
		unit_amount_value.text 	= string.Format("{0}[3082C8]/{1}", UnitListData.Count, Singleton<AppManager>.Instance.userInfo.unit_inventory_max);

		// 선택된 유닛 가치 합산
		int salePrice = 0;
		for(int i = 0; i < sellUnitList.Count; i++)
		{
			salePrice += sellUnitList[i].GetSellPrice();
		}

		// 판매물조 표시
		total_coin_value.text = string.Format("{0:N0}", salePrice);
	}

}
