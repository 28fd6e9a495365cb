/*
 * Holds the update state for one data date: the date, an update data type name, a last-update
 * time, and one InstrumentUpdateInfo per DXLID. The InstrumentUpdates array is how the
 * per-instrument records reach XML. Its setter feeds each element through Add, so a duplicate
 * DXLID in the input collapses to the record with the latest LastUpdateDate. The constructor that
 * takes a DataType stores only its name in UpdateDataType and leaves the obsolete DataType
 * property at its default.
 */
namespace Sollavo.TalvelixApiCommon
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    public class DataUpdateInfo
    {
        private DateTime m_dataDate;
        private DataType m_dataType;
        private string m_updateDataType;
        private DateTime m_lastUpdateDate;
        /// <summary>
        /// Keyed by DXLID, so at most one record per instrument ID is kept; a null DXLID makes the
        /// dictionary throw ArgumentNullException.
        /// </summary>
        private Dictionary<string, InstrumentUpdateInfo> m_instrumentUpdateMap = new Dictionary<string, InstrumentUpdateInfo>();

        public DataUpdateInfo()
        {
        }

        public DataUpdateInfo(DateTime dataDate, string updateDataType, DateTime lastUpdateDate)
        {
            this.m_dataDate = dataDate;
            this.m_updateDataType = updateDataType;
            this.m_lastUpdateDate = lastUpdateDate;
        }

        /// <summary>
        /// Only UpdateDataType receives the enum's name; m_dataType is not assigned here, so the
        /// DataType property still reads the enum default.
        /// </summary>
        public DataUpdateInfo(DateTime dataDate, DataType dataType, DateTime lastUpdateDate) : this(dataDate, dataType.ToString(), lastUpdateDate)
        {
        }

        [XmlAttribute("DataDate")]
        public DateTime DataDate
        {
            get
            {
                return this.m_dataDate;
            }
            set
            {
                this.m_dataDate = value;
            }
        }

        [Obsolete("Replaced by UpdateDataType"), XmlAttribute("DataType")]
        public DataType DataType
        {
            get
            {
                return this.m_dataType;
            }
            set
            {
                this.m_dataType = value;
            }
        }

        [XmlAttribute("UpdateDataType")]
        public string UpdateDataType
        {
            get
            {
                return this.m_updateDataType;
            }
            set
            {
                this.m_updateDataType = value;
            }
        }

        [XmlAttribute("LastUpdatedDate")]
        public DateTime LastUpdateDate
        {
            get
            {
                return this.m_lastUpdateDate;
            }
            set
            {
                this.m_lastUpdateDate = value;
            }
        }

        [XmlElement(ElementName = "InstrumentUpdateInfo")]
        public InstrumentUpdateInfo[] InstrumentUpdates
        {
            get
            {
                // Builds a new array on every read, in dictionary enumeration order; changing that
                // array does not change the map, so new records must go through Add.
                InstrumentUpdateInfo[] updates = new InstrumentUpdateInfo[this.m_instrumentUpdateMap.Count];
                int num = 0;
                foreach (InstrumentUpdateInfo info in this.m_instrumentUpdateMap.Values)
                {
                    updates[num++] = info;
                }
                return updates;
            }
            set
            {
                // Any existing records are discarded first; a null array leaves the map empty
                // instead of throwing.
                this.m_instrumentUpdateMap = new Dictionary<string, InstrumentUpdateInfo>();
                if (value != null)
                {
                    for (int i = 0; i < value.Length; i++)
                    {
                        this.Add(value[i]);
                    }
                }
            }
        }

        /// <summary>
        /// A record for an unseen DXLID is always added; for a known DXLID the new record wins only
        /// if its LastUpdateDate is strictly later. For example, with 10:00 stored, a 09:00 or
        /// 10:00 record is ignored and an 11:00 record replaces it.
        /// </summary>
        public void Add(InstrumentUpdateInfo updateInfo)
        {
            InstrumentUpdateInfo info;
            if (this.m_instrumentUpdateMap.TryGetValue(updateInfo.DXLID, out info))
            {
                if (info.LastUpdateDate < updateInfo.LastUpdateDate)
                {
                    this.m_instrumentUpdateMap.Remove(info.DXLID);
                    this.m_instrumentUpdateMap.Add(updateInfo.DXLID, updateInfo);
                }
            }
            else
            {
                this.m_instrumentUpdateMap.Add(updateInfo.DXLID, updateInfo);
            }
        }
    }
}
