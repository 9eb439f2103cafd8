// Stand-in for Fungus's Invoke Event command (static kind): runs its UnityEvent, then the block goes on.
using UnityEngine;
using UnityEngine.Events;

namespace Fungus
{
    public partial class InvokeEvent : Command
    {
        [SerializeField] protected UnityEvent staticEvent = new UnityEvent();

        public override void OnEnter()
        {
            staticEvent.Invoke();
            Continue();
        }
    }
}
