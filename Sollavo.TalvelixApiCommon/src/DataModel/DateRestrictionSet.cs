using System.Collections.Generic;
using Sollavo.Util.BaseTypes;

namespace Sollavo.TalvelixApiCommon.DataModel
{
    /// <summary>
    /// A DateRestrictionSet is a named collection of DateRestriction objects. 
    /// </summary>
    public class DateRestrictionSet : INamed
    {
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// The restrictions.
        /// </summary>
        public List<DateRestriction> Restrictions
        {
            get;
            set;
        }

        public DateRestrictionSet()
        {
            Restrictions = new List<DateRestriction>();
        }

        /// <summary>
        /// Checks if a particular date is within any of the DateRestriction objects.
        /// </summary>
        /// <param name="latestDate">The date from which the restriction periods are worked out.</param>
        public bool isDatePermitted(System.DateTime date, System.DateTime latestDate)
        {
            // An empty Restrictions list permits no date.
            bool datePermitted = false;
            foreach (DateRestriction restriction in this.Restrictions)
            {
                if (restriction.isDatePermitted(date, latestDate))
                {
                    datePermitted = true;
                    break;
                }
            }
            return datePermitted;
        }

        /// <summary>
        /// Finds the dates that are permitted within a particular date range.
        /// </summary>
        /// <param name="range">The range that is restricted.</param>
        public DateRangeSet getPermittedDates(DateRange range)
        {
            // Union of each restriction's permitted part. Overlapping pieces are added as they
            // are.
            DateRangeSet set = new DateRangeSet();
            foreach (DateRestriction restriction in this.Restrictions)
            {
                set.AddRange(restriction.getPermittedDates(range));
            }
            return set;
        }
    }
}
