// Stand-in for HOTween's TweenDelegate, TweenEvent and IHOTweenComponent: the callback types and what a callback sees.
namespace Holoville.HOTween.Core
{
    public class TweenDelegate
    {
        public delegate void TweenCallback();
        public delegate void TweenCallbackWParms(TweenEvent p_callbackData);
    }
}

namespace Holoville.HOTween
{
    public interface IHOTweenComponent
    {
        int completedLoops { get; }
        float duration { get; }
        float elapsed { get; }
    }

    public class TweenEvent
    {
        public IHOTweenComponent tween { get; private set; }
        public object[] parms { get; private set; }

        internal TweenEvent(IHOTweenComponent p_tween, object[] p_parms)
        {
            tween = p_tween;
            parms = p_parms;
        }
    }
}
