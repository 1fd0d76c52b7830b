// Stand-in for NGUI's UIButton: a clickable object whose onClick delegates run on a click while it is enabled.
using System.Collections.Generic;

public class UIButton : UnityEngine.MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    bool mIsEnabled = true;

    // Whether clicks reach onClick: the button is switched on and the component is enabled.
    public bool isEnabled { get { return enabled && mIsEnabled; } set { mIsEnabled = value; } }

    void OnClick() { if (isEnabled) EventDelegate.Execute(onClick); }
}
