// Stand-in for NGUI's TweenColor: tweens the colour of the widget on its object from one colour to another.
using UnityEngine;

public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    Color mColor = Color.white;

    public Color value
    {
        get { UIWidget w = NGUITools.Find<UIWidget>(gameObject); return w != null ? w.color : mColor; }
        set { UIWidget w = NGUITools.Find<UIWidget>(gameObject); if (w != null) w.color = value; else mColor = value; }
    }

    protected override void Sample(float factor)
    {
        if (from == to) return;
        value = new Color(from.r + (to.r - from.r) * factor, from.g + (to.g - from.g) * factor,
            from.b + (to.b - from.b) * factor, from.a + (to.a - from.a) * factor);
    }

    protected override void SetStartToCurrentValue() { from = to = value; }
}
