/*
 * Root shop screen of the global navigation. Awake wires four buttons, shows the event marker from
 * the app's crystal product, and loads the first shop banner's image through the app's
 * cache-or-download call. Inventory expansion and stamina recharge run the same sequence of gates:
 * too few crystals offers a jump to the crystal purchase layer, a limit already reached shows a
 * notice, and otherwise a confirm popup leads to an Exec method. Each Exec method shows the
 * progress overlay and runs the API coroutine on this component. On success it reloads the
 * navigation's data before showing a finish popup.
 */
using UnityEngine;
using System;

//
//상점(GNB) Root에 위치하는 클래스
//크리스탈상점/스테미나회복 클릭, 상점 배너 클릭
//
public class UIGNBShop : UIGNBLayer
{
	private UISprite	ui_event_noti;				//현재 이벤트 Message
	private UITexture	ui_event_banner = null;		//이벤트 배너
	
	//--------------------------------------------------------------------------
	private void Awake() 
	{
		AppManager app			= Singleton<AppManager>.Instance;
		Transform transform		= base.transform;

		// 이벤트 배너 (http 에서 받아옴)
		ui_event_banner		= transform.FindChild("ui_event_banner").GetComponent<UITexture>();

		// 크리스탈 버튼 클릭
		FGEventListener.Get(transform.FindChild("btn_group/btn_crystal").gameObject).onClick = OnClickCrystal;

		// 인벤토리 증가 버튼 클릭
		FGEventListener.Get(transform.FindChild("btn_group/btn_inventory").gameObject).onClick = OnClickInventoryExpand;

		// 스테미나 회복 버튼 클릭
		FGEventListener.Get(transform.FindChild("btn_group/btn_stamina").gameObject).onClick = OnClickStaminaRecharge;

		// 이벤트 배너 버튼 클릭
		FGEventListener.Get(ui_event_banner.gameObject).onClick = OnClickEventBanner;

		ui_event_noti	= transform.FindChild("ui_event_noti").GetComponent<UISprite>();

		//----------------------------

		//이벤트 노티
		if( app.crystalProduct != null)
		{
			// The marker follows the product's event flag; with no product data it stays hidden.
			ui_event_noti.gameObject.SetActive(app.crystalProduct.is_event);
		}
		else{
			ui_event_noti.gameObject.SetActive(false);
		}

		//배너
		if( app.bannerShopList == null || app.bannerShopList.Count == 0 ){

			//데이터가 없으므로 다 가려줌
			ui_event_banner.gameObject.SetActive(false);

		}else{

			// Only the first banner in the list is used, both here for the image and in
			// OnClickEventBanner for its action.
			ui_event_banner.gameObject.SetActive(true);

			//배너
			ApiBannerData data = app.bannerShopList[0];
			// The texture is replaced only when the download reports no error; otherwise the
			// banner stays visible with its existing texture.
			app.LoadFromCacheOrDownload(data.resource_url, (_www)=>
			{
				if (string.IsNullOrEmpty(_www.error) == true)
				{
					ui_event_banner.mainTexture		= _www.texture;
				}
			});			
		}
	}
	
	//--------------------------------------------------------------------------
	private void Start() 
	{
		// Set in Start, after Awake has wired the screen, so the root title is applied each time
		// this layer starts.
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_shop", GNBTitleType.RootTitle);
	}

