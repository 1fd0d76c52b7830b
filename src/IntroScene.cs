/*
 * Runs the title screen as a state machine, from first display to the hand-off to the next scene.
 * Each State value has a coroutine with its name plus "Enter", and a step moves on by assigning
 * CurrentState. The normal path runs like this: show the title, check the game version and terms
 * agreement, wait for a tap, then log in or create an account. After that it downloads uncached
 * resources, loads game data and a series of server lists, and offers to resume a saved game.
 * Account restore goes through Google sign-in, whose result arrives in OnNativeMessage and is
 * routed by whether the machine sits in TransferState or RestoreLoginState. Most decisions happen
 * inside popup onPopupMessage callbacks and ApiManager coroutine callbacks, which share the
 * manager references, the cached loading popup and the load flags.
 */
using UnityEngine;
using System.Collections;

using System.Collections.Generic;
using System.Text.RegularExpressions;

using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// Title scene controller built on StateMachineBase, which supplies CurrentState and lastState.
/// OnAwake sets StartState only as its final step, after every UI reference used by the Enter
/// coroutines has been found.
/// </summary>
public class IntroScene : StateMachineBase
{
	/** 시작 화면 상태 **/
	private enum State
	{
		StartState = 0,					/** 시작 상태 - 초기화 **/
		/// <summary>
		/// Fetches the server game version, then runs the terms agreement check before the tap
		/// prompt appears.
		/// </summary>
		ConditionsAgreedState,
		TouchScreenState,				/** 터치 입력 대기 **/
		/// <summary>
		/// Waits for the Google sign-in result during the restore started from the title's transfer
		/// button.
		/// </summary>
		TransferState,					/** 계정복구 **/

		LoadingState,					/** 로딩 페이드 인 **/
		LoginStartState,				/** 로그인 시작 **/
		CreateAccountState,				/** 계정생성 **/
		/// <summary>
		/// Restore offer reached from the nickname popup during account creation.
		/// </summary>
		RestoreBackupState,				/** 복구팝업 **/
        RestoreLoginState,              /** 복구를 위한 로그인 **/

		VersionCheckState,				/** 버전체크 **/
		NewVersionState,				/** 강제 업데이트 대상 **/
		ResourceUpdateState,			/** 리소스 업데이트 **/
		AssetBundleLoadState,			/** 어셋번들 로딩 **/
		LoadUserInfoState,				/** 유저정보 불러오기 **/
		LoadGameDataState,				/** 게임 데이터 불러오기 **/

		CheckSaveGameState,				/** 저장된 게임이 있는가? **/
		CompleteState,					/** 완료 상태 **/

		/// <summary>
		/// Its Enter coroutine sends control back to lastState, so a failed step is run again.
		/// </summary>
		NetworkErrorState,				/** 네트워크 에러 **/
		ExitState,						/** 종료 상태 **/
	};

    #region class member... 

    /** UIRoot Panel **/
    private UIPanel root_panel;

    /** 초기화면 UI Panel **/
    private UIPanel ui_intro;
    /** 초기 로딩 상태 UI Panel **/
    private UIPanel ui_loading;

    private Transform transTop;

    /** 메인 이펙트 타이틀 **/
    private GameObject ef_main_title;
    /** 배경 이미지 **/
    private UITexture ui_title;
    /// <summary>
    /// Tap prompt whose alpha is tweened in TouchScreenStateEnter; old tweens on it are killed
    /// before each new fade so repeated entries do not stack loops.
    /// </summary>
    private UITexture ui_touch_screen;

    /// <summary>
    /// Parent of the Google and transfer buttons; hidden in StartState and shown together with the
    /// tap prompt.
    /// </summary>
    private Transform transGroup;

    private UITexture btn_google;
    /// <summary>
    /// Shown only while no user id is saved locally; see StartStateEnter.
    /// </summary>
    private UISprite btn_transfer;

    /** 버전체크 **/
    private UILabel ui_version;
    private UILabel ui_res_version;
    /// <summary>
    /// Written by the SaveUserID setter, so it must be assigned before the setter first runs in
    /// OnAwake.
    /// </summary>
    private UILabel ui_user_id;

    /** 로컬 유저 user_oid **/
    public long SaveUserID
    {
        get { return userOid; }
        set { 
            userOid = value;
            // The comma between digit placeholders turns on digit grouping, so 1234567 shows as
            // "ID:1,234,567" under a culture that groups with commas, and 0 shows as "ID:0". The
            // setter updates only the field and label; appManager.saveUserID is written separately
            // by the login and account-creation callbacks.
            ui_user_id.text = string.Format("ID:{0:0,########}", userOid);
        }
    
    }

    /** Main 사운드 오디오 ID **/
    private int audio_id;
	/** Manager Instance **/
	private AppManager appManager;
	private ApiManager apiManager;
	private DataManager dataManager;
	private FGSoundManager soundManager;
	private AssetBundleManager assetManager;

    /** Api 접속 구분 및 결과 **/
    private bool load_success = false;
    /// <summary>
    /// Handshake with ApiLoadDataResult. load_start marks a request in flight and load_success
    /// marks a successful answer. Both are reset before each request in LoadGameDataStateEnter, so
    /// the shared pair only works while one request runs at a time.
    /// </summary>
    private bool load_start = false;

    /** 로컬에 저장될 유저 코드 **/
    private long userOid = 0;

    /** Api Loading 팝업 **/
    private UIPopupBase popupLoading;

    public float time_scale = 1f;

    #endregion

