/*
 * Describes one filter a property can take: its name, texts, whether its value is numeric or a
 * date, whether complex filters are supported, and an optional set of allowed values. Allowed
 * values sit in a dictionary where each string is both key and value, and XML carries them as
 * repeated AvailableValue elements. validateValue checks a candidate value against these settings.
 */
namespace Sollavo.TalvelixApiCommon
{
    using Sollavo.Util.Properties;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class PropertyFilter : BaseElement
    {
        private string m_name;
        private string m_displayName;
        private string m_description;
        private bool m_isDateValue;
        private bool m_isNumericValue;
        private bool m_supportsComplexFilters;
        private Dictionary<string, string> m_availableValues = new Dictionary<string, string>();

        public PropertyFilter()
        {
        }

        /// <summary>
        /// The available values are copied into this filter's own dictionary, so later edits to one
        /// filter's values do not affect the other; the three boolean flags are not copied and stay
        /// false.
        /// </summary>
        public PropertyFilter(PropertyFilter other): base (other)
        {
            m_name = other.m_name;
            m_displayName = other.m_displayName;
            m_description = other.m_description;
            foreach (var s in other.m_availableValues)
                m_availableValues.Add(s.Key, s.Value);
        }

        [XmlAttribute("Name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string DisplayName
        {
            get { return m_displayName; }
            set { m_displayName = value; }
        }

        public string Description
        {
            get { return m_description; }
            set { m_description = value; }
        }

        [XmlAttribute("IsDateValue")]
        public bool IsDateValue
        {
            get { return m_isDateValue; }
            set { m_isDateValue = value; }
        }

        [XmlAttribute("IsNumericValue")]
        public bool IsNumericValue
        {
            get { return m_isNumericValue; }
            set { m_isNumericValue = value; }
        }

        [XmlAttribute("SupportsComplexFilters")]
        public bool SupportsComplexFilters
        {
            get { return m_supportsComplexFilters; }
            set { m_supportsComplexFilters = value; }
        }

        /// <summary>
        /// Kept out of XML; ListAvailableValues is the serialized form.
        /// </summary>
        [XmlIgnore]
        public Dictionary<string, string> AvailableValues
        {
            get { return m_availableValues; }
            set { m_availableValues = value; }
        }

        [XmlElement("AvailableValue")]
        public string[] ListAvailableValues
        {
            get
            {
                // Only the dictionary values are written, so keys that differ from their values
                // would be lost when the XML is read back.
                var values = new string[m_availableValues.Count];
                var count = 0;
                foreach (var value in m_availableValues.Values)
                {
                    values[count] = value;
                    count++;
                }
                return values;
            }
            set
            {
                // A null array leaves no values. Keys are case-sensitive, so "A" and "a" can both
                // be stored, but an exact duplicate makes Dictionary.Add throw.
                m_availableValues = new Dictionary<string, string>();
                if (value != null)
                    foreach (var item in value)
                        m_availableValues.Add(item, item);
            }
        }

        /// <summary>
        /// The name "METRICDATERANGEPERIOD" (exact case) accepts any value. Otherwise the first
        /// matching rule decides: a listed value matched case-insensitively, then a float parse if
        /// numeric, then a date parse if a date, else accept. For example, with values
        /// ["Yes","No"], "yes" passes and "maybe" fails even when IsNumericValue is set.
        /// ListAvailableValues builds a new array on each access.
        /// </summary>
        public bool validateValue(string value)
        {
            if (m_name == "METRICDATERANGEPERIOD")
                return true;

            var isValid = false;

            if (ListAvailableValues.Length > 0)
            {
                foreach (var val in ListAvailableValues)
                {
                    if (val.Equals(value, System.StringComparison.InvariantCultureIgnoreCase))
                    {
                        isValid = true;
                        break;
                    }
                }
            }
            else if (IsNumericValue)
            {
                var numericValue = 0.0f;
                // Parsing uses the current culture, so the same text can pass or fail depending on
                // the machine's decimal separator.
                isValid = float.TryParse(value, out numericValue);
            }
            else if (IsDateValue)
            {
                var dateValue = System.DateTime.Now;
                isValid = System.DateTime.TryParse(value, out dateValue);
            }
            else
            {
                isValid = true; // no available values so it is valid
            }

            return isValid;
        }

    }
}
