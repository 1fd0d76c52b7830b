using UnityEngine;

// Another version's copy of the UnitSort enums; the copy in Define.cs is the one built.
#if UNIT_SORT_OTHER_VERSION
public enum UnitSortMode
{
	Unit_Number	= 0,
	Rarity,
	Skill,
	GRADE,
	Lv,
	Cost,
	Acquire,
	Added_Possession,
	Attack,
	Life,
	Acquire_Conditions,
	Life_Attack,
	Soldier_Cost,
	Auto_Ability,
	Max_Stat
}

/// <summary>
/// Each element owns one bit; ALL is bit 0 and means no element filter.
/// </summary>
[System.Flags]
public enum UnitSortElement
{
	ALL 	= 1 << 0,
	FIRE 	= 1 << 1,
	WATER 	= 1 << 2,
	PLANT 	= 1 << 3,
	LIGHT 	= 1 << 4,
	DARK 	= 1 << 5,
    COSMOS = 1 << 6,
    NO_SUIT = 1 << 7,
    MASTER_PIECE = 1 << 8,
    ICING = 1 << 9,
    SEGAG = 1 << 10,
}

[System.Flags]
public enum UnitSortGrade
{
	ALL 	= 1 << 0,
	N 		= 1 << 1,
	R 		= 1 << 2,
	SR 		= 1 << 3,
	ODIN 	= 1 << 4,
    EL =1 <<5,
}

/// <summary>
/// Values match the index of the two sort-by buttons, so button 0 is ascending and button 1
/// descending.
/// </summary>
public enum UnitSortBy
{
	 OrderByDescending	= 1,
	 OrderByAscending	= 0,
}
#endif

public class UIPopupUnitSort : UIPopupBase
{
	public bool UNIT_BOOK = false;
	public bool ETC_SORT = false;

	/// <summary>
	/// Static so the chosen filters and order survive between openings of the popup.
	/// </summary>
	public static UnitSortElement SortElementBitMask = UnitSortElement.ALL;
	public static UnitSortGrade SortGradeBitMask = UnitSortGrade.ALL;
	public static UnitSortMode SortMode;
	public static UnitSortBy SortBy = UnitSortBy.OrderByDescending;
	public static bool IS_HOID = false;
	public static bool IS_SETTING_UNIT = false;
	public static bool IS_MATERIAL = false;

	private GameObject[] btn_element;
	private GameObject[] btn_sort_by;
	private GameObject[] btn_sort;
	private GameObject btn_is_hoid;
	private GameObject btn_setting_unit;
	private GameObject btn_material;
	private UISprite btn_change;


	protected override void OnAwake()
	{
		Transform trans = transform;
		
		// Only the first six element bits, ALL through DARK, have buttons; button i matches bit 1
		// << i.
		btn_element = new GameObject[6];
		for (int i = 0; i < btn_element.Length; i++)
		{
			btn_element[i] = trans.FindChild(string.Format("group_element/btn_check{0:00}", i)).gameObject;
			UIEventListener.Get(btn_element[i]).onClick = OnClickElement;
		}
		// UNIT_BOOK and ETC_SORT must be set before Awake, since they decide which button groups
		// are looked up.
		if(UNIT_BOOK == false)
		{
			btn_sort_by = new GameObject[2];
			for (int i = 0; i < btn_sort_by.Length; i++)
			{
				btn_sort_by[i] = trans.FindChild(string.Format("group_sort_by/btn_check{0:00}", i)).gameObject;
				UIEventListener.Get(btn_sort_by[i]).onClick = OnClickSortBy;
			}
		}

		if(ETC_SORT == true)
		{
			btn_is_hoid = trans.FindChild("group_etc/btn_check00").gameObject;
			UIEventListener.Get(btn_is_hoid).onClick = OnClickIsHoid;
			btn_setting_unit = trans.FindChild("group_etc/btn_check01").gameObject;
			UIEventListener.Get(btn_setting_unit).onClick = OnClickSettingUnit;
			btn_material = trans.FindChild("group_etc/btn_check02").gameObject;
			UIEventListener.Get(btn_material).onClick = OnClickMaterial;
		}


		var group_sort = trans.FindChild("group_sort");
		// Each sort button's object name must be the integer value of its UnitSortMode, as it is
		// parsed with int.Parse.
		btn_sort = new GameObject[group_sort.childCount];
		for (int i = 0; i < btn_sort.Length; i++)
		{
			btn_sort[i] = group_sort.GetChild(i).gameObject;
			UIEventListener.Get(btn_sort[i]).onClick = OnClickSortMode;
		}
		
		btn_change = trans.FindChild("btn_change").GetComponent<UISprite>();
		UIEventListener.Get(btn_change.gameObject).onClick = OnClickChange;
		
		UIEventListener.Get(trans.FindChild("btn_pop2_no").gameObject).onClick = OnClickBtnCancel;
	}
	
	protected override void OnStart()
	{
		ApplyElementBitMask(SortElementBitMask);
		if(UNIT_BOOK == false)
			ApplySortBy();

		if(ETC_SORT == true)
		{
			ApplyIsHoid();
			ApplySettingUnit();
			ApplyMaterialUnit();
		}
		ApplySortType(SortMode);
	}
	
	void SetElementToggle(UnitSortElement element)
	{
		SortElementBitMask ^= element;
	}

	void SetElementChecked(UnitSortElement element, bool is_checked)
	{
		if(is_checked)
		{
			SortElementBitMask |= element;
		}
		else
		{
			SortElementBitMask &= ~element;
		}
	}
	
