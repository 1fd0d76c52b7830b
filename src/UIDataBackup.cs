/*
 * Runs the data-backup screen. On start it asks the user to confirm with a yes/no popup, and on
 * confirmation it hands off to a native Google account sign-in. The sign-in result comes back
 * later through OnNativeMessage, which is registered in Awake and removed in OnDestroy. That
 * method sends the account ID to the backup API and, on success, shows a completion popup through
 * DataBackup. Cancel, sign-in failure, request errors and closing the completion popup each leave
 * the screen through OnGNBLayerBack.
 */
using UnityEngine;

public class UIDataBackup : UIGNBLayer
{
    Transform trans;
    DataManager datamanager;

    #region UIGNBLayer
    void Awake()
    {
        trans = transform;
        datamanager = DataManager.Instance;
        // Paired with RemoveEventListener in OnDestroy, so this layer receives native messages
        // only while it exists.
        NativeManager.Instance.AddEventListener(OnNativeMessage);
    }
    public override UIGNBLayer OnGNBLayerBack()
    {
        return base.OnGNBLayerBack();
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_databackup", GNBTitleType.SubTitle);

        // The OK/Cancel popup's button labels are replaced with the yes/no texts before the title
        // and body keys are set.
        UIPopupBase popup = UIPopupBase.Push(("ui_popup_OkCancel"));
        popup.transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = datamanager.GetGameText("btn_yes");
        popup.transform.FindChild("btn_cancel/Label").GetComponent<UILabel>().text = datamanager.GetGameText("btn_no");

        popup.PopupTitleKey = "text_databackup";
        popup.PopupTextKey = "text_databackup_popup";

        popup.onPopupMessage = (popupBase) =>
        {
            // Only Ok and Cancel are handled here. The popup is popped for any message, so any
            // other message closes it and leaves the screen open.
            if (popup.popupParam.msg == UIPopupMsg.Ok)
            {
                // Native 에서 구글 엑티비티로 넘어가면서 백그라운드로 갈 수 있다. 일시정지 , 재개 호출을 막는다.
                AppManager.Instance.allowResume = false;
                // The progress indicator turned on here stays on until OnNativeMessage clears it,
                // either after the backup request returns or when sign-in fails.
                ApiManager.Instance.ShowProgress = true;
                NativeManager.Instance.CallGoogleAcountLogin();
                // 이후에 Native interaction 에서 처리
            }
            else if (popup.popupParam.msg == UIPopupMsg.Cancel)
            {
                OnGNBLayerBack();
            }
            UIPopupBase.Pop(popupBase);
        };
    }

    public void OnDestroy()
    {
        NativeManager.Instance.RemoveEventListener(OnNativeMessage);
    }


    /// <summary>
    /// Shows the completion popup with the user's oid and the account string from sign-in. Ok also
    /// reports the menu button event and runs the Google achievement handling. Any message then
    /// leaves the screen.
    /// </summary>
    void DataBackup(string accountName)
    {
        UIPopupBase popup = UIPopupBase.Push(("ui_popup_databackup"));
        popup.PopupTitleKey = "databackup_complete";
        popup.PopupTextKey = "text_databackup_complete1";
        popup.transform.FindChild("id").GetComponent<UILabel>().text = AppManager.Instance.userInfo.user_oid.ToString();
        popup.transform.FindChild("google_email").GetComponent<UILabel>().text = accountName;
        popup.transform.FindChild("ui_bottom_text").GetComponent<UILabel>().text = datamanager.GetGameText("text_databackup_complete2");

        popup.onPopupMessage = (popupBase) =>
        {
            if (popup.popupParam.msg == UIPopupMsg.Ok)
            {
                AppManager.OnEventButtonUI(ButtonEvent.MENU_DATABACKUP.ToString());
                AppManager.Instance.GoogleAchieveHandle();
            }
            OnGNBLayerBack();
            UIPopupBase.Pop(popupBase);
        };
    }

    // Natvie Message Dispather
    public void OnNativeMessage(NativeMessage messageParam)
    {
        // Native messages of any other type are ignored.
        if (messageParam.type == NativeMessageType.GoogleAcountSign)
        {
            // Restores the flag cleared in Start's OK branch once control is back from the native
            // side, whether sign-in succeeded or not.
            AppManager.Instance.allowResume = true;
            if (messageParam.IsSuccess)
            {
                // The account ID is read back from the native side after sign-in. It is used both
                // for the backup request and as the text of the completion popup's google_email
                // label.
                string account_id = NativeManager.Instance.CallGoogleAccountID();
                StartCoroutine(ApiManager.Instance.ApiAccountBackup(account_id, result =>
                                                                                 {
                                                                                     ApiManager.Instance.ShowProgress = false;
                                                                                     // An HTTP-level failure leaves the screen without a
                                                                                     // popup. An API error shows the error popup first
                                                                                     // and leaves when it closes. Only a success result
                                                                                     // reaches the completion popup.
                                                                                     if (result.isHttpStatusError == true)
                                                                                     {
                                                                                         OnGNBLayerBack();
                                                                                         return;
                                                                                     }
                                                                                     if (result.isApiError == true)
                                                                                     {
                                                                                         ApiManager.Instance.ShowApiErrorPopup(result, (popupBase) =>
                                                                                                                                              {
                                                                                                                                                  OnGNBLayerBack();
                                                                                                                                              });
                                                                                         return;
                                                                                     }
                                                                                     if (result.isSuccess)
                                                                                     {
                                                                                         DataBackup(account_id);
                                                                                     }

                                                                                 }));
            }
            else
            {
                // Sign-in failure clears the progress indicator set in Start and shows a
                // login-failed message; closing that message leaves the screen.
                ApiManager.Instance.ShowProgress = false;
                var popupBase = UIPopupBase.Push("ui_popup_simplemessage");
                popupBase.PopupText = DataManager.Instance.GetGameText("text_login_failed");
                popupBase.onPopupMessage = msgBase =>
                {
                    OnGNBLayerBack();
                    UIPopupBase.Pop(msgBase);
                };
            }
        }
    }

    #endregion
}
