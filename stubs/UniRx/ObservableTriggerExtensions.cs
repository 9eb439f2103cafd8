// Stand-in for UniRx's ObservableTriggerExtensions: UpdateAsObservable on a Component, one Unit per frame from a trigger on its GameObject.
using System;
using System.Reactive.Linq;
using UniRx.Triggers;
using UnityEngine;

// In namespace UniRx: the game calls this.UpdateAsObservable() in files that import only UniRx.
namespace UniRx
{
    public static partial class ObservableTriggerExtensions
    {
        public static IObservable<Unit> UpdateAsObservable(this Component component)
        {
            if (component == null || component.gameObject == null) return Observable.Empty<Unit>();
            return GetOrAddComponent<ObservableUpdateTrigger>(component.gameObject).UpdateAsObservable();
        }

        private static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            var component = gameObject.GetComponent<T>();
            if (component == null) component = gameObject.AddComponent<T>();
            return component;
        }
    }
}
