/*
 * Carries a long along with a flag telling whether it was assigned, so 0 stays distinct from no
 * value; XmlSerializer stores them as the attributes set and lval.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.ComplexTypes
{
    public class NullableLong
    {
        private bool m_isSet;
        private long m_value;

        public NullableLong()
        {
        }

        public NullableLong(long longValue)
        {
            LongValue = longValue;
        }

        [XmlAttribute("set")]
        public bool IsSet
        {
            get { return m_isSet; }
            // Writing false here leaves m_value untouched, so LongValue keeps returning the old
            // number while ToString prints nothing.
            set { m_isSet = value; }
        }

        [XmlAttribute("lval")]
        public long LongValue
        {
            get { return m_value; }
            set { m_value = value; IsSet = true; }
        }
        // An unset value is left out, so reading it back does not mark it set.
        public bool ShouldSerializeLongValue() { return IsSet; }
        
        public override string ToString()
        {
            return IsSet ? LongValue.ToString() : "";
        }
    }
}
