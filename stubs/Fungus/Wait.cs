// Stand-in for Fungus's Wait command: the block goes on after the duration in seconds.
using UnityEngine;

namespace Fungus
{
    public partial class Wait : Command
    {
        [SerializeField] protected float _duration = 1f;

        public override void OnEnter() => Invoke(nameof(OnWaitComplete), _duration);

        protected virtual void OnWaitComplete() => Continue();
    }
}
