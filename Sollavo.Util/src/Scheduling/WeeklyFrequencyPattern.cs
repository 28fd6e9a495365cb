/*
 * Steps through the listed weekdays in list order, and after the last one jumps ahead by Period
 * weeks.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Sollavo.Util.Legacy;

namespace Sollavo.Util.Scheduling
{
    public class WeeklyFrequencyPattern : FrequencyPattern 
    {
        private List<DayOfWeek> m_daysToRun = new List<DayOfWeek>();
        
        public WeeklyFrequencyPattern()
            : base(ScheduleUnit.Weeks)
        {
        }

        public List<DayOfWeek> DaysToRun
        {
            get { return m_daysToRun; }
            set { m_daysToRun = value; }
        }

        protected override DateTime getNextDate(DateTime date)
        {
            DayOfWeek nextDay = m_daysToRun[0];
            Boolean useNextWeek = false;
            int dayIndex = m_daysToRun.IndexOf(date.DayOfWeek);

            // For an unlisted weekday, picks the listed day with the smallest forward offset.
            // Example: from a Wednesday with Monday and Friday listed, the offsets are 5 and 2, so
            // Friday is picked.
            if (dayIndex == -1)
            {
                int bestOffset = 8;
                foreach (DayOfWeek day in m_daysToRun)
                {
                    int offset = ((int)day - (int)date.DayOfWeek + 7) % 7;
                    if (offset < bestOffset)
                    {
                        bestOffset = offset;
                        nextDay = day;
                    }
                }
                useNextWeek = false;
            }
            else if (dayIndex < m_daysToRun.Count - 1)
            {
                nextDay = m_daysToRun[dayIndex + 1];
                useNextWeek = false;
            }
            else
            {
                nextDay = m_daysToRun[0];
                useNextWeek = true;
            }

            DateTime nextDate = date;
            if (useNextWeek)
            {
                // After the last listed day, moves 7 * (Period - 1) + 1 days and then forward to
                // the first listed day. Example: from a Friday with list [Monday, Friday] and
                // Period 2, it moves 8 days to a Saturday, then on to the Monday 10 days after the
                // start.
                nextDate = nextDate.AddDays((7 * (Period - 1)) + 1);
            }

            while (nextDate.DayOfWeek != nextDay)
            {
                nextDate = nextDate.AddDays(1);
            }

            return nextDate;
        }
    }
}
