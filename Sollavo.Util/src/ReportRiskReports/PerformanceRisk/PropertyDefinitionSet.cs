/*
 * XML-serializable holder pairing a name, written as the Name attribute, with a list of strings.
 * Because XmlElement is on the list, each string is written as its own PropertyDefinitionSets
 * element with no wrapping element.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace ReportRiskReports.PerformanceRisk
{
    /// <summary>
    /// Summary description for PropertyDefinitionSet.
    /// </summary>
    public class PropertyDefinitionSet
    {
        private string m_name;
        /// <summary>
        /// Starts as an empty list rather than null, so a new instance serializes with no list
        /// elements.
        /// </summary>
        private List<string> m_propertyDefinitionSets = new List<string>();

        /// <summary>
        /// Emptry constructor
        /// </summary>
        public PropertyDefinitionSet() { }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return this.m_name; }
            set { this.m_name = value;}
        }

        [XmlElement("PropertyDefinitionSets")]
        public List<string> PropertyDefinitionSets
        {
            get { return this.m_propertyDefinitionSets; }
            set { this.m_propertyDefinitionSets = value; }
        }
    }
}
