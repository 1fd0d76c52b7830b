/*
 * Shows a unit's upgrade result: the unit slot, stats, star row and two experience gauges, one for
 * the unit level and one for the ultimate skill, animated from the before state toward the after
 * state. SetBaseUnit must supply both states before OnStart runs ApplyData. ApplyData fills the
 * static view through ExpInfoSetting. When a result grade is set, it also starts UpdateExpAndLevel
 * and UpdateUltiExpAndLevel on clones of the base unit. Each pass of those methods tweens a bar to
 * full for a level crossed, then LevelUp or SkillLevelUp empties it and starts the next pass.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIPopupUnitUpgrade : UIPopupBase
{
	public string TitleText;
	ResultState resultState;
	
	Transform trans;
	UserCharacter unitData_base;
	UserCharacter unitData_after;
    UIUnitSlot ui_unit_slot;
    UIMainStatGage statGage;
    UISprite attack_type;
	
	DataManager datamanager;
	
	GameObject superSuccess;
	GameObject greatSuccess;
	
	ExpInfo unitExp = new ExpInfo();
	ExpInfo ultimateExp = new ExpInfo();
	/// <summary>
	/// Widgets for one gauge; unitExp and ultimateExp each hold one set, and ExpInfoSetting tells
	/// them apart by reference.
	/// </summary>
	class ExpInfo
	{
		public UILabel remainExp;
		public UILabel getExp;
		public UILabel currentLevel;
		public UILabel nextLevel;
		public UISprite levelUp;
		public UIProgressBar exp;
		public UIProgressBar add_exp;
		public HOTweenLabelCounter remainAni;
	}
	
	protected override void OnAwake ()
	{
		trans = transform;
		Transform ui_unit_base = trans.FindChild("ui_unit_base");
		
		datamanager = Singleton<DataManager>.Instance;

		UIEventListener.Get(trans.FindChild("btn_ok").gameObject).onClick = OnClickButtonOk;
		
		GameObject item_prefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		ui_unit_slot = NGUITools.AddChild(ui_unit_base.gameObject, item_prefab).GetComponent<UIUnitSlot>();
		ui_unit_slot.name = item_prefab.name;
        ui_unit_slot.infoType = UIUnitSlot.InfoType.None;
        ui_unit_slot.SetUserCharacter(null, true);
        attack_type = ui_unit_base.FindChild("attack_type").GetComponent<UISprite>();
        statGage = trans.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();
		
		ExpInfoInit(ui_unit_base.FindChild("unit_info/remain_lv_exp"), unitExp);
		ExpInfoInit(ui_unit_base.FindChild("unit_info/remain_ultimate_exp"), ultimateExp);

		superSuccess = trans.FindChild("Super success").gameObject;
		greatSuccess = trans.FindChild("Great success").gameObject;
		
	}	
	protected override void OnStart ()
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_UPGRADE_RESULT, 1f);
        SetTitle();
        ApplyData();
	}
	
	void ExpInfoInit(Transform _path, ExpInfo _expinfo)
	{
		_expinfo.remainExp = _path.GetComponent<UILabel>();
		_expinfo.remainAni = _path.GetComponent<HOTweenLabelCounter>();
		_expinfo.getExp = _path.FindChild("expLabel/get_exp").GetComponent<UILabel>();
		_expinfo.currentLevel = _path.FindChild("levelInfo/currentLevel").GetComponent<UILabel>();
		_expinfo.nextLevel = _path.FindChild("levelInfo/nextLevel").GetComponent<UILabel>();
		_expinfo.exp = _path.FindChild("exp").GetComponent<UIProgressBar>();
		// Relies on child order: the first child of the exp bar must carry the added-exp
		// UIProgressBar.
		_expinfo.add_exp = _expinfo.exp.transform.GetChild(0).GetComponent<UIProgressBar>();
		_expinfo.levelUp = _path.FindChild("level up").GetComponent<UISprite>();
	}
	
	/// <summary>
	/// Fills one gauge from the _base values, measured against unitData_after, which must already
	/// be set. Example: min 1000, max 2000, now 1500, after 1800 gives totalExp 1000, bar 0.5,
	/// remaining 500, gained 300, added bar 0.8, label x 414.4, and a counter from 500 to 200 over
	/// 0.5 seconds.
	/// </summary>
	void ExpInfoSetting(ExpInfo _expInfo, UserCharacter _base, bool _playAni = false)
	{
		float totalExp;
		float add_totalExp;
		int remainExp; 
		int getExp;
		
		bool is_max = false;
		if (_expInfo == unitExp)
		{
			if(_base.IsMaxLevel())
				is_max = true;
			
			totalExp = _base.exp_max_total - _base.exp_min_total;
			add_totalExp = _base.exp_now_total - _base.exp_min_total;
			remainExp = _base.exp_max_total - _base.exp_now_total;
			getExp = unitData_after.exp_now_total - _base.exp_now_total;
			_expInfo.currentLevel.text = _base.level.ToString();
			_expInfo.nextLevel.text = unitData_after.level.ToString();
		}
		else
		{
			if(_base.IsMaxUltimateLevel())
				is_max = true;
			
			totalExp = _base.exp_max_total_ultimate - _base.exp_min_total_ultimate;
			add_totalExp = _base.exp_now_total_ultimate - _base.exp_min_total_ultimate;
			remainExp = _base.exp_max_total_ultimate - _base.exp_now_total_ultimate;
			getExp = unitData_after.exp_now_total_ultimate - _base.exp_now_total_ultimate;
			_expInfo.currentLevel.text = _base.ultimate_level.ToString();
			_expInfo.nextLevel.text = unitData_after.ultimate_level.ToString();
		}

		if(is_max)
		{
			_expInfo.exp.gameObject.SetActive(true);
			_expInfo.exp.value = 1.0f;
			
			_expInfo.getExp.gameObject.SetActive(false);
			_expInfo.add_exp.gameObject.SetActive(false);
			
			_expInfo.remainExp.text = "MAX";
		}
		else
		{
			_expInfo.exp.value = add_totalExp / totalExp;
			_expInfo.remainExp.text = string.Format("{0:N0}", remainExp);
			
			_expInfo.remainAni.from = remainExp;
			if(getExp > 0)
			{
				add_totalExp += getExp;
				
				_expInfo.getExp.gameObject.SetActive(true);
				_expInfo.add_exp.gameObject.SetActive(true);
				
				_expInfo.getExp.text = string.Format("+{0:N0}", getExp);
				_expInfo.add_exp.value = add_totalExp / totalExp;
				// The gain label moves with the added ratio, at 518 times it; a ratio of 0.8 gives
				// x = 414.4.
				_expInfo.getExp.transform.localPosition = new Vector2(518 * _expInfo.add_exp.value, 0);
				
				// Clamped so the counter never drops below zero or rises above the level span,
				// even when the gain crosses a level.
				_expInfo.remainAni.to = Mathf.Clamp(_expInfo.remainAni.from - getExp,0,(int)totalExp);
				// The fuller the bar already is, the shorter the run: a bar 0.25 full gives 0.75
				// seconds. UpdateExpAndLevel and UpdateUltiExpAndLevel reuse this duration for the
				// bar tween and the looping sound.
				_expInfo.remainAni.duration = 1.0f - _expInfo.exp.value;
				
				if(_playAni) _expInfo.remainAni.Play();
			}
			else
			{
				_expInfo.getExp.gameObject.SetActive(false);
				_expInfo.add_exp.gameObject.SetActive(false);
			}
		}
	}
	
	void SetTitle()
	{
		UILabel title = trans.FindChild("title").GetComponent<UILabel>();
		title.text = datamanager.GetGameText(TitleText);
	}
	
	/// <summary>
	/// The slot gets the base unit first because SetUnitOverLevel and SetUnitAttackType read it
	/// back from ui_unit_slot.userCharacter.
	/// </summary>
	void ApplyData()
	{
        ui_unit_slot.SetUserCharacter(unitData_base, true);
        statGage.SetUserCharacter(unitData_base, false);

        if(unitData_base != null)
        {
            SetUnitOverLevel(unitData_base.level_upgrade);
            SetExpGage();
            SetUnitAttackType();
        }

        // The animated pass runs only for a recognised result. Fantastic and Great also show a
        // banner whose text is formatted with 3 or 2 respectively; Success shows no banner.
        if (resultState != ResultState.None)
        {
            switch (resultState)
            {
                case ResultState.Fantastic:
                    superSuccess.SetActive(true);
                    superSuccess.transform.FindChild("text").GetComponent<UILabel>().text = string.Format(datamanager.GetGameText("text_exp_boost"), 3);
                    break;
                case ResultState.Great:
                    greatSuccess.SetActive(true);
                    greatSuccess.transform.FindChild("text").GetComponent<UILabel>().text = string.Format(datamanager.GetGameText("text_exp_boost"), 2);
                    break;
            }
            // Each gauge is given its own clone because the animation writes exp totals and
            // recomputes stats on the unit it receives.
            UpdateExpAndLevel(unitData_base.Clone());
            UpdateUltiExpAndLevel(unitData_base.Clone());
            unitExp.remainAni.Play();
            ultimateExp.remainAni.Play();
        }
    }

    /// <summary>
    /// Animates the unit gauge one level per pass. If the after total reaches the current cap, the
    /// bar tweens to full, the clone is raised to the cap and its stats are recomputed, and the
    /// level-up sprite plays. LevelUp then starts the next pass unless max level is reached.
    /// Otherwise the bar tweens to the after ratio and the chain ends.
    /// </summary>
    void UpdateExpAndLevel(UserCharacter _base)
    {
        if (_base.IsMaxLevel())
        {
            unitExp.exp.value = 1;
            return;
        }
        if (_base.exp_max_total <= unitData_after.exp_now_total)
        {
            HOTween.To(unitExp.exp, unitExp.remainAni.duration,
                new TweenParms().Prop("value", 1f).OnComplete(() =>
                {
                    StartCoroutine(LevelUpProsess(unitExp.levelUp));

                    _base.exp_now_total = _base.exp_max_total;
                    _base.UserUnit.unit_total_exp = _base.exp_max_total;
                    _base.SetCurrentUnitStat();
                    unitExp.currentLevel.text = _base.level.ToString();

                    statGage.SetUserCharacterUpgrade(_base, unitData_after, 0, 0, 0, false);

                    if (_base.IsMaxLevel())
                    {
                        unitExp.remainExp.text = "MAX";
                        unitExp.getExp.gameObject.SetActive(false);
                    }
                    else
                    {
                        StartCoroutine(LevelUp(_base));
                    }

                })
            );
        }
        else
        {
            HOTween.To(unitExp.exp, unitExp.remainAni.duration,
                new TweenParms().Prop("value", unitData_after.expRatio)
            );
        }

        Singleton<FGSoundManager>.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, unitExp.remainAni.duration, 1f);
    }
    /// <summary>
    /// Pauses so the full bar stays visible, empties it, then recurses into UpdateExpAndLevel and
    /// redraws the gauge with the counter playing for the next level.
    /// </summary>
    IEnumerator LevelUp(UserCharacter _base)
    {
        yield return new WaitForSeconds(0.5f);
        unitExp.exp.value = 0;
        yield return new WaitForSeconds(0.1f);
        UpdateExpAndLevel(_base);
        ExpInfoSetting(unitExp, _base, true);
    }
    /// <summary>
    /// Same per-level chain as UpdateExpAndLevel, for the ultimate skill; it writes
    /// ultimateskill_exp instead and leaves the stat gauge untouched.
    /// </summary>
    void UpdateUltiExpAndLevel(UserCharacter _base)
    {
        if (_base.IsMaxUltimateLevel())
        {
            ultimateExp.exp.value = 1;
            return;
        }
        if (_base.exp_max_total_ultimate <= unitData_after.exp_now_total_ultimate)
        {
            HOTween.To(ultimateExp.exp, ultimateExp.remainAni.duration,
                new TweenParms().Prop("value", 1f).OnComplete(() =>
                {
                    StartCoroutine(LevelUpProsess(ultimateExp.levelUp));

                    _base.exp_now_total_ultimate = _base.exp_max_total_ultimate;
                    _base.UserUnit.ultimateskill_exp = _base.exp_max_total_ultimate;
                    _base.SetCurrentUnitStat();
                    ultimateExp.currentLevel.text = _base.ultimate_level.ToString();

                    if (_base.IsMaxUltimateLevel())
                    {
                        ultimateExp.remainExp.text = "MAX";
                        ultimateExp.getExp.gameObject.SetActive(false);
                    }
                    else
                    {
                        StartCoroutine(SkillLevelUp(_base));
                    }

                })
            );
        }
        else
        {
            HOTween.To(ultimateExp.exp, ultimateExp.remainAni.duration,
                new TweenParms().Prop("value", unitData_after.expRatio_Ultimate)
            );
        }

        Singleton<FGSoundManager>.Instance.PlayLoopEFT(FGSoundDefine.UI_RESULT_EXP, ultimateExp.remainAni.duration, 1f);
    }
    IEnumerator SkillLevelUp(UserCharacter _base)
    {
        yield return new WaitForSeconds(0.5f);

        ultimateExp.exp.value = 0;

        yield return new WaitForSeconds(0.1f);
        UpdateUltiExpAndLevel(_base);
        ExpInfoSetting(ultimateExp, _base, true);
    }

    /// <summary>
    /// If the sprite is still showing from an earlier level-up, its fade is killed and its alpha
    /// and animation are restarted, so back-to-back level-ups show again. After one second it fades
    /// out over one second and is hidden.
    /// </summary>
    IEnumerator LevelUpProsess(UISprite levelUp)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_RESULT_RANK, 1f);
        if(levelUp.gameObject.activeInHierarchy)
        {
            HOTween.Kill(levelUp);
            levelUp.alpha = 1.0f;
            levelUp.GetComponent<Animation>().Play("level up_ani");
        }
        else
        {
            levelUp.gameObject.SetActive(true);
        }

        yield return new WaitForSeconds(1);

        HOTween.To(levelUp, 1f,
            new TweenParms().Prop("alpha", 0f).OnComplete(()=>
            {
                levelUp.gameObject.SetActive(false);
            })
        );

    }

    /// <summary>
    /// Stops pending LevelUp, SkillLevelUp and LevelUpProsess coroutines when the popup goes away.
    /// </summary>
    void OnDestroy()
    {
        StopAllCoroutines();
    }

    void SetExpGage()
    {
        ExpInfoSetting(unitExp, unitData_base, false);
        ExpInfoSetting(ultimateExp, unitData_base, false);
    }
    void SetUnitAttackType()
    {
        attack_type.spriteName = ui_unit_slot.userCharacter.GetAttackTypeImgName();
    }
	/// <summary>
	/// Checks level_upgrade first, so a lit star is never hidden. Stars with an index above grade
	/// minus 2 are hidden, and the rest show as empty. Example: grade 4 with level_upgrade 1 lights
	/// star 0, leaves stars 1 and 2 empty and hides 3 onward.
	/// </summary>
	void SetUnitOverLevel(int level_upgrade)
	{
		UISprite[] star_sprites = trans.FindChild("ui_unit_base/star_info").GetComponentsInChildren<UISprite>();
        for (int i = 0; i < star_sprites.Length; i++)
        {
			if(i < level_upgrade)
			{
				star_sprites[i].spriteName = "star_on";
				star_sprites[i].MakePixelPerfect();
			}
            else if ((int)ui_unit_slot.userCharacter.grade - 2 < i)
            {
                star_sprites[i].gameObject.SetActive(false);
            }
			else
			{
				star_sprites[i].spriteName = "star_default";
				star_sprites[i].MakePixelPerfect();
			}
			
			
        }
	}
	
	/// <summary>
	/// Shows the unit as it is, with nothing gained; resultState keeps whatever it already held.
	/// </summary>
	public void SetBaseUnit(UserCharacter Unit)
	{
		unitData_base = Unit;
		unitData_after = Unit;
	}
	
	/// <summary>
	/// Copies luck and boost values from the after unit onto the base and recomputes its stats, so
	/// the base shows them before the animation starts. _result is matched against the ResultState
	/// names. Any other string, including one that differs only in case, gives None, which skips
	/// the animated pass.
	/// </summary>
	public void SetBaseUnit(UserCharacter baseUnit, UserCharacter afterUnit, string _result)
	{
		unitData_base = baseUnit;
		unitData_after = afterUnit;
		
		unitData_base.UserUnit.unit_luck_point = unitData_after.luck_point;
		unitData_base.UserUnit.boost_attack = unitData_after.boost_attack;
		unitData_base.UserUnit.boost_distance = unitData_after.boost_distance;
		unitData_base.UserUnit.boost_hp = unitData_after.boost_hp;
		unitData_base.SetCurrentUnitStat();

		
		if (_result == ResultState.Success.ToString())
		{
            resultState = ResultState.Success;
		}
        else if (_result == ResultState.Great.ToString())
		{
            resultState = ResultState.Great;
		}
        else if (_result == ResultState.Fantastic.ToString())
		{
            resultState = ResultState.Fantastic;
		}
		else
		{
			resultState = ResultState.None;
		}
	}
	
	void OnClickButtonOk(GameObject go)
	{
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
		OnPopupOk();	
	}
}
