using System;
using System.Collections;
using System.Collections.Generic;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// A queue kept in CompareTo order, smallest first; items that compare greater than or
    /// equal to the queued ones go behind them, so equal items keep their order.
    /// </summary>
    public class PriorityQueue<T> : IEnumerable<T> where T : IComparable<T>
    {
        private readonly List<T> m_items = new List<T>();

        public int Count { get { return m_items.Count; } }

        public void Enqueue(T item)
        {
            int index = m_items.FindIndex(queued => item.CompareTo(queued) < 0);
            m_items.Insert(index < 0 ? m_items.Count : index, item);
        }

        public T Dequeue()
        {
            if (m_items.Count == 0) throw new InvalidOperationException("The queue is empty.");
            T item = m_items[0];
            m_items.RemoveAt(0);
            return item;
        }

        public void Clear() { m_items.Clear(); }

        public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }

        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }
}
