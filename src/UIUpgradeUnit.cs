/*
 * Drives the unit upgrade screen: one base unit slot and ten material slots, the base unit's level
 * and ultimate experience bars, a stat gauge, and the coin and experience totals. Whenever the
 * slots change, ApplyMaterialData recomputes price, experience and boost sums and builds a
 * projected copy of the base unit. ApplyBaseData then draws the bars and gauge from the base unit
 * and that copy, so the two always run in that order. The upgrade button checks materials and
 * money, then confirms with a popup. It calls the enchant API and shows the animation and result
 * popups, and finally clears the material slots.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public class UIUpgradeUnit : UIGNBLayer
{
	// componnet
	Transform trans;
	Transform transUnitBase;
	Transform trans_mat_info;

	UISprite attack_type;

	// waitting
	private UILabel ui_coin;
	private UILabel ui_exp;

	/// <summary>
	/// Widgets for the normal level bar; ExpInfoSetting tells it apart from ultimateExp by
	/// reference, not by content.
	/// </summary>
	private ExpInfo unitExp = new ExpInfo();
	private ExpInfo ultimateExp = new ExpInfo();

	// vairables
	private int unit_upgrade_price = 0;
	private int unit_upgrade_add_exp = 0;
	private int unit_upgrade_add_ulti_exp = 0;

	/// <summary>
	/// Filled material slot count, reset by InitBoostData and summed in ApplyMaterialData; it feeds
	/// GetUpgradePrice.
	/// </summary>
	private int matUnitCount;

	/// <summary>
	/// Boost stat sums from the current materials; the upgrade button compares them against the
	/// base unit's boost caps.
	/// </summary>
	private int boostAtt;
	private int boostDistance;
	private int boostHp;

	private int addLuckPoint;

	/// <summary>
	/// Set only by tapping the base slot; it makes OnGNBLayerBack hand the material selection back
	/// to the list layer.
	/// </summary>
	private bool matUnitReturn;

	private UIUnitSlot baseUnit;
	/// <summary>
	/// Fixed ten slots; indices match the mat_amount_01..mat_amount_10 anchors and the ten-entry
	/// arrays passed to and from other layers.
	/// </summary>
	private UIUnitSlot[] matUnit = new UIUnitSlot[10];
	/// <summary>
	/// List position handed over by SetUpgradeUnit and passed on unchanged when the material list
	/// is opened.
	/// </summary>
	private float savePosition;

	/// <summary>
	/// Clone of the base unit with the materials' experience applied, used for the "next level"
	/// labels and the after-upgrade gauge.
	/// </summary>
	private UserCharacter afterUserCharacter;
	private UIMainStatGage statGage;

	// class
	private class ExpInfo
	{
		public UILabel currentLevel;
		public UILabel nextLevel;
		public UILabel remainExp;
		public UILabel getExp;
		
		public UIProgressBar exp;
		public UIProgressBar add_exp;
	}

	private void Awake()
	{
		trans = transform;
		transUnitBase = trans.FindChild("ui_unit_base");
		trans_mat_info = trans.FindChild("ui_material_unit");

		// The upgrade button sits under the material panel, though the local is called btn_back.
		GameObject btn_back = trans_mat_info.FindChild("btn_upgrade").gameObject;
		FGEventListener.Get(btn_back).onClick = OnClickButtonUpgrade;
		
		// coin / exp text
		ui_coin = trans_mat_info.FindChild("ui_coin").GetComponent<UILabel>();
		ui_exp = trans_mat_info.FindChild("ui_exp").GetComponent<UILabel>();
		
		// unit other initialize
		ExpInfoInit(transUnitBase.FindChild("unit_info/remain_lv_exp"), unitExp);
		ExpInfoInit(transUnitBase.FindChild("unit_info/remain_ultimate_exp"), ultimateExp);
		
		#region mat unit slot
		
		GameObject go = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		
		// set base character
		baseUnit = NGUITools.AddChild(transUnitBase.gameObject, go).GetComponent<UIUnitSlot>();
		baseUnit.name = go.name;
		baseUnit.infoType = UIUnitSlot.InfoType.None;
		baseUnit.SetUserCharacter(null);
		baseUnit.onClick = OnClickBaseUnitIcon;
		baseUnit.onLongClick = OnClickUnitDetail;
		
		// set attribute type image
		attack_type = transUnitBase.FindChild("attack_type").GetComponent<UISprite>();
		
		// set material character
		for(int i=0; i<10; i++)
		{
			Transform path = null;
			// Builds two-digit names: i = 0 gives "mat_amount_01", i = 9 gives "mat_amount_10".
			path = trans_mat_info.FindChild("mat_amount_" + (i < 9 ? "0" : string.Empty) + (i + 1));
			
			matUnit[i] = NGUITools.AddChild(path.gameObject, go).GetComponent<UIUnitSlot>();
			matUnit[i].name = "mat_slot_" + i;
			matUnit[i].infoType = UIUnitSlot.InfoType.None;
			matUnit[i].onClick = OnClickUnitIcon;
			matUnit[i].SetUserCharacter(null);
		}
		#endregion
		statGage = trans.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

		// Both slots are still empty here, so ApplyMaterialData only writes a zero price and "+0".
		// ApplyBaseData does nothing.
		ApplyMaterialData();
		ApplyBaseData();
	}

	void Start()
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey("upgrade", GNBTitleType.SubTitle);
		// Dereferences the base unit's character, so SetUpgradeUnit must run between Awake and
		// Start.
		SetUnitOverLevel(baseUnit.userCharacter.level_upgrade);
	}

	/// <summary>
	/// Shows a star per over-level step. For example, with grade 5 and level_upgrade 1, star 0 is
	/// "star_on", stars 1 to 3 are "star_default" and stars from index 4 up are hidden. An earned
	/// star is shown even beyond the grade limit because that test comes first.
	/// </summary>
	private void SetUnitOverLevel(int level_upgrade)
	{
		UISprite[] result = transUnitBase.FindChild("ui_over_level").GetComponentsInChildren<UISprite>();
		for(int i=0; i<result.Length; i++)
		{
			if(i < level_upgrade)
			{
				result[i].spriteName = "star_on";	
				result[i].MakePixelPerfect();
			}
			else if((int)baseUnit.userCharacter.grade - 2 < i)
				result[i].gameObject.SetActive(false);
			else
			{
				result[i].spriteName = "star_default";	
				result[i].MakePixelPerfect();
			}
				
		}
	}

	private void ExpInfoInit(Transform _path, ExpInfo _expinfo)
	{
		_expinfo.currentLevel = _path.FindChild("levelInfo/currentLevel").GetComponent<UILabel>();
		_expinfo.nextLevel = _path.FindChild("levelInfo/nextLevel").GetComponent<UILabel>();
		// The remaining-experience label is the component on the root transform itself, not a
		// child.
		_expinfo.remainExp = _path.GetComponent<UILabel>();
		_expinfo.getExp = _path.FindChild("expLabel/get_exp").GetComponent<UILabel>();;
		_expinfo.exp = _path.FindChild("exp").GetComponent<UIProgressBar>();
		// The added-experience bar is the first child of the main bar and overlays it.
		_expinfo.add_exp = _expinfo.exp.transform.GetChild(0).GetComponent<UIProgressBar>();
	}

	/// <summary>
	/// Takes cumulative totals and draws progress within the current level. For example, min 100,
	/// max 300 and now 150 give a fill of 50 / 200 = 0.25 and a remaining text of 150.
	/// </summary>
	private void ExpInfoSetting(ExpInfo _expInfo, int _exp_max_total, int _exp_min_total, int _exp_now_total)
	{
		float max = _exp_max_total - _exp_min_total;
		float value = _exp_now_total - _exp_min_total;
		_expInfo.exp.value = value / max;

		bool isMax = false;

		if(_expInfo == unitExp)
		{
			if(baseUnit.userCharacter.IsMaxLevel())
				isMax = true;

			_expInfo.currentLevel.text = baseUnit.userCharacter.level.ToString();
			// Both labels first show the current level; only a positive pending gain replaces the
			// next-level text with the projected value.
			_expInfo.nextLevel.text = baseUnit.userCharacter.level.ToString();
		}
		else
		{
			if(baseUnit.userCharacter.IsMaxUltimateLevel())
				isMax = true;

			_expInfo.currentLevel.text = baseUnit.userCharacter.ultimate_level.ToString();
			_expInfo.nextLevel.text = baseUnit.userCharacter.ultimate_level.ToString();
		}

		if(isMax)
		{
			_expInfo.exp.gameObject.SetActive(true);
			_expInfo.exp.value = 1f;

			_expInfo.getExp.gameObject.SetActive(false);
			_expInfo.add_exp.gameObject.SetActive(false);

			// At the cap, the pending gain is hidden entirely, even if materials are selected.
			_expInfo.remainExp.text = "MAX";
			return;
		}

		_expInfo.remainExp.text = string.Format("{0:N0}", _exp_max_total - _exp_now_total);

		int add_exp = 0;

		if(_expInfo == unitExp)
			add_exp = unit_upgrade_add_exp;
		else
			add_exp = unit_upgrade_add_ulti_exp;

		if(add_exp > 0)
		{
			// Adds the gain on top of current progress. With the example above and a gain of 50,
			// value becomes 100, the overlay fills to 0.5 and the "+50" label moves to x = 259.
			value += add_exp;
			_expInfo.getExp.gameObject.SetActive(true);
			_expInfo.add_exp.gameObject.SetActive(true);

			_expInfo.getExp.text = string.Format("+{0:N0}", add_exp);
			_expInfo.add_exp.value = value / max;
			_expInfo.getExp.transform.localPosition = new Vector2(518f * _expInfo.add_exp.value, 0);

			if(_expInfo == unitExp)
			{
				_expInfo.currentLevel.text = baseUnit.userCharacter.level.ToString();
				// afterUserCharacter is only guaranteed here because ApplyMaterialData sets it
				// before ApplyBaseData whenever a base unit exists.
				_expInfo.nextLevel.text = afterUserCharacter.level.ToString();
			}
			else
			{
				_expInfo.currentLevel.text = baseUnit.userCharacter.ultimate_level.ToString();
				_expInfo.nextLevel.text = afterUserCharacter.ultimate_level.ToString();
			}
		}
		else
		{
			_expInfo.getExp.gameObject.SetActive(false);
			_expInfo.add_exp.gameObject.SetActive(false);
		}
	}
	
	private void ApplyBaseData()
	{
		if(baseUnit.userCharacter != null)
		{
			ExpInfoSetting(unitExp, baseUnit.userCharacter.exp_max_total, baseUnit.userCharacter.exp_min_total, baseUnit.userCharacter.exp_now_total);
			
			// A unit with no ultimate skill (skillUltimate == 0) shows "-" and hides both ultimate
			// bars instead of computing progress.
			if(baseUnit.userCharacter.skillUltimate != 0)
				ExpInfoSetting(ultimateExp, baseUnit.userCharacter.exp_max_total_ultimate, baseUnit.userCharacter.exp_min_total_ultimate, baseUnit.userCharacter.exp_now_total_ultimate);
			else
			{
				ultimateExp.remainExp.text = "-";
				ultimateExp.exp.gameObject.SetActive(false);
				ultimateExp.add_exp.gameObject.SetActive(false);
				ultimateExp.getExp.text = string.Empty;
			}
			
			attack_type.spriteName = baseUnit.userCharacter.GetAttackTypeImgName();
			
			if (afterUserCharacter != null)
			{
				// With a projection, the gauge draws before and after values plus the boost sums,
				// and blinks the after part.
				statGage.SetUserCharacterUpgrade(baseUnit.userCharacter, afterUserCharacter, boostAtt, boostHp, boostDistance, false);
				statGage.IsVisibleGageAfter = true;
				statGage.IsColorBlink = true;
            }
            else
            {
				statGage.SetUserCharacter(baseUnit.userCharacter, false);
				statGage.IsVisibleGageAfter = false;
				statGage.IsColorBlink = false;
            }
			
			statGage.IsVisibleGageMax = true;
		}
	}

	/// <summary>
	/// 재료 캐릭터 정보 갱신
	/// </summary>
	private void ApplyMaterialData()
	{
		// Every total is rebuilt from scratch on each call, so repeated calls never accumulate.
		InitBoostData();
		
		unit_upgrade_price = 0;
		unit_upgrade_add_exp = 0;
		unit_upgrade_add_ulti_exp = 0;
		addLuckPoint = 0;
		
		if(baseUnit.userCharacter != null)
		{
			for(int i=0; i<matUnit.Length; i++)
			{
				if(matUnit[i].userCharacter == null)
					continue;
				
				// Normal experience depends on the base unit, while ultimate experience is the
				// material's own ultimateExp value.
				unit_upgrade_add_exp += matUnit[i].userCharacter.GetUpgradeMatExp(baseUnit.userCharacter);
				unit_upgrade_add_ulti_exp += matUnit[i].userCharacter.ultimateExp;
				matUnitCount++;
				
				// Boost-type materials add table-defined boosts. A material sharing the base
				// unit's personId instead passes on its luck points and its own boost stats. Any
				// other material adds experience only.
				if(matUnit[i].userCharacter.char_type == CharacterType.Boost)
				{
					ExBoostStatData boostData = Singleton<DataManager>.Instance.GetBoostStatDataByCharacterId(matUnit[i].userCharacter.char_id);
					
					boostAtt += boostData.attack;
					boostDistance += boostData.distance;
					boostHp += boostData.hp;
				}
				else if(matUnit[i].userCharacter.personId == baseUnit.userCharacter.personId)
				{
					addLuckPoint += matUnit[i].userCharacter.luck_point;
					
					boostAtt += matUnit[i].userCharacter.boost_attack;
					boostDistance += matUnit[i].userCharacter.boost_distance;
					boostHp += matUnit[i].userCharacter.boost_hp;
				}
			}
			
			if(addLuckPoint > 0)
				baseUnit.SetLuckPoint(addLuckPoint);
			
			unit_upgrade_price = baseUnit.userCharacter.GetUpgradePrice(matUnitCount);
			
			// The clone keeps the real base unit untouched while the projected level and stats are
			// computed.
			afterUserCharacter = (UserCharacter)baseUnit.userCharacter.Clone();
			afterUserCharacter.SetMaterialExp(unit_upgrade_add_exp);
			afterUserCharacter.SetMaterialSkillExp(unit_upgrade_add_ulti_exp);
			afterUserCharacter.SetCurrentUnitStat();
		}

		
		// When the price exceeds the player's coins, the text is prefixed with an NGUI color tag
		// as a warning. The button handler still blocks the upgrade separately.
		if(unit_upgrade_price > Singleton<AppManager>.Instance.userInfo.game_money)
			ui_coin.text = string.Format("[FF2814]{0:N0}", unit_upgrade_price);
		else
			ui_coin.text = string.Format("{0:N0}", unit_upgrade_price);
		
		ui_exp.text = string.Format("+{0:N0}", unit_upgrade_add_exp);
	}

	// set upgrade unit
	/// <summary>
	/// 업그레이드 화면 초기화
	/// </summary>
	/// <param name="baseUnit">[강화할 유닛]</param>
	/// <param name="matUnitList">[재료 유닛]</param>
	/// <param name="returnPosition">[강화할 유닛 리스트 위치]</param>
	public void SetUpgradeUnit(UserCharacter baseUnit, UserCharacter[] matUnitList, float returnPosition)
	{
		this.baseUnit.SetUserCharacter(baseUnit);
		
		for(int i=0; i<matUnit.Length; i++)
		{
			matUnit[i].SetUserCharacter(null);
		}
		
		if(matUnitList != null)
		{
			for(int i=0; i<matUnitList.Length; i++)
			{
				if(i >= 10) break;
				if(matUnitList[i]  == null) continue;
				matUnit[i].SetUserCharacter(matUnitList[i]);
				// The long-press handler is attached only to slots that receive a character.
				matUnit[i].onLongClick = OnClickUnitDetail;
			}
		}
		
		savePosition = returnPosition;
		
		ApplyMaterialData();
		ApplyBaseData();
	}

	// 유닛 리스트
	private void OnClickUnitIcon(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		// Snapshot keeps slot positions, with null for empty slots, so the material list can
		// restore the same layout.
		UserCharacter[] matUnitList = new UserCharacter[10];
		
		for(int i=0; i<matUnit.Length; i++)
		{
			if(matUnit[i].userCharacter != null)
				matUnitList[i] = matUnit[i].userCharacter;
		}
		
		// Opens the material selection layer; the result comes back through SetUpgradeUnit.
		UIUpgradeMatList uiUg = (UIUpgradeMatList)UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_ListUpgradeMat);
		uiUg.SetSelectUnit(baseUnit.userCharacter, matUnitList, savePosition);
	}

	// 선택 해제
	private void OnClickBaseUnitIcon(UIUnitSlot item)
	{
		matUnitReturn = true;
		
		OnGNBLayerBack();
	}

	// back
	public override UIGNBLayer OnGNBLayerBack()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		// Assumes the previous layer is the upgrade list.
		UIUpgradeList ul = (UIUpgradeList)base.OnGNBLayerBack();
		
		if(matUnitReturn)
		{
			List<UserCharacter> matUnitlist = new List<UserCharacter>();
			
			// All ten entries are passed, nulls included, so the list sees the same slot
			// positions.
			for(int i=0; i<matUnit.Length; i++)
				matUnitlist.Add(matUnit[i].userCharacter);
			
			ul.SetMaterialUnit(matUnitlist.ToArray());
		}
		
		return ul;
	}

	// 유닛 정보
	private void OnClickUnitDetail(UIUnitSlot item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		item.ShowUnitDetail(false);
	}

	// upgrade
	private void OnClickButtonUpgrade()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		
		if(baseUnit.userCharacter == null)
			return;

		for (int i = 0; i < matUnit.Length; i++)
		{
			if (matUnit[i].userCharacter != null)
				matUnitCount++;
		}

		// Stops with a popup when no slot holds a character.
		if(matUnitCount == 0)
		{
			UIPopupBase upm = UIPopupBase.Push(UIPopupPrefab.Ok);
			upm.PopupText = Singleton<DataManager>.Instance.GetGameText("select_material");
			upm.onPopupMessage = delegate(UIPopupBase popupBase) {
				UIPopupBase.Pop(popupBase);
			};

			return;
		}
		
		// Re-checks coins at click time, since the displayed price may have been computed before
		// the balance changed.
		if(unit_upgrade_price > Singleton<AppManager>.Instance.userInfo.game_money)
		{
			UIPopupBase ppm = UIPopupBase.Push(UIPopupPrefab.Ok);
			ppm.PopupText = Singleton<DataManager>.Instance.GetGameText("coin_is_low");
			ppm.onPopupMessage = delegate(UIPopupBase popupBase) {
				UIPopupBase.Pop(popupBase);
			};

			return;
		}

		// Collects the over-cap warning. The first exceeded stat writes the header line and its
		// name; later ones append ", name". For example, attack and HP over their caps give
		// "header\nattack, hp".
		StringBuilder sb = new StringBuilder();
		
		if(baseUnit.userCharacter.boostAttackValue + boostAtt > baseUnit.userCharacter.Origin.max_boost_attack)
		{
			sb.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
			sb.Append(Singleton<DataManager>.Instance.GetGameText("text_attack"));
		}

		if(baseUnit.userCharacter.boostDistanceValue + boostDistance > baseUnit.userCharacter.Origin.max_boost_distance)
		{
			if(sb.Length > 0)
				sb.Append(string.Format(", {0}", Singleton<DataManager>.Instance.GetGameText("text_speed")));
			else
			{
				sb.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
				sb.Append(Singleton<DataManager>.Instance.GetGameText("text_speed"));
			}
		}


		if(baseUnit.userCharacter.boostHpValue + boostHp > baseUnit.userCharacter.Origin.max_boost_hp)
		{
			if(sb.Length > 0)
				sb.Append(string.Format(", {0}", Singleton<DataManager>.Instance.GetGameText("text_hp")));
			else
			{
				sb.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
				sb.Append(Singleton<DataManager>.Instance.GetGameText("text_hp"));
			}
		}

		if(baseUnit.userCharacter.luck_point + addLuckPoint > baseUnit.userCharacter.max_luck_point)
		{
			if(sb.Length > 0)
				sb.Append(string.Format(", {0}", Singleton<DataManager>.Instance.GetGameText("text_lucky")));
			else
			{
				sb.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_boost_over"));
				sb.AppendLine(Singleton<DataManager>.Instance.GetGameText("text_lucky"));
			}
		}

		// The confirmation popup always appears; warnings only prepend text to the "want_upgrade"
		// question.
		UIPopupBase pm = UIPopupBase.Push(UIPopupPrefab.OkCancel);
		if(sb.Length == 0)
		{
			sb.Append(Singleton<DataManager>.Instance.GetGameText("want_upgrade"));
		}
		else
		{
			sb.AppendLine();
			sb.Append(Singleton<DataManager>.Instance.GetGameText("want_upgrade"));
		}

		pm.PopupText = sb.ToString();
		pm.onPopupMessage = delegate(UIPopupBase popupBase) {
			// Only Ok starts the request; the popup is popped for either answer.
			if(popupBase.popupParam.msg == UIPopupMsg.Ok)
				ExecuteUpgrade();
			UIPopupBase.Pop(popupBase);
		};
	}
	
	/// <summary>
	/// Executes the upgrade.
	/// </summary>
	private void ExecuteUpgrade()
	{
		// Material unit ids of filled slots, in slot order, with empty slots skipped.
		var matUnitOid = matUnit.Where(u => u.userCharacter != null).Select(u => u.userCharacter.UserUnit.unit_oid).ToArray();
		
		if (Singleton<DataManager>.Instance.IsTutorialMode)
		{
			Singleton<ApiManager>.Instance.ShowProgress = true;
			// The tutorial variant also sends the next tutorial level (current + 1).
			StartCoroutine(Singleton<ApiManager>.Instance.ApiUnitEnchantTutorial(baseUnit.userCharacter.UserUnit.unit_oid, matUnitOid, (int)Singleton<AppManager>.Instance.userInfo.tutorial_level + 1, (result, unit) =>
			{
				// The progress indicator is hidden before handling the result, whether it
				// succeeded or not.
				Singleton<ApiManager>.Instance.ShowProgress = false;
				this.ExecuteUpgradeSuccess(result, unit);
			}));
		}
		else
		{
			Singleton<ApiManager>.Instance.ShowProgress = true;
			StartCoroutine(Singleton<ApiManager>.Instance.ApiUnitEnchant(baseUnit.userCharacter.UserUnit.unit_oid, matUnitOid, (result, unit) =>
			{
				Singleton<ApiManager>.Instance.ShowProgress = false;
				this.ExecuteUpgradeSuccess(result, unit);
			}));
		}
	}
	
	private void ExecuteUpgradeSuccess(ApiHttpResult result, ApiUserUnit unit)
	{
		if (result.isSuccess)
		{
			// The clone is taken before the server's unit data overwrites the character, so the
			// popups can compare before and after.
			var backupUserCharacter = (UserCharacter)baseUnit.userCharacter.Clone();
			
			baseUnit.userCharacter.UserUnit = unit;
			baseUnit.userCharacter.SetCurrentUnitStat();
			
			baseUnit.ApplyUintData();
			// The enchant outcome comes from the "enchant_tbl" field of the response JSON.
			ApiEnchant enchantData = result.json["enchant_tbl"].ToObject<ApiEnchant>();
			
			if (Singleton<AppManager>.Instance.UpgradeSkip == true)
			{
				// 스킵 기능이 on이면 바로 결과창으로 이동한다
				UpgradeResultPopup(backupUserCharacter, enchantData);
			}
			else
			{
				// "강화 애니메이션 화면 진입"
				MainGNBScene.IsBackKeyCheck = false;
				// The back key stays disabled during the animation; UpgradeResultPopup enables it
				// again.
				var ba = (UIPopupEnchantAni)UIPopupBase.Push("ui_popup_enchant_ani");

				// The material list is built now because OnClickButtonClear below empties the
				// slots before the animation popup closes.
				List<UserCharacter> matList = new List<UserCharacter>();
				for(int i=0;i<matUnit.Length;i++) {
					if(matUnit[i].userCharacter != null) {
						matList.Add(matUnit[i].userCharacter); // unit list
					}
				}
				// "강화 캐릭터 정보 셋팅 & 애니시작"
				ba.SetEnchantUnit(backupUserCharacter, matList, enchantData.result);

				ba.onPopupMessage = delegate(UIPopupBase popupBase) {
					UIPopupBase.Pop(popupBase);
					
					this.UpgradeResultPopup(backupUserCharacter, enchantData);
				};
			}
			
			// Runs right after the popups are pushed, not when they close, so the screen is
			// already reset underneath them.
			UIGlobalNavigation.Instance.ReloadChangeData();
			this.OnClickButtonClear();
		}
		else
		{
			if (result.isHttpStatusError)
			{
				// An HTTP status error is retried at once in tutorial mode and otherwise dropped
				// silently. Other errors show the API error popup, and tutorial mode retries after
				// it closes.
				if (Singleton<DataManager>.Instance.IsTutorialMode)
				{
					ExecuteUpgrade();
				}
				return;
			}
			
			Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, popupBase =>
			{
				if (Singleton<DataManager>.Instance.IsTutorialMode)
				{
					ExecuteUpgrade();
				}
			});
		}
	}
	
	void UpgradeResultPopup(UserCharacter backupUserCharacter, ApiEnchant enchantData)
	{
		MainGNBScene.IsBackKeyCheck = true;
		UIPopupUnitUpgrade uu = (UIPopupUnitUpgrade)UIPopupBase.Push("ui_popup_unit_upgrade");
		uu.TitleText = "upgrade_result";
		// Shows the pre-upgrade clone beside the updated base unit.
		uu.SetBaseUnit(backupUserCharacter, baseUnit.userCharacter, enchantData.result);
		uu.onPopupMessage = delegate(UIPopupBase popupResultBase) {
			UIPopupBase.Pop(popupResultBase);
		};
	}

	/// <summary>
	/// Empties every material slot, then recomputes in the required order: materials first, then
	/// base data.
	/// </summary>
	private void OnClickButtonClear()
	{
		for(int i=0; i<matUnit.Length; i++)
		{
			matUnit[i].SetUserCharacter(null);
		}
		ApplyMaterialData();
		ApplyBaseData();
	}

	/// <summary>
	/// Clears only the count and boost sums; ApplyMaterialData resets the price, experience and
	/// luck totals itself.
	/// </summary>
	private void InitBoostData()
	{
		matUnitCount = 0;
		
		boostAtt = 0;
		boostDistance = 0;
		boostHp = 0;
	}
}
