using System;
using System.Collections;
using System.Collections.Generic;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// Helper class for certain methods when dealing with business dates.
    /// </summary>
    public class BusinessDateHelper
    {
        private bool m_allowWeekends;
        /// <summary>
        /// Read only by isNoDataDate; getValidBusinessDate does not skip these dates.
        /// </summary>
        private ArrayList m_noDataDates = new ArrayList();

        public BusinessDateHelper(bool allowWeekends)
        {
            m_allowWeekends = allowWeekends;
        }

        /// <summary>
        /// List of dates not to use as business days.  Each string can represent a date in the following format
        /// mm/dd/yyyy, or mm/dd which is used for each year.
        /// </summary>
        public ArrayList NoDataDates
        {
            get { return m_noDataDates; }
            set { m_noDataDates = value; }
        }

        /// <summary>
        /// Weekends considered valid business days
        /// </summary>
        public bool AllowWeekends
        {
            get { return m_allowWeekends; }
        }

        /// <summary>
        /// Given an input currentBusinessDate, gets the desired <strong>businessDays</strong> business days away.
        /// </summary>
        /// <param name="currentBusinessDate">The business date to start from</param>
        /// <param name="businessDays">Number of business days to go away from current business date.  If 0 then
        ///     this will just return the current business date, if valid.
        /// </param>
        /// <param name="adjustBackwards">If true, adjust backwards from the starting date instead of forwards</param>
        /// <returns></returns>
        public DateTime getValidBusinessDate(DateTime currentBusinessDate, int businessDays, bool adjustBackwards)
        {
            DateTime newValidBusinessDate = currentBusinessDate;

            if (businessDays == 0)
            {
                while (!isValidBusinessDate(newValidBusinessDate))
                {
                    newValidBusinessDate = newValidBusinessDate.AddDays(adjustBackwards ? -1 : 1);
                }
                return newValidBusinessDate;
            }

            // Negative counts skip the loop and return the start date unchanged; use
            // getOffsetBusinessDate for signed offsets.
            while (businessDays > 0)
            {
                newValidBusinessDate = newValidBusinessDate.AddDays(adjustBackwards ? -1 : 1);
                if (isValidBusinessDate(newValidBusinessDate))
                {
                    businessDays--;
                }
            }

            return newValidBusinessDate;
        }

        /// <summary>
        /// Get the next valid business date from the current business from, including any
        /// negative or postive offset speicfied as some number of days.
        /// </summary>
        /// <param name="currentBusinessDate"></param>
        /// <param name="offsetDays"></param>
        /// <returns></returns>
        public DateTime getOffsetBusinessDate(DateTime currentBusinessDate, int offsetDays)
        {
            DateTime offsetBusinessDateTime = currentBusinessDate;
            if (offsetDays != 0)
            {
                bool adjustBackwards = false;
                if (offsetDays < 0)
                {
                    adjustBackwards = true;
                    offsetDays *= -1;
                }

                offsetBusinessDateTime = getValidBusinessDate(currentBusinessDate, offsetDays, adjustBackwards);
            }

            return offsetBusinessDateTime;
        }

        /// <summary>
        /// Determines is a businessDate is a valid date, i.e. true if not MinValue or MaxValue and not a weekend unless weekends are allowed.
        /// </summary>
        /// <param name="businessDate"></param>
        /// <returns></returns>
        public bool isValidBusinessDate(DateTime businessDate)
        {
            if (businessDate == DateTime.MinValue || businessDate == DateTime.MaxValue)
            {
                return false;
            }
            bool valid = true;
            if (!m_allowWeekends)
            {
                if (businessDate.DayOfWeek == DayOfWeek.Sunday ||
                    businessDate.DayOfWeek == DayOfWeek.Saturday)
                {
                    valid = false;
                }
            }

            return valid;
        }

        /// <summary>
        /// Determines if the date is in the NoDataDates list.
        /// </summary>
        /// <param name="businessDate"></param>
        /// <returns></returns>
        public bool isNoDataDate(DateTime businessDate)
        {
            bool isInvalidDate = false;

            foreach (String noDataDate in m_noDataDates)
            {
                DateTime current = DateTime.MaxValue;
                // Three parts parse with DateTime.Parse under the current culture; two parts are
                // month then day in the year of the tested date.
                String[] dateSplit = noDataDate.Split('/', '-', ' ');
                if (dateSplit.Length == 3)
                {
                    current = DateTime.Parse(noDataDate);
                }
                else if (dateSplit.Length == 2)
                {
                    // A "02/29" entry throws when tested in a non-leap year.
                    current = new DateTime(businessDate.Year, int.Parse(dateSplit[0]), int.Parse(dateSplit[1]));
                }
                else
                {
                    throw new ArgumentException("Bad no date format " + noDataDate);
                }

                // An entry with a time part never matches, since only businessDate is truncated.
                if (current == businessDate.Date)
                {
                    isInvalidDate = true;
                    break;
                }
            }

            return isInvalidDate;
        }

        /// <summary>
        /// Find the quarter the input date is in
        /// </summary>
        /// <param name="date"></param>
        /// <returns>The quarter as a DateRange or null if not found</returns>
        public DateRange findQuarter(DateTime date)
        {
            int year = date.Year;
            List<DateRange> quarters = new List<DateRange>();
            quarters.Add(new DateRange(new DateTime(year, 1, 1), new DateTime(year, 3, 31)));
            quarters.Add(new DateRange(new DateTime(year, 4, 1), new DateTime(year, 6, 30)));
            quarters.Add(new DateRange(new DateTime(year, 7, 1), new DateTime(year, 9, 30)));
            quarters.Add(new DateRange(new DateTime(year, 10, 1), new DateTime(year, 12, 31)));

            foreach (DateRange quarter in quarters)
            {
                if (quarter.Contains(date))
                {
                    return quarter;
                }
            }

            return null;
        }

        /// <summary>
        /// Given any date this will return the date range for the year the input date is
        /// In.
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public DateRange findYear(DateTime date)
        {
            int year = date.Year;
            return new DateRange(new DateTime(year, 1, 1), new DateTime(year, 12, 31));
        }

        /// <summary>
        /// Find the month range the input date is in
        /// </summary>
        /// <param name="date"></param>
        /// <returns></returns>
        public DateRange findCurrentMonth(DateTime date)
        {
            DateTime firstDay = new DateTime(date.Year, date.Month, 1);
            DateTime lastDay = new DateTime(date.Year, date.Month, DateTime.DaysInMonth(date.Year, date.Month));

            return new DateRange(firstDay, lastDay);
        }
    }
}
