// Stand-in for NGUI's SpringPanel: the spring that eases a scroll view into place (it does not move anything here).
public class SpringPanel : UnityEngine.MonoBehaviour
{
}