    /// <summary>
    /// Collects the manager singletons, resets sound and asset bundles, and builds the root UI. It
    /// then finds every panel, label and button by child path, wires the click and native
    /// listeners, and finally enters StartState.
    /// </summary>
    protected override void OnAwake()
    {
        UIGNBLayer.LayerInfoLoad();
		appManager = Singleton<AppManager>.Instance;
		apiManager = Singleton<ApiManager>.Instance;
		dataManager = Singleton<DataManager>.Instance;
		soundManager = Singleton<FGSoundManager>.Instance;
		assetManager = Singleton<AssetBundleManager>.Instance;

		/** 대기 음악 볼륨 복원 **/
		appManager.LoadStartSoundUpdate(true);

		/** 기본 사운드 리스트 **/
        soundManager.StopAll();
        // Playback is stopped before the sound table is cleared and refilled with
        // appManager.defaultSoundList, so nothing keeps playing against data that was removed.
        soundManager.ClearSoundData();
        soundManager.AddSoundData(appManager.defaultSoundList);

        /** 에셋번들 unload all **/
        assetManager.FreeAllAssets();

        /** 루트 UI 패널 생성 **/
        root_panel = NGUITools.CreateUI(false, 8);
        Transform transPanel = root_panel.transform;

        /** UI_Title Intro 패널 참조 **/
        ui_intro = transPanel.FindChild("ui_intro").GetComponent<UIPanel>();
        // The intro panel starts visible; LoadingStateEnter fades it out and deactivates it.
        ui_intro.gameObject.SetActive(true);

        /** UI_Title Loading 패널 참조 **/
        ui_loading = transPanel.FindChild("ui_loading").GetComponent<UIPanel>();
        // The loading panel stays hidden until LoadingStateEnter switches it on; ExitStateEnter
        // fades it out at the end.
        ui_loading.gameObject.SetActive(false);

        /** 타이틀 이펙트 **/
        ef_main_title = transPanel.FindChild("ef_main_title").gameObject;
        // The title effect stays off until StartStateEnter turns it on.
        ef_main_title.SetActive(false);

        transTop = transPanel.FindChild("ui_intro/ui_top");
        /** 초기화면 참조 **/
        Transform trans = ui_intro.cachedTransform;

        ui_title = trans.FindChild("ui_title").GetComponent<UITexture>();
        ui_version = trans.FindChild("ui_version").GetComponent<UILabel>();
        ui_res_version = trans.FindChild("ui_res_version").GetComponent<UILabel>();
        ui_user_id = trans.FindChild("ui_user_id").GetComponent<UILabel>();
        ui_version.text = string.Format("Ver {0}", "1.0.4");

        ui_touch_screen = trans.FindChild("ui_touch_screen").GetComponent<UITexture>();

        transGroup = trans.FindChild("ui_group");

        btn_google = transGroup.FindChild("btn_google").GetComponent<UITexture>();
        btn_transfer = transGroup.FindChild("btn_transfer").GetComponent<UISprite>();


        // The background tap only acts in TouchScreenState; see OnClickBackgroundTitle.
        FGEventListener.Get(ui_title.gameObject).onClick = OnClickBackgroundTitle;
        FGEventListener.Get(btn_google.gameObject).onClick = OnClickBtnGoogle;
        FGEventListener.Get(btn_transfer.gameObject).onClick = OnClickBtnTransfer;

        NativeManager native = Singleton<NativeManager>.Instance;
        // OnNativeMessage receives the Google sign-in and achievement results. The listener is
        // removed again in OnDestroy.
        native.AddEventListener(OnNativeMessage);

        ui_res_version.gameObject.SetActive(false);

        /** 유저 코드를 app manager 를 통해 읽어온다 **/
        SaveUserID = appManager.saveUserID;

		// Must come last: the StartState coroutine uses the effect, tap prompt, button group and
		// transfer button found above.
		CurrentState = State.StartState;
	}

	void Update()
	{
		// Escape first goes to the open popup. Only on the tap screen does it raise the exit
		// question.
		if (Input.GetKeyUp(KeyCode.Escape))
		{
			UIPopupBase popupBase = UIPopupBase.CurrentPopup();
			// A popup that is open consumes the key through its own OnKeyBack, and nothing else
			// happens.
			if (popupBase != null)
			{
				popupBase.OnKeyBack();
				return;
			}

			if (CurrentState.Equals(State.TouchScreenState))
			{
				// Ok on this question quits the application; any other answer just closes the
				// popup.
				popupBase = UIPopupBase.Push(UIPopupPrefab.OkCancel);
				popupBase.PopupText = appManager.GetSystemText("game_exit_question");
				popupBase.onPopupMessage = delegate(UIPopupBase nowPopup)
				{
					UIPopupBase.Pop(nowPopup);
					if (nowPopup.popupParam.msg == UIPopupMsg.Ok)
					{
						Application.Quit();
					}
				};
			}
		}
	}

    /// <summary>
    /// 오브젝트 파괴시 처리..
    /// </summary>
    public void OnDestroy()
    {
        // Detaches the listener added in OnAwake, so a destroyed scene no longer receives native
        // messages.
        NativeManager native = Singleton<NativeManager>.Instance;
        if (native)
        {
            native.RemoveEventListener(OnNativeMessage);
        }
    }

