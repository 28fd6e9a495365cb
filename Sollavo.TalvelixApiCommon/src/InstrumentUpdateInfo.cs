/*
 * Records when one instrument's data was last updated, keyed by the ID exposed as DXLID, together
 * with an update count. A count of exactly 1 marks a single-instrument update, and any other
 * count, including the default -1, reads as an update of all instruments. The constructor taking a
 * date and a count leaves the ID as an empty string.
 */
namespace Sollavo.TalvelixApiCommon
{
    using System;
    using System.Xml.Serialization;

    public class InstrumentUpdateInfo
    {
        private DateTime m_lastUpdateDate;
        private string m_talvelixID = string.Empty;
        /// <summary>
        /// Stays -1 when the object is built by the parameterless constructor and the XML has no
        /// UpdateCount attribute, so such records report AllInstrumentUpdate as true.
        /// </summary>
        private int m_updateCount = -1;

        public InstrumentUpdateInfo()
        {
        }

        public InstrumentUpdateInfo(string talvelixID, DateTime lastUpdateDate)
        {
            this.m_talvelixID = talvelixID;
            this.m_lastUpdateDate = lastUpdateDate;
            this.m_updateCount = 1;
        }

        /// <summary>
        /// No ID is set, so DXLID stays empty; in DataUpdateInfo such records share the empty key,
        /// and only the latest one is kept.
        /// </summary>
        public InstrumentUpdateInfo(DateTime lastUpdateDate, int updateCount)
        {
            this.m_lastUpdateDate = lastUpdateDate;
            this.m_updateCount = updateCount;
        }

        [XmlAttribute("DXLID")]
        public string DXLID
        {
            get
            {
                return this.m_talvelixID;
            }
            set
            {
                this.m_talvelixID = value;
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

        [XmlAttribute("UpdateCount")]
        public int UpdateCount
        {
            get
            {
                return this.m_updateCount;
            }
            set
            {
                this.m_updateCount = value;
            }
        }

        /// <summary>
        /// True for any count except 1: 5, 0 or -1 give true, and 1 gives false.
        /// </summary>
        [XmlIgnore]
        public bool AllInstrumentUpdate
        {
            get
            {
                return (this.m_updateCount != 1);
            }
        }
    }
}
