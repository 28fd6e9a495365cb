/*
 * Maps each date to its result rows, each row keyed by QueryField.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    public class QueryResultMap : Dictionary<DateTime,List<QueryResultFieldMap>>
    {
        public QueryResultMap()
        {
        }
    }
}
