// Stand-in for NGUI's UIInput: a text field; its value is what was typed.
public class UIInput : UnityEngine.MonoBehaviour
{
    string mValue = "";

    public string value { get { return mValue; } set { mValue = value ?? ""; } }
}