    /// <summary>
    /// Same handling as Escape in Update, except that the exit question is offered in every state,
    /// not only on the tap screen.
    /// </summary>
    public void OnBackKey()
    {
        UIPopupBase popup = UIPopupBase.CurrentPopup();
        if (popup != null)
        {
            popup.OnKeyBack();
            return;
        }

        popup = UIPopupBase.Push(UIPopupPrefab.OkCancel);
        popup.PopupText = appManager.GetSystemText("game_exit_question");
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                Application.Quit();
            }
        };
    }


    void OnClickBackgroundTitle()
    {
        // Taps on the title background are ignored until the tap prompt is up, so the flow cannot
        // skip the version and terms checks.
        if (!CurrentState.Equals(State.TouchScreenState))
        {
            return;
        }
		Singleton<FGSoundManager>.Instance.PlayVoice(appManager.defaultStartSound);

        CurrentState = State.LoadingState;
    }

    /// <summary>
    /// A connected Google session opens the achievements view; otherwise a sign-in starts. The tint
    /// reflects the state at click time, and OnNativeMessage retints it when sign-in reports back.
    /// </summary>
    void OnClickBtnGoogle()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        NativeManager native = Singleton<NativeManager>.Instance;
        bool isLogin = native.CallGoogleApiConnected();
        if (isLogin)
        {
            native.CallGoogleAchevieShow();
        }
        else
        {
            native.CallGoogleAcountLogin();
        }
        SetGoogleAchevieEnable(isLogin);
    }

    void OnClickBtnTransfer()
    {
        // A press while a previous restore is still waiting for sign-in drops back to
        // TouchScreenState, so the restore question can be asked again.
        if (CurrentState.Equals(State.TransferState))
        {
            CurrentState = State.TouchScreenState;
        }

        // Apart from that reset, the button acts only on the tap screen.
        if (!CurrentState.Equals(State.TouchScreenState))
        {
            return;
        }
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        UIPopupBase popup = GetPopupRestore();
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                // Ok moves to TransferState, whose Enter coroutine starts Google sign-in; the
                // answer comes back through OnNativeMessage.
                CurrentState = State.TransferState;
            }
        };
    }

    /// <summary>
    /// Connected sessions get the first tint and disconnected ones the gray tint.
    /// </summary>
    void SetGoogleAchevieEnable(bool is_enbale)
    {
        if (is_enbale)
        {
            btn_google.color = new Color(0.69803922f, 0.79607844f, 0.22352941f);
        }
        else
        {
            btn_google.color = new Color(0.50980395f, 0.50980395f, 0.50980395f);
        }
    }
    void OnNativeMessage(NativeMessage messageParam)
    {
        // The connection state is read fresh from the native side on every message rather than
        // trusted from the message itself.
        bool isLogin = Singleton<NativeManager>.Instance.CallGoogleApiConnected();
        if (messageParam.type == NativeMessageType.GoogleAcountSign)
        {
            SetGoogleAchevieEnable(isLogin);

            // Restore started from the title. It goes on to LoadingState on success and falls back
            // to TouchScreenState on any failure.
            if (CurrentState.Equals(State.TransferState))
            {
                if (!isLogin)
                {
                    UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");

                    popup.PopupText = appManager.GetSystemText("backup_restore_fail");
                    popup.onPopupMessage = delegate(UIPopupBase popupBase)
                    {
                        UIPopupBase.Pop(popupBase);

                        CurrentState = State.TouchScreenState;
                    };
                    return;
                }

                // Sign-in succeeded, so the user id entry popup follows. Its outcome decides
                // between the two states passed in.
                PopupRestoreEnterID(State.LoadingState, State.TouchScreenState);
            }
            else
            {
                // Restore started from the account-creation popup. It goes on to LoginStartState
                // on success and falls back to CreateAccountState, with popup backgrounds off to
                // match the nickname popup.
                if (CurrentState.Equals(State.RestoreLoginState))
                {
                    if (!isLogin)
                    {
                        UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");

                        popup.BGEnable = false;
                        popup.PopupText = appManager.GetSystemText("backup_restore_fail");
                        popup.onPopupMessage = delegate(UIPopupBase popupBase)
                        {
                            UIPopupBase.Pop(popupBase);

                            CurrentState = State.CreateAccountState;
                        };
                        return;
                    }

                    PopupRestoreEnterID(State.LoginStartState, State.CreateAccountState, false);
                }
            }
        }
        else if (messageParam.type == NativeMessageType.GoogleAchievement)
        {
            SetGoogleAchevieEnable(isLogin);
        }
    }

	/** 상태 변경 함수 **/
    #region state change function ...

    /** 시작 모드 상태 **/
    IEnumerator StartStateEnter()
    {
        /** 메인 타이틀 이펙트 활성화 **/
        ef_main_title.SetActive(true);

        // The tap prompt and buttons stay hidden during the title intro and reappear in
        // TouchScreenStateEnter.
        ui_touch_screen.gameObject.SetActive(false);
        transGroup.gameObject.SetActive(false);

        // The transfer button appears only when appManager.saveUserID is 0, that is, when no
        // account is stored on this device.
        btn_transfer.gameObject.SetActive(appManager.saveUserID == 0);

        /** 대기 시간 2.5 초 **/
        yield return new WaitForSeconds(2.5f);

        /** 시작 사운드 오디오 ID 저장 **/
        audio_id = soundManager.PlayBGM(FGSoundDefine.BGM_TITLE);

        // audio_id from the PlayBGM call above is kept for the volume fade in ExitStateEnter.
        CurrentState = State.ConditionsAgreedState;
    }

    #region ConditionsAgreedState...

    /// <summary>
    /// Requests the game version from the server. All branching happens in the callback: network
    /// errors go to NetworkErrorState, a mandatory update goes to NewVersionState, and otherwise
    /// the version is saved and the terms check runs.
    /// </summary>
    IEnumerator ConditionsAgreedStateEnter()
    {
        yield return null;
        //app version check...

        StartCoroutine(apiManager.ApiGameVersion((ApiHttpResult result) =>
        {
            // A transport failure goes straight to NetworkErrorState, which returns to lastState
            // and so repeats the request.
            if (result.isHttpStatusError)
            {
                CurrentState = State.NetworkErrorState;
                return;
            }

            // A server-reported error is shown first; closing that popup then leads to the retry
            // path.
            if (result.isApiError)
            {
                apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase)
                {
                    CurrentState = State.NetworkErrorState;
                });
                return;
            }

            // Missing version data, failed validation or an empty terms version is treated like a
            // network error, because ConditionsAgreedCheck needs termsVersion.
            if (appManager.gameVersion == null || appManager.gameVersion.IsDataCheckError() || string.IsNullOrEmpty(appManager.gameVersion.termsVersion))
            {
                apiManager.ShowApiErrorPopup(-1, appManager.GetSystemText("network_error"), (popupBase) =>
                {
                    CurrentState = State.NetworkErrorState;
                });
                return;
            }

            // A forced update ends the flow here; the version data is not saved.
            if (appManager.gameVersion.isNecessariness)
            {
                CurrentState = State.NewVersionState;
                return;
            }
            appManager.SaveGameVersionData(appManager.gameVersion);

            ConditionsAgreedCheck();
        }));

        yield return null;
    }

    /// <summary>
    /// Compares the server terms version with the one stored under "GameAgree" in encrypted
    /// preferences. For example, server "3" against a stored "2" shows the agreement popup, while
    /// equal values go straight to the tap screen. Refusing shows a notice and calls this method
    /// again, so the flow cannot continue until the player agrees.
    /// </summary>
    void ConditionsAgreedCheck()
    {
        string iOStermsVer = appManager.gameVersion.termsVersion;
        string localTermsVer = AppManager.GetPublicPrefsCrypt("GameAgree");
        // An empty or missing stored value also differs from the server value, so a first launch
        // shows the popup too.
        if (!iOStermsVer.Equals(localTermsVer))
        {
            UIPopupBase popup = UIPopupBase.Push("ui_popup_game_agreed");
            popup.PopupTitle = appManager.GetSystemText("game_agreed");
            popup.PopupText = appManager.GetSystemText("text_game_agreed");

            Transform t_popup = popup.transform;
            UILabel label = null;
            label = t_popup.FindChild("btn_cancel").GetComponentInChildren<UILabel>();
            label.text = appManager.GetSystemText("btn_no");
            label = t_popup.FindChild("btn_ok").GetComponentInChildren<UILabel>();
            label.text = appManager.GetSystemText("btn_yes");

            // 약관 링크 처리...
            label = t_popup.FindChild("precaution").GetComponent<UILabel>();
            // The "[u]" prefix is NGUI markup that underlines the label, so these two lines read
            // as links that open the terms and privacy pages.
            label.text = string.Format("[u]{0}", appManager.GetSystemText("terms_of_use"));
            UIButton buttoni = label.GetComponent<UIButton>();
            buttoni.onClick.Add(new EventDelegate(ClickPrecaution));

            label = t_popup.FindChild("personal").GetComponent<UILabel>();
            label.text = string.Format("[u]{0}", appManager.GetSystemText("personal_law"));
            buttoni = label.GetComponent<UIButton>();
            buttoni.onClick.Add(new EventDelegate(ClickPersonal));

            popup.onPopupMessage = delegate(UIPopupBase popupbase)
            {
                UIPopupBase.Pop(popupbase);
                if (popup.popupParam.msg == UIPopupMsg.Ok)
                {
                    // Storing the agreed version means the popup is skipped on later launches
                    // until the server reports a different terms version.
                    AppManager.SetPublicPrefsCrypt("GameAgree", iOStermsVer);

                    CurrentState = State.TouchScreenState;
                }
                else
                {
                    UIPopupBase popup_error = UIPopupBase.Push("ui_popup_common_ok");
                    popup_error.PopupText = appManager.GetSystemText("text_game_agreed_fail");
                    popup_error.onPopupMessage = delegate(UIPopupBase popupbase2)
                    {
                        UIPopupBase.Pop(popupbase2);
                        // Re-runs the whole check, which shows the agreement popup again.
                        ConditionsAgreedCheck();
                    };
                }
            };
        }
        else
        {
            CurrentState = State.TouchScreenState;
        }
    }

    /// <summary>
    /// Opens the terms-of-use page in a web view, titled with the localized "terms_of_use" text.
    /// </summary>
    void ClickPrecaution()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        AppManager.WebViewSettting(ApiManager.UrlAgreement, appManager.GetSystemText("terms_of_use"), "00CCFF", 25, null);
    }

    /// <summary>
    /// Opens the privacy page in a web view, titled with the localized "personal_law" text.
    /// </summary>
    void ClickPersonal()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);

        AppManager.WebViewSettting(ApiManager.UrlPrivacy, appManager.GetSystemText("personal_law"), "00CCFF", 25, null);
    }

    IEnumerator AgreedFailStateEnter()
    {
        UIPopupBase popup = UIPopupBase.Push("ui_popup_common_ok");
        popup.PopupText = appManager.GetSystemText("text_game_agreed_fail");
        popup.onPopupMessage = delegate(UIPopupBase popupbase)
        {
            UIPopupBase.Pop(popupbase);
            CurrentState = State.ConditionsAgreedState;
        };
        yield return null;

        yield break;
    }
    #endregion


    /** 터치 입력 대기 **/
    IEnumerator TouchScreenStateEnter()
    {
        // Shows the tap prompt and buttons, refreshes the Google tint, then fades the prompt in
        // over 1 s.
        ui_touch_screen.gameObject.SetActive(true);
        transGroup.gameObject.SetActive(true);

        SetGoogleAchevieEnable(Singleton<NativeManager>.Instance.CallGoogleApiConnected());

        ui_touch_screen.alpha = 0;
        // The prompt can be entered more than once (from TransferState or after a failed restore),
        // so existing tweens are killed first to stop two loops fighting over alpha.
        List<Tweener> tweeners = HOTween.GetTweenersByTarget(ui_touch_screen, true);
        for (int i = 0; i < tweeners.Count; ++i)
        {
            tweeners[i].Kill();
        }
        HOTween.To(ui_touch_screen, 1, "alpha", 1);
        // The 1.2 s wait outlasts the 1 s fade-in, so the pulsing loop starts from alpha 1.
        yield return new WaitForSeconds(1.2f);
        TweenParms param = new TweenParms();
        param.Prop("alpha", 0.5f);
        param.Ease(EaseType.EaseOutCubic);
        // Loops -1 repeats without end. The prompt pulses between 1 and 0.5 until the scene
        // changes.
        param.Loops(-1, LoopType.YoyoInverse);
        HOTween.To(ui_touch_screen, 1, param);
    }

    /// <summary>
    /// Starts Google sign-in and returns at once; OnNativeMessage handles the result while the
    /// machine sits in TransferState.
    /// </summary>
    IEnumerator TransferStateEnter()
    {
        NativeManager native = Singleton<NativeManager>.Instance;
        native.CallGoogleAcountLogin();

        yield break;
    }
    /// <summary>
    /// Asks for the numeric user id to restore, looks it up for the signed-in Google account, and
    /// on a match hands off to PopupRestoreIDConfirm. Cancel or a failed lookup ends in failState;
    /// bg_alpha carries the background setting to the follow-up popups.
    /// </summary>
    void PopupRestoreEnterID(State successState, State failState, bool bg_alpha = true)
    {
        UIPopupCommonTitle popup = (UIPopupCommonTitle)UIPopupBase.Push("ui_popup_restore_id");
        popup.popupTween = UIPopupTween.None;
        popup.BGEnable = bg_alpha;
        popup.PopupTitle = appManager.GetSystemText("enter_id");
        popup.PopupText = string.Empty;
        popup.PopupDesc = appManager.GetSystemText("text_enter_number");

        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            // Cancel is the only way out without a lookup, and it goes to failState.
            if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
            {
                UIPopupBase.Pop(popupBase);
                CurrentState = failState;
                return;
            }

            string textUserID = popupBase.PopupText;
            // Accepts digits only, at least two of them: "7" and "12a" are rejected, "12345"
            // passes. On rejection a toast appears, the field is cleared and the popup stays open.
            if (!Regex.IsMatch(textUserID, "^[0-9]{2,}$"))
            {
                string warning_msg = appManager.GetSystemText("text_enter_number");
                UIToastMessage.ShowMessage(warning_msg, UIToastMessage.AlignMode.Top, 2.0f);
                popup.PopupText = string.Empty;
                return;
            }

            long user_id = long.Parse(textUserID);
            // The Google account id is sent along with the user id, so the server lookup is tied
            // to the signed-in account.
            string accountName = Singleton<NativeManager>.Instance.CallGoogleAccountID();

            apiManager.ShowProgress = true;
            
            StartCoroutine(apiManager.ApiBackupUserSearch(user_id, accountName, delegate(ApiUserSearchInfo userSearch, ApiHttpResult result)
            {
                apiManager.ShowProgress = false;
                // On a transport error the progress overlay is hidden but the entry popup stays
                // open, so the player can submit again.
                if (result.isHttpStatusError)
                {
                    return;
                }

                UIPopupBase.Pop(popupBase);

                // The server rejected the lookup or returned no user: report the mismatch and fall
                // back to failState.
                if (result.isApiError || userSearch == null)
                {
                    UIPopupBase popup_success = UIPopupBase.Push("ui_popup_common_ok");
                    popup_success.BGEnable = bg_alpha;

                    popup_success.PopupText = appManager.GetSystemText("restore_match_fail");
                    popup_success.onPopupMessage = delegate(UIPopupBase popupBase2)
                    {
                        UIPopupBase.Pop(popupBase2);
                        CurrentState = failState;
                    };
                    return;
                }

                // The entry popup has already been popped above, so the confirmation stands on its
                // own.
                PopupRestoreIDConfirm(successState, failState, accountName, userSearch, bg_alpha);

            }));
        };
    }

    /// <summary>
    /// Shows the found account's id, nickname and level for confirmation. Ok calls the
    /// account-restore API, and on success sets SaveUserID and moves to successState.
    /// </summary>
    void PopupRestoreIDConfirm(State successState, State failState, string accountName, ApiUserSearchInfo userSearch, bool bg_alpha = false)
    {
        UIPopupBase popup = UIPopupBase.Push("ui_popup_title_ok_cancel");
        popup.popupTween = UIPopupTween.Tween;
        popup.BGEnable = bg_alpha;

        popup.PopupTitle = appManager.GetSystemText("restore_confirm_title");
        // "restore_confirm_msg" is a format text taking {0} user_oid, {1} nickname and {2}
        // user_level.
        popup.PopupText = string.Format(appManager.GetSystemText("restore_confirm_msg"), userSearch.user_oid, userSearch.nickname, userSearch.user_level);
        popup.transform.FindChild("btn_ok/Label").GetComponent<UILabel>().text = appManager.GetSystemText("btn_yes");
        popup.transform.FindChild("btn_cancel/Label").GetComponent<UILabel>().text = appManager.GetSystemText("btn_no");
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
            {
                UIPopupBase.Pop(popupBase);
                CurrentState = failState;
                return;
            }

            apiManager.ShowProgress = true;
            // Restore binds the found user_oid to the same Google account id that was used for the
            // search.
            StartCoroutine(apiManager.ApiAccountRestore(userSearch.user_oid, accountName, delegate(ApiHttpResult result)
            {
                apiManager.ShowProgress = false;
                // A transport or server error leaves the confirmation open, so Ok can be pressed
                // again; a server error also shows its message.
                if (result.isHttpStatusError)
                {
                    return;
                }
                if (result.isApiError)
                {
                    apiManager.ShowApiErrorPopup(result, null);
                    return;
                }

                UIPopupBase.Pop(popupBase);

                // Only SaveUserID changes here. LoginStartStateEnter logs in with it and then
                // writes appManager.saveUserID, so both restore paths end up persisting it through
                // the login.
                SaveUserID = userSearch.user_oid;
                CurrentState = successState;
            }));
        };
    }

    /** 로딩 상태 진입 **/
    IEnumerator LoadingStateEnter()
    {
        // The 1 s pause before fading leaves time for the start voice played in
        // OnClickBackgroundTitle.
        yield return new WaitForSeconds(1.0f);

        float animTime = 1.2f;

        ui_loading.gameObject.SetActive(true);

        // The intro panel, the effect panel and every particle alpha fade to 0 over the same 1.2
        // s, so the title disappears as one piece.
        HOTween.To(ui_intro, animTime, "alpha", 0);

        UIPanel ef_panel = ef_main_title.GetComponent<UIPanel>();
        // Passing true also collects particle components on inactive children, so no effect is
        // left at full alpha when it is reactivated.
        ParticlesAlpha[] effs = ef_main_title.GetComponentsInChildren<ParticlesAlpha>(true);
        HOTween.To(ef_panel, animTime, "alpha", 0);
        for (int i = 0; i < effs.Length; ++i)
        {
            HOTween.To(effs[i], animTime, "alpha", 0);
        }
        yield return new WaitForSeconds(animTime);

        ef_main_title.SetActive(false);

        ui_intro.gameObject.SetActive(false);
        // Alpha goes back to 1 while the panel is inactive, so it is not left transparent if it is
        // shown again.
        ui_intro.alpha = 1.0f;

        CurrentState = State.LoginStartState;
    }

    /** 로그인 시작 상태 **/
    IEnumerator LoginStartStateEnter()
    {
        // A stored id of 0 means no account, so login is skipped in favour of account creation.
        if (SaveUserID == 0)
        {
            CurrentState = State.CreateAccountState;
            yield break;
        }

        // The shared loading popup is reused; GetPopupLoading reopens it if it was closed.
        UIPopupBase popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("user_info_check");

        /** 대기 시간 **/
        yield return new WaitForSeconds(0.2f);

        /* 계정 로그인 */
        StartCoroutine(apiManager.ApiAccountLogin(SaveUserID, delegate(ApiHttpResult result)
        {
            // Transport failures retry through NetworkErrorState; server errors close the loading
            // popup before anything else is shown.
            if (result.isHttpStatusError)
            {
                CurrentState = State.NetworkErrorState;
                return;
            }
            if (result.isApiError)
            {
                popup.OnPopupCancel();
                // Server error code 1007 leads to account creation instead of an error popup;
                // every other error code shows its message and then retries.
                if (result.errorCode == 1007)
                {
                    CurrentState = State.CreateAccountState;
                }
                else
                {
                    apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase basePopup)
                    {
                        CurrentState = State.NetworkErrorState;
                    });
                }
                return;
            }

            // The server's currentUserID replaces the local one and is stored in appManager, so a
            // restored or changed id is persisted from here.
            SaveUserID = appManager.currentUserID;
            appManager.saveUserID = SaveUserID;

            /** 버전 체크 상태로 이동 **/
            CurrentState = State.VersionCheckState;
        }));

    }


	/** 계정 생성 상태 **/
	IEnumerator CreateAccountStateEnter()
	{
		// Before a nickname is requested, the local saved game is deleted and both achievement
		// dictionaries are replaced with empty ones and saved, so no progress from a previous
		// account carries over.
		GameSave.RemoveSaveFile();
		dataManager.AchievementDicList = new Dictionary<int, bool>();
		dataManager.AchievementWeeklyDicList = new Dictionary<string, bool>();
		dataManager.SaveAchievementDic();

		UIPopupBase popup = UIPopupBase.Push("ui_popup_nickname");
		popup.BGEnable = false;
		popup.PopupText = appManager.GetSystemText("please_nickname");
		popup.popupTween = UIPopupTween.None;

		UILabel label = popup.transform.FindChild("text").GetComponent<UILabel>();
		// "nickname_info" takes the maximum length; 8 matches the upper bound of the nickname
		// pattern below.
		label.text = string.Format(appManager.GetSystemText("nickname_info"), 8);
        UILabel text_restore = popup.transform.FindChild("btn_restore").GetComponentInChildren<UILabel>();
        text_restore.text = appManager.GetSystemText("btn_transfer");


		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			// Cancel does nothing and the nickname popup stays, so the player has to enter a name
			// or choose restore.
			if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
			{
				return;
			}
            // The Custom message comes from the restore button and leads to the restore offer in
            // RestoreBackupState.
            if (popupBase.popupParam.msg == UIPopupMsg.Custom)
            {
                UIPopupBase.Pop(popupBase);
                CurrentState = State.RestoreBackupState;
                return;
            }

			//닉네임 예외 처리...
			string nickName = popupBase.PopupText;

			// Allows 2 to 8 characters with no whitespace and none of ' " ; : ( ) / - + @ < >.
			// "Hero01" passes, while "my name" (space) and "A" (too short) are rejected with a
			// toast and the popup stays open.
			if (!Regex.IsMatch(nickName, "^[^'\";:()/\\-+@<>\\s]{2,8}$"))
			{
				string rule_string = appManager.GetSystemText("nickname_rule_text2");
				UIToastMessage.ShowMessage(rule_string, UIToastMessage.AlignMode.Top, 2.0f);
				return;
			}

			// A second confirmation shows the chosen name before the account is created.
			UIPopupBase confirm_popup = UIPopupBase.Push("ui_popup_common_OkCancel");
			
			confirm_popup.PopupText = string.Format(
				Singleton<AppManager>.Instance.GetSystemText("text_nickname_confirm"),
				nickName);

			confirm_popup.onPopupMessage = delegate(UIPopupBase popupTextBase)
			{
				if (popupTextBase.popupParam.msg == UIPopupMsg.Ok)
				{
					/* 계정 생성 */
					apiManager.ShowProgress = true;
					StartCoroutine(apiManager.ApiAccountCreate(nickName, delegate(ApiHttpResult result)
					{
						apiManager.ShowProgress = false;
						// The confirmation closes once the reply arrives, whatever the result.
						// Only success also removes the nickname popup, so after any error the
						// player can edit the name and try again.
						UIPopupBase.Pop(popupTextBase);

						if (result.isHttpStatusError)
						{
							return;
						}
						if (result.isApiError)
						{
							apiManager.ShowApiErrorPopup(result, null);
							return;
						}

						UIPopupBase.Pop(popupBase);

						// As after login, the server-assigned id becomes both SaveUserID and
						// appManager.saveUserID before the version check.
						SaveUserID = appManager.currentUserID;
                        appManager.saveUserID = SaveUserID;
                        CurrentState = State.VersionCheckState;
					}));
				}
				else
				{
					UIPopupBase.Pop(popupTextBase);
				}
			};
		};
		yield break;
	}

    /// <summary>
    /// Offers restore from the account-creation popup. Cancel returns to CreateAccountState, which
    /// rebuilds the nickname popup, and Ok goes on to Google sign-in.
    /// </summary>
    IEnumerator RestoreBackupStateEnter()
    {
        UIPopupBase popup = GetPopupRestore();
        popup.BGEnable = false;
        popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
            if (popupBase.popupParam.msg == UIPopupMsg.Cancel)
            {
                CurrentState = State.CreateAccountState;
                return;
            }

            if (popupBase.popupParam.msg == UIPopupMsg.Ok)
            {
                CurrentState = State.RestoreLoginState;
                return;
            }
        };
        yield break;
    }

    /// <summary>
    /// Starts Google sign-in; OnNativeMessage handles the result while the machine sits in
    /// RestoreLoginState.
    /// </summary>
    IEnumerator RestoreLoginStateEnter()
    {
        NativeManager native = Singleton<NativeManager>.Instance;
        native.CallGoogleAcountLogin();

        yield break;
    }


	/** 버전 체크 상태 **/
	IEnumerator VersionCheckStateEnter()
	{
		// Only updates the loading text and pauses 0.2 s; the version data was already fetched and
		// checked in ConditionsAgreedStateEnter.
		yield return null;

		UIPopupBase popup = GetPopupLoading();
		popup.PopupText = appManager.GetSystemText("game_version_check");

		/** 대기 시간 **/
		yield return new WaitForSeconds(0.2f);

		CurrentState = State.ResourceUpdateState;
	}

	/// <summary>
	/// Shows a popup that cannot be closed into another state. Its Ok opens force_update_url and
	/// leaves the popup and state unchanged, so the player cannot go further without updating.
	/// </summary>
	IEnumerator NewVersionStateEnter()
	{
		UIPopupBase popup = UIPopupBase.Push(UIPopupPrefab.Ok);
		popup.popupTween = UIPopupTween.None;
		popup.PopupText = appManager.GetSystemText("new_app_version");
		popup.onPopupMessage = delegate(UIPopupBase popupBase)
		{
			Application.OpenURL(appManager.gameVersion.force_update_url);
		};
        yield break;
	}

	/** 리소스 업데이트 상태 **/
	IEnumerator ResourceUpdateStateEnter()
	{
		yield return null;

		// Splits the server resource list by cache state. For example, five entries with two not
		// cached give a download list of two, and the other three are marked as used.
		List<ApiResourceVersion> newDownList = new List<ApiResourceVersion>();
		for (int i = 0; i < appManager.gameVersion.resourceList.Count; ++i)
		{
			ApiResourceVersion res_version = appManager.gameVersion.resourceList[i];
			if (!Caching.IsVersionCached(res_version.url, res_version.VersionInt))
			{
				newDownList.Add(res_version);
			}
			else
			{
				// Marking cached bundles as used updates their last-used time in the Unity cache,
				// so cache cleanup is less likely to evict them.
				Caching.MarkAsUsed(res_version.url, res_version.VersionInt);
			}
		}

		UIPopupDownload popupDownload = null;
		// The download popup replaces the loading popup only when something must be downloaded.
		if (newDownList.Count > 0)
		{
			if (popupLoading != null)
			{
				popupLoading.OnPopupCancel();
			}
			popupDownload = GetPopupDownload();
		}

		// The first pass fetches only the uncached entries and reports progress; the second pass
		// over the full resource list runs only after that succeeds, without progress reporting.
		StartCoroutine(assetManager.DownloadGameResources(newDownList, delegate(bool success, string error_msg)
		{
			if (!success)
			{
				if (popupDownload != null)
				{
					popupDownload.OnPopupCancel();
				}
				apiManager.ShowApiErrorPopup(-1, appManager.GetSystemText("network_error"), delegate(UIPopupBase popupBase)
				{
					CurrentState = State.NetworkErrorState;
				});
				return;
			}

			// The download popup is closed whether this pass succeeds or fails.
			StartCoroutine(assetManager.DownloadGameResources(appManager.gameVersion.resourceList, delegate(bool is_success, string err_msg)
			{
				if (popupDownload != null)
				{
					popupDownload.OnPopupCancel();
				}

				if (!is_success)
				{
					apiManager.ShowApiErrorPopup(-1, appManager.GetSystemText("network_error"), delegate(UIPopupBase popupBase)
					{
						CurrentState = State.NetworkErrorState;
					});
					return;
				}
				CurrentState = State.AssetBundleLoadState;

			}, null));
		}, delegate(int index, float progress)
		{
			// index is zero-based, so the count reads 1/2 and then 2/2 for a list of two.
			popupDownload.progress = progress;
			popupDownload.SetDownloadCount(index + 1, newDownList.Count);
		}));
	}

    /** 에셋 번들 로드 상테 **/
    IEnumerator AssetBundleLoadStateEnter()
    {
        // Loads the app config, game tables and sounds in this order, and waits for
        // DataManager.LoadData to finish before the sound load starts.
        UIPopupBase popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("game_config_load");

        /** 대기 시간 - 이펙트 모션 출력시간 **/
        yield return new WaitForSeconds(0.2f);

        appManager.UpdateAppConfigsData();
                
        /** 각종 게임 데이터를 불러온다. **/
        yield return StartCoroutine(dataManager.LoadData());

        soundManager.LoadSound(false);

        CurrentState = State.LoadUserInfoState;
    }

    /** 사용자 정보 불러오기 상태 **/
    IEnumerator LoadUserInfoStateEnter()
    {
        UIPopupBase popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("user_info_check");

        // Fetches the user profile. An account that exists but has no nickname is sent to
        // CreateAccountState to choose one.
        StartCoroutine(apiManager.ApiGetUserInfo(delegate(ApiHttpResult result)
        {
            if (result.isHttpStatusError)
            {
                CurrentState = State.NetworkErrorState;
                return;
            }
            if (result.isApiError)
            {
                popup.OnPopupCancel();
                apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase)
                {
                    CurrentState = State.NetworkErrorState;
                });
                return;
            }

            // An empty nickname counts as an unfinished account, so the loading popup is closed
            // before the nickname popup takes over.
            if (string.IsNullOrEmpty(appManager.userInfo.nickname))
            {
                popup.OnPopupCancel();
                CurrentState = State.CreateAccountState;
                return;
            }

            CurrentState = State.LoadGameDataState;
        }));
        yield break;
    }

    /** 게임 데이터 로딩 **/
    IEnumerator LoadGameDataStateEnter()
    {
        // Calls twelve list APIs one after another, each in the same loop form: the request is
        // issued once, the loop yields frames until ApiLoadDataResult sets load_success, and a
        // failure clears load_start so the next frame sends the request again. After that, banner
        // and gacha images that are not cached are downloaded one by one.
        UIPopupBase popup = GetPopupLoading();
        popup.PopupText = appManager.GetSystemText("server_connecting");

        // Both flags are cleared before each request, so a leftover true from the previous step
        // cannot end this loop early.
        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiPurchaseCrystalInfo(ApiLoadDataResult));
            }
            yield return null;
        }
        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiPurchaseMonthlyAmount(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiGetUnitList(ApiLoadDataResult));
            }
            yield return null;
        }
        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiTeamListLoad(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiClearStageList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiAttendance(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiAchievementList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiPostBoxList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiGetUserFriendList(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiCollection(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true;
                StartCoroutine(apiManager.ApiEventInfomation(ApiLoadDataResult));
            }
            yield return null;
        }

        load_success = load_start = false;
        while (!load_success)
        {
            if (!load_start)
            {
                load_start = true; 
                StartCoroutine(apiManager.ApiEventBannerList(ApiLoadDataResult));
            }
            yield return null;
        }

        // Each uncached main banner is fetched into the cache and the request is disposed right
        // after completing.
        for (int i = 0; i < appManager.bannerMainList.Count; ++i)
        {
            if (!AppManager.IsCached(appManager.bannerMainList[i].resource_url))
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.bannerMainList[i].resource_url);
                yield return www;
                www.Dispose();
                www = null;
            }
        }

        for (int i = 0; i < appManager.bannerShopList.Count; ++i)
        {
            if (!AppManager.IsCached(appManager.bannerShopList[i].resource_url))
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.bannerShopList[i].resource_url);
                yield return www;
                www.Dispose();
                www = null;
            }
        }

        for (int i = 0; i < appManager.bannerFriendList.Count; ++i)
        {
            if (!AppManager.IsCached(appManager.bannerFriendList[i].resource_url))
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.bannerFriendList[i].resource_url);
                yield return www;
                www.Dispose();
                www = null;
            }
        }
		for (int i = 0; i < appManager.GachaEvent.Count; i++)
        {
            // Entries with an empty event_banner_img are skipped; only named images that are not
            // yet cached are downloaded.
            if (appManager.GachaEvent[i].event_banner_img != string.Empty && !AppManager.IsCached(appManager.GachaEvent[i].event_banner_img))
            {
                WWW www = appManager.LoadFromCacheOrDownload(appManager.GachaEvent[i].event_banner_img);
                yield return www;
                www.Dispose();
                www = null;
            }
        }

        // Closes the loading popup only after every list and image step above has finished.
        popup.OnPopupCancel();
        CurrentState = State.CheckSaveGameState;
    }

    /// <summary>
    /// Shared callback for the loops in LoadGameDataStateEnter; it only changes the two flags, and
    /// the loop decides what happens next.
    /// </summary>
    void ApiLoadDataResult(ApiHttpResult result)
    {
        // On a transport error, clearing load_start makes the waiting loop send the same request
        // again on the next frame.
        if (result.isHttpStatusError)
        {
            load_start = false;
            return;
        }
        // On a server error the loading popup is closed and the error shown. Closing the error
        // reopens the loading popup through GetPopupLoading and clears load_start, so that request
        // is retried.
        if (result.isApiError)
        {
            popupLoading.OnPopupCancel();
            apiManager.ShowApiErrorPopup(result, delegate(UIPopupBase popupBase)
			{
                UIPopupBase popup = GetPopupLoading();
                load_start = false;
            });
            return;
        }

        // Success lets the waiting loop end and go on to the next API.
        load_success = true;
    }

    /** 저장된 상태가 있는지 체크 함수 **/
    IEnumerator CheckSaveGameStateEnter()
    {
		// With a saved game present, the player chooses between resuming and discarding it;
		// without one, the flow goes through CompleteState to ExitState.
		if (GameSave.Exists())
		{
			UIPopupBase popup = UIPopupBase.Push("ui_popup_common_OkCancel");
            popup.PopupText = dataManager.GetGameText("text_save_game_play");
            // The Ok and Cancel labels are switched to the yes and no texts through their locale
            // keys.
            UILocaleText text = popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
            text.findKey = "btn_yes";
            text.ApplyLableValue();

            text = popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
            text.findKey = "btn_no";
            text.ApplyLableValue();

            popup.onPopupMessage = delegate(UIPopupBase popupBase)
            {
                UIPopupBase.Pop(popupBase);
                if (popupBase.popupParam.msg == UIPopupMsg.Ok)
                {
                    GameSaveData saveData;
                    // Only a successful load resumes, by setting GameSave.SaveGameMode and loading
                    // the LoadingUI scene. Empty data and every other result report an error,
                    // delete the save file and exit normally.
                    switch (GameSave.Load(out saveData))
                    {
                        case GameSave.ResultLoad.Success:
                            GameSave.SaveGameMode = true;
                            Application.LoadLevel(SceneMode.LoadingUI.ToString());
                            break;

                        case GameSave.ResultLoad.Empty_Data:
                        default:
                            {
                                UIPopupBase ok_popup = UIPopupBase.Push("ui_popup_common_ok");
                                ok_popup.PopupTextKey = "savedata_error";
                                ok_popup.onPopupMessage = delegate(UIPopupBase popupTextBase)
                                {
                                    GameSave.RemoveSaveFile();
                                    UIPopupBase.Pop(popupTextBase);
                                    CurrentState = State.ExitState;
                                };
                            }
                            break;
                    }
                }
                else
                {
                    // When SetEventMessage(TutorialSave) returns true, discarding needs a second
                    // confirmation; otherwise the save is deleted at once and the scene exits.
                    if (TutorialManager.SetEventMessage(TutorialEvent.TutorialSave))
                    {
                        UIPopupBase confirm_popup = UIPopupBase.Push("ui_popup_common_OkCancel");
                        confirm_popup.PopupText = dataManager.GetGameText("text_tutorial_exit");
                        UILocaleText text2 = confirm_popup.transform.FindChild("btn_ok/Label").GetComponent<UILocaleText>();
                        text2.findKey = "btn_yes";
                        text2.ApplyLableValue();

                        text2 = confirm_popup.transform.FindChild("btn_cancel/Label").GetComponent<UILocaleText>();
                        text2.findKey = "btn_no";
                        text2.ApplyLableValue();

                        confirm_popup.onPopupMessage = delegate(UIPopupBase popupBase3)
                        {
                            if (popupBase3.popupParam.msg == UIPopupMsg.Ok)
                            {
                                GameSave.RemoveSaveFile();
                                CurrentState = State.ExitState;
                            }
                            else
                            {
                                // Cancel restarts this coroutine directly rather than through
                                // CurrentState. The resume question is asked again while the state
                                // stays CheckSaveGameState.
                                StartCoroutine(CheckSaveGameStateEnter());
                            }

                            UIPopupBase.Pop(popupBase3);
                            return;
                        };
                    }
                    else
                    {
                        GameSave.RemoveSaveFile();
                        CurrentState = State.ExitState;
                    }
                }
            };

        }
		else
		{
			CurrentState = State.CompleteState;
		}
        yield return null;
    }

    /** 시작 완료 상태 **/
    IEnumerator CompleteStateEnter()
    {
        // No work of its own; it passes straight on to ExitState.
        CurrentState = State.ExitState;
        yield break;
    }

	/** Exit 모드 상태 **/
	IEnumerator ExitStateEnter()
	{
		// The title music and the loading panel fade out over the same 1.2 s before the resource
		// cache is cleared and the next scene loads.
		float animTime = 1.2f;

		// audio_id is the BGM handle stored in StartStateEnter.
		soundManager.FadeToVolume(audio_id, animTime, 0, 0);
        HOTween.To(ui_loading, animTime, "alpha", 0);
		yield return new WaitForSeconds(animTime);

		ResourceHelper.ClearCache();
		MainGNBScene.loadGNBLayer = GNBLayerMode.GNB_Main;
        // SetEventMessage(Prologue) returning true sends the player to the Prologue scene;
        // otherwise MainGNB loads, opening on the main GNB layer.
        if (!TutorialManager.SetEventMessage(TutorialEvent.Prologue))
        {
            Application.LoadLevel(SceneMode.MainGNB.ToString());
        }
        else
        {
            Application.LoadLevel(SceneMode.Prologue.ToString());
        }
	}

    /// <summary>
    /// Returns to whatever lastState holds, so the step that failed runs its Enter coroutine again.
    /// </summary>
    IEnumerator NetworkErrorStateEnter()
    {
        CurrentState = lastState;
        yield break;
    }

    /// <summary>
    /// Builds the restore question popup with yes/no labels but no callback; each caller sets
    /// onPopupMessage itself.
    /// </summary>
    UIPopupBase GetPopupRestore()
    {
        UIPopupBase popup = UIPopupBase.Push("ui_popup_topBottom_OkCancel");
        popup.PopupTitle = appManager.GetSystemText("backup_restore_text");
        popup.PopupText = appManager.GetSystemText("backup_confirm");

        UILabel label = popup.transform.FindChild("btn_cancel").GetComponentInChildren<UILabel>();
        label.text = appManager.GetSystemText("btn_no");
        label = popup.transform.FindChild("btn_ok").GetComponentInChildren<UILabel>();
        label.text = appManager.GetSystemText("btn_yes");

        return popup;
    }

    /// <summary>
    /// Keeps a single loading popup for the whole scene. It is created on first use, and later
    /// calls reopen it if it was closed.
    /// </summary>
    UIPopupBase GetPopupLoading()
    {
        if (popupLoading == null)
        {
            popupLoading = UIPopupBase.Push("ui_popup_loading");
            popupLoading.BGEnable = false;
            popupLoading.PopupText = appManager.GetSystemText("server_connecting");
            // The message callback only disables the popup instead of popping it, so the instance
            // survives and later calls can reopen it with PopupOpen.
            popupLoading.onPopupMessage = delegate(UIPopupBase popupBase) 
            {
                popupLoading.PopupEnable = false;
            };
        }
        else
        {
            // Reopens the popup only when it is disabled, so repeated calls while it is showing do
            // not replay its opening.
            if (!popupLoading.PopupEnable)
            {
                popupLoading.PopupEnable = true;
                popupLoading.PopupOpen();
            }
        }
        return popupLoading;
    }

    /// <summary>
    /// Creates a new download popup each time it is called. ResourceUpdateStateEnter closes it with
    /// OnPopupCancel after downloading, and this callback pops it.
    /// </summary>
    UIPopupDownload GetPopupDownload()
    {
        UIPopupDownload d_popup = (UIPopupDownload)UIPopupBase.Push("ui_popup_download");
        d_popup.BGEnable = false;
        d_popup.PopupTitle = appManager.GetSystemText("patch_downloading");
        d_popup.PopupText = appManager.GetSystemText("transfer_r\u200Becommendation");
        d_popup.onPopupMessage = delegate(UIPopupBase popupBase)
        {
            UIPopupBase.Pop(popupBase);
        };
        return d_popup;
    }
    #endregion
}
