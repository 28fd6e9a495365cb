/*
 * Holds a data type name, a last query time and a list of query items for XML serialization. The
 * constructor sets the time to DateTime.MinValue and the items to an empty list.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.TalvelixApiCommon
{
    public class DataUpdateQuery
    {
        public DataUpdateQuery()
        {
            LastQueryDateTime = DateTime.MinValue;
            Items = new List<QueryItem>();
        }

        [XmlAttribute("LastQueryDateTime")]
        public DateTime LastQueryDateTime { get; set; }

        [XmlAttribute("DataType")]
        public string DataType { get; set; }

        public List<QueryItem> Items { get; set; }
    }
}
