/*
 * Describes a selectable historical date, such as the latest date or the last month, quarter or
 * year end, and turns it into a concrete end date. Identifier and DisplayName fall back to each
 * other. SetEndDate matches Identifier against the fixed names to compute EndDate from the latest
 * data date, rolling weekend results back to Friday. EndDate is not serialized, so it holds
 * DateTime.MaxValue until SetEndDate runs.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Configuration
{
    public class HistoricalDateOption
    {
        public HistoricalDateOption() { }

        [XmlElement(ElementName = "Identifier")]
        public String Identifier
        {
            get
            {
                // m_identifier starts as LATEST_DATE, so this fallback only applies after
                // Identifier has been assigned null.
                if(m_identifier==null)
                    return m_displayName;
                return m_identifier;
            }

            set
            {
                m_identifier = value;
            }
        }

        [XmlElement(ElementName = "DisplayName")]
        public String DisplayName
        {
            get
            {
                if (m_displayName == null)
                    return m_identifier;
                return m_displayName;
            }

            set
            {
                m_displayName = value;
            }
        }



        [XmlElement("IsDefault")]
        public Boolean IsDefault
        {
            get { return m_isDefault; }
            set { m_isDefault = value; }
        }

        [XmlIgnore]
        public DateTime EndDate
        {
            get
            {
                return m_endDate;
            }
        } 

        private String m_displayName;
        private Boolean m_isDefault = false;
        private String m_identifier = LATEST_DATE;
        private DateTime m_endDate = DateTime.MaxValue;
        private const String LATEST_DATE = "Latest Date";
        private const String LAST_MONTH_END = "Last Month End";
        private const String LAST_QUARTER_END = "Last Quarter End";
        private const String LAST_YEAR_END = "Last Year End";

        public void SetEndDate(DateTime latestDataDate)
        {
            switch (this.Identifier)
            { 
                case LAST_MONTH_END:
                    // The day before the first of the latest date's month is the previous month's
                    // last day, which is then moved off a weekend.
                    m_endDate = getBusinessDate(new DateTime(latestDataDate.Year,latestDataDate.Month,1).AddDays(-1));
                    break;
                case LAST_QUARTER_END:
                    // A May date gives start month 4 and so the last day of March. A January date
                    // gives start month 1 and so December 31 of the prior year.
                    m_endDate = getBusinessDate(new DateTime(latestDataDate.Year, this.findLastQuarterStartMonth(latestDataDate.Month), 1).AddDays(-1));
                    break;
                case LAST_YEAR_END:
                    m_endDate = getBusinessDate(new DateTime(latestDataDate.Year,1,1).AddDays(-1));
                    break;
                default:
                    // Covers LATEST_DATE and any unmatched identifier, exactly as cased. The date
                    // is used as given, with no weekend adjustment.
                    m_endDate = latestDataDate;
                    break;               
            }
        }

        private int findLastQuarterStartMonth(int currentMonth)
        {
            // Months 1-3 divide to at most 1.0, months 4-6 to at most 2.0 and months 7-9 to at
            // most 3.0. Months 10-12 keep the default of 10.
            double quarterMonth = (double)currentMonth / 3;
            int startMonth = 10;
            if (quarterMonth <= 1.0) { startMonth = 1; }
            else if (quarterMonth <= 2.0) { startMonth = 4; }
            else if (quarterMonth <= 3.0) { startMonth = 7; }
            return startMonth;
        }

        private DateTime getBusinessDate(DateTime businessDate)
        {
            if (businessDate.DayOfWeek == DayOfWeek.Sunday)
            {
                businessDate = businessDate.AddDays(-2);
            }
            else if (businessDate.DayOfWeek == DayOfWeek.Saturday)
            {
                businessDate = businessDate.AddDays(-1);
            }
            return businessDate;
        }
    }
}
