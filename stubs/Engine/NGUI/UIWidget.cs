// Stand-in for NGUI's UIWidget: a rectangle of the UI with colour, alpha, size, depth and pivot (nothing is drawn).
using UnityEngine;

public class UIWidget : UIRect
{
    public enum Pivot { Left, Center, Right }

    Color mColor = Color.white;
    int mWidth = 100;
    int mHeight = 100;
    int mDepth;
    Pivot mPivot = Pivot.Center;
    Vector4 mDrawRegion = new Vector4(0f, 0f, 1f, 1f);

    public Color color { get { return mColor; } set { mColor = value; } }

    public override float alpha
    {
        get { return mColor.a; }
        set { Color c = mColor; c.a = value; mColor = c; }
    }

    public int width { get { return mWidth; } set { mWidth = value; } }

    public int height { get { return mHeight; } set { mHeight = value; } }

    public int depth { get { return mDepth; } set { mDepth = value; } }

    public Pivot pivot { get { return mPivot; } set { mPivot = value; } }

    // The part of the widget that is shown, as fractions (left, bottom, right, top).
    public Vector4 drawRegion { get { return mDrawRegion; } set { mDrawRegion = value; } }

    public void SetDimensions(int w, int h)
    {
        mWidth = w;
        mHeight = h;
    }

    // The widget's rectangle, in the space of relativeParent (world space when null).
    public Bounds CalculateBounds(Transform relativeParent)
    {
        Vector3 min = new Vector3(float.MaxValue, float.MaxValue, float.MaxValue);
        Vector3 max = new Vector3(float.MinValue, float.MinValue, float.MinValue);
        foreach (Vector3 corner in LocalCorners())
        {
            Vector3 p = cachedTransform.TransformPoint(corner);
            if (relativeParent != null) p = relativeParent.InverseTransformPoint(p);
            min = new Vector3(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y), Mathf.Min(min.z, p.z));
            max = new Vector3(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y), Mathf.Max(max.z, p.z));
        }
        return new Bounds((min + max) * 0.5f, max - min);
    }

    Vector3[] LocalCorners()
    {
        float left = mPivot == Pivot.Left ? 0f : mPivot == Pivot.Right ? -mWidth : -mWidth * 0.5f;
        float bottom = -mHeight * 0.5f;
        return new Vector3[]
        {
            new Vector3(left, bottom, 0f), new Vector3(left, bottom + mHeight, 0f),
            new Vector3(left + mWidth, bottom + mHeight, 0f), new Vector3(left + mWidth, bottom, 0f)
        };
    }

    // Whether a world point lies inside the widget's rectangle (in the widget's plane).
    internal bool Contains(Vector3 worldPoint)
    {
        Vector3 p = cachedTransform.InverseTransformPoint(worldPoint);
        Vector3[] c = LocalCorners();
        return p.x >= c[0].x && p.x <= c[2].x && p.y >= c[0].y && p.y <= c[2].y;
    }

    // Bounds of every active widget under root (root included), in root's space; false when there is none.
    internal static bool BoundsOf(Transform root, out Bounds bounds)
    {
        bounds = new Bounds();
        bool any = false;
        Vector3 min = Vector3.zero, max = Vector3.zero;
        foreach (UIWidget w in root.GetComponentsInChildren<UIWidget>())
        {
            if (!w.enabled) continue;
            Bounds b = w.CalculateBounds(root);
            if (!any) { min = b.min; max = b.max; any = true; continue; }
            min = new Vector3(Mathf.Min(min.x, b.min.x), Mathf.Min(min.y, b.min.y), Mathf.Min(min.z, b.min.z));
            max = new Vector3(Mathf.Max(max.x, b.max.x), Mathf.Max(max.y, b.max.y), Mathf.Max(max.z, b.max.z));
        }
        if (any) bounds = new Bounds((min + max) * 0.5f, max - min);
        return any;
    }
}
