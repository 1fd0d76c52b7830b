/*
 * Drives a boss health gauge made of a top bar that jumps straight to the current HP ratio, a
 * middle bar that catches up after a delay, an element icon, and a warning sprite that pulses at
 * low health. Assigning TargetUnit pulls max HP, HP and element from the unit. Later SetHp or
 * SetMaxHp calls recompute the whole display in UpdateUI. Show and Hide slide the gauge in and out
 * by 200 units using HOTween sequences.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using Holoville.HOTween;

[Serializable]
public class UIBossHp : MonoBehaviour
{
    /// <summary>
    /// Fraction of max HP at or below which the warning sprite pulses; 0.3 means 30%.
    /// </summary>
    public const float WarningAlramRate = 0.3f;
    private const string formatHp = "{0}/{1}";

    public UISprite         hpBar;
    public UISprite         elementSprite;

    private int             _maxHp;
    private int             _currentHp;
    public UIProgressBar    progressBarHpTop;
	public UIProgressBar    progressBarHpMiddle;

    public UISprite         warningSprite;

    private Tweener         tweener;
    private Tweener         tweenerWarning;

    private Unit            targetUnit;

    public static Dictionary<CharacterElement, string> elementSpriteDic;

    /// <summary>
    /// Fills the element-to-sprite table once for the type; an element missing from the table makes
    /// SetElement throw KeyNotFoundException.
    /// </summary>
    static UIBossHp()
    {
        if (elementSpriteDic == null)
        {
            elementSpriteDic = new Dictionary<CharacterElement, string>(5);
            elementSpriteDic[CharacterElement.FIRE]  = "icon_bossgage_f";
            elementSpriteDic[CharacterElement.WATER] = "icon_bossgage_w";
            elementSpriteDic[CharacterElement.TREE]  = "icon_bossgage_t";
            elementSpriteDic[CharacterElement.LIGHT] = "icon_bossgage_l";
            elementSpriteDic[CharacterElement.DARK]  = "icon_bossgage_n";
        }
    }

    public CharacterElement element;
    
    public Unit TargetUnit
    {
        get
        {
            return targetUnit;
        }
        
        set
        {
            targetUnit = value;
            
            // Max HP is assigned before SetHp because SetHp clamps the new value to _maxHp.
            _maxHp = targetUnit.HPMax;
            SetHp(targetUnit.HP);
            SetElement(targetUnit.Element);
        }
    }

    public float CurrentProgress
    {
        get
        {
            return progressBarHpTop.value;
        }
    }

    public void SetMaxHp( int maxHp)
    {
        _maxHp = maxHp;
        UpdateUI();
    }
    
    public void SetHp( int currentHp)
    {
        _currentHp = Mathf.Clamp(currentHp, 0, _maxHp);
        UpdateUI();
    }
    
    public void UpdateUI()
    {
        if(tweener != null && !tweener.isComplete)
        {
            tweener.Complete();
        }
        
        // A tiny but nonzero ratio is raised to 1% so a barely alive boss still shows a sliver: 5
        // of 1000 HP gives 0.005, which is drawn as 0.01. Exactly 0 stays empty.
        float progress = (float)_currentHp/(float)_maxHp;
        if (progress != 0.0f && progress <= 0.01f)
        {
            progress = 0.01f;
        }
        progressBarHpTop.value = progress;
        // The middle bar tweens to the same value after a 1 s delay, leaving a trailing segment
        // that shows the damage just taken.
        HOTween.To(progressBarHpMiddle, 1.0f, new TweenParms().Prop("value", progress).Delay(1.0f));

        
        
        if(CurrentProgress <= WarningAlramRate)
        {
            // The null check keeps only one looping tween alive; Loops(-1, YoyoInverse) swings
            // alpha toward 0.7 forever until the tween is killed in the else branch.
            if(tweenerWarning == null)
            {
                warningSprite.gameObject.SetActive(true);
                tweenerWarning = HOTween.To(warningSprite, 1.0f, new TweenParms().Prop("alpha", 0.7f).Loops(-1,LoopType.YoyoInverse));
            }
        }
        else
        {
            if(tweenerWarning != null)
            {
                // Leaving the warning zone kills the loop and clears the field, so a later drop
                // can start a fresh loop; the sprite is then hidden at zero alpha.
                tweenerWarning.Complete();
                tweenerWarning.Kill();
                tweenerWarning = null; 
                warningSprite.alpha = 0.0f;
                warningSprite.gameObject.SetActive(false);
            }
        }
    }
    
    public void SetElement(CharacterElement element)
    {
        this.element = element;
        string spriteName = elementSpriteDic[element];
        elementSprite.spriteName = spriteName;
    }

    public void Show()
    {
        this.gameObject.SetActive(true);
        Sequence seq = new Sequence();
        // Offsets the gauge 200 up, then tweens it back by a relative -200 in y, so it slides down
        // into place over 1 s.
        this.gameObject.transform.localPosition += new Vector3(0, 200, 1);
        seq.Append(HOTween.To(this.gameObject.transform, 1.0f, new TweenParms().Prop("localPosition", new Vector3(0, -200, 1), true)));
        seq.Play();
    }

    public void Hide()
    {
        Sequence seq = new Sequence();
        // Waits 2 s, slides the gauge up 200 with a relative tween, and deactivates the object
        // only after the move finishes.
        seq.AppendInterval(2.0f);
        seq.Append(HOTween.To(this.gameObject.transform, 1.0f, new TweenParms().Prop("localPosition", new Vector3(0, 200, 1), true)));
        seq.AppendCallback(delegate()
                           {
                                this.gameObject.SetActive(false);
                           });
        seq.Play();
    }
}
