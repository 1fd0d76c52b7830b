// Stand-in for HOTween's HOTween class: makes tweens and steps them each frame from one hidden object that survives scene loads.
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public static class HOTween
    {
        static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();
        static HOTweenDriver driver;

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            Tweener t = new Tweener(p_target, p_duration, p_parms);
            Add(t);
            return t;
        }

        public static Tweener To(object p_target, float p_duration, string p_propName, object p_endVal)
        {
            return To(p_target, p_duration, new TweenParms().Prop(p_propName, p_endVal));
        }

        // A tween or sequence is killed itself; any other object kills the tweens that move it.
        public static void Kill(object p_tweenOrTarget)
        {
            ABSTweenComponent c = p_tweenOrTarget as ABSTweenComponent;
            if (c != null)
            {
                c.Kill();
                return;
            }
            foreach (ABSTweenComponent t in running.ToArray())
            {
                Tweener tw = t as Tweener;
                if (tw != null && Equals(tw.target, p_tweenOrTarget)) tw.Kill();
            }
        }

        /// <summary>
        /// Returns nothing, where HOTween's Complete returns the number of tweens and sequences it
        /// completed; Kill above likewise returns nothing here instead of a count.
        /// </summary>
        public static void Complete()
        {
            foreach (ABSTweenComponent t in running.ToArray()) t.Complete();
        }

        public static void Play(ABSTweenComponent p_tween)
        {
            p_tween.Play();
        }

        public static List<Tweener> GetTweenersByTarget(object p_target, bool p_includeNestedTweens)
        {
            List<Tweener> found = new List<Tweener>();
            foreach (ABSTweenComponent t in running)
            {
                Tweener tw = t as Tweener;
                if (tw != null && Equals(tw.target, p_target)) found.Add(tw);
                Sequence s = t as Sequence;
                if (s != null && p_includeNestedTweens)
                {
                    foreach (Tweener n in s.NestedTweeners())
                    {
                        if (Equals(n.target, p_target)) found.Add(n);
                    }
                }
            }
            return found;
        }

        internal static void Add(ABSTweenComponent p_tween)
        {
            if (driver == null)
            {
                // Tweens left from a driver that was destroyed (the engine was reset) stop with it.
                foreach (ABSTweenComponent t in running) t.killed = true;
                running.Clear();
                GameObject go = new GameObject("HOTween");
                go.hideFlags = HideFlags.HideAndDontSave;
                Object.DontDestroyOnLoad(go);
                driver = go.AddComponent<HOTweenDriver>();
            }
            running.Add(p_tween);
        }

        internal static void Remove(ABSTweenComponent p_tween)
        {
            running.Remove(p_tween);
        }

        internal static void Step(float p_deltaTime, float p_unscaledDeltaTime)
        {
            if (running.Count == 0) return;
            foreach (ABSTweenComponent t in running.ToArray())
            {
                if (t.killed || t.paused || t.isComplete) continue;
                if (t.HasGoneTarget())
                {
                    t.Kill();
                    continue;
                }
                t.Step(t.updateType == UpdateType.TimeScaleIndependentUpdate ? p_unscaledDeltaTime : p_deltaTime);
            }
        }
    }

    internal class HOTweenDriver : MonoBehaviour
    {
        void Update()
        {
            HOTween.Step(Time.deltaTime, Time.unscaledDeltaTime);
        }
    }
}
