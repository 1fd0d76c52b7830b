// Stand-in for NGUI's UITable: stacks its active children top to bottom, each below the widgets of the one before.
using UnityEngine;

public class UITable : MonoBehaviour
{
    public void Reposition()
    {
        Transform t = transform;
        float y = 0f;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            Bounds b;
            if (!UIWidget.BoundsOf(child, out b)) b = new Bounds(Vector3.zero, Vector3.zero);
            child.localPosition = new Vector3(child.localPosition.x, y - b.max.y, child.localPosition.z);
            y -= b.size.y;
        }
    }
}
