/*
 * Drives the evolution screen for one base unit: the caller passes the unit to SetBaseUnit, which
 * looks up its evolution record, builds a preview of the evolved unit and then calls
 * ApplyMaterialData. ApplyMaterialData fills the four material slots with owned and needed counts,
 * colours the coin price and sets the button label, recording the first blocking problem in
 * error_type. OnClickButtonUpgrade reads that state and either shows an error popup or asks for
 * confirmation before ExecuteUpgrade calls the server. On success the screen plays an optional
 * animation, shows the result popup and leaves the layer.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using UnityEngine;

#pragma warning disable 0219, 0414

public class UIEvolutionUpgrade : UIGNBLayer
{
	/// <summary>
	/// Outcome of the last ApplyMaterialData pass. None can still go with a blocked upgrade,
	/// because level, target state and coin are checked apart from this value.
	/// </summary>
	public enum ErrorType
	{
		None,
		No_BaseUnit,
		No_Material,
		No_Data,
	}

	private GameObject prefabSlot = null;

	private UISprite ui_atk_type = null;
	private UISprite btn_upgrade = null;
	private UILabel ui_upgrade_coin = null;

	private UIUnitSlot baseUnit = null;
	/// <summary>
	/// matUnit, matUnitCount and matEmpty are parallel: index i in each belongs to the same
	/// mat_amount_0(i+1) child built in Awake.
	/// </summary>
	private UIUnitSlot[] matUnit = new UIUnitSlot[4];
	private UILabel[] matUnitCount = new UILabel[4];
	private GameObject[] matEmpty = new GameObject[4];

	/// <summary>
	/// Rebuilt on every ApplyMaterialData pass: for each required material, at most the needed
	/// count of owned copies, in the order GetHasUnitList returns them.
	/// </summary>
	[SerializeField]
	private List<UserCharacter> matDeleteUnitList = new List<UserCharacter>();

	private UIUnitInfo afterUnitInfo = null;

	private ExCharacterData exCharacterData = null;
	
	private int unit_upgrade_price = 0;

	/// <summary>
	/// Written by ApplyMaterialData and read by OnClickButtonUpgrade to choose which error popup to
	/// show.
	/// </summary>
	private ErrorType error_type = ErrorType.None;

	/// <summary>
	/// Evolution record for the current base unit, set in SetBaseUnit; null leads ApplyMaterialData
	/// to No_Data.
	/// </summary>
	private ExportUnitEvolution exportEvolution = null;

	/// <summary>
	/// Snapshot of the base unit taken before the server call, so the animation popup can show the
	/// unit as it was before evolving.
	/// </summary>
	private UserCharacter prevUserCharacter = null;

	private DataManager dataManager = null;

	private Transform trans = null;

	void Awake()
	{
		dataManager = DataManager.Instance;

		trans = this.transform;

		prefabSlot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		
		btn_upgrade = trans.transform.FindChild("btn_upgrade").GetComponent<UISprite>();

		ui_atk_type = trans.FindChild("ui_unit_base/ui_atk_type").GetComponent<UISprite>();

		// The base slot is created at runtime from the shared slot prefab; a click leaves the
		// layer and a long click opens unit details.
		baseUnit = NGUITools.AddChild(trans.FindChild("ui_unit_base").gameObject, prefabSlot).GetComponent<UIUnitSlot>();
		baseUnit.name = "baseUnit";
		baseUnit.infoType = UIUnitSlot.InfoType.Level;
		baseUnit.onClick = OnClickUnitIcon;
		baseUnit.onLongClick = OnClickUnitDetail;
		baseUnit.transform.FindChild("ui_slot_frame/ui_info_bar").GetComponent<UISprite>().spriteName = "info-bar_g";

		afterUnitInfo = trans.FindChild("ui_unit_info_blue").GetComponent<UIUnitInfo>();

		Transform mat_amount = null;

		// i runs from 0 to 3, but the child paths are one-based, so i = 0 finds "mat_amount_01",
		// while slot names keep a zero-based suffix.
		for(int i = 0; i < 4; ++i)
		{
			mat_amount = trans.FindChild("ui_unit_base/mat_amount_0" + (i + 1));

			matUnit[i] = NGUITools.AddChild(mat_amount.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
			matUnit[i].name = "mat_unit_icon_0" + i;
			matUnit[i].infoType = UIUnitSlot.InfoType.None;

			matUnitCount[i] = mat_amount.FindChild("ui_amount_info/value").GetComponent<UILabel>();

			matEmpty[i] = mat_amount.FindChild("empty").gameObject;
		}

		ui_upgrade_coin = trans.FindChild("ui_unit_base/ui_coin").GetComponent<UILabel>();
		
		// Starts empty: no base character, and every material slot cleared with its count label
		// hidden.
		baseUnit.SetUserCharacter(null, true);
		
		for(int i = 0; i < matUnit.Length; ++i)
		{
			SetMaterialUnit(i, null, 0, 0);
		}
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("evolution", GNBTitleType.SubTitle);
	}

	private void ApplyMaterialData()
	{
		// Clears the previous result first, so a unit change never keeps old materials, price or
		// error.
		error_type = ErrorType.None;
		unit_upgrade_price = 0;
		matDeleteUnitList.Clear();

		for(int i = 0; i < matUnit.Length; ++i)
		{
			SetMaterialUnit(i, null, 0, 0);
		}


		// The checks run in order and stop at the first failure, so only one error type is
		// recorded.
		if(baseUnit.userCharacter == null)
		{
			error_type = ErrorType.No_BaseUnit;
		}
		else if(exportEvolution == null)
		{
			error_type = ErrorType.No_Data;
		}
		else
		{
			SetUpgradeInfo(exCharacterData);

			if(exCharacterData == null)
			{
				error_type = ErrorType.No_Data;
			}
			else
			{
				unit_upgrade_price = exportEvolution.price;
				
				for(int i = 0; i < exportEvolution.mat_unit_id.Length; ++i)
				{
					int id = exportEvolution.mat_unit_id[i];
					int count = exportEvolution.mat_unit_count[i];
					
					// A material id of 0 marks an unused row: the empty placeholder is shown in
					// place of the slot.
					if(id == 0)
					{
						matEmpty[i].SetActive(true);
						matUnit[i].gameObject.SetActive(false);
					}
					else
					{
						matEmpty[i].SetActive(false);
						
						ExCharacterData materialCharacter = dataManager.GetExportCharacter(id); 
						if(materialCharacter == null)
						{
							// A missing material record ends the loop, so later rows stay as the
							// reset above left them.
							error_type = ErrorType.No_Data;
							break;
						}

						// Example: 3 needed and 2 owned (not counting the base unit) gives
						// hasCount 2. Both copies are queued, the label reads 2/3 in red, and
						// error_type becomes No_Material.
						var toDeleteUnits = GetHasUnitList(materialCharacter.char_id);
						var hasCount = toDeleteUnits.Count;

						SetMaterialUnit(i, new UserCharacter(materialCharacter), hasCount, count);
						this.matDeleteUnitList.AddRange(toDeleteUnits.Take(count));

						if(hasCount < count)
						{
							error_type = ErrorType.No_Material;
						}
					}
				}
			}
		}

		// The price shows in gold when the player's game money covers it and in red-orange
		// otherwise; N0 adds digit grouping, so 5000 displays as 5,000.
		if(unit_upgrade_price <= AppManager.Instance.userInfo.game_money)
		{
			ui_upgrade_coin.text = string.Format("[FFD700]{0:N0}", unit_upgrade_price);
		}
		else
		{
			ui_upgrade_coin.text = string.Format("[FF4200]{0:N0}", unit_upgrade_price);
		}
		
		// Sets the button label in a fixed order: no base unit or no data, then level below max,
		// missing material, too little coin, and not an evolution target. Every failing case greys
		// the button.
		var btnLabel = btn_upgrade.transform.FindChild("Label").GetComponent<UILocaleText>();
		if(error_type == ErrorType.No_BaseUnit)
		{
			btnLabel.findKey = "btn_evolution";
			btn_upgrade.color = Color.gray;
		}
		else if(error_type == ErrorType.No_Data)
		{
			btnLabel.findKey = "btn_evolution";
			btn_upgrade.color = Color.gray;
		}
		else if( baseUnit.userCharacter.IsMaxLevel() == false)
		{
			btnLabel.findKey = "insufficient_level";
			btn_upgrade.color = Color.gray;
		}
		else if(error_type == ErrorType.No_Material)
		{
			btnLabel.findKey = "insufficient_material";
			btn_upgrade.color = Color.gray;
		}
		else if(unit_upgrade_price > AppManager.Instance.userInfo.game_money)
		{
			btnLabel.findKey = "insufficient_coin";
			btn_upgrade.color = Color.gray;
		}
		else if(baseUnit.userCharacter.IsTargetEvolution() == false)
		{
			btnLabel.findKey = "btn_evolution";
			btn_upgrade.color = Color.gray;
		}
		else
		{
			btnLabel.findKey = "btn_evolution";
			// Only this branch attaches the click handler.
			FGEventListener.Get(btn_upgrade.gameObject).onClick = OnClickButtonUpgrade;
		}

		btnLabel.ApplyLableValue();
	}

	/// <summary>
	/// 기준 유닛 설정
	/// </summary>
	/// <param name="baseUserCharacter">Base user character.</param>
	public void SetBaseUnit(UserCharacter baseUserCharacter)
	{
		// Entry point for this screen, and it must run before ApplyMaterialData has anything to
		// show. The star row and attack-type icon are refreshed from the new unit first.
		baseUnit.SetUserCharacter(baseUserCharacter, true);
		baseUnit.CheckMaxLevel();

		ui_atk_type.spriteName = baseUserCharacter.GetAttackTypeImgName();

		SetUnitOverLevel();
		if(baseUserCharacter == null)
		{
			this.exportEvolution = null;
		}
		else
		{
				// The evolution record comes from the base unit's own evolution_id; if there is
				// none, the material pass runs at once and reports No_Data.
				this.exportEvolution = this.dataManager.GetUnitEvolution(baseUnit.userCharacter.Origin.evolution_id);
				if(this.exportEvolution == null)
				{
					ApplyMaterialData();
					return;
				}
				this.exCharacterData = this.dataManager.GetExportCharacter(exportEvolution.evo_unit_id);

				// Builds a preview of the evolved unit from its record. It carries over the base
				// unit's luck points, owned unit data and boost values, and its level is at least
				// 1.
				var tempUnit = new UserCharacter(exCharacterData);
				tempUnit.luck_point = baseUserCharacter.luck_point;
				tempUnit.SetCurrentUnitStat();
				if(tempUnit.level == 0)
				{
					tempUnit.level = 1;
				}

					tempUnit.UserUnit = baseUnit.userCharacter.UserUnit;
					tempUnit.boost_attack = baseUnit.userCharacter.UserUnit.boost_attack;
					tempUnit.boost_hp = baseUnit.userCharacter.UserUnit.boost_hp;
					tempUnit.boost_distance = baseUnit.userCharacter.UserUnit.boost_distance;

				this.afterUnitInfo.userCharacter = tempUnit;
		}
		ApplyMaterialData();
	}

	/// <summary>
	/// 업그레이드 정보 설정
	/// </summary>
	/// <param name="userCharacterData">User character data.</param>
	private void SetUpgradeInfo(ExCharacterData userCharacterData)
	{
		if(userCharacterData == null)
		{
			return;
		}

		// 보유효과 : 공격력
		int allAttack = userCharacterData.characterStat.attack;
		int allHp = userCharacterData.characterStat.hp;
		int allSpeed = userCharacterData.characterStat.speed;

        	ExportUnitLevelStat nextLevelStat = this.dataManager.GetUnitLevelStat(1, userCharacterData.grade, userCharacterData.job);
        	
        	if(nextLevelStat != null)
        	{
            	allAttack += nextLevelStat.attack;
				allHp += nextLevelStat.hp;
				allSpeed += nextLevelStat.distance;
        	}
	}

	/// <summary>
	/// 소재 유닛 설정
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="matUserCharacter">Material user character.</param>
	/// <param name="hasCount">Has count.</param>
	/// <param name="needCount">Need count.</param>
	private void SetMaterialUnit(int index, UserCharacter matUserCharacter, int hasCount, int needCount)
	{
		// The long-click handler is set on every call, whether or not the slot holds a character.
		// A null character hides the count label.
		matUnit[index].SetUserCharacter(matUserCharacter, true);
		matUnit[index].onLongClick = OnClickUnitDetail;

		if(matUserCharacter == null)
		{
			matUnitCount[index].gameObject.SetActive(false);
			return;
		}

		matUnitCount[index].gameObject.SetActive(true);
		SetMatUnitCount(index, hasCount, needCount);
    }

	#region 유닛 터치 이벤트

	/// <summary>
	/// 유닛 선택
	/// </summary>
	/// <param name="item">Item.</param>
	private void OnClickUnitIcon(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		OnGNBLayerBack();
	}

	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		if(item == null)
		{
			return;
		}

		item.ShowUnitDetail(false);
	}

	#endregion

	/// <summary>
	/// NGUI colour tags: when short (2 of 3), the owned number is red-orange and "/3" is
	/// green-grey. When enough (3 of 3), only "/3" is tinted.
	/// </summary>
	private void SetMatUnitCount(int index, int hasCount, int needCount)
	{
		if(hasCount < needCount)
		{
			matUnitCount[index].text = string.Format("[FF4200]{0}[-][7E9860]/{1}[-]", hasCount , needCount);
		}
		else
		{
			matUnitCount[index].text = string.Format("{0}[7E9860]/{1}", hasCount , needCount);
		}
    }

	/// <summary>
	/// 유닛 오버된 레벨 표시
	/// </summary>
	private void SetUnitOverLevel()
	{
		// Example: level_upgrade 2, a maximum of 3 and five star icons give icons 0 and 1
		// "star_on" and icon 2 "star_g", while icons 3 and 4 stay hidden.
		int is_legend = baseUnit.userCharacter.level_upgrade;
		int is_legend_max = baseUnit.userCharacter.GetUpgradeLevelCountMax();

		// Passing true also finds inactive icons, so stars hidden for an earlier unit can be shown
		// again.
		var slot_icons = trans.FindChild("ui_unit_base/ui_over_level").GetComponentsInChildren<UISprite>(true);
		for(var i=0; i<slot_icons.Length; ++i)
		{
			if(i < is_legend)
			{
				slot_icons[i].spriteName = "star_on";
			}
			else
			{
				slot_icons[i].spriteName = "star_g";
			}
			slot_icons[i].MakePixelPerfect();
			slot_icons[i].gameObject.SetActive(i < is_legend_max);
		}
	}
	/// <summary>
	/// Returns owned copies of the given character, leaving out the base unit by uid so it is never
	/// counted as its own material.
	/// </summary>
	private List<UserCharacter> GetHasUnitList(int characterById)
	{
		var list = DataManager.Instance.GetUserCharacterListById(characterById);
		return list.Where(a => a.uid != this.baseUnit.userCharacter.uid).ToList();
	}

	/// <summary>
	/// Repeats the checks from ApplyMaterialData, but missing material is tested before level here.
	/// Each failure opens an OK-only error popup, and only the last branch leads to the server
	/// call.
	/// </summary>
	private void OnClickButtonUpgrade()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		if(error_type == ErrorType.No_BaseUnit)
		{
			UIPopupCommonWithIcon cpi = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			cpi.SetButtonType(UIPopupButtonType.Ok);
			cpi.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			cpi.PopupTextKey = "no_target";
			
			cpi.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else if(error_type == ErrorType.No_Data)
		{
			UIPopupCommonWithIcon cpi = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			cpi.SetButtonType(UIPopupButtonType.Ok);
			cpi.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			cpi.PopupTextKey = "no_data";

			cpi.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else if(error_type == ErrorType.No_Material)
		{
			UIPopupCommonWithIcon cpi = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			cpi.SetButtonType(UIPopupButtonType.Ok);
			cpi.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			cpi.PopupTextKey = "evolution_material_is_low";

			cpi.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else if(this.baseUnit.userCharacter.IsMaxLevel() == false)
		{
			UIPopupCommonWithIcon cpi = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			cpi.SetButtonType(UIPopupButtonType.Ok);
			cpi.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			cpi.PopupTextKey = "level_is_low";

			cpi.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else if(unit_upgrade_price > AppManager.Instance.userInfo.game_money)
		{
			UIPopupCommonWithIcon cpi = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			cpi.SetButtonType(UIPopupButtonType.Ok);
			cpi.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			cpi.PopupTextKey = "coin_is_low";

			cpi.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else if(this.baseUnit.userCharacter.IsTargetEvolution() == false)
		{
			UIPopupCommonWithIcon cpi = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			cpi.SetButtonType(UIPopupButtonType.Ok);
			cpi.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
			cpi.PopupTextKey = "bad_condition";

			cpi.onPopupMessage = (popupBase) =>
			{
				UIPopupBase.Pop(popupBase);
			};
		}
		else
		{
			UIPopupCommonWithIcon cpi = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
			cpi.SetButtonType(UIPopupButtonType.OkCancel);
			cpi.SetIcon(UIPopupCommonWithIcon.IconType.Warning);
			cpi.PopupTextKey = "evolution_upgrade_msg";

			cpi.onPopupMessage = (popupBase) =>
			{
				// The upgrade runs only when the player confirms with OK; the popup closes either
				// way.
				if(popupBase.popupParam.msg == UIPopupMsg.Ok)
				{
					this.ExecuteUpgrade();
				}

				UIPopupBase.Pop(popupBase);
			}; 
		}
	}

	private void ExecuteUpgrade()
	{
		this.prevUserCharacter = this.baseUnit.userCharacter.Clone();

		// Tutorial mode calls a separate endpoint that also sends the next tutorial level. Both
		// paths show the progress indicator until the callback arrives.
		if(Singleton<DataManager>.Instance.IsTutorialMode == true)
		{
			ApiManager apiManager = Singleton<ApiManager>.Instance;
			apiManager.ShowProgress = true;

			StartCoroutine(apiManager.ApiUnitEvolutionTutorial(baseUnit.userCharacter.UserUnit.unit_oid, AppManager.Instance.userInfo.tutorial_level + 1, (result, unit) =>
			{
				apiManager.ShowProgress = false;

				this.ExecuteUpgradeSuccess(result, unit);
			}));
			return;
		}

		{
			ApiManager apiManager = ApiManager.Instance;
			apiManager.ShowProgress = true;

			StartCoroutine(apiManager.ApiUnitEvolution(baseUnit.userCharacter.UserUnit.unit_oid, (result, unit) =>
			{
				apiManager.ShowProgress = false;

				this.ExecuteUpgradeSuccess(result, unit);
			}));
		}
	}

	private void ExecuteUpgradeSuccess(ApiHttpResult result, ApiUserUnit unit)
	{
		// On an HTTP failure, tutorial mode retries the whole request; otherwise nothing changes.
		if(result.isHttpStatusError == true)
		{
			if(DataManager.Instance.IsTutorialMode == true)
			{
				ExecuteUpgrade();
			}

			return;
		}

		if(result.isApiError == true)
		{
			// In tutorial mode the request is sent again after the API error popup closes.
			ApiManager.Instance.ShowApiErrorPopup(result, (popupBase) =>
			{
				if(DataManager.Instance.IsTutorialMode == true)
				{
					ExecuteUpgrade();
				}
			});
			return;
		}

		if(result.isSuccess == true)
		{
			// With EvolutionSkip set, the animation is skipped and the result popup opens straight
			// away. Otherwise the animation popup is shown first, and the result follows when it
			// reports OK.
			this.baseUnit.ApplyUintData();

			if(AppManager.Instance.EvolutionSkip == true)
			{
				StartCoroutine(this.EvolutionResultPopup());
			}
			
			else
			{
				// 승급 변경 일러스트
				MainGNBScene.IsBackKeyCheck = false;

				UIPopupEnchantAni popup = UIPopupBase.Push("ui_popup_enchant_ani") as UIPopupEnchantAni;
				popup.EVOLUTION_ANI = true;

				// Only filled material slots are handed to the animation, together with the
				// snapshot taken before the call.
				List<UserCharacter> uslist = new List<UserCharacter>();
				for(int i = 0; i < matUnit.Length; i++)
				{
					if(matUnit[i].userCharacter != null)
						uslist.Add(matUnit[i].userCharacter);
				}

				popup.SetEnchantUnit(this.prevUserCharacter, uslist, null);

				popup.onPopupMessage = (popupAniBase) =>
				{
					if(popupAniBase.popupParam.msg == UIPopupMsg.Ok)
					{
						// 일러스트 연출 끝났을 때
						StartCoroutine(this.EvolutionResultPopup(popupAniBase));
					}
				};
			}
			// 강화 완료 후 승급 재료 갱신 및 골드 갱신
			ApplyMaterialData();

			// The material pass above has already refreshed material counts and the coin price;
			// this refreshes the shared navigation data.
			UIGlobalNavigation.Instance.ReloadChangeData();
		}
	}

	// 승급 결과 팝업 처리 후로 이동
	private IEnumerator EvolutionResultPopup(UIPopupBase befoPopup = null)
	{
		// Turns back-key handling on again after the animation path turned it off.
		MainGNBScene.IsBackKeyCheck = true;

		UIPopupUnitEvolutionIllust popupResult = UIPopupBase.Push("ui_popup_unit_evolutionillust") as UIPopupUnitEvolutionIllust;
		popupResult.popupTween = UIPopupTween.None;
		popupResult.BGAlpha = 1.0f;
		// The result popup shows the evolved preview built in SetBaseUnit; closing it also leaves
		// this layer.
		popupResult.SetUserCharacter(this.afterUnitInfo.userCharacter);

		popupResult.onPopupMessage = (popupBase) =>
		{
			UIPopupBase.Pop(popupBase);
			
			OnGNBLayerBack();
		};

		// The result popup is pushed first, and any animation popup is popped 0.1 seconds later.
		yield return new WaitForSeconds(0.1f);
		
		if(befoPopup != null)
			UIPopupBase.Pop(befoPopup);
		
	}
}
