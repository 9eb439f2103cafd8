// Stand-in for UniRx.ObservableExtensions: Subscribe with an onNext action; the work is done by System.Reactive.
using System;

namespace UniRx
{
    public static partial class ObservableExtensions
    {
        // System.Reactive puts Subscribe(IObservable<T>, Action<T>) in namespace System. Files that import
        // both System and UniRx would find two equal candidates; the optional onCompleted here makes
        // System.Reactive's exact match the better one there, while files that import only UniRx get
        // this one. Both do the same thing.
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action onCompleted = null)
        {
            return onCompleted == null
                ? System.ObservableExtensions.Subscribe(source, onNext)
                : System.ObservableExtensions.Subscribe(source, onNext, onCompleted);
        }
    }
}
