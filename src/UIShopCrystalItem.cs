/*
 * One purchasable crystal row. SetCrystalItem fills the count, price and optional bonus labels
 * from an ApiCrystalItem, and the buy button passes the row to onClick, which UIShopCrystal uses
 * to start a purchase. Awake must run first, because it finds these labels.
 */
using UnityEngine;
using System;
using System.Text;

public class UIShopCrystalItem : MonoBehaviour 
{
	private UILabel			ui_crystal_count;
	private UILabel			ui_price;
	private UILabel			ui_event_count;
	private UISprite		ui_strikethrough;

	public System.Action<UIShopCrystalItem>	onClick;
	
	private ApiCrystalItem	crystalItem			= null;
	
	public ApiCrystalItem	CrystalItem
	{
		get
		{
			return crystalItem;
		}
	}
	
	//--------------------------------------------------------------------------
	private void Awake() 
	{
		Transform transform		= base.transform;

		ui_crystal_count	= transform.FindChild("ui_crystal_count").GetComponent<UILabel>();
		ui_price			= transform.FindChild("ui_price").GetComponent<UILabel>();
		ui_event_count		= transform.FindChild("ui_event_count").GetComponent<UILabel>();
		ui_strikethrough	= transform.FindChild("ui_strikethrough").GetComponent<UISprite>();

		FGEventListener.Get(transform.FindChild("btn_buy").gameObject).onClick		= OnClickBtnBuy;	

		// Both widgets start hidden; SetCrystalItem shows the bonus label only when the bonus is
		// positive.
		ui_event_count.gameObject.SetActive(false);
		ui_strikethrough.gameObject.SetActive(false);
	}
	
	//--------------------------------------------------------------------------
	private void OnClickBtnBuy()
	{
		if( onClick != null )
		{
			onClick(this);
		}
	}
	
	//--------------------------------------------------------------------------
	public void SetCrystalItem(ApiCrystalItem crystal_item)
	{
		crystalItem				= crystal_item;
		// A null item clears the stored data but leaves the labels showing their previous values.
		if( crystalItem == null )
		{
			return;
		}
		ui_crystal_count.text = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_quantity"),crystalItem.volume);
		ui_price.text = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_price"),crystalItem.price);

		if((int)crystalItem.bonus > 0)
		{
			ui_event_count.gameObject.SetActive(true);
			StringBuilder bonus = new StringBuilder();
			// Example: a bonus of 5 produces "+ [b]", then the bonus text, then the quantity text
			// formatted with 5.
			bonus.Append("+ [b]");
			bonus.Append(Singleton<DataManager>.Instance.GetGameText("shop_crystal_bonus"));
			bonus.Append(string.Format(Singleton<DataManager>.Instance.GetGameText("shop_quantity"), crystalItem.bonus));
			ui_event_count.text = bonus.ToString();
		}
		else
		{
			ui_event_count.gameObject.SetActive(false);
		}

	}
}
