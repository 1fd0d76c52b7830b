/*
 * Drives a layered HP bar. One progress bar jumps to the new ratio at once while another follows
 * after a delay, so damage or healing shows as a lagging segment. A warning sprite blinks while HP
 * is at or below 30 percent. SetMaxHp and SetHp store their values and both redraw through
 * UpdateUI.
 */
using UnityEngine;
using Holoville.HOTween;

[System.Serializable]
public class UIUserHp : MonoBehaviour
{
    const string formatHp = "{0}[00C7FF]/{1}[-]";

    public UISprite hpBar;
    public UILabel hpLabel;

    private int _maxHp;
    private int _currentHp;

    public UIProgressBar progressBarHpTop;
    public UIProgressBar progressBarHpMiddlePlus;
    public UIProgressBar progressBarHpMiddleMinus;
    public UISprite warningSprite;

    private Tweener tweener = null;
    private Tweener tweenerWarning = null;

    public void SetMaxHp(int maxHp)
    {
        _maxHp = maxHp;
        UpdateUI();
    }

    public void SetHp(int currentHp)
    {
        // The clamp uses the stored _maxHp, so calling this before SetMaxHp clamps any value to 0.
        _currentHp = Mathf.Clamp(currentHp, 0, _maxHp);
        UpdateUI();
    }

    public void UpdateUI()
    {
        // Completing the previous tween snaps its bar to its target, so currentValue holds the
        // settled ratio and not a value in mid-animation.
        if (tweener != null && !tweener.isComplete)
        {
            tweener.Complete();
        }
        float currentValue = progressBarHpTop.value;
        float next = (float)_currentHp / (float)_maxHp;
        // A tiny nonzero ratio is raised so the bar stays visible: 1 of 200 HP gives 0.005, shown
        // as 0.01. Exactly 0 stays 0.
        if (next != 0f && next < 0.01f) next = 0.01f;

        // When HP falls, the top and plus bars drop at once and the minus bar slides down after a
        // 1 s delay. When HP rises or stays the same, both middle bars jump and the top bar
        // catches up.
        if (next < currentValue)
        {            
            //HP가 낮아졌다.          
            progressBarHpTop.value = next;
            progressBarHpMiddlePlus.value = next;
            hpLabel.text = string.Format(formatHp, _currentHp, _maxHp);

            tweener = HOTween.To(progressBarHpMiddleMinus, 1f, new TweenParms().Prop("value", next).Delay(1f));
        }
        else
        {
            progressBarHpMiddlePlus.value = next;
            progressBarHpMiddleMinus.value = next;            
            hpLabel.text = string.Format(formatHp, _currentHp, _maxHp);

            tweener = HOTween.To(progressBarHpTop, 1f, new TweenParms().Prop("value", next).Delay(1f));
        }
        // Blinking.
        if (next <= 0.3f)
        {            
            // Created only once and looped without end, with alpha moving between 0 and 0.7. Later
            // updates at low HP leave it running.
            if (tweenerWarning == null)
            {
                warningSprite.alpha = 0f;
                tweenerWarning = HOTween.To(warningSprite, 1f, new TweenParms().Prop("alpha", 0.7f).Loops(-1, LoopType.YoyoInverse));
            }
        }
        else if (tweenerWarning != null)
        {
            tweenerWarning.Complete();
            tweenerWarning.Kill();
            tweenerWarning = null;
            warningSprite.alpha = 0f;
        }
    }    
}
