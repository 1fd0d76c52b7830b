/*
 * Asks the user to confirm selling a list of units. It shows a scaled slot per unit, the summed
 * sell price, and a notice when any unit's grade casts to 2 or more. SetSaleUnitList stores the
 * list and rebuilds the view, and OnStart rebuilds it again. OK is enabled only for a total above
 * 0. It sends every unit_oid in one request and closes with OnPopupOk only on success.
 */
using UnityEngine;
using System.Linq;

public class UIPopupUnitSale : UIPopupBase {

	private UIButton	btn_cancel;
	private UIButton	btn_ok;

	private UIGrid 		grid;
	private UILabel		ui_cost;
	private GameObject	ui_r_gradeover;

	private int			sell_price;
	private UserCharacter[] unitSaleList;

	protected override void OnAwake()
	{
		Transform trans = transform;
		grid = trans.FindChild("mat_list/grid").GetComponent<UIGrid>();
		ui_cost = trans.FindChild("ui_coin_value").GetComponent<UILabel>();
		ui_r_gradeover = trans.FindChild("ui_r_gradeover").gameObject;
		
		// 취소 클릭
		btn_cancel = trans.FindChild("btn_cancel").GetComponent<UIButton>();
		btn_cancel.onClick.Add(new EventDelegate(OnClickCancel));
		
		// 판매 클릭
		btn_ok = trans.FindChild("btn_ok").GetComponent<UIButton>();
		btn_ok.onClick.Add(new EventDelegate(OnClickOk));
	}
	
	protected override void OnStart()
	{
		ApplyData();
	}
	
	public void ApplyData()
	{
		// The grid is emptied and the price reset first, so repeated calls don't stack slots. A
		// null list shows 0 and disables OK.
		ClearList();
		
		sell_price = 0;
		
		// 유닛 목록 생성
		if(unitSaleList != null)
		{
			GameObject prefab = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
			UIUnitSlot slot;

			bool is_r_over = false;

			ui_r_gradeover.SetActive(false);
			
			for (int i = 0; i < unitSaleList.Length; i++)
			{
				slot = NGUITools.AddChild(grid.gameObject, prefab).GetComponent<UIUnitSlot>();
				slot.gameObject.name = string.Format("item_{0:00}", i);
				slot.infoType = UIUnitSlot.InfoType.None;
				slot.SetUserCharacter(unitSaleList[i],true);
				slot.onLongClick = OnClickUnitDetail;
				slot.transform.localScale = new Vector3(0.8f,0.8f,0.8f);

				// The notice is turned on by the first slot whose grade casts to 2 or more. Slots
				// without a unit add nothing to the price.
				if(is_r_over == false && slot.userCharacter != null && (int)slot.userCharacter.grade >= 2)
				{
					is_r_over = true;
					ui_r_gradeover.SetActive(true);
				}

                if (slot.userCharacter != null)
                {
                    sell_price += slot.userCharacter.GetSellPrice();
                }
			}
			
			grid.Reposition();
		}



		ui_cost.text = string.Format("{0:N0}", sell_price);
		btn_ok.isEnabled = (sell_price > 0) ? true : false;
    }
	
	void OnClickUnitDetail(UIUnitSlot item)
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		item.ShowUnitDetail(false);
	}

	protected void ClearList()
	{
		Transform grid_trans = grid.transform;
		// Children are destroyed from the last index down. DetachChildren then empties the grid's
		// child list at once.
		for (int i =  grid_trans.childCount - 1; i >= 0 ; i--)
			NGUITools.Destroy(grid_trans.GetChild(i).gameObject);

		grid_trans.DetachChildren();
	}
	
	public void SetSaleUnitList(UserCharacter[] unitList)
	{
		unitSaleList = unitList;
		
		ApplyData();
	}

	void OnClickCancel()
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
		
		OnPopupCancel();
	}
	
	void OnClickOk()
	{
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        ApiManager api = Singleton<ApiManager>.Instance;
        api.ShowProgress = true;
        var list = unitSaleList.Select(a => a.UserUnit.unit_oid).ToArray();

        StartCoroutine(
            api.ApiSellUnitList(list, (result) =>
            {
                api.ShowProgress = false;
                // An API error shows the error popup, and any failure returns without closing this
                // popup.
                if (result.isApiError)
                {
                    api.ShowApiErrorPopup(result, null);
                    return;
                }
                if (!result.isSuccess)
                    return;

                OnPopupOk();
            }
        ));
    }
}
