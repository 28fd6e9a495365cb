/*
 * Base for recurrence rules that step a date forward: subclasses supply getNextDate, and getDates
 * collects every step that falls inside a range.
 */
using System;
using System.Collections.Generic;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Scheduling
{
    public abstract class FrequencyPattern
    {
        protected ScheduleUnit m_unit;
        private int m_period;

        protected abstract DateTime getNextDate(DateTime date);

        protected FrequencyPattern(ScheduleUnit unit)
        {
            m_unit = unit;
        }

        public int Period
        {
            get { return m_period; }
            set { m_period = value; }
        }

        public ScheduleUnit Unit
        {
            get { return m_unit; }
            set { m_unit = value; }
        }

        public List<DateTime> getDates(DateRange range)
        {
            List<DateTime> dates = new List<DateTime>();
            // Starting from the day before From lets a date on From itself be the first result.
            // The loop stops once a step passes To or fails to move forward, which ends a daily
            // pattern with Period 0 after one date.
            for (DateTime date = getNextDate(range.From.AddDays(-1)); date <= range.To; )
            {
                dates.Add(date);
                DateTime next = getNextDate(date);
                if (next <= date)
                    break;
                date = next;
            }
            return dates;
        }
    }
}
