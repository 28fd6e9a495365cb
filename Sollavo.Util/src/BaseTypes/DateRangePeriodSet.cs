using System.Collections.Generic;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// A list of DateRangePeriods.
    /// </summary>
    public class DateRangePeriodSet : List<DateRangePeriod>
    {
        /// <summary>
        /// A typed list of DateRangePeriod with no behaviour of its own.
        /// </summary>
        public DateRangePeriodSet()
        {
        }
    }
}
