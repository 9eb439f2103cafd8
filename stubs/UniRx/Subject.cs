// Stand-in for UniRx.Subject<T>: a hot observable that is also an observer; the work is done by System.Reactive's Subject.
using System;
using System.Reactive.Subjects;

namespace UniRx
{
    public partial class Subject<T> : ISubject<T>, IDisposable
    {
        // System.Reactive's Subject is sealed, so this class wraps one.
        private readonly System.Reactive.Subjects.Subject<T> _inner = new System.Reactive.Subjects.Subject<T>();

        public bool HasObservers => _inner.HasObservers;

        public void OnNext(T value) => _inner.OnNext(value);
        public void OnError(Exception error) => _inner.OnError(error);
        public void OnCompleted() => _inner.OnCompleted();

        public IDisposable Subscribe(IObserver<T> observer) => _inner.Subscribe(observer);

        public void Dispose() => _inner.Dispose();
    }
}
