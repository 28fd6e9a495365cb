/*
 * Computes one permitted date range relative to a latest date. The end is either a named period
 * end moved back off weekends, or a date taken from an offset period's range for the latest date.
 * The start is taken from the duration period's range ending at that end. The range is cached
 * against the latest date it was built for, so repeated checks with the same latest date reuse it.
 * The XML elements carry the settings as names, which are resolved when set.
 */
using System;
using System.Xml.Serialization;
using Sollavo.Util.BaseTypes;

namespace Sollavo.TalvelixApiCommon.DataModel
{
    /// <summary>
    /// A list of DateRestriction objects defines a DateRestrictionSet.
    /// Each DateRestriction object defines a period of dates, ending at a named date or at an offset from the latest date.
    /// </summary>
    public class DateRestriction
    {
        /// <summary>
        /// NONE means no named end; getRange then uses the offset period or the latest date itself.
        /// </summary>
        private enum NamedDate { NONE, LAST_MONTH_END, LAST_QUARTER_END, LAST_YEAR_END };

        /// <summary>
        /// Starts at MaxValue so the first check with an ordinary date differs and builds the
        /// range.
        /// </summary>
        private DateTime m_latestDate = DateTime.MaxValue;
        private DateRangePeriod m_endDateOffsetPeriod, m_duration;
        private NamedDate m_namedEndDate;
        /// <summary>
        /// Range built for m_latestDate; setting a property does not clear it, so it is rebuilt
        /// only when a different latest date arrives.
        /// </summary>
        private DateRange m_dateRange; 

        [XmlElement("EndDateOffset")]
        public string EndDateOffsetName
        {
          get { return m_endDateOffsetPeriod != null ? m_endDateOffsetPeriod.Name : null; }
          set { m_endDateOffsetPeriod = (value == null) ? null : DateRangePeriod.FindByName(value); }
        }

        [XmlElement("Duration")]
        public string DurationName
        {
          get { return m_duration != null ? m_duration.Name : null; }
          set { m_duration = (value == null) ? null : DateRangePeriod.FindByName(value); }
        }

        [XmlElement("NamedEndDate")]
        public string NamedDateName
        {
            get { return m_namedEndDate != NamedDate.NONE ? m_namedEndDate.ToString() : null; }
            // Enum.Parse here is case-sensitive and throws for any name outside NamedDate.
            set { m_namedEndDate = (value == null) ? NamedDate.NONE : (NamedDate)Enum.Parse(typeof(NamedDate), value); }
        }
        /// <summary>
        /// Each named date is the day before the first day of the current month, quarter or year,
        /// moved back off weekends. For example, latestDate in month 8 gives quarter start month 7,
        /// so the end is the last day of month 6. Any other value returns latestDate unchanged.
        /// </summary>
        private DateTime getNamedDate(NamedDate namedDate, DateTime latestDate)
        {
            DateTime date = latestDate;
            switch (namedDate)
            {
                case NamedDate.LAST_MONTH_END:
                    date = getBusinessDate(new DateTime(latestDate.Year, latestDate.Month, 1).AddDays(-1));
                    break;
                case NamedDate.LAST_QUARTER_END:
                    date = getBusinessDate(new DateTime(latestDate.Year, findLastQuarterStartMonth(latestDate.Month), 1).AddDays(-1));
                    break;
                case NamedDate.LAST_YEAR_END:
                    date = getBusinessDate(new DateTime(latestDate.Year, 1, 1).AddDays(-1));
                    break;
            }
            return date;
        }
        private DateTime getBusinessDate(DateTime businessDate)
        {
            // Sunday moves back two days and Saturday one, so weekend dates land on the preceding
            // Friday.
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
        private int findLastQuarterStartMonth(int currentMonth)
        {
            // Returns the first month of the quarter containing currentMonth. Month 3 gives 1.0
            // and so 1, month 4 gives about 1.33 and so 4, and months 10 to 12 fall through to the
            // default 10.
            double quarter = (currentMonth / 3.0);
            int lastQuarterStartMonth = 10;   //October
            if (quarter <= 1.0)    //January - March
            {
                lastQuarterStartMonth = 1;  //January
            }
            else if (quarter <= 2.0)    //April - June
            {
                lastQuarterStartMonth = 4;  //April
            }
            else if (quarter <= 3.0)    //July - September
            {
                lastQuarterStartMonth = 7;  //July
            }
            return lastQuarterStartMonth;
        }
        private DateRange getRange(DateTime latestDate)
        {
            DateTime endDate = latestDate;
            // A named end date takes precedence over any offset period.
            if (m_namedEndDate == NamedDate.NONE)
            {
                if (m_endDateOffsetPeriod != null)
                {
                    endDate = m_endDateOffsetPeriod.getToDateRange(latestDate, true).From;
                }
            }
            else
            {
                endDate = getNamedDate(m_namedEndDate, latestDate);
            }
            // With no duration the range is a single day, from endDate to endDate.
            DateTime startDate = endDate;
            if (m_duration != null)
            {
                // Only the start is moved off weekends here; an offset-derived end is used as
                // returned.
                startDate = getBusinessDate(m_duration.getToDateRange(endDate, false).From);
            }
            return new DateRange(startDate, endDate);
        }
        private void checkLatestDate(DateTime latestDate)
        {
            // Recomputes only when the latest date changes, keeping the cached range for repeated
            // calls.
            if (!m_latestDate.Equals(latestDate))
            {
                m_latestDate = latestDate;
                m_dateRange = this.getRange(m_latestDate);
            }
        }
        public Boolean isDatePermitted(DateTime date, DateTime latestDate)
        {
            checkLatestDate(latestDate);
            return m_dateRange.Contains(date);
        }
        public DateRangeSet getPermittedDates(DateRange range)
        {
            // Uses the end of the requested range as the latest date for the calculation.
            checkLatestDate(range.To);
            DateRangeSet set = new DateRangeSet();
            // No overlap yields an empty set.
            DateRange common = DateRange.Intersection(range, m_dateRange);
            if (common != null)
            {
                set.Add(common, true);
            }
            return set;
        }
    }
}
