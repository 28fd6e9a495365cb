/*
 * Recurs every Period years from the given date; AddYears turns 29 February into 28 February in a
 * non-leap year.
 */
using System;
using Sollavo.Util.Legacy;

namespace Sollavo.Util.Scheduling
{
    public class YearlyFrequencyPattern : FrequencyPattern 
    {
        public YearlyFrequencyPattern()
            : base(ScheduleUnit.Years)
        {
        }

        protected override DateTime getNextDate(DateTime date)
        {
            return date.AddYears(Period);
        }
    }
}
