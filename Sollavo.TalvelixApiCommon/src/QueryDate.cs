/*
 * One dated slot of a query field, holding the date as an XML attribute and an untyped result.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    public class QueryDate : QueryObject
    {
        /// <summary>
        /// DateTime.MinValue is the default date of each new instance.
        /// </summary>
        public static DateTime DATE_LATEST = DateTime.MinValue;

        private object m_result;
        private DateTime m_date = DATE_LATEST;

        public QueryDate()
            : base()
        {
        }
        
        [XmlAttribute("Date")]
        public DateTime Date
        {
            get { return m_date; }
            set { m_date = value; }
        }

        [XmlElement("Result")]
        public object Result
        {
            get { return m_result; }
            set { m_result = value; }
        }

    }
}
