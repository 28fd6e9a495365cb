/*
 * A length of time given as a count of days, weeks, months or years, used to build a DateRange
 * that starts or ends at a given date.
 */
using System;
using System.Xml.Serialization;
using Sollavo.Util.BaseTypes;
using Sollavo.Util.Legacy;

namespace Sollavo.Util.Scheduling
{
    public class ScheduleSpan
    {
        ScheduleUnit m_unit;
        int m_count = 1;

        public ScheduleSpan()
        {
        }

        public int Count
        {
            get
            {
                return m_count;
            }
            set
            {
                m_count = value;
            }
        }

        public ScheduleUnit Unit
        {
            get
            {
                return m_unit;
            }
            set
            {
                m_unit = value;
            }
        }

        [XmlIgnore]
        public Boolean IsSet
        {
            get
            {
                // Count holding int.MaxValue marks the span as unset; the default count of 1
                // counts as set.
                return m_count != int.MaxValue;
            }
        }

        /// <summary>
        /// Going backwards negates the count. Example: 2 Months backwards from 31 March gives 31
        /// January, while 1 Month backwards gives the last day of February, because AddMonths
        /// clamps to the month's length. A Unit outside the four cases returns the date unchanged.
        /// </summary>
        private System.DateTime getDate(DateTime date, Boolean backwards)
        {
            int count = Count;
            DateTime retDate = date;
            
            if (backwards)
            {
                count = 0 - count;
            }

            switch (Unit)
            {
                case (ScheduleUnit.Days):
                    retDate = date.AddDays(count);
                    break;
                case (ScheduleUnit.Weeks):
                    retDate = date.AddDays(count * 7);
                    break;
                case (ScheduleUnit.Months):
                    retDate = date.AddMonths(count);
                    break;
                case (ScheduleUnit.Years):
                    retDate = date.AddYears(count);
                    break;
            }
            return retDate;
        }

        public DateRange getRangeFromStart(DateTime start)
        {
            return new DateRange(start, getDate(start, false));
        }

        public DateRange getRangeFromEnd(DateTime end)
        {
            return new DateRange(getDate(end, true), end);
        }
    }
}
