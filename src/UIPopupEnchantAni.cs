/*
 * Plays the enchant sequence: material unit icons fly into the target character's image, a
 * composite effect and character animation play, and then either a result banner appears or the
 * popup closes on its own. SetEnchantUnit places one icon per material under the ui_group slots
 * and loads the base unit's image. It must run before PlayEnchantAniamtion reaches its tween loop,
 * about 1.7 seconds after OnStart. The coroutine waits while characterAnimator is enabled, and
 * OnEnchantEffectEnd, hooked to the animation-end event, turns the animator off and so releases
 * that wait. The skip button stops the coroutine and confirms at once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using UnityEngine;

public class UIPopupEnchantAni : UIPopupBase {
    GameObject prefab_unit_icon;
    UITexture unit_image;
    Animator characterAnimator;
    int starIndex;

    [SerializeField]
    List<Transform> inchantGruopList = new List<Transform>();

    [SerializeField]
    List<GameObject> unitMatList = new List<GameObject>();

    [SerializeField]
    UserCharacter userChracter;

    ResultState resultState;

    Transform trans;
    GameObject ui_bg;
    public bool EVOLUTION_ANI = false;

    Coroutine PlayEnchantroutine;

    string ef_result_composite = "ef_result_composite_normal";

    protected override void OnAwake() {
        this.trans = transform;

        this.ui_bg = trans.FindChild("ui_bg").gameObject;
        // The background collider starts off so a tap cannot close the popup before the result is
        // shown; the coroutine turns it back on later.
        this.ui_bg.GetComponent<Collider2D>().enabled = false;

        FGEventListener.Get(this.trans.FindChild("btn_skip").gameObject).onClick = this.OnClickBtnSkip;

        this.prefab_unit_icon = this.trans.FindChild("ui_unit_icon").gameObject;
        this.prefab_unit_icon.SetActive(false);

        this.unit_image = trans.FindChild("enchant_character/character/character_01/character_02").GetComponent<UITexture>();

        Transform uiGroup = this.trans.FindChild("ui_group");

        // Each child of ui_group is one material slot. Material i goes into slot i, so there must
        // be at least as many slots as materials.
        for (int i = 0; i < uiGroup.childCount; ++i) {
            inchantGruopList.Add(uiGroup.GetChild(i));
        }

        this.characterAnimator = trans.FindChild("enchant_character").GetComponent<Animator>();
        // The animator stays off until the material icons have started moving.
        this.characterAnimator.enabled = false;
        AnimationEventTrigger aniTrigger = this.characterAnimator.GetComponent<AnimationEventTrigger>();
        aniTrigger.onAnimationEnd.Add(new EventDelegate(OnEnchantEffectEnd));

        if (this.inchantGruopList != null) {
            starIndex = UnityEngine.Random.Range(0, inchantGruopList.Count);
        }

    }


    protected override void OnStart() {
        PlayEnchantroutine = StartCoroutine(PlayEnchantAniamtion());
    }
    void TestPlay() {
    }

    void OnClick() {

    }

    /// <summary>
    /// Compares the string against enum names. Success keeps the normal composite effect, Great and
    /// Fantastic each pick their own effect, and any other text gives None.
    /// </summary>
    void ResultStateinit(string _resultState) {
        if (_resultState == ResultState.Success.ToString()) {
            resultState = ResultState.Success;
        } else if (_resultState == ResultState.Great.ToString()) {
            resultState = ResultState.Great;
            ef_result_composite = "ef_result_composite_greate";
        } else if (_resultState == ResultState.Fantastic.ToString()) {
            resultState = ResultState.Fantastic;
            ef_result_composite = "ef_result_composite_ultgreate";
        } else {
            resultState = ResultState.None;
        }
    }

    public void SetEnchantUnit(UserCharacter baseUnit, List<UserCharacter> matList, string _resultState = null) {
        this.userChracter = baseUnit;

        if (_resultState != null) {
            ResultStateinit(_resultState);
        }

        // Icons from an earlier call are destroyed first, so repeated calls do not stack icons.
        for (int i = 0; i < this.unitMatList.Count; ++i) {
            NGUITools.Destroy(this.unitMatList[i].gameObject);
        }

        this.unitMatList.Clear();

        if (userChracter != null) {
            this.unit_image.mainTexture = ResourceHelper.LoadCharacterImage(userChracter.resImage);
        }

        if (matList != null) {
            for (int i = 0; i < matList.Count; ++i) {
                int inchantIndex = GetIndexInchant(i);

                GameObject unit = NGUITools.AddChild(this.inchantGruopList[inchantIndex].gameObject, this.prefab_unit_icon);
                // Two-digit names such as unit_icon_03 make the string sort in SortCompare follow
                // slot order for up to 100 slots.
                unit.name = string.Format("unit_icon_{0:00}", inchantIndex);

                UITexture t = unit.GetComponent<UITexture>();
                t.mainTexture = ResourceHelper.LoadCharacterIcon(matList[i].resIcon);
                unit.SetActive(true);

                unitMatList.Add(unit);
            }

            unitMatList.Sort(this.SortCompare);
        }
    }

    int SortCompare(GameObject a, GameObject b) {
        return string.Compare(a.name, b.name);
    }

    int GetIndexInchant(int matIndex) {
        return matIndex;
    }

    IEnumerator PlayEnchantAniamtion() {
        yield return new WaitForSeconds(1.0f);
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUILDUP_RESOURCES, 1.0f);

        // The hidden template icon's world position is the point every material icon flies to.
        Vector3 targetPosition = this.prefab_unit_icon.transform.position;

        yield return new WaitForSeconds(0.7f);

        float duration_delay = 1.0f;



        for (int i = 0; i < this.unitMatList.Count; ++i) {
            var unitIcon = this.unitMatList[i];
            var transUnit = unitIcon.transform;
            var widget = unitIcon.GetComponent<UIWidget>();
            var tail = NGUITools.AddChild(unitIcon, ResourceHelper.LoadFX("ef_particle_trail"));
            tail.SetActive(false);
            tail.transform.localPosition = Vector3.zero;
            tail.SetActive(true);
            // Each icon moves and shrinks to 0.7 scale while its widget fades to zero alpha over
            // the same second. The completion callback receives the icon through the parms array
            // and hides it.
            HOTween.To(transUnit, duration_delay,
            new TweenParms()
                .Prop("position", targetPosition)
                .Prop("localScale", new Vector3(0.7f, 0.7f))
                .OnComplete(p_callbackData => {
                    var unit = (GameObject)((object[])p_callbackData.parms)[0];
                    unit.SetActive(false);
                }, unitIcon));


            HOTween.To(widget, duration_delay,
                new TweenParms()
                    .Prop("alpha", 0.0f));
        }

        this.characterAnimator.enabled = true;

        // 1.0 / 2 - 0.2 gives a 0.3-second wait before the composite effect appears.
        yield return new WaitForSeconds(duration_delay / 2.0f - 0.2f);
        var uiMat = trans.FindChild(string.Format("enchant_material/{0}", ef_result_composite));
        uiMat.gameObject.SetActive(true);
        // Checks every frame until something disables the animator, such as OnEnchantEffectEnd
        // when the animation-end event fires.
        while (this.characterAnimator.enabled) {
            yield return null;
        }



        // With a result, the banner is shown and the background becomes the close button, but its
        // collider is enabled only after one more second. With no result and outside evolution
        // mode, the popup confirms itself after one second. In evolution mode with no result
        // nothing happens here, and AnimationEffect is what confirms.
        if (resultState != ResultState.None) {
            ResultStateUISetting();

            UIEventListener.Get(ui_bg).onClick = ClosePopup;
            yield return new WaitForSeconds(1.0f);
            ui_bg.GetComponent<Collider2D>().enabled = true;
        } else if (!EVOLUTION_ANI) {
            yield return new WaitForSeconds(1.0f);
            OnPopupOk();
        }
    }

    void OnClickBtnSkip()
    {
        Singleton<FGSoundManager>.Instance.PlayEFT(FGSoundDefine.UI_BUTTONTOUCH, 1.0f);
        // Stopping the coroutine keeps it from reaching its own OnPopupOk after the skip.
        if (PlayEnchantroutine != null) {
            StopCoroutine(PlayEnchantroutine);
        }
        OnPopupOk();
    }

    void ClosePopup(GameObject obj) {
        base.OnPopupOk();
    }
    public void Img_ScaleControll() {
        this.characterAnimator.Play("enchant_character_01");
    }

    public void Img_ScaleFinish() {
        HOTween.Kill(unit_image.transform);
        HOTween.To(unit_image.transform, 0.1f, new TweenParms().Prop("localScale", new Vector3(1.5f, 1.5f, 1.0f)));
        this.characterAnimator.CrossFade("enchant_character_02", 0.1f);
    }

    /// <summary>
    /// Shows the effect object, hides the background's first child and turns on the background
    /// texture. In evolution mode it also confirms the popup.
    /// </summary>
    public void AnimationEffect() {
        var uiEffect = trans.FindChild("Effect");
        uiEffect.gameObject.SetActive(true);

        ui_bg.transform.GetChild(0).gameObject.SetActive(false);
        ui_bg.GetComponent<UITexture>().enabled = true;

        if (EVOLUTION_ANI) {
            base.OnPopupOk();
        }
    }

    private void ResultStateUISetting() {
        string voice = this.userChracter.soundData.GetRandomUpgradeSound();

        if (voice != null) {
            Singleton<FGSoundManager>.Instance.PlayOneChanel(voice,1.0f);
        }

        // The banner child is chosen by the enum's integer value; for example, a value of 2
        // selects success/success_02.
        var ui_success_type = this.trans.FindChild(string.Format("success/success_{0:00}", (int)this.resultState));
        ui_success_type.gameObject.SetActive(true);

        var ui_success_shine = this.trans.FindChild("success/ef_result_shine");
        ui_success_shine.gameObject.SetActive(true);
    }

    /// <summary>
    /// Plays either the final or the intermediate state, then waits one frame so the state info
    /// reports the new state. It then waits for that state's length and disables the animator,
    /// which also ends the wait loop in PlayEnchantAniamtion if that loop is running.
    /// </summary>
    IEnumerator EnchantEffect(bool is_final) {
        this.characterAnimator.enabled = true;

        if (is_final) {
            this.characterAnimator.Play("enchant_character_02");
        } else {
            this.characterAnimator.Play("unit_enchant_01");
        }

        yield return null;

        AnimatorStateInfo state = this.characterAnimator.GetCurrentAnimatorStateInfo(0);
        yield return new WaitForSeconds(state.length);
        this.characterAnimator.enabled = false;
    }


    void OnEnchantEffectEnd() {
        this.characterAnimator.enabled = false;
    }
}
