using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Properties
{
    /// <summary>A property chosen from the property definitions by name, for a view such as the heat map.</summary>
    [Serializable]
    public class BaseProperty
    {
        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("default")]
        public bool Default { get; set; }

        [XmlIgnore]
        public PropertyDefinition PropertyDefinition { get; set; }

        /// <summary>The property of that name (case-sensitive), or null.</summary>
        public static BaseProperty FindByName(string name, BaseProperty[] properties)
        {
            if (properties != null)
            {
                foreach (BaseProperty property in properties)
                {
                    if (property != null && property.Name == name) return property;
                }
            }
            return null;
        }
    }
}
