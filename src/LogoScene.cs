/*
 * Shows a boot sequence: a four-line warning fades in and out, then two logo textures fade in and
 * out one after the other, and then the Intro scene loads. Each Enter coroutine ends by assigning
 * the next CurrentState, so the order is StartState, WarningFadeState, ExitState. The HOTween
 * fades run alongside each coroutine, and the WaitForSeconds calls set the pacing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;

public class LogoScene:StateMachineBase
{
    // ==========================
    enum State
    {
        StartState,
        WarningFadeState,
        ExitState,
    }
    // ==========================
    [SerializeField]
    Texture[] logo_textures;
    int cur_index = 0;
    // --------------------------
    UITexture ui_background;
    UISprite ui_warning_msg;


    /// <summary>
    /// Fills the four warning labels from AppManager system text. It also sets the background alpha
    /// to 0 so no logo shows before its fade starts.
    /// </summary>
    protected override void OnAwake()
    {
        AppManager app_manager = AppManager.Instance;

        Transform tran = transform;

        ui_background = tran.FindChild("ui_background").GetComponent<UITexture>();
        ui_background.alpha = 0;

        ui_warning_msg = tran.FindChild("ui_warning_msg").GetComponent<UISprite>();

        UILabel label = null;

        label = ui_warning_msg.transform.FindChild("ui_text01").GetComponent<UILabel>();
        label.text = app_manager.GetSystemText("app_warning_msg01");

        label = ui_warning_msg.transform.FindChild("ui_text02").GetComponent<UILabel>();
        label.text = app_manager.GetSystemText("app_warning_msg02");
        
        label = ui_warning_msg.transform.FindChild("ui_text03").GetComponent<UILabel>();
        label.text = app_manager.GetSystemText("app_warning_msg03");
        
        label = ui_warning_msg.transform.FindChild("ui_text04").GetComponent<UILabel>();
        label.text = app_manager.GetSystemText("app_warning_msg04");

        ui_warning_msg.gameObject.SetActive(true);

        CurrentState = State.StartState;
    }

    void Start()
    {
        // Silences any sound still playing and asks NativeManager for auto login while the
        // sequence runs.
        FGSoundManager.Instance.StopAll();
        NativeManager.Instance.CallGoogleAutoLogin();
    }

    //스타트 코루틴
    IEnumerator StartStateEnter()
    {
        cur_index = 0;

        ui_warning_msg.gameObject.SetActive(true);
        ui_warning_msg.alpha = 0;
        HOTween.To(ui_warning_msg, 0.5f, "alpha", 1f);

        // The 0.5 s fade-in runs inside this 2.5 s wait, so the warning is fully shown for about 2
        // s. The next 0.5 s wait matches the fade-out, so the object is switched off only once it
        // is transparent.
        yield return new WaitForSeconds(2.5f);

        HOTween.To(ui_warning_msg, 0.5f, "alpha", 0f);

        yield return new WaitForSeconds(0.5f);

        ui_warning_msg.gameObject.SetActive(false);


        CurrentState = State.WarningFadeState;
        
        yield break;
    }

    IEnumerator WarningFadeStateEnter()
    {
        ui_background.alpha = 0;
        // Only entries 0 and 1 of logo_textures are used, so the inspector array needs at least
        // two. Each logo takes 2.0 s, with its fade-in inside that, plus a 0.5 s fade-out, about 5
        // s for both.
        ui_background.mainTexture = logo_textures[0];
        ui_background.MakePixelPerfect();
        HOTween.To(ui_background, 0.5f, "alpha", 1f);
        yield return new WaitForSeconds(2.0f);

        HOTween.To(ui_background, 0.5f, "alpha", 0f);
        yield return new WaitForSeconds(0.5f);

        ui_background.mainTexture = logo_textures[1];
        ui_background.MakePixelPerfect();
        HOTween.To(ui_background, 0.5f, "alpha", 1f);
        yield return new WaitForSeconds(2.0f);

        HOTween.To(ui_background, 0.5f, "alpha", 0f);
        yield return new WaitForSeconds(0.5f);

        CurrentState = State.ExitState;

        yield break;
    }

    IEnumerator ExitStateEnter()
    {
        // The scene is loaded by the enum member's name, so a scene with exactly that name must be
        // in the build.
        Application.LoadLevel(SceneMode.Intro.ToString());

        yield break;
    }


}
