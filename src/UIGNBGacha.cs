/*
 * Drives the gacha screen with three draw kinds: premium and event draws paid from the user's cash
 * balance, and friend draws paid in friendship points. Awake caches the labels, textures and
 * buttons, and Start fills in the friend-point counts and the event banners. Each button checks
 * unit inventory space and shows a confirmation popup with the costs. On confirmation it records
 * the kind in Gacha_State and starts the matching ApiManager coroutine. A successful draw opens
 * the result popup through PopupGachaProduction, which reads Gacha_State. SetEventGachaUI and
 * EventGachaInit call each other to refresh the event list when an event is outside its date
 * window.
 */
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class UIGNBGacha : UIGNBLayer
{
    // 유료뽑기 1회당 5크리스탈
    public const int GachaCostPrimium = 5;
    // 우정뽑기 1회당 50우정 필요 (1회뽑기)
    public const int GachaCostFriend = 50;
    // 우정뽑기 최대 10회까지 
    public const int MaxFriendGachaCount = 10;      // 우정포인트에 대하여 최대 10회
    // 우정 포인트
    UILabel friendpoint;
    /// <summary>
    /// Badge on the friend-point label that shows the unclamped affordable draw count; it is hidden
    /// when that count is zero.
    /// </summary>
    UILabel noti_count;

    // AppManager Setting
    AppManager appManager;
    DataManager dataManager;

    /// UIscrollview
    UIScrollView ui_list;
    UITable ui_table;

    UITexture primiumTexture;
    /// <summary>
    /// The backup textures hold the prefab's banners so SetEventGachaUI can restore them before
    /// applying event banners.
    /// </summary>
    Texture backupPrimiumTexture;
    UITexture friendTexture;
    Texture backupFriendTexture;

    /// 이벤트 가챠 
    GameObject ui_event_gacha;
    UITexture eventTexture;

    // 우정포인트 횟수
    int currnt_multi_friend_gacha;
    // Set once the event list has been refreshed for an event outside its window.
    bool eventListRefreshed;
    /// <summary>
    /// Draw count chosen by the last PopupCashGacha call. It is read when that popup's confirmation
    /// goes through to ApiPrimiumGacha or ApiEventGacha.
    /// </summary>
    int current_primium_gacha;

    public enum GachaType
    {
        Primium,
        Season,
        Friend
    }
    /// <summary>
    /// Kind of the draw last confirmed. It is set just before each API call and read by
    /// PopupGachaProduction to choose the result popup's Primium flag.
    /// </summary>
    GachaType Gacha_State = GachaType.Friend;
    static PopupMessage popupPrimiumMessage;
    static PopupMessage popupFriendMessage;
    static PopupMessage popupCommonMessage;
    #region UIGNBLayer
    /// <summary>
    /// Every lookup uses a fixed hierarchy path, so renaming any of these objects in the prefab
    /// makes Awake fail with a null reference.
    /// </summary>
    void Awake()
    {
        appManager = AppManager.Instance;
        dataManager = DataManager.Instance;
        Transform root = transform;
        UIButton uiBtnGacha;

        uiBtnGacha = root.transform.FindChild("ui_list/ui_table/ui_premium_gacha/btn_single").GetComponent<UIButton>();
        uiBtnGacha.onClick.Add(new EventDelegate(OnClickPrimiumGachaOne));

        uiBtnGacha = root.transform.FindChild("ui_list/ui_table/ui_premium_gacha/btn_multi").GetComponent<UIButton>();
        uiBtnGacha.onClick.Add(new EventDelegate(OnClickPrimiumGachaMulti));

        uiBtnGacha = root.transform.FindChild("ui_list/ui_table/ui_friend_gacha/btn_gacha").GetComponent<UIButton>();
        uiBtnGacha.onClick.Add(new EventDelegate(OnClickFriendGacha));

        friendpoint = root.FindChild("ui_list/ui_table/ui_friend_gacha/friendpoint").GetComponent<UILabel>();
        noti_count = friendpoint.transform.FindChild("noti_count").GetComponent<UILabel>();
        ui_list = root.FindChild("ui_list").GetComponent<UIScrollView>();
        // The table is taken as the scroll view's first child, not by name.
        ui_table = ui_list.transform.GetChild(0).GetComponent<UITable>();
        primiumTexture = ui_table.transform.FindChild("ui_premium_gacha/Texture").GetComponent<UITexture>();
        // Each banner's prefab texture is saved before any event banner can replace it.
        backupPrimiumTexture = primiumTexture.mainTexture;
        friendTexture = ui_table.transform.FindChild("ui_friend_gacha/Texture").GetComponent<UITexture>();
        backupFriendTexture = friendTexture.mainTexture;
        ui_event_gacha = ui_table.transform.FindChild("ui_event_gacha").gameObject;

        eventTexture = ui_event_gacha.transform.FindChild("Texture").GetComponent<UITexture>();

        uiBtnGacha = ui_event_gacha.transform.FindChild("btn_single").GetComponent<UIButton>();
        uiBtnGacha.onClick.Add(new EventDelegate(OnClickSeasonGachaOne));
        uiBtnGacha = ui_event_gacha.transform.FindChild("btn_multi").GetComponent<UIButton>();
        uiBtnGacha.onClick.Add(new EventDelegate(OnClickSeasonGachaMulti));
    }

    void Start()
    {
        UIGlobalNavigation.Instance.ShowGNBTitleKey("gacha", GNBTitleType.RootTitle);
        InitData();
        SetEventGachaUI();
    }
    #endregion
    #region UI Setting
    /// <summary>
    /// Rebuilds the banners from appManager.GachaEvent. Both main banners revert to their saved
    /// textures and the event panel is hidden. Then each event whose begin and end dates enclose
    /// TimeManager's current time replaces the banner for its kind. Banners download
    /// asynchronously, so the textures change later, as each callback arrives. isIdle records that
    /// the panel's visibility may have changed; in that case the table is repositioned and the
    /// scroll view reset at the end.
    /// </summary>
    void SetEventGachaUI()
    {
        // Tutorial mode keeps the prefab banners and leaves the event panel as it is.
        if (dataManager.IsTutorialMode)
        {
            return;
        }
        bool isIdle = false;
        primiumTexture.mainTexture = backupPrimiumTexture;
        friendTexture.mainTexture = backupFriendTexture;

        if (ui_event_gacha.activeInHierarchy)
        { 
            ui_event_gacha.SetActive(false);
            isIdle = true;

        }
        if (appManager.GachaEvent != null)
        {
            DateTime now = TimeManager.Instance.Now;
            for (int i = 0; i < appManager.GachaEvent.Count; i++)
            {
                // Both bounds are inclusive, so an event that begins or ends exactly now still
                // counts.
                if (appManager.GachaEvent[i].begin_date <= now && appManager.GachaEvent[i].end_date >= now)
                {
                    // Premium and friend banners are requested only when an image is given. The
                    // event kind has no such check, and its panel is shown as soon as the request
                    // starts.
                    if (appManager.GachaEvent[i].gacha_kind == GachaKind.BASEPRIMIUMGACHA && appManager.GachaEvent[i].event_banner_img != null)
                    {
                        appManager.LoadFromCacheOrDownload(appManager.GachaEvent[i].event_banner_img, (_www) =>
                        {
                            if (string.IsNullOrEmpty(_www.error))
                            {
                                primiumTexture.mainTexture = _www.texture;
                            }

                        });
                    }
                    else if (appManager.GachaEvent[i].gacha_kind == GachaKind.BASEFRIENDGACHA && appManager.GachaEvent[i].event_banner_img != null)
                    {
                        appManager.LoadFromCacheOrDownload(appManager.GachaEvent[i].event_banner_img, (_www) =>
                        {
                            if (string.IsNullOrEmpty(_www.error))
                            {
                                friendTexture.mainTexture = _www.texture;
                            }

                        });
                    }
                    else if (appManager.GachaEvent[i].gacha_kind == GachaKind.EXTRABATMANGACHA)
                    {
                        appManager.LoadFromCacheOrDownload(appManager.GachaEvent[i].event_banner_img, (_www) =>
                        {
                            if (string.IsNullOrEmpty(_www.error))
                            {
                                eventTexture.mainTexture = _www.texture;
                            }
                            else
                            {
                                // A failed download hides the panel again. This callback can run
                                // after the final reposition, so the table and scroll view are
                                // laid out again here.
                                ui_event_gacha.SetActive(false);
                                ui_table.Reposition();
                                ui_list.ResetPosition();
                            }
                        });
                        // The panel becomes visible, so the layout is marked for repositioning at
                        // the end of the pass.
                        isIdle = true;
                        ui_event_gacha.SetActive(true);
                    }


                }
                else
                {
                    // The first event outside its window stops the loop and refreshes the event
                    // list from the server once, which calls this method again on success; later
                    // passes skip such events.
                    if (!eventListRefreshed)
                    {
                        eventListRefreshed = true;
                        EventGachaInit();
                        return;
                    }
                }
            }
        }
        if (isIdle)
        {
            ui_table.Reposition();
            ui_list.ResetPosition();
        }
    }

    /// <summary>
    /// Example: 730 points give 730 / 50 = 14 affordable draws, clamped to 10 for the multi draw,
    /// while the badge shows 14. 40 points give 0, which hides the badge and sends the friend
    /// button to the low-points popup.
    /// </summary>
    void InitData()
    {
        int gatchaCount = (int)appManager.userInfo.friendship_point / GachaCostFriend;
        currnt_multi_friend_gacha = Mathf.Clamp(gatchaCount, 0, MaxFriendGachaCount);
        friendpoint.text = string.Format("{0:N0}", appManager.userInfo.friendship_point);
        if (gatchaCount > 0)
        {
            noti_count.gameObject.SetActive(true);
            noti_count.text = gatchaCount.ToString();
        }
        else
        {
            noti_count.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// Every draw button plays the click sound first. It then stops if the unit inventory is over
    /// its limit, in which case IsUnitOverflowInven has already shown its popup.
    /// </summary>
    void OnClickSeasonGachaOne()
    {
        ClickSound();
        if (IsUnitOverflowInven() == true)
            return;
        PopupCashGacha(GachaType.Season, 1);
    }
    void OnClickSeasonGachaMulti()
    {
        ClickSound();
        if (IsUnitOverflowInven() == true)
            return;
        PopupCashGacha(GachaType.Season, MaxFriendGachaCount);
    }
    void OnClickPrimiumGachaOne()
    {
        ClickSound();
        if (IsUnitOverflowInven() == true)
            return;
        PopupCashGacha(GachaType.Primium, 1);
    }
    void OnClickPrimiumGachaMulti()
    {
        ClickSound();

        if (IsUnitOverflowInven() == true)
            return;
        PopupCashGacha(GachaType.Primium, MaxFriendGachaCount);
    }
    void OnClickFriendGacha()
    {
        ClickSound();
        //팝업 단일뽑기 멀티뽑기
        if (IsUnitOverflowInven() == true)
            return;
        // Zero means the user has fewer than GachaCostFriend points. A plain popup shows the cost
        // and the current points, and its cancel button is wired to close it and play the click
        // sound.
        if (currnt_multi_friend_gacha == 0)
        {
            GameObject prefab = UnityEngine.Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_friendpoint_low")) as GameObject;
            prefab.transform.FindChild("value1").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostFriend);
            prefab.transform.FindChild("value3").GetComponent<UILabel>().text = string.Format("{0:N0}", AppManager.Instance.userInfo.friendship_point);

            UIButton button = prefab.transform.FindChild("btn_cancel").GetComponent<UIButton>();
            UIPopupBase popup = prefab.GetComponent<UIPopupBase>();
            // The listeners are added on the instantiated prefab before Push, and Push returns the
            // popup that receives the message callback.
            button.onClick.Add(new EventDelegate(popup.OnPopupCancel));
            button.onClick.Add(new EventDelegate(ClickSound));
            popup = UIPopupBase.Push(prefab);
            popup.onPopupMessage = (popupBase) =>
            {
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            PopupFriendGacha();
        }
    }
    /// <summary>
    /// Reached from the friend popup's Ok message. It re-checks the inventory before drawing once.
    /// </summary>
    void OnClickFriendGachaSinglePopupBtn()
    {
        if (IsUnitOverflowInven() == true)
            return;
        Gacha_State = GachaType.Friend;
        ApiFriendGacha(1);
    }
    /// <summary>
    /// Reached from the friend popup's custom message. It draws the full clamped count computed by
    /// InitData.
    /// </summary>
    void OnClickFriendGachaMultiPopupBtn()
    {
        Gacha_State = GachaType.Friend;
        ApiFriendGacha(currnt_multi_friend_gacha);
    }
    void OnClickPrimiumGachaPopupBtn()
    {
        Gacha_State = GachaType.Primium;
        ApiPrimiumGacha(current_primium_gacha);
    }
    void OnClickEventGachaPopupBtn()
    {
        Gacha_State = GachaType.Season;
        ApiEventGacha(current_primium_gacha);
    }
    /// <summary>
    /// Builds the crystal confirmation popup for premium or event draws. The cost is
    /// GachaCostPrimium times the count and is inserted into the crystal_need_fmt text. When the
    /// cash balance is below the cost, the balance is shown in the shortage markup and Ok opens the
    /// crystal shop instead; otherwise Ok confirms the draw. Example: a ten-draw needs 50, so a
    /// balance of 30 takes the charge branch.
    /// </summary>
    void PopupCashGacha(GachaType gachaType, int gacha_count)
    {

        int userCash = (int)appManager.userInfo.cash;
        int needCash = GachaCostPrimium * gacha_count;
        StringBuilder sb = new StringBuilder();
        sb.AppendFormat("[A9FE02]{0}[-]", needCash);
        GameObject prefab = UnityEngine.Object.Instantiate(ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_primium")) as GameObject;
        UIPopupBase popup = prefab.GetComponent<UIPopupBase>();
        if (gachaType == GachaType.Season)
        {
            popup.PopupTitleKey = "event_gacha";
        }
        else if (gachaType == GachaType.Primium)
        {
            popup.PopupTitleKey = "primium_gacha";
        }

        prefab.transform.FindChild("count").GetComponent<UILabel>().text = string.Format(dataManager.GetGameText("crystal_need_fmt"), sb.ToString());
        // Stored here because the confirm handlers take the count from this field, not from the
        // parameter.
        current_primium_gacha = gacha_count;
        if (userCash < needCash)
        {
            prefab.transform.FindChild("value").GetComponent<UILabel>().text = string.Format("[FE842A]{0:N0}", userCash);
            // sb is cleared and reused for the body text once the cost has been formatted into the
            // count label.
            sb.Length = 0;
            sb.AppendFormat("{0}", dataManager.GetGameText("want_charge"));
            prefab.transform.FindChild("text").GetComponent<UILabel>().text = sb.ToString();
            popup = UIPopupBase.Push(prefab);
            popup.onPopupMessage = (popupBase) =>
            {
                if (popup.popupParam.msg == UIPopupMsg.Ok)
                {
                    CashCharge();
                }
                UIPopupBase.Pop(popupBase);
            };
        }
        else
        {
            prefab.transform.FindChild("value").GetComponent<UILabel>().text = string.Format("[FFD700]{0:N0}", userCash);
            sb.Length = 0;
            sb.AppendFormat("{0}", dataManager.GetGameText("text_confirm"));
            prefab.transform.FindChild("text").GetComponent<UILabel>().text = sb.ToString();
            popup = UIPopupBase.Push(prefab);
            popup.onPopupMessage = (popupBase) =>
            {
                if (popup.popupParam.msg == UIPopupMsg.Ok)
                {
                    // Any kind other than Season, including Primium, goes to the premium draw.
                    if (gachaType == GachaType.Season)
                    {
                        OnClickEventGachaPopupBtn();
                    }
                    else
                    {
                        OnClickPrimiumGachaPopupBtn();
                    }
                }
                UIPopupBase.Pop(popupBase);
            };
        }
    }

    /// <summary>
    /// Shows the friend-draw choice popup. A count of exactly one uses the single-draw prefab, and
    /// the multi-draw labels are filled only when the count is above one. Ok draws once; the custom
    /// message draws currnt_multi_friend_gacha times.
    /// </summary>
    void PopupFriendGacha()
    {
        int userFriendPoint = (int)appManager.userInfo.friendship_point;
        int needFriendPoint = GachaCostFriend * currnt_multi_friend_gacha;
        GameObject prefab;
        if (currnt_multi_friend_gacha == 1)
        {
            prefab = ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_friendgacha_single");
        }
        else
        {
            prefab = ResourceHelper.LoadPrefab("prefabs/PopupUI/ui_popup_friendgacha");
        }
        GameObject obj = UnityEngine.Object.Instantiate(prefab) as GameObject;

        UIPopupBase popupbase = obj.GetComponent<UIPopupBase>();
        popupbase.popupTween = UIPopupTween.None;

        obj.transform.FindChild("value1").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostFriend);
        obj.transform.FindChild("value3").GetComponent<UILabel>().text = string.Format("{0:N0}", AppManager.Instance.userInfo.friendship_point);

        if (currnt_multi_friend_gacha > 1)
        {
            obj.transform.FindChild("count").GetComponent<UILabel>().text = string.Format("{0:N0}", currnt_multi_friend_gacha);
            obj.transform.FindChild("btn_multi/count").GetComponent<UILabel>().text = string.Format("{0:N0}", currnt_multi_friend_gacha);
            obj.transform.FindChild("value2").GetComponent<UILabel>().text = string.Format("{0:N0}", GachaCostFriend * currnt_multi_friend_gacha);
        }

        popupbase = UIPopupBase.Push(obj);

        popupbase.onPopupMessage = (popupBase) =>
        {
            if (popupbase.popupParam.msg == UIPopupMsg.Ok)
            {
                OnClickFriendGachaSinglePopupBtn();
            }
            else if (popupbase.popupParam.msg == UIPopupMsg.Custom)
            {
                OnClickFriendGachaMultiPopupBtn();
            }
            UIPopupBase.Pop(popupBase);
        };
    }

    /// <summary>
    /// Event draws go through the generic ApiGachaCustum call, with the event's gacha name and the
    /// count stored by PopupCashGacha. HTTP failures end without a message. An API error popup
    /// refreshes the event list through EventGachaInit only when closed with Ok.
    /// </summary>
    void ApiEventGacha(int gacha_count)
    {
        ApiManager apiManager = ApiManager.Instance;
        apiManager.ShowProgress = true;
        // 이벤트 하니까 뽑기 시 우정포인트 사용이 아니라 크리스탈 사용으로 바뀌어서 프레임워크로 통신
        StartCoroutine(apiManager.ApiGachaCustum("ExtraBatManGacha", gacha_count, (unitList, result) =>
        {
            apiManager.ShowProgress = false;

            if (result.isHttpStatusError == true)
            {
                return;
            }
            else if (result.isApiError == true)
            {
                apiManager.ShowApiErrorPopup(result, (popupbase) =>
                {
                    if (popupbase.popupParam.msg == UIPopupMsg.Ok)
                    {
                        EventGachaInit();
                    }
                });
                return;
            }
            else if (result.isSuccess == true)
            {
                PopupGachaProduction(unitList);
            }
        }));
    }
    /// <summary>
    /// Fetches the event information and, on success, calls SetEventGachaUI again. When the fetch
    /// was started by SetEventGachaUI, eventListRefreshed is already set, so the rebuilt pass
    /// cannot start another fetch.
    /// </summary>
    void EventGachaInit()
    {
        ApiManager apiManager = ApiManager.Instance;
        apiManager.ShowProgress = true;

        StartCoroutine(apiManager.ApiEventInfomation((result) =>
        {
            apiManager.ShowProgress = false;

            if (result.isHttpStatusError == true)
            {
                return;
            }
            else if (result.isApiError == true)
            {
                apiManager.ShowApiErrorPopup(result, (popupBase) =>
                {
                });
                return;
            }
            else if (result.isSuccess == true)
            {
                SetEventGachaUI();
            }
        }));
    }
    /// <summary>
    /// In tutorial mode the tutorial endpoint receives the next tutorial level, the current one
    /// plus one. Failures there are retried: an HTTP error retries at once, and an API error
    /// retries after its popup closes, so the call keeps repeating on these errors. Outside the
    /// tutorial, errors end the attempt.
    /// </summary>
    void ApiPrimiumGacha(int gacha_count)
    {
        ApiManager apiManager = ApiManager.Instance;

        if (dataManager.IsTutorialMode)
        {
            apiManager.ShowProgress = true;
            StartCoroutine(apiManager.ApiGachaPrimiumTutorial(gacha_count, (int)appManager.userInfo.tutorial_level + 1, (unitList, result) =>
            {
                apiManager.ShowProgress = false;

                if (result.isHttpStatusError == true)
                {
                    ApiPrimiumGacha(gacha_count);
                    return;
                }
                if (result.isApiError == true)
                {
                    apiManager.ShowApiErrorPopup(result, (popupBase) =>
                    {
                        ApiPrimiumGacha(gacha_count);
                    });
                    return;
                }
                if (result.isSuccess == true)
                {
                    PopupGachaProduction(unitList);
                }
            }));
        }
        else
        {
            apiManager.ShowProgress = true;
            StartCoroutine(apiManager.ApiGachaPrimium(gacha_count, (unitList, result) =>
            {
                apiManager.ShowProgress = false;

                if (result.isHttpStatusError == true)
                {
                    return;
                }
                else if (result.isApiError == true)
                {
                    apiManager.ShowApiErrorPopup(result, (popupBase) =>
                    {
                    });
                    return;
                }
                else if (result.isSuccess == true)
                {
                    PopupGachaProduction(unitList);
                }
            }));
        }

    }

    /// <summary>
    /// On success InitData runs before the result popup. This recomputes the friend-point label,
    /// the badge and the affordable count from userInfo for the next draw.
    /// </summary>
    void ApiFriendGacha(int gacha_count)
    {
        ApiManager apiManager = ApiManager.Instance;
        apiManager.ShowProgress = true;

        StartCoroutine(apiManager.ApiGachaFriend(gacha_count, (unitList, result) =>
        {
            apiManager.ShowProgress = false;

            if (result.isHttpStatusError == true)
            {
                return;
            }
            else if (result.isApiError == true)
            {
                apiManager.ShowApiErrorPopup(result, null);
                return;
            }
            else if (result.isSuccess == true)
            {
                InitData();
                PopupGachaProduction(unitList);
            }
        }));
    }

    /// <summary>
    /// Refreshes the global navigation data, sets MainGNBScene.IsBackKeyCheck to false and pushes
    /// the result popup with the drawn units. Season draws are flagged Primium like premium ones;
    /// friend draws are not.
    /// </summary>
    void PopupGachaProduction(List<UserCharacter> list)
    {
        UIGlobalNavigation.Instance.ReloadChangeData();
        MainGNBScene.IsBackKeyCheck = false;
        UIPopupGacha popupGacha = (UIPopupGacha)UIPopupBase.Push("ui_popup_gacha");
        popupGacha.popupTween = UIPopupTween.None;
        popupGacha.SetGachaList(list);
        switch (Gacha_State)
        {
            case GachaType.Primium:
                popupGacha.Primium = true;
                break;
            case GachaType.Season:
                popupGacha.Primium = true;
                break;
            case GachaType.Friend:
                popupGacha.Primium = false;
                break;
        }
        popupGacha.onPopupMessage = (popupBase) =>
        {
            UIPopupBase.Pop(popupBase);
        };
    }

    void CashCharge()
    {
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Shop_CrystalBuy);
    }
    void ClickSound()
    {
        FGSoundManager.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }
    #endregion
    /// <summary>
    /// Returns false while the unit count is at most unit_inventory_max, so an exactly full
    /// inventory still allows a draw. Otherwise it shows the overflow popup with the excess count
    /// and returns true so the caller stops. For example, 105 units against a limit of 100 formats
    /// 5 into the message.
    /// </summary>
    bool IsUnitOverflowInven()
    {
        List<UserCharacter> userCharacterList = dataManager.GetUserCharacterList();
        int currentUnitCount = userCharacterList.Count;
        int maxInvenUnitCount = (int)AppManager.Instance.userInfo.unit_inventory_max;
        if (currentUnitCount <= maxInvenUnitCount)
            return false;

        string msg = DataManager.Instance.GetGameText("unit_overflow_msg");
        if (msg != null)
        {
            // The prefix is joined before formatting, so the excess count fills the message's own
            // placeholder. A missing text leaves msg null, and null is passed on as the popup
            // text.
            msg = string.Format("[b][i]" + msg, currentUnitCount - maxInvenUnitCount);
        }

        var popupBase = UIPopupBase.Push("ui_popup_unit_overflow");
        popupBase.PopupText = msg;
        popupBase.onPopupMessage = (_popupBase) =>
        {
            UIPopupBase.Pop(_popupBase);
            // The popup is popped before navigating. Param 1 opens unit upgrade, 2 opens unit
            // sale, and any other value opens the shop.
            switch (_popupBase.popupParam.param)
            {
                case 1:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UpgradeList);
                    break;
                case 2:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_Sell);
                    break;
                default:
                    UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Shop);
                    break;
            }
        };

        return true;
    }
}
