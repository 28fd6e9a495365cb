/*
 * Stores one suppressed-message entry as an int id and an int dialog result; MessageHelper finds
 * entries whose ID equals a SuppressableMessages value and returns the first one's DialogResult.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.TalvelixClientCommon.DataModel
{
    /// <summary>
    /// A suppressed message and the dialog result to use in its place.
    /// </summary>
    [Serializable]
    public class Message
    {
        private int m_id;
        private int m_dialogResult;

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor to rebuild entries from the
        /// SuppressedMessages array.
        /// </summary>
        public Message()
        {
        }

        public Message(int id, int dialogResult)
        {
            m_id = id;
            m_dialogResult = dialogResult;
        }

        /// <summary>
        /// Aliased enum names share numbers, so an entry with id 1 matches both LoginSuccess and
        /// ExcelRtdLoginSuccess.
        /// </summary>
        [XmlAttribute("id")]
        public int ID
        {
            set
            {
                this.m_id = value;
            }
            get
            {
                return this.m_id;
            }
        }

        [XmlAttribute("dialogResult")]
        public int DialogResult
        {
            set
            {
                this.m_dialogResult = value;
            }
            get
            {
                return this.m_dialogResult;
            }
        }
    }
}
