// Stand-in for NGUI's UICenterOnChild: keeps one child of a scroll view as the centred one and reports it.
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
    public delegate void OnCenterCallback(GameObject centeredObject);

    public OnCenterCallback onCenter;

    GameObject mCentered;

    public GameObject centeredObject { get { return mCentered; } }

    // At start the active child nearest the centre of the enclosing panel is centred.
    protected virtual void Start()
    {
        if (mCentered != null) return;
        UIPanel panel = GetComponentInParent<UIPanel>();
        Vector3 centre = panel != null
            ? panel.transform.TransformPoint(new Vector3(panel.baseClipRegion.x + panel.clipOffset.x, panel.baseClipRegion.y + panel.clipOffset.y, 0f))
            : transform.position;
        Transform nearest = null;
        float best = float.MaxValue;
        foreach (Transform child in transform)
        {
            if (!child.gameObject.activeInHierarchy) continue;
            float d = (child.position - centre).sqrMagnitude;
            if (d < best) { best = d; nearest = child; }
        }
        if (nearest != null) CenterOn(nearest);
    }

    public void CenterOn(Transform target)
    {
        mCentered = target != null ? target.gameObject : null;
        if (onCenter != null) onCenter(mCentered);
    }
}
