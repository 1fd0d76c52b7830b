// Stand-in for NGUI's TweenAlpha: tweens the alpha of the widget or panel on its object.
using UnityEngine;

public class TweenAlpha : UITweener
{
    float from = 1f;
    float to = 1f;
    float mAlpha = 1f;

    public float value
    {
        get { UIRect rect = NGUITools.Find<UIRect>(gameObject); return rect != null ? rect.alpha : mAlpha; }
        set { UIRect rect = NGUITools.Find<UIRect>(gameObject); if (rect != null) rect.alpha = value; else mAlpha = value; }
    }

    public static TweenAlpha Begin(GameObject go, float duration, float alpha)
    {
        TweenAlpha comp = StartBegin<TweenAlpha>(go, duration);
        comp.from = comp.value;
        comp.to = alpha;
        comp.EndBegin();
        return comp;
    }

    /// <summary>
    /// Unlike NGUI, which sets value each sample, this skips setting while from equals to.
    /// </summary>
    protected override void Sample(float factor) { if (from != to) value = from + (to - from) * factor; }

    protected override void SetStartToCurrentValue() { from = to = value; }
}
