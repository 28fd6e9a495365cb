/*
 * Wraps one filter name, serialized as the element's text. Value starts as an empty string, not
 * null.
 */
using System.Xml.Serialization;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon
{
    public class ApplicablePropertyFilter : BaseElement
    {
        public ApplicablePropertyFilter()
        { }

        [XmlText]
        public string Value { get { return m_value; } set { m_value = value; } }

        protected string m_value = string.Empty;

    }
}
