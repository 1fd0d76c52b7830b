/*
 * Builds the unit hub layer. Awake binds up to eight buttons, btn_00 to btn_07, to OnClickButton00
 * to OnClickButton07 by name string. Start sets the title, fills the new-unit and collection
 * badges, and handles the enchant-event mark. Every handler plays the touch sound and loads a
 * different unit layer through the global navigation.
 */
using System;

using UnityEngine;



/// <summary>
/// Unit.
/// </summary>
public class UIGNBUnit : UIGNBLayer
{
	private Transform trans = null;
	
	void Awake()
	{		
		this.trans = this.transform;

		// The count of eight is fixed, and buttons missing from the layout are skipped. Each
		// handler must keep its exact OnClickButtonNN name, because the binding uses the name
		// string.
		for(int i = 0; i < 8; i++)
		{
			string name = string.Format("{0:00}", i);
			
			Transform obj = this.trans.FindChild("btn_group/btn_" + name);
			if(obj != null)
			{
				UIEventTrigger trigger = obj.gameObject.AddComponent<UIEventTrigger>();
				trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + name));
			}
		}
	}
	
	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("text_unit", GNBTitleType.RootTitle);

		CheckNotiCount();
		CheckEnchantEvent();
	}

	/// <summary>
	/// Each badge is shown only when its count is above zero, and then shows that number; a count
	/// of 0 hides it.
	/// </summary>
	private void CheckNotiCount()
	{
		UILabel noti1 = trans.FindChild("noti_unit").GetComponent<UILabel>();		
		int cnt = DataManager.Instance.AmountNewUnitCount();
		if(cnt > 0)
		{
			noti1.gameObject.SetActive(true);
			noti1.text = string.Format("{0}", cnt);
		}
		else
		{
			noti1.gameObject.SetActive(false);
		}

		UILabel noti2 = trans.FindChild("noti_collection").GetComponent<UILabel>();		
		cnt = DataManager.Instance.GetNovelNewCount();
		if(cnt > 0)
		{
			noti2.gameObject.SetActive(true);
			noti2.text = string.Format("{0}", cnt);
		}
		else
		{
			noti2.gameObject.SetActive(false);
		}
	}
	private void CheckEnchantEvent()
	{
		// 확률업 이벤트 아이콘
		DateTime nowTime = TimeManager.Instance.Now;
		AppManager appManager = AppManager.Instance;
		GameObject event_mark = trans.FindChild("btn_group/btn_01/event").gameObject;
		// When the event flag is set but the current time falls outside its begin and end dates,
		// fresh event information is requested from the server, with the progress indicator shown.
		if(appManager.EnchantEvent.is_event == true)
		{
			if(appManager.EnchantEvent.begin_date > nowTime || appManager.EnchantEvent.end_date < nowTime)
			{
				ApiManager apiManager = ApiManager.Instance;
				apiManager.ShowProgress = true;
				
				StartCoroutine(apiManager.ApiEventInfomation((result) =>
				{
					apiManager.ShowProgress = false;
					
					if(result.isHttpStatusError == true)
					{
						return;
					}
					
					// On an API error an error popup is shown; an HTTP error only ends the
					// request.
					if(result.isApiError == true)
					{
						apiManager.ShowApiErrorPopup(result, (popupBase) =>
						                                   {
							return;
						});
						return;
					}
					
					if(result.isSuccess == true)
					{
					}
				}));
			}
		}
		// The mark follows is_event as it stands when this line runs, which is before the server
		// request finishes.
		event_mark.SetActive(appManager.EnchantEvent.is_event);
	}

	#region Button Click Events
	
	/// <summary>
	/// 유닛 팀 편집 버튼
	/// </summary>
	private void OnClickButton00()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 팀설정
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Team);
	}
	
	/// <summary>
	/// 유닛 업그레이드 버튼
	/// </summary>
	private void OnClickButton01()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 강화
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UpgradeList);
	}
	
	/// <summary>
	/// 유닛 오버된 레벨 버튼
	/// </summary>
	private void OnClickButton02()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 초월
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_OverLevelList);
	}
	
	/// <summary>
	/// 유닛 승급 버튼
	/// </summary>
	private void OnClickButton03()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 승급
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_EvolutionList);
	}
	
	/// <summary>
	/// 유닛 강화 버튼
	/// </summary>
	private void OnClickButton04()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MutationList);
	}
	
	/// <summary>
	/// 유닛 도감 버튼
	/// </summary>
	private void OnClickButton05()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 도감
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Collection);
	}
	
	/// <summary>
	/// 유닛 조합 버튼
	/// </summary>
	private void OnClickButton06()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 합성
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_List);
	}
	
	/// <summary>
	/// 유닛 매각 버튼
	/// </summary>
	private void OnClickButton07()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		// 매각
		UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sell);
	}
	
	#endregion
}
