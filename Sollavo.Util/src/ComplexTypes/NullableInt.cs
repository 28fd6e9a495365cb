/*
 * Wraps an int with a flag showing whether it was ever assigned, letting 0 differ from no value;
 * XmlSerializer writes the pair as the attributes set and ival.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.ComplexTypes
{
    public class NullableInt
    {
        private bool m_isSet;
        private int m_value;

        public NullableInt()
        {
        }

        public NullableInt(int intValue)
        {
            IntValue = intValue;
        }

        [XmlAttribute("set")]
        public bool IsSet
        {
            get { return m_isSet; }
            set { m_isSet = value; }
        }

        [XmlAttribute("ival")]
        public int IntValue
        {
            get { return m_value; }
            // Setting the value, constructor included, marks it set; only the parameterless
            // constructor starts unset.
            set { m_value = value; IsSet = true; }
        }
        // An unset value is left out, so reading it back does not mark it set.
        public bool ShouldSerializeIntValue() { return IsSet; }

        public override string ToString()
        {
            return IsSet ? IntValue.ToString() : "";
        }
    }
}
