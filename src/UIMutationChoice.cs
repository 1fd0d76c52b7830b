/*
 * Shows a base unit beside the units it can mutate into. UIMutationList loads this layer and calls
 * SetBaseUnit, which fills the base slot, adds one slot per mutation entry, and then fills the
 * info panel through ApplyUintData. Tapping a target slot opens the mutation upgrade layer with
 * both units, and a long press on any slot shows its detail.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIMutationChoice : UIGNBLayer {

	GameObject prefabSlot;
	Transform  transBase;

	UIGrid contents;
	UIUnitSlot baseMutationUnit;
	UIUnitSlot[] mutationUnits;

	UIMainStatGage statGage;

	UISprite attacktype;
	UILabel max_level;

	UILocaleText job_name;



	static PopupMessage asl;

	void Awake()
	{
		Transform thisTransform = this.transform;

		contents = thisTransform.FindChild("ui_unit_list/ui_list/ui_scroll/contents").GetComponent<UIGrid>();

		prefabSlot = ResourceHelper.LoadPrefab ("prefabs/Unit/ui_unit_slot");

		statGage		= thisTransform.FindChild("ui_stat_gage").GetComponent<UIMainStatGage>();

		max_level	= thisTransform.FindChild("ui_max_level").GetComponent<UILabel>();
		transBase	= thisTransform.FindChild("ui_unit_base");

		// The base slot is created once, under ui_unit_base, and shows level info.
		baseMutationUnit = NGUITools.AddChild(transBase.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
		baseMutationUnit.name = "baseMutationUnit";
		baseMutationUnit.infoType = UIUnitSlot.InfoType.Level;
		baseMutationUnit.onLongClick = this.OnClickUnitDetail;

		// attacktype is looked up under ui_unit_base and job_name under the max level label, so
		// these lookups depend on that hierarchy.
		attacktype		= transBase.FindChild("attacktype").GetComponent<UISprite>();

		job_name	    = max_level.transform.FindChild("job_name").GetComponent<UILocaleText>();

	}
	
	// Use this for initialization
	void Start () 
	{
		UIGlobalNavigation.Instance.ShowGNBTitleKey ("mutation", GNBTitleType.SubTitle);
	}

	/// <summary>
	/// Fills the panel from the base unit: attack type sprite, current max level, job name, stat
	/// gauge and stars; SetBaseUnit must have set the unit first.
	/// </summary>
	void ApplyUintData()
	{
		int attack = baseMutationUnit.userCharacter.Origin.characterStat.attack;
		int hp = baseMutationUnit.userCharacter.Origin.characterStat.hp;
		int speed = baseMutationUnit.userCharacter.Origin.characterStat.speed;

		ExportUnitLevelStat levelStat = Singleton<DataManager>.Instance.GetUnitLevelStat(baseMutationUnit.userCharacter.level, baseMutationUnit.userCharacter.grade, baseMutationUnit.userCharacter.job);
		if (levelStat != null) 
		{
			attack += levelStat.attack;
			hp += levelStat.hp;
			speed += levelStat.distance;
		}
		attacktype.spriteName = baseMutationUnit.userCharacter.GetAttackTypeImgName();
		max_level.text = baseMutationUnit.userCharacter.GetCurrentMaxLevel().ToString ();

		SetJobName(baseMutationUnit.userCharacter.job);
		
		statGage.SetUserCharacter(baseMutationUnit.userCharacter, false);

		SetUnitOverLevel ();
	}

	void SetJobName(CharacterJob _job)
	{
		int val = (int)_job;
		// The key comes from the lower-cased enum name, so a member named X gives text_x; enum
		// value 0 hides the label instead of applying a key.
		string findkey = "text_" + _job.ToString().ToLower();
		
		if (val != 0)
		{
			job_name.gameObject.SetActive(true);
			job_name.findKey = findkey;
			job_name.ApplyLableValue();	
		}
		else
		{
			job_name.gameObject.SetActive(false);
		}		
	}

	/// <summary>
	/// Creates one slot per mutation entry for the base unit's mutation_id; each slot holds a new
	/// UserCharacter built from export data with SetCurrentUnitStat applied. The grid is then laid
	/// out and the panel filled.
	/// </summary>
	public void SetBaseUnit(UserCharacter _baseUnit)
	{
		baseMutationUnit.SetUserCharacter (_baseUnit, true);
		List <ExportUnitMutation> list = Singleton<DataManager>.Instance.GetUnitMutationList (baseMutationUnit.userCharacter.Origin.mutation_id);
		mutationUnits = new UIUnitSlot[list.Count];
		for (int i = 0; i < list.Count; ++i)
		{
			mutationUnits[i] = NGUITools.AddChild(contents.gameObject, prefabSlot).GetComponent<UIUnitSlot>();
			mutationUnits[i].name = "Mutation_Unit" + i;
			mutationUnits[i].infoType = UIUnitSlot.InfoType.None;
			mutationUnits[i].onClick = this.OnClickMutationUnitSlot;
			mutationUnits[i].onLongClick = this.OnClickUnitDetail;
		
			
			UserCharacter item = new UserCharacter(	Singleton<DataManager>.Instance.GetExportCharacter(list[i].mut_unit_id));
			item.SetCurrentUnitStat();

			mutationUnits[i].SetUserCharacter(item, true);
			// Lets a drag that starts on a slot scroll the list.
			mutationUnits[i].gameObject.AddComponent<UIDragScrollView>();
		}
		contents.Reposition ();
		ApplyUintData();
	}

	void OnClickUnitDetail(UIUnitSlot _item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
		_item.ShowUnitDetail (false);
	}

	void OnClickMutationUnitSlot(UIUnitSlot _item)
	{
		Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);

		// Opens the upgrade layer with the base unit and the tapped target.
		UIMutationUpgrade muationUpgrade = UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_MutationUpgrade) as UIMutationUpgrade;
		muationUpgrade.SetBaseUnit(baseMutationUnit.userCharacter, _item.userCharacter);

	}

	void OnErrorPopup()
	{
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.PopupText = "허용되지 않는 유닛이 입니다.";
		popup.onPopupMessage = (UIPopupBase popupBase)=>{
			UIPopupBase.Pop(popupBase);
		};
	}

	void SetUnitOverLevel()
	{
		// The first level_upgrade stars show star_on; the rest show star_default while i is at
		// most the grade value minus 2, and are hidden past that. With a grade value of 4 and one
		// upgrade, star 0 is on, stars 1 and 2 are default, and star 3 onward is hidden.
		UISprite[] spriteList = transBase.FindChild("ui_over_level").GetComponentsInChildren<UISprite>();
		
		for (int i = 0; i < spriteList.Length; i++)
		{
			if (i < baseMutationUnit.userCharacter.level_upgrade)
			{
				// 레벨업 회수에 대한 스프라이트
				spriteList[i].spriteName = "star_on";
				spriteList[i].MakePixelPerfect();
			}
			else
			{
				// 유닛의 최대 레벨 스프라이트
				if (((int)baseMutationUnit.userCharacter.grade - 2) < i)
				{
					spriteList[i].gameObject.SetActive(false);
				}
				else
				{
					spriteList[i].spriteName = "star_default";
					spriteList[i].MakePixelPerfect();
				}

			}
		}
	}
}
