using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// In .Net v1.0, querys must be passed as strings. Therefore, this custom 
    /// object defines a simple XML-based query schema.
    /// </summary>
    public class Query : QueryObject
    {
        /// <summary>
        /// Query options are not serialized and must be set again after a query is deserialized.
        /// </summary>
        private Guid m_id;
        private string m_clientid;
        private QueryType m_type;
        private string m_methodName;
        [NonSerialized]
        private QueryOptions m_options;
        private List<QueryItem> m_items = new List<QueryItem>();

        public Query()
        {       
        }

        public void SetQueryOptions(QueryOptions options)
        {
            m_options = options;
        }

        public QueryOptions GetQueryOptions()
        {
            return m_options;
        }
        
        
        public Guid ID
        {
            get
            {
                return m_id;
            }
            set
            {
                m_id = value;
            }
        }

        
        /// <summary>
        /// ClientID is left out of the XML and is not sent with the query.
        /// </summary>
        [XmlIgnore]
        public string ClientID
        {
            get
            {
                return m_clientid;
            }
            set
            {
                m_clientid = value;
            }
        }

        /// <summary>
        /// Indicates whether the query is intended to call data method
        /// or to call execute method of client plugin.
        /// </summary>
        [XmlAttribute("Type")]
        public QueryType Type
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

        /// <summary>
        /// Method to call on API server/central cache.
        /// </summary>
        [XmlAttribute("MethodName")]
        public string MethodName
        {
            get; 
            set; 
        }

        /// <summary>
        /// DataName of the query. This is set by the data server itself.
        /// The value of this property is passed to the data method
        /// which then puts it in the output listing.
        /// </summary>
        [XmlAttribute("DataName")]
        public string DataName
        {
            get; 
            set; 
        }

        public List<QueryItem> Items
        {
            get
            {
                return m_items;
            }
            set
            {
                m_items = value;
            }
        }

        /// <summary>
        /// Clears every item's contents before emptying the list, which also affects other
        /// references to those items.
        /// </summary>
        public void Clear()
        {
            foreach (QueryItem item in m_items)
            {
                item.Clear();
            }
            m_items.Clear();
        }
    }
}
