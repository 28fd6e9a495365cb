using System;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// This is a base class to be extended by each type of object that will be passed from the 
    /// client objects to the API with a query. In .Net Framework v1.0, query objects must contain
    /// simple types (no generics), and since the serialization format is XML, they must obey strict rules 
    /// conducive to XML serialization.
    /// </summary>
    public abstract class QueryObject
    {
        ApiErrorList m_errors = null;

        public QueryObject()
        {
        }

        [System.Xml.Serialization.XmlIgnore]
        public ApiErrorList Errors
        {
            get
            {
                // Created on first read, so reading Errors makes an empty list; HasErrors stays
                // false until errors are added.
                if(m_errors == null)
                {
                    m_errors = new ApiErrorList();
                }
                return m_errors;
            }
            set { m_errors = value; }
        }

        [System.Xml.Serialization.XmlIgnore]
        public bool HasErrors
        {
            get { return m_errors != null && m_errors.Count > 0; }
        }

        /// <summary>
        /// Errors travel as a string in the XML; null clears them, and the attribute is left out
        /// when there are none.
        /// </summary>
        [System.Xml.Serialization.XmlAttribute("ErrorCodes")]
            public String ErrorCodes
        {
            get 
            { 
                String ret = null;
                if (m_errors != null && m_errors.Count > 0)
                {
                    ret = m_errors.ToString();
                }
                return ret; 
            }
            set 
            {
                if (value == null)
                {
                    m_errors = null;
                }
                else
                {
                    m_errors = ApiErrorList.FromString(value);
                }
            }
        }
    }
}
