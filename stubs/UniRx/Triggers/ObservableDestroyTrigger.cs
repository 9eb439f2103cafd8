// Stand-in for UniRx.Triggers.ObservableDestroyTrigger: a hidden MonoBehaviour that disposes what was added to its GameObject when it is destroyed.
using System;
using UnityEngine;

namespace UniRx.Triggers
{
    public partial class ObservableDestroyTrigger : MonoBehaviour
    {
        private readonly CompositeDisposable _disposablesOnDestroy = new CompositeDisposable();

        public bool IsCalledOnDestroy { get; private set; }

        public void AddDisposableOnDestroy(IDisposable disposable)
        {
            // CompositeDisposable disposes at once what is added after its Dispose.
            _disposablesOnDestroy.Add(disposable);
        }

        protected virtual void OnDestroy()
        {
            if (IsCalledOnDestroy) return;
            IsCalledOnDestroy = true;
            _disposablesOnDestroy.Dispose();
        }
    }
}
