/*
 * Lists the unlocked stages of the chapter chosen in DataManager and handles entering one. The
 * item prefab and the Back target depend on the selected mode (Special, Standard or other).
 * Clicking a stage saves it as the current selection and checks the player's energy against the
 * stage cost. When energy is short, a popup either explains that the cost exceeds the maximum or
 * offers a crystal-paid stamina recharge. Otherwise the next layer is the helper screen in single
 * play or team selection in multi play.
 */
using System.Collections.Generic;
using UnityEngine;


public class UIQuestStage : UIGNBLayer
{
	private GameObject			prefab_stage_item;

	private UIGrid				ui_stage_grid;
	private UIScrollView		ui_stage_scroll;

	private	DataManager			dataManager;

	private ExChapterData		chapterData;

	/// <summary>
	/// Start relies on the prefab, the grid and chapterData set up here, so this order must hold.
	/// </summary>
	private void Awake()
	{
		InitUI();
		InitData();
	}

	public override LayerBGType GetLayerBGType()
	{
		return LayerBGType.BG_Quest;
	}

	private void Start()
	{
		LoadStageData();
		UIGlobalNavigation.Instance.ShowGNBTitle(chapterData.name, GNBTitleType.SubTitle);
	}

	public override UIGNBLayer OnGNBLayerBack()
	{
		// Back returns to the list the player came from, chosen by SelectedMode.
		if (dataManager.SelectedMode == SingleModeType.Special)
		{
			return UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Special);
		}
		else if (dataManager.SelectedMode == SingleModeType.Standard)
		{
			return UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Quest_Act);
		}
		else
		{
			return UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.GamePlay_Mode_Select);
		}
	}

	private void InitUI()
	{
		Transform tf			= transform;

		ui_stage_scroll			= tf.FindChild("ui_stage/ui_scroll").GetComponent<UIScrollView>();
		ui_stage_grid			= tf.FindChild("ui_stage/ui_scroll/ui_grid").GetComponent<UIGrid>();
	}

	private void InitData()
	{
		dataManager = Singleton<DataManager>.Instance;
		if (dataManager.SelectedMode == SingleModeType.Special)
		{
			prefab_stage_item = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_stage_special_item");
		}
		else
		{
			prefab_stage_item = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_stage_standard_item");
		}

		// Init Chapter Info
		chapterData = dataManager.GetChapterDataById(dataManager.SelectedChapterId);
	}

	private void LoadStageData()
	{
		CelarAreaData();
		
		List<ExStageData> datas = dataManager.GetStageDataListByChaperId(dataManager.SelectedChapterId);
		for (int i = 0; i < datas.Count; i++)
		{
			// Locked stages are skipped but names use the full list index, so gaps appear: with
			// stage 1 locked the items are item_00 and item_02.
			if (datas[i].IsUnlock == false)
				continue;

			GameObject child_obj = NGUITools.AddChild(ui_stage_grid.gameObject, prefab_stage_item);
			child_obj.name = string.Format("item_{0:00}", i);
			UIStageItem child = child_obj.GetComponent<UIStageItem>();
			child.StageInfo = datas[i];
			child.onClickItem = OnClickStageItem;
		}

		// Layout runs even when no stage was added.
		ui_stage_grid.Reposition();
		ui_stage_scroll.ResetPosition();
	}

	private void CelarAreaData()
	{
		Transform tf = ui_stage_grid.transform;
		for (int i = tf.childCount - 1; i >= 0; --i)
		{
			NGUITools.Destroy(tf.GetChild(i).gameObject);
		}
	}

	private void OnClickStageItem(UIStageItem item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		AppManager app_manager = Singleton<AppManager>.Instance;
		dataManager.SelectedStageId = item.StageInfo.id;
		// The selection is saved before the energy check, so it is stored even when the player
		// cannot enter.
		dataManager.PrefsStageDataSave();

		// 스태미나 체크.
		int energy = dataManager.NowEventAP(item.StageInfo.bc_cost);
		if (app_manager.userInfo.last_energy < energy)
		{
			if (app_manager.userInfo.bc_max < energy)
			{
				UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
				popup.PopupTextKey = "stamina_max_over_stage";
				popup.onPopupMessage = (popupBase) =>
				{
					UIPopupBase.Pop(popupBase);
				};
			}
			else
			{
				UIPopupBase popup = UIPopupBase.Push("ui_popup_stamina_lack");
				popup.onPopupMessage = (popupBase) =>
				{
					UIPopupBase.Pop(popupBase);
					if (popupBase.popupParam.msg == UIPopupMsg.Ok)
						StaminaRecharge();
				};
			}
			// No navigation happens after a popup; after a recharge the player has to click the
			// stage again.
			return;
		}

		// 다음 화면 구성.
		if (dataManager.SelectedPlayMode == GamePlayMode.SingleMode)
		{
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Quest_Helper);
		}
		else
		{
			UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Multi_SelectTeam);
		}
	}

	// 스태미나 충전 요청.
	private void StaminaRecharge()
	{
		AppManager app_manager = Singleton<AppManager>.Instance;

		// 캐시 체크.
		if ((int)app_manager.userInfo.cash < app_manager.appConfig.ap_buy_crystal)
		{
			UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
			popup.PopupText = dataManager.GetGameText("crystal_is_low");
			popup.onPopupMessage = (popupBase) =>
				{
					if (popupBase.popupParam.msg == UIPopupMsg.Ok)
					{
						// 크리스탈 구매 화면으로 이동.
						UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
					}
					UIPopupBase.Pop(popupBase);
				};
		}
		else
		{
			// 스테미나 구매 요청.
			ApiManager api_manager = Singleton<ApiManager>.Instance;
			api_manager.ShowProgress = true;

			StartCoroutine(
				api_manager.ApiStaminaPurchase((result) =>
				{
					api_manager.ShowProgress = false;
	
					// An HTTP error ends silently, an API error shows the error popup, and any
					// other result is treated as a completed purchase.
					if (result.isHttpStatusError)
					{
						return;
					}
					else if (result.isApiError)
					{
						api_manager.ShowApiErrorPopup(result, null);
						return;
					}
					else
					{
						UIPopupBase popup = UIPopupBase.Push("ui_popup_simplemessage");
						popup.PopupText = string.Format("[b]{0}", Singleton<DataManager>.Instance.GetGameText("stamina_recharge_finish"));
						popup.onPopupMessage = (popupBase) =>
						{
							UIPopupBase.Pop(popupBase);
						};
					}
				}));
		}
	}
}
