/*
 * Holds a named URL for XML serialization, with the URL as the element's text content and the name
 * as its "name" attribute.
 */
using System.Xml.Serialization;

namespace Sollavo.TalvelixRtdServer
{
    public class TemplateUrl
    {

        private string m_name;

        [XmlText]
        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        private string m_url;

        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create instances when reading
        /// XML.
        /// </summary>
        public TemplateUrl()
        {
        }


        [XmlAttribute("name")]
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }
    }
}
