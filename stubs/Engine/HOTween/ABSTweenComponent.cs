// Stand-in for HOTween's ABSTweenComponent: the timing shared by Tweener and Sequence (delay, loops, callbacks, play/kill/complete).
using System;

namespace Holoville.HOTween.Core
{
    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        public string id { get; set; }

        internal float delay;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        internal UpdateType updateType;
        internal TweenCall onUpdate, onStepComplete, onComplete;
        internal Sequence owner;
        internal bool killed;
        internal bool paused;

        float time;     // time since start, delay included
        bool started;

        public float duration { get; protected set; }   // one loop
        public float elapsed { get; private set; }      // all loops, delay not included
        public int completedLoops { get; private set; }
        public bool isComplete { get; private set; }

        // Time of all loops, delay included; a loop for ever counts once.
        internal float FullDuration
        {
            get { return delay + (loops > 1 ? duration * loops : duration); }
        }

        public void Play()
        {
            paused = false;
        }

        public void Kill()
        {
            if (killed) return;
            killed = true;
            HOTween.Remove(this);
            OnKill();
        }

        // Jumps to the end, firing what lies on the way. A tween that loops for ever is left as it is.
        public void Complete()
        {
            if (killed || isComplete || loops < 0) return;
            GoTo(delay + duration * Math.Max(loops, 1));
        }

        public void ApplyCallback(CallbackType p_callbackType, TweenDelegate.TweenCallback p_callback)
        {
            onComplete = new TweenCall(p_callback);
        }

        internal void Step(float p_deltaTime)
        {
            GoTo(time + p_deltaTime);
        }

        // Moves to p_time (from the start, delay included) and renders what that time shows.
        internal void GoTo(float p_time)
        {
            if (killed || isComplete) return;
            time = p_time;
            if (time < delay) return;
            if (!started)
            {
                started = true;
                Startup();
            }
            float e = time - delay;
            int totalLoops = (loops < 0 && duration > 0f) ? int.MaxValue : Math.Max(loops, 1);
            bool end = duration <= 0f || (totalLoops != int.MaxValue && e >= duration * totalLoops);
            int loop = end ? totalLoops : (int)(e / duration);
            if (end) e = duration * totalLoops;

            while (completedLoops < loop)
            {
                Render(duration, IsBackwards(completedLoops));
                if (killed) return;
                completedLoops++;
                TweenCall.Fire(onStepComplete, this);
                if (killed) return;
                if (!end || completedLoops < loop) Rewind();
            }
            elapsed = e;
            if (!end) Render(e - loop * duration, IsBackwards(loop));
            if (killed) return;
            TweenCall.Fire(onUpdate, this);
            if (end && !killed)
            {
                isComplete = true;
                if (owner == null) HOTween.Remove(this);
                TweenCall.Fire(onComplete, this);
            }
        }

        // Back to the start of a loop, for a sequence that plays again.
        internal void ResetLoop()
        {
            time = 0f;
            elapsed = 0f;
            completedLoops = 0;
            isComplete = false;
            Rewind();
        }

        bool IsBackwards(int p_loop)
        {
            return loopType == LoopType.YoyoInverse && p_loop % 2 == 1;
        }

        internal static bool IsGone(object p_target)
        {
            if (p_target == null) return true;
            UnityEngine.Object uo = p_target as UnityEngine.Object;
            return !ReferenceEquals(uo, null) && uo == null;
        }

        internal virtual bool HasGoneTarget() { return false; }
        protected virtual void Startup() { }
        protected virtual void Rewind() { }
        protected virtual void OnKill() { }
        // p_loopTime runs from 0 to duration within one loop.
        protected abstract void Render(float p_loopTime, bool p_backwards);
    }
}