	void SetGradeToggle(UnitSortGrade grade)
	{
		SortGradeBitMask ^= grade;
	}

	void SetGradeChecked(UnitSortGrade grade, bool is_checked)
	{
		if(is_checked)
		{
			SortGradeBitMask |= grade;
		}
		else
		{
			SortGradeBitMask &= ~grade;
		}
	}
	
	void SetCheckBoxEnable(GameObject btn, bool is_checked)
	{
		GameObject check = btn.transform.FindChild("check").gameObject;
		check.SetActive(is_checked);
	}
	
	void SetCheckBoxActive(GameObject btn, bool is_active)
	{
		var widget = btn.transform.FindChild("check").GetComponent<UIWidget>();
		
		if(is_active)
		{
			widget.alpha = 1.0f;

		}
		else
		{
			widget.alpha = 0.2f;
		}
	}
	
	void SetSortBoxEnable(GameObject btn, bool is_checked)
	{
		var sprite = btn.GetComponent<UISprite>();
		Color color;
		
		if(is_checked)
		{
			color = Color.black;
			sprite.spriteName = "btn_small";
		}
		else
		{
			color = new Color(123.0f / 255.0f, 140.0f / 255.0f, 160.0f / 255.0f);
			sprite.spriteName = "btn_defalt";
		}
		btn.transform.FindChild("text").GetComponent<UILabel>().color = color;
	}
	
	void ChangeButtonEnableCheck()
	{
		bool isValid = false;
		// Change stays enabled only if at least one element and one grade bit are set; an empty
		// mask would filter everything out.
		if( SortElementBitMask > 0 && SortGradeBitMask > 0)
		{
			isValid = true;
		}

        if (isValid)
        {
            btn_change.color = Color.white;
        }
        else
        {
            btn_change.color = Color.gray;
        }

		btn_change.GetComponent<BoxCollider2D>().enabled = isValid;
	}


	void ApplyElementBitMask(UnitSortElement bitmask)
	{
		SortElementBitMask = bitmask;
		
		for (int i = 0; i < btn_element.Length; i++)
		{
			// Button i stands for bit 1 << i, so button order must follow the enum order.
			UnitSortElement checkbox = (UnitSortElement)(1 << i);
			bool is_checked = ((SortElementBitMask & checkbox) == checkbox);
			SetCheckBoxEnable(btn_element[i], is_checked);
		}

		bool is_first_checked = false;
		bool is_check_active = true;

		// When ALL is set, the other checks are dimmed to 0.2 alpha to show they are ignored,
		// while the ALL check stays bright.
		if((SortElementBitMask & UnitSortElement.ALL)== UnitSortElement.ALL)
		{
			is_first_checked = true;
			is_check_active = false;
		}
		SetCheckBoxActive(btn_element[0], is_first_checked);

		for (int i = 1; i < btn_element.Length; i++)
		{
			SetCheckBoxActive(btn_element[i], is_check_active);
		}

		ChangeButtonEnableCheck();
	}

	void ApplySortType(UnitSortMode mode)
	{	
		SortMode = mode;
		
		for (int i = 0; i < btn_sort.Length; i++)
		{
			bool is_checked = ((int)SortMode == int.Parse(btn_sort[i].name));
			SetSortBoxEnable(btn_sort[i], is_checked);
		}

	}

	void ApplySortBy()
	{

		for (int i = 0; i < btn_sort_by.Length; i++)
		{
			SetCheckBoxEnable(btn_sort_by[i], (int)SortBy == i);
		}
	}
	void ApplyIsHoid()
	{
		SetCheckBoxEnable(btn_is_hoid, IS_HOID);
	}
	
	void ApplySettingUnit()
	{
		SetCheckBoxEnable(btn_setting_unit, IS_SETTING_UNIT);
	}
	
	void ApplyMaterialUnit()
	{
		SetCheckBoxEnable(btn_material, IS_MATERIAL);
	}
	
	void OnClickElement(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		// A click from an unknown object leaves flag at -1, and 1 << -1 shifts by 31.
		int flag = -1;
		for (int i = 0; i < btn_element.Length; i++)
		{
			if(btn_element[i] == go)
			{
				flag = i;
				break;
			}
		}
		var element = (UnitSortElement)(1 << flag); 
		
		// Choosing a single element clears ALL first, so the mask never mixes ALL with specific
		// elements from one click; clicking ALL only toggles its own bit.
		if(element != UnitSortElement.ALL)
		{
			SetElementChecked(UnitSortElement.ALL, false);
		}
		
		SetElementToggle(element);
		ApplyElementBitMask(SortElementBitMask);
	}

	void OnClickSortBy(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		for (int i = 0; i < btn_sort_by.Length; i++)
		{
			if(btn_sort_by[i] == go)
			{
				SortBy = (UnitSortBy)i;
				ApplySortBy();
				break;
			}
		}
	}
	
	void OnClickIsHoid(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		IS_HOID = !IS_HOID;
		ApplyIsHoid();
	}
	
	void OnClickSettingUnit(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		IS_SETTING_UNIT = !IS_SETTING_UNIT;
		ApplySettingUnit();
	}
	
	void OnClickMaterial(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		IS_MATERIAL = !IS_MATERIAL;
		ApplyMaterialUnit();
	}
	
	void OnClickSortMode(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		var mode = (UnitSortMode)(int.Parse(go.name));
		ApplySortType(mode);
	}
	
	void OnClickChange(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		OnPopupOk();
	}
	
	/// <summary>
	/// Only plays the sound; this handler does not close the popup.
	/// </summary>
	void OnClickBtnCancel(GameObject go)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
	}
}
