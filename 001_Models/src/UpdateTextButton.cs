using System;
using UniRx;
using UnityEngine;

public class UpdateTextButton : MonoBehaviour
{
    /// <summary>
    /// Callers get only IObservable, so UpdateText is the one way to emit.
    /// </summary>
    public IObservable<Unit> OnUpdateText => _subjectOnUpdateText;
    private readonly Subject<Unit> _subjectOnUpdateText = new Subject<Unit>();

    public void UpdateText()
    {
        // One Unit goes to current subscribers. Subscribers added later do not receive it.
        _subjectOnUpdateText.OnNext(Unit.Default);
    }
}
