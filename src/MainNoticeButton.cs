/*
 * Shows a notice count badge and forwards NGUI clicks to onClick. It passes itself so one handler
 * can serve many buttons and read their index.
 */
using UnityEngine;

public class MainNoticeButton : MonoBehaviour {

    UILabel ui_notice_count;

    public int         index   = -1;
    public System.Action<MainNoticeButton> onClick;

    void Awake()
    {
        ui_notice_count = transform.FindChild("notice_count").GetComponent<UILabel>();
    }

    public void SetNotiCount(int noti_count)
    {
        // Zero or negative counts hide the badge instead of showing 0.
        if (noti_count > 0)
        {
            ui_notice_count.gameObject.SetActive(true);
            ui_notice_count.text = string.Format("{0}", noti_count);
        }
        else
        {
            ui_notice_count.gameObject.SetActive(false);
        }
    }

    void OnClick()
    {
        if (onClick == null)
        {
            return ;
        }

        onClick(this);
    }
}
