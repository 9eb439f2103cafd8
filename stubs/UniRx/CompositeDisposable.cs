// Stand-in for UniRx.CompositeDisposable: a group of disposables disposed together; the work is done by System.Reactive's CompositeDisposable.
using System;

namespace UniRx
{
    public partial class CompositeDisposable : IDisposable
    {
        // System.Reactive's CompositeDisposable is sealed, so this class wraps one. Its rules are UniRx's:
        // Clear disposes the members and stays usable; after Dispose, anything added is disposed at once.
        private readonly System.Reactive.Disposables.CompositeDisposable _inner = new System.Reactive.Disposables.CompositeDisposable();

        public int Count => _inner.Count;
        public bool IsDisposed => _inner.IsDisposed;

        public void Add(IDisposable item) => _inner.Add(item);
        public bool Remove(IDisposable item) => _inner.Remove(item);
        public void Clear() => _inner.Clear();
        public void Dispose() => _inner.Dispose();
    }
}
