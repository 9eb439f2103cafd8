// Stand-in for DOTween's Tween, Tweener and TweenCallback: timed value changes advanced by the frame loop.
using System;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    /// <summary>
    /// A tween runs over Duration seconds per loop. It is advanced by its Sequence when nested,
    /// otherwise by the DOTween runner each frame. Completion fires OnStepComplete then OnComplete
    /// and kills it.
    /// </summary>
    public abstract partial class Tween
    {
        internal object target;
        internal Sequence parent;
        internal bool active = true;
        internal bool isPlaying = true;
        internal bool completed;
        internal float elapsed;          // total time advanced, all loops
        internal TweenCallback onComplete;
        internal TweenCallback onStepComplete;

        internal Tween(object target)
        {
            this.target = target;
        }

        /// <summary>Length of all loops (one loop when looping forever).</summary>
        internal abstract float FullDuration { get; }

        /// <summary>Moves the tween by dt seconds; sets completed when it reaches its end.</summary>
        internal abstract void Step(float dt);

        internal bool TargetDestroyed =>
            target is UnityEngine.Object unityObject && unityObject == null;

        internal void AdvanceTo(float time)
        {
            if (time > elapsed || (elapsed == 0f && !completed)) Step(time - elapsed);
        }

        internal void Complete()
        {
            completed = true;
            onComplete?.Invoke();
        }

        internal void KillNow()
        {
            active = false;
            isPlaying = false;
        }
    }

    /// <summary>
    /// A tween of one value: start values are read when it first advances, and each step writes
    /// the eased value through the setter the shortcut made.
    /// </summary>
    public sealed partial class Tweener : Tween
    {
        private readonly float duration;
        private readonly Func<Action<float>> startup;
        private Action<float> apply;
        internal Ease ease = Ease.OutQuad;
        internal int loops = 1;
        internal LoopType loopType = LoopType.Restart;
        private int completedLoops;
        private float loopTime;

        /// <param name="startup">Reads the start value and returns the writer of an eased fraction.</param>
        internal Tweener(object target, float duration, Func<Action<float>> startup) : base(target)
        {
            this.duration = Math.Max(0f, duration);
            this.startup = startup;
            DOTween.Register(this);
        }

        internal override float FullDuration => loops < 0 ? duration : duration * loops;

        internal override void Step(float dt)
        {
            if (!active || completed) return;
            if (apply == null) apply = startup();
            elapsed += dt;
            loopTime += dt;
            while (loopTime >= duration)
            {
                loopTime = duration > 0f ? loopTime - duration : 0f;
                Write(1f);
                completedLoops++;
                onStepComplete?.Invoke();
                if (!active) return;
                if (loops >= 0 && completedLoops >= loops)
                {
                    Complete();
                    return;
                }
                if (duration <= 0f) return; // a zero-length endless loop steps once per frame
            }
            Write(loopTime / duration);
        }

        /// <summary>Writes the value at a fraction of the current loop (Yoyo runs odd loops backwards).</summary>
        private void Write(float fraction)
        {
            if (loopType == LoopType.Yoyo && completedLoops % 2 == 1) fraction = 1f - fraction;
            apply(EaseFunctions.Evaluate(ease, fraction));
        }
    }
}
