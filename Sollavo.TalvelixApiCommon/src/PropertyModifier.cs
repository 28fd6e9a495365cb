/*
 * Describes a modifier a property accepts: names, an optional integer range and a set of allowed
 * values. The allowed values live in a dictionary for lookups, but that dictionary property is
 * marked XmlIgnore. XML carries them instead through ListAvailableValues as a plain array, whose
 * setter rebuilds the dictionary.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon
{
    public class PropertyModifier : BaseElement
    {
        private String m_name;
        private String m_displayName;
        private String m_description;
        /// <summary>
        /// -1 in either bound means no range; IsRanged tests for that.
        /// </summary>
        private int m_rangeMin = -1;
        private int m_rangeMax = -1;
        private Dictionary<String, String> m_availableValues = new Dictionary<string, string>();

        public PropertyModifier() : base() {}
        
        /// <summary>
        /// Copies the listed fields, including the version, product and parent fields from
        /// BaseElement, into a new instance; the allowed values go into a fresh dictionary, so
        /// later edits to one modifier's list leave the other's alone.
        /// </summary>
        public PropertyModifier Clone()
        {
            PropertyModifier mod = new PropertyModifier();
            mod.Name = m_name;
            mod.DisplayName = m_displayName;
            mod.Description = m_description;
            mod.RangeMax = m_rangeMax;
            mod.RangeMin = m_rangeMin;
            mod.VersionAltered = m_versionAltered;
            mod.VersionIntroduced = m_versionIntroduced;
            mod.Product = m_product;
            mod.Parent = m_parent;
            foreach (KeyValuePair<String, String> kvp in m_availableValues)
            {
                mod.AvailableValues.Add(kvp.Key, kvp.Value);
            }
            return mod;
        }

        [XmlAttribute("Name")]
        public String Name
        {
            get { return m_name;}
            set { m_name = value;}
        }

        public String DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        public String Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [XmlAttribute("RangeMax")]
        public int RangeMax
        {
            get { return m_rangeMax;}
            set 
            { 
                m_rangeMax = value;
            }
        }

        [XmlAttribute("RangeMin")]
        public int RangeMin
        {
            get { return m_rangeMin; }
            set
            {
                m_rangeMin = value;
            }
        }

        [XmlIgnore]
        public bool IsRanged
        {
            get
            {
                // Requires both bounds non-negative and max strictly above min: 0 and 5 give true,
                // while 3 and 3, or -1 and 5, give false.
                return m_rangeMin > -1 && m_rangeMax > -1 && m_rangeMax > m_rangeMin;
            }
        }

        [XmlIgnore]
        public Dictionary<String, String> AvailableValues
        {
            get { return m_availableValues; }
            set { m_availableValues = value; }
        }

        [XmlElement("AvailableValue")]
        public String[] ListAvailableValues
        {
            // Only the dictionary's values are emitted, not its keys, in the dictionary's
            // enumeration order.
            get
            {
                String[] values = new String[m_availableValues.Count];
                int i = 0;
                foreach(String val in m_availableValues.Values)
                {
                    values[i] = val;
                    i++;
                }
                return values;
            }
            set
            {
                // Each value becomes its own key, so after a round trip keys equal values; a
                // repeated value makes Dictionary.Add throw ArgumentException, and a null array
                // leaves an empty dictionary.
                m_availableValues = new Dictionary<string, string>();
                if (value != null)
                {
                    foreach (String val in value)
                    {
                        m_availableValues.Add(val, val);
                    }
                }
            }
        }
    }
}
