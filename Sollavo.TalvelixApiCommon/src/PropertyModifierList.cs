/*
 * Keeps PropertyModifier objects in a dictionary keyed by Name without regard to case.
 * XmlSerializer sees them as an array of Modifier elements, and that array's setter rebuilds the
 * dictionary through Add.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// Serialized list of property modifiers.
    /// </summary>
    [XmlInclude(typeof(PropertyModifier))]
    public class PropertyModifierList
    {
        private Dictionary<string, PropertyModifier> m_items = new Dictionary<string, PropertyModifier>(StringComparer.InvariantCultureIgnoreCase);

        public PropertyModifierList() : base()    {}

        public void Add(PropertyModifier modifier)
        {
            // A second modifier whose Name differs only in case throws ArgumentException, and a
            // null Name throws ArgumentNullException.
            m_items.Add(modifier.Name, modifier);
        }

        public PropertyModifier Find(String name)
        {
            if (m_items.ContainsKey(name))
                return m_items[name];
            return null;
        }

        public void Clear()
        {
            m_items.Clear();
        }

        public bool Remove(PropertyModifier modifier)
        {
            // Any exception, such as from a null modifier or null Name, becomes false, the same
            // result as a name that is not present.
            try
            {
                return m_items.Remove(modifier.Name);
            }
            catch (Exception)
            {
                return false;
            }
        }

        [XmlElement(ElementName="Modifier")]
        public PropertyModifier[] Modifiers
        {
            get
            {
                // Returns a snapshot array in the dictionary's enumeration order; changing the
                // array does not change the list.
                PropertyModifier[] mds = new PropertyModifier[m_items.Count];
                int i = 0;
                foreach (PropertyModifier md in m_items.Values)
                {
                    mds[i++] = md;
                }
                return mds;
            }
            set
            {
                m_items = new Dictionary<string, PropertyModifier>(StringComparer.InvariantCultureIgnoreCase);
                if (value != null)
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        Add(value[i]);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the collection of modifiers (information only!!)
        /// </summary>
        [XmlIgnore]
        public ICollection<PropertyModifier> Values
        {
            // A live view that reflects later Add and Remove calls, but setting Modifiers replaces
            // the dictionary and leaves this view on the old one.
            get { return m_items.Values; }
        }
    }
}
