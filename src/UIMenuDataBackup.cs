/*
 * Menu screen with two data-backup buttons: one opens the backup notice in a web view, and the
 * other loads the Menu_Backup layer. Awake binds each button to its handler by name.
 */
using UnityEngine;

public class UIMenuDataBackup : UIGNBLayer
{
    Transform trans;
    #region UIGNBLayer
    void Awake()
    {
        trans = transform;

        string idx;
        Transform btnGroup = trans.FindChild("btn_group");
        // For each index below the child count, looks up btn_00, btn_01 and so on and binds
        // OnClickButtonNN by name. A button works only if a method with the matching name exists.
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
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_databackup", GNBTitleType.SubTitle);
    }
    #endregion

    void OnClickButton00()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        AppManager.WebViewSettting(ApiManager.UrlDatabackup, DataManager.Instance.GetGameText("precautions_short"), "00CCFF", 25);
    }
    void OnClickButton01()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Menu_Backup);
    }
}
