/*
 * ApiPropertyList stores ApiProperty objects in insertion order and indexes them by their
 * upper-cased namespaced name. A second index holds code names that do not clash with any name
 * key. Add keeps the three collections consistent. Name lookups fall back to scanning each
 * property's external names, and code-name lookups try the name index first. The Properties array
 * feeds XML serialization, and assigning it rebuilds every index from scratch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// List of dictionary items
    /// </summary>
    public class ApiPropertyList
    {
        /// <summary>
        /// Constructor, creates the property list.
        /// </summary>
        public ApiPropertyList()
        {
        }

        /// <summary>
        /// Add a dictionary item to the list
        /// </summary>
        /// <param name="property"></param>
        public void Add(ApiProperty property)
        {
            // Keys are upper-cased, so names differing only in case collide. A later property with
            // an existing key is dropped silently, and the first one added stays.
            string lName = property.NameWithNamespace.ToUpper();
            if (!m_items.ContainsKey(lName))
            {
                m_items.Add(lName, property);
                m_itemList.Add(property);

                string lCodeName = property.CodeName.ToUpper();
                // A code name is indexed only when it is non-empty and not already used as a name
                // key or as another property's code.
                if (!string.IsNullOrEmpty(lCodeName) && !m_items.ContainsKey(lCodeName) && !m_codeItems.ContainsKey(lCodeName))
                {
                    m_codeItems.Add(lCodeName, property);
                }
            }
        }

        /// <summary>
        /// Find a dictionary item by it's name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public ApiProperty Find(string name)
        {
            // A direct key hit returns at once. Otherwise every property's external names are
            // scanned and compared without regard to case, and the first match wins.
            string lName = name.ToUpper();
            if (m_items.ContainsKey(lName))
                return m_items[lName];

            // Try the ExternalNames
            foreach (ApiProperty lProperty in m_items.Values)
            {
                foreach (ExternalName ldExternalName in lProperty.ExternalNames.Values)
                {
                    if (ldExternalName.Name.Equals(lName, StringComparison.CurrentCultureIgnoreCase))
                        return lProperty;
                }
            }
            return null;
        }

        // Find by CodeName
        public ApiProperty FindCodeProperty(string codeName)
        {
            // Name keys take precedence, so a code that equals some property's name returns that
            // property.
            string lCodeName = codeName.ToUpper();
            ApiProperty lReturn = null;
            if (!m_items.TryGetValue(lCodeName, out lReturn))
            {
                m_codeItems.TryGetValue(lCodeName, out lReturn);
            }
            return lReturn;
            
        }

        /*
        @Method: SortItemsByDisplayName
        @Summary: Sorts the properties by their short display name
        @Params:
            none

        @Returns:
            none
        	
        */
        public void SortItemsByDisplayName()
        {
            // Only the ordered list is re-sorted. The dictionaries, and therefore every lookup,
            // are unaffected.
            m_itemList = m_itemList.OrderBy(p => p.ShortDisplayName, StringComparer.OrdinalIgnoreCase).ToList();
        }

        /// <summary>
        /// Well known list containing all dictionary items
        /// </summary>
        [XmlElement("Property")]
        public ApiProperty[] Properties
        {
            get
            {
                // Add always inserts into the dictionary and the list together, so the array size
                // taken from the dictionary matches the list.
                ApiProperty[] lReturn = new ApiProperty[m_items.Count];
                int i = 0;
                foreach (ApiProperty lProperty in m_itemList)
                {
                    lReturn[i++] = lProperty;
                }
                return lReturn;
            }
            set
            {
                // Assignment rebuilds all three collections through Add, so duplicates in the
                // incoming array are dropped.
                m_itemList.Clear();
                m_items.Clear();
                m_codeItems.Clear();
                if (value != null)
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        Add(value[i]);
                    }
                }
            }
        }

        [XmlIgnore]
        public ICollection<ApiProperty> Values 
        { 
            get { return m_itemList; } 
        }

        [XmlIgnore]
        public int Count { get { return m_itemList.Count; } }

        List<ApiProperty> m_itemList = new List<ApiProperty>();
        Dictionary<string, ApiProperty> m_items = new Dictionary<string, ApiProperty>();
        Dictionary<string, ApiProperty> m_codeItems = new Dictionary<string,ApiProperty>();
    }
}
