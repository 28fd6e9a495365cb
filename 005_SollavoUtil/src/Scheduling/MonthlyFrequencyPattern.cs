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
        /// Moves Period months ahead and then shifts to day DayToRun of that month. Example: from
        /// 15 March with Period 1 and DayToRun 5, the result is 5 April.
        /// </summary>
        protected override DateTime getNextDate(DateTime date)
        {
            DateTime next = date.AddMonths(Period);
            if (UseNumberedDay)
            {
                next = next.AddDays(DayToRun - next.Day);
            }
            else
            {
                throw new Exception("Not implemented yet");
            }
            return next;
        }
    }
}
