// Stand-in for NGUI's UIPanel: a group of widgets with its own alpha, depth, sorting order and clip region.
using UnityEngine;

public class UIPanel : UIRect
{
    float mAlpha = 1f;
    int mDepth;
    int mSortingOrder;
    Vector4 mClipRegion;
    Vector2 mClipOffset;
    UIDrawCall.Clipping mClipping = UIDrawCall.Clipping.None;

    public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public int sortingOrder { get { return mSortingOrder; } set { mSortingOrder = value; } }

    // Clip rectangle: centre x, y and size z (width), w (height), in the panel's space.
    public Vector4 baseClipRegion { get { return mClipRegion; } set { mClipRegion = value; } }

    public Vector2 clipOffset { get { return mClipOffset; } set { mClipOffset = value; } }

    public UIDrawCall.Clipping clipping { get { return mClipping; } set { mClipping = value; } }
}
