/*
 * Builds the root menu layer. Awake binds each child button named btn_NN to a private method
 * OnClickButtonNN by name string. Each handler plays the touch sound, then opens a web view, a
 * popup or another navigation layer.
 */
using UnityEngine;

/// <summary>
/// Menu.
/// </summary>
public class UIGNBMenu : UIGNBLayer
{
	private Transform trans = null;
	
	void Awake()
	{		
		this.trans = this.transform;

		Transform parent = this.transform.FindChild("ui_list/btn_group");
		
		// The loop runs once per child, and a missing btn_NN is skipped. For i = 3, "{0:00}"
		// yields "03", which pairs btn_03 with OnClickButton03.
		for(int i = 0; i < parent.childCount; ++i)
		{
			string name = string.Format("{0:00}", i);
			Transform obj = parent.FindChild("btn_" + name);
			
			if(obj != null)
			{
				UIEventTrigger trigger = obj.gameObject.AddComponent<UIEventTrigger>();
				// The handler is found by its name string, so renaming an OnClickButtonNN method
				// breaks its button without a compile error.
				trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + name));
			}
		}
	}
	
	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_menu", GNBTitleType.RootTitle);
	}
	
	private void OnClickButton00()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		// 공지사항
		AppManager.WebViewNotice();
	}

	private void OnClickButton01()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		{
			// 옵션
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_Option);
		}
	}
	
	private void OnClickButton02()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 출석 보상
		UIPopupAttendance.ShowPopupAttendance();
	}
	
	private void OnClickButton03()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 도움말
		AppManager.OnEventButtonUI(ButtonEvent.HELP.ToString());
	}
	
	private void OnClickButton04()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 유저정보
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_UserInfo);
	}
	
	private void OnClickButton05()
	{
		// Opens the customer-center page in a web view, with a localized title.
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 고객센터
		AppManager.WebViewSettting(ApiManager.CustomerCenterURL, DataManager.Instance.GetGameText("text_customer_center"), "00CCFF", 25, null);
	}
	
	private void OnClickButton06()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		{
			// 데이터 백업
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_DataBackup);
		}
	}
	
	private void OnClickButton07()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		{
			// 기타
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_Etc);
		}
	}
}
