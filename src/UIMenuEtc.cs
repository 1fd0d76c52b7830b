/*
 * Miscellaneous menu screen. Four buttons open web views of ApiManager URLs, each titled with a
 * game text, and a fifth logs out and returns to the Logo scene. Buttons are bound to their
 * handlers by name in Awake, as in UIMenuDataBackup.
 */
using UnityEngine;

public class UIMenuEtc : UIGNBLayer
{
    Transform trans;
    #region UIGNBLayer
    void Awake()
    {
        trans = transform;

        string idx;
        Transform btnGroup = trans.FindChild("btn_group");
        // Index i is formatted with two digits, so with five children the loop binds btn_00
        // through btn_04 to OnClickButton00 through OnClickButton04. An index with no matching
        // button is skipped.
        for (int i = 0; i < btnGroup.childCount; i++)
        {
            idx = string.Format("{0:00}", i);
            Transform current = btnGroup.FindChild("btn_" + idx);
            if (current != null)
            {
                UIEventTrigger trigger;
                trigger = current.gameObject.AddComponent<UIEventTrigger>();
                trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + idx));
            }
        }
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_etc", GNBTitleType.SubTitle);
    }
    #endregion

    void OnClickButton00()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        AppManager.WebViewSettting(ApiManager.UrlAgreement, DataManager.Instance.GetGameText("terms_of_use"), "00CCFF", 25);
    }
    void OnClickButton01()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        AppManager.WebViewSettting(ApiManager.UrlPrivacy, DataManager.Instance.GetGameText("personal_law"), "00CCFF", 25);
    }
    void OnClickButton02()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        AppManager.WebViewSettting(ApiManager.UrlCommercial, DataManager.Instance.GetGameText("shop_business_law"), "00CCFF", 25);
    }
    void OnClickButton03()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        AppManager.WebViewSettting(ApiManager.UrlSettlement, DataManager.Instance.GetGameText("shop_payment_law"), "00CCFF", 25);
    }
    /// <summary>
    /// Logout path: sounds are stopped and the user is logged out before the Logo scene is loaded,
    /// which replaces the current scene.
    /// </summary>
    void OnClickButton04()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        FGSoundManager.Instance.StopAll();
        AppManager.Instance.UserLogout();

        Application.LoadLevel(SceneMode.Logo.ToString());
    }
}
