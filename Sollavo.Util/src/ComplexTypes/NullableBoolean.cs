/*
 * Holds a bool with a flag telling whether it was ever assigned, so false can be told apart from
 * no value; XmlSerializer writes both as the attributes set and bval.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.ComplexTypes
{
    public class NullableBoolean
    {
        private bool m_isSet;
        private bool m_value;

        public NullableBoolean()
        {
        }

        public NullableBoolean(bool boolValue)
        {
            BoolValue = boolValue;
        }

        [XmlAttribute("set")]
        public bool IsSet
        {
            get { return m_isSet; }
            set { m_isSet = value; }
        }

        [XmlAttribute("bval")]
        public bool BoolValue
        {
            get { return m_value; }
            // Any assignment, including the constructor's, marks the value set; clearing IsSet
            // later keeps the stored value.
            set { m_value = value; IsSet = true; }
        }
        // An unset value is left out, so reading it back does not mark it set.
        public bool ShouldSerializeBoolValue() { return IsSet; }

        public override string ToString()
        {
            return IsSet ? BoolValue.ToString() : "";
        }
    }
}
