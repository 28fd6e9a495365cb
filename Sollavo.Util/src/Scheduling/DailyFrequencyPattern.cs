using System;

namespace Sollavo.Util.Scheduling
{
    public class DailyFrequencyPattern : FrequencyPattern
    {
        private bool m_businessDaysOnly = true;
        public DailyFrequencyPattern()
            : base(ScheduleUnit.Days)
        {
            Period = 0;
        }

        public bool BusinessDaysOnly
        {
            get { return m_businessDaysOnly; }
            set { m_businessDaysOnly = value;}
        }

        /// <summary>
        /// Steps forward Period days at a time. When BusinessDaysOnly is set, a step that lands on
        /// a weekend is followed by further whole steps until it reaches a weekday; when Period is a
        /// multiple of 7, single days are stepped instead. With Period 0, weekends are not skipped.
        /// </summary>
        protected override DateTime getNextDate(DateTime date)
        {
            DateTime next = date.AddDays(Period);

            if (BusinessDaysOnly && Period > 0)
            {
                while (next.DayOfWeek == DayOfWeek.Saturday || next.DayOfWeek == DayOfWeek.Sunday)
                {
                    next = next.AddDays(Period % 7 == 0 ? 1 : Period);
                }
            }
            return next;
        }
    }
}
