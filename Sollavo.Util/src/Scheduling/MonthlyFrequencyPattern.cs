using System;
using Sollavo.Util.Legacy;

namespace Sollavo.Util.Scheduling
{
    public class MonthlyFrequencyPattern : FrequencyPattern
    {
        private WeekIdentifier m_week;
        private int m_dayToRun = 1;
        private bool m_useNumberedDay = true;
        private DayOfWeek m_dayOfWeek = DayOfWeek.Monday;

        public MonthlyFrequencyPattern()
            : base(ScheduleUnit.Months)
        {
        }

        public bool UseNumberedDay
        {
            get { return m_useNumberedDay; }
            set { m_useNumberedDay = value; }
        }

        public int DayToRun
        {
            get { return m_dayToRun; }
            set { m_dayToRun = value; }
        }

        public WeekIdentifier Week
        {
            get { return m_week; }
            set { m_week = value; }
        }

        public DayOfWeek DayOfWeek
        {
            get { return m_dayOfWeek; }
            set { m_dayOfWeek = value; }
        }

        /// <summary>
        /// Moves Period months ahead and then shifts to day DayToRun of that month, or to its
        /// Week-th DayOfWeek. Example: from 15 March with Period 1 and DayToRun 5, the result is
        /// 5 April.
        /// </summary>
        protected override DateTime getNextDate(DateTime date)
        {
            DateTime next = date.AddMonths(Period);
            if (UseNumberedDay)
            {
                next = next.AddDays(Math.Min(DayToRun, DateTime.DaysInMonth(next.Year, next.Month)) - next.Day);
            }
            else
            {
                // From the month's first day to its first DayOfWeek, then whole weeks; Last steps
                // back a week when a fifth one would fall in the next month.
                int month = next.Month;
                next = next.AddDays(1 - next.Day);
                while (next.DayOfWeek != DayOfWeek)
                {
                    next = next.AddDays(1);
                }
                next = next.AddDays(7 * (Week == WeekIdentifier.Last ? 4 : (int)Week));
                if (next.Month != month)
                {
                    next = next.AddDays(-7);
                }
            }
            return next;
        }
    }
}
