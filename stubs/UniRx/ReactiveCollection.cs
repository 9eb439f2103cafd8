// Stand-in for UniRx.ReactiveCollection<T>: a list collection (the game uses Add, Clear, the indexer and Count; no change streams).
using System;
using System.Collections.ObjectModel;

namespace UniRx
{
    [Serializable]
    public partial class ReactiveCollection<T> : Collection<T>
    {
    }
}
