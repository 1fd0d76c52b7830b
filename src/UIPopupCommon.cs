/*
 * A generic popup with a red and a yellow button whose layout follows the requested button type.
 * OnAwake gives the center child to the base class, and Push loads the common prefab and sets it
 * to single-button mode.
 */
using UnityEngine;

public class UIPopupCommon : UIPopupBase {

	protected override void OnAwake ()
	{
		Center = transform.FindChild("center").gameObject;
	}

	/// <summary>
	/// Ok hides red and centres yellow at x 0, while OkCancel shows both at x -105 and 105. Each
	/// button keeps its y, and other types change nothing.
	/// </summary>
	public override void SetButtonType (UIPopupButtonType type)
	{
		var red = gameObject.transform.FindChild("btn_pop_red");
		var yellow = gameObject.transform.FindChild("btn_pop_yellow");
		
		switch (type) {
		case UIPopupButtonType.Ok:
			red.gameObject.SetActive(false);
			yellow.gameObject.SetActive(true);		
			yellow.transform.localPosition = new Vector3(0, yellow.transform.localPosition.y, 0);
			break;
			
		case UIPopupButtonType.OkCancel:
			red.gameObject.SetActive(true);
			yellow.gameObject.SetActive(true);
			red.transform.localPosition = new Vector3(-105, red.transform.localPosition.y, 0);
			yellow.transform.localPosition = new Vector3(105, yellow.transform.localPosition.y, 0);
			break;
		}		
	}

	public static UIPopupBase Push()
	{
		string prefab_name = "ui_popup_common";
		UIPopupBase popup = UIPopupBase.Push(prefab_name);
		popup.SetButtonType(UIPopupButtonType.Ok);

		return popup;
	}

	public override void OnPopupOk ()
	{
		base.OnPopupOk ();
	}
	
	public override void OnPopupCancel ()
	{
		base.OnPopupCancel ();
	}
}
