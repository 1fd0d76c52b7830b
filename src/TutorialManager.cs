/*
 * Runs a scripted tutorial overlay on top of the game's NGUI screens as a state machine.
 * SetEventMessage turns the server-saved tutorial level and a scene event into a TutorialMode,
 * OnEventMessage maps that mode and event to a TutorialState, and each state has a same-named
 * Enter coroutine that scripts one sequence of prompts. The coroutines share one set of overlay
 * widgets (dimmed background, clipped focus hole, pulsing rings, finger, arrow, sliding NPC
 * dialog) and block on small wait routines that install a one-shot click handler and poll until it
 * clears itself. Dialog lines come from a static list loaded once from JSON, looked up by
 * current_mode, current_step and a rising current_text_no that every Enter coroutine resets.
 * Finishing a mode is written to the server by SaveCurrentMode, which retries on errors and
 * updates the local tutorial_level before running its callback.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CodeStage.AntiCheat.ObscuredTypes;
using Holoville.HOTween;
using Holoville.HOTween.Core;

/// <summary>
/// 튜토리얼 매니저.
/// </summary>
public class TutorialManager : StateMachineBase
{
    // 튜토리얼을 제어하는 구조
    // 상태패턴에 기반하고 있음. 
    public enum TutorialMode
    {
        /// <summary>
        /// These values line up with userInfo.tutorial_level as SetEventMessage reads it: the
        /// stored number is the mode last saved as finished, and the mode to run is that number
        /// plus one, with NewUser and None handled as special cases there.
        /// </summary>
        NewUser = -1,               // 신규
        None = 0,                   // 튜토리얼 없음
        IntroMode = 1,
        GachaMode = 2,
        TeamSettingMode = 3,
        EnchantMode = 4,
        OverLevelMode = 5,
        MaxLevelMode = 6,
        EvolutionMode = 7,
        HelperSelectMode = 8,
        MainSceneMode = 9,

        /// <summary>
        /// Upper bound. A computed level of 10 or more fails every test in SetEventMessage, so it
        /// returns false for any event and no state starts.
        /// </summary>
        Max = 10
    }

    /// <summary>
    /// Each value is mode times 1000 plus step, e.g. EnchantState02 = 4 * 1000 + 2 = 4002. Every
    /// value has a same-named Enter coroutine below, and that coroutine sets current_step to the
    /// value's last digit, which also keys the dialog lookup.
    /// </summary>
    private enum TutorialState
    {
        IntroState01 = 1001,
        IntroState02 = 1002,
        GachaState01 = 2001,
        GachaState02 = 2002,
        TeamSettingState01 = 3001,
        EnchantState01 = 4001,
        EnchantState02 = 4002,
        OverLevelState01 = 5001,
        OverLevelState02 = 5002,
        MaxLevelState01 = 6001,
        MaxLevelState02 = 6002,
        EvolutionState01 = 7001,
        EvolutionState02 = 7002,
        HelperSelectState01 = 8001,
        MainSceneState01 = 9001
    }

    /// <summary>
    /// IntroState01Enter writes this fixed selection into DataManager before loading the battle.
    /// The chapter id is the act id times 100 plus 1, and the stage id is the chapter id times 100
    /// plus 1 (901, 90101, 9010101).
    /// </summary>
    public const int TutorialActId = 901;
    public const int TutorialChapterId = 90101;
    public const int TutorialStageId = 9010101;
        
    // UI
    private GameObject ui_popup_property;
    /// <summary>
    /// UIShowPopupAttackType and UIShowPopupProperty switch these popups on and off. Their OK
    /// action reaches the stored callback through OnClickPopupOk.
    /// </summary>
    private GameObject ui_popup_attacktype;

    /// <summary>
    /// UISetFocuseMask activates this panel. UIFocusMarkAsChanged sets its baseClipRegion to the
    /// rectangle of ui_focus, which is its child.
    /// </summary>
    private UIPanel ui_panel_mask;

    /// <summary>
    /// The background sprite does several jobs. Its alpha backs IsVisibleScreenBack, its listener
    /// is the target of ScreenClickWaitRoutine and of the onPress hooks in the battle script, and
    /// states switch its enabled flag on and off around game actions.
    /// </summary>
    private UISprite ui_background;
    /// <summary>
    /// The focus widget is placed and sized by UISetFocusPosition, and its click listener drives
    /// FocusMaskClickWaitRoutine and the skill-button step of the battle script.
    /// </summary>
    private UIWidget ui_focus;

    /// <summary>
    /// Up to three ring groups can pulse at once at different positions. Groups 2 and 3 are shown
    /// only when UIShowRing receives a nonzero position for them.
    /// </summary>
    private GameObject ui_ring_group;
    /// <summary>
    /// InitUI fills these arrays from the group objects, inactive children included. UITweenRing
    /// starts the sprites of one array one after another to stagger the pulses.
    /// </summary>
    private UISprite[] ui_ring;
    private GameObject ui_ring_group2;
    private UISprite[] ui_ring2;
    private GameObject ui_ring_group3;
    private UISprite[] ui_ring3;

    /// <summary>
    /// The finger sprite is the pointing hint. UITweenFingerAnimation swaps its sprite name to
    /// blink it, and the battle script also moves it with a separate position tween.
    /// </summary>
    private UISprite ui_finger;
    /// <summary>
    /// The first child of the finger, shown when UIShowFinger is called with isTap true.
    /// </summary>
    private GameObject ui_tap;

    private UISprite ui_arrow;

    /// <summary>
    /// The NPC dialog window. UIShowNPCWindow slides it in and out horizontally,
    /// UISetNPCWindowPosition sets its height, ui_npc_desc holds the line and btn_next blinks once
    /// a line is fully shown.
    /// </summary>
    private UIWidget ui_npc_window;
    private UILabel ui_npc_desc;
    private UISprite btn_next;

    /// <summary>
    /// The wait routines assign onClick or onPress on these listeners, and they use a handler that
    /// has set itself back to null as the signal that the user acted.
    /// </summary>
    private FGEventListener eventFocus;
    private FGEventListener eventBackground;

    /// <summary>
    /// GetRaycast turns these colliders off briefly. UISetFocusPosition sizes focusCollider, and
    /// states switch npcCollider to control whether the dialog can be tapped.
    /// </summary>
    private BoxCollider2D bgCollider;
    private BoxCollider2D npcCollider;
    private BoxCollider2D focusCollider;
    /// <summary>
    /// This value is subtracted from the focus width and height to size its collider. A 150 x 150
    /// focus gets a 130 x 130 collider, so the clickable area is smaller than the visible hole.
    /// </summary>
    private const int maskCorrectionValues = 20;

    /// <summary>
    /// Wraps the dialog label, so assigning null clears the shown text.
    /// </summary>
    private string NPCText
    {
        get { return ui_npc_desc.text; }
        set { ui_npc_desc.text = value; }
    }

    /// <summary>
    /// Setting true gives 0.4 alpha (dimmed). Setting false gives 0.01 rather than 0, and the
    /// getter treats anything at or below 0.01 as not visible, so reading it right after setting
    /// false returns false.
    /// </summary>
    private bool IsVisibleScreenBack
    {
        get { return (ui_background.alpha > 0.01f); }
        set { ui_background.alpha = (value ? 0.4f : 0.01f); }
    }

    /// <summary>
    /// Resolves every overlay widget by a fixed path under this transform, so the paths must match
    /// the ui_tutorial prefab hierarchy. A renamed or moved child makes the lookup fail and the
    /// following member access throw.
    /// </summary>
    private void InitUI()
    {
        // 팝업
        Transform obj_root = transform;
        // The popups are taken as GameObjects because they are only ever switched with SetActive.
        ui_popup_property = obj_root.FindChild("ui_popup_property").gameObject;
        ui_popup_attacktype = obj_root.FindChild("ui_popup_attacktype").gameObject;

        // 컨텐츠
        ui_background = obj_root.FindChild("ui_panel_bg/ui_background").GetComponent<UISprite>();

        // The background's listener and collider come from the same object as the sprite.
        eventBackground = FGEventListener.Get(ui_background.gameObject);
        bgCollider = ui_background.GetComponent<BoxCollider2D>();

        // The mask panel and the focus widget inside it must both exist. UIFocusMarkAsChanged
        // copies the focus rectangle into the panel's clip region.
        ui_panel_mask = obj_root.FindChild("ui_panel_mask").GetComponent<UIPanel>();

        // The focus widget's listener and collider are cached here so UISetFocusPosition and
        // GetRaycast can reach them.
        ui_focus = obj_root.FindChild("ui_panel_mask/ui_focus").GetComponent<UIWidget>();
        eventFocus = FGEventListener.Get(ui_focus.gameObject);
        focusCollider = ui_focus.GetComponent<BoxCollider2D>();

        // The tap indicator is taken as the finger's child at index 0, so the finger object needs
        // that child first.
        ui_finger = obj_root.FindChild("ui_finger").GetComponent<UISprite>();
        ui_tap = ui_finger.transform.GetChild(0).gameObject;

        // GetComponentsInChildren also returns a UISprite on the group object itself if it has
        // one, and passing true includes inactive children, which matters because UIShowRing
        // deactivates them.
        ui_ring_group = obj_root.FindChild("ui_ring_group").gameObject;
        ui_ring = ui_ring_group.GetComponentsInChildren<UISprite>(true);

        ui_ring_group2 = obj_root.FindChild("ui_ring_group2").gameObject;
        ui_ring2 = ui_ring_group2.GetComponentsInChildren<UISprite>(true);

        ui_ring_group3 = obj_root.FindChild("ui_ring_group3").gameObject;
        ui_ring3 = ui_ring_group3.GetComponentsInChildren<UISprite>(true);

        // The dialog window gets its own click forwarding below and its collider is cached for the
        // states to toggle.
        ui_npc_window = obj_root.FindChild("ui_npc_window").GetComponent<UIWidget>();
        npcCollider = ui_npc_window.GetComponent<BoxCollider2D>();

        // A click on the NPC window runs the handler that the background currently holds. A tap on
        // the dialog therefore ends ScreenClickWaitRoutine just like a tap on the backdrop, and
        // does nothing when no background handler is set.
        FGEventListener.Get(ui_npc_window.gameObject).onClick = () =>
        {
            // npcCollider is off only for the duration of the forwarded handler and is switched
            // back on afterwards.
            npcCollider.enabled = false;
            if (eventBackground.onClick != null)
            {
                eventBackground.onClick();
            }
            npcCollider.enabled = true;
        };

        // The dialog label and next-button sprite are children of the window, so they slide with
        // it.
        ui_npc_desc = obj_root.FindChild("ui_npc_window/ui_npc_desc").GetComponent<UILabel>();
        btn_next = obj_root.FindChild("ui_npc_window/btn_next").GetComponent<UISprite>();

        ui_arrow = obj_root.FindChild("ui_arrow").GetComponent<UISprite>();

        // 초기화
        NPCText = null;

        // The overlay starts with everything hidden until a state shows what it needs.
        UIDisableAll();
    }

    /// <summary>
    /// Resets the overlay to blank. It turns the mask off, stops the rings and their tweens, kills
    /// the finger tween, hides the NPC window at once (force mode, no slide) and hides the arrow.
    /// Every Enter coroutine calls it while preparing its step, so visuals from the previous step
    /// do not carry over.
    /// </summary>
    private void UIDisableAll()
    {
        UISetFocuseMask(false);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        UIShowFinger(false, Vector3.zero);
        UIShowNPCWindow(false, true);
        UIShowArrow(false, Vector3.zero, 0.0f);
    }

    private void OnClickBackground()
    {
    }

    private void OnPressFocus(bool is_press)
    {
        GameObject obj = GetRaycast(Input.mousePosition);
    }

    private void OnClickFocus()
    {
        GameObject obj = GetRaycast(Input.mousePosition);
    }

    /// <summary>
    /// OnClickPopupOk.
    /// </summary>
    public void OnClickPopupOk()
    {
        // Runs whichever callback the last UIShowPopupAttackType or UIShowPopupProperty call
        // stored. Nothing happens when that callback is null.
        if (onClickPopupOk != null)
        {
            onClickPopupOk();
        }
    }

    /// <summary>
    /// 배경을 터치할때까지 기다린다.
    /// </summary>
    private IEnumerator ScreenClickWaitRoutine()
    {
        // Installs a one-shot handler that plays the touch sound and sets onClick back to null,
        // and the loop below yields frame by frame until that happens. Assigning onClick replaces
        // any earlier background handler.
        eventBackground.onClick = () =>
        {
            Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
            eventBackground.onClick = null;
        };

        // Waits one frame per check. This also ends on a click forwarded from the NPC window.
        while (eventBackground.onClick != null)
        {
            yield return null;
        }
    }

    /// <summary>
    /// 포커스 마스크를 터치할때까지 기다린다.
    /// </summary>
    private IEnumerator FocusMaskClickWaitRoutine(bool is_send)
    {
        // With is_send true the click is not taken from the touch point. The handler raycasts at
        // the screen position of the focus widget's centre and, if a widget is there, clears
        // itself and sends OnClick to it, so the real button under the hole reacts. If nothing is
        // hit, the handler stays and the routine keeps waiting. With is_send false, any click on
        // the focus ends the wait without forwarding.
        eventFocus.onClick = () =>
        {
            if (is_send == true)
            {
                // UICamera.currentCamera is the camera handling the current NGUI event. It
                // converts the focus centre from world space to a screen point for the raycast.
                Vector3 mask_world_position = UICamera.currentCamera.WorldToScreenPoint(ui_focus.transform.position);

                GameObject obj = GetRaycast(mask_world_position);
                if (obj != null)
                {
                    // The handler is cleared before forwarding, so the click sent to the
                    // underlying widget cannot re-enter this handler.
                    eventFocus.onClick = null;
                    obj.SendMessage("OnClick");
                }
            }
            else
            {
                // Without forwarding, the click only ends the wait.
                eventFocus.onClick = null;
            }
        };

        // Polls once per frame until the handler has cleared itself.
        while (eventFocus.onClick != null)
        {
            yield return null;
        }
    }

    /// <summary>
    /// Raycast
    /// </summary>
    private GameObject GetRaycast(Vector3 rayPos)
    {
        // Returns the widget under a screen point while ignoring the overlay itself. The focus and
        // background colliders are switched off for the raycast and switched on again afterwards,
        // so the hit is whatever game UI lies beneath. Returns null when the raycast hits nothing.
        GameObject obj = null;
        BoxCollider2D mask_collider = ui_focus.GetComponent<BoxCollider2D>();
        BoxCollider2D collider_bg = ui_background.GetComponent<BoxCollider2D>();

        mask_collider.enabled = false;
        collider_bg.enabled = false;

        // NGUI's UICamera.Raycast reports a hit and stores the hit object in
        // UICamera.hoveredObject, which is read right after.
        if (UICamera.Raycast(rayPos))
        {
            obj = UICamera.hoveredObject;
        }

        // Both colliders are switched on again whatever their state was before the call.
        mask_collider.enabled = true;
        collider_bg.enabled = true;

        return obj;
    }

    /// <summary>
    /// 마스크 위치를 셋팅한 후 호출한다
    /// </summary>
    private void UIFocusMarkAsChanged()
    {
        // Copies the focus widget's local position, cut to whole units, and its size into the mask
        // panel's clip region. Call it after moving or resizing the focus, as UISetFocusPosition
        // does, or the clip stays at the old rectangle.
        Vector3 pos = ui_focus.transform.localPosition;
        ui_panel_mask.baseClipRegion = new Vector4((int)pos.x, (int)pos.y, ui_focus.width, ui_focus.height);
    }

    /// <summary>
    /// Shows or hides the whole mask panel, focus widget included, so the focus click handler works
    /// only while the mask is on.
    /// </summary>
    private void UISetFocuseMask(bool is_mask)
    {
        ui_panel_mask.gameObject.SetActive(is_mask);
    }

    /// <summary>
    /// Moves the focus hole. The size changes only when width or height is positive, so the
    /// defaults keep the previous size. For example, (110, -425) with 150 x 150 gives a 150 x 150
    /// hole and a 130 x 130 collider at that point.
    /// </summary>
    private void UISetFocusPosition(Vector3 pos, int width = 0, int height = 0)
    {
        ui_focus.transform.localPosition = pos;

        if (width > 0 || height > 0)
        {
            ui_focus.width = width;
            ui_focus.height = height;
            // The collider is the visible size minus maskCorrectionValues in each dimension.
            focusCollider.size = new Vector2(width - maskCorrectionValues, height - maskCorrectionValues);
        }

        // Recomputes the clip region right away so the hole and the collider agree.
        UIFocusMarkAsChanged();
    }

    /// <summary>
    /// Sets the window's local position. UIShowNPCWindow later overrides only the x coordinate, so
    /// the y given here is kept.
    /// </summary>
    private void UISetNPCWindowPosition(Vector3 pos)   // 로컬
    {
        ui_npc_window.transform.localPosition = pos;
    }

    /// <summary>
    /// Shows or hides the dialog window. With is_force it switches at once and calls onComplete
    /// synchronously. Otherwise it slides horizontally and applies the final active state and
    /// onComplete when the tween ends. Enter coroutines wait on a flag set in onComplete before
    /// writing text.
    /// </summary>
    private void UIShowNPCWindow(bool is_enable, bool is_force = false, Action onComplete = null)
    {
        // The slide lasts 0.3 seconds.
        float play_time = 0.3f;

        // The forced path does not touch the position, so a window hidden by a slide stays at x
        // 640 until the next animated show resets x.
        if (is_force == true)
        {
            ui_npc_window.gameObject.SetActive(is_enable);

            if (onComplete != null)
            {
                onComplete();
            }
        }
        else
        {
            Transform trans = ui_npc_window.transform;
            Vector3 pos = trans.localPosition;

            TweenParms param = new TweenParms();
            // When showing, the window is activated first so the tween is visible. It starts from
            // x 640 and tweens to x 0.
            if (is_enable == true)
            {
                ui_npc_window.gameObject.SetActive(true);

                pos.x = 640.0f;
                trans.localPosition = pos;
                pos.x = 0.0f;
            }
            else
            {
                // When hiding, the window starts at x 0 and tweens to x 640. It stays active
                // during the slide and is deactivated in OnComplete.
                pos.x = 0.0f;
                trans.localPosition = pos;
                pos.x = 640.0f;
            }

            // Runs when the slide ends. It sets the final active state, then calls onComplete.
            param.OnComplete(() =>
            {
                ui_npc_window.gameObject.SetActive(is_enable);

                if (onComplete != null)
                {
                    onComplete();
                }
            });

            // Only localPosition is tweened. The y and z values captured above stay fixed.
            param.Prop("localPosition", pos);

            HOTween.To(trans, play_time, param);
        }
    }

    /// <summary>
    /// With true, the next-button alpha tween restarts from its start and plays, so the button
    /// blinks while waiting for a tap. With false, the tween is stopped and the button left fully
    /// opaque while text is still appearing.
    /// </summary>
    private void UITweenBtnNext(bool is_play)
    {
        TweenAlpha tween = btn_next.GetComponent<TweenAlpha>();

        if (is_play == true)
        {
            tween.ResetToBeginning();
            tween.Play(true);
        }
        else
        {
            tween.enabled = false;
            tween.value = 1.0f;
        }
    }

    private bool UINextWordAnimation()
    {
        if (textFlowCoroutine == null)
        {
            if (GetNextTutorialWord() == false)
            {
                UITweenBtnNext(true);
                return false;
            }

            UITweenBtnNext(false);
            textFlowCoroutine = StartCoroutine(UITextFlowAnimation());
        }
        else
        {
            StopCoroutine(textFlowCoroutine);
            textFlowCoroutine = null;

            NPCText = current_text;
            UITweenBtnNext(true);
        }

        return true;
    }

    /// <summary>
    /// The usual way to advance dialog. If no text animation is running, it fetches the next line
    /// and, when there is one, starts the character reveal and waits until it ends. If an animation
    /// is running, it stops it and shows the whole line at once. Callers yield on this, so the
    /// script moves on only after the line is fully displayed.
    /// </summary>
    private IEnumerator UINextWordRoutine()
    {
        // textFlowCoroutine is non-null only while UITextFlowAnimation is revealing a line.
        if (textFlowCoroutine == null)
        {
            // When there is no next line for this mode and step, the button blinks and the routine
            // returns without changing the shown text.
            if (GetNextTutorialWord() == false)
            {
                UITweenBtnNext(true);
                yield break;
            }

            UITweenBtnNext(false);
            // The handle is stored before yielding so a second call can interrupt this animation.
            textFlowCoroutine = StartCoroutine(UITextFlowAnimation());

            // Waits for the reveal to finish. UITextFlowAnimation clears the handle itself at its
            // end.
            yield return textFlowCoroutine;
        }
        else
        {
            // Completes an interrupted line. The stored full text replaces the partial one and the
            // button starts blinking.
            StopCoroutine(textFlowCoroutine);
            textFlowCoroutine = null;

            NPCText = current_text;
            UITweenBtnNext(true);
        }
    }

    /// <summary>
    /// Loads the next dialog row for current_mode and current_step into currentTutorialWord and
    /// current_text. Returns false at the end of the step's lines or on an empty line.
    /// </summary>
    private bool GetNextTutorialWord()
    {
        // Pre-increment: after an Enter coroutine resets current_text_no to 0, the first call
        // looks up row no 1, the next row 2, and so on.
        currentTutorialWord = GetTutorialWord(current_mode, current_step, ++current_text_no);
        if (currentTutorialWord != null)
        {
            // An empty word returns false but leaves the counter advanced, so the next call tries
            // the following number.
            if (string.IsNullOrEmpty(currentTutorialWord.word) == true)
            {
                return false;
            }

            current_text = currentTutorialWord.word;
            return true;
        }
        else
        {
            // A missing row resets the counter to 0, so a further call starts again at row 1 of
            // the same mode and step.
            current_text_no = 0;
            return false;
        }
    }

    /// <summary>
    /// 글자가 나오는 애니매이션
    /// </summary>
    private IEnumerator UITextFlowAnimation()
    {
        // Reveals current_text a few characters per frame. Empty or null text skips straight to
        // the final block.
        if (!string.IsNullOrEmpty(current_text))
        {
            int current_pos = 0;
            float deltaTime = 0.0f;

            NPCText = null;
            while (true)
            {
                // Advances 50 characters per second of unscaled time, so the reveal runs while
                // Time.timeScale is 0. After 0.1 s deltaTime is 5.0 and up to five characters are
                // visible.
                deltaTime += Time.unscaledDeltaTime * 50.0f;

                // next_pos is the whole number of characters due so far and millisecond keeps the
                // fraction, so no reveal time is lost when next_pos is pushed forward.
                var next_pos = (int)deltaTime;
                var millisecond = deltaTime - next_pos;

                // Nothing changes on frames where the target character count has not moved.
                if (current_pos != next_pos)
                {
                    while (current_pos < next_pos)
                    {
                        var prev_index = current_pos;

                        // NGUIText.ParseSymbol moves current_pos past recognised NGUI markup at
                        // that index. The skipped length is added to next_pos and deltaTime so
                        // tags do not use up reveal time. For example, a 9-character colour tag at
                        // index 3 with next_pos 5 moves current_pos to 12 and next_pos to 14.
                        if (NGUIText.ParseSymbol(current_text, ref current_pos))
                        {
                            next_pos += (current_pos - prev_index);
                            deltaTime = next_pos + millisecond;
                        }
                        else
                        {
                            ++current_pos;
                        }
                    }

                    // Once the end of the text is reached the loop stops. The full text is written
                    // after the loop rather than as a substring.
                    if (current_pos >= current_text.Length)
                    {
                        break;
                    }

                    // Shows the prefix up to current_pos, which never stops inside a tag that
                    // ParseSymbol skipped.
                    NPCText = current_text.Substring(0, current_pos);
                }

                // One reveal step per frame, taken after rendering.
                yield return new WaitForEndOfFrame();
            }
        }

        // Final state for both paths: full text, a cleared handle so the next UINextWordRoutine
        // call fetches a new line, and a blinking next button.
        NPCText = current_text;
        textFlowCoroutine = null;
        UITweenBtnNext(true);
        yield return null;
    }

    /// <summary>
    /// Shows up to three pulsing rings. Group 1 follows is_play, while groups 2 and 3 follow their
    /// positions, where Vector3.zero means unused. Callers hide everything by passing false and
    /// three zero vectors.
    /// </summary>
    private void UIShowRing(bool is_play, Vector3 pos, Vector3 pos2, Vector3 pos3)
    {
        // Stops the staggered start-up of a previous call and kills its looping sequences, so
        // repeated calls do not stack tweens on the same sprites.
        if (coroutineRing != null)
        {
            StopCoroutine(coroutineRing);
            coroutineRing = null;
        }

        // Sequences are killed one by one and the array is dropped, so the next UITweenRing builds
        // fresh ones.
        if (seq_ring != null)
        {
            for (int i = 0; i < seq_ring.Length; ++i)
            {
                if (seq_ring[i] != null)
                {
                    seq_ring[i].Kill();
                }
                seq_ring[i] = null;
            }

            seq_ring = null;
        }

        // Group 1 is moved to pos even when hidden. Its sprites are deactivated here, and
        // UITweenRing switches them on one at a time.
        ui_ring_group.SetActive(is_play);
        ui_ring_group.transform.localPosition = pos;
        for (int i = 0; i < ui_ring.Length; ++i)
        {
            ui_ring[i].gameObject.SetActive(false);
        }

        // Group 2 is active whenever pos2 is nonzero, but its sprites stay inactive unless
        // UITweenRing runs and reaches them. Group 3 works the same way.
        ui_ring_group2.SetActive(pos2 != Vector3.zero);
        ui_ring_group2.transform.localPosition = pos2;
        for (int i = 0; i < ui_ring2.Length; ++i)
        {
            ui_ring2[i].gameObject.SetActive(false);
        }

        ui_ring_group3.SetActive(pos3 != Vector3.zero);
        ui_ring_group3.transform.localPosition = pos3;
        for (int i = 0; i < ui_ring3.Length; ++i)
        {
            ui_ring3[i].gameObject.SetActive(false);
        }

        if (is_play)
        {
            // countPos counts the nonzero extra positions (0 to 2) and tells UITweenRing how many
            // extra groups to animate.
            int countPos = 0;

            if (pos2 != Vector3.zero)
            {
                ++countPos;
            }

            if (pos3 != Vector3.zero)
            {
                ++countPos;
            }

            coroutineRing = StartCoroutine(UITweenRing(countPos));
        }
    }

    /// <summary>
    /// Builds one endlessly looping HOTween sequence per sprite index and starts them one after
    /// another. Index i in groups 2 and 3 is animated inside the same sequence as index i in group
    /// 1, so the groups pulse in step. The ui_ring2 and ui_ring3 arrays must hold at least as many
    /// sprites as ui_ring when those groups are used.
    /// </summary>
    private IEnumerator UITweenRing(int controllPosCount)
    {
        // HOTween사용
        float duration = 3.0f;
        // Sprites are started evenly across one 3-second pulse. With 3 rings, wait_time is 1 s, so
        // the loops run a third of a cycle apart.
        float wait_time = duration / ui_ring.Length;
        // The array is sized for all used groups, but only the first ui_ring.Length entries
        // receive sequences.
        int lengthCount = ui_ring.Length;

        if (controllPosCount > 0)
        {
            lengthCount += ui_ring2.Length;
        }

        if (controllPosCount > 1)
        {
            lengthCount += ui_ring3.Length;
        }

        seq_ring = new Sequence[lengthCount];
        for (int i = 0; i < ui_ring.Length; ++i)
        {
            ui_ring[i].gameObject.SetActive(true);
            Transform trans = ui_ring[i].transform;
            // Every pulse starts at scale 2 and alpha 0.
            trans.localScale = new Vector3(2.0f, 2.0f);
            ui_ring[i].alpha = 0.0f;

            // Loops(-1) makes HOTween repeat the sequence endlessly, until UIShowRing kills it.
            seq_ring[i] = new Sequence(new SequenceParms().Loops(-1));
            // Timeline of one pulse: from 0 to 3 s the scale shrinks from 2 to 0, from 0 to 0.9 s
            // alpha rises to 1, and from 0.9 to 3 s alpha falls back to 0.
            seq_ring[i].Append(HOTween.To(trans, duration, new TweenParms().Prop("localScale", new Vector3(0.0f, 0.0f))));
            seq_ring[i].Insert(0.0f, HOTween.To(ui_ring[i], duration * 0.3f, new TweenParms().Prop("alpha", 1.0f)));
            seq_ring[i].Insert(duration * 0.3f, HOTween.To(ui_ring[i], duration * 0.7f, new TweenParms().Prop("alpha", 0.0f)));

            // Group 2's sprite at the same index gets identical tweens inserted into the same
            // sequence.
            if (controllPosCount > 0)
            {
                ui_ring2[i].gameObject.SetActive(true);
                trans = ui_ring2[i].transform;
                trans.localScale = new Vector3(2.0f, 2.0f);
                ui_ring2[i].alpha = 0.0f;
                seq_ring[i].Insert(0.0f, HOTween.To(trans, duration, new TweenParms().Prop("localScale", new Vector3(0.0f, 0.0f))));
                seq_ring[i].Insert(0.0f, HOTween.To(ui_ring2[i], duration * 0.3f, new TweenParms().Prop("alpha", 1.0f)));
                seq_ring[i].Insert(duration * 0.3f, HOTween.To(ui_ring2[i], duration * 0.7f, new TweenParms().Prop("alpha", 0.0f)));
            }

            // Group 3 is added only when both extra positions were counted.
            if (controllPosCount > 1)
            {
                ui_ring3[i].gameObject.SetActive(true);
                trans = ui_ring3[i].transform;
                trans.localScale = new Vector3(2.0f, 2.0f);
                ui_ring3[i].alpha = 0.0f;
                seq_ring[i].Insert(0.0f, HOTween.To(trans, duration, new TweenParms().Prop("localScale", new Vector3(0.0f, 0.0f))));
                seq_ring[i].Insert(0.0f, HOTween.To(ui_ring3[i], duration * 0.3f, new TweenParms().Prop("alpha", 1.0f)));
                seq_ring[i].Insert(duration * 0.3f, HOTween.To(ui_ring3[i], duration * 0.7f, new TweenParms().Prop("alpha", 0.0f)));
            }

            seq_ring[i].Play();
            // Waits before starting the next sprite. If UIShowRing stops this coroutine first, the
            // remaining sprites stay inactive.
            yield return new WaitForSeconds(wait_time);
        }
    }

    /// <summary>
    /// Shows or hides the finger at a local position and sets the tap child from isTap, whatever
    /// is_play is. A new blink tween replaces any earlier one.
    /// </summary>
    private void UIShowFinger(bool is_play, Vector3 pos, bool isTap = false)
    {
        // Only tweenerFinger is killed here. The battle script's separate position tween on the
        // same transform has to be killed by its own handle.
        if (tweenerFinger != null)
        {
            HOTween.Kill(tweenerFinger);
            tweenerFinger = null;
        }

        ui_finger.gameObject.SetActive(is_play);
        ui_tap.SetActive(isTap);
        if (is_play == true)
        {
            ui_finger.transform.localPosition = pos;
            // The blink tween is created after the finger is activated and positioned.
            tweenerFinger = UITweenFingerAnimation();
        }
    }

    private IEnumerator UITweenFingerRoutine()
    {
        GameObject obj_finger = ui_finger.gameObject;
        obj_finger.SetActive(true);

        while (obj_finger.activeSelf == true)
        {
            ui_finger.spriteName = "tutorial_lannovia_off";
            yield return new WaitForSeconds(0.5f);
            ui_finger.spriteName = "tutorial_lannovia_on";
            yield return new WaitForSeconds(0.5f);
        }
    }

    /// <summary>
    /// Creates the finger blink. An endless 0.5 s tween of localScale toward one, run on unscaled
    /// time, whose loop-end callback swaps the sprite.
    /// </summary>
    private Tweener UITweenFingerAnimation()
    {
        // HOTween사용
        Transform trans = ui_finger.transform;

        TweenParms param = new TweenParms();
        param.Prop("localScale", Vector3.one);
        // Unaffected by Time.timeScale, so the finger still blinks while the game is paused.
        param.UpdateType(UpdateType.TimeScaleIndependentUpdate);
        // -1 makes HOTween loop the tween endlessly.
        param.Loops(-1);
        // Swaps the sprite at each loop end by parity: completedLoops 1 gives "on" and 2 gives
        // "off", so the sprite changes every 0.5 s for a 1 s blink cycle.
        param.OnStepComplete((p_callbackData) =>
        {
            int number = p_callbackData.tween.completedLoops % 2;
            if (number == 0)
            {
                ui_finger.spriteName = "tutorial_lannovia_off";
            }
            else
            {
                ui_finger.spriteName = "tutorial_lannovia_on";
            }
        });

        // The caller stores the returned tweener so UIShowFinger can kill it later.
        return HOTween.To(trans, 0.5f, param);
    }

    /// <summary>
    /// Shows the arrow at a local position, rotated about the z axis by the given degrees (the
    /// battle script uses -35). Position and rotation are left unchanged when hiding.
    /// </summary>
    private void UIShowArrow(bool is_enable, Vector3 pos, float rotation = 0.0f)
    {
        ui_arrow.gameObject.SetActive(is_enable);

        if (is_enable == true)
        {
            Transform trans = ui_arrow.transform;
            trans.localPosition = pos;
            trans.localRotation = Quaternion.Euler(0, 0, rotation);
        }
    }

    /// <summary>
    /// The two popups share one callback field, so showing either one replaces the other's
    /// callback. Passing false with null clears it.
    /// </summary>
    private void UIShowPopupProperty(bool is_enable, Action onPopupOk)
    {
        ui_popup_property.SetActive(is_enable);
        onClickPopupOk = onPopupOk;
    }

    private void UIShowPopupAttackType(bool is_enable, Action onPopupOk)
    {
        ui_popup_attacktype.SetActive(is_enable);
        onClickPopupOk = onPopupOk;
    }

    /// <summary>
    /// Serialized mode number, written by SetEventMessage just before OnEventMessage reads it, and
    /// the first key of the dialog lookup.
    /// </summary>
    [SerializeField]
    private int current_mode;
    /// <summary>
    /// Set by every Enter coroutine to the step number of its state.
    /// </summary>
    private int current_step;

    /// <summary>
    /// Row counter within the current mode and step. Reset to 0 by every Enter coroutine and
    /// incremented before each lookup.
    /// </summary>
    private int current_text_no;
    [SerializeField]
    private ExportTutorialWord currentTutorialWord;

    /// <summary>
    /// Full text of the current line. The reveal animation draws from it, and an interrupted reveal
    /// is completed with it.
    /// </summary>
    private string current_text;

    /// <summary>
    /// Callback run by OnClickPopupOk. It is shared by both tutorial popups.
    /// </summary>
    private Action onClickPopupOk;

    /// <summary>
    /// Non-null while a character reveal runs. UINextWordRoutine uses it to choose between starting
    /// the next line and finishing the current one.
    /// </summary>
    private Coroutine textFlowCoroutine;

    /// <summary>
    /// Sequences from the last UITweenRing run. UIShowRing kills them.
    /// </summary>
    private Sequence[] seq_ring;
    private Coroutine coroutineRing;

    /// <summary>
    /// The finger blink tween. UIShowFinger kills and replaces it.
    /// </summary>
    private Tweener tweenerFinger;
    private Coroutine coroutineFinger;

    // 인스턴스
    private static TutorialManager instance;
    /// <summary>
    /// Builds the overlay on first access. The getter itself does not assign instance and returns
    /// whatever OnAwake stored, so it yields null if instantiating the prefab did not register a
    /// TutorialManager.
    /// </summary>
    public static TutorialManager Instance
    {
        get
        {
            // The overlay is created only while no instance is registered. OnDestroy clears the
            // registration, so a later access builds a new overlay.
            if (instance == null)
            {
                // 튜토리얼용 UI PREFAB 생성한다.
                var manager_prefab = ResourceHelper.LoadPrefab("prefabs/Tutorial/ui_tutorial");
                // NGUITools.CreateUI(false, 8) creates a new 2D NGUI UI root on layer 8 to host
                // the overlay.
                var manager = NGUITools.CreateUI(false, 8);
                // The prefab is instantiated under the new root, and its name is reset to the
                // prefab name in place of Unity's default "(Clone)" name.
                var manager_object = NGUITools.AddChild(manager.gameObject, manager_prefab);
                manager_object.name = manager_prefab.name;
            }

            return instance;
        }
    }

    /// <summary>
    /// Static, so the JSON is parsed once and survives when the overlay is destroyed and rebuilt.
    /// </summary>
    private static List<ExportTutorialWord> tutorialWordList;

    /// <summary>
    /// Entry point from the rest of the game. It computes the tutorial mode due from the saved
    /// level and either answers a yes/no query (Prologue, TutorialSave) or starts the matching
    /// state on the instance. It returns whether the event applies.
    /// </summary>
    public static bool SetEventMessage(TutorialEvent tutorialEvent)
    {
        // Tutorial state check
        AppManager appMgr = Singleton<AppManager>.Instance;
        // The saved level is converted through int into a TutorialMode.
        TutorialMode tutorialMode = (TutorialMode)(int)appMgr.userInfo.tutorial_level;

        // New user - star story
        TutorialMode current_level = tutorialMode + 1;

        // Examples: a stored 3 (TeamSettingMode) gives 4, EnchantMode. A stored -1 gives IntroMode
        // rather than the plain +1 result of None. A stored 0 gives None rather than IntroMode.
        switch (tutorialMode)
        {
            case TutorialMode.NewUser:
                {
                    current_level = TutorialMode.IntroMode;
                }
                break;
            case TutorialMode.None:
                {
                    current_level = TutorialMode.None;
                }
                break;
        }

        // Prologue is only a query and does not create the overlay. It is true when the computed
        // level is at most IntroMode, for example when the stored level is -1 or 0.
        if (tutorialEvent == TutorialEvent.Prologue)
        {
            if (current_level <= TutorialMode.IntroMode)
            {
                return true;
            }

            return false;
        }
        else if (tutorialEvent == TutorialEvent.TutorialSave)
        {
            // TutorialSave is also only a query. It is true whenever the computed level is below
            // Max, None included.
            if (current_level < TutorialMode.Max)
            {
                return true;
            }

            return false;
        }

        // Other events act only for a real mode below Max, and this is the one place that creates
        // the overlay through Instance.
        if (current_level != TutorialMode.None && current_level < TutorialMode.Max)
        {
            // Scene load state에서는 제외한다.
            if (tutorialEvent == TutorialEvent.GameSceneLoad && current_level != TutorialMode.IntroMode)
            {
                // GameSceneLoad is ignored unless the due mode is IntroMode, whose battle step
                // starts on that event.
                return false;
            }

            // The mode is stored before dispatch because OnEventMessage reads current_mode.
            Instance.current_mode = (int)current_level;
            Instance.OnEventMessage(tutorialEvent);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Registers the first instance as the singleton, sets the tutorial flags, builds the UI
    /// references and loads the dialog table if it is not loaded yet.
    /// </summary>
    protected override void OnAwake()
    {
        // --------- 인스턴스 처리 - 시작 ---------
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // Destroy(this) removes only this component from a duplicate and leaves its game
            // object in place.
            Destroy(this);
            return;
        }
        // --------- 인스턴스 처리 - 끝 ---------

        // 튜토리얼 모드인 경우에는 플래그 ON
        DataManager dataMgr = Singleton<DataManager>.Instance;
        // IsTutorialMode is switched on when the overlay is created. HelperSelectState01Enter and
        // MainSceneState01Enter switch it off again.
        dataMgr.IsTutorialMode = true;

        AppManager appMgr = Singleton<AppManager>.Instance;
        // allowResume stays false while the overlay exists, and OnDestroy sets it back to true.
        appMgr.allowResume = false;

        // Tutorial Skip False
        appMgr.EvolutionSkip = false;
        // The four skip flags are reset to false whenever an overlay is created.
        appMgr.MutationSkip = false;
        appMgr.OverLevelSkip = false;
        appMgr.UpgradeSkip = false;

        // UI
        InitUI();

        // Loaded only while the static list is still null.
        if (tutorialWordList == null)
        {
            string tutorialWordJson = ResourceHelper.LoadJsonData("ExportTutorialWord");
            // Each row carries mode, step, no and word, the keys GetTutorialWord filters on.
            tutorialWordList = JsonHelper.DeserializeObject<List<ExportTutorialWord>>(tutorialWordJson);
        }
    }

    /// <summary>
    /// OnDisable.
    /// </summary>
    public void OnDisable()
    {
        // Kills the looping finger and ring tweens so they do not keep running while the overlay
        // is disabled.
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
    }

    public void OnDestroy()
    {
        // Undoes the allowResume block that OnAwake set up.
        AppManager appMgr = Singleton<AppManager>.Instance;
        appMgr.allowResume = true;

        // --------- 인스턴스 처리 - 시작 ---------
        if (instance == this)
        {
            // Cleared only when this object is the registered instance, so a destroyed duplicate
            // leaves the real one registered.
            instance = null;
        }
        // --------- 인스턴스 처리 - 끝 ---------
    }

    /// <summary>
    /// Maps current_mode plus the event to a TutorialState. IntroMode reacts to GNBSceneLoad (state
    /// 1001) and GameSceneLoad (state 1002), and the other modes react only to GNBSceneLoad. Any
    /// other combination leaves CurrentState unchanged.
    /// </summary>
    private void OnEventMessage(TutorialEvent eventMessage)
    {
        // Cast back from the int set by SetEventMessage.
        TutorialMode mode = (TutorialMode)current_mode;

        if (mode == TutorialMode.IntroMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.IntroState01;
            }
            else if (eventMessage == TutorialEvent.GameSceneLoad)
            {
                CurrentState = TutorialState.IntroState02;
            }
        }
        else if (mode == TutorialMode.EnchantMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.EnchantState01;
            }
        }
        else if (mode == TutorialMode.EvolutionMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.EvolutionState01;
            }
        }
        else if (mode == TutorialMode.OverLevelMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.OverLevelState01;
            }
        }
        else if (mode == TutorialMode.MaxLevelMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.MaxLevelState01;
            }
        }
        else if (mode == TutorialMode.GachaMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.GachaState01;
            }
        }
        else if (mode == TutorialMode.TeamSettingMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.TeamSettingState01;
            }
        }
        else if (mode == TutorialMode.HelperSelectMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.HelperSelectState01;
            }
        }
        else if (mode == TutorialMode.MainSceneMode)
        {
            if (eventMessage == TutorialEvent.GNBSceneLoad)
            {
                CurrentState = TutorialState.MainSceneState01;
            }
        }
    }

    /// <summary>
    /// SaveCurrentMode
    /// </summary>
    private void SaveCurrentMode(TutorialMode tutorialMode, Action onComplete)
    {
        // Reports a finished mode to the server. On success it stores the mode as the local
        // tutorial_level, runs onComplete and sends a log event. On failure it calls itself again,
        // so onComplete runs only after a success.
        ApiManager apiManager = Singleton<ApiManager>.Instance;

        // The progress indicator stays on for the request and is turned off when the result
        // arrives.
        apiManager.ShowProgress = true;
        // The request runs as a coroutine on this component.
        StartCoroutine(apiManager.ApiTutorialLevel((int)tutorialMode, (result) =>
        {
            apiManager.ShowProgress = false;
            if (result.isHttpStatusError == true)
            {
                // HTTP status errors retry at once by calling this method again, with no delay and
                // no attempt limit.
                SaveCurrentMode(tutorialMode, onComplete);
                return;
            }

            if (result.isApiError == true)
            {
                // API errors show the error popup, and the retry starts from the popup's callback.
                apiManager.ShowApiErrorPopup(result, new PopupMessage((popupBase) =>
                {
                    SaveCurrentMode(tutorialMode, onComplete);
                }));
                return;
            }

            AppManager appMgr = Singleton<AppManager>.Instance;
            // The local level changes only after success, so the next SetEventMessage sees it. For
            // example, after saving TeamSettingMode (3), the next GNBSceneLoad computes
            // EnchantMode (4).
            appMgr.userInfo.tutorial_level = (int)tutorialMode;

            // MainSceneMode is the last mode before Max, and its save also calls
            // GoogleAchieveHandle.
            if (tutorialMode == TutorialMode.MainSceneMode)
            {
                appMgr.GoogleAchieveHandle();
            }

            if (onComplete != null)
            {
                onComplete();
            }

            // The analytics event is sent after onComplete and uses the mode's enum name.
            Singleton<NativeManager>.Instance.CallSendLogEventData("tutorial", tutorialMode.ToString(), 1);
        }));
    }

    /// <summary>
    /// 쿼리
    /// </summary>
    private ExportTutorialWord GetTutorialWord(int _mode, int _step, int _no)
    {
        // Returns null when the table has not been loaded.
        if (tutorialWordList != null)
        {
            // SingleOrDefault returns null when no row matches, which GetNextTutorialWord treats
            // as the end of the step. Two rows with the same mode, step and no make it throw
            // InvalidOperationException.
            return (from a in tutorialWordList
                    where a.mode == _mode &&
                        a.step == _step &&
                        a.no == _no
                    select a).SingleOrDefault();
        }

        return null;
    }

    /// <summary>
    /// 튜토리얼 인트로.
    /// </summary>
    private IEnumerator IntroState01Enter()
    {
        // Intro step 1: two dialog lines, then a fixed helper and stage are prepared and the
        // loading scene is loaded. The battle part continues in IntroState02Enter when the game
        // scene reports GameSceneLoad.
        DataManager dataManager = Singleton<DataManager>.Instance;

        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Counters are reset so the first UINextWordRoutine call reads row 1 of mode 1, step 1.
        this.current_text_no = 0;

        // The overlay is cleared before the short delay.
        UIDisableAll();

        // Half a second passes before the dialog appears.
        yield return new WaitForSeconds(0.5f);
        // --------- 스텝 준비 - 끝 ---------

        // --------- UI준비 - 시작
        NPCText = null;

        // The flag is set by the slide-in callback and polled below, so no text is written before
        // the window has arrived.
        bool is_npc_complete = false;
        // The y coordinate is set first. The slide in UIShowNPCWindow animates only x.
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_npc_complete = true;
        });

        // Waits one frame per check until the window has slid in.
        while (is_npc_complete == false)
        {
            yield return null;
        }
        // --------- UI준비 - 끝

        // --------- 스텝 진행 - 시작 ---------
        yield return StartCoroutine(UINextWordRoutine());
        // Each pair shows one line, then waits for a tap on the background or the dialog.
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // Rows 1 and 2 of this step are used.
        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // Helper set
        dataManager.SelectedAreaId = TutorialActId;
        // Fixed act, chapter and stage ids for the tutorial battle are written into DataManager.
        dataManager.SelectedChapterId = TutorialChapterId;
        dataManager.SelectedStageId = TutorialStageId;

        // A single locally built helper entry with fixed values is installed as both the helper
        // list and the friend character, without any server request.
        List<ApiUserFriend> helperList = new List<ApiUserFriend>();

        // These fixed field values are used only for this built helper.
        ApiUserFriend userFriend = new ApiUserFriend();
        userFriend.user_oid = 1000000000;
        userFriend.friend_oid = 1000000000;
        userFriend.user_level = 1;
        userFriend.status = FriendStatus.Wait;
        userFriend.nickname = "test";
        userFriend.unit_table_index = 100120002;

        // The list holds just this one entry.
        helperList.Add(userFriend);

        // The helper list and the friend character both come from the same entry.
        Singleton<DataManager>.Instance.SetUserHelperList(helperList);
        Singleton<DataManager>.Instance.SetFriendCharacter(userFriend.userCharacter);

        // 배틀 화면 불러오기.
        Application.LoadLevel(SceneMode.LoadingUI.ToString());
    }

    /// <summary>
    /// 배틀.
    /// </summary>
    private IEnumerator IntroState02Enter()
    {
        // Tutorial Battle 체크 - ExitState 일 경우에 체크 크루틴에서 튜토리얼 저장함.
        CHECK_BATTLE = true;
        // The battle watchdog starts first. It checks every second while CHECK_BATTLE is true, and
        // this coroutine sets the flag false before the final wait for game clear.
        StartCoroutine(CheckTutorialBattle());

        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 2;
        // Step 2 of IntroMode, so lines come from mode 1, step 2.
        this.current_text_no = 0;

        // Clears any leftover overlay before the battle setup.
        UIDisableAll();

        // The background sprite is off while the battle sets up.
        ui_background.enabled = false;

        // The game manager is fetched once and used by every wait loop below.
        GameManager gameManager = GameManager.Instance;
        // Hides the battle menu button. Nothing in this coroutine shows it again.
        gameManager.UIMenuButtonSetActive(false);
        // --------- 스텝 준비 - 끝 ---------

        // User 턴이 올때까지 대기한다.
        while (true)
        {
            // Polls the battle state every 0.3 s until the player's turn begins.
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState == GameManager.GameState.UserTurnState)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        // --------- UI준비 - 시작
        ui_background.enabled = true;
        // Background sprite back on but only at 0.01 alpha, so the battle remains fully visible.
        IsVisibleScreenBack = false;

        // One second passes after the turn starts before the dialog appears.
        yield return new WaitForSeconds(1.0f);

        NPCText = null;

        // Reused throughout this coroutine as the flag set by callbacks that waits poll.
        bool is_step_complete = false;
        // The window sits low (y -450) during the battle.
        UISetNPCWindowPosition(new Vector3(0.0f, -450.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }
        // --------- UI준비 - 끝

        // --------- 스텝 진행: 속성 증가 설명 - 시작 ---------
        UIShowRing(true, new Vector3(60.0f, 215.0f), new Vector3(-130.0f, 290.0f), new Vector3(240.0f, 170.0f));
        // The first line is shown while three rings highlight three spots at once. The rings are
        // removed after the tap.
        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());
        // Rings off after the tap.
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        // Screen dimmed for the next lines.
        IsVisibleScreenBack = true;

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // Arrow and finger form a hint. The finger also gets its own looping 1 s move toward (-25,
        // -15), restarting from its start position each loop.
        UIShowArrow(true, new Vector3(100.0f, 150.0f), -35.0f);
        UIShowFinger(true, new Vector3(70.0f, 120.0f));

        // The move tween is built with HOTween parameters that loop endlessly and restart.
        TweenParms param = new TweenParms();
        // Prop sets the target localPosition and Loops(-1, Restart) makes the move repeat from its
        // start.
        param.Prop("localPosition", new Vector3(-25.0f, -15.0f)).Loops(-1, LoopType.Restart);
        // finger_tweener is separate from tweenerFinger, so the press handler has to kill it
        // explicitly.
        Tweener finger_tweener = HOTween.To(ui_finger.transform, 1.0f, param);

        // The line is shown without a tap wait. The press handler below is what moves the script
        // on.
        yield return StartCoroutine(UINextWordRoutine());

        // On the first press on the background this handler clears itself, kills the hint and its
        // move tween, and switches ui_background off and to low alpha. It also clears
        // UICamera.hoveredObject.
        eventBackground.onPress = (bool is_press) =>
        {
            // The handler clears itself first, so it runs once.
            eventBackground.onPress = null;

            // The separate move tween is killed here because UIShowFinger only kills the blink
            // tween.
            HOTween.Kill(finger_tweener);

            UIShowArrow(false, Vector3.zero, 0.0f);
            UIShowFinger(false, Vector3.zero);
            ui_background.enabled = false;
            IsVisibleScreenBack = false;

            // Clears NGUI's hovered object after the press.
            UICamera.hoveredObject = null;
        };

        // Waits frame by frame until the battle leaves the user turn, then switches the background
        // sprite back on at low alpha.
        while (true)
        {
            // The state is read again every frame.
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            // Leaving UserTurnState ends this wait.
            if (gameState != GameManager.GameState.UserTurnState)
            {
                ui_background.enabled = true;
                IsVisibleScreenBack = false;
                break;
            }

            yield return null;
        }

        // Waits, in 0.3 s polls, for the next user turn before continuing the dialog.
        while (true)
        {
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState == GameManager.GameState.UserTurnState)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        // One second passes into the new turn, then the screen is dimmed.
        yield return new WaitForSeconds(1.0f);
        // The screen is dimmed again for the next lines.
        IsVisibleScreenBack = true;

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The window is hidden instantly, and finger and ring point at (0, -505) while the
        // attack-type popup is open.
        UIShowNPCWindow(false, true);
        // The finger and ring share the same point.
        UIShowFinger(true, new Vector3(0.0f, -505.0f));
        // A single ring is used, with no extra groups.
        UIShowRing(true, new Vector3(0.0f, -505.0f), Vector3.zero, Vector3.zero);

        // The flag is cleared before the popup callback can set it.
        is_step_complete = false;
        // The popup's OK runs this callback through OnClickPopupOk. It plays the touch sound,
        // closes the popup, removes the hint and lets the poll below continue.
        UIShowPopupAttackType(true, () =>
        {
            Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
            is_step_complete = true;
            UIShowPopupAttackType(false, null);
            UIShowFinger(false, Vector3.zero);
            UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        });

        // Polled every 0.3 s, so the dialog can resume up to that long after the tap.
        while (is_step_complete == false)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // The window returns without a slide.
        UIShowNPCWindow(true, true);

        // The next line plays without a tap wait.
        yield return StartCoroutine(UINextWordRoutine());

        UIShowArrow(true, new Vector3(100.0f, 150.0f), -35.0f);
        UIShowFinger(true, new Vector3(70.0f, 120.0f));

        param = new TweenParms();
        param.Prop("localPosition", new Vector3(-25.0f, -15.0f)).Loops(-1, LoopType.Restart);
        finger_tweener = HOTween.To(ui_finger.transform, 1.0f, param);

        // The same press pattern as the first hint. This copy leaves the background alpha to the
        // loops that follow.
        eventBackground.onPress = (bool is_press) =>
        {
            eventBackground.onPress = null;

            HOTween.Kill(finger_tweener);

            UIShowArrow(false, Vector3.zero, 0.0f);
            UIShowFinger(false, Vector3.zero);
            ui_background.enabled = false;

            UICamera.hoveredObject = null;
        };

        // Waits frame by frame until the user turn ends.
        while (true)
        {
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState != GameManager.GameState.UserTurnState)
            {
                ui_background.enabled = true;
                IsVisibleScreenBack = false;
                break;
            }

            yield return null;
        }

        // Waits in 0.3 s polls for the next user turn.
        while (true)
        {
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState == GameManager.GameState.UserTurnState)
            {
                ui_background.enabled = true;
                IsVisibleScreenBack = true;
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The property popup step follows the same pattern as the attack-type popup, pointing at
        // (0, -443).
        UIShowNPCWindow(false, true);
        UIShowFinger(true, new Vector3(0.0f, -443.0f));
        UIShowRing(true, new Vector3(0.0f, -443.0f), Vector3.zero, Vector3.zero);

        is_step_complete = false;
        // The popup callback mirrors the attack-type one but closes the property popup.
        UIShowPopupProperty(true, () =>
        {
            Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH);
            is_step_complete = true;
            UIShowPopupProperty(false, null);
            UIShowFinger(false, Vector3.zero);
            UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        });

        while (is_step_complete == false)
        {
            yield return new WaitForSeconds(0.3f);
        }

        // After the popup the backdrop is dimmed again and the window returns without a slide.
        ui_background.enabled = true;
        IsVisibleScreenBack = true;
        UIShowNPCWindow(true, true);

        yield return StartCoroutine(UINextWordRoutine());

        UIShowArrow(true, new Vector3(100.0f, 150.0f), -35.0f);
        UIShowFinger(true, new Vector3(70.0f, 120.0f));

        param = new TweenParms();
        param.Prop("localPosition", new Vector3(-25.0f, -15.0f)).Loops(-1, LoopType.Restart);
        finger_tweener = HOTween.To(ui_finger.transform, 1.0f, param);

        eventBackground.onPress = (bool is_press) =>
        {
            eventBackground.onPress = null;

            HOTween.Kill(finger_tweener);

            UIShowArrow(false, Vector3.zero, 0.0f);
            UIShowFinger(false, Vector3.zero);
            ui_background.enabled = false;

            UICamera.hoveredObject = null;
        };

        // Once the battle leaves the user turn, only the sprite is switched back on and its alpha
        // is left as it was.
        while (true)
        {
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState != GameManager.GameState.UserTurnState)
            {
                ui_background.enabled = true;
                break;
            }

            yield return null;
        }

        // A short 0.3 s pause follows.
        yield return new WaitForSeconds(0.3f);

        // The next line plays before the tap hint appears.
        yield return StartCoroutine(UINextWordRoutine());
        // The tap variant of the finger (isTap true) and a ring at (0, 120) ask for a tap instead
        // of a drag.
        UIShowFinger(true, new Vector3(0.0f, 120.0f), true);
        UIShowRing(true, new Vector3(0.0f, 120.0f), Vector3.zero, Vector3.zero);

        // Dispatches BaseEventPause. The release branch of the press handler below dispatches
        // BaseEventResume.
        GameEventManager.DispatchEvent(new BaseEvent("BaseEventPause"));

        // A press only clears the hovered object. The release clears the handler, hides the
        // background and the tap hint, and dispatches BaseEventResume.
        eventBackground.onPress = (bool is_press) =>
        {
            // The press half of the gesture.
            if (is_press == true)
            {
                UICamera.hoveredObject = null;
            }
            else
            {
                // The release half of the gesture.
                UICamera.hoveredObject = null;

                eventBackground.onPress = null;

                ui_background.enabled = false;
                IsVisibleScreenBack = false;

                UIShowFinger(false, Vector3.zero);
                UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

                // Resume is sent after the overlay is hidden.
                GameEventManager.DispatchEvent(new BaseEvent("BaseEventResume"));
            }
        };

        // After 0.5 s the background sprite is switched back on and BaseEventPause is dispatched
        // again for two more lines, followed by BaseEventResume.
        yield return new WaitForSeconds(0.5f);
        ui_background.enabled = true;

        // The game is paused again for the two lines.
        GameEventManager.DispatchEvent(new BaseEvent("BaseEventPause"));

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // Resume is sent after the two taps.
        GameEventManager.DispatchEvent(new BaseEvent("BaseEventResume"));

        // Waits for the next user turn, then dims.
        while (true)
        {
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState == GameManager.GameState.UserTurnState)
            {
                IsVisibleScreenBack = true;
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The backdrop stays dimmed for the SP lines.
        IsVisibleScreenBack = true;
        // The window is raised to y -230 for the SP explanation.
        UISetNPCWindowPosition(new Vector3(0.0f, -230.0f));

        // Raises team SP by 100 and refreshes the SP display. Both are started as coroutines and
        // not waited on.
        StartCoroutine(gameManager.UserTeamSpUp(100));
        // The SP display refresh runs alongside the raise.
        StartCoroutine(gameManager.UIUpdateSP());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The line is shown before the skill-button focus.
        yield return StartCoroutine(UINextWordRoutine());

        // Finger and ring point at the skill button's position.
        UIShowFinger(true, new Vector3(110.0f, -425.0f));
        UIShowRing(true, new Vector3(110.0f, -425.0f), Vector3.zero, Vector3.zero);
        // A 150 x 150 hole at (110, -425), with a 130 x 130 collider.
        UISetFocusPosition(new Vector3(110.0f, -425.0f), 150, 150);
        // The mask turns on the focus click handler.
        UISetFocuseMask(true);
        // The backdrop is made transparent while the hole is shown.
        IsVisibleScreenBack = false;

        // Unlike FocusMaskClickWaitRoutine, this raycasts at the actual touch point, so the tap
        // has to land on a widget beneath the hole. On a hit it removes the focus overlay, dims
        // again, forwards OnClick and lowers the window to y -450.
        eventFocus.onClick = () =>
        {
            // The touch point is used rather than the focus centre.
            GameObject obj = GetRaycast(Input.mousePosition);
            if (obj != null)
            {
                eventFocus.onClick = null;
                UIShowFinger(false, Vector3.zero);
                UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
                UISetFocuseMask(false);
                IsVisibleScreenBack = true;
                // OnClick is forwarded only after the overlay is cleared.
                obj.SendMessage("OnClick");
                // The window is moved down after the forward.
                UISetNPCWindowPosition(new Vector3(0.0f, -450.0f));
            }
        };

        // Polled every 0.3 s until the handler has cleared itself.
        while (eventFocus.onClick != null)
        {
            yield return new WaitForSeconds(0.3f);
        }

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The window is set back to y -450 before the last drag hint.
        UISetNPCWindowPosition(new Vector3(0.0f, -450.0f));
        UIShowArrow(true, new Vector3(100.0f, 150.0f), -35.0f);
        UIShowFinger(true, new Vector3(70.0f, 120.0f));

        param = new TweenParms();
        param.Prop("localPosition", new Vector3(-25.0f, -15.0f)).Loops(-1, LoopType.Restart);
        finger_tweener = HOTween.To(ui_finger.transform, 1.0f, param);

        // Same one-shot drag pattern as before.
        eventBackground.onPress = (bool is_press) =>
        {
            eventBackground.onPress = null;

            HOTween.Kill(finger_tweener);

            UIShowArrow(false, Vector3.zero, 0.0f);
            UIShowFinger(false, Vector3.zero);
            ui_background.enabled = false;

            UICamera.hoveredObject = null;
        };

        while (true)
        {
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState != GameManager.GameState.UserTurnState)
            {
                ui_background.enabled = true;
                break;
            }

            yield return null;
        }

        yield return new WaitForSeconds(0.3f);
        yield return StartCoroutine(UINextWordRoutine());
        // Second tap prompt, handled like the first.
        UIShowFinger(true, new Vector3(0.0f, 120.0f), true);
        UIShowRing(true, new Vector3(0.0f, 120.0f), Vector3.zero, Vector3.zero);

        // The game is paused before the tap.
        GameEventManager.DispatchEvent(new BaseEvent("BaseEventPause"));

        // The same press and release handler as above.
        eventBackground.onPress = (bool is_press) =>
        {
            if (is_press == true)
            {
                UICamera.hoveredObject = null;
            }
            else
            {
                UICamera.hoveredObject = null;

                eventBackground.onPress = null;

                ui_background.enabled = false;
                IsVisibleScreenBack = false;

                UIShowFinger(false, Vector3.zero);
                UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

                GameEventManager.DispatchEvent(new BaseEvent("BaseEventResume"));
            }
        };

        // This time 3 s pass before the background is switched back on and the game paused for two
        // closing lines.
        yield return new WaitForSeconds(3.0f);
        ui_background.enabled = true;

        // Paused for the two closing lines.
        GameEventManager.DispatchEvent(new BaseEvent("BaseEventPause"));
        UIShowNPCWindow(true, true);

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // After resume the background sprite goes off and the window slides out, leaving the
        // battle unobstructed until the boss round.
        GameEventManager.DispatchEvent(new BaseEvent("BaseEventResume"));
        // The background sprite is off while the battle runs.
        ui_background.enabled = false;
        // The window slides out, not forced.
        UIShowNPCWindow(false, false);

        // --------- 대기 - 시작 ---------

        // 보스 방이 나올때까지 기다림
        while (gameManager.IsBossRound == false)
        {
            // Polls every 0.3 s until the battle reports a boss round.
            yield return new WaitForSeconds(0.3f);
        }

        // 보스 방의 User턴이 올때까지 기다림
        while (true)
        {
            // Then waits for the player's turn in that round.
            GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;
            if (gameState == GameManager.GameState.UserTurnState)
            {
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        // 잠시후 대화
        yield return new WaitForSeconds(1.0f);

        // --------- UI연출 - 시작 ---------

        ui_background.enabled = true;

        // The flag is reset for the boss dialog.
        is_step_complete = false;
        UISetNPCWindowPosition(new Vector3(0.0f, -450.0f));
        // Forced show: the callback runs synchronously, so the wait loop below ends on its first
        // check.
        UIShowNPCWindow(true, true, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }

        // Three boss lines, each followed by a tap wait.
        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // --------- UI연출 - 끝 ---------
        UIShowNPCWindow(false, false);
        // The background sprite goes off for the rest of the battle.
        ui_background.enabled = false;
        // --------- 대기 - 끝 ---------

        // Tutorial Battle 체크 종료
        CHECK_BATTLE = false;

        // With CHECK_BATTLE cleared, the watchdog stops at its next check. This loop then polls
        // every 0.3 s for a game clear and waits 3 s more.
        while (true)
        {
            // A game clear ends this loop.
            if (gameManager.IsGameClear() == true)
            {
                // The 3 s extra pause follows the clear.
                yield return new WaitForSeconds(3.0f);
                break;
            }
            else
            {
                yield return new WaitForSeconds(0.3f);
            }
        }

        // Marks IntroMode as finished with an empty callback. This coroutine does not move to
        // another state, so the next mode starts from a later SetEventMessage.
        SaveCurrentMode(TutorialMode.IntroMode, () =>
        {
            // 인트로가 끝났다는 신호.
        });


    }

    /// <summary>
    /// One check per call, one second after it starts. While CHECK_BATTLE is true and the battle
    /// has not been left early, it schedules a fresh copy of itself, forming a one-second polling
    /// chain.
    /// </summary>
    private IEnumerator CheckTutorialBattle()
    {
        // 1초 단위로 체크
        yield return new WaitForSeconds(1.0f);

        // The state is read once per check.
        GameManager gameManager = GameManager.Instance;
        // The current battle state decides the branch.
        GameManager.GameState gameState = (GameManager.GameState)gameManager.CurrentState;

        // 배틀 종료후 로비 올 때 OK, 배틀씬 종료 Disable 될때 튜토리얼 저장함 - OnDisable, 서버 튜토리얼 셋팅.
        if (gameState == GameManager.GameState.ExitState && gameManager.IsGameEnd() == false)
        {
            // If the battle reaches ExitState while IsGameEnd() is false, IntroMode is saved as
            // finished anyway, so the next computed mode is GachaMode. No further check is
            // scheduled after this branch.
            SaveCurrentMode(TutorialMode.IntroMode, () =>
            {

            });
        }
        else if (CHECK_BATTLE == true)
        {
            // The chain continues only while the flag is set.
            StartCoroutine(CheckTutorialBattle());
        }
    }

    // Battle Check
    private bool CHECK_BATTLE;

    /// <summary>
    /// 유닛 강화 튜토리얼.
    /// </summary>
    private IEnumerator EnchantState01Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Enchant step 1. It resets the counters, sets the sort order and slides in the dialog,
        // then walks through a fixed list of focus clicks and waits for a successful API result
        // before switching to EnchantState02.
        this.current_text_no = 0;

        // Clears the overlay before this step starts.
        UIDisableAll();

        // The sort mode is set here and changed to Grade after the third click. The focus
        // rectangles below are fixed coordinates and are not looked up from the list.
        UIPopupUnitSort.SortMode = UnitSortMode.Acquire;
        // Declared here and reused by the dialog wait and the API wait below.
        bool is_step_complete = false;
        ui_background.enabled = true;
        // The background and dialog colliders are on so the dialog can be tapped.
        npcCollider.enabled = true;

        NPCText = null;

        // The flag is reset before the slide.
        is_step_complete = false;
        // The window is placed at y -220 before it slides in.
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }
        // ----------------------------------

        yield return StartCoroutine(UINextWordRoutine());

        // The backdrop goes transparent while focus holes are shown.
        IsVisibleScreenBack = false;
        UIShowFinger(true, new Vector3(-160.0f, -500.0f));
        UIShowRing(true, new Vector3(-160.0f, -500.0f), Vector3.zero, Vector3.zero);

        // Focus step pattern: finger, ring and hole share one point, the mask is turned on, and
        // FocusMaskClickWaitRoutine forwards the click to the widget under the hole's centre
        // before the highlight is removed.
        UISetFocusPosition(new Vector3(-160.0f, -500.0f), 110, 110);
        UISetFocuseMask(true);
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        // The dialog disappears instantly once the first target is clicked.
        UIShowNPCWindow(false, true);
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        // A 0.5 s pause lets the next screen appear before the next hole is placed.
        yield return new WaitForSeconds(0.5f);

        UIShowNPCWindow(true, true);
        yield return StartCoroutine(UINextWordRoutine());

        UIShowFinger(true, new Vector3(0.0f, 205.0f));
        UIShowRing(true, new Vector3(0.0f, 205.0f), Vector3.zero, Vector3.zero);

        // A wide 566 x 100 hole, with a collider of 546 x 80.
        UISetFocusPosition(new Vector3(0.0f, 205.0f), 566, 100);
        UISetFocuseMask(true);
        // Waits for the forwarded click on the wide hole.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowNPCWindow(false, true);

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(80.0f, 288.0f));
        UIShowRing(true, new Vector3(80.0f, 288.0f), Vector3.zero, Vector3.zero);

        // The hole covers 150 x 150 at (80, 288).
        UISetFocusPosition(new Vector3(80.0f, 288.0f), 150, 150);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        // The sort order changes to Grade after this click.
        UIPopupUnitSort.SortMode = UnitSortMode.Grade;

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-250.0f, -157.0f));
        UIShowRing(true, new Vector3(-250.0f, -157.0f), Vector3.zero, Vector3.zero);

        // The hole covers 100 x 100 at (-250, -157).
        UISetFocusPosition(new Vector3(-250.0f, -157.0f), 100, 100);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-230.0f, 288.0f));
        UIShowRing(true, new Vector3(-230.0f, 288.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-230.0f, 288.0f), 150, 150);
        UISetFocuseMask(true);
        // The next three focus steps follow without hiding in between. Each UIShowFinger,
        // UIShowRing and UISetFocusPosition call replaces the previous highlight.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        // The next highlight moves straight to (240, -374).
        UIShowFinger(true, new Vector3(240.0f, -374.0f));
        UIShowRing(true, new Vector3(240.0f, -374.0f), Vector3.zero, Vector3.zero);

        // The hole covers 130 x 54 at (240, -374).
        UISetFocusPosition(new Vector3(240.0f, -374.0f), 130, 54);
        UISetFocuseMask(true);
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(true, new Vector3(133.0f, -130.0f));
        UIShowRing(true, new Vector3(133.0f, -130.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(133.0f, -130.0f), 260, 60);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(0.0f, -409.0f));
        UIShowRing(true, new Vector3(0.0f, -409.0f), Vector3.zero, Vector3.zero);

        // The hole covers 210 x 60 at (0, -409).
        UISetFocusPosition(new Vector3(0.0f, -409.0f), 210, 60);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(105f, -48.0f));
        UIShowRing(true, new Vector3(105f, -48.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(105f, -48.0f), 210, 60);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        // The flag is reset for the API wait.
        is_step_complete = false;
        // Hooks the next API results. Any result switches off the background and the dialog
        // collider. A success ends the wait and removes the hook, while a failed result leaves the
        // hook in place for the next one.
        Singleton<ApiManager>.Instance.OnApiResultDelegate = (postData, httpResult) =>
        {
            // Both switches happen before the success check.
            ui_background.enabled = false;
            npcCollider.enabled = false;

            // Only a success ends the wait.
            if (httpResult.isSuccess == true)
            {
                // 통신 성공시 설명창 활성화
                is_step_complete = true;
                // The hook is removed after success.
                Singleton<ApiManager>.Instance.OnApiResultDelegate = null;
            } 
        };

        // Waits frame by frame for the successful result.
        while (is_step_complete == false)
        {
            yield return null;
        }

        // EnchantState02, 다음스텝으로 넘어간다.
        CurrentState = TutorialState.EnchantState02;
    }

    private IEnumerator EnchantState02Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 2;
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        ui_background.enabled = false;
        // The overlay stays off while the effect plays.
        npcCollider.enabled = false;

        // 성공 이펙트 연출 후 설명창 활성화
        bool is_step_complete = false;
        // Scans the open popup stack every frame until a UIPopupUnitUpgrade appears.
        while (is_step_complete == false)
        {
            // The count is read fresh each frame.
            int userPopupCount = UIPopupBase.PopupCount;

            // Every open popup is checked.
            for (int i = 0; i < userPopupCount; ++i)
            {
                // CurrentPopupIndex(i) returns the popup at that stack position.
                UIPopupBase hidePopup = UIPopupBase.CurrentPopupIndex(i);
                // The upgrade popup ends the scan.
                if (hidePopup.GetComponent<UIPopupUnitUpgrade>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            // One scan per frame.
            yield return null;
        }
        
        // The overlay comes back once the popup appears.
        ui_background.enabled = true;
        npcCollider.enabled = true;

        UIShowFinger(true, new Vector3(0.0f, -310.0f));
        UIShowRing(true, new Vector3(0.0f, -310.0f), Vector3.zero, Vector3.zero);

        // The 210 x 60 hole covers (0, -310) while the popup is open.
        UISetFocusPosition(new Vector3(0.0f, -310f), 210, 60);
        UISetFocuseMask(true);

        // The window is only positioned here. It is not shown in this step.
        UISetNPCWindowPosition(new Vector3(0.0f, -120.0f));

        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        // Loads the main GNB layer, then after 0.5 s asks SetEventMessage which mode comes next.
        // That answer depends on userInfo.tutorial_level at that moment.
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);

        // The 0.5 s pause follows the layer load.
        yield return new WaitForSeconds(0.5f);

        // The next state is chosen from the saved level.
        SetEventMessage(TutorialEvent.GNBSceneLoad);
    }

    /// <summary>
    /// MaxLevel step 1, the same click-through shape as the enchant step with its own coordinates.
    /// It waits for a successful API result, then for a UIPopupEnchantAni, then moves to
    /// MaxLevelState02.
    /// </summary>
    private IEnumerator MaxLevelState01Enter()
    {
        // The Level sort is set before the list opens. It changes to Grade at the later click.
        UIPopupUnitSort.SortMode = UnitSortMode.Level;

        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Counters are reset for mode 6, step 1.
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        bool is_step_complete = false;
        // The background and dialog colliders come on.
        ui_background.enabled = true;
        npcCollider.enabled = true;

        NPCText = null;

        // The window is placed at y -220 before sliding.
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }

        // ----------------------------------
        yield return StartCoroutine(UINextWordRoutine());

        // The backdrop goes transparent for the focus sequence.
        IsVisibleScreenBack = false;
        UIShowFinger(true, new Vector3(-160.0f, -500.0f));
        UIShowRing(true, new Vector3(-160.0f, -500.0f), Vector3.zero, Vector3.zero);

        // The hole covers 110 x 110 at (-160, -500).
        UISetFocusPosition(new Vector3(-160.0f, -500.0f), 110, 110);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowNPCWindow(false, true);
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowNPCWindow(true, true);
        yield return StartCoroutine(UINextWordRoutine());

        UIShowFinger(true, new Vector3(0.0f, 205.0f));
        UIShowRing(true, new Vector3(0.0f, 205.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(0.0f, 205.0f), 566, 100);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowNPCWindow(false, true);

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-230.0f, 288.0f));
        UIShowRing(true, new Vector3(-230.0f, 288.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-230.0f, 288.0f), 150, 150);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.5f);

        // The sort order changes to Grade at this point of the sequence.
        UIPopupUnitSort.SortMode = UnitSortMode.Grade;

        UIShowFinger(true, new Vector3(-250.0f, -157.0f));
        UIShowRing(true, new Vector3(-250.0f, -157.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-250.0f, -157.0f), 100, 100);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-230.0f, 288.0f));
        UIShowRing(true, new Vector3(-230.0f, 288.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-230.0f, 288.0f), 150, 150);
        UISetFocuseMask(true);
        // The next three focus steps follow without hiding in between.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        // The highlight moves to (240, -374).
        UIShowFinger(true, new Vector3(240.0f, -374.0f));
        UIShowRing(true, new Vector3(240.0f, -374.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(240.0f, -374.0f), 130, 54);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(true, new Vector3(133.0f, -130.0f));
        UIShowRing(true, new Vector3(133.0f, -130.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(133.0f, -130.0f), 260, 60);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(0.0f, -409.0f));
        UIShowRing(true, new Vector3(0.0f, -409.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(0.0f, -409.0f), 210, 60);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(105f, -48.0f));
        UIShowRing(true, new Vector3(105f, -48.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(105f, -48.0f), 210, 60);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        // The flag is reset before the API hook.
        is_step_complete = false;
        // Same one-shot success hook as in EnchantState01Enter.
        Singleton<ApiManager>.Instance.OnApiResultDelegate = (postData, httpResult) =>
        {
            ui_background.enabled = false;
            npcCollider.enabled = false;

            if (httpResult.isSuccess == true)
            {
                // 통신 성공시 설명창 활성화
                is_step_complete = true;
                Singleton<ApiManager>.Instance.OnApiResultDelegate = null;
            }
        };

        // Waits for the successful result.
        while (is_step_complete == false)
        {
            yield return null;
        }

        // 성공 팝업 대기 후
        // MaxLevelState02, 다음스텝으로 넘어간다.

        is_step_complete = false;
        // After the API success, waits until a UIPopupEnchantAni is open.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase hidePopup = UIPopupBase.CurrentPopupIndex(i);
                // The enchant animation popup ends the scan.
                if (hidePopup.GetComponent<UIPopupEnchantAni>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            yield return null;
        }

        // The script continues in MaxLevelState02Enter.
        CurrentState = TutorialState.MaxLevelState02;
    }

    /// <summary>
    /// MaxLevel step 2 keeps the overlay off until a UIPopupUnitUpgrade is open, then highlights
    /// (0, -310). After the click it returns to the main layer and lets SetEventMessage pick the
    /// next mode.
    /// </summary>
    private IEnumerator MaxLevelState02Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 2;
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        ui_background.enabled = false;
        // The overlay is off while waiting for the popup.
        npcCollider.enabled = false;

        // 승격 연출이 끝날 때까지 대기한다.
        bool is_step_complete = false;
        // Polls the popup stack once per frame.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                // The upgrade popup ends the scan.
                if (popupBase.GetComponent<UIPopupUnitUpgrade>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            yield return null;
        }

        // The overlay comes back when the popup appears.
        ui_background.enabled = true;
        npcCollider.enabled = true;

        UIShowFinger(true, new Vector3(0.0f, -310.0f));
        UIShowRing(true, new Vector3(0.0f, -310.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(0.0f, -310f), 210, 60);
        UISetFocuseMask(true);

        UISetNPCWindowPosition(new Vector3(0.0f, -120.0f));

        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        // The main GNB layer is loaded before the next mode check.
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);

        yield return new WaitForSeconds(0.5f);

        // The next mode comes from the saved level.
        SetEventMessage(TutorialEvent.GNBSceneLoad);
    }

    /// <summary>
    /// 오버레벨 튜토리얼.
    /// </summary>
    private IEnumerator OverLevelState01Enter()
    {
        // The Level sort is set before the over-level sequence.
        UIPopupUnitSort.SortMode = UnitSortMode.Level;

        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Counters are reset for mode 5, step 1.
        this.current_text_no = 0;

        UIDisableAll();

        ui_background.enabled = true;
        npcCollider.enabled = true;

        // The backdrop is transparent from the start of this step.
        IsVisibleScreenBack = false;

        NPCText = null;

        // The flag is reset for the slide wait.
        bool is_step_complete = false;
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }
        // --------- 스텝 준비 - 끝 ---------

        UIShowFinger(true, new Vector3(-160.0f, -500.0f));
        // The hole and finger at (-160, -500) are placed before the line plays.
        UIShowRing(true, new Vector3(-160.0f, -500.0f), Vector3.zero, Vector3.zero);

        // The hole covers 110 x 110 at (-160, -500).
        UISetFocusPosition(new Vector3(-160.0f, -500.0f), 110, 110);
        UISetFocuseMask(true);
        // The line is played out fully before the focus wait begins.
        yield return StartCoroutine(UINextWordRoutine());
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(0.0f, 105.0f));
        UIShowRing(true, new Vector3(0.0f, 105.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(0.0f, 105.0f), 566, 100);
        UISetFocuseMask(true);
        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        UISetFocuseMask(false);
        // The dialog disappears instantly after the wide hole is clicked.
        UIShowNPCWindow(false, true);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-230.0f, 288.0f));
        UIShowRing(true, new Vector3(-230.0f, 288.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-230.0f, 288.0f), 150, 150);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        // Only a ring and a 40 x 40 hole (20 x 20 collider) mark (-130, 295). There is no click
        // wait, so this point is just highlighted while the next line plays.
        UIShowRing(true, new Vector3(-130.0f, 295.0f), Vector3.zero, Vector3.zero);

        // The small hole is not waited on.
        UISetFocusPosition(new Vector3(-130.0f, 295.0f), 40, 40);
        UISetFocuseMask(true);

        // The window is moved up to y -40 and shown instantly for the line.
        UISetNPCWindowPosition(new Vector3(0.0f, -40.0f));
        UIShowNPCWindow(true, true);

        // The line plays while the small point is highlighted.
        yield return StartCoroutine(UINextWordRoutine());

        // The highlight then moves to the 285 x 56 target at (0, -273).
        UIShowFinger(true, new Vector3(0.0f, -273.0f));
        UIShowRing(true, new Vector3(0.0f, -273.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(0.0f, -273.0f), 285, 56);
        UISetFocuseMask(true);
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        // The dialog is hidden after that click.
        UIShowNPCWindow(false, true);

        // The next target at (105, -230) follows at once.
        UIShowFinger(true, new Vector3(105f, -230.0f));
        UIShowRing(true, new Vector3(105f, -230.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(105f, -230.0f), 203, 56);
        UISetFocuseMask(true);
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        UISetFocuseMask(false);

        // The flag is reset for the API wait.
        is_step_complete = false;
        // Same one-shot success hook as the other unit steps.
        Singleton<ApiManager>.Instance.OnApiResultDelegate = (postData, httpResult) =>
        {
            ui_background.enabled = false;
            npcCollider.enabled = false;

            if (httpResult.isSuccess == true)
            {
                // 통신 성공시 설명창 활성화
                is_step_complete = true;
                Singleton<ApiManager>.Instance.OnApiResultDelegate = null;
            }
        };

        // Waits for the successful result.
        while (is_step_complete == false)
        {
            yield return null;
        }

        // 성공 팝업 대기 후
        // OverLevelState02, 다음스텝으로 넘어간다.

        is_step_complete = false;
        // Then waits for a UIPopupEnchantAni to open.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                if (popupBase.GetComponent<UIPopupEnchantAni>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            yield return null;
        }

        // The script continues in OverLevelState02Enter.
        CurrentState = TutorialState.OverLevelState02;
    }

    /// <summary>
    /// Over-level step 2 keeps the overlay off until a UIPopupUnitOverLevelIllust appears and the
    /// popup stack has emptied. It then returns to the main layer and lets SetEventMessage pick the
    /// next mode. It shows no prompts of its own.
    /// </summary>
    private IEnumerator OverLevelState02Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 2;
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        ui_background.enabled = false;
        // The overlay is off while the effect plays.
        npcCollider.enabled = false;

        // 승격 연출이 끝날 때까지 대기한다.
        bool is_step_complete = false;
        // First wait: until the illustration popup appears.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                // The illustration popup ends the first wait.
                if (popupBase.GetComponent<UIPopupUnitOverLevelIllust>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            yield return null;
        }

        // The flag now means "still waiting". It drops once no popup at all is open.
        while (is_step_complete == true)
        {
            // Only an empty popup stack ends the second wait.
            if (UIPopupBase.PopupCount == 0)
            {
                is_step_complete = false;
            }
            // One check per frame.
            yield return null;
        }

        // The overlay comes back after the popups close.
        ui_background.enabled = true;
        npcCollider.enabled = true;

        // Half-second pauses surround the layer load.
        yield return new WaitForSeconds(0.5f);

        // The main GNB layer is loaded before the next mode check.
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);

        yield return new WaitForSeconds(0.5f);

        // The next mode comes from the saved level.
        SetEventMessage(TutorialEvent.GNBSceneLoad);
    }

    /// <summary>
    /// Evolution step 1: dialog and focus clicks, then a successful API result and a
    /// UIPopupEnchantAni popup, then EvolutionState02.
    /// </summary>
    private IEnumerator EvolutionState01Enter()
    {
        // The Level sort is set before the list opens.
        UIPopupUnitSort.SortMode = UnitSortMode.Level;

        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        bool is_step_complete = false;
        // The background and dialog colliders come on.
        ui_background.enabled = true;
        npcCollider.enabled = true;

        NPCText = null;

        is_step_complete = false;
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }

        // The first line plays after the slide.
        yield return StartCoroutine(UINextWordRoutine());

        IsVisibleScreenBack = false;
        UIShowFinger(true, new Vector3(-160.0f, -500.0f));
        UIShowRing(true, new Vector3(-160.0f, -500.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-160.0f, -500.0f), 110, 110);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowNPCWindow(false, true);
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.5f);

        // The wide hole for this step sits at (0, 5).
        UIShowFinger(true, new Vector3(0.0f, 5.0f));
        UIShowRing(true, new Vector3(0.0f, 5.0f), Vector3.zero, Vector3.zero);

        // The hole covers 566 x 100 at (0, 5).
        UISetFocusPosition(new Vector3(0.0f, 5.0f), 566, 100);
        UISetFocuseMask(true);
        // The window is shown instantly so its line plays while the hole waits.
        UIShowNPCWindow(true, true);

        yield return StartCoroutine(UINextWordRoutine());
        // The line finishes before the click wait starts.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowNPCWindow(false, true);

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-230.0f, 288.0f));
        UIShowRing(true, new Vector3(-230.0f, 288.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-230.0f, 288.0f), 150, 150);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(0.0f, -410.0f));
        UIShowRing(true, new Vector3(0.0f, -410.0f), Vector3.zero, Vector3.zero);

        // The hole covers 223 x 53 at (0, -410).
        UISetFocusPosition(new Vector3(0.0f, -410.0f), 223, 53);
        UISetFocuseMask(true);
        UIShowNPCWindow(true, true);

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowNPCWindow(false, true);

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(105.0f, -230.0f));
        UIShowRing(true, new Vector3(105.0f, -230.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(105.0f, -230.0f), 200, 52);
        UISetFocuseMask(true);

        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);
        UISetFocuseMask(false);

        // The flag is reset for the API wait.
        is_step_complete = false;
        Singleton<ApiManager>.Instance.OnApiResultDelegate = (postData, httpResult) =>
        {
            ui_background.enabled = false;
            npcCollider.enabled = false;

            if (httpResult.isSuccess == true)
            {
                // 통신 성공시 설명창 활성화
                is_step_complete = true;
                Singleton<ApiManager>.Instance.OnApiResultDelegate = null;
            }
        };

        while (is_step_complete == false)
        {
            yield return null;
        }

        // 성공 팝업 대기 후
        // EvolutionState02, 다음스텝으로 넘어간다.

        is_step_complete = false;
        // Waits for the enchant animation popup after the API success.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                if (popupBase.GetComponent<UIPopupEnchantAni>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            yield return null;
        }

        // The script continues in EvolutionState02Enter.
        CurrentState = TutorialState.EvolutionState02;
    }

    /// <summary>
    /// Evolution step 2 waits for a UIPopupUnitEvolutionIllust to appear and then close, and for
    /// the Unit_EvolutionList layer. It then shows one line with a focus click before asking
    /// SetEventMessage for the next mode.
    /// </summary>
    private IEnumerator EvolutionState02Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 2;
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        ui_background.enabled = false;
        // The overlay is off while the effect plays.
        npcCollider.enabled = false;

        // 승격 연출이 끝날 때까지 대기한다.
        bool is_step_complete = false;
        // First wait: until the illustration popup appears.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                if (popupBase.GetComponent<UIPopupUnitEvolutionIllust>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            yield return null;
        }

        // The flag is assumed true each frame and set false if an illustration popup is still
        // open. The loop ends on the first frame without one and restores the overlay at low
        // alpha.
        while (true)
        {
            // Assumed done until a popup is found.
            is_step_complete = true;
            int userPopupCount = UIPopupBase.PopupCount;
            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                // A remaining illustration keeps the wait going.
                if (popupBase.GetComponent<UIPopupUnitEvolutionIllust>() != null)
                {
                    is_step_complete = false;
                    break;
                }
            }

            // No illustration left, so the overlay returns.
            if (is_step_complete)
            {
                ui_background.enabled = true;
                npcCollider.enabled = true;
                // The backdrop stays transparent.
                IsVisibleScreenBack = false;
                break;
            }

            yield return null;
        }

        // Waits until the navigation reports the evolution list layer as current.
        while (UIGlobalNavigation.Instance.currentLayer.gnbLayerMode != GNBLayerMode.Unit_EvolutionList)
        {
            yield return null;
        }

        // A half-second pause follows the layer change.
        yield return new WaitForSeconds(0.5f);

        // The window is shown instantly for the line.
        UIShowNPCWindow(true, true);

        yield return StartCoroutine(UINextWordRoutine());

        IsVisibleScreenBack = false;
        // The finger, ring and a 110 x 110 hole mark (-265, -500).
        UIShowFinger(true, new Vector3(-265.0f, -500.0f));
        UIShowRing(true, new Vector3(-265.0f, -500.0f), Vector3.zero, Vector3.zero);
        // The hole covers 110 x 110 at that point.
        UISetFocusPosition(new Vector3(-265.0f, -500.0f), 110, 110);
        UISetFocuseMask(true);
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        yield return new WaitForSeconds(0.5f);

        // The next mode comes from the saved level.
        SetEventMessage(TutorialEvent.GNBSceneLoad);
    }

    /// <summary>
    /// 뽑기 튜토리얼.
    /// </summary>
    private IEnumerator GachaState01Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Gacha step 1: two lines, three focus clicks, then a successful API result and a
        // UIPopupGacha popup, then GachaState02.
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        bool is_step_complete = false;
        // The background and dialog colliders come on.
        ui_background.enabled = true;
        npcCollider.enabled = true;

        NPCText = null;

        is_step_complete = false;
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }

        // The first line plays after the slide.
        yield return StartCoroutine(UINextWordRoutine());
        // Waits for a tap after the first line.
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The backdrop goes transparent for the focus holes.
        IsVisibleScreenBack = false;
        UIShowFinger(true, new Vector3(55.0f, -500.0f));
        UIShowRing(true, new Vector3(55.0f, -500.0f), Vector3.zero, Vector3.zero);

        // The hole covers 110 x 110 at (55, -500).
        UISetFocusPosition(new Vector3(55.0f, -500.0f), 110, 110);
        UISetFocuseMask(true);
        // The second line plays out before the focus handler is installed.
        yield return StartCoroutine(UINextWordRoutine());
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-135.0f, -80.0f));
        UIShowRing(true, new Vector3(-135.0f, -80.0f), Vector3.zero, Vector3.zero);

        // The hole covers 240 x 60 at (-135, -80).
        UISetFocusPosition(new Vector3(-135.0f, -80.0f), 240, 60);
        UISetFocuseMask(true);
        // The window moves to y -320 for the next line without a slide.
        UISetNPCWindowPosition(new Vector3(0.0f, -320.0f));
        // The line plays while the hole waits.
        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        // The dialog is hidden after the click.
        UIShowNPCWindow(false, true);

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(110f, -117.0f));
        UIShowRing(true, new Vector3(110f, -117.0f), Vector3.zero, Vector3.zero);

        // The hole covers 208 x 52 at (110, -117).
        UISetFocusPosition(new Vector3(110f, -117.0f), 208, 52);
        UISetFocuseMask(true);
        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        // The flag is reset for the API wait.
        is_step_complete = false;
        // Same one-shot success hook as the other steps.
        Singleton<ApiManager>.Instance.OnApiResultDelegate = (postData, httpResult) =>
        {
            ui_background.enabled = false;
            npcCollider.enabled = false;

            if (httpResult.isSuccess == true)
            {
                // 통신 성공시 설명창 활성화
                is_step_complete = true;
                Singleton<ApiManager>.Instance.OnApiResultDelegate = null;
            }
        };

        // Waits for the successful result.
        while (is_step_complete == false)
        {
            yield return null;
        }

        // 통신 성공시 팝업
        // 성공 팝업 대기 후
        // GachaState02, 다음스텝으로 넘어간다.
        is_step_complete = false;
        // Waits until a UIPopupGacha is open before switching state.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                // Gacha check
                if (popupBase.GetComponent<UIPopupGacha>() != null)
                {
                    is_step_complete = true;
                    break;
                }

            }
            yield return null;
        }

        // The script continues in GachaState02Enter.
        CurrentState = TutorialState.GachaState02;
    }

    /// <summary>
    /// State02
    /// </summary>
    private IEnumerator GachaState02Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 2;
        // Counters are reset for mode 2, step 2.
        this.current_text_no = 0;

        UIDisableAll();
        // --------- 스텝 준비 - 끝 ---------

        ui_background.enabled = false;
        // The overlay stays off through the draw presentation.
        npcCollider.enabled = false;

        // 뽑기 유닛 정보 연출
        // 유닛이 나타난 팝업에 따라 팝업이 전환될 때까지 대기
        bool is_step_complete = false;
        // First wait: until a UIPopupGachaIllust appears.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                // The illustration popup ends the first wait.
                if (popupBase.GetComponent<UIPopupGachaIllust>() != null)
                {
                    is_step_complete = true;
                    break;
                }
            }
            yield return null;
        }

        // Reward popup 나오고 없어질 때까지 대기.
        is_step_complete = false;
        // Second wait: until the reward list popup opens.
        while (is_step_complete == false)
        {
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                // The popup is matched by instance name. Unity names instantiated prefab copies
                // with a "(Clone)" suffix.
                if (popupBase.name == "ui_popup_gachalist(Clone)")
                {
                    is_step_complete = true;
                    break;
                }
            }
            yield return null;
        }

        // Third wait: until that popup has closed.
        is_step_complete = false;
        // Loops until a frame finds no such popup.
        while (is_step_complete == false)
        {
            // Assumed gone each frame unless the scan below finds the list popup still open.
            is_step_complete = true;
            int userPopupCount = UIPopupBase.PopupCount;

            for (int i = 0; i < userPopupCount; ++i)
            {
                UIPopupBase popupBase = UIPopupBase.CurrentPopupIndex(i);
                // A match keeps the wait going.
                if (popupBase.name == "ui_popup_gachalist(Clone)")
                {
                    // Any remaining match sets the flag back.
                    is_step_complete = false;
                }
            }
            yield return null;
        }

        // --------- UI연출 - 끝 ---------
        ui_background.enabled = true;
        // The overlay comes back after the list closes.
        npcCollider.enabled = true;

        // Half-second pauses surround the layer load.
        yield return new WaitForSeconds(0.5f);

        // The main GNB layer is loaded before the next mode check.
        UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);

        yield return new WaitForSeconds(0.5f);

        // The next mode comes from the saved level.
        SetEventMessage(TutorialEvent.GNBSceneLoad);
    }

    /// <summary>
    /// 팀세팅 튜토리얼.
    /// </summary>
    private IEnumerator TeamSettingState01Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Team setting step 1. After a line it walks through five focus clicks, shows a closing
        // line, then saves TeamSettingMode and commits the team through TeaminfoSave.
        this.current_text_no = 0;

        UIDisableAll();


        // The Acquire sort is set before the list opens.
        UIPopupUnitSort.SortMode = UnitSortMode.Acquire;

        // Declared here and reused by both dialog waits.
        bool is_step_complete = false;
        ui_background.enabled = true;
        npcCollider.enabled = true;

        NPCText = null;

        is_step_complete = false;
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }
        // --------- 스텝 준비 - 끝 ---------

        yield return StartCoroutine(UINextWordRoutine());
        // Waits for a tap after the first line.
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The backdrop goes transparent for the focus holes.
        IsVisibleScreenBack = false;
        // The dialog is hidden instantly before the first hole.
        UIShowNPCWindow(false, true);

        UIShowFinger(true, new Vector3(-160.0f, -500.0f));
        UIShowRing(true, new Vector3(-160.0f, -500.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-160.0f, -500.0f), 110, 110);
        UISetFocuseMask(true);

        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(0.0f, 305.0f));
        UIShowRing(true, new Vector3(0.0f, 305.0f), Vector3.zero, Vector3.zero);

        // The hole covers 566 x 100 at (0, 305).
        UISetFocusPosition(new Vector3(0.0f, 305.0f), 566, 100);
        UISetFocuseMask(true);

        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(165f, 208.0f));
        UIShowRing(true, new Vector3(165f, 208.0f), Vector3.zero, Vector3.zero);

        // The hole covers 150 x 150 at (165, 208).
        UISetFocusPosition(new Vector3(165, 208f), 150, 150);
        UISetFocuseMask(true);

        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(-230f, 286f));
        UIShowRing(true, new Vector3(-230f, 286f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-230f, 286f), 150, 150);
        UISetFocuseMask(true);

        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        yield return new WaitForSeconds(0.5f);

        UIShowFinger(true, new Vector3(130f, -512.0f));
        UIShowRing(true, new Vector3(130f, -512.0f), Vector3.zero, Vector3.zero);

        // The hole covers 230 x 55 at (130, -512).
        UISetFocusPosition(new Vector3(130f, -512.0f), 230, 55);
        UISetFocuseMask(true);

        // Waits for the forwarded click.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        // The dialog is emptied before it slides in again for the closing line.
        NPCText = null;

        is_step_complete = false;
        // The window returns to y -220 for the closing line.
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }

        // The closing line plays, then waits for a tap.
        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The window is hidden instantly after the tap.
        UIShowNPCWindow(false, true);

        // The background and dialog colliders stay off during the save.
        ui_background.enabled = false;
        npcCollider.enabled = false;

        // The team commit runs only after the server has stored TeamSettingMode. That stored level
        // makes the following SetEventMessage compute EnchantMode.
        SaveCurrentMode(TutorialMode.TeamSettingMode, () =>
        {
            // The team commit starts inside the save callback.
            TeaminfoSave();
        });

    }

    /// <summary>
    /// Asks the current navigation layer to commit its change. On success it loads the main layer
    /// and starts the next mode. On failure it calls itself again at once, with no delay and no
    /// attempt limit.
    /// </summary>
    private void TeaminfoSave()
    {
        // The callback reports whether the layer change succeeded.
        UIGlobalNavigation.Instance.currentLayer.OnGNBLayerChange((is_success) =>
        {
            // Success moves on.
            if (is_success == true)
            {
                // The main GNB layer is loaded on success.
                UIGlobalNavigation.Instance.GNBLayerLoad(GNBLayerMode.GNB_Main);
                // The next mode comes from the saved level.
                SetEventMessage(TutorialEvent.GNBSceneLoad);
            }
            else
            {
                // Failure tries the commit again.
                TeaminfoSave();
            }
        });
    }

    /// <summary>
    /// 헬퍼 선택
    /// </summary>
    private IEnumerator HelperSelectState01Enter()
    {
        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Helper selection step 1. It walks through five focus clicks, waits until the helper list
        // is filled, explains the list, saves HelperSelectMode, then leaves one final click
        // highlighted.
        this.current_text_no = 0;

        UIDisableAll();
        // The backdrop is transparent throughout this step.
        IsVisibleScreenBack = false;
        NPCText = null;

        bool is_step_complete = false;
        // The window sits low (y -450) for the opening line.
        UISetNPCWindowPosition(new Vector3(0.0f, -450.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }
        // --------- 스텝 준비 - 끝 ---------

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());
        // The dialog is hidden instantly after the first line.
        UIShowNPCWindow(false, true);

        UIShowFinger(true, new Vector3(0.0f, -210.0f));
        UIShowRing(true, new Vector3(0.0f, -210.0f), Vector3.zero, Vector3.zero);
        // The hole covers 360 x 112 at (0, -210).
        UISetFocusPosition(new Vector3(0.0f, -210.0f), 360, 112);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.3f);

        UIShowFinger(true, new Vector3(-150.0f, 82.0f));
        UIShowRing(true, new Vector3(-150.0f, 82.0f), Vector3.zero, Vector3.zero);

        // The hole covers a large 274 x 252 area at (-150, 82).
        UISetFocusPosition(new Vector3(-150.0f, 82.0f), 274, 252);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.3f);

        UIShowFinger(true, new Vector3(-150.0f, 220.0f));
        UIShowRing(true, new Vector3(-150.0f, 220.0f), Vector3.zero, Vector3.zero);

        UISetFocusPosition(new Vector3(-150.0f, 220.0f), 266, 295);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.3f);

        UIShowFinger(true, new Vector3(0.0f, -42.0f));
        UIShowRing(true, new Vector3(0.0f, -42.0f), Vector3.zero, Vector3.zero);

        // The hole covers a wide 580 x 119 area at (0, -42).
        UISetFocusPosition(new Vector3(0.0f, -42.0f), 580, 119);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        yield return new WaitForSeconds(0.3f);

        UIShowFinger(true, new Vector3(-3.0f, 290.0f));
        UIShowRing(true, new Vector3(-3.0f, 290.0f), Vector3.zero, Vector3.zero);

        // The hole covers 580 x 164 at (-3, 290).
        UISetFocusPosition(new Vector3(-3.0f, 290.0f), 580, 164);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
        // Reused for the helper-list wait and the save wait.
        bool is_success = false;

        // The overlay stays inactive while the helper list loads.
        ui_background.enabled = false;
        npcCollider.enabled = false;

        // Checks once per frame, after yielding, until DataManager holds at least one helper, then
        // switches the overlay back on.
        while (is_success == false)
        {
            // The yield comes before the check, so at least one frame passes.
            yield return null;
            // A non-empty helper list ends the wait.
            if(Singleton<DataManager>.Instance.GetUserHelperList().Count > 0)
            {
                is_success = true;
                
                ui_background.enabled = true;
                npcCollider.enabled = true;
            }
        }

        // The window returns to y -220 for the helper line.
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, true);

        yield return StartCoroutine(UINextWordRoutine());

        UIShowFinger(true, new Vector3(0.0f, 266.0f));
        UIShowRing(true, new Vector3(0.0f, 266.0f), Vector3.zero, Vector3.zero);
        // The hole covers 600 x 194 at (0, 266).
        UISetFocusPosition(new Vector3(0.0f, 266.0f), 600, 194);
        UISetFocuseMask(true);
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));

        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);

        UIShowNPCWindow(false, true);
        yield return new WaitForSeconds(0.3f);

        // Only a ring marks (202, 196) while the next line plays. There is no click wait here.
        UIShowRing(true, new Vector3(202.0f, 196.0f), Vector3.zero, Vector3.zero);

        // The window is shown instantly for the line.
        UIShowNPCWindow(true, true);
        yield return StartCoroutine(UINextWordRoutine());

        // The flag is reset for the save wait.
        is_success = false;

        // The overlay is off during the save, and the save callback switches it back on.
        ui_background.enabled = false;
        npcCollider.enabled = false;
        // Saves HelperSelectMode. The callback ends the wait and restores the overlay.
        SaveCurrentMode(TutorialMode.HelperSelectMode, () =>
        {
            is_success = true;
            ui_background.enabled = true;
            npcCollider.enabled = true; 
        });

        // Polled every 0.1 s until the save callback runs.
        while (is_success == false)
        {
            yield return new WaitForSeconds(0.1f);
        }

        // The tutorial flag goes off before the last click. This coroutine does not switch state
        // afterwards.
        Singleton<DataManager>.Instance.IsTutorialMode = false;

        UIShowFinger(true, new Vector3(0.0f, -396.0f));
        UIShowRing(true, new Vector3(0.0f, -396.0f), Vector3.zero, Vector3.zero);

        // The hole covers 210 x 52 at (0, -396).
        UISetFocusPosition(new Vector3(0.0f, -396f), 210, 52);
        UISetFocuseMask(true);

        // Waits for the last forwarded click, after which the overlay is hidden.
        yield return StartCoroutine(FocusMaskClickWaitRoutine(true));
        UIShowNPCWindow(false, true);
        UIShowFinger(false, Vector3.zero);
        UIShowRing(false, Vector3.zero, Vector3.zero, Vector3.zero);

        UISetFocuseMask(false);
    }

    /// <summary>
    /// 메인씬 설명
    /// </summary>
    private IEnumerator MainSceneState01Enter()
    {
        // 튜토리얼 모드 플래그 ON
        Singleton<DataManager>.Instance.IsTutorialMode = true;
        // The tutorial flag is switched on again, along with both colliders, before the prompts.
        // UIDisableAll below does not change them.
        ui_background.enabled = true;
        npcCollider.enabled = true;

        // --------- 스텝 준비 - 시작 ---------
        this.current_step = 1;
        // Counters are reset for mode 9, step 1.
        this.current_text_no = 0;

        // Clears any leftover overlay.
        UIDisableAll();
        // The backdrop is transparent throughout this step.
        IsVisibleScreenBack = false;
        NPCText = null;

        bool is_step_complete = false;
        // The window sits at y -220 before it slides in.
        UISetNPCWindowPosition(new Vector3(0.0f, -220.0f));
        UIShowNPCWindow(true, false, () =>
        {
            is_step_complete = true;
        });

        while (is_step_complete == false)
        {
            yield return null;
        }
        // --------- 스텝 준비 - 끝 ---------

        yield return StartCoroutine(UINextWordRoutine());
        // Four lines follow, each waiting for a tap on the background or the dialog.
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        yield return StartCoroutine(UINextWordRoutine());
        yield return StartCoroutine(ScreenClickWaitRoutine());

        // The overlay is cleared after the fourth line.
        UIDisableAll();

        // The background and dialog colliders go off before the final save.
        ui_background.enabled = false;
        npcCollider.enabled = false;

        // Saves MainSceneMode, the last mode. The callback switches the tutorial flag off, runs
        // the navigation's event check and destroys this overlay.
        SaveCurrentMode(TutorialMode.MainSceneMode, () =>
        {
            // 튜토리얼 모드 플래그 OFF.
            Singleton<DataManager>.Instance.IsTutorialMode = false;

            // 각 컨텐츠별 이벤트 체크
            UIGlobalNavigation.Instance.EventViewHandler();

            // Destroying the object runs OnDestroy, which restores allowResume and clears the
            // singleton, so a later Instance access builds a new overlay.
            Destroy(this.gameObject);
        });
    }
}
