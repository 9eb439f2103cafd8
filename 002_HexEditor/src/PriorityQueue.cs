/*
 * Min-priority queue on an unsorted list: Enqueue appends, and Dequeue scans every entry for the
 * lowest priority and removes it.
 */
using System.Collections.Generic;

public class PriorityQueue<T>
{
    private List<KeyValuePair<T, float>> elements = new List<KeyValuePair<T, float>>();

    public int Count => elements.Count;

    /// <summary>
    /// No duplicate check, so the same item can be queued twice.
    /// </summary>
    public void Enqueue(T item, float priority)
    {
        elements.Add(new KeyValuePair<T, float>(item, priority));
    }

    /// <summary>
    /// Strict comparison makes ties go to the earliest entry; on an empty queue the indexer below
    /// throws, so check Count first.
    /// </summary>
    public T Dequeue()
    {
        int bestIndex = 0;

        for (int i = 0; i < elements.Count; i++)
        {
            if (elements[i].Value < elements[bestIndex].Value)
            {
                bestIndex = i;
            }
        }

        T bestItem = elements[bestIndex].Key;
        elements.RemoveAt(bestIndex);
        return bestItem;
    }

    public bool Contains(T item)
    {
        foreach (var element in elements)
        {
            if (EqualityComparer<T>.Default.Equals(element.Key, item))
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Changes only the first matching entry; an absent item is ignored rather than added.
    /// </summary>
    public void UpdatePriority(T item, float priority)
    {
        for (int i = 0; i < elements.Count; i++)
        {
            if (EqualityComparer<T>.Default.Equals(elements[i].Key, item))
            {
                elements[i] = new KeyValuePair<T, float>(item, priority);
                return;
            }
        }
    }
}
