/*
 * Shows completed achievements from AppManager's achieveCompleteDataList and
 * achieveWeeklyCompleteDataList, using the same daily and weekly tab layout and cell prefab as the
 * current-achievement view. CHECK_WEEKLY picks the list for both the grid and the tap handler, so
 * a tap resolves its row against whichever tab is selected at that moment. Every row is drawn in
 * one finished look, and tapping a row only opens the achievement popup with COMPLETE set, with no
 * claim or server call. The switch button returns to the current-achievement layer, and a
 * coroutine started in Start scrolls the guide text.
 */
using UnityEngine;
using System.Collections;

public class UIAchieveComplete : UIGNBLayer
{
    private GameObject btn_change;
    private GameObject achieveItem;

    private Transform trans;
    private Transform trans_guide;
    private UILabel ui_guide_text;
    private UIGridReuse gridContents;
    private UISprite[] BtnsIcon = new UISprite[2];
    /// <summary>
    /// Index 0 is the daily tab and 1 the weekly tab; Awake takes each icon as its tab label's
    /// first child, the same child OnClickListType changes.
    /// </summary>
    private UILabel[] BtnsLabel = new UILabel[2];

    /// <summary>
    /// Starts false, so the daily completed list shows first; OnClickListType is its only writer,
    /// and OnClickListItem reads it to choose which list a tapped index points into.
    /// </summary>
    private bool CHECK_WEEKLY = false; // true == Weekly Achieve Button Checked

    private static PopupMessage akm;

    void Awake()
    {
        trans = transform;

        BtnsLabel[0] = trans.FindChild("ui_btn/unfinished").GetComponent<UILabel>();
        BtnsLabel[1] = trans.FindChild("ui_btn/finished").GetComponent<UILabel>();

        BtnsIcon[0] = BtnsLabel[0].transform.GetChild(0).GetComponent<UISprite>();
        BtnsIcon[1] = BtnsLabel[1].transform.GetChild(0).GetComponent<UISprite>();

        UIEventListener.Get(BtnsLabel[0].gameObject).onClick = OnClickListType;
        UIEventListener.Get(BtnsLabel[1].gameObject).onClick = OnClickListType;

        gridContents = trans.FindChild("ui_list/ui_scroll/contents").GetComponent<UIGridReuse>();
        // Shares the achieveItem prefab with the current-achievement view, so the child names used
        // in the cell callbacks must exist in it.
        achieveItem = ResourceHelper.LoadPrefab("prefabs/GNBUnit/achieveItem");

        trans_guide = trans.FindChild("ui_guide/ui_guide_text");
        ui_guide_text = trans_guide.GetComponent<UILabel>();

        btn_change = trans.FindChild("btn_change").gameObject;
        // Here the switch button uses the btn_get sprite and the not-cleared text, and its click
        // returns to the Achievement layer.
        btn_change.GetComponent<UISprite>().spriteName = "btn_get";
        btn_change.GetComponentInChildren<UILabel>().text = Singleton<DataManager>.Instance.GetGameText("text_weekly_not_cleared");
        FGEventListener.Get(btn_change).onClick = OnClickChageBtn;

        UILabel period = trans.FindChild("period").GetComponent<UILabel>();
        // Same month/day period text as the current-achievement view, read from the AppManager
        // singleton each time rather than from a cached field.
        period.text = string.Format("{0}/{1} ~ {2}/{3}", Singleton<AppManager>.Instance.AchieveBeginTime.Month, Singleton<AppManager>.Instance.AchieveBeginTime.Day
            , Singleton<AppManager>.Instance.AchieveEndTime.Month, Singleton<AppManager>.Instance.AchieveEndTime.Day);
    }

    void Start()
    {

        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_achieve", GNBTitleType.SubTitle, btn_change.transform, new Vector3(-90.0f, 0f));
        // Load Data
        LoadSelectAchieveList();

        StartCoroutine(TweenGuideText());
    }

    // Load Daily or Weekly Achieve
    void LoadSelectAchieveList()
    {
        // No badge counts are kept here; the loader only hands the selected completed list's size
        // and cell callback to InitGrid.
        int totalItemCount;

        if (CHECK_WEEKLY)
        {
            totalItemCount = Singleton<AppManager>.Instance.achieveWeeklyCompleteDataList.Count;
            gridContents.InitGrid(totalItemCount, OnMakeReuseCellAchieveWeekly);
        }
        else
        {
            totalItemCount = Singleton<AppManager>.Instance.achieveCompleteDataList.Count;
            gridContents.InitGrid(totalItemCount, OnMakeReuseCellAchieve);
        }
    }

