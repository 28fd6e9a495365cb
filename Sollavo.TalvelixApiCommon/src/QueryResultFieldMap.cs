using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// Contains a single row of data.
    /// </summary>
    public class QueryResultFieldMap : Dictionary<QueryField,Object>
    {
        /// <summary>
        /// One result row, mapping each requested field to its value.
        /// </summary>
        public QueryResultFieldMap()
        {
        }
    }
}
