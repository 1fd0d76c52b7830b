// Stand-in for NGUI's TweenRotation: tweens the local rotation of its object (Euler angles).
using UnityEngine;

public class TweenRotation : UITweener
{
    Vector3 from;
    Vector3 to;

    protected override void Sample(float factor) { if (from != to) transform.localRotation = Quaternion.Euler(from + (to - from) * factor); }

    protected override void SetStartToCurrentValue() { from = to = transform.localEulerAngles; }
}
