// Stand-in for NGUI's UIInput: a text field; its value is what was typed, shown on its label.
public class UIInput : UnityEngine.MonoBehaviour
{
    string mValue = "";

    // The label that shows the value: the first on this object or under it.
    public UILabel label { get { return GetComponentInChildren<UILabel>(); } }

    public string value { get { return mValue; } set { mValue = value ?? ""; UILabel l = label; if (l != null) l.text = mValue; } }
}