	//--------------------------------------------------------------------------
	private void OnClickCrystal()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		UIGlobalNavigation.Instance.GNBLayerLoad( GNBLayerMode.Shop_CrystalBuy );
	}
	
	//--------------------------------------------------------------------------
	private void OnClickInventoryExpand()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		AppManager			app				= Singleton<AppManager>.Instance;
		DataManager			data			= Singleton<DataManager>.Instance;

		// The crystal check runs before the max check, so a player short on crystals is sent
		// toward buying crystals even when the inventory is already full. Message 0 from the
		// OkCancel popup counts as confirm.
		if( (int) app.userInfo.cash < app.appConfig.inventory_buy_crystal )
		{
			UIPopupBase popup			= UIPopupBase.Push("ui_popup_common_OkCancel");
			popup.PopupText			= data.GetGameText("crystal_is_low");
			popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
			{
				if( (int) popupBase.popupParam.msg == 0 )
				{
					UIGlobalNavigation.Instance.GNBLayerLoad( GNBLayerMode.Shop_CrystalBuy );
				}
				UIPopupBase.Pop( popupBase );
			};
			return;
		}

		//max check
		if ((int)app.userInfo.unit_inventory_max >= app.appConfig.inventory_max) {
			//인벤토리칸이 다찼습니다.
			string key_text			= string.Format("[b]{0}", data.GetGameText("inventory_expand_max"));
			ShowSimplePopupText (key_text);
		} else {
			//인벤토리칸 증가를 확인합니다. 확인하시면 크리스탈이 차감됩니다.
			UIPopupCommonTitle popup	= (UIPopupCommonTitle) UIPopupBase.Push("ui_popup_common_title");
			popup.PopupTitle 		= data.GetGameText("inventory_expand");
			// inventory_max fills the {0} placeholder of the inventory_expand_desc text.
			popup.PopupText 			= string.Format(data.GetGameText("inventory_expand_desc"), app.appConfig.inventory_max);	
			popup.PopupDesc			= string.Format("{0}",data.GetGameText("inventory_expand_ask"));
			popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
			{
				if( (int) popupBase.popupParam.msg == 0 )
				{
					ExecInventoryExpand();
				}
				UIPopupBase.Pop( popupBase );
			};
		}
	}
	
	//--------------------------------------------------------------------------
	private void OnClickStaminaRecharge()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		AppManager			app				= Singleton<AppManager>.Instance;
		DataManager			data			= Singleton<DataManager>.Instance;
		
		if( (int) app.userInfo.cash < app.appConfig.ap_buy_crystal )
		{
			UIPopupBase popup		= UIPopupBase.Push("ui_popup_common_OkCancel");
			popup.PopupText			= data.GetGameText("crystal_is_low");
			popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
				{
					if( (int) popupBase.popupParam.msg == 0 )
					{
						UIGlobalNavigation.Instance.GNBLayerLoad( GNBLayerMode.Shop_CrystalBuy );
					}
					UIPopupBase.Pop( popupBase );
				};
			return;
		}

		// Stamina counts as full once last_energy reaches bc_max; being equal is enough to block
		// the recharge.
		if( (int) app.userInfo.last_energy >= app.userInfo.bc_max )
		{
			UIPopupBase popup		= UIPopupBase.Push("ui_popup_common_ok");
			popup.PopupText			= data.GetGameText("stamina_is_max");
			popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
			{
				UIPopupBase.Pop( popupBase );
			};
			return;
		}

		UIPopupCommonTitle popup1	= (UIPopupCommonTitle) UIPopupBase.Push("ui_popup_common_title");
		popup1.PopupTitle			= data.GetGameText("stamina_recharge");
		popup1.PopupText 			= string.Format("[b]{0}", data.GetGameText("stamina_recharge_desc"));
		popup1.PopupDesc			= string.Format("[b]{0}", data.GetGameText("stamina_recharge_ask"));
		popup1.onPopupMessage		= delegate(UIPopupBase popupBase) 
		{
			if( (int) popupBase.popupParam.msg == 0 )
			{
				ExecStaminaRecharge();
			}
			UIPopupBase.Pop( popupBase );
		};
	}
	
	//--------------------------------------------------------------------------
	private void OnClickEventBanner()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		//배너 링크에 따라.. 외부 링크나(웹뷰) 인게임 Action Uri 
		AppManager	app				= Singleton<AppManager>.Instance;
		// The list is checked again here because it is read at click time, not when Awake ran.
		if (app.bannerShopList != null && app.bannerShopList.Count > 0) {
			ApiBannerData data	= app.bannerShopList[0];
			// What happens next depends on the banner's type_id and action_uri, which AppManager
			// interprets.
			AppManager.BannerActionHandle (data.type_id, data.action_uri);
		}
	}

	//--------------------------------------------------------------------------
	private void ExecInventoryExpand()
	{
		ApiManager	apiManager		= Singleton<ApiManager>.Instance;
		
		// The callback turns the overlay off first, so every result path below leaves it hidden.
		apiManager.ShowProgress		= true;
		StartCoroutine(apiManager.ApiInventoryPurchase( (result) =>
		{
			apiManager.ShowProgress			= false;
				
			// An HTTP status error returns here without any popup from this method.
			if( result.isHttpStatusError )
			{
				return;
			}
			
			if( result.isApiError )
			{
				apiManager.ShowApiErrorPopup(result, null);
				return;
			}
				
			// Only the data reload depends on isSuccess; the finish popup below is shown whenever
			// neither error flag was set.
			if( result.isSuccess )
			{
				//갱신된 정보
				UIGlobalNavigation.Instance.ReloadChangeData();
			}
			
			//인벤토리칸 증가 완료
			string key_text			= string.Format("[b]{0}", Singleton<DataManager>.Instance.GetGameText("inventory_expand_finish"));
			ShowSimplePopupText (key_text);
		}));
	}
	
	//--------------------------------------------------------------------------
	private void ExecStaminaRecharge()
	{
		ApiManager	apiManager		= Singleton<ApiManager>.Instance;
		
		apiManager.ShowProgress		= true;
		// Handles results the same way as ExecInventoryExpand, using the stamina purchase call and
		// its finish text.
		StartCoroutine(apiManager.ApiStaminaPurchase( (result) =>
		{
			apiManager.ShowProgress			= false;
			
			if( result.isHttpStatusError )
			{
				return;
			}
			
			if( result.isApiError )
			{
				apiManager.ShowApiErrorPopup(result, null);
				return;
			}
			
			if( result.isSuccess )
			{
				//갱신된 정보
				UIGlobalNavigation.Instance.ReloadChangeData();
			}
			
			//스테미나 회복 완료
			string key_text			= string.Format("[b]{0}", Singleton<DataManager>.Instance.GetGameText("stamina_recharge_finish"));
			ShowSimplePopupText (key_text);
		}));
	}

	//--------------------------------------------------------------------------
	void ShowSimplePopupText(string popup_text)
	{
		// Shared helper for one-button notices; the popup closes itself on any message.
		UIPopupBase popup		= UIPopupBase.Push("ui_popup_simplemessage");
		popup.PopupText			= popup_text;
		popup.onPopupMessage	= delegate(UIPopupBase popupBase) 
		{
			UIPopupBase.Pop( popupBase );
		};
	}	
}
