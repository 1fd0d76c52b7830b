/*
 * Runs a collection menu. Awake binds each numbered button under btn_group to a handler chosen by
 * its two-digit index. Start shows the new-novel badge and the subtitle. The handlers either open
 * another layer, raise a UI button event or load the prologue scene. All handlers share the
 * is_click flag, and this class only ever sets it to true, so only the first press on any button
 * acts while this layer lives.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UICollection : UIGNBLayer
{
    Transform trans;

    bool is_click = false;

    void Awake()
    {
        trans = transform;
        Transform tf = trans.FindChild("btn_group");

        // Children must be named btn_00, btn_01 and so on, in order. Child 3 is looked up as
        // btn_03 and bound to OnClickButton03. If a name is absent, FindChild returns null and the
        // AddComponent call throws.
        for (int ii = 0; ii < tf.childCount; ii++)
        {
            string number = string.Format("{0:00}", ii);

            UIEventTrigger ets = tf.FindChild("btn_" + number).gameObject.AddComponent<UIEventTrigger>();

            // The delegate is bound by method name, so handler names must keep the OnClickButtonNN
            // pattern.
            ets.onClick.Add(new EventDelegate(this, "OnClickButton" + number));
        }
    }

    void Start()
    {
        CheckNovelCount();

        UIGlobalNavigation.Instance.ShowGNBTitleKey("text_unit_book", GNBTitleType.SubTitle);
    }

    // 도감 소설
    void CheckNovelCount()
    {
        UILabel ui_noti = trans.FindChild("noti_collection").GetComponent<UILabel>();

        // check all
        int count = Singleton<DataManager>.Instance.GetNovelNewCount();

        // The badge appears only for a positive count. Zero or a negative count hides it.
        if (count > 0)
        {
            ui_noti.gameObject.SetActive(true);
            ui_noti.text = string.Format("{0}", count);
        }
        else
        {
            ui_noti.gameObject.SetActive(false);
        }
    }

    void OnClickButton00()
    {
        if (is_click)
            return;

        is_click = true;

        ClickSound();

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_UnitBook);
    }
    void OnClickButton01()
    {
        if (is_click)
            return;

        is_click = true;

        ClickSound();

        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.Unit_TeamEmblem);
    }
    void OnClickButton02()
    {
        if (is_click)
            return;

        is_click = true;

        ClickSound();

        AppManager.OnEventButtonUI(ButtonEvent.MINI_NOVEL.ToString());
    }
    void OnClickButton03()
    {
        if (is_click)
            return;

        is_click = true;

        // Sound is stopped before the scene switch so nothing carries over into the prologue.
        Singleton<FGSoundManager>.Instance.StopAll();
        ClickSound();

        StartCoroutine(LoadScenePrologue());
    }

    void ClickSound()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
    }

    IEnumerator LoadScenePrologue()
    {
        float delta_time = 0;

        MainGNBScene.loadGNBLayer = GNBLayerMode.Unit_Collection;

        AsyncOperation async = Application.LoadLevelAsync(SceneMode.Prologue.ToString());

        // With activation held, Unity stops reporting progress at 0.9 until activation is allowed,
        // which is why the first loop waits for 0.9 and not 1.
        async.allowSceneActivation = false;

        while (async.progress < 0.9f)
        {
            delta_time += Time.unscaledDeltaTime;

            yield return null;
        }

        // Pads the total wait to at least 0.35 s of unscaled time. If loading reached 0.9 after
        // 0.1 s, this loop waits about 0.25 s more. Unscaled time keeps the wait working even when
        // timeScale is zero.
        while (delta_time < 0.35f)
        {
            delta_time += Time.unscaledDeltaTime;

            yield return null;
        }

        async.allowSceneActivation = true;
    }
}
