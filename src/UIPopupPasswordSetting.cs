/*
 * Lets the user enter a four-digit number on an on-screen pad and returns it through
 * popupParam.obj when OK is pressed. Every pad button's name, minus its first four characters, is
 * either a digit to append or "back" to delete the last one. PasswordCheck enables OK only at four
 * characters and runs at start and after each press.
 */
using UnityEngine;
using System;

public class UIPopupPasswordSetting : UIPopupBase
{
	UILabel ui_password;
	UISprite btn_ok;
	Transform ui_number_pad;

	protected override void OnAwake()
	{
		var transform = this.transform;

		ui_password = transform.FindChild("ui_password").GetComponent<UILabel>();
		ui_password.text = null;
		
		ui_number_pad = transform.FindChild("ui_number_pad");
		for (int i = 0; i < ui_number_pad.childCount; i++) {
			UIEventListener.Get(ui_number_pad.GetChild(i).gameObject).onClick = OnClickNumberPad;
		}
		
		btn_ok = transform.FindChild("btn_ok").GetComponent<UISprite>();
		FGEventListener.Get(btn_ok.gameObject).onClick = OnClickOk;
		
		FGEventListener.Get(transform.FindChild("btn_cancel").gameObject).onClick = OnClickCancel;
	}

	protected override void OnStart() {
		PasswordCheck();
	}

	// module
	public void SetPasswordNumber(string number) {
		int n;
		if (int.TryParse(number, out n)) {
			ui_password.text = number;
		}
	}

	void OnClickNumberPad(GameObject go) {

		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		// The button name is a four-character prefix followed by a digit or "back".
		string num_str = go.name.Substring(4);
		int text_len = ui_password.text.Length;

		if (num_str.Equals("back")) {
			if (text_len > 0) {
				ui_password.text = ui_password.text.Substring(0, text_len - 1);
			}
		} else {
			// Entry stops at four characters.
			if (text_len < 4) {
				ui_password.text += num_str;
			}
		}

		PasswordCheck();
	}

	void PasswordCheck() {
		bool is_passable = ui_password.text.Length >= 4;

		if (is_passable) {
			btn_ok.color = Color.white;
			btn_ok.GetComponent<BoxCollider2D>().enabled = true;
		} else {
			btn_ok.color = Color.grey;
			btn_ok.GetComponent<BoxCollider2D>().enabled = false;
		}
	}

	void OnClickCancel() {
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		OnPopupCancel();
	}

	void OnClickOk() {
		FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

		popupParam.obj = ui_password.text;
		OnPopupOk();
	}
}
