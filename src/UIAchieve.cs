/*
 * Shows the player's current achievements as a scrolling list with a daily tab and a weekly tab,
 * filling recycled grid cells from AppManager's achieveDataList or achieveWeeklyDataList through
 * two cell callbacks handed to UIGridReuse.InitGrid. CHECK_WEEKLY is the one piece of state shared
 * by the tab handler, the list loader and the popups, and a tab switch, a successful promotion
 * report and a successful reward claim all end in LoadSelectAchieveList, which also refreshes the
 * completed-count badges. Tapping a cell clears its saved new flag and opens the achievement
 * popup. Confirming it either claims the reward through ApiManager or runs the achievement's
 * banner action, also reporting Http and UIButton actions to the server. Awake must run before
 * Start, because Start and every handler use the children, prefab and button it looks up.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class UIAchieve : UIGNBLayer
{
    /// <summary>
    /// Cached in Awake from the AppManager singleton; the loader, the badges, the period label and
    /// the weekly date check use this field, while the cell callbacks and tap handlers reach the
    /// lists through Singleton&lt;AppManager&gt;.Instance.
    /// </summary>
    AppManager appManager;

    private GameObject btn_change;
    private GameObject achieveItem;

    private Transform trans;
    private Transform trans_guide;
    private UILabel ui_guide_text;
    private UILabel ui_complete_noti;
    private UILabel ui_weekly_complete_noti;
    private UIGridReuse gridContents;
    /// <summary>
    /// Index 0 belongs to the daily tab and index 1 to the weekly tab, matching BtnsLabel;
    /// OnClickListType hides the icon of whichever tab is not selected by setting its alpha to 0.
    /// </summary>
    private UISprite[] BtnsIcon = new UISprite[2];
    private UILabel[] BtnsLabel = new UILabel[2];

    /// <summary>
    /// Chooses which list LoadSelectAchieveList shows and is handed to the popup; it starts false,
    /// so the daily list is shown first, and OnClickListType is the only code here that changes it.
    /// </summary>
    private bool CHECK_WEEKLY = false; // true == Weekly Achieve Button Checked

    void Awake()
    {
        appManager = Singleton<AppManager>.Instance;
        trans = transform;

        // Every lookup below uses a fixed child path, so the layer's hierarchy must contain these
        // nodes; the badges and tab icons are found under the tab labels, not under the layer
        // itself.
        BtnsLabel[0] = trans.FindChild("ui_btn/unfinished").GetComponent<UILabel>();
        BtnsLabel[1] = trans.FindChild("ui_btn/finished").GetComponent<UILabel>();

        BtnsIcon[0] = BtnsLabel[0].transform.FindChild("btn_unfinished").GetComponent<UISprite>();
        BtnsIcon[1] = BtnsLabel[1].transform.FindChild("btn_finished").GetComponent<UISprite>();

        ui_complete_noti = BtnsLabel[0].transform.FindChild("noti_count").GetComponent<UILabel>();
        ui_weekly_complete_noti = BtnsLabel[1].transform.FindChild("noti_count").GetComponent<UILabel>();

        // Both tabs share one handler, which tells them apart by comparing the clicked object with
        // BtnsLabel[0].
        UIEventListener.Get(BtnsLabel[0].gameObject).onClick = OnClickListType;
        UIEventListener.Get(BtnsLabel[1].gameObject).onClick = OnClickListType;

        gridContents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
        // The same cell prefab serves both lists; the cell callbacks only instantiate it when the
        // grid has no cell to recycle.
        achieveItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/achieveItem");

        trans_guide = trans.FindChild("ui_guide/ui_guide_text");
        ui_guide_text = trans_guide.GetComponent<UILabel>();

        btn_change = trans.FindChild("btn_change").gameObject;
        // The switch button's label comes from the game text table by key, and its click leads to
        // the completed-achievements layer.
        btn_change.GetComponentInChildren<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("text_weekly_cleared");
        btn_change.GetComponent<UISprite>().spriteName = "btn_get_non";
        FGEventListener.Get(btn_change).onClick = OnClickChageBtn;

        UILabel period = trans.FindChild("period").GetComponent<UILabel>();
        // Shows the achievement period as month/day of AchieveBeginTime and AchieveEndTime, with
        // no year and no zero padding.
        period.text = string.Format("{0}/{1} ~ {2}/{3}", appManager.AchieveBeginTime.Month, appManager.AchieveBeginTime.Day
            , appManager.AchieveEndTime.Month, appManager.AchieveEndTime.Day);
    }

    void Start()
    {

        // Shows the title by text key in the navigation bar, passing btn_change and an x offset of
        // -90 along with it.
        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_achieve", GNBTitleType.SubTitle, btn_change.transform, new Vector3(-90.0f, 0f));
        // Load Data
        LoadSelectAchieveList();

        // The guide text only starts moving after the three second pause built into
        // TweenGuideText.
        StartCoroutine(TweenGuideText());
    }

    // Load Daily or Weekly Achieve
    void LoadSelectAchieveList()
    {
        // Badges are refreshed on every reload, so they follow tab switches, reported promotions
        // and claimed rewards.
        SetNotiCount();
        int totalItemCount;

        // InitGrid receives the selected list's count and the matching cell callback; the callback
        // then indexes that same list with the index the grid passes, so the count and the list
        // must come from the same tab.
        if (CHECK_WEEKLY)
        {
            totalItemCount = appManager.achieveWeeklyDataList.Count;
            gridContents.InitGrid(totalItemCount, OnMakeReuseCellAchieveWeekly);
        }
        else
        {
            totalItemCount = appManager.achieveDataList.Count;
            gridContents.InitGrid(totalItemCount, OnMakeReuseCellAchieve);
        }
    }

    /// <summary>
    /// Each badge shows a success count from AppManager and is hidden when the formatted count is
    /// "0", so a tab with nothing complete shows no badge.
    /// </summary>
    void SetNotiCount()
    {
        ui_complete_noti.text = appManager.AmountAchieveSuccess().ToString();
        ui_weekly_complete_noti.text = appManager.AmountAchieveWeeklySuccess().ToString();

        // Only count displays
        if (ui_complete_noti.text == "0")
        {
            ui_complete_noti.gameObject.SetActive(false);
        }
        else
        {
            ui_complete_noti.gameObject.SetActive(true);
        }

        if (ui_weekly_complete_noti.text == "0")
        {
            ui_weekly_complete_noti.gameObject.SetActive(false);
        }
        else
        {
            ui_weekly_complete_noti.gameObject.SetActive(true);
        }

    }
    // Daily Achievement ReuseGrid
    GameObject OnMakeReuseCellAchieve(GameObject reuseCell, int index)
    {
        // Called by UIGridReuse for each row it shows; a null reuseCell means no recycled cell is
        // available, so one is made from the prefab. A recycled cell keeps whatever its previous
        // row left, which is why both branches below set every sprite, child and label rather than
        // only the ones that differ.
        if (reuseCell == null)
        {
            reuseCell = (GameObject)Instantiate(achieveItem);
        }
        // The row index maps straight into achieveDataList, whose order changes when a reported
        // promotion re-sorts it. The new badge is shown when AchievementDicList holds true for
        // this achievement_oid.
        ApiAchieveData data = Singleton<AppManager>.Instance.achieveDataList[index];

        /*Set New flag*/reuseCell.transform.Find("new").gameObject.SetActive(Singleton<DataManager>.Instance.AchievementDicList[data.achievement_oid]);

        // Is the achievement completed?
        Transform fin = reuseCell.transform.Find("fin");
        // Completed rows get the lit complete icon with its first child shown and the dark slot;
        // other rows get the unlit icon, the child hidden and the common slot.
        if (data.is_achieve == true)
        {
            fin.GetChild(0).gameObject.SetActive(true);
            fin.GetComponent<UISprite>().spriteName = "icon_complete_on";
            reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";
        }
        else
        {
            fin.GetComponent<UISprite>().spriteName = "icon_complete_off";
            fin.GetChild(0).gameObject.SetActive(false);
            reuseCell.GetComponent<UISprite>().spriteName = "slot_common";
        }

        // Achieve title & subject
        UILabel subject = reuseCell.transform.Find("title").GetComponent<UILabel>();
        subject.text = data.subject;

        // Reward
        RewardSetting(data.reward[0].Reward, data.reward[0].Count, reuseCell.transform.Find("reward").gameObject);

        // Cumulative achievement amount
        subject = reuseCell.transform.Find("count").GetComponent<UILabel>();
        // A counter appears only for goals above 1: achieve_value 3 with achieve_goal 10 shows
        // 3/10, while a goal of 1 clears the label.
        if (data.achieve_goal > 1)
        {
            subject.text = string.Format("{0}/{1}", data.achieve_value, data.achieve_goal);
        }
        else
        {
            subject.text = null;
        }

        // Dispatch on touch events
        UIEventListener.Get(reuseCell).onClick = OnClickListItem;

        // The click handler is assigned with = on every bind, so a recycled cell ends up with
        // exactly this handler rather than an extra one.
        return reuseCell;
    }

    // Weekly Achievement ReuseGrid
    GameObject OnMakeReuseCellAchieveWeekly(GameObject reuseCell, int index)
    {
        // Works like the daily callback against achieveWeeklyDataList, differing in the new-flag
        // key, the reward fields, the unreceived marker and the click handler.
        if (reuseCell == null)
        {
            reuseCell = (GameObject)Instantiate(achieveItem);
        }
        // The weekly new flag is keyed by achievement_oid and achv_weekly_idx joined as text, so
        // oid 12 with index 3 gives the key "123".
        ApiAchieveWeeklyData data = Singleton<AppManager>.Instance.achieveWeeklyDataList[index];

        /*Set New flag*/reuseCell.transform.Find("new").gameObject.SetActive(Singleton<DataManager>.Instance.AchievementWeeklyDicList[string.Format("{0}{1}", data.achievement_oid, data.achv_weekly_idx)]);

        // Is the achievement completed?
        Transform fin = reuseCell.transform.Find("fin");
        if (data.is_achieve == true)
        {
            fin.GetChild(0).gameObject.SetActive(true);
            fin.GetComponent<UISprite>().spriteName = "icon_complete_on";
            reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";
        }
        else
        {
            fin.GetComponent<UISprite>().spriteName = "icon_complete_off";
            fin.GetChild(0).gameObject.SetActive(false);
            reuseCell.GetComponent<UISprite>().spriteName = "slot_common";
        }

        // Achieve title & subject
        UILabel subject = reuseCell.transform.Find("title").GetComponent<UILabel>();
        subject.text = data.subject;

        // Reward
        RewardSetting(data.reward, data.reward_value, reuseCell.transform.Find("reward").gameObject);

        // Cumulative achievement amount
        subject = reuseCell.transform.Find("count").GetComponent<UILabel>();
        if (data.achieve_goal > 1)
        {
            subject.text = string.Format("{0}/{1}", data.achieve_value, data.achieve_goal);
        }
        else
        {
            subject.text = null;
        }

        // If the Weekly date does not match the Achieve open date, mark it
        if (System.Convert.ToDateTime(data.begin_date) != appManager.AchieveBeginTime)
        {
            // Shown when begin_date, parsed by Convert.ToDateTime with the current culture, is not
            // equal to AchieveBeginTime; the comparison covers the full DateTime, including time
            // of day, and the else branch hides the marker again on recycled cells.
            reuseCell.transform.Find("unreceived").gameObject.SetActive(true);
        }
        else
        {
            reuseCell.transform.Find("unreceived").gameObject.SetActive(false);
        }

        // Dispatch on touch events
        UIEventListener.Get(reuseCell).onClick = OnClickListItemWeekly;

        return reuseCell;
    }

    /// <summary>
    /// Daily rows pass the type and count of their first reward entry, weekly rows pass reward and
    /// reward_value. CRYSTAL, FRIENDPOINT, GOLD and AP get fixed currency sprites; any other value
    /// is treated as a character id for GetExportCharacter, where grade 3 or above picks icon_unit
    /// and lower grades icon_unit_normal. MakePixelPerfect resizes the sprite to its native size,
    /// and a count of 50 is shown as x50.
    /// </summary>
    void RewardSetting(int reward, int count, GameObject targetObj)
    {
        targetObj.SetActive(true);
        UISprite sprite = targetObj.GetComponent<UISprite>();

        switch ((RewardType)reward)
        {
            case RewardType.CRYSTAL:
                sprite.spriteName = "gnb_crystal";
                sprite.MakePixelPerfect();
                break;

            case RewardType.FRIENDPOINT:
                sprite.spriteName = "icon_f-point";
                sprite.MakePixelPerfect();
                break;

            case RewardType.GOLD:
                sprite.spriteName = "gnb_gold";
                sprite.MakePixelPerfect();
                break;

            case RewardType.AP:
                sprite.spriteName = "icon_ap";
                sprite.MakePixelPerfect();
                break;

            default:
                ExCharacterData excharacterNotFriendShip = Singleton<DataManager>.Instance.GetExportCharacter(reward);
                if ((int)excharacterNotFriendShip.grade >= 3)
                {
                    sprite.spriteName = "icon_unit";
                }
                else
                {
                    sprite.spriteName = "icon_unit_normal";
                }
                sprite.MakePixelPerfect();
                break;
        }

        targetObj.transform.Find("count").GetComponent<UILabel>().text = string.Format("x{0}", count);
    }

    // Daily, Weekly Button Listener
    void OnClickListType(GameObject obj)
    {
        // The touched tab gets a dark label colour and its first child icon made opaque; the other
        // tab gets a lighter grey-blue label and a transparent icon. Touching the tab that is
        // already selected still reloads the list.
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // The touched button is checked, the other is unchecked
        obj.GetComponent<UILabel>().color = new Color(0.09803922f, 0.1254902f, 0.16470589f);
        obj.transform.GetChild(0).GetComponent<UISprite>().alpha = 1;

        if (obj.gameObject == BtnsLabel[0].gameObject) // Daily Button
        {
            BtnsLabel[1].color = new Color(0.5058824f, 0.57254905f, 0.654902f);
            BtnsIcon[1].alpha = 0;

            CHECK_WEEKLY = false;
        }
        else
        {
            BtnsLabel[0].color = new Color(0.5058824f, 0.57254905f, 0.654902f);
            BtnsIcon[0].alpha = 0;
            CHECK_WEEKLY = true;
        }

        // CHECK_WEEKLY is set before this call so the reload picks the list for the tab just
        // touched.
        LoadSelectAchieveList();
    }

    #region Daily achievement cell touch event
    /// <summary>
    /// Handles a tap on a daily row. The cell's UIReuseCell index is looked up in achieveDataList
    /// at tap time, so it follows the list's current order. A new flag that is still true is
    /// cleared on the cell and saved through SaveAchievementDic before the popup opens.
    /// </summary>
    void OnClickListItem(GameObject obj)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // Get from item index
        int index = obj.GetComponent<UIReuseCell>().Index;

        // Inquired about the achievement index of the total number of achievements
        ApiAchieveData achieveData = Singleton<AppManager>.Instance.achieveDataList[index];

        // Turn off "New" when touching
        if (Singleton<DataManager>.Instance.AchievementDicList[achieveData.achievement_oid])
        {
            obj.transform.Find("new").gameObject.SetActive(false);
            Singleton<DataManager>.Instance.AchievementDicList[achieveData.achievement_oid] = false;
            Singleton<DataManager>.Instance.SaveAchievementDic();
        }

        // Popup push
        var popupAchieve = (UIPopupAchievement)UIPopupBase.Push("ui_popup_achievement");
        // The popup receives the row's data and the current tab; the callback below acts only on
        // an Ok message, and whatever message arrives the popup is popped at the end.
        popupAchieve.AchieveData = achieveData;
        popupAchieve.CHECK_WEEKLY = CHECK_WEEKLY;
        popupAchieve.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            // Ok on a completed achievement claims its reward, handing the popup's reward
            // transform to GetAchievementReward; Ok on an unfinished one runs its banner action
            // instead.
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                if (achieveData.is_achieve == true)
                {
                    Transform rewardTrans = popupAchieve.transform.Find("reward");
                    GetAchievementReward(achieveData, rewardTrans);
                }
                else
                {
                    // Send Promotion Results
                    if (achieveData.location_type == BannerAction.Http || achieveData.location_type == BannerAction.UIButton)
                    {
                        // For Http and UIButton actions the server is told through
                        // ApiAchievementEtc, with the progress indicator shown until the callback.
                        // An API error shows the error popup, and isSuccess is checked separately
                        // afterwards.
                        ApiManager aimanager = Singleton<ApiManager>.Instance;
                        aimanager.ShowProgress = true;
                        StartCoroutine(aimanager.ApiAchievementEtc(achieveData.achievement_oid, result =>
                        {
                            aimanager.ShowProgress = false;

                            if (result.isApiError)
                            {
                                aimanager.ShowApiErrorPopup(result, null);
                            }

                            if (result.isSuccess)
                            {
                                achieveData.is_achieve = true;

                                // After success the row is marked achieved and the list is
                                // re-sorted with OrderByDescending on is_achieve: true sorts
                                // before false, so achieved rows move to the top, and since the
                                // LINQ sort is stable rows keep their relative order within each
                                // group. The sorted copy replaces AppManager's list before the
                                // grid is rebuilt.
                                Singleton<AppManager>.Instance.achieveDataList = Singleton<AppManager>.Instance.achieveDataList.OrderByDescending(a => {
                                    bool checkA = true;
                                    return a.is_achieve == checkA;
                                }).ToList();

                                LoadSelectAchieveList();
                            }
                        }));
                    }

                    // The banner action runs for every action type, including Http and UIButton
                    // after their report has been started. When BannerActionHandle returns false
                    // an ok popup with the now_challenge_fail text appears and pops itself on any
                    // message.
                    if (AppManager.BannerActionHandle(achieveData.location_type, achieveData.location_value) == false)
                    {
                        var popup = UIPopupBase.Push("ui_popup_common_ok");
                        popup.PopupTextKey = "now_challenge_fail";
                        popup.onPopupMessage = delegate (UIPopupBase popupbase)
                        {
                            UIPopupBase.Pop(popupbase);
                        };
                    }
                }
            }

            UIPopupBase.Pop(popupBase);
        };
    }

    // Daily Achievements Reward
    void GetAchievementReward(ApiAchieveData _achieveData, Transform rewardTrans)
    {
        // When the first reward entry's Reward value is 1, the navigation bar's
        // is_crystal_increase flag is raised with rewardTrans as crystal_start_target before the
        // request; the callback lowers the flag again whether the call succeeds or not.
        if (_achieveData.reward[0].Reward == 1)
        {
            UIGlobalNavigation.Instance.is_crystal_increase = true;
            UIGlobalNavigation.Instance.crystal_start_target = rewardTrans;
        }

        ApiManager apimanager = Singleton<ApiManager>.Instance;
        apimanager.ShowProgress = true;
        // On success the list and badges are rebuilt, then this oid's entry is removed from
        // AchievementDicList and the dictionary is saved; on an API error the error popup is shown
        // and the callback returns early.
        StartCoroutine(apimanager.ApiAchievementReward(_achieveData.achievement_oid, result =>
        {
            apimanager.ShowProgress = false;
            UIGlobalNavigation.Instance.is_crystal_increase = false;

            if (result.isApiError)
            {
                apimanager.ShowApiErrorPopup(result, null);
                return;
            }

            if (result.isSuccess)
            {
                LoadSelectAchieveList();
                // Turn off New Achievements Notice

                Singleton<DataManager>.Instance.AchievementDicList.Remove(_achieveData.achievement_oid);
                Singleton<DataManager>.Instance.SaveAchievementDic();
            }
        }));
    }

    #endregion

    #region Weekly achievement cell touch event
    /// <summary>
    /// Weekly counterpart of OnClickListItem: the same flow against achieveWeeklyDataList, with the
    /// new flag keyed by achievement_oid followed by achv_weekly_idx and the reward claimed through
    /// GetAchievementWeeklyReward.
    /// </summary>
    void OnClickListItemWeekly(GameObject obj)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // Get from item index
        int index = obj.GetComponent<UIReuseCell>().Index;

        // Inquired about the achievement index of the total number of achievements
        ApiAchieveWeeklyData achieveData = Singleton<AppManager>.Instance.achieveWeeklyDataList[index];

        // Turn off "New" when touching
        string achieveWeeklyIndex = string.Format("{0}{1}", achieveData.achievement_oid, achieveData.achv_weekly_idx);

        // Only a flag that is still true is cleared and saved, so tapping a row already seen
        // writes nothing.
        if (Singleton<DataManager>.Instance.AchievementWeeklyDicList[achieveWeeklyIndex])
        {
            obj.transform.Find("new").gameObject.SetActive(false);
            Singleton<DataManager>.Instance.AchievementWeeklyDicList[achieveWeeklyIndex] = false;
            Singleton<DataManager>.Instance.SaveAchievementDic();
        }

        // Popup push
        var popupAchieve = (UIPopupAchievement)UIPopupBase.Push("ui_popup_achievement");
        popupAchieve.AchieveWeeklyData = achieveData;
        popupAchieve.CHECK_WEEKLY = CHECK_WEEKLY;
        popupAchieve.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                if (achieveData.is_achieve == true)
                {
                    Transform rewardTrans = popupAchieve.transform.Find("reward");
                    GetAchievementWeeklyReward(achieveData, rewardTrans);
                }
                else
                {
                    // Send Promotion Results
                    if (achieveData.location_type == BannerAction.Http || achieveData.location_type == BannerAction.UIButton)
                    {
                        ApiManager aimanager = Singleton<ApiManager>.Instance;
                        aimanager.ShowProgress = true;
                        // The promotion report sends only achievement_oid, as the daily list does,
                        // while the weekly reward call below also sends achv_weekly_idx.
                        StartCoroutine(aimanager.ApiAchievementEtc(achieveData.achievement_oid, result =>
                        {
                            aimanager.ShowProgress = false;

                            if (result.isApiError)
                            {
                                aimanager.ShowApiErrorPopup(result, null);
                            }

                            if (result.isSuccess)
                            {
                                achieveData.is_achieve = true;

                                // Same stable re-sort as the daily list: achieved weekly rows move
                                // to the front, then the grid is rebuilt from the new list.
                                Singleton<AppManager>.Instance.achieveWeeklyDataList = Singleton<AppManager>.Instance.achieveWeeklyDataList.OrderByDescending(a => {
                                    bool checkA = true;
                                    return a.is_achieve == checkA;
                                }).ToList();

                                LoadSelectAchieveList();
                            }
                        }));
                    }

                    if (AppManager.BannerActionHandle(achieveData.location_type, achieveData.location_value) == false)
                    {
                        var popup = UIPopupBase.Push("ui_popup_common_ok");
                        popup.PopupTextKey = "now_challenge_fail";
                        popup.onPopupMessage = delegate (UIPopupBase popupbase)
                        {
                            UIPopupBase.Pop(popupbase);
                        };
                    }
                }
            }

            UIPopupBase.Pop(popupBase);
        };
    }

    // Weekly Achievements Reward
    void GetAchievementWeeklyReward(ApiAchieveWeeklyData _achieveData, Transform rewardTrans)
    {
        // Weekly data holds a single reward value rather than a list, so the crystal check reads
        // it directly.
        if (_achieveData.reward == 1)
        {
            UIGlobalNavigation.Instance.is_crystal_increase = true;
            UIGlobalNavigation.Instance.crystal_start_target = rewardTrans;
        }

        ApiManager apimanager = Singleton<ApiManager>.Instance;
        apimanager.ShowProgress = true;
        // The claim is identified by both achievement_oid and achv_weekly_idx; an API error shows
        // the error popup without returning, and isSuccess is then checked.
        StartCoroutine(apimanager.ApiAchievementWeeklyReward(_achieveData.achievement_oid, _achieveData.achv_weekly_idx, result =>
        {
            apimanager.ShowProgress = false;
            UIGlobalNavigation.Instance.is_crystal_increase = false;

            if (result.isApiError)
            {
                apimanager.ShowApiErrorPopup(result, null);
            }

            if (result.isSuccess)
            {
                LoadSelectAchieveList();
                // Turn off New Achievements Notice
                Singleton<DataManager>.Instance.AchievementWeeklyDicList.Remove(string.Format("{0}{1}", _achieveData.achievement_oid, _achieveData.achv_weekly_idx));
                // The key removed just above is built the same way as in the cell callback and the
                // tap handler, so the saved flags stay matched to rows.
                Singleton<DataManager>.Instance.SaveAchievementDic();
            }
        }));
    }

    #endregion

    // TWEEN GUIDE -->
    IEnumerator TweenGuideText()
    {
        // After three seconds the guide text moves left at 130 units per second, scaled by
        // Time.deltaTime each frame. Its right edge is x plus the label width plus a 50 unit gap;
        // once that edge drops below -320 the text jumps back to x = 320. For a 400 wide label, x
        // = -771 gives a right edge of -321, so that frame resets it. The loop has no exit and
        // runs until Unity stops the coroutine, such as when this object is destroyed or
        // deactivated.
        yield return new WaitForSeconds(3f);
        while (true)
        {
            float delta_speed = 130f;
            Vector3 cur_pos = trans_guide.localPosition;
            float pos_right = cur_pos.x + ui_guide_text.width + 50.0f;
            if (pos_right < -320)
            {
                cur_pos.x = 320;
                trans_guide.localPosition = cur_pos;
            }
            else
            {
                cur_pos.x -= Time.deltaTime * delta_speed;
                trans_guide.localPosition = cur_pos;
            }
            yield return null;
        }
    }
    // <-- TWEEN GUIDE

    void OnClickChageBtn()
    {
        // Swaps the navigation layer to the completed-achievements view.
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.AchievementComplete);// Completed Achievment view
    }
}
