/*
 * Relays a UI event to a popup, found among the parents at Start if none is assigned. It calls
 * OnMessageParam with the stored message, integer and object, and does nothing when there is no
 * popup.
 */
using UnityEngine;

public class PopupCustomEvent : MonoBehaviour
{
    public UIPopupBase popupBase;
	public int param;
	public object obj;
    public UIPopupMsg msg = UIPopupMsg.Custom;

    void Start()
    {
        if (popupBase == null)
        {
            popupBase = GetComponentInParent<UIPopupBase>();
        }
    }

    public void OnPopupCustomEvent()
    {
        if (popupBase == null)
        {
            return;
        }

        popupBase.OnMessageParam(msg, param, obj);
    }
}
