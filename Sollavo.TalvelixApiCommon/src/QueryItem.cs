/*
 * One instrument in a query. Its identifiers and requested fields are serialized, while results,
 * flags and error state sit in NonSerialized fields reached through Set and Get methods or an
 * XmlIgnore property. getIdentifierKey and getFields flatten identifiers and field names into
 * strings, and Clear empties fields, their dates and identifiers.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Text;
using System.Linq;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// A single instrument for which to request results.
    /// </summary>
    public class QueryItem : QueryObject
    {
        /// <summary>
        /// Separators for TYPE:VALUE pairs joined by '|'; getIdentifierKey uses the first two.
        /// </summary>
        public const char TYPE_VALUE_SEPARATOR = ':';
        public const char IDENTIFIER_SEPARATOR = '|';
        public const char FIELD_SEPARATOR = ',';
        public const char TYPE_VALUE_LIST_BEGIN_ELEMENT = '{';
        public const char TYPE_VALUE_LIST_END_ELEMENT = '}';
    
        [NonSerialized]
        private bool m_IsInError;
        [NonSerialized]
        private QueryResultMap m_results;
        [NonSerialized]
        private bool m_requireSingleResult;
        [NonSerialized]
        private bool m_emptyRangeIsSingleDay;
           
        private List<ItemIdentifier> m_identifiers = new List<ItemIdentifier>();
        private List<QueryField> m_fields = new List<QueryField>();

        public QueryItem()
            : base()
        {
        }

        public void SetResults(QueryResultMap results)
        {
            m_results = results;
        }

        public QueryResultMap GetResults()
        {
            return m_results;
        }

        /// <summary>
        /// Only ever sets the flag to true; nothing in this class resets it, and Clear leaves it
        /// alone.
        /// </summary>
        public void SetRequireSingleResult()
        {
            m_requireSingleResult = true;
        }

        public bool GetRequireSingleResult()
        {
            return m_requireSingleResult;
        }

        public void SetEmptyRangeIsSingleDay()
        {
            m_emptyRangeIsSingleDay = true;
        }

        public bool GetEmptyRangeIsSingleDay()
        {
            return m_emptyRangeIsSingleDay;
        }

        public List<ItemIdentifier> Identifiers
        {
            get { return m_identifiers; }
            set { m_identifiers = value; }
        }

        public List<QueryField> Fields
        {
            get { return m_fields; }
            set { m_fields = value; }
        }

        [XmlIgnore]
        public bool IsInError
        {
            get { return m_IsInError; }
            set { m_IsInError = value; }
        }

        /// <summary>
        /// Concatenates all identifiers into a string that can be used as a unique key
        /// for this instance of QueryItem.
        /// </summary>
        /// <returns></returns>
        public String getIdentifierKey()
        {
            return getIdentifierKey(null);
        }

        /// <summary>
        /// Concatenates all specified identifiers into a string that can be used
        /// as a key for this instance of QueryItem.
        /// </summary>
        /// <param name="typesToIgnore">The types of each identifier that should be ignored. If null
        /// or an empty array, no ids will be ignored.</param>
        /// <returns></returns>
        public String getIdentifierKey(String[] typesToIgnore)
        {
            // Pairs are written in list order as upper-cased TYPE:VALUE joined by '|', e.g. {Isin,
            // ab12} and {Ticker, xyz} give "ISIN:AB12|TICKER:XYZ", and another order gives another
            // key. A null Type or Value throws on ToUpper, and ignoring every identifier yields an
            // empty string.
            StringBuilder sb = new StringBuilder();
            bool isFirst = true;
            foreach (ItemIdentifier id in Identifiers)
            {
                // Ignored types are matched case-insensitively, so "isin" in typesToIgnore skips
                // an identifier of type ISIN.
                if (typesToIgnore == null || !typesToIgnore.Contains(id.Type, StringComparer.OrdinalIgnoreCase))
                {
                    if (!isFirst)
                    {
                        sb.Append(IDENTIFIER_SEPARATOR);
                    }
                    sb.Append(id.Type.ToUpper());
                    sb.Append(TYPE_VALUE_SEPARATOR);
                    sb.Append(id.Value.ToUpper());
                    isFirst = false;
                }
            }

            return sb.ToString();
        }

        public String getFields()
        {
            // Joins field names with '|' in list order, e.g. "PX|VOL"; modifiers and filters are
            // left out.
            StringBuilder sb = new StringBuilder();
            bool isFirst = true;
            foreach (QueryField field in Fields)
            {
                if (!isFirst)
                {
                    sb.Append('|');
                }
                sb.Append(field.Name);
                isFirst = false;
            }

            return sb.ToString();
        }

        public void Clear()
        {
            // Each field's dates are cleared before the list is emptied, and the results map and
            // flags are left unchanged.
            foreach (QueryField field in m_fields)
            {
                field.Clear();
            }
            m_fields.Clear();

            m_identifiers.Clear();
        }
    }
}
