// Stand-in for UnityEngine.AudioClip: a blank named sound; nothing is played.
namespace UnityEngine
{
    public class AudioClip : Object
    {
    }
}
