// Stand-in for UniRx.Triggers.ObservableUpdateTrigger: a hidden MonoBehaviour whose Update sends one Unit per frame.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public partial class ObservableUpdateTrigger : MonoBehaviour
    {
        private Subject<Unit> _update;

        protected virtual void Update()
        {
            _update?.OnNext(Unit.Default);
        }

        public IObservable<Unit> UpdateAsObservable()
        {
            return _update ?? (_update = new Subject<Unit>());
        }

        // The stream ends with its GameObject, which also ends every subscription to it.
        protected virtual void OnDestroy()
        {
            _update?.OnCompleted();
        }
    }
}
