// Stand-in for UniRx.ReactiveProperty<T> and IReadOnlyReactiveProperty<T>: a value that sends its current value to each new subscriber, then each change.
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;

namespace UniRx
{
    public interface IReadOnlyReactiveProperty<T> : IObservable<T>
    {
        T Value { get; }
    }

    public partial class ReactiveProperty<T> : IReadOnlyReactiveProperty<T>, IDisposable
    {
        private T _value;
        // BehaviorSubject replays the latest value to each new subscriber, as ReactiveProperty does.
        private readonly BehaviorSubject<T> _subject;
        private bool _disposed;

        public ReactiveProperty() : this(default(T)) { }

        public ReactiveProperty(T initialValue)
        {
            _value = initialValue;
            _subject = new BehaviorSubject<T>(initialValue);
        }

        public T Value
        {
            get => _value;
            set
            {
                // Only a change is sent; setting the same value again is silent.
                if (EqualityComparer<T>.Default.Equals(_value, value)) return;
                _value = value;
                if (!_disposed) _subject.OnNext(value);
            }
        }

        public IDisposable Subscribe(IObserver<T> observer) => _subject.Subscribe(observer);

        /// <summary>Completes every subscriber; later subscribers get only the completion.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            _subject.OnCompleted();
        }
    }
}
