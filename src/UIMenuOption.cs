/*
 * Builds one of four option screens, chosen by Option_State set on the component: a menu of
 * buttons that open the sub-screens, sound volume sliders, production skip toggles, or game
 * toggles. Awake finds the child objects of the chosen screen and wires their events, Start shows
 * the matching title in the navigation bar, and OnDestroy saves user options. Toggle handlers
 * write straight into AppManager settings, reading the toggle array that Awake filled by button
 * index. Slider drags update FGSoundManager volumes live and save them when the drag ends, while
 * the push toggle goes through a server call and reverts itself on failure.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class UIMenuOption : UIGNBLayer
{
    /// <summary>
    /// Selects which screen this component drives; each value has its own branch in Awake and in
    /// Start.
    /// </summary>
    public enum OPTION
    {
        OPTION,
        SOUND_OPTION,
        PRODUCTION_OPTION,
        GAME_OPTION,
    }

    public OPTION Option_State;

    private Transform trans;
    //사운드 옵션
    private UISlider soundValue;
    private UISlider soundEffectValue;
    private UISlider soundVoiceValue;
    /// <summary>
    /// Mute icons, each shown while the matching volume is exactly 0.
    /// </summary>
    private GameObject mute_sound;
    private GameObject mute_sound_effect;
    private GameObject mute_voice;
    /// <summary>
    /// Filled only for the production and game screens. Index i holds the UIToggle of child
    /// btn_{i:00}, or stays null when no child has that name.
    /// </summary>
    private UIToggle[] toggle;

    private ApiManager apiManager;
    void Awake()
    {
        trans = transform;
        apiManager = Singleton<ApiManager>.Instance;
        switch (Option_State)
        {
            case OPTION.OPTION:
                {

                    Transform trans_child = trans.FindChild("btn_group");
                    // Buttons are named btn_00, btn_01 and so on. For child index 2 the name is
                    // btn_02 and the click calls OnClickButton02 by name, so a new button needs a
                    // method with the matching name.
                    for (int i = 0; i < trans_child.childCount; i++)
                    {
                        string strBtnName = string.Format("{0:00}", i);
                        Transform btn = trans_child.FindChild("btn_" + strBtnName);
                        // The loop runs over childCount indices, not over actual names, so an
                        // index whose name has no matching child is skipped.
                        if (btn != null)
                        {
                            UIEventTrigger trigger = btn.gameObject.AddComponent<UIEventTrigger>();
                            trigger.onClick.Add(new EventDelegate(this, "OnClickButton" + strBtnName));
                        }
                    }
                }
                break;
            case OPTION.SOUND_OPTION:
                {
                    soundValue = trans.FindChild("sound").GetComponent<UISlider>();
                    // Each slider starts at the current volume, so a drag begins from the stored
                    // value.
                    soundValue.value = Singleton<FGSoundManager>.Instance.SoundBGMVolume;
                    soundEffectValue = trans.FindChild("soundeffect").GetComponent<UISlider>();
                    soundEffectValue.value = Singleton<FGSoundManager>.Instance.SoundEffectVolume;
                    soundVoiceValue = trans.FindChild("soundvoice").GetComponent<UISlider>();
                    soundVoiceValue.value = Singleton<FGSoundManager>.Instance.SoundVoiceVolume;

                    // Drag events come from each slider's first child. Every drag step applies the
                    // volume at once, and the end of a drag saves the volumes.
                    UIEventTrigger trigger = soundValue.transform.GetChild(0).gameObject.AddComponent<UIEventTrigger>();
                    trigger.onDrag.Add(new EventDelegate(SoundSetting));
                    trigger.onDragEnd.Add(new EventDelegate(SoundValueSave));

                    trigger = soundEffectValue.transform.GetChild(0).gameObject.AddComponent<UIEventTrigger>();
                    trigger.onDrag.Add(new EventDelegate(SoundEffectSetting));
                    trigger.onDragEnd.Add(new EventDelegate(SoundValueSave));

                    trigger = soundVoiceValue.transform.GetChild(0).gameObject.AddComponent<UIEventTrigger>();
                    trigger.onDrag.Add(new EventDelegate(SoundVoiceSetting));
                    trigger.onDragEnd.Add(new EventDelegate(SoundValueSave));

                    //사운드 뮤트
                    mute_sound = trans.FindChild("mute_sound").gameObject;
                    mute_sound_effect = trans.FindChild("mute_sound_effect").gameObject;
                    mute_voice = trans.FindChild("mute_voice").gameObject;
                    // Mute icons are only switched on here when a volume is 0. Otherwise they keep
                    // their scene state until a drag changes them.
                    if (soundValue.value == 0f) mute_sound.SetActive(true);
                    if (soundEffectValue.value == 0f) mute_sound_effect.SetActive(true);
                    if (soundVoiceValue.value == 0f) mute_voice.SetActive(true);
                    
                    Transform button_Ok = trans.FindChild("btn_ok");
                    FGEventListener.Get(button_Ok.gameObject).onClick = OnClickBtnOk;
                }
                break;
            case OPTION.PRODUCTION_OPTION:
                {
                    Transform trans_child = trans.FindChild("btn_group");
                    // The array length equals the child count, so toggle[i] lines up with
                    // btn_{i:00}. OnClickToggle00 to 03 read indices 0 to 3.
                    toggle = new UIToggle[trans_child.childCount];
                    for (int i = 0; i < trans_child.childCount; i++)
                    {
                        string strBtnName = string.Format("{0:00}", i);
                        Transform btn = trans_child.FindChild("btn_" + strBtnName);
                        if (btn != null)
                        {
                            toggle[i] = btn.GetComponent<UIToggle>();
                            // The toggle shows the saved setting before its click handler is
                            // attached.
                            ToggleInit(toggle[i], strBtnName);
                            UIEventTrigger trigger = btn.gameObject.AddComponent<UIEventTrigger>();
                            trigger.onClick.Add(new EventDelegate(this, "OnClickToggle" + strBtnName));
                        }
                    }

                    Transform button_Ok = trans.FindChild("btn_ok");
                    FGEventListener.Get(button_Ok.gameObject).onClick = OnClickBtnOk;
                }
                break;
            case OPTION.GAME_OPTION:
                {
                    Transform trans_child = trans.FindChild("btn_group");
                    toggle = new UIToggle[trans_child.childCount];
                    for (int i = 0; i < trans_child.childCount; i++)
                    {
                        string strBtnName = string.Format("{0:00}", i);
                        Transform btn = trans_child.FindChild("btn_" + strBtnName);
                        if (btn != null)
                        {
                            toggle[i] = btn.GetComponent<UIToggle>();
                            ToggleGameOptionInit(toggle[i], strBtnName);
                            UIEventTrigger trigger = btn.gameObject.AddComponent<UIEventTrigger>();
                            // Game toggles call OnClickToggleGameNN, a handler set separate from
                            // the production toggles, even though both screens use btn_NN names.
                            trigger.onClick.Add(new EventDelegate(this, "OnClickToggleGame" + strBtnName));
                        }
                    }

                    Transform button_Ok = trans.FindChild("btn_ok");
                    FGEventListener.Get(button_Ok.gameObject).onClick = OnClickBtnOk;
                }
                break;
        }
    }

    void Start()
    {
        string str = string.Empty;
        switch (Option_State)
        {
            case OPTION.OPTION:
                str = Singleton<DataManager>.Instance.GetGameText("text_option");
                break;
            case OPTION.PRODUCTION_OPTION:
                str = Singleton<DataManager>.Instance.GetGameText("text_production_option");
                break;
            case OPTION.SOUND_OPTION:
                str = Singleton<DataManager>.Instance.GetGameText("text_sound_option");
                break;
            case OPTION.GAME_OPTION:
                str = Singleton<DataManager>.Instance.GetGameText("text_playscreen_option");
                break;
        }
        // Title text is looked up by key for each screen and shown as a subtitle in the shared
        // navigation bar.
        UIGlobalNavigation.Instance.ShowGNBTitle(str, GNBTitleType.SubTitle);
    }

    public void OnDestroy()
    {
        // Every option screen saves user options when it is destroyed, which stores the skip and
        // game flags changed by the toggles. The Unity object check skips saving when AppManager
        // no longer exists.
        AppManager app = Singleton<AppManager>.Instance;
        if(app)
            app.SaveUserOption();
    }

    void ToggleInit(UIToggle _toggle, string _str)
    {
        // Keys are the two-digit button suffixes. Any other suffix leaves the toggle as it is.
        switch (_str)
        {
            case "00":
                {
                    _toggle.Set(Singleton<AppManager>.Instance.UpgradeSkip);
                    break;
                }
            case "01":
                {
                    _toggle.Set(Singleton<AppManager>.Instance.OverLevelSkip);
                    break;
                }
            case "02":
                {
                    _toggle.Set(Singleton<AppManager>.Instance.EvolutionSkip);
                    break;
                }
            case "03":
                {
                    _toggle.Set(Singleton<AppManager>.Instance.MutationSkip);
                    break;
                }
        }
    }

    void ToggleGameOptionInit(UIToggle _toggle, string _str)
    {
        switch (_str)
        {
            case "00":
                {
                    _toggle.Set(Singleton<AppManager>.Instance.GameOption);
                    break;
                }
            case "01":
                {
                    _toggle.Set(Singleton<AppManager>.Instance.userSession.pushonoff);
                    break;
                }
        }
    }

    //버튼 클릭 시 처리 스크립트
    void OnClickButton00()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        // Opens the sound option screen as a new navigation layer. The next two handlers do the
        // same for the production and game screens.
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Option_Sound);
    }
    void OnClickButton01()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Option_Production);
    }
    void OnClickButton02()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Option_Game);
    }
    void OnClickToggle00()
    {
        // Stores the toggle's value as it is when the click event runs. The value reaches storage
        // later, through OnDestroy.
        Singleton<AppManager>.Instance.UpgradeSkip = toggle[0].value;
    }
    void OnClickToggle01()
    {
        Singleton<AppManager>.Instance.OverLevelSkip = toggle[1].value;
    }
    void OnClickToggle02()
    {
       Singleton<AppManager>.Instance.EvolutionSkip = toggle[2].value;
    }
    void OnClickToggle03()
    {
        Singleton<AppManager>.Instance.MutationSkip = toggle[3].value;
    }

    void OnClickToggleGame00()
    {
        Singleton<AppManager>.Instance.GameOption = toggle[0].value;
    }

    void OnClickToggleGame01()
    {
        // Push on/off is sent to the server instead of being stored locally. The progress
        // indicator stays up until the callback runs.
        apiManager.ShowProgress = true;
        StartCoroutine(apiManager.ApiSavePushState(toggle[1].value, result =>
        {
            apiManager.ShowProgress = false;
            // On HTTP failure the toggle is reset to the session's stored push flag, which undoes
            // the user's click.
            if (result.isHttpStatusError)
            {
                toggle[1].Set(Singleton<AppManager>.Instance.userSession.pushonoff);
                return;
            }
            if (result.isApiError)
            {
                // On API error the toggle is reset only when the error popup closes.
                apiManager.ShowApiErrorPopup(result, popupBase =>
                {
                    toggle[1].Set(Singleton<AppManager>.Instance.userSession.pushonoff);
                });
                return;
            }

        }));

    }

    //사운드 설정
    void SoundSetting()
    {
        // Runs on every drag step, so BGM volume follows the slider live. A value of 0 shows the
        // mute icon and any higher value hides it.
        Singleton<FGSoundManager>.Instance.SoundBGMVolume = soundValue.value;
        if (soundValue.value == 0f) mute_sound.SetActive(true);
        else mute_sound.SetActive(false);
    }

    void SoundEffectSetting()
    {
        Singleton<FGSoundManager>.Instance.SoundEffectVolume = soundEffectValue.value;
        if (soundEffectValue.value == 0f) mute_sound_effect.SetActive(true);
        else mute_sound_effect.SetActive(false);
    }

    void SoundVoiceSetting()
    {
        Singleton<FGSoundManager>.Instance.SoundVoiceVolume = soundVoiceValue.value;
        if (soundVoiceValue.value == 0f) mute_voice.SetActive(true);
        else mute_voice.SetActive(false);
    }

    void SoundValueSave()
    {
        // Saves all three volumes at once, so the end of any slider's drag also saves the other
        // two.
        Singleton<FGSoundManager>.Instance.SaveSounddVolume();
    }

    void OnClickBtnOk()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
        // Plays the click sound and returns to the previous navigation layer.
        OnGNBLayerBack();
    }
}
