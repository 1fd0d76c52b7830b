/*
 * Runs the screen that raises a unit's over-level. SetBaseUnit picks the target unit and looks up
 * its recipe by the unit's overLevelId and current level_upgrade. ApplyMaterialData then rebuilds
 * everything on screen from the unit and recipe: level texts, stars, a preview of next-level
 * stats, up to four material slots with owned/needed counts, the coin price, and the upgrade
 * button's label and color. That pass leaves allow_mat_count, unit_upgrade_price and
 * matDeleteUnitList for OnClickButtonUpgrade, which checks them again before a confirmation leads
 * to ExecuteUpgrade. ExecuteUpgrade sends the request, and ExecuteUpgradeSuccess applies the
 * returned unit, shows the animation and result popups, and finally leaves the layer.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class UIOverLevelUpgrade : UIGNBLayer
{
	public const int OverLevelMaxCount = 3;

	GameObject prefabSlot;
	GameObject bottom_prefab;
	
	GameObject ability_lock;
	/// <summary>
	/// The initial size comes from OverLevelMaxCount, but Awake replaces this array with every
	/// UISprite under star_info, so the number of stars shown follows the prefab.
	/// </summary>
	UISprite[] arrStarCount = new UISprite[OverLevelMaxCount];
	UISprite btn_upgrade;
	Transform transUnitBase;
	UILabel ui_cost_coin;
	
	UIUnitSlot baseUnit;
	/// <summary>
	/// matUnit, matUnitCount and matEmpty are parallel arrays indexed by material slot 0..3; Awake
	/// fills all three from the same mat_amount_0N child.
	/// </summary>
	UIUnitSlot[] matUnit = new UIUnitSlot[4];
	UILabel[] matUnitCount = new UILabel[4];
	
	GameObject[] matEmpty = new GameObject[4];
	
	UISprite attack_type;
	UILabel baseLevelText;
	UILabel afterLevelText;
	UILabel baseMaxLevelText;
	UILabel afterMaxLevelText;
	
	/// <summary>
	/// Taken from exportOverLevel.price and left at 0 when there is no base unit or recipe; the
	/// button label, the coin color and the click handler each compare it with game_money cast to
	/// long.
	/// </summary>
	int unit_upgrade_price = 0; // 오버레벨 가격
	/// <summary>
	/// Ends true only when a base unit and recipe exist, every non-zero material id resolves to
	/// character data, and enough copies are owned apart from the base unit itself.
	/// </summary>
	bool allow_mat_count = false; // 재료의 수가 충분한가
    ExportUnitOverLevel exportOverLevel = null;
    [SerializeField]
    private List<UserCharacter> matDeleteUnitList = new List<UserCharacter>();

    /// <summary>
    /// Snapshot of the base unit cloned in ExecuteUpgrade just before the request is sent.
    /// </summary>
    UserCharacter prevUserCharacter = null;

    UIMainStatGage statGage;

    DataManager dataManager;

    private void Awake()
    {
        dataManager = Singleton<DataManager>.Instance;

        Transform trans = this.transform;

        prefabSlot  = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
        bottom_prefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_material_unit");

        // The material panel is spawned as a child and moved down; the upgrade button and coin
        // label are looked up inside it, so this must happen before those lookups.
        GameObject goBottom = NGUITools.AddChild(trans.gameObject, bottom_prefab);
        goBottom.transform.localPosition = new Vector2(0, -63);

        btn_upgrade = goBottom.transform.FindChild("btn_upgrade").GetComponent<UISprite>();
        btn_upgrade.transform.localPosition = new Vector3(0, -210);
        ui_cost_coin = goBottom.transform.FindChild("ui_coin").GetComponent<UILabel>();

        transUnitBase = trans.FindChild("ui_unit_base");

        attack_type = transUnitBase.FindChild("attack_type").GetComponent<UISprite>();

        baseLevelText = transUnitBase.FindChild("levelInfo/currentLevel").GetComponent<UILabel>();
        afterLevelText = transUnitBase.FindChild("levelInfo/nextLevel").GetComponent<UILabel>();

        baseMaxLevelText = transUnitBase.FindChild("maxlevelInfo/currentLevel").GetComponent<UILabel>();
        afterMaxLevelText = transUnitBase.FindChild("maxlevelInfo/nextLevel").GetComponent<UILabel>();

        // Base slot built from the shared slot prefab; a tap goes back to the previous layer and a
        // long press opens unit detail.
        baseUnit = NGUITools.AddChild(transUnitBase.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
        baseUnit.name = "ui_unit_base";
        baseUnit.infoType = UIUnitSlot.InfoType.Level;
        baseUnit.onClick = OnClickUnitIcon;
        baseUnit.onLongClick = OnClickUnitDetail;

        arrStarCount = transUnitBase.FindChild("star_info").GetComponentsInChildren<UISprite>();

        ability_lock = transUnitBase.FindChild("ability_lock").gameObject;

        Transform matBase;

        // Prefab children are numbered from 1 (mat_amount_01..04), while the spawned slot objects
        // are named from 0 (mat_unit_icon_00..03).
        for (int i = 0; i < 4; i++)
        {
            matBase = goBottom.transform.FindChild("mat_amount_0" + (i + 1));

            matUnit[i] = NGUITools.AddChild(matBase.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
            matUnit[i].name = "mat_unit_icon_0" + i;
            matUnit[i].infoType = UIUnitSlot.InfoType.None;

            matUnitCount[i] = matBase.FindChild("ui_amount_info/value").GetComponent<UILabel>();

            matEmpty[i] = matBase.FindChild("empty").gameObject;
            statGage = this.transform.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
        }

        // Starts blank so every slot shows its empty placeholder and the stars show no unit until
        // SetBaseUnit is called.
        baseUnit.SetUserCharacter(null);

        for (int i = 0; i < matUnit.Length; i++)
            SetMaterialUnit(i, null, 0, 0);

        ApplyStarOnCount();
    }

    private void Start ()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("overlevel", GNBTitleType.SubTitle);
    }

    /// <summary>
    /// Resets the flag, price and delete list, and clears all four slots before refilling. A recipe
    /// with fewer materials than the previous one therefore leaves no stale slots behind.
    /// </summary>
    void ApplyMaterialData()
    {
        allow_mat_count = true;
        unit_upgrade_price = 0;
        matDeleteUnitList.Clear();

        ApplayLevelTextUI();
        ApplyStarOnCount();

        for (int i = 0; i < matUnit.Length; i++)
            SetMaterialUnit(i, null, 0, 0);

        if (baseUnit.userCharacter == null)
        {
            allow_mat_count = false;
        }
        else
        {
            attack_type.spriteName = baseUnit.userCharacter.GetAttackTypeImgName();

            // 다음 레벨
            int attack = baseUnit.userCharacter.Origin.characterStat.attack;
            int hp = baseUnit.userCharacter.Origin.characterStat.hp;
            int distance = baseUnit.userCharacter.Origin.characterStat.distance;

            // Preview stat = the base stat from Origin plus the table row for level+1 at the same
            // grade and job. The gauge receives the difference from current stats; for example,
            // origin attack 100 + table 20 against current attack 110 gives +10.
            ExportUnitLevelStat statInfo = dataManager.GetUnitLevelStat(baseUnit.userCharacter.level+1, baseUnit.userCharacter.grade, baseUnit.userCharacter.job);

            if (statInfo != null)
            {
                attack += statInfo.attack;
                hp += statInfo.hp;
                distance += statInfo.distance;

                statGage.IsVisibleGageAfter = true;
                statGage.SetUserCharacterUpgrade(baseUnit.userCharacter, 0, 0, 0, attack - baseUnit.userCharacter.attack, hp - baseUnit.userCharacter.hp, distance - baseUnit.userCharacter.attackDistance, false);
            }
            else
            {
                // With no table row for the next level, such as at the top of the table, the gauge
                // shows current stats only.
                statGage.SetUserCharacter(baseUnit.userCharacter, false);
            }

            if (exportOverLevel != null)
            {
                unit_upgrade_price = exportOverLevel.price;

                // Ids and counts are read by the same index; entries past the fourth slot are
                // ignored, and an id of 0 marks an unused slot.
                for (int i = 0; i < exportOverLevel.mat_unit_id.Length; i++)
                {
                    if (i >= matUnit.Length)
                        break;

                    int id = exportOverLevel.mat_unit_id[i];
                    int count = exportOverLevel.mat_unit_count[i];

                    if (id == 0)
                    {
                        SetMaterialUnit(i, null, 0, 0);
                    }
                    else
                    {
                        ExCharacterData exData = dataManager.GetExportCharacter(id);

                        if (exData != null)
                        {
                            matUnit[i].SetUserCharacter(new UserCharacter(exData));
                            matUnit[i].onLongClick = OnClickUnitDetail;

                            // Owned copies of this material's char_id, excluding the base unit by
                            // uid, so the target can never count as its own material.
                            List<UserCharacter> list = GetHasUnitList(exData.char_id);

                            int hasCount = list.Count;

                            SetMaterialUnit(i, new UserCharacter(exData), hasCount, count);

                            // Example: need 2 and own 1 gives "1/2" in red and blocks the upgrade;
                            // own 3 instead queues the first 2 of the list for deletion.
                            if (hasCount < count)
                            {
                                allow_mat_count = false;
                            }
                            else
                            {
                                matDeleteUnitList.AddRange(list.Take(count));
                            }
                        }
                        else
                        {
                            // A material id with no character data also blocks the upgrade, and
                            // its slot shows as empty.
                            allow_mat_count = false;

                            SetMaterialUnit(i, null, 0, 0);
                        }
                    }
                }
            }
            else
            {
                allow_mat_count = false;
            }
        }

        // The price turns red when it exceeds the player's coins and gold otherwise; N0 adds
        // thousands separators.
        if (unit_upgrade_price > (long)Singleton<AppManager>.Instance.userInfo.game_money)
        {
            ui_cost_coin.text = string.Format("[FF2814]{0:N0}[-]", unit_upgrade_price);
        }
        else
        {
            ui_cost_coin.text = string.Format("[FFD700]{0:N0}[-]", unit_upgrade_price);
        }

        // Button state follows a fixed priority: level first, then materials, then coins. The
        // first failing check sets the label and grays the button, and only the last branch
        // attaches the click handler. OnClickButtonUpgrade repeats these checks itself.
        UILocaleText btnText = btn_upgrade.transform.FindChild("Label").GetComponent<UILocaleText>();

        if (baseUnit.userCharacter == null || !baseUnit.userCharacter.IsTargetOverLevel())
        {
            btnText.findKey = "insufficient_level";

            btn_upgrade.color = Color.gray;
        }
        else if (!allow_mat_count)
        {
            btnText.findKey = "insufficient_material";

            btn_upgrade.color = Color.gray;
        }
        else if (unit_upgrade_price > (long)Singleton<AppManager>.Instance.userInfo.game_money)
        {
            btnText.findKey = "insufficient_coin";

            btn_upgrade.color = Color.gray;
        }
        else
        {
            btnText.findKey = "btn_overlevel";
            FGEventListener.Get(btn_upgrade.gameObject).onClick = OnClickButtonUpgrade;
        }

        btnText.ApplyLableValue();
    }

    /// <summary>
    /// 유닛을 클릭하면 이전화면으로 돌아간다.
    /// </summary>
    /// <param name="item"></param>
    void OnClickUnitIcon(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1);

        OnGNBLayerBack();
    }

    /// <summary>
    /// Long press on the base or a material slot. Material slots hold UserCharacter instances built
    /// from export data, so their detail view shows the template character, not an owned copy.
    /// </summary>
    void OnClickUnitDetail(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1);

        item.ShowUnitDetail(false);
    }
    /// <summary>
    /// 오버레벨 대상 유닛을 설정한다.
    /// </summary>
    /// <param name="baseUserCharacter"></param>
    public void SetBaseUnit(UserCharacter baseUserCharacter)
    {
        baseUnit.SetUserCharacter(baseUserCharacter);
        baseUnit.CheckMaxLevel();

        // The recipe is keyed by over-level id and the current level_upgrade, so each step has its
        // own price and materials; a null unit clears the recipe.
        if (baseUserCharacter == null)
            exportOverLevel = null;
        else
            exportOverLevel = dataManager.GetUnitOverLevel(baseUserCharacter.Origin.overLevelId, baseUserCharacter.level_upgrade);

        // Must run after exportOverLevel is set, because the material pass reads it.
        ApplyMaterialData();
    }

    /// <summary>
    /// 재료 유닛 슬롯을 설정한다.
    /// </summary>
    /// <param name="index"></param>
    private void SetMaterialUnit(int index, UserCharacter matUserCharacter, int hasCount, int needCount)
    {
        matUnit[index].SetUserCharacter(matUserCharacter);
        // A null character hides the count label and shows the empty placeholder instead.
        if (matUserCharacter == null)
        {
            matUnitCount[index].gameObject.SetActive(false);
            matEmpty[index].SetActive(true);
        }
        else
        {
            matUnitCount[index].gameObject.SetActive(true);
            matEmpty[index].SetActive(false);
            SetMatUnitCount(index, hasCount, needCount);
        }
    }

    private void SetMatUnitCount(int index, int hasCount, int needCount)
    {
        // NGUI color tags: with 1 owned of 3 needed, "1" is orange-red and "/3" is gray; with
        // enough owned, the owned count keeps the label's own color.
        if (hasCount < needCount)
        {
            matUnitCount[index].text = string.Format("[FF4200]{0}[-][565656]/{1}", hasCount, needCount);
        }
        else
        {
            matUnitCount[index].text = string.Format("{0}[565656]/{1}", hasCount, needCount);
        }
    }

    /// <summary>
    /// 오버레벨에 보여지는 레벨 값을 설정한다.
    /// </summary>
    private void ApplayLevelTextUI()
    {
        //#565656 : 보유재료량 / 최대재료량 나누기 부분  // color

        if (baseUnit.userCharacter == null)
        {
            // Fixed placeholder numbers shown while no unit is selected.
            baseLevelText.text = "0";
            afterLevelText.text = "1";
            baseMaxLevelText.text = "30";
            afterMaxLevelText.text = "60";
        }
        else
        {
            // Red marks a unit that has not yet reached its current level cap; the upgrade needs
            // that cap reached (see IsTargetOverLevel).
            if (!baseUnit.userCharacter.IsMaxLevel())
                baseLevelText.color = Color.red;

            // Both "current" texts show the current cap. The next level is the cap + 1 and the
            // next cap is the cap + 15; for example, a cap of 30 shows 30→31 and 30→45.
            baseLevelText.text = string.Format("{0}", baseUnit.userCharacter.GetCurrentMaxLevel());
            afterLevelText.text = string.Format("{0}", (baseUnit.userCharacter.GetCurrentMaxLevel() + 1));
            baseMaxLevelText.text = string.Format("{0}", baseUnit.userCharacter.GetCurrentMaxLevel());
            afterMaxLevelText.text = string.Format("{0}", (baseUnit.userCharacter.GetCurrentMaxLevel() + 15));
        }
    }

    /// <summary>
    /// 레벨별 X 개수 만큼 별표(별 스프라이트) 표시
    /// </summary>
    private void ApplyStarOnCount()
    {
        // The number of lit stars equals level_upgrade, the over-levels already gained.
        if (baseUnit.userCharacter == null)
            SetStarOnCount(0);
        else
            SetStarOnCount(baseUnit.userCharacter.level_upgrade);
    }

    private void SetStarOnCount(int level_upgrade)
    {
        for (int i = 0; i < arrStarCount.Length; i++)
        {
            // Example with grade 3 and level_upgrade 1: i=0 is lit; i=1 shows the default star;
            // i=2 is hidden because 3-2=1 < 2. With no base unit, every unlit star shows as
            // default.
            if (i < level_upgrade)
            {
                arrStarCount[i].spriteName = "star_on";
                arrStarCount[i].MakePixelPerfect();
            }
            else if (baseUnit.userCharacter != null && (int)baseUnit.userCharacter.grade - 2 < i)
            {
                arrStarCount[i].gameObject.SetActive(false);
            }
            else
            {
                arrStarCount[i].spriteName = "star_default";
                arrStarCount[i].MakePixelPerfect();
            }
        }
    }

    private List<UserCharacter> GetHasUnitList(int characterById)
    {
        // Requires a non-null base unit, because the filter reads its uid; the only caller runs
        // this inside the branch where the base unit is set.
        List<UserCharacter> UnitList = Singleton<DataManager>.Instance.GetUserCharacterListById(characterById);

        return UnitList.Where(a => a.uid != baseUnit.userCharacter.uid).ToList();
    }

    /// <summary>
    /// 오버레벨 업그레이드 버튼 클릭
    /// </summary>
	private void OnClickButtonUpgrade()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1);
        // Each failing precondition gets its own error popup, in the same order as the button
        // label, and returns before the confirmation.
        if (baseUnit.userCharacter == null)
            return;

        if (!baseUnit.userCharacter.IsTargetOverLevel())
        {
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

        if (!allow_mat_count)
        {
            UIPopupCommonWithIcon popup = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
            popup.SetButtonType(UIPopupButtonType.Ok);
            popup.SetIcon(UIPopupCommonWithIcon.IconType.Erorr);
            popup.PopupTextKey = "material_is_low";
            popup.onPopupMessage = delegate(UIPopupBase popupBase)
            {
                UIPopupBase.Pop(popupBase);
            };

            return;
        }

        if (unit_upgrade_price > (long)Singleton<AppManager>.Instance.userInfo.game_money)
        {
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

        UIPopupCommonWithIcon popup2 = UIPopupCommonWithIcon.Push() as UIPopupCommonWithIcon;
        popup2.SetButtonType(UIPopupButtonType.OkCancel);
        popup2.SetIcon(UIPopupCommonWithIcon.IconType.Warning);
        popup2.PopupTextKey = "material_destroyed_msg";
        popup2.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            // A message of 0 runs the upgrade; any other value only closes the popup. The popup is
            // popped in both cases.
            if ((int)popupBase.popupParam.msg == 0)
            {
                ExecuteUpgrade();
            }

            UIPopupBase.Pop(popupBase);
        };
    }

    void ExecuteUpgrade()
    {
		// Cloned before the request so the pre-upgrade state is kept after the server response
		// replaces UserUnit.
		prevUserCharacter = baseUnit.userCharacter.Clone();

		// Tutorial mode calls the tutorial endpoint with the next tutorial step (tutorial_level +
		// 1). Both paths show the progress indicator and hide it in the callback before handling
		// the result. The coroutine runs on this component.
		if (Singleton<DataManager>.Instance.IsTutorialMode)
        {
            Singleton<ApiManager>.Instance.ShowProgress = true;

            StartCoroutine(Singleton<ApiManager>.Instance.ApiUnitOverLevelTutorial(baseUnit.userCharacter.UserUnit.unit_oid, (int)Singleton<AppManager>.Instance.userInfo.tutorial_level + 1, (ApiHttpResult result, ApiUserUnit unit) =>
            {
                Singleton<ApiManager>.Instance.ShowProgress = false;

                ExecuteUpgradeSuccess(result, unit);
            }));
        }
        else
        {
            Singleton<ApiManager>.Instance.ShowProgress = true;

            StartCoroutine(Singleton<ApiManager>.Instance.ApiUnitOverLevel(baseUnit.userCharacter.UserUnit.unit_oid, (ApiHttpResult result, ApiUserUnit unit) =>
            {
                Singleton<ApiManager>.Instance.ShowProgress = false;

                ExecuteUpgradeSuccess(result, unit);
            }));
        }
    }

    void ExecuteUpgradeSuccess(ApiHttpResult result, ApiUserUnit unit)
    {
        if (result.isHttpStatusError)
        {
			// Outside tutorial mode, an HTTP-level failure ends here with no further handling in
			// this method.
			if (dataManager.IsTutorialMode)
            {
                // 네트워크 오류로 튜토리얼의 경우 재시도!
                ExecuteUpgrade();
            }
        }
        else if (result.isApiError)
        {
            // In tutorial mode, closing the API error popup sends the request again.
            Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase)
            {
				if (dataManager.IsTutorialMode)
                {
                    // 네트워크 오류로 튜토리얼의 경우 재시도!
                    ExecuteUpgrade();
                }
            });
        }
        else if (result.isSuccess)
        {
            // The server's unit replaces the local one, then stats are recomputed and the base
            // slot redrawn, in that order, before any popup reads the unit.
            baseUnit.userCharacter.UserUnit = unit;
            baseUnit.userCharacter.SetCurrentUnitStat();
            baseUnit.ApplyUintData();

            // 스킵의 경우...
            if (Singleton<AppManager>.Instance.OverLevelSkip)
            {
                // Skipping the animation goes straight to the result popup.
                OverLevelResultPopup();
            }
            else
            {
                // The back key is turned off while the animation plays; OverLevelResultPopup turns
                // it back on.
                MainGNBScene.IsBackKeyCheck = false;

                UIPopupEnchantAni popupAni = (UIPopupEnchantAni)UIPopupBase.Push("ui_popup_enchant_ani");

                // The animation receives the template characters shown in the material slots,
                // collected before ApplyMaterialData below rebuilds them.
                List<UserCharacter> matUserUnit = new List<UserCharacter>();
                for(int i=0; i<matUnit.Length; i++)
                {
                    if(matUnit[i].userCharacter != null)
                        matUserUnit.Add(matUnit[i].userCharacter);
                }
                popupAni.SetEnchantUnit(baseUnit.userCharacter, matUserUnit);

                popupAni.onPopupMessage = delegate(UIPopupBase popupAniBase)
                {
                    OverLevelResultPopup();
                    UIPopupBase.Pop(popupAniBase);
                };
            }
            // Runs right away, while popups are still open, so the screen behind them shows the
            // new level, stars and owned material counts.
            ApplyMaterialData();
            UIGlobalNavigation.Instance.ReloadChangeData();
        }
    }

    /// <summary>
    /// Closing the result illustration pops it and then leaves this layer, so a successful upgrade
    /// always ends back on the previous screen.
    /// </summary>
    void OverLevelResultPopup()
    {
        MainGNBScene.IsBackKeyCheck = true;

        UIPopupUnitOverLevelIllust popup = (UIPopupUnitOverLevelIllust)UIPopupBase.Push("ui_popup_unit_overlevelillust");
        popup.popupTween = UIPopupTween.None;
        popup.SetUsercharacter(baseUnit.userCharacter);
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            OnGNBLayerBack();
        };
    }
}
