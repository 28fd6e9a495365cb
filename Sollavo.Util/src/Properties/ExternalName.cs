using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml.Serialization;

namespace Sollavo.Util.Properties
{
    /// <summary>Another name of a property or group, in one culture (e.g. "de-DE").</summary>
    [Serializable]
    public class ExternalName
    {
        [XmlAttribute("Name")]
        public string Name { get; set; }

        [XmlAttribute("DisplayName")]
        public string DisplayName { get; set; }

        [XmlAttribute("Culture")]
        public string Culture { get; set; }
    }

    /// <summary>The external names of an element.</summary>
    [Serializable]
    public class ExternalNameList
    {
        private List<ExternalName> m_items = new List<ExternalName>();

        [XmlElement("ExternalName")]
        public ExternalName[] Items
        {
            get { return m_items.ToArray(); }
            set { m_items = new List<ExternalName>(value ?? new ExternalName[0]); }
        }

        [XmlIgnore]
        public ICollection<ExternalName> Values { get { return m_items; } }

        public void Add(ExternalName name) { m_items.Add(name); }

        /// <summary>The name for the culture, else for its neutral parent culture, else null.</summary>
        public ExternalName Find(CultureInfo culture)
        {
            for (CultureInfo c = culture; c != null && !String.IsNullOrEmpty(c.Name); c = c.Parent)
            {
                foreach (ExternalName name in m_items)
                {
                    if (String.Equals(name.Culture, c.Name, StringComparison.OrdinalIgnoreCase))
                        return name;
                }
            }
            return null;
        }
    }
}
