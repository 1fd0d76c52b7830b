// Stand-in for NGUI's UIProgressBar: a value from 0 to 1 (in steps when numberOfSteps > 1) with change callbacks.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
    public delegate void OnDragFinished();

    public OnDragFinished onDragFinished;

    public List<EventDelegate> onChange = new List<EventDelegate>();

    public UIWidget backgroundWidget;

    public UIWidget foregroundWidget;

    public int numberOfSteps;

    float mValue = 1f;

    // Setting a different value runs onChange.
    public float value
    {
        get { return Stepped(mValue); }
        set
        {
            float before = Stepped(mValue);
            mValue = Mathf.Clamp01(value);
            float after = Stepped(mValue);
            if (before != after) EventDelegate.Execute(onChange);
        }
    }

    float Stepped(float v)
    {
        if (numberOfSteps > 1) return Mathf.RoundToInt(v * (numberOfSteps - 1)) / (float)(numberOfSteps - 1);
        return v;
    }
}
