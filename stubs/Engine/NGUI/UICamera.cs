// Stand-in for NGUI's UICamera: the UI cameras, the touch state that callbacks read, and the delivery of
// touch events (Notify) to the NGUI components and scripts of the touched object.
using System;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class UICamera : MonoBehaviour
{
    public class MouseOrTouch
    {
        public Vector2 totalDelta;
    }

    public static BetterList<UICamera> list = new BetterList<UICamera>();

    public static MouseOrTouch currentTouch = new MouseOrTouch();

    public static Vector3 lastWorldPosition = Vector3.zero;

    public bool useMouse = true;

    public bool useTouch = true;

    static GameObject mHovered;
    static GameObject mPressed;
    static Camera mCurrentCamera;
    static int mLastEventFrame = -1;

    public Camera cachedCamera { get { return GetComponent<Camera>(); } }

    // The camera of the last event, or the first UI camera before any.
    public static Camera currentCamera
    {
        get
        {
            if (mCurrentCamera != null) return mCurrentCamera;
            return list.size > 0 ? list[0].cachedCamera : null;
        }
    }

    public static GameObject hoveredObject { get { return mHovered; } set { mHovered = value; } }

    // True while a UI object is held pressed, and in the frame of a UI event.
    public static bool isOverUI { get { return mPressed != null || mLastEventFrame == Time.frameCount; } }

    protected virtual void OnEnable() { list.Add(this); }

    protected virtual void OnDisable() { list.Remove(this); }

    public static UICamera FindCameraForLayer(int layer)
    {
        int mask = 1 << layer;
        for (int i = 0; i < list.size; ++i)
        {
            Camera cam = list[i].cachedCamera;
            if (cam != null && (cam.cullingMask & mask) != 0) return list[i];
        }
        return null;
    }

    // Finds the topmost object at a screen point that takes touches: an active widget on a layer
    // seen by a UI camera, with an enabled 2D collider or a touch receiver and no disabled collider.
    // Sets hoveredObject and lastWorldPosition on a hit.
    public static bool Raycast(Vector3 inPos)
    {
        UIWidget best = null;
        int bestPanelDepth = 0;
        Vector3 bestPoint = Vector3.zero;
        for (int c = 0; c < list.size; ++c)
        {
            UICamera uicam = list[c];
            Camera cam = uicam.cachedCamera;
            if (!uicam.enabled || !uicam.gameObject.activeInHierarchy || cam == null) continue;
            Vector3 world = cam.ScreenToWorldPoint(inPos);
            foreach (UIWidget w in UnityEngine.Object.FindObjectsOfType<UIWidget>())
            {
                if (!w.enabled || (cam.cullingMask & (1 << w.gameObject.layer)) == 0) continue;
                if (!TakesTouches(w.gameObject) || !w.Contains(world)) continue;
                UIPanel panel = w.GetComponentInParent<UIPanel>();
                int panelDepth = panel != null ? panel.depth : 0;
                if (best == null || panelDepth > bestPanelDepth || (panelDepth == bestPanelDepth && w.depth >= best.depth))
                {
                    best = w;
                    bestPanelDepth = panelDepth;
                    bestPoint = world;
                }
            }
        }
        if (best == null) return false;
        mHovered = best.gameObject;
        lastWorldPosition = bestPoint;
        return true;
    }

    static bool TakesTouches(GameObject go)
    {
        Collider2D[] colliders = go.GetComponents<Collider2D>();
        bool enabledCollider = false;
        foreach (Collider2D col in colliders)
        {
            if (!col.enabled) return false;
            enabledCollider = true;
        }
        if (enabledCollider) return true;
        if (NGUITools.Find<UIButton>(go) != null || NGUITools.Find<UIEventListener>(go) != null || NGUITools.Find<UIEventTrigger>(go) != null || NGUITools.Find<UIToggle>(go) != null) return true;
        foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
        {
            for (Type t = mb.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                if (t.GetMethod("OnClick", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public |
                    System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null) != null) return true;
            }
        }
        return false;
    }

    // Delivers a touch event to go as NGUI does: "OnPress" (bool), "OnClick", "OnDrag" (Vector2 delta, in pixels),
    // "OnDragEnd", "OnSelect" (bool), or any other message. The NGUI components on go take it first: a toggle
    // flips on a click, a slider (on go or its parent, for its thumb) moves on a drag; then UIEventListener and
    // UIEventTrigger (a click reaches them, and UIButton, by the message), and last go.SendMessage(funcName). The touch state (hoveredObject, currentTouch.totalDelta, lastWorldPosition, currentCamera,
    // isOverUI) is set before the callbacks run.
    public static void Notify(GameObject go, string funcName, object obj)
    {
        if (go == null || !go.activeInHierarchy) return;
        // Only a touch on NGUI's own objects (under a UIRoot) is over the UI; one on the field is not.
        bool ui = go.GetComponentInParent<UIRoot>() != null;
        if (ui) mLastEventFrame = Time.frameCount;
        mHovered = go;
        UICamera cam = FindCameraForLayer(go.layer);
        if (cam != null) mCurrentCamera = cam.cachedCamera;

        switch (funcName)
        {
            case "OnPress":
                if (obj is bool && (bool)obj)
                {
                    mPressed = ui ? go : null;
                    currentTouch.totalDelta = Vector2.zero;
                    lastWorldPosition = go.transform.position;
                }
                else mPressed = null;
                break;
            case "OnDrag":
                if (obj is Vector2)
                {
                    Vector2 delta = (Vector2)obj;
                    currentTouch.totalDelta += delta;
                    lastWorldPosition += (Vector3)(delta * WorldUnitsPerPixel(go));
                }
                break;
        }

        UIToggle toggle = NGUITools.Find<UIToggle>(go);
        UISlider slider = NGUITools.Find<UISlider>(go);
        if (slider == null && go.transform.parent != null) slider = NGUITools.Find<UISlider>(go.transform.parent.gameObject);
        UIEventListener listener = NGUITools.Find<UIEventListener>(go);
        UIEventTrigger trigger = NGUITools.Find<UIEventTrigger>(go);

        switch (funcName)
        {
            case "OnClick":
                if (toggle != null && toggle.enabled) Guard(delegate { toggle.Set(!toggle.value); });
                break;
            case "OnPress":
                if (listener != null && listener.onPress != null) Guard(delegate { listener.onPress(go, (bool)obj); });
                break;
            case "OnDrag":
                if (slider != null && slider.enabled) Guard(delegate { slider.DragBy((Vector2)obj); });
                if (listener != null && listener.onDrag != null) Guard(delegate { listener.onDrag(go, (Vector2)obj); });
                if (trigger != null) Guard(delegate { EventDelegate.Execute(trigger.onDrag); });
                break;
            case "OnDragEnd":
                if (slider != null && slider.enabled && slider.onDragFinished != null) Guard(delegate { slider.onDragFinished(); });
                if (listener != null && listener.onDragEnd != null) Guard(delegate { listener.onDragEnd(go); });
                if (trigger != null) Guard(delegate { EventDelegate.Execute(trigger.onDragEnd); });
                break;
        }
        if (go != null) go.SendMessage(funcName, obj, SendMessageOptions.DontRequireReceiver);
    }

    // An exception in one receiver is logged and the others still get the event, as with Unity messages.
    static void Guard(Action call)
    {
        try { call(); }
        catch (Exception e) { Debug.LogException(e); }
    }

    // World size of a screen pixel at go: the scale of its UI root.
    static float WorldUnitsPerPixel(GameObject go)
    {
        UIRoot root = go.GetComponentInParent<UIRoot>();
        return root != null ? root.transform.lossyScale.y : 1f;
    }
}
