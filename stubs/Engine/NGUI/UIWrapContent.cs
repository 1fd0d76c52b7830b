// Stand-in for NGUI's UIWrapContent: endless scroll content whose items sit itemSize apart.
public class UIWrapContent : UnityEngine.MonoBehaviour
{
    public int itemSize = 100;
}
