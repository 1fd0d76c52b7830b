// Stand-in for UnityEngine.Matrix4x4: only held and handed back by Gizmos.matrix, never used in maths.
namespace UnityEngine
{
    public struct Matrix4x4
    {
    }
}
