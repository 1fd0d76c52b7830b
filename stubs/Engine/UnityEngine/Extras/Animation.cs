// Stand-in for UnityEngine.Animation (legacy): Play names a clip; there are no clips to run.
namespace UnityEngine
{
    public class Animation : Behaviour
    {
        public bool Play(string animation) { return false; }
    }
}
