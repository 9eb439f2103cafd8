// Stand-in for DOTween's Sequence: tweens and callbacks placed on one timeline.
using System;
using System.Collections.Generic;

namespace DG.Tweening
{
    /// <summary>
    /// Items run in the order they were added, each at its start time; a nested tween is driven
    /// only by its sequence. Join places an item at the start of the last item added.
    /// </summary>
    public sealed partial class Sequence : Tween
    {
        private sealed class Item
        {
            public float start;
            public Tween tween;
            public TweenCallback callback;
            public bool done;
        }

        private readonly List<Item> items = new List<Item>();
        private float duration;
        private float lastStart;

        internal Sequence() : base(null)
        {
            DOTween.Register(this);
        }

        internal override float FullDuration => duration;

        public Sequence Append(Tween t)
        {
            return Add(duration, t, null);
        }

        public Sequence Join(Tween t)
        {
            return Add(lastStart, t, null);
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            return Add(duration, null, callback);
        }

        /// <summary>
        /// Unlike DOTween, which locks a Sequence once it has started playing and rejects later
        /// additions with an error, this stub accepts items at any time, even after stepping has
        /// begun.
        /// </summary>
        private Sequence Add(float start, Tween t, TweenCallback callback)
        {
            if (t != null)
            {
                DOTween.Unregister(t);
                t.parent = this;
                duration = Math.Max(duration, start + t.FullDuration);
            }
            lastStart = start;
            items.Add(new Item { start = start, tween = t, callback = callback });
            return this;
        }

        internal override void Step(float dt)
        {
            if (!active || completed) return;
            elapsed += dt;
            float time = Math.Min(elapsed, duration);
            foreach (var item in items.ToArray())
            {
                if (item.done || time < item.start) continue;
                if (item.callback != null)
                {
                    item.done = true;
                    item.callback();
                }
                else if (item.tween.TargetDestroyed || !item.tween.active)
                {
                    item.done = true;
                }
                else
                {
                    item.tween.AdvanceTo(Math.Min(time - item.start, item.tween.FullDuration));
                    item.done = item.tween.completed;
                }
                if (!active) return;
            }
            if (elapsed >= duration) Complete();
        }

        internal void KillChildren()
        {
            foreach (var item in items)
            {
                item.tween?.KillNow();
                (item.tween as Sequence)?.KillChildren();
            }
        }
    }
}
