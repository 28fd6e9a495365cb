/*
 * Holds one identifier as a type name and a value, both XML attributes; QueryItem.getIdentifierKey
 * upper-cases these, so neither may be null there.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    public class ItemIdentifier
    {
        string m_type = null;
        string m_value = null;

        public ItemIdentifier()
        {
        }

        [XmlAttribute("Type")]
        public string Type
        {
            get
            {
                return m_type;
            }
            set
            {
                m_type = value;
            }
        }

        [XmlAttribute("Value")]
        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                m_value = value;
            }
        }
    }
}
