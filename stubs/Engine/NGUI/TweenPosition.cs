// Stand-in for NGUI's TweenPosition: tweens the local position of its object.
using UnityEngine;

public class TweenPosition : UITweener
{
    Vector3 from;
    Vector3 to;

    public static TweenPosition Begin(GameObject go, float duration, Vector3 pos)
    {
        TweenPosition comp = StartBegin<TweenPosition>(go, duration);
        comp.from = go.transform.localPosition;
        comp.to = pos;
        comp.EndBegin();
        return comp;
    }

    /// <summary>
    /// Unlike NGUI, nothing is set while from equals to.
    /// </summary>
    protected override void Sample(float factor) { if (from != to) transform.localPosition = from + (to - from) * factor; }

    protected override void SetStartToCurrentValue() { from = to = transform.localPosition; }
}
