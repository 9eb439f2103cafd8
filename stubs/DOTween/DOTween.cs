// Stand-in for DOTween's DOTween class: creates sequences and generic tweens, kills by target, and runs every playing tween each frame.
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening.Core
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);
}

namespace DG.Tweening
{
    public partial class DOTween
    {
        private static readonly List<Tween> running = new List<Tween>();
        private static DOTweenRunner runner;

        public static Sequence Sequence()
        {
            return new Sequence();
        }

        /// <summary>Tweens only the alpha of a colour; its other channels are read anew each step.</summary>
        public static Tweener ToAlpha(DOGetter<Color> getter, DOSetter<Color> setter, float endValue, float duration)
        {
            return new Tweener(null, duration, () =>
            {
                float start = getter().a;
                return e =>
                {
                    Color c = getter();
                    c.a = start + (endValue - start) * e;
                    setter(c);
                };
            });
        }

        /// <summary>Kills the running (not nested) tweens whose target is the given object; returns how many.</summary>
        public static int Kill(object target)
        {
            int count = 0;
            foreach (var t in running.ToArray())
            {
                if (t.active && ReferenceEquals(t.target, target))
                {
                    Stop(t);
                    count++;
                }
            }
            return count;
        }

        internal static void Register(Tween t)
        {
            running.Add(t);
            if (runner == null)
            {
                var go = new GameObject("[DOTween]");
                UnityEngine.Object.DontDestroyOnLoad(go);
                runner = go.AddComponent<DOTweenRunner>();
            }
        }

        internal static void Unregister(Tween t)
        {
            running.Remove(t);
        }

        internal static void Stop(Tween t)
        {
            t.KillNow();
            (t as Sequence)?.KillChildren();
            running.Remove(t);
        }

        /// <summary>
        /// Advances every playing tween by dt. Tweens made during this step start next step. A tween
        /// whose target was destroyed, or whose setter or callback throws, is killed.
        /// </summary>
        internal static void Update(float dt)
        {
            foreach (var t in running.ToArray())
            {
                if (!t.active || !t.isPlaying) continue;
                if (t.TargetDestroyed)
                {
                    Stop(t);
                    continue;
                }
                try
                {
                    t.Step(dt);
                }
                catch (Exception e)
                {
                    Debug.LogWarning("DOTween: a tween was killed by an error in its update or callback: " + e);
                    Stop(t);
                    continue;
                }
                if (t.completed || !t.active) Stop(t);
            }
        }
    }

    /// <summary>The hidden persistent object whose Update drives all tweens.</summary>
    internal sealed class DOTweenRunner : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Update(Time.deltaTime);
        }
    }
}
