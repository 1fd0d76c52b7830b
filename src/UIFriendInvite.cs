/*
 * Runs one of several friend-invite screens chosen by Invite_State. Awake wires the children by
 * that value, so it must already be set when Awake runs. Default binds numbered buttons to LINE
 * sharing and to the SMS and email layers, and shows an event banner from
 * AppManager.bannerFriendList. SMS and EMAIL bind send and add buttons and register
 * OnNativeMessage with NativeManager. Picked contacts arrive as "name/contact" and join
 * ContactsList unless the name is already present, and the reuse grid is rebuilt from that list
 * after each add or delete. Sending joins every contact with semicolons into one native SMS or
 * email call.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using System.Linq;

public class UIFriendInvite : UIGNBLayer
{
    Transform trans;

    /// <summary>
    /// LINE and FACEBOOK get a title in Start but have no case in Awake, so nothing is wired for
    /// them.
    /// </summary>
    public enum Invite
    {
        Default,
        LINE,
        FACEBOOK,
        SMS,
        EMAIL
    }
    public Invite Invite_State;

    #region SMS / EMail Contact Data
    /// <summary>
    /// One picked contact. Contact holds a phone number for SMS or an address for email.
    /// </summary>
    class ContactInfo
    {
        public string Name;
        public string Contact;
    }

    /// <summary>
    /// Names act as a key: OnNativeMessage refuses a second contact with an existing name, and
    /// DeleteContants removes by name.
    /// </summary>
    List<ContactInfo> ContactsList = new List<ContactInfo>();

    UIGridReuse gridReuse;

    GameObject ui_contants;

    // Default Invite Event Banner.
    UITexture ui_event_banner;
    #endregion

    void Awake()
    {
        trans = transform;

        switch (Invite_State)
        {
            case Invite.Default:
                Transform tf = trans.FindChild("btn_group");
                string number;
                // btn_00 is bound to OnClickButton00 (LINE), btn_01 to the SMS layer and btn_02 to
                // the email layer.
                for (int ii = 0; ii < tf.childCount; ii++)
                {
                    number = string.Format("{0:00}", ii);
                    UIEventTrigger ets = tf.FindChild("btn_" + number).gameObject.AddComponent<UIEventTrigger>();
                    ets.onClick.Add(new EventDelegate(this, "OnClickButton" + number));
                }

                // Default Invite Event Banner.
                ui_event_banner = trans.FindChild("ui_event_banner").GetComponent<UITexture>();
                // The click listener is set even when the banner ends up hidden.
                FGEventListener.Get(ui_event_banner.gameObject).onClick = OnClickEventBanner;
                {
                    AppManager appMgr = AppManager.Instance;
                    // Entry 0 supplies the banner image. OnClickEventBanner acts on entry 1, so
                    // clicking does something only when a second entry exists.
                    if (appMgr.bannerFriendList.Count == 0)
                    {
                        ui_event_banner.gameObject.SetActive(false);
                    }
                    else
                    {
                        ApiBannerData apiData = appMgr.bannerFriendList[0];
                        if (apiData != null)
                        {
                            // Set active.
                            ui_event_banner.gameObject.SetActive(true);

                            // Load texture.
                            appMgr.LoadFromCacheOrDownload(apiData.resource_url, _www =>
                                {
                                    // A failed download leaves the texture unset, but the banner
                                    // stays active.
                                    if (string.IsNullOrEmpty(_www.error))
                                    {
                                        ui_event_banner.mainTexture = _www.texture;
                                    }
                                });
                        }
                        else
                        {
                            ui_event_banner.gameObject.SetActive(false);
                        }
                    }
                }
                break;

            case Invite.SMS:
                gridReuse = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

                ui_contants = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_contants");

                UIEventTrigger ets1 = trans.FindChild("btn_send").gameObject.AddComponent<UIEventTrigger>();
                ets1.onClick.Add(new EventDelegate(SendSMS));

                ets1 = trans.FindChild("btn_add").gameObject.AddComponent<UIEventTrigger>();
                ets1.onClick.Add(new EventDelegate(GetPhoneNumber));

                // Paired with RemoveEventListener in OnDestroy so the listener does not outlive
                // this layer.
                NativeManager.Instance.AddEventListener(OnNativeMessage);
                break;

            case Invite.EMAIL:
                gridReuse = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();

                ui_contants = ResourceHelper.LoadPrefab("prefabs/GNBSingle/ui_contants");

                UIEventTrigger ets2 = trans.FindChild("btn_send").gameObject.AddComponent<UIEventTrigger>();
                ets2.onClick.Add(new EventDelegate(SendEmail));

                ets2 = trans.FindChild("btn_add").gameObject.AddComponent<UIEventTrigger>();
                ets2.onClick.Add(new EventDelegate(GetContactEmail));

                NativeManager.Instance.AddEventListener(OnNativeMessage);
                break;
        }
    }

    void Start()
    {
        string title_text = string.Empty;

        // Each channel's title is its name followed by the shared select_from text.
        switch (Invite_State)
        {
            case Invite.Default:    title_text = Singleton<DataManager>.Instance.GetGameText("select_invite");                     break;
            case Invite.SMS:        title_text = string.Format("SMS{0}", Singleton<DataManager>.Instance.GetGameText("select_from")); break;
            case Invite.EMAIL:      title_text = string.Format("EMAIL{0}", Singleton<DataManager>.Instance.GetGameText("select_from"));      break;
            case Invite.LINE:       title_text = string.Format("LINE{0}", Singleton<DataManager>.Instance.GetGameText("select_from"));       break;
            case Invite.FACEBOOK:   title_text = string.Format("FACEBOOK{0}", Singleton<DataManager>.Instance.GetGameText("select_from"));   break;
        }

        UIGlobalNavigation.Instance.ShowGNBTitle(title_text, GNBTitleType.SubTitle);
    }

    void OnDestroy()
    {
        NativeManager nativeMgr = NativeManager.Instance;
        // Skips removal when no NativeManager instance exists, as Default screens never registered
        // one.
        if (nativeMgr != null)
        {
            NativeManager.Instance.RemoveEventListener(OnNativeMessage);
        }
    }

    void LoadContantsList()
    {
        // Rebuilds the whole grid from the current list, so the rows always mirror ContactsList
        // after a change.
        gridReuse.InitGrid(ContactsList.Count, OnMakeReuseCellUnitSlot);
    }

    GameObject OnMakeReuseCellUnitSlot(GameObject reuseCell, int index)
    {
        if (reuseCell == null)
        {
            reuseCell = Instantiate(ui_contants) as GameObject;
            // 이름 일정하게 바꾸삼.
            reuseCell.name = "ui_contants";
        }

        var del_btn = reuseCell.transform.FindChild("btn_del");
        // Assigning with = replaces any earlier handler, so a recycled cell never fires the delete
        // twice.
        UIEventListener.Get(del_btn.gameObject).onClick = DeleteContants;

        var con_name = reuseCell.transform.FindChild("name");
        // The phonenumber label also shows email addresses on the email screen.
        var con_num = reuseCell.transform.FindChild("phonenumber");

        var name = con_name.GetComponent<UILabel>();
        name.text = ContactsList[index].Name;

        name = con_num.GetComponent<UILabel>();
        name.text = ContactsList[index].Contact;

        return reuseCell;
    }

    void DeleteContants(GameObject obj)
    {
        ClickSound();

        // The delete button's parent is the cell. The contact is then found through the name label
        // that cell shows.
        var _transform = obj.transform.parent;

        string contantName = _transform.FindChild("name").GetComponent<UILabel>().text;
        for (int ii = 0; ii < ContactsList.Count; ii++)
        {
            // Name matches can hit at most one entry, because duplicate names are never added.
            if (ContactsList[ii].Name == contantName)
            {
                ContactsList.Remove(ContactsList[ii]);
            }
        }
        LoadContantsList();

        // The popup confirming the cancel closes itself when its message callback fires.
        var popupBase = UIPopupBase.Push("ui_popup_simplemessage");
        popupBase.PopupText = Singleton<DataManager>.Instance.GetGameText("text_friend_cancel");
        popupBase.onPopupMessage = delegate(UIPopupBase popup)
        {
            UIPopupBase.Pop(popup);
        };
    }

    void GetPhoneNumber()
    {
        ClickSound();

        NativeManager.Instance.CallPhoneNumber();
    }

    void GetContactEmail()
    {
        ClickSound();

        NativeManager.Instance.CallContactEmail();
    }
    
    void SendSMS()
    {
        ClickSound();

        string sendSMS = string.Empty;
		StringBuilder strBld = new StringBuilder();
        // With an empty list nothing is sent and no message is shown.
        if (ContactsList.Count > 0)
        {
            for (int ii = 0; ii < ContactsList.Count; ii++)
            {
                if (ii > 0) strBld.Append(";");
				// Dashes are stripped and numbers are joined by semicolons. "010-1234-5678" and
				// "010-9876-5432" become "01012345678;01098765432".
				strBld.Append(ContactsList[ii].Contact.Replace("-", string.Empty));
            }

            sendSMS = strBld.ToString();

            NativeManager.Instance.CallSendSMS(sendSMS, ApiManager.GetFriendInviteMessage("SMS"));
        }

    }

    void SendEmail()
    {
        ClickSound();

        string sendEmail = string.Empty;
        StringBuilder strBld = new StringBuilder();
        if (ContactsList.Count > 0)
        {
            for (int ii = 0; ii < ContactsList.Count; ii++)
            {
                if (ii > 0) strBld.Append(";");
				strBld.Append(ContactsList[ii].Contact);
            }

            sendEmail = strBld.ToString();

            NativeManager.Instance.CallSendEmail(sendEmail, ApiManager.GetFriendInviteMessage("Email"));
        }

    }

    void OnClickButton00()
    {
        ClickSound();

        // EscapeURL encodes the invite message so spaces and symbols survive inside the query
        // string.
        string LineUrl = "http://line.me/R/msg/text/?" + WWW.EscapeURL(ApiManager.GetFriendInviteMessage("Line"));

        AppManager.OpenURL(LineUrl);
    }

    void OnClickButton01()
    {
        ClickSound();

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.SMS_Invite);
    }

    void OnClickButton02()
    {
        ClickSound();

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Email_Invite);
    }

    void ClickSound()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }

    public void OnNativeMessage(NativeMessage messageParam)
    {
        if (messageParam.type == NativeMessageType.InviteEmail)     // Email
        {
            // The data is split on '/'. Part 0 is used as the name and part 1 as the address.
            string[] contant = messageParam.data.Split('/');

            ContactInfo info = new ContactInfo();
            info.Name = contant[0];

            // A contact whose name is already listed is dropped, not updated.
            if (ContactsList.Where(a => a.Name == contant[0]).SingleOrDefault() == null)
            {
                info.Contact = contant[1];

                ContactsList.Add(info);

                LoadContantsList();
            }
        }
        else if (messageParam.type == NativeMessageType.InvitePhoneNumber)  // SMS
        {
            string[] contant = messageParam.data.Split('/');

            ContactInfo info = new ContactInfo();
            info.Name = contant[0];

            if (ContactsList.Where(a => a.Name == contant[0]).SingleOrDefault() == null)
            {
                string sendNumber = contant[1].Replace("-", string.Empty);
                // Digits are regrouped for display. 11 digits such as "01012345678" become
                // "010-1234-5678", and 10 digits such as "0212345678" become "021-234-5678". Other
                // lengths keep the bare digits.
                if (sendNumber.Length == 11)
                {
                    info.Contact = sendNumber.Substring(0, 3) + "-" + sendNumber.Substring(3, 4) + "-" + sendNumber.Substring(7, 4);
                }
                else if (sendNumber.Length == 10)
                {
                    info.Contact = sendNumber.Substring(0, 3) + "-" + sendNumber.Substring(3, 3) + "-" + sendNumber.Substring(6, 4);
                }
                else
                {
                    info.Contact = sendNumber;
                }

                ContactsList.Add(info);

                LoadContantsList();
            }
        }
        else if (messageParam.type == NativeMessageType.LayerBackAction)
        {
            // The native back action closes this layer the same way the navigation back does.
            OnGNBLayerBack();
        }
    }

    void OnClickEventBanner()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        AppManager appMgr = AppManager.Instance;
        // Requires at least two banners, because the action comes from entry 1, not from the
        // displayed entry 0.
        if (appMgr.bannerFriendList != null  &&
            appMgr.bannerFriendList.Count > 1)
        {
            ApiBannerData apiData = appMgr.bannerFriendList[1];
            AppManager.BannerActionHandle(apiData.type_id, apiData.action_uri);
        }
    }
}
