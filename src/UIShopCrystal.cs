/*
 * Crystal purchase layer that runs either inside the navigation stack or, through PushPopup, as a
 * popup. Start builds the product list from AppManager's crystal product and asks for an age
 * bracket if none is stored. Clicking an item checks the stored bracket's monthly limit, creates
 * an order on the server, and passes the item code and order number to the native store. The
 * native result arrives through OnNativeMessage, registered in Awake and removed in OnDestroy. A
 * success completes the order with its receipt; anything else cancels the order.
 * select_crystal_item and current_order_no carry the chosen item and order across these
 * asynchronous steps.
 */
using UnityEngine;

public class UIShopCrystal : UIGNBLayer
{
	private GameObject	 		prefab_crystal_item;
	/// <summary>
	/// Set only by PushPopup. A non-null value means popup mode, which changes the header, the
	/// title handling and what back does.
	/// </summary>
	UIPopupBase 				popupShopCrystal	= null;

	Transform					trans_top			;
	private UILabel				ui_event_noti		;
	private UIScrollView		ui_scroll			;
	private UIGrid				ui_grid				;
	
	private AppManager	appManager;
	private ApiManager	apiManager;

	[SerializeField]
	private string 		current_order_no			= null;
	
	private UIShopCrystalItem	select_crystal_item		= null;
	
	public bool		isCurrentPopup
	{
		get
		{
			return popupShopCrystal != null;
		}
	}
	
	//--------------------------------------------------------------------------
	public static UIPopupBase PushPopup()
	{
		UIShopCrystal uiItem		= (UIShopCrystal) UIGNBLayer.LayerLoad(GNBLayerMode.Shop_CrystalBuy);
		if( uiItem != null )
		{
			// Assigned here so that isCurrentPopup reports popup mode to Start and OnGNBLayerBack.
			uiItem.popupShopCrystal		= UIPopupBase.Push(uiItem.gameObject);
			return uiItem.popupShopCrystal;
		}
		return null;
	}
	
	//--------------------------------------------------------------------------
	private void Awake() 
	{
		appManager				= Singleton<AppManager>.Instance;
		apiManager				= Singleton<ApiManager>.Instance;
		Transform transform		= base.transform;
		prefab_crystal_item		= transform.FindChild("ui_list/ui_crystal_item").gameObject;
		// The template row stays inactive and is only cloned; LoadCrystalList activates each
		// clone.
		prefab_crystal_item.SetActive(false);

		trans_top				= transform.FindChild("ui_top");
		ui_event_noti			= trans_top.FindChild("ui_event_noti").GetComponent<UILabel>();
		ui_scroll				= transform.FindChild("ui_list/ui_scroll").GetComponent<UIScrollView>();
		ui_grid					= transform.FindChild("ui_list/ui_scroll/ui_grid").GetComponent<UIGrid>();

		FGEventListener.Get(trans_top.FindChild("ui_title/ui_bg").gameObject).onClick		= OnClickBtnBack;	
		FGEventListener.Get(trans_top.FindChild("ui_title/btn_back").gameObject).onClick	= OnClickBtnBack;	
		
		//하위 메뉴..
		FGEventListener.Get(transform.FindChild("btn_payment_law").gameObject).onClick		= OnClickBtnPaymentLaw;
		FGEventListener.Get(transform.FindChild("btn_business_law").gameObject).onClick		= OnClickBtnBusinessLaw;
		// Paired with the removal in OnDestroy; purchase results reach this layer only through
		// this listener.
		Singleton<NativeManager>.Instance.AddEventListener(this.OnNativeMessage);

	}

