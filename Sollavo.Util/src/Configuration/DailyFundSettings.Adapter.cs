/*
 * Holds XML-bound settings for daily fund loading: an on/off flag, a chunk size, a parallelism
 * count, an async flag and a date-range period stored by name. Every set of the name goes through
 * DateRangePeriod.Parse, and Duration exposes the parsed period.
 */
using System;
using System.Xml.Serialization;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Configuration
{
    [XmlRoot("DailyFundSettings")]
    public class DailyFundSettings
    {
        private DateRangePeriod m_dailyFundDateRange;
        private int m_dateRange = 1;

        public DailyFundSettings()
        {
            // Starts from "One Day" so Duration is set even when the XML has no DailyFundDateRange
            // element.
            DailyFundDateRangeName = "One Day";
        }

        [XmlElement("IsEnabled")]
        public bool IsEnabled { get; set; }

        [XmlElement("DateRangeChunk")]
        public int DateRangeChunk
        {
            get
            {
                // Zero or negative values read back as 1. For example, a stored -3 yields 1 while
                // the field keeps -3.
                if(m_dateRange <= 0)
                    return 1;
                else
                    return m_dateRange;
            }
            set { m_dateRange = value; }
        }

        [XmlElement("Parallelism")]
        public int Parallelism { get; set; }

        [XmlElement("DailyFundDateRange")]
        public string DailyFundDateRangeName
        {
            get { return m_dailyFundDateRange.Name; }
            set { m_dailyFundDateRange = DateRangePeriod.Parse(value); }
        }

        [XmlElement("AsyncLoadEnabled")]
        public bool AsyncLoadEnabled { get; set; }

        [XmlIgnore]
        public DateRangePeriod Duration
        {
            get { return m_dailyFundDateRange; }
        }

        public override string ToString()
        {
            return String.Format("IsEnabled: {0}, DateRangeChunk: {1}, Duration: {2}, Parallelism: {3}",
                IsEnabled, DateRangeChunk, DailyFundDateRangeName, Parallelism);
        }
    }
}
