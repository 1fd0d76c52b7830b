/*
 * Lists the material units chosen for an upgrade as a grid of scaled-down slots. matUnitList must
 * be filled before Start, which builds one slot per entry; an empty list leaves the grid empty.
 * Long-pressing a slot plays a click sound and opens that unit's detail view.
 */
using UnityEngine;
using System.Collections.Generic;
using Holoville.HOTween;

public class UIPopupUnitUpgradeCheck : UIPopupBase 
{
    UIGrid grid;
    UIUnitSlot[] matUnitSlot;

	
    public List<UserCharacter> matUnitList = new List<UserCharacter>();
 
	void Awake ()
    {
		Transform trans = transform;
		
		grid = trans.FindChild("mat_list/grid").GetComponent<UIGrid>();
	}
	void Start()
	{
		SettingMaterialList();
	}
    void SettingMaterialList()
	{
		GameObject item_prefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
		matUnitSlot = new UIUnitSlot[matUnitList.Count];
		for(int i=0; i<matUnitList.Count; i++)
		{
			matUnitSlot[i] = NGUITools.AddChild(grid.gameObject, item_prefab).GetComponent<UIUnitSlot>();
			matUnitSlot[i].transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
			matUnitSlot[i].name = "mat_slot_" + i;
            matUnitSlot[i].infoType = UIUnitSlot.InfoType.None;
            matUnitSlot[i].SetUserCharacter(matUnitList[i], true);
            matUnitSlot[i].onLongClick = OnClickUnitDetail;
        }
		grid.Reposition();
	}

    void OnClickUnitDetail(UIUnitSlot item)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1f);
        item.ShowUnitDetail(false);
    }
}
