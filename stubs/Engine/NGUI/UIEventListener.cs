// Stand-in for NGUI's UIEventListener: per-object delegates that UICamera.Notify calls on touch events.
using UnityEngine;

public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;
    public VoidDelegate onDragEnd;

    void OnClick() { if (onClick != null) onClick(gameObject); }

    // The listener of go, added when it has none.
    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = NGUITools.Find<UIEventListener>(go);
        return listener != null ? listener : go.AddComponent<UIEventListener>();
    }
}
