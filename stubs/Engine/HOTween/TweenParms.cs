// Stand-in for HOTween's TweenParms and SequenceParms: chained settings read when the tween is made.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    // One callback slot: a plain callback, or one that gets a TweenEvent with its parameters.
    internal class TweenCall
    {
        internal TweenDelegate.TweenCallback plain;
        internal TweenDelegate.TweenCallbackWParms withParms;
        internal object[] parms;

        internal TweenCall(TweenDelegate.TweenCallback p_plain) { plain = p_plain; }

        internal TweenCall(TweenDelegate.TweenCallbackWParms p_withParms, object[] p_parms)
        {
            withParms = p_withParms;
            parms = p_parms;
        }

        internal static void Fire(TweenCall p_call, IHOTweenComponent p_tween)
        {
            if (p_call == null) return;
            if (p_call.plain != null) p_call.plain();
            if (p_call.withParms != null) p_call.withParms(new TweenEvent(p_tween, p_call.parms));
        }
    }

    internal class PropData
    {
        internal string name;
        internal object endValue;
        internal bool isRelative;
    }

    public class TweenParms
    {
        internal readonly List<PropData> props = new List<PropData>();
        internal EaseType easeType = EaseType.EaseOutQuad;
        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal UpdateType updateType;
        internal TweenCall onUpdate, onStepComplete, onComplete;

        // p_endVal is the end value (converted to the member's type), or a PlugVector3Path.
        public TweenParms Prop(string p_propName, object p_endVal, bool p_isRelative = false)
        {
            props.Add(new PropData { name = p_propName, endValue = p_endVal, isRelative = p_isRelative });
            return this;
        }

        public TweenParms Ease(EaseType p_easeType) { easeType = p_easeType; return this; }

        public TweenParms Delay(float p_delay) { delay = p_delay; return this; }

        // -1 loops for ever.
        public TweenParms Loops(int p_loops, LoopType p_loopType = LoopType.Restart)
        {
            loops = p_loops;
            loopType = p_loopType;
            return this;
        }

        public TweenParms UpdateType(UpdateType p_updateType) { updateType = p_updateType; return this; }

        public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function)
        {
            onUpdate = new TweenCall(p_function);
            return this;
        }

        public TweenParms OnUpdate(TweenDelegate.TweenCallbackWParms p_function)
        {
            // A callback set here gets a TweenEvent whose parms is null, while HOTween's overload
            // takes params object[], which is an empty array when none are passed. OnStepComplete
            // below is the same.
            onUpdate = new TweenCall(p_function, null);
            return this;
        }

        public TweenParms OnStepComplete(TweenDelegate.TweenCallbackWParms p_function)
        {
            onStepComplete = new TweenCall(p_function, null);
            return this;
        }

        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function)
        {
            onComplete = new TweenCall(p_function);
            return this;
        }

        // Takes its one parameter apart so that a bare `delegate { }` binds only to the form above.
        public TweenParms OnComplete(TweenDelegate.TweenCallbackWParms p_function, object p_funcParm)
        {
            // The object becomes a one-element parms array, while HOTween takes params object[],
            // so passing several parameters does not compile here.
            onComplete = new TweenCall(p_function, new object[] { p_funcParm });
            return this;
        }
    }

    public class SequenceParms
    {
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;

        public SequenceParms Loops(int p_loops, LoopType p_loopType = LoopType.Restart)
        {
            loops = p_loops;
            loopType = p_loopType;
            return this;
        }
    }
}
