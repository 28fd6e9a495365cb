/*
 * Pairs a double with a flag recording whether it was assigned, so zero and no value stay
 * distinct; XmlSerializer carries them as the attributes set and fval.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.ComplexTypes
{
    public class NullableDouble
    {
        private bool m_isSet;
        private double m_value;

        public NullableDouble()
        {
        }

        public NullableDouble(double value)
        {
            DoubleValue = value;
        }

        [XmlAttribute("set")]
        public bool IsSet
        {
            get { return m_isSet; }
            set { m_isSet = value; }
        }

        [XmlAttribute("fval")]
        public double DoubleValue
        {
            get { return m_value; }
            // Every assignment, the constructor's too, raises the flag; clearing IsSet afterwards
            // leaves the old number in place.
            set { m_value = value; IsSet = true; }
        }
        // An unset value is left out, so reading it back does not mark it set.
        public bool ShouldSerializeDoubleValue() { return IsSet; }

        public override string ToString()
        {
            return IsSet ? DoubleValue.ToString() : "";
        }
    }
}
