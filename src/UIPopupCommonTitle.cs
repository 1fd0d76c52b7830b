/*
 * A popup whose description label is set as text or by game-text key; with no label, reads return
 * null and writes are ignored.
 */
using UnityEngine;

public class UIPopupCommonTitle : UIPopupBase {

	[SerializeField] UILabel popupDesc;

	public virtual string PopupDesc {
		get {
			if(popupDesc == null) {
				return null;
			}
			return popupDesc.text;
		}
		set {
			if(popupDesc == null) {
				return;
			}
			popupDesc.text = value;
		}
	}
	
	public virtual string PopupDescKey {
		set {
			var text = Singleton<DataManager>.Instance.GetGameText(value);
			if(text != null) {
				PopupDesc = text;
			}
		}
	}
}