	private void Start() 
	{
		// In popup mode the layer shows its own header and title. Otherwise it hides the header
		// and sets the navigation's sub-title, anchored to the event marker while an event runs.
		if(isCurrentPopup)
		{
			trans_top.gameObject.SetActive(true);
			ui_event_noti.gameObject.SetActive(appManager.crystalProduct.is_event);
			UILabel title = trans_top.FindChild("ui_title").GetComponent<UILabel>();
			if(title != null)
			{
				title.text =  Singleton<DataManager>.Instance.GetGameText("crystal_buy");
			}
		}
		else
		{
			trans_top.gameObject.SetActive(false);
			ui_event_noti.gameObject.SetActive(appManager.crystalProduct.is_event);
			if(appManager.crystalProduct.is_event == true)
			{
				UIGlobalNavigation.Instance.ShowGNBTitleKey("crystal_buy", GNBTitleType.SubTitle, ui_event_noti.transform, new Vector3(-230f,30f));
			}
			else
			{
				UIGlobalNavigation.Instance.ShowGNBTitleKey("crystal_buy", GNBTitleType.SubTitle);
			}
		}
		LoadCrystalList();

		// An empty stored value means no bracket has been chosen yet, so the age popup opens at
		// once. CheckPurchaseOver opens it again if the value is not 16, 19 or 20.
		string age = AppManager.GetPlayerPrefsCrypt("AgeCheck");
		if(string.IsNullOrEmpty(age))
		{
			AgeCheck();
		}
	}

	void AgeCheck()
	{
		UIPopupPurchaseAgeCheck popupCheck = UIPopupBase.Push("ui_popup_purchase_age_check") as UIPopupPurchaseAgeCheck;
		popupCheck.popupTween		= UIPopupTween.Tween;
		popupCheck.onPopupMessage	= delegate(UIPopupBase popupbase)
		{	
			// Cancel leads to the disagree notice, which backs out of this layer. Custom carries
			// the chosen bracket in param: 16 and 19 open a limit confirmation that stores the
			// value only if accepted, while 20 is stored at once. Any other message or param value
			// only closes the popup.
			if(popupCheck.popupParam.msg == UIPopupMsg.Cancel)
			{
				DisAgreePopup();
			}
			else if(popupCheck.popupParam.msg == UIPopupMsg.Custom)
			{
				switch(popupCheck.popupParam.param)
				{
				case 16:
					Click16Low();
				break;
				case 19:
					Click19Low();
				break;
				case 20:
					AppManager.SetPlayerPrefsCrypt("AgeCheck", popupCheck.popupParam.param.ToString());
				break;
				}
			}
			UIPopupBase.Pop( popupbase ); 
		};
	}
	
	//--------------------------------------------------------------------------
	private void OnDestroy()
	{
		NativeManager native = Singleton<NativeManager>.Instance;
		if(native != null) 
		{
			Singleton<NativeManager>.Instance.RemoveEventListener(this.OnNativeMessage);
		}
	}

	/// <summary>
	/// 0원보다 큰 경우는 남은 양의 _만 +니까 그대로, _만 이하인 경우는 -로 빨갛게 표시
	/// </summary>
	/// <returns>The limit check.</returns>
	/// <param name="limit_value">Limit value.</param>
	string PurchaseLimitCheck(int limit_value) 
	{
		// Remaining allowance this month. For example, a limit of 70000 with 50000 spent gives
		// 20000, shown normally; 80000 spent gives -10000, shown as 10000 in red.
		int value = limit_value - appManager.PurchaseMonthlyAmount;

		string color;
		if(value > 0)
		{
			color = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_price"), value);
		}
		else
		{
			// [ff0000]...[-] is an NGUI color tag, and Abs keeps the minus sign out of the
			// formatted price.
			color = string.Format("[ff0000]{0}[-]",string.Format(Singleton<DataManager>.Instance.GetGameText("shop_price"), Mathf.Abs(value)));
		}
		return color;
	}


