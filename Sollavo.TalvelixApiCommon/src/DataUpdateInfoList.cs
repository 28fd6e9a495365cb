/*
 * Keeps at most one DataUpdateInfo per DataDate, where adding a record for a date already present
 * replaces the old one. Lookups and removals go by date and do nothing, or return null, when the
 * date is missing. The Items list is what XML serialization writes as "Items"/"Item". Enumeration
 * yields the stored records in dictionary order.
 */
namespace Sollavo.TalvelixApiCommon
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class DataUpdateInfoList : IEnumerable<DataUpdateInfo>, IEnumerable
    {
        /// <summary>
        /// DateTime keys compare by ticks, so two records on the same day but at different times of
        /// day are kept as separate entries.
        /// </summary>
        private Dictionary<DateTime, DataUpdateInfo> m_dataUpdateInfoList = new Dictionary<DateTime, DataUpdateInfo>();

        public IEnumerator<DataUpdateInfo> GetEnumerator()
        {
            return this.m_dataUpdateInfoList.Values.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.m_dataUpdateInfoList.Values.GetEnumerator();
        }

        /// <summary>
        /// The last record added for a date replaces the earlier one, whatever their LastUpdateDate
        /// values.
        /// </summary>
        public void Add(DataUpdateInfo dataUpdateInfo)
        {
            if (this.m_dataUpdateInfoList.ContainsKey(dataUpdateInfo.DataDate))
            {
                this.m_dataUpdateInfoList.Remove(dataUpdateInfo.DataDate);
            }
            this.m_dataUpdateInfoList.Add(dataUpdateInfo.DataDate, dataUpdateInfo);
        }

        public void Clear()
        {
            this.m_dataUpdateInfoList.Clear();
        }

        /// <summary>
        /// Returns null when no record exists for the exact DataDate.
        /// </summary>
        public DataUpdateInfo Find(DateTime dataDate)
        {
            DataUpdateInfo info = null;
            if (this.m_dataUpdateInfoList.ContainsKey(dataDate))
            {
                info = this.m_dataUpdateInfoList[dataDate];
            }
            return info;
        }

        /// <summary>
        /// Does nothing when the date is absent, so repeated removals are harmless.
        /// </summary>
        public void Remove(DateTime dataDate)
        {
            if (this.m_dataUpdateInfoList.ContainsKey(dataDate))
            {
                this.m_dataUpdateInfoList.Remove(dataDate);
            }
        }

        /// <summary>
        /// Removes whatever record is stored under this record's DataDate, even if it is a
        /// different instance.
        /// </summary>
        public void Remove(DataUpdateInfo dataUpdateInfo)
        {
            this.Remove(dataUpdateInfo.DataDate);
        }

        [XmlIgnore]
        public int Count
        {
            get
            {
                return this.m_dataUpdateInfoList.Count;
            }
        }

        [XmlArray("Items"), XmlArrayItem("Item")]
        public List<DataUpdateInfo> Items
        {
            get
            {
                // A snapshot: adding to or removing from the returned list does not change the
                // collection.
                List<DataUpdateInfo> list = new List<DataUpdateInfo>(this.m_dataUpdateInfoList.Count);
                foreach (DataUpdateInfo info in this.m_dataUpdateInfoList.Values)
                {
                    list.Add(info);
                }
                return list;
            }
            set
            {
                // Unlike Add, this fills the dictionary with Dictionary.Add directly, so two items
                // with the same DataDate make it throw ArgumentException and the replacement rule
                // does not apply.
                this.m_dataUpdateInfoList = new Dictionary<DateTime, DataUpdateInfo>();
                foreach (DataUpdateInfo info in value)
                {
                    this.m_dataUpdateInfoList.Add(info.DataDate, info);
                }
            }
        }
    }
}
