/*
 * A requested field of a query item: name, modifier and filter as XML attributes plus a list of
 * QueryDate entries, with buildKey combining the three strings into one key.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// A single field from within a QueryItem.
    /// </summary>
    public class QueryField : QueryObject
    {
        private String m_name;
        private String m_modifier;
        private String m_filter;
        private List<QueryDate> m_dates = new List<QueryDate>();

        public QueryField()
            : base()
        {
        }

        [XmlAttribute("Name")]
        public String Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        [XmlAttribute("Modifier")]
        public String Modifier
        {
            get { return m_modifier; }
            set { m_modifier = value; }
        }

        [XmlAttribute("Filter")]
        public String Filter
        {
            get { return m_filter; }
            set { m_filter = value; }
        }

        public List<QueryDate> Dates
        {
            get { return m_dates; }
            set { m_dates = value; }
        }

        [XmlIgnore]
        public List<QueryDate> SortedDates
        {
            get
            {
                // Sorts the stored list itself by ascending Date and returns that same list, so
                // reading SortedDates also reorders Dates; List.Sort is not stable for equal
                // dates.
                m_dates.Sort(
                    delegate(QueryDate x, QueryDate y)
                    {
                        return x.Date.CompareTo(y.Date);
                    });
                return m_dates;
            }
            set { m_dates = value; }
        }

        /// <summary>
        /// Joins Name, Modifier and Filter with '|'; a null part appends nothing, so a field named
        /// PX alone gives "PX||".
        /// </summary>
        public string buildKey()
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(Name);
            sb.Append('|');
            sb.Append(Modifier);
            sb.Append('|');
            sb.Append(Filter);
            return sb.ToString();
        }

        public void Clear()
        {
            m_dates.Clear();
        }
    }
}
