// Stand-in for NGUI's UIDragScrollView: marks an object whose drags scroll the view that holds it (no members used).
public class UIDragScrollView : UnityEngine.MonoBehaviour
{
}