    // Daily Achievement ReuseGrid
    GameObject OnMakeReuseCellAchieve(GameObject reuseCell, int index)
    {
        // Recycled or new, each cell is forced into the finished look: new badge hidden, the fin
        // icon's first child hidden, icon_complete_reward on fin and a dark slot, so nothing from
        // an earlier row survives.
        if (reuseCell == null)
        {
            reuseCell = (GameObject)Instantiate(achieveItem);
        }
        // The grid's index points into achieveCompleteDataList, the list whose count was given to
        // InitGrid.
        ApiAchieveData data = Singleton<AppManager>.Instance.achieveCompleteDataList[index];

        reuseCell.transform.Find("new").gameObject.SetActive(false);

        Transform fin = reuseCell.transform.Find("fin");

        fin.GetChild(0).gameObject.SetActive(false);
        fin.GetComponent<UISprite>().spriteName = "icon_complete_reward";
        
        // Achieve title & subject
        UILabel subject = reuseCell.transform.Find("title").GetComponent<UILabel>();
        subject.text = data.subject;

        // Reward
        RewardSetting(data.reward[0].Reward, data.reward[0].Count, reuseCell.transform.Find("reward").gameObject);
        // The dark slot is set on every bind, so a recycled cell never keeps another slot sprite.
        reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";

        // Cumulative achievement amount
        subject = reuseCell.transform.Find("count").GetComponent<UILabel>();
        // Progress shows as value/goal only for goals above 1, such as 10/10 for a goal of 10;
        // otherwise the label is cleared.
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

        return reuseCell;
    }

    // Weekly Achievement ReuseGrid
    GameObject OnMakeReuseCellAchieveWeekly(GameObject reuseCell, int index)
    {
        // Builds weekly rows from achieveWeeklyCompleteDataList the same way, with the reward type
        // and amount taken from reward and reward_value. It binds the shared OnClickListItem,
        // which reads the weekly list only while CHECK_WEEKLY is true.
        if (reuseCell == null)
        {
            reuseCell = (GameObject)Instantiate(achieveItem);
        }
        ApiAchieveWeeklyData data = Singleton<AppManager>.Instance.achieveWeeklyCompleteDataList[index];

        reuseCell.transform.Find("new").gameObject.SetActive(false);

        Transform fin = reuseCell.transform.Find("fin");

        fin.GetChild(0).gameObject.SetActive(false);
        fin.GetComponent<UISprite>().spriteName = "icon_complete_reward";

        // Achieve title & subject
        UILabel subject = reuseCell.transform.Find("title").GetComponent<UILabel>();
        subject.text = data.subject;

        // Reward
        RewardSetting(data.reward, data.reward_value, reuseCell.transform.Find("reward").gameObject);
        reuseCell.GetComponent<UISprite>().spriteName = "slot_dark";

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
 

        // Dispatch on touch events
        UIEventListener.Get(reuseCell).onClick = OnClickListItem;

        return reuseCell;
    }

    /// <summary>
    /// Same icon choice as the current-achievement view: currency types get fixed sprites, anything
    /// else is looked up as a character whose grade decides between icon_unit (3 and above) and
    /// icon_unit_normal, and the count is shown as x followed by the number.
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
        // Recolours the tabs as the other view does, sets CHECK_WEEKLY for the touched tab and
        // rebuilds the grid, even when the touched tab was already selected.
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

        LoadSelectAchieveList();
    }

    /// <summary>
    /// One handler for both tabs: the cell index is resolved against the completed list chosen by
    /// CHECK_WEEKLY at tap time. The popup gets the tab flag and COMPLETE set to true, and its
    /// callback pops it on any message with no further action.
    /// </summary>
    void OnClickListItem(GameObject obj)
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        // Get from item index
        int index = obj.GetComponent<UIReuseCell>().Index;

        // Popup push
        var popupAchieve = (UIPopupAchievement)UIPopupBase.Push("ui_popup_achievement");

        // Pass the selected achievement to the popup
        if (CHECK_WEEKLY)
        {
            ApiAchieveWeeklyData achieveData = Singleton<AppManager>.Instance.achieveWeeklyCompleteDataList[index];
            popupAchieve.AchieveWeeklyData = achieveData;
        }
        else
        {
            ApiAchieveData achieveData = Singleton<AppManager>.Instance.achieveCompleteDataList[index];
            popupAchieve.AchieveData = achieveData;
        }
        popupAchieve.CHECK_WEEKLY = CHECK_WEEKLY;
        popupAchieve.COMPLETE = true;
        popupAchieve.onPopupMessage = delegate (UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    // TWEEN GUIDE -->
    IEnumerator TweenGuideText()
    {
        // Same scroll as the other view: after three seconds the text moves left at 130 units per
        // second and returns to x = 320 once its right edge, x plus width plus 50, drops below
        // -320.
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
        // Returns to the current-achievements layer.
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Achievement);
    }
}
