/*
 * Keeps a float beside a flag that says whether a value was given, so 0 is not mistaken for no
 * value; XmlSerializer maps them to the attributes set and fval.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.ComplexTypes
{
    public class NullableFloat
    {
        private bool m_isSet;
        private float m_value;

        public NullableFloat()
        {
        }

        public NullableFloat(float value)
        {
            FloatValue = value;
        }

        [XmlAttribute("set")]
        public bool IsSet
        {
            get { return m_isSet; }
            set { m_isSet = value; }
        }

        [XmlAttribute("fval")]
        public float FloatValue
        {
            get { return m_value; }
            set { m_value = value; IsSet = true; }
        }
        // An unset value is left out, so reading it back does not mark it set.
        public bool ShouldSerializeFloatValue() { return IsSet; }

        public override string ToString()
        {
            // Unset prints as empty text; set values follow the current culture's number format.
            return IsSet ? FloatValue.ToString() : "";
        }
    }
}
