// Stand-in for Fungus's Invoke Event command: invokes a UnityEvent (the methods wired in the scene), then continues.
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
