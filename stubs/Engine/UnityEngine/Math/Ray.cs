// Stand-in for UnityEngine.Ray: only passed to Gizmos.DrawRay, which draws nothing.
namespace UnityEngine
{
    public struct Ray
    {
    }
}
