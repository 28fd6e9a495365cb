/*
 * Holds property filters keyed by name, with names compared case-insensitively. The Filters array
 * is the XML form, written as repeated "Filter" elements, and its setter rebuilds the whole list.
 * Values exposes the live collection that FieldConfig walks when it sets each filter's Parent.
 */
namespace Sollavo.TalvelixApiCommon
{
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [XmlInclude(typeof(PropertyFilter))]
    public class PropertyFilterList
    {
        /// <summary>
        /// Case-insensitive keys mean "Region" and "REGION" refer to the same filter.
        /// </summary>
        private Dictionary<string, PropertyFilter> m_items = new Dictionary<string, PropertyFilter>(System.StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Throws ArgumentException when a filter with the same name, ignoring case, is already
        /// present, and ArgumentNullException for a null name.
        /// </summary>
        public void Add(PropertyFilter modifier)
        {
            m_items.Add(modifier.Name, modifier);
        }

        /// <summary>
        /// Returns null when no filter has that name; a null name makes ContainsKey throw.
        /// </summary>
        public PropertyFilter Find(string name)
        {
            if (m_items.ContainsKey(name))
                return m_items[name];
            return null;
        }

        public void Clear()
        {
            m_items.Clear();
        }

        /// <summary>
        /// Returns false when the name is absent, and any exception, such as from a null filter or
        /// name, is caught and also gives false.
        /// </summary>
        public bool Remove(PropertyFilter filter)
        {
            try
            {
                return m_items.Remove(filter.Name);
            }
            catch
            {
                return false;
            }
        }

        [XmlElement(ElementName = "Filter")]
        public PropertyFilter[] Filters
        {
            get
            {
                var filters = new PropertyFilter[m_items.Count];
                var count = 0;
                foreach (var item in m_items.Values)
                {
                    filters[count++] = item;
                }
                return filters;
            }
            set
            {
                // Goes through Add, so two filters in the XML whose names differ only in case
                // throw and stop the read.
                m_items = new Dictionary<string, PropertyFilter>(System.StringComparer.InvariantCultureIgnoreCase);

                if (value != null)
                {
                    for (var i = 0; i < value.Length; i++)
                    {
                        Add(value[i]);
                    }
                }
            }
        }

        [XmlIgnore]
        public ICollection<PropertyFilter> Values
        {
            // A live view of the dictionary values, so it reflects later additions and removals.
            get { return m_items.Values; }
        }
    }
}
