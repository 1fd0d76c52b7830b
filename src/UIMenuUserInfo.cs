/*
 * Builds one of four user-information screens, chosen by UserInfo_State: a menu of buttons that
 * open the others, a profile with nickname and greeting editing, a paid and free crystal summary,
 * and a play record. Awake fills the chosen screen either from local AppManager and DataManager
 * data or from a server call. For a server call, the callback fills the labels or backs out of the
 * layer on failure. Start shows the screen title. Nickname and greeting changes both check the
 * text with a regular expression, ask for confirmation in a popup, and then send it to the server,
 * restoring or keeping the old value when a step fails.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using System.Text.RegularExpressions;

public class UIMenuUserInfo : UIGNBLayer
{
    public enum UserInfo
    {
        USERINFO,
        PROFILE,
        PURCHASE_INFO,
        BATTLE_RECODE,
    }

    /// <summary>
    /// Picks which branch of Awake and Start runs.
    /// </summary>
    public UserInfo UserInfo_State;

    private Transform trans;
    /// <summary>
    /// Nickname label on the profile screen, refreshed by NickNameInit after a successful rename.
    /// </summary>
    private UILabel nickname;
    /// <summary>
    /// Greeting input on the profile screen. Its value is reset to the stored comment whenever a
    /// change is rejected or fails.
    /// </summary>
    private UIInput greetings;

    void Awake()
    {
        trans = transform;
        switch (UserInfo_State)
        {
            case UserInfo.USERINFO:
                {
                    Transform trans_child = trans.FindChild("btn_group");
                    for(int i = 0; i < trans_child.childCount; i++)
                    {
                        string strBtnName = string.Format("{0:00}", i);
                        // Every child index must have a btn_NN child, because the FindChild result
                        // is used without a check. Child 1 wires btn_01 to OnClickButton01.
                        UIEventTrigger trigger = trans_child.FindChild("btn_" + strBtnName).gameObject.AddComponent<UIEventTrigger>();
                        trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + strBtnName));
                    }
                }
                break;
            case UserInfo.PROFILE:
                {
                    //닉네임변경
                    FGEventListener.Get(trans.FindChild("btn_nickname").gameObject).onClick = NickNameSetting;
                    //인사말 설정
                    Transform greet = trans.FindChild("btn_greetings");
                    // The greeting button only plays a sound here. The text itself is edited
                    // through its UIInput, and Change_greetings handles the new value.
                    FGEventListener.Get(greet.gameObject).onClick = ClickSound;
                    greetings = greet.GetComponent<UIInput>();

                    Transform trans_child = trans.FindChild("unitslot");
                    // Shows the first character of the current battle team. That character may be
                    // null, and the stat block below handles that case.
                    UserCharacter userChar = Singleton<DataManager>.Instance.GetCurrentBattleTeam().GetUserCharacter(0);

                    // The slot prefab is instantiated under the unitslot object and given the
                    // character.
                    GameObject slot = ResourceHelper.LoadPrefab("prefabs/Unit/ui_unit_slot");
                    UIUnitSlot item = NGUITools.AddChild(trans_child.gameObject, slot).GetComponent<UIUnitSlot>();
                    item.SetUserCharacter(userChar, true);

                    nickname = trans_child.FindChild("nickname").GetComponent<UILabel>();
                    nickname.text = string.Format("{0}", Singleton<AppManager>.Instance.userInfo.nickname);
                    UILabel text = trans_child.FindChild("rank").GetComponent<UILabel>();
                    text.text = string.Format("{0}", Singleton<AppManager>.Instance.userInfo.user_level);
                    text = trans_child.FindChild("id").GetComponent<UILabel>();
                    text.text = string.Format("{0}", Singleton<AppManager>.Instance.userInfo.user_oid);

                    text = trans_child.FindChild("greetings").GetComponent<UILabel>();
                    // An unset or empty greeting shows the default system text instead of a blank
                    // label.
                    if ((string)Singleton<AppManager>.Instance.userInfo.todaycomment == null || (string)Singleton<AppManager>.Instance.userInfo.todaycomment == string.Empty)
                        text.text = Singleton<AppManager>.Instance.GetSystemText("comment_default");
                    else
                        text.text = (string)Singleton<AppManager>.Instance.userInfo.todaycomment;

                    if (userChar != null)
                    {
                        // Displayed stats are the base stats plus the level-table bonuses for the
                        // character's level, grade and job. For example, base attack 1200 with a
                        // bonus of 300 shows 1,500. When there is no table row, only the base
                        // value is shown.
                        int attack = userChar.Origin.characterStat.attack;
                        int hp = userChar.Origin.characterStat.hp;
                        int distance = userChar.Origin.characterStat.distance;

                        ExportUnitLevelStat unitLevelData = Singleton<DataManager>.Instance.GetUnitLevelStat(userChar.level, userChar.grade, userChar.job);
                        if (unitLevelData != null)
                        {
                            attack += unitLevelData.attack;
                            hp += unitLevelData.hp;
                            distance += unitLevelData.distance;
                        }

                        text = trans_child.FindChild("attack").GetComponent<UILabel>();
                        text.text = string.Format("{0:N0}", attack);
                        text = trans_child.FindChild("hp").GetComponent<UILabel>();
                        text.text = string.Format("{0:N0}", hp);
                        text = trans_child.FindChild("speed").GetComponent<UILabel>();
                        // Speed is the distance stat shown with an m/s suffix, so 5 becomes 5m/s.
                        text.text = string.Format("{0:N0}m/s", distance);
                    }
                    else
                    {
                        // With no character, every stat label shows a dash.
                        text = trans_child.FindChild("attack").GetComponent<UILabel>();
                        text.text = "-";
                        text = trans_child.FindChild("hp").GetComponent<UILabel>();
                        text.text = "-";
                        text = trans_child.FindChild("speed").GetComponent<UILabel>();
                        text.text = "-";
                    }
                    break;
                }
            case UserInfo.PURCHASE_INFO:
                {
                    ApiManager api = Singleton<ApiManager>.Instance;
                    api.ShowProgress = true;
                    // The crystal balance comes from the server. Any HTTP failure closes this
                    // layer at once, and an API error closes it after the error popup is
                    // dismissed.
                    StartCoroutine(api.ApiGetCrystalLog(result =>
                    {
                        api.ShowProgress = false;
                        if (result.isHttpStatusError)
                        {
                            OnGNBLayerBack();
                            return;
                        }
                        if (result.isApiError)
                        {
                            api.ShowApiErrorPopup(result, popupBase =>
                            {
                                OnGNBLayerBack();
                            });
                            return;
                        }
                        ApiCrystalLog log = result.json["crystal_log_tbl"].ToObject<ApiCrystalLog>();
                        UILabel text = trans.FindChild("value1").GetComponent<UILabel>();
                        text.text = string.Format("{0:N0}", log.RemainGoods);
                        text = trans.FindChild("value2").GetComponent<UILabel>();
                        text.text = string.Format("{0:N0}", log.RemainFreeGoods);
                        text = trans.FindChild("value3").GetComponent<UILabel>();
                        // The total is the sum of both balances, so 300 paid and 50 free shows
                        // 350.
                        text.text = string.Format("{0:N0}", log.RemainFreeGoods + log.RemainGoods);

                    }));

                    // OK is wired right after the request starts, before the response arrives.
                    Transform button_Ok = trans.FindChild("btn_ok");
                    FGEventListener.Get(button_Ok.gameObject).onClick = OnClickBtnOk;
                }
                break;
            case UserInfo.BATTLE_RECODE:
                {
                    Transform trans_child = trans.FindChild("info");
                    ApiManager api = Singleton<ApiManager>.Instance;
                    api.ShowProgress = true;
                    StartCoroutine(api.ApiGetGameRecord(result =>
                    {
                        api.ShowProgress = false;
                        if (result.isHttpStatusError)
                        {
                            OnGNBLayerBack();
                            return;
                        }
                        if (result.isApiError)
                        {
                            api.ShowApiErrorPopup(result, popupBase =>
                            {
                                OnGNBLayerBack();
                            });
                            return;
                        }
                        // Labels are taken in child order under info. The first six children must
                        // be the rank, consecutive-login, total-login, fspoint, gold and
                        // experience labels, in that order.
                        UILabel[] text = new UILabel[trans_child.childCount];
                        for (int i = 0; i < trans_child.childCount; i++)
                        {
                            text[i] = trans_child.GetChild(i).GetComponent<UILabel>();
                        }
                        ApiRecordLog log = result.json["record_log_tbl"].ToObject<ApiRecordLog>();
                        text[0].text = string.Format("{0:N0}", log.user_rank);
                        text[1].text = string.Format("{0:N0}", log.nonstop_login_count);
                        text[2].text = string.Format("{0:N0}", log.total_login_count);
                        text[3].text = string.Format("{0:N0}", log.total_fspoint_amount);
                        text[4].text = string.Format("{0:N0}", log.total_gold_amount);
                        text[5].text = string.Format("{0:N0}", log.user_exp);

                    }));

                    Transform button_Ok = trans.FindChild("btn_ok");
                    FGEventListener.Get(button_Ok.gameObject).onClick = OnClickBtnOk;
                }
                break;
        }
    }

    void Start()
    {
        string str = string.Empty;
        switch (UserInfo_State)
        {
            case UserInfo.BATTLE_RECODE:
                str = Singleton<DataManager>.Instance.GetGameText("text_battle_record");
                break;
            case UserInfo.USERINFO:
                str = Singleton<DataManager>.Instance.GetGameText("text_userinfo");
                break;
            case UserInfo.PROFILE:
                str = Singleton<DataManager>.Instance.GetGameText("text_profile");
                break;
            case UserInfo.PURCHASE_INFO:
                str = Singleton<DataManager>.Instance.GetGameText("text_purchase_information");
                break;
        }
        UIGlobalNavigation.Instance.ShowGNBTitle(str, GNBTitleType.SubTitle);
    }

    //버튼 클릭 시 처리 스크립트
    void OnClickButton00()
    {
        // Each menu button plays the click sound and opens its screen as a new layer: 00 opens the
        // profile, 01 the purchase info and 02 the battle record.
        ClickSound();
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.UserInfo_Profile);
    }
    void OnClickButton01()
    {
        ClickSound();
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.UserInfo_Purchase_Info);
    }
    void OnClickButton02()
    {
        ClickSound();
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.UserInfo_Battle_Record);
    }

    // 인사말 설정
    public void Change_greetings(string _greetings)
    {
        // Acts only when the entered text differs from the stored comment, so submitting the same
        // greeting again does nothing.
        if ((ObscuredString)_greetings != Singleton<AppManager>.Instance.userInfo.todaycomment)
        {
            //정규표현식 "^[^'\";:()/\\-+@<> ] {2,25}$"
            if(!Regex.IsMatch(_greetings,"^[^'\";:()/\\-+@<>]{2,25}$"))
            {
                //인사말 출력 대사가 보이지 않습니다.'"; :() / \ -+ @ <> 등 문자 및 특수문자는 입력이 불가능하며,
                //최 소 2자 이상 입력해주세요.
                string str = Singleton<AppManager>.Instance.GetSystemText("comment_rule_text2");
                // Accepted text is 2 to 25 characters long and contains none of ' " ; : ( ) / - +
                // @ < >. A single character fails, and so does hi@. On failure this toast shows
                // for 2 seconds and the input goes back to the stored comment.
                UIToastMessage.ShowMessage(str, UIToastMessage.AlignMode.Bottom, duration: 2f);
                greetings.value = (string)Singleton<AppManager>.Instance.userInfo.todaycomment;
                return;
            }

            // Confirmation popup. The change is sent only after OK; any other answer restores the
            // input and closes the popup.
            UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
            popup.PopupText = string.Format(Singleton<DataManager>.Instance.GetGameText("text_nickname_change"), _greetings);
            popup.onPopupMessage = popupTextBase =>
            {
                if (popupTextBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    Singleton<ApiManager>.Instance.ShowProgress = true;
                    // The popup stays open, with progress shown, until the server answers. On
                    // either kind of failure the input is restored; on success it keeps the new
                    // text.
                    StartCoroutine(Singleton<ApiManager>.Instance.ApiSetTodayComment(_greetings, result =>
                    {
                        UIPopupBase.Pop(popupTextBase);
                        Singleton<ApiManager>.Instance.ShowProgress = false;

                        if (result.isHttpStatusError)
                        {
                            greetings.value = (string)Singleton<AppManager>.Instance.userInfo.todaycomment;
                            return;
                        }
                        if (result.isApiError)
                        {
                            greetings.value = (string)Singleton<AppManager>.Instance.userInfo.todaycomment;
                            Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, null);
                            return;
                        }
                    }));
                }
                else
                {
                    greetings.value = (string)Singleton<AppManager>.Instance.userInfo.todaycomment;
                    UIPopupBase.Pop(popupTextBase);
                }
            };
        }
    }

    //닉네임 변경
    void NickNameSetting()
    {
        // Reuses the nickname popup: hides its restore button and adds a cancel button. Cancel
        // goes at x -115 and OK at x 115 on the same row, so the two buttons sit side by side.
        ClickSound();
        UIPopupBase popup = UIPopupBase.Push("ui_popup_nickname");
        popup.transform.FindChild("btn_restore").gameObject.SetActive(false);
        GameObject cancelbutton = ResourceHelper.LoadPrefab("prefabs/Common/Button/btn_pop2_no");
        GameObject btn = NGUITools.AddChild(popup.gameObject, cancelbutton);
        btn.transform.localPosition = new Vector3(-115f, -117f, 0f);
        UIEventTrigger triggger = btn.AddComponent<UIEventTrigger>();
        triggger.onClick.Add(new EventDelegate(popup.OnPopupCancel));
        triggger.onClick.Add(new EventDelegate(ClickSound));
        popup.transform.FindChild("btn_ok").transform.localPosition = new Vector3(115f, -117f, 0f);

        UILabel text = btn.transform.GetChild(0).GetComponent<UILabel>();
        text.text = string.Format("{0}", Singleton<DataManager>.Instance.GetGameText("btn_cancel"));
        text = popup.transform.FindChild("text").GetComponent<UILabel>();
        // The value 8 fills the maximum length shown in the rule text, matching the upper bound of
        // the nickname pattern below.
        text.text = string.Format(Singleton<AppManager>.Instance.GetSystemText("nickname_info"), 8);

        // This popup opens with no animation.
        popup.popupTween = UIPopupTween.None;

        popup.onPopupMessage = popupBase =>
        {
            // Cancel closes the entry popup. Any other message is treated as a submit of the typed
            // text in PopupText.
            if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
            {
                UIPopupBase.Pop(popupBase); return;
            }
            string nickName = popupBase.PopupText;
            if (!Regex.IsMatch(nickName, "^[^'\";:()/\\-+@<>\\s]{2,8}$"))
            {
                //닉네임에는 띄워쓰기 를 사 용 할 수 없으며 현재 설정된 ''"; :() / \ -+ @ <> 등 문자는 사 용 이 불가능 합니다.
                string str = Singleton<AppManager>.Instance.GetSystemText("nickname_rule_text2");
                // Names must be 2 to 8 characters long, with no whitespace and none of ' " ; : ( )
                // / - + @ < >. For example, ab cd fails on the space. On failure only a toast
                // shows, and the entry popup stays open for another try.
                UIToastMessage.ShowMessage(str, UIToastMessage.AlignMode.Bottom, duration: 2f);
                return;
            }

            var updataPopup = UIPopupBase.Push("ui_popup_common_OkCancel");
            updataPopup.PopupText = string.Format(Singleton<DataManager>.Instance.GetGameText("text_nickname_change"), nickName);
            updataPopup.onPopupMessage = popupTextBase =>
            {
                if (popupTextBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    // No progress indicator is shown here. The confirmation closes when the server
                    // answers. On any failure the entry popup stays open; only on success are the
                    // labels refreshed and the entry popup closed.
                    StartCoroutine(Singleton<ApiManager>.Instance.ApiSetNickName(nickName, result =>
                    {
                        UIPopupBase.Pop(popupTextBase);
                        if (result.isHttpStatusError)
                            return;
                        if (result.isApiError)
                        {
                            Singleton<ApiManager>.Instance.ShowApiErrorPopup(result, null);
                            return;
                        }
                        NickNameInit();
                        UIPopupBase.Pop(popupBase);

                    }));
                }
                else
                {
                    UIPopupBase.Pop(popupTextBase);
                }
            };
        };
    }

    //닉네임 초기화
    void NickNameInit()
    {
        // Copies the nickname held in userInfo to the profile label and to the navigation bar.
        nickname.text = string.Format("{0}", Singleton<AppManager>.Instance.userInfo.nickname);
        UIGlobalNavigation.Instance.NickName = (string)Singleton<AppManager>.Instance.userInfo.nickname;
    }

    void ClickSound()
    {
        // Button-touch sound shared by the menu buttons, the greeting button and the nickname
        // popup.
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }

    void OnClickBtnOk()
    {
        // Plays the click sound and goes back to the previous layer.
        ClickSound();
        OnGNBLayerBack();
    }
}
