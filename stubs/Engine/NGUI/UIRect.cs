// Stand-in for NGUI's UIRect: the base of widgets and panels, with an alpha that tweens can drive by name.
using UnityEngine;

public class UIRect : MonoBehaviour
{
    Transform mTrans;
    float mAlpha = 1f;

    public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }

    public virtual float alpha { get { return mAlpha; } set { mAlpha = value; } }

    // Anchors are not kept here: a rect keeps the size and place it was given, so there is nothing to redo.
    public void ResetAnchors() { }

    public void UpdateAnchors() { }
}
