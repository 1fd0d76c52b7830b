/*
 * Shows a unit before and after a change side by side and closes with ok or cancel from its two
 * buttons.
 */
using UnityEngine;

public class UIPopupUnitCompare : UIPopupBase
{
	private	UIUnitInfo	unit_prev;
	private	UIUnitInfo	unit_after;

	protected override void OnAwake()
	{
		Transform transform = this.transform;

		unit_prev	= transform.FindChild( "ui_unit_info_violet" ).GetComponent<UIUnitInfo>();
		unit_after	= transform.FindChild( "ui_unit_info_blue" ).GetComponent<UIUnitInfo>();

		FGEventListener.Get( transform.FindChild( "btn_cancel" ).gameObject ).onClick	= OnClickCancel;
		FGEventListener.Get( transform.FindChild( "btn_ok" ).gameObject ).onClick		= OnClickOk;
	}

	/// <summary>
	/// Call only after OnAwake has found both panels; prev goes to the violet panel and after to
	/// the blue one.
	/// </summary>
	public void SetUnitInfo( UserCharacter prev,UserCharacter after )
	{
		unit_prev.userCharacter		= prev;
		unit_after.userCharacter	= after;
	}

	// Event.
	private void OnClickCancel()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );
		OnPopupCancel();
	}

	private void OnClickOk()
	{
		Singleton<FGSoundManager>.Instance.PlayEFT( FGSoundDefine.UI_BUTTONTOUCH, 1f );
		OnPopupOk();
	}
}