	//16세 이하체크
	void Click16Low()
	{
		UIPopupBase popup			= UIPopupBase.Push("ui_popup_OkCancel");
		// minors16 is the monthly limit that applies when the stored bracket is 16.
		string price_color	= PurchaseLimitCheck(appManager.crystalProduct.minors16);
		popup.PopupText			= string.Format(Singleton<DataManager>.Instance.GetGameText("text_purchase_agree"), price_color);
		popup.PopupTitle		= string.Format(Singleton<DataManager>.Instance.GetGameText("age_check_title"),Singleton<DataManager>.Instance.GetGameText("age_16_low"));
	
		UILocaleText ui_yes = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
		ui_yes.findKey = "btn_yes";
		ui_yes.ApplyLableValue();

		UILocaleText ui_no = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
		ui_no.findKey = "btn_no";
		ui_no.ApplyLableValue();
		
		popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
		{
			// Only Ok stores the bracket, so closing by any other message leaves it unset and the
			// age popup returns on the next purchase.
			if( popupBase.popupParam.msg == UIPopupMsg.Ok )
			{
				//16세 이하 확인 저장
				AppManager.SetPlayerPrefsCrypt("AgeCheck","16");
			}
			else if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				//결제 강제 취소
				DisAgreePopup();
			}
			UIPopupBase.Pop( popupBase ); 
		};
	}

	//19세 미만 체크~
	void Click19Low()
	{
		UIPopupBase popup			= UIPopupBase.Push("ui_popup_OkCancel");		
		// Same flow as Click16Low, but with minors19, the age_16_over title text and a stored
		// value of 19.
		string price_color	= PurchaseLimitCheck(appManager.crystalProduct.minors19);
		popup.PopupText= 	string.Format(Singleton<DataManager>.Instance.GetGameText("text_purchase_agree"), price_color);
		popup.PopupTitle			= string.Format(Singleton<DataManager>.Instance.GetGameText("age_check_title"),Singleton<DataManager>.Instance.GetGameText("age_16_over"));

		UILocaleText ui_yes = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
		ui_yes.findKey = "btn_yes";
		ui_yes.ApplyLableValue();
		
		UILocaleText ui_no = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
		ui_no.findKey = "btn_no";
		ui_no.ApplyLableValue();


		popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
		{
			if( popupBase.popupParam.msg == UIPopupMsg.Ok )
			{
				//19세 이하 확인 저장
				AppManager.SetPlayerPrefsCrypt("AgeCheck","19");
			}
			else if(popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				//결제 강제 취소
				DisAgreePopup();
			}
			UIPopupBase.Pop( popupBase ); 
		};
	}

	//구매 동의 안함
	void DisAgreePopup()
	{
		UIPopupBase popup		= UIPopupBase.Push("ui_popup_common_ok");
		popup.PopupTextKey		= "text_purchase_disagree";
		popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
		{
			// Back runs before the popup is popped; in popup mode this cancels the shop popup
			// itself.
			OnGNBLayerBack();
			UIPopupBase.Pop( popupBase );
		};	
	}
	
	void CheckPurchaseOver()
	{
		int price 		= 0;
		// If the price does not parse, it stays 0, and only the amount already spent is compared
		// against the limit.
		int.TryParse((string)select_crystal_item.CrystalItem.price,out price);
		
		int day_value 	= 0;
		int age_level	= 0;
		// The stored bracket selects the monthly cap. 16 and 19 use the product's minor limits,
		// and 20 uses int.MaxValue. Any other value reopens the age popup and stops without
		// buying.
		int.TryParse(AppManager.GetPlayerPrefsCrypt("AgeCheck"), out age_level);
		switch(age_level)
		{
		case 16:
			day_value = appManager.crystalProduct.minors16;
			break;
		case 19:
			day_value = appManager.crystalProduct.minors19;
			break;
		case 20:
			day_value = int.MaxValue;
			break;
		default:
			AgeCheck();
			return;
		}
		
		// Example: with a cap of 70000, 60000 already spent and a price of 11000, the total is
		// 71000, which is over the cap, so the purchase is refused.
		if(appManager.PurchaseMonthlyAmount + price > day_value)
		{
			UIPopupBase popup		= UIPopupBase.Push("ui_popup_common_ok");
			popup.PopupText			= Singleton<DataManager>.Instance.GetGameText("text_purchase_over");
			popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
			{
				UIPopupBase.Pop( popupBase );
			};
			return;
		}
		
		PurchaseProsses();
		
	}
	
	//--------------------------------------------------------------------------
	private void LoadCrystalList()
	{
		Transform				itm_grid		= ui_grid.transform;
		// Rows are destroyed from last to first, then DetachChildren unparents them, so Reposition
		// below lays out only the new rows.
		for( int i = itm_grid.childCount - 1; i >= 0; i-- )
		{
			NGUITools.Destroy(itm_grid.GetChild(i).gameObject);
		}
		itm_grid.DetachChildren();
		
		//크리스탈 리스트
		ApiCrystalProduct	crystal_product			= appManager.crystalProduct;
		if( crystal_product != null )
		{
			ui_event_noti.gameObject.SetActive(crystal_product.is_event);
			// The alert text is filled with the event close date's month and day.
			if(crystal_product.is_event == true) ui_event_noti.text = string.Format(Singleton<DataManager>.Instance.GetGameText("shop_event_alram"), crystal_product.close_date.Month, crystal_product.close_date.Day);
			if( crystal_product.crystal_info != null )
			{
				for( int i = 0; i < crystal_product.crystal_info.Count; i++ )
				{
					GameObject itm_object		= NGUITools.AddChild(ui_grid.gameObject, prefab_crystal_item);
					itm_object.SetActive(true);
					// Each row is named from its index with two digits, for example item_00,
					// item_01.
					itm_object.name				= string.Format("item_{0:00}", i);
					UIShopCrystalItem crystalItem		= itm_object.GetComponent<UIShopCrystalItem>();
					crystalItem.SetCrystalItem(crystal_product.crystal_info[i]);
					crystalItem.onClick			= OnClickBuyItem;
				}
			}
		}
		
		// These run even without product data, leaving an empty list scrolled back to its start.
		ui_grid.Reposition();
		ui_scroll.ResetPosition();
	}

	//--------------------------------------------------------------------------
	public override UIGNBLayer OnGNBLayerBack()
	{		
		// In popup mode, back cancels the popup instead of leaving a navigation layer, and the
		// method returns null.
		if( isCurrentPopup )
		{
			popupShopCrystal.OnPopupCancel();
			return null;
		}

		return base.OnGNBLayerBack();
	}

	//--------------------------------------------------------------------------
	private void OnClickBtnBack()
	{
			Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		OnGNBLayerBack();
	}
	
	//--------------------------------------------------------------------------
	private void OnClickBtnPaymentLaw()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		//결제약관
		AppManager.WebViewSettting(ApiManager.UrlSettlement, Singleton<DataManager>.Instance.GetGameText("shop_payment_law") ,"00CCFF",25, null);


	}
	
	//--------------------------------------------------------------------------
	private void OnClickBtnBusinessLaw()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		//이커머스 법령.
		AppManager.WebViewSettting(ApiManager.UrlCommercial, Singleton<DataManager>.Instance.GetGameText("shop_business_law") ,"00CCFF",25, null);
	}
	
	//--------------------------------------------------------------------------
	private void OnClickBuyItem(UIShopCrystalItem item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		if( item == null || item.CrystalItem == null)
		{
			return;
		}
		// CheckPurchaseOver, PurchaseProsses and OnPurchaseSuccess all read this stored item
		// later.
		select_crystal_item			= item;

		CheckPurchaseOver();
	}
	
	//----------------------------------------------------------------------------
	private void PurchaseProsses()
	{		
		apiManager.ShowProgress		= true;
		StartCoroutine(apiManager.ApiPurchaseOrderCreate(
		 (int)select_crystal_item.CrystalItem.no, (order_no, result) =>
		{
			// On any error the overlay is hidden here; on success it stays on while the native
			// store takes over.
			if( result.isError )
			{
				apiManager.ShowProgress			= false;
				
				if( result.isApiError )
				{
					apiManager.ShowApiErrorPopup(result, null);
				}
				return;
			}
			
			// On success, resume stays disabled until OnNativeMessage turns it back on, and the
			// order number is kept for completion or cancellation.
			if( result.isSuccess )
			{
				// 결제 진행시 앞으로 돌아가기 금지
				appManager.allowResume				= false;

				//구매 진행
				current_order_no				= order_no;
				Singleton<NativeManager>.Instance.IAPBuyItem((string)select_crystal_item.CrystalItem.item_code, current_order_no   );
			}
		}));
	}
	
	//--------------------------------------------------------------------------
	public void OnNativeMessage(NativeMessage messageParam)
	{
		// Messages of other types are ignored; any purchase result, success or not, turns resume
		// back on.
		if( messageParam.type == NativeMessageType.InAppPurchase )
		{
			appManager.allowResume		= true;
			if( messageParam.IsSuccess )
			{
				OnPurchaseSuccess(messageParam.data);
			}
			else
			{
				OnPurchaseCancel();
			}		
		}	
	}

	private void PurchaseMonthlyAmountInit()
	{
		apiManager.ShowProgress		= true;
		StartCoroutine(apiManager.ApiPurchaseMonthlyAmount( (result) =>
		{
			apiManager.ShowProgress			= false;
			
			if( result.isHttpStatusError )
			{
				// HTTP errors retry at once; API errors retry after the error popup is closed. A
				// successful result needs no further action here.
				PurchaseMonthlyAmountInit();
				return;
			}
			
			if( result.isApiError )
			{
				apiManager.ShowApiErrorPopup( result, (popupParam)=>
				{
					PurchaseMonthlyAmountInit();
				});
				return;
			}
		}));
	}

	//--------------------------------------------------------------------------
	private void OnPurchaseSuccess(string receipt_data)
	{
		// The purchase is logged to native code before the server has confirmed the order.
		Singleton<NativeManager>.Instance.CallSendLogPurchaseData((string)select_crystal_item.CrystalItem.item_code, (string)select_crystal_item.CrystalItem.price);

		apiManager.ShowProgress		= true;

		// Outside popup mode, the navigation flag is set for the length of the request and cleared
		// first thing in the callback.
		if(!isCurrentPopup)UIGlobalNavigation.Instance.is_crystal_increase = true;	//크리스탈 상점에서 구매시 재화 증가 연출 표시 X.
		StartCoroutine(apiManager.ApiPurchaseOrderComplete(
		current_order_no, receipt_data, (result)=>
		{
			apiManager.ShowProgress			= false;
			
			if(!isCurrentPopup)UIGlobalNavigation.Instance.is_crystal_increase = false;
			
			if( result.isHttpStatusError )
			{
				// An HTTP error sends the completion again with the same receipt.
				OnPurchaseSuccess( receipt_data );
				return;
			}
			
			if( result.isApiError )
			{
				// After an API error, closing the error popup shows the purchase error notice in
				// place of the completion popup.
				apiManager.ShowApiErrorPopup( result ,(popupParam) =>
				{
					//결제완료 팝업은 띄우지 않는다.
					PurchaseErrorPopup();
				});
				return; 
			}
			
			if( result.isSuccess )
			{
				// The monthly total refresh starts before the completion popup is shown.
				PurchaseMonthlyAmountInit();
				//구매완료 통신에 성공.. 결제가 정상적으로 완료됨.. 
				UIPopupBase popup			= UIPopupBase.Push("ui_popup_common_ok");
				popup.PopupText				= Singleton<DataManager>.Instance.GetGameText("shop_payment_complete");
				popup.onPopupMessage		= delegate(UIPopupBase popupBase) 
				{
					UIPopupBase.Pop( popupBase );
				};				
			}
		}));
	}
	
	//--------------------------------------------------------------------------
	private void PurchaseErrorPopup()
	{
		UIPopupBase popup			= UIPopupBase.Push("ui_popup_common_ok");
		popup.PopupText				= Singleton<DataManager>.Instance.GetGameText("text_purchase_error");
		popup.onPopupMessage		= delegate(UIPopupBase popupBase) 
		{
			UIPopupBase.Pop( popupBase );
		};			
	}

	//--------------------------------------------------------------------------
	private void OnPurchaseCancel()
	{
		apiManager.ShowProgress		= true;
		StartCoroutine( apiManager.ApiPurchaseOrderCancel(
			current_order_no, (result)=>
		{
			apiManager.ShowProgress			= false;
			
			if( result.isHttpStatusError )
			{
				// Cancellation of the same order is retried on HTTP errors, and on API errors once
				// their popup is closed.
				OnPurchaseCancel();
				return;
			}
			
			if( result.isApiError )
			{
				apiManager.ShowApiErrorPopup( result, (popupParam)=>
				{
					OnPurchaseCancel();
				});
				return;
			}
			
			if( result.isSuccess )
			{
				//구매취소 통신에 성공
				UIPopupBase popup			= UIPopupBase.Push("ui_popup_common_ok");
				popup.PopupText				= Singleton<DataManager>.Instance.GetGameText("shop_payment_cancel");
				popup.onPopupMessage		= delegate(UIPopupBase popupBase) 
				{
					UIPopupBase.Pop( popupBase );
				};				
			}
		} ));
	}
}
