using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// A collection of INamed objects
    /// </summary>
    /// <typeparam name="T">INamed objects only</typeparam>
    public class NamedCollection<T> where T : INamed
    {
        /// <summary>
        /// Clears the collection
        /// </summary>
        public void Clear()
        {
            m_items.Clear();
        }

        /// <summary>
        /// Adds an object to the collection.  Overwrites any previous object with the
        /// same Name attribute.
        /// </summary>
        /// <param name="item">INamed object to add</param>
        public void Add(T item)
        {
            // Replacing rather than adding keeps one item per Name. Names are case-sensitive and a
            // null Name throws.
            if (m_items.ContainsKey(item.Name))
            {
                m_items.Remove(item.Name);
            }
            m_items.Add(item.Name, item);
        }

        /// <summary>
        /// Finds an object in the collection by its Name attribute
        /// </summary>
        /// <param name="name">The name of the object it looks for</param>
        /// <returns>The INamed object if found, null otherwise</returns>
        public T Find(String name)
        {
            if (m_items.ContainsKey(name))
            {
                return m_items[name];
            }
            return default(T);
        }

        /// <summary>
        /// Removes an object from the collection if found.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Remove(T item)
        {
            // Removes by Name, so a different object with the same Name is removed too.
            if (m_items.ContainsKey(item.Name))
            {
                m_items.Remove(item.Name);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Gets all the values of the collection.  Warning, the
        /// order is undetermined.
        /// </summary>
        [XmlIgnore]
        public System.Collections.Generic.ICollection<T> Values
        {
            get
            {
                return m_items.Values;
            }
        }

        /// <summary>
        /// This attribute applies to Members for XML serialization; Values is ignored there.
        /// </summary>
        [XmlElement(ElementName="Member")]
        /// <summary>
        /// Gets the values of the collection as an array of T.
        /// </summary>
        public T[] Members
        {
            get
            {
                T[] items = new T[m_items.Count];
                int i = 0;
                foreach (T item in m_items.Values)
                {
                    items[i++] = item;
                }
                return items;
            }
            set
            {
                // The setter rebuilds the collection; later duplicates in the array override
                // earlier ones.
                m_items = new Dictionary<string, T>();
                if (value != null)
                {
                    for (int i = 0; i < value.Length; ++i)
                    {
                        Add(value[i]);
                    }
                }
            }
        }

        private Dictionary<String, T> m_items = new Dictionary<string, T>();
    } // NamedCollection
}
