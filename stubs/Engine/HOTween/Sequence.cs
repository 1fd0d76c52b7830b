// Stand-in for HOTween's Sequence: tweens and callbacks placed on a timeline, made paused and started with Play.
using System.Collections.Generic;
using Holoville.HOTween.Core;

namespace Holoville.HOTween
{
    public class Sequence : ABSTweenComponent
    {
        class Item
        {
            internal float time;
            internal ABSTweenComponent tween;
            internal TweenDelegate.TweenCallback callback;
            internal bool done;     // in this loop
        }

        readonly List<Item> items = new List<Item>();     // kept in time order

        public Sequence() : this(null) { }

        public Sequence(SequenceParms p_parms)
        {
            if (p_parms != null)
            {
                loops = p_parms.loops;
                loopType = p_parms.loopType;
            }
            paused = true;
            HOTween.Add(this);
        }

        /// <summary>
        /// Returns nothing, where HOTween's Append, AppendInterval, AppendCallback, Insert and
        /// InsertCallback return the sequence's new duration; read duration after the call instead.
        /// </summary>
        public void Append(ABSTweenComponent p_tween) { Insert(duration, p_tween); }

        public void AppendInterval(float p_duration) { duration += p_duration; }

        public void AppendCallback(TweenDelegate.TweenCallback p_callback) { InsertCallback(duration, p_callback); }

        public void Insert(float p_time, ABSTweenComponent p_tween)
        {
            HOTween.Remove(p_tween);
            p_tween.owner = this;
            p_tween.paused = false;
            Add(new Item { time = p_time, tween = p_tween }, p_time + p_tween.FullDuration);
        }

        public void InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
        {
            Add(new Item { time = p_time, callback = p_callback }, p_time);
        }

        void Add(Item p_item, float p_end)
        {
            int i = items.Count;
            while (i > 0 && items[i - 1].time > p_item.time) i--;
            items.Insert(i, p_item);
            if (p_end > duration) duration = p_end;
        }

        internal IEnumerable<Tweener> NestedTweeners()
        {
            foreach (Item it in items)
            {
                Tweener t = it.tween as Tweener;
                if (t != null) yield return t;
                Sequence s = it.tween as Sequence;
                if (s != null) foreach (Tweener n in s.NestedTweeners()) yield return n;
            }
        }

        // Every loop plays forwards; the game loops sequences only with LoopType.Restart.
        protected override void Render(float p_loopTime, bool p_backwards)
        {
            for (int i = 0; i < items.Count && !killed; i++)
            {
                Item it = items[i];
                if (it.time > p_loopTime) break;
                if (it.done) continue;
                if (it.callback != null)
                {
                    it.done = true;
                    it.callback();
                    continue;
                }
                if (it.tween.killed || it.tween.HasGoneTarget())
                {
                    it.done = true;
                    continue;
                }
                it.tween.GoTo(p_loopTime - it.time);
                if (it.tween.isComplete) it.done = true;
            }
        }

        protected override void Rewind()
        {
            foreach (Item it in items)
            {
                it.done = false;
                if (it.tween != null) it.tween.ResetLoop();
            }
        }

        protected override void OnKill()
        {
            foreach (Item it in items)
            {
                if (it.tween != null) it.tween.Kill();
            }
        }
    }
}
