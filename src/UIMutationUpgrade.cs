/*
 * Screen layer for mutating a unit. SetBaseUnit receives the chosen unit and its mutation target
 * and looks up the matching mutation recipe. ApplyMaterialData then rebuilds the four material
 * slots, the coin cost and the upgrade button state from that recipe. ApplyMaterialData also
 * records an error_type and a list of owned units to consume, and OnClickButtonUpgrade reads that
 * same state to pick an error popup or a confirmation. Confirming runs ExecuteUpgrade, which calls
 * the mutation API, deletes the consumed units locally, refreshes the view and ends in a result
 * popup. Awake must run before SetBaseUnit, since it creates every slot those methods fill.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIMutationUpgrade : UIGNBLayer
{
	/// <summary>
	/// Why the current selection cannot mutate; ApplyMaterialData sets it, and both the button
	/// label logic and OnClickButtonUpgrade check it.
	/// </summary>
	public enum ErrorType
	{
		None,
		No_BaseUnit,
		No_Material,
		No_Data
	}

	GameObject prefabSlot;
	UISprite btn_upgrade;
	UILabel ui_upgrade_coin;
	/// <summary>
	/// Material slot i and label i show recipe entry i, pairing mat_unit_id[i] with
	/// mat_unit_count[i].
	/// </summary>
	UIUnitSlot[] matUnit = new UIUnitSlot[4];
	UILabel[] matUnitCount = new UILabel[4];
	UIUnitSlot baseUnit;
	UIUnitInfo unitinfo;

	int unit_upgrade_price = 0;
	ErrorType error_type;

	ExportUnitMutation exportMutation;

	/// <summary>
	/// Owned units that ApplyMaterialData picked to be consumed; ExecuteUpgrade deletes them from
	/// local data after a successful API call.
	/// </summary>
	[SerializeField]
	List<UserCharacter>	matDeleteUnitList = new List<UserCharacter>();

	/// <summary>
	/// Copy of the base unit from before the API call, so the animation popup can show the unit as
	/// it was before mutating.
	/// </summary>
	UserCharacter prevUserCharacter;
	DataManager dataManager;
	Transform transBase;


	/// <summary>
	/// Builds one base slot under ui_unit_base and one material slot in each mat_amount cell, whose
	/// first child is that slot's count label. Every slot is then cleared, so the layer stays empty
	/// until SetBaseUnit is called.
	/// </summary>
	void Awake()
	{
		dataManager = Singleton<DataManager>.Instance;

		prefabSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		Transform baseTrans = transform;
		transBase = baseTrans.FindChild("ui_unit_base");

		baseUnit = NGUITools.AddChild(transBase.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
		baseUnit.name = "ui_unit_slot";
		baseUnit.infoType = UIUnitSlot.InfoType.Level;
		baseUnit.onClick = OnClickUnitIcon;
		baseUnit.onLongClick = OnClickUnitDetail;
		btn_upgrade = baseTrans.FindChild("btn_upgrade").GetComponent<UISprite>();

		for (int i = 0; i < 4; i++)
		{
			// Cell names are 1-based (mat_amount_01 for i = 0), while the created slot is named
			// with the 0-based index.
			Transform cell = transBase.FindChild("mat_amount_0" + (i+1));

			matUnit[i] = NGUITools.AddChild(cell.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
			matUnit[i].name = "mat_unit_icon_0" + i;
			matUnit[i].infoType = UIUnitSlot.InfoType.None;
			
			matUnitCount[i] = cell.GetChild(0).GetComponent<UILabel>();
		}

		ui_upgrade_coin = transBase.FindChild("ui_coin").GetComponent<UILabel>();

		baseUnit.SetUserCharacter(null, true);

		for (int i = 0; i < matUnit.Length; i++)
		{
			SetMaterialUnit(i, null, 0, 0);
		}

		unitinfo = baseTrans.FindChild("ui_unit_info_blue").GetComponent<UIUnitInfo>();
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("mutation", GNBTitleType.SubTitle);
	}

	void ApplyMaterialData()
	{	
		error_type = ErrorType.None;
		unit_upgrade_price = 0;

		// Clearing first matters because this also runs after a successful upgrade; otherwise
		// stale slots or delete entries would remain.
		matDeleteUnitList.Clear();
		for (int i = 0; i < matUnit.Length; i++)
		{
			SetMaterialUnit(i, null, 0, 0);
		}

		if(baseUnit.userCharacter == null)
		{
			error_type = ErrorType.No_BaseUnit;
		}
		else if(exportMutation == null)
		{
			error_type = ErrorType.No_Data;
		}
		else
		{
			ExCharacterData targetCharacter = dataManager.GetExportCharacter(exportMutation.mut_unit_id);
			if (targetCharacter == null)
			{
				error_type = ErrorType.No_Data;
			}
			else
			{			
				unit_upgrade_price = exportMutation.price;

				for (int i = 0; i < exportMutation.mat_unit_id.Length; i++)
				{
					int mat_char_id = exportMutation.mat_unit_id[i];
					int mat_count = exportMutation.mat_unit_count[i];

					// An id of 0 marks an unused recipe entry and leaves that slot blank.
					if (mat_char_id == 0)
					{
						continue;
					}

					ExCharacterData matCharacter = dataManager.GetExportCharacter(mat_char_id);
					if (matCharacter == null)
					{
						error_type = ErrorType.No_Data;
						// An unknown material id stops the loop, so later slots stay empty.
						break;
					}

					// Owned copies exclude the base unit itself, so it is never counted as its own
					// material.
					List<UserCharacter> matUnitList = GetHasUnitList(matCharacter.char_id);
					int hasMatCount = matUnitList.Count;

					SetMaterialUnit(i, new UserCharacter(matCharacter), hasMatCount, mat_count);

					// Only the first mat_count owned copies are marked. Owning 5 with 3 needed
					// marks 3; owning 1 with 3 needed marks that 1 and sets No_Material.
					matDeleteUnitList.AddRange(matUnitList.Take(mat_count));

					//	소재가 부족하다
					if (hasMatCount < mat_count)
					{
						error_type = ErrorType.No_Material;
					}
				}
			}
		}

		//	현재 가지고 있는 재화
		if (unit_upgrade_price <= Singleton<AppManager>.Instance.userInfo.game_money)
		{
			// Gold text when affordable, orange-red otherwise; N0 adds thousands separators, e.g.
			// 12500 shows as 12,500.
			ui_upgrade_coin.text = string.Format("[FFD700]{0:N0}", unit_upgrade_price);
		}
		else
		{
			ui_upgrade_coin.text = string.Format("[FF4200]{0:N0}", unit_upgrade_price);
		}

		UILocaleText ui_button_label = btn_upgrade.transform.FindChild("Label").GetComponent<UILocaleText>();
		// The first failing check sets the label key and grays the button. The order is: no base
		// unit, no data, level below max, missing materials, too few coins, then IsTargetMutation.
		// The first two come first because the later branches dereference baseUnit.userCharacter.
		if (error_type == ErrorType.No_BaseUnit)
		{
			ui_button_label.findKey = "btn_mutation";
			btn_upgrade.color = Color.gray;
		}
		else if (error_type == ErrorType.No_Data)
		{
			ui_button_label.findKey = "btn_mutation";
			btn_upgrade.color = Color.gray;
		}
		else if (!baseUnit.userCharacter.IsMaxLevel())
		{
			ui_button_label.findKey = "insufficient_level";
			btn_upgrade.color = Color.gray;
		}
		else if (error_type == ErrorType.No_Material)
		{
			ui_button_label.findKey = "insufficient_material";
			btn_upgrade.color = Color.gray;
		}
		else if (unit_upgrade_price > Singleton<AppManager>.Instance.userInfo.game_money)
		{
			ui_button_label.findKey = "insufficient_coin";
			btn_upgrade.color = Color.gray;
		}
		else if (!baseUnit.userCharacter.IsTargetMutation())
		{
			ui_button_label.findKey = "btn_mutation";
			btn_upgrade.color = Color.gray;
		}
		else
		{
			ui_button_label.findKey = "btn_mutation";
			// The click handler is attached only in this branch, where every check passed.
			FGEventListener.Get(btn_upgrade.gameObject).onClick = OnClickButtonUpgrade;
		}
		ui_button_label.ApplyLableValue();
	}

	/// <summary>
	/// The result character takes the base unit's luck_point so the info panel shows that value.
	/// The recipe is the entry in the base unit's mutation list whose mut_unit_id matches the
	/// result's char_id; if several match, the last one wins.
	/// </summary>
	public void SetBaseUnit(UserCharacter baseUserCharacter, UserCharacter exportMutationCharacter)
	{
		baseUnit.SetUserCharacter(baseUserCharacter, true);
		baseUnit.CheckMaxLevel();
		exportMutationCharacter.luck_point = baseUserCharacter.luck_point;
		unitinfo.userCharacter = exportMutationCharacter;

		SetUnitOverLevel(exportMutationCharacter);

		if (baseUserCharacter != null && baseUserCharacter.Origin.mutation_id != 0)
		{
			List<ExportUnitMutation> mutationlist = dataManager.GetUnitMutationList(baseUserCharacter.Origin.mutation_id);
			for (int i = 0; i < mutationlist.Count; ++i)
			{
				if(mutationlist[i].mut_unit_id == exportMutationCharacter.char_id)
				{
					exportMutation = mutationlist[i];
				}
			}
		}
		
		ApplyMaterialData();
	}

	/// <summary>
	/// A null character blanks the slot and hides its count label; otherwise the label shows
	/// owned/needed.
	/// </summary>
	void SetMaterialUnit(int index, UserCharacter matUserCharacter, int hasCount, int needCount)
	{
		matUnit[index].SetUserCharacter(matUserCharacter, true);
		matUnit[index].onLongClick = OnClickUnitDetail;

		if (matUserCharacter == null)
		{
			matUnitCount[index].gameObject.SetActive(false);
		}
		else
		{
			matUnitCount[index].gameObject.SetActive(true);
			SetMatUnitCount(index, hasCount, needCount);
		}
	}

	void OnClickUnitIcon(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Tapping the base slot leaves this layer for the mutation choice layer.
		OnGNBLayerBack();
	}

	void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		if (item == null)
		{
			return;
		}

		item.ShowUnitDetail(false);
	}

	/// <summary>
	/// On a shortfall the owned count is orange-red, e.g. 1/3; the slash and needed count are blue
	/// either way. The bracketed hex codes and [-] are NGUI color markup.
	/// </summary>
	void SetMatUnitCount(int index, int hasCount, int needCount)
	{
		if (hasCount < needCount)
		{
			matUnitCount[index].text = string.Format("[FF4200]{0}[-][01C7FF]/{1}[-]", hasCount, needCount);
		}
		else
		{
			matUnitCount[index].text = string.Format("{0}[01C7FF]/{1}", hasCount, needCount);
		}
	}

	/// <summary>
	/// Needs baseUnit.userCharacter to be set, since the filter compares uids against it.
	/// </summary>
	List<UserCharacter> GetHasUnitList(int characterById)
	{
		List<UserCharacter> hasUnitList = Singleton<DataManager>.Instance.GetUserCharacterListById(characterById);
		return hasUnitList.Where(a => a.uid != baseUnit.userCharacter.uid).ToList();
	}

	/// <summary>
	/// Returns to the mutation choice layer and hands it the current base unit.
	/// </summary>
	public override UIGNBLayer OnGNBLayerBack()
	{
		UIMutationChoice unitList = (UIMutationChoice) UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_MutationChoice);
		unitList.SetBaseUnit(baseUnit.userCharacter);

		return unitList;
	}

	/// <summary>
	/// Repeats ApplyMaterialData's checks in the same order and shows one error popup for the first
	/// that fails. Only when all pass does it ask for confirmation.
	/// </summary>
	void OnClickButtonUpgrade()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		if (error_type == ErrorType.No_BaseUnit)
		{
			UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			popup.PopupTextKey = "no_target";
			popup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		if (error_type == ErrorType.No_Data)
		{
			UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			popup.PopupTextKey = "no_data";
			popup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		if (error_type == ErrorType.No_Material)
		{
			UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			popup.PopupTextKey = "mutation_material_is_low";
			popup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}

		if (!baseUnit.userCharacter.IsMaxLevel())
		{
			//	레벨이 낮다. 
			UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			popup.PopupTextKey = "level_is_low";
			popup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		if (unit_upgrade_price > Singleton<AppManager>.Instance.userInfo.game_money)
		{
			//	돈이 없다.
			UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			popup.PopupTextKey = "coin_is_low";
			popup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}
		if (!baseUnit.userCharacter.IsTargetMutation())
		{
			UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			popup.SetButtonType(UIPopupButtonType.Ok);
			popup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			popup.PopupTextKey = "bad_condition";
			popup.onPopupMessage = delegate(UIPopupBase popupBase)
			{
				UIPopupBase.Pop(popupBase);
			};
			return;
		}

		//진화 하시겠습니까?
		UIPopupCommonWithIcon popup2 = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
		popup2.SetButtonType(UIPopupButtonType.Ok);
		popup2.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
		popup2.PopupTextKey = "evolution_upgrade_msg";
		popup2.onPopupMessage = delegate(UIPopupBase popupBase)
        {
			// msg 0 counts as confirming and runs the upgrade; any other result just closes the
			// popup.
			if (popupBase.popupParam.msg == 0)
			{
				ExecuteUpgrade();
			}
			UIPopupBase.Pop(popupBase);
        };
	}

	/// <summary>
	/// Star i is lit when i is below level_upgrade, shown unlit while i is at most grade minus 2,
	/// and hidden beyond that. Example: grade 4 and level_upgrade 1 light star 0, leave stars 1 and
	/// 2 unlit, and hide star 3 onward.
	/// </summary>
	void SetUnitOverLevel(UserCharacter baseUserCharacter)
	{
		UISprite[] list = transBase.FindChild("ui_over_level").GetComponentsInChildren<UISprite>();
		for (int i = 0; i < list.Length; ++i)
		{
			if (i < baseUserCharacter.level_upgrade)
			{
				list[i].spriteName = "star_on";
				list[i].MakePixelPerfect();
			}
			else
			{
				if((int)baseUserCharacter.grade - 2 < i)
				{
					//초월 최대단계 까지 오픈
					list[i].gameObject.SetActive(false);
				}
				else
				{
					list[i].spriteName = "star_default";
					list[i].MakePixelPerfect();
				}
			}
		}
	}

	void ExecuteUpgrade()
	{
		// Cloned before the call because SetApiUserUnit later overwrites the base unit with the
		// server's result.
		prevUserCharacter = baseUnit.userCharacter.Clone();

		ApiManager apiManager = Singleton<ApiManager>.Instance;
		apiManager.ShowProgress = true;

		StartCoroutine(apiManager.ApiUnitMutation(exportMutation.no, baseUnit.userCharacter.UserUnit.unit_oid,
			(ApiHttpResult result, ApiUserUnit unit) =>
		{
			apiManager.ShowProgress = false;

			if (result.isApiError)
			{
				apiManager.ShowApiErrorPopup(result, null);
				return;
			}
			if (result.isSuccess)
			{
				// On success the base unit is updated in place, and the materials chosen earlier
				// are removed from local data.
				baseUnit.userCharacter.SetApiUserUnit(unit);
				baseUnit.ApplyUintData();

				for(int i = 0; i < matDeleteUnitList.Count; ++i)
				{
					if(matDeleteUnitList[i] != null)
					{
						Singleton<DataManager>.Instance.DeleteUserCharacter(matDeleteUnitList[i].uid);
					}
				}

				// MutationSkip goes straight to the result popup. Otherwise the animation popup
				// plays first with the back key disabled, and closing it opens the result popup.
				if (Singleton<AppManager>.Instance.MutationSkip)
				{
					MutationResultPopup();
				}
				else
				{
					MainGNBScene.IsBackKeyCheck = false;
					UIPopupEnchantAni popup = (UIPopupEnchantAni)UIPopupBase.Push("ui_popup_enchant_ani");

					// Built from the slots as displayed, which still hold the recipe's materials
					// because ApplyMaterialData runs only after this.
					List<UserCharacter> matUserCharList = new List<UserCharacter>();
					for (int i = 0; i < matUnit.Length; i++)
					{
						if (matUnit[i].userCharacter != null)
						{
							matUserCharList.Add(matUnit[i].userCharacter);
						}
					}
				
					popup.SetEnchantUnit(prevUserCharacter, matUserCharList, null);
					popup.onPopupMessage = delegate(UIPopupBase popupAniBase)
					{
						MutationResultPopup();
						UIPopupBase.Pop(popupAniBase);
					};	
				}

				// Rebuilds the view for the mutated unit right after the popup is pushed, not
				// after it closes.
				ApplyMaterialData();
				UIGlobalNavigation.Instance.ReloadChangeData();
			}
		}));
	}

	void MutationResultPopup()
	{
		// Re-enables the back key that the animation path turned off.
		MainGNBScene.IsBackKeyCheck = true;

		UIPopupUnitUpgrade popup = (UIPopupUnitUpgrade)UIPopupBase.Push("ui_popup_unit_upgrade");
		popup.popupTween = UIPopupTween.None;
		popup.TitleText = "mutation_result";
		popup.SetBaseUnit(baseUnit.userCharacter);
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			UIPopupBase.Pop(popupBase);
			// The mutated unit has no choices left, so the result goes back to the mutation list.
			UIUnitList unitList = (UIUnitList)UIGlobalNavigation.Instance.GNBLayerBack(GNBLayerMode.Unit_MutationList);
			unitList.OnPopupUnitDetail(baseUnit.userCharacter);
		};
	}
}
