// Stand-in for NGUI's UIToggle: an on/off state that a click flips (see UICamera.Notify).
public class UIToggle : UnityEngine.MonoBehaviour
{
    bool mValue;

    public bool value { get { return mValue; } }

    public void Set(bool state) { mValue = state; }
}
