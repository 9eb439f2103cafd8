// Stand-in for UnityEngine.Animator, AnimatorClipInfo and AnimationClip: parameters kept by name, and a settable current clip (no animation runs).
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public partial class Animator : Behaviour
    {
        // Parameters live outside the component, so a clone starts with its own empty table as Unity's does.
        private static readonly ConditionalWeakTable<Animator, Dictionary<string, bool>> Parameters =
            new ConditionalWeakTable<Animator, Dictionary<string, bool>>();

        private AnimationClip _currentClip;

        private Dictionary<string, bool> Bools => Parameters.GetValue(this, _ => new Dictionary<string, bool>());

        public void SetBool(string name, bool value) { Bools[name] = value; }

        public bool GetBool(string name) => Bools.TryGetValue(name, out bool v) && v;

        /// Stand-in only: the clip that layer 0 is playing (what the host or a test says).
        public string currentClipName
        {
            get => _currentClip != null ? _currentClip.name : null;
            set => _currentClip = value != null ? new AnimationClip { name = value } : null;
        }

        /// The clip playing on the layer: one entry (weight 1) while a current clip is set, else none.
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex)
        {
            if (layerIndex != 0 || _currentClip == null) return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo(_currentClip, 1f) };
        }
    }

    public partial struct AnimatorClipInfo
    {
        private readonly AnimationClip _clip;
        private readonly float _weight;

        internal AnimatorClipInfo(AnimationClip clip, float weight) { _clip = clip; _weight = weight; }

        public AnimationClip clip => _clip;
        public float weight => _weight;
    }

    public partial class AnimationClip : Object
    {
        public AnimationClip() { name = ""; }
    }
}
