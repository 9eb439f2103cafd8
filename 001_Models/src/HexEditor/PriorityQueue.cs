/*
 * Keeps items in an unsorted list: Enqueue appends, and Dequeue scans the whole list for the
 * smallest priority value, so lower numbers come out first. Contains and UpdatePriority are linear
 * scans that use the default equality comparer for T.
 */
using System.Collections.Generic;

namespace HexEditor
{
    /// <summary>
    /// 簡易的な優先度付きキューの実装。指定した優先度に従ってアイテムをキューに追加する。
    /// </summary>
    /// <typeparam name="T">キューに格納する要素の型。</typeparam>
    public class PriorityQueue<T>
    {
        // キューの要素とそれに対応する優先度を格納するリスト
        private List<KeyValuePair<T, float>> elements = new List<KeyValuePair<T, float>>();

        /// <summary>
        /// キューに格納されている要素の数を返すプロパティ。
        /// </summary>
        public int Count => elements.Count;

        /// <summary>
        /// キューに要素を追加するメソッド。
        /// </summary>
        /// <param name="item">キューに追加する要素。</param>
        /// <param name="priority">要素の優先度。</param>
        public void Enqueue(T item, float priority)
        {
            // Duplicates are not checked; the same item can be queued more than once.
            elements.Add(new KeyValuePair<T, float>(item, priority));
        }

        /// <summary>
        /// キューから最も優先度の高い要素を取り出すメソッド。
        /// </summary>
        /// <returns>キューから取り出した要素。</returns>
        public T Dequeue()
        {
            // Starts at index 0, so Dequeue on an empty queue throws ArgumentOutOfRangeException
            // from the list indexer.
            int bestIndex = 0;

            // 最も優先度の高い要素を見つける
            for (int i = 0; i < elements.Count; i++)
            {
                // Strict less-than keeps the earliest inserted item on ties. Example: A at 3, B at
                // 1, C at 1 dequeues B.
                if (elements[i].Value < elements[bestIndex].Value)
                {
                    bestIndex = i;
                }
            }

            // 取り出す要素を取得してリストから削除
            T bestItem = elements[bestIndex].Key;
            elements.RemoveAt(bestIndex);

            return bestItem;
        }

        /// <summary>
        /// 指定した要素がキューに含まれているかどうかを判定するメソッド。
        /// </summary>
        /// <param name="item">判定する要素。</param>
        /// <returns>キューに含まれている場合は true、それ以外は false。</returns>
        public bool Contains(T item)
        {
            foreach (KeyValuePair<T, float> element in elements)
            {
                if (EqualityComparer<T>.Default.Equals(element.Key, item))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 指定した要素の優先度を更新するメソッド。
        /// </summary>
        /// <param name="item">更新する要素。</param>
        /// <param name="priority">新しい優先度。</param>
        public void UpdatePriority(T item, float priority)
        {
            for (int i = 0; i < elements.Count; i++)
            {
                if (EqualityComparer<T>.Default.Equals(elements[i].Key, item))
                {
                    // Only the first matching entry changes; an item not in the queue is not
                    // added.
                    elements[i] = new KeyValuePair<T, float>(item, priority);
                    return;
                }
            }
        }
    }
}
