// Stand-in for NGUI's UISlider: a progress bar that a drag moves (see UICamera.Notify).
using UnityEngine;

public class UISlider : UIProgressBar
{
    // Moves the value by a horizontal drag of delta pixels along the bar's length.
    internal void DragBy(Vector2 delta)
    {
        UIWidget bar = foregroundWidget != null ? foregroundWidget : backgroundWidget;
        float length = bar != null && bar.width > 0 ? bar.width : 100f;
        value = value + delta.x / length;
    }
}
