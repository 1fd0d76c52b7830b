// Stand-in for NGUI's NGUITools: making and destroying UI objects.
using UnityEngine;

public static class NGUITools
{
    // A copy of prefab (a new empty object when prefab is null) as a child of parent, on parent's layer,
    // at the parent's origin with no rotation and unit scale.
    public static GameObject AddChild(GameObject parent, GameObject prefab)
    {
        GameObject go = prefab != null ? Object.Instantiate(prefab) as GameObject : new GameObject();
        if (go != null && parent != null)
        {
            Transform t = go.transform;
            t.SetParent(parent.transform, false);
            t.localPosition = Vector3.zero;
            t.localRotation = Quaternion.identity;
            t.localScale = Vector3.one;
            go.layer = parent.layer;
        }
        return go;
    }

    // A new UI: a "UI Root" object with a UIRoot and the returned UIPanel, and under it a camera with a UICamera
    // that sees the layer (orthographic unless advanced3D).
    public static UIPanel CreateUI(bool advanced3D, int layer)
    {
        // The scene's UI root on that layer, where there is one; else a new one, standing (as a
        // placeholder) for the root the scene would hold.
        foreach (UIRoot existing in Object.FindObjectsOfType<UIRoot>())
        {
            if (existing.gameObject.layer != layer) continue;
            UIPanel[] panels = existing.GetComponents<UIPanel>();
            if (panels.Length > 0) return panels[0];
        }
        GameObject root = new GameObject("UI Root");
        root.isPlaceholder = true;
        root.layer = layer;
        root.AddComponent<UIRoot>();
        UIPanel panel = root.AddComponent<UIPanel>();

        GameObject camObject = new GameObject("Camera");
        camObject.layer = layer;
        camObject.transform.SetParent(root.transform, false);
        Camera cam = camObject.AddComponent<Camera>();
        cam.orthographic = !advanced3D;
        cam.cullingMask = 1 << layer;
        cam.clearFlags = CameraClearFlags.Depth;
        camObject.AddComponent<UICamera>();
        return panel;
    }

    // Destroys obj at the end of the frame; an object leaves its parent at once, so it no longer counts as a child.
    public static void Destroy(Object obj)
    {
        if (obj == null) return;
        GameObject go = obj as GameObject;
        if (go != null) go.transform.SetParent(null, true);
        Object.Destroy(obj);
    }

    // Widgets find their panel again after a move; nothing is cached here, so there is nothing to do.
    public static void MarkParentAsChanged(GameObject go) { }

    // The component of type T on go, without making one on a placeholder.
    internal static T Find<T>(GameObject go) where T : Component
    {
        T[] found = go.GetComponents<T>();
        return found.Length > 0 ? found[0] : null;
    }
}
