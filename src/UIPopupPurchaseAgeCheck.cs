/*
 * Age check before a purchase: Awake fills two info labels with the monthly limits for the two
 * minor brackets and wires three buttons, and each button closes the popup with its bracket
 * number, 16, 19 or 20, through OnPopupCustom.
 */
using UnityEngine;

public class UIPopupPurchaseAgeCheck : UIPopupBase {

	void Awake()
	{
		var trans = transform;

		var limitLabel = trans.FindChild("info/limit0").GetComponent<UILabel>();
		// month_limit is used as a format string whose {0} receives the limit from AppManager's
		// crystalProduct.
		limitLabel.text = string.Format(Singleton<DataManager>.Instance.GetGameText("month_limit"), Singleton<AppManager>.Instance.crystalProduct.minors16);

		limitLabel = trans.FindChild("info/limit1").GetComponent<UILabel>();
		limitLabel.text = string.Format(Singleton<DataManager>.Instance.GetGameText("month_limit"), Singleton<AppManager>.Instance.crystalProduct.minors19);

		Transform btns = trans.FindChild("btns");

		FGEventListener.Get( btns.FindChild("btn0").gameObject  ).onClick = OnClickBtn16;
		FGEventListener.Get( btns.FindChild("btn1").gameObject  ).onClick = OnClickBtn19;
		FGEventListener.Get( btns.FindChild("btn2").gameObject  ).onClick = OnClickBtn20;
	}

	private void OnClickBtn16()
	{
		OnPopupCustom( 16 );
	}

	private void OnClickBtn19()
	{
		OnPopupCustom( 19 );
	}

	private void OnClickBtn20()
	{
		OnPopupCustom( 20 );
	}

	void Start () {
	
	}
	
}
