// Stand-in for NGUI's UIGrid: lays its active children out in cells, row by row (maxPerLine to a row, 0 = one row).
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public int maxPerLine;

    float cellWidth = 200f;

    public float cellHeight = 200f;

    protected virtual void Start() { Reposition(); }

    public void Reposition()
    {
        Transform t = transform;
        int index = 0;
        for (int i = 0; i < t.childCount; ++i)
        {
            Transform child = t.GetChild(i);
            if (!child.gameObject.activeSelf) continue;
            int col = maxPerLine > 0 ? index % maxPerLine : index;
            int row = maxPerLine > 0 ? index / maxPerLine : 0;
            child.localPosition = new Vector3(col * cellWidth, -row * cellHeight, child.localPosition.z);
            index++;
        }
    }
}
