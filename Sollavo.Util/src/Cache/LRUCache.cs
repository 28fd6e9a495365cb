/*
 * Keeps a bounded key-value store in two collections. A dictionary finds each entry's node in a
 * linked list, and the list order is the recency order: the front is the newest entry and the back
 * is the next to be dropped. Add evicts from the back and then inserts at the front. TryGetValue
 * moves a hit to the front. The indexer's setter is a Remove followed by an Add, so a write also
 * makes the entry newest. Remove and Clear change both collections together, which keeps the map
 * and the list in step.
 */
using System.Collections.Generic;

namespace Sollavo.Util.Cache
{
    /// <summary>
    /// A dictionary that holds at most Capacity entries: adding past that drops the entry used
    /// least recently (TryGetValue and writes count as a use; the indexer's read does not, so
    /// the keys can be walked while reading).
    /// </summary>
    public class LRUCache<TKey, TValue>
    {
        private readonly Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>> m_map =
            new Dictionary<TKey, LinkedListNode<KeyValuePair<TKey, TValue>>>();
        private readonly LinkedList<KeyValuePair<TKey, TValue>> m_order = new LinkedList<KeyValuePair<TKey, TValue>>();

        public LRUCache(int capacity) { Capacity = capacity; }

        public int Capacity { get; }

        public int Count { get { return m_map.Count; } }

        public ICollection<TKey> Keys { get { return m_map.Keys; } }

        public TValue this[TKey key]
        {
            get { return m_map[key].Value.Value; }
            set
            {
                // Removing first lets Add run without its duplicate-key exception and places the
                // entry at the front as the newest one.
                Remove(key);
                Add(key, value);
            }
        }

        public bool ContainsKey(TKey key) { return m_map.ContainsKey(key); }

        public bool TryGetValue(TKey key, out TValue value)
        {
            LinkedListNode<KeyValuePair<TKey, TValue>> node;
            if (m_map.TryGetValue(key, out node))
            {
                // Moving the hit to the front makes it the newest entry, so eviction takes the
                // other entries first.
                m_order.Remove(node);
                m_order.AddFirst(node);
                value = node.Value.Value;
                return true;
            }
            value = default(TValue);
            return false;
        }

        public void Add(TKey key, TValue value)
        {
            if (m_map.ContainsKey(key)) throw new System.ArgumentException("An item with the same key has already been added.");
            // Evicts from the back until there is room. With Capacity 2 holding A (front) and B,
            // adding C drops B. With Capacity 0, the loop empties the list and the new entry is
            // still added, so the cache keeps only the newest entry.
            while (m_map.Count >= Capacity && m_order.Last != null)
            {
                m_map.Remove(m_order.Last.Value.Key);
                m_order.RemoveLast();
            }
            m_map[key] = m_order.AddFirst(new KeyValuePair<TKey, TValue>(key, value));
        }

        public bool Remove(TKey key)
        {
            LinkedListNode<KeyValuePair<TKey, TValue>> node;
            if (!m_map.TryGetValue(key, out node)) return false;
            m_order.Remove(node);
            return m_map.Remove(key);
        }

        public void Clear()
        {
            m_map.Clear();
            m_order.Clear();
        }
    }
}
