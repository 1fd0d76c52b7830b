// Stand-in for NGUI's UIScrollView: a clipped view over content; it does not scroll by itself here.
using UnityEngine;

public class UIScrollView : MonoBehaviour
{
    public UIProgressBar verticalScrollBar;

    // Whether the content is taller than the clip region of the view's panel.
    public bool shouldMoveVertically
    {
        get
        {
            UIPanel panel = NGUITools.Find<UIPanel>(gameObject);
            Bounds b;
            if (panel == null || !UIWidget.BoundsOf(transform, out b)) return false;
            return b.size.y > panel.baseClipRegion.w;
        }
    }

    // The content is not moved by drags here, so it is always at its start: nothing to reset or update.
    public void ResetPosition() { }

    public void UpdatePosition() { }
}
