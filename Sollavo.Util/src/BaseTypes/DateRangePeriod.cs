/*
 * Describes a named length of time, counted in days, weeks, months, quarters, years or business
 * days, and turns it into a concrete DateRange that ends or starts at a given date. Every instance
 * built is registered in one static list. The static constructor fills that list with a fixed set
 * of named periods. Parse finds a period case-insensitively by name or by span, and creates and
 * registers a new one for an unseen "amount unit" string. The nested TimeSpan struct holds the
 * amount and unit, and it hides System.TimeSpan inside this class. addTimeSpan applies it to a
 * date, passing business days to a BusinessDateHelper.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// Summary description for DateRangePeriod.
    /// CHART useful date range periods.
    /// </summary>
    [Serializable]
    public class DateRangePeriod
    {
        #region Date Range Strings

        /// <summary>
        /// These names are also registry keys, and the constructor rejects a name already present,
        /// ignoring case.
        /// </summary>
        public const string ONE_DAY = "One Day";
        public const string TWO_DAYS = "Two Days";
        public const string ONE_WEEK = "One Week";
        public const string TWO_WEEKS = "Two Weeks";
        public const string THREE_WEEKS = "Three Weeks";
        public const string ONE_MONTH = "One Month";
        public const string THREE_MONTHS = "Three Months";
        public const string ONE_QUARTER = "One Quarter";
        public const string SIX_MONTHS = "Six Months";
        public const string ONE_YEAR = "One Year";
        public const string FIFTEEN_MONTHS = "Fifteen Months";
        public const string EIGHTEEN_MONTHS = "Eighteen Months";
        public const string TWO_YEARS = "Two Years";
        public const string THREE_YEARS = "Three Years";
        public const string FOUR_YEARS = "Four Years";
        public const string FIVE_YEARS = "Five Years";
        public const string TEN_YEARS = "Ten Years";
        public const string THIRTY_BUSINESS_DAYS = "Thirty BusinessDays";

        #endregion Date Range Strings

        #region Date Range Periods

        /// <summary>
        /// The registry, in creation order; findByName and Parse(TimeSpan) search it, and every
        /// constructor adds to it.
        /// </summary>
        [NonSerialized]
        private static ArrayList s_chartPeriods =  new ArrayList();

        /// <summary>
        /// These are null until InitialiseDateRangePeriods assigns them, which the static
        /// constructor does before any static member is used.
        /// </summary>
        public static DateRangePeriod OneDay = null;
        public static DateRangePeriod TwoDays = null;
        public static DateRangePeriod OneWeek = null;
        public static DateRangePeriod TwoWeeks = null;
        public static DateRangePeriod ThreeWeeks = null;
        public static DateRangePeriod OneMonth = null;
        public static DateRangePeriod ThreeMonths = null;
        public static DateRangePeriod OneQuarter = null;
        public static DateRangePeriod SixMonths = null;
        public static DateRangePeriod FifteenMonths = null;
        public static DateRangePeriod EighteenMonths = null;
        public static DateRangePeriod OneYear = null;
        public static DateRangePeriod TwoYears = null;
        public static DateRangePeriod ThreeYears = null;
        public static DateRangePeriod FourYears = null;
        public static DateRangePeriod FiveYears = null;
        public static DateRangePeriod TenYears = null;
        public static DateRangePeriod ThirtyBusinessDays = null;
        public static DateRangePeriod All = null;

        #endregion Date Range Periods

        #region Fields

        private string m_name;
        private TimeSpan m_timeSpan;

        #endregion Fields

        #region Constructors

        /// <summary>
        /// Static field initialisers, including the null assignments to these fields and to
        /// s_businessDateHelper, run in text order before this body. The body's assignments are
        /// therefore not overwritten.
        /// </summary>
        static DateRangePeriod()
        {
            InitialiseDateRangePeriods();
        }

        /// <summary>
        /// The name comes from the span's text, so amount 3 in Days is named "3 Days".
        /// </summary>
        private DateRangePeriod(TimeSpan timeSpan) : this(timeSpan.ToString(), timeSpan)
        {
        }

        /// <summary>
        /// Set to today at construction, and read only through the To property. The range methods
        /// take their own dates, and the DateRange property uses DateTime.Today instead.
        /// </summary>
        private DateTime m_toDate = DateTime.MinValue;

        private DateRangePeriod(string name, TimeSpan timeSpan)
        {
            m_name = name;
            m_timeSpan = timeSpan;
            m_toDate = DateTime.Today;

            // The duplicate check runs before registration, so a rejected instance never enters
            // the registry.
            if (findByName(name) != null)
            {
                throw new ArgumentException(string.Format("DateRangePeriod name {0} already exists!", name));
            }

            lock (s_chartPeriods)
            {
                s_chartPeriods.Add(this);
            }
        }

        #endregion Constructors

        #region Public interface

        public static void InitialiseDateRangePeriods()
        {
            // Clearing first lets this run again: without it, the first constructor below would
            // find its name already registered and throw. Periods that Parse created earlier also
            // leave the registry.
            s_chartPeriods.Clear();
            // The helper is created before any period, because addTimeSpan needs it for
            // business-day spans.
            s_businessDateHelper = new BusinessDateHelper(false);

            OneDay = new DateRangePeriod(ONE_DAY, new TimeSpan(1, Quantum.Days));
            TwoDays = new DateRangePeriod(TWO_DAYS, new TimeSpan(2, Quantum.Days));
            OneWeek = new DateRangePeriod(ONE_WEEK, new TimeSpan(1, Quantum.Weeks));
            TwoWeeks = new DateRangePeriod(TWO_WEEKS, new TimeSpan(2, Quantum.Weeks));
            ThreeWeeks = new DateRangePeriod(THREE_WEEKS, new TimeSpan(3, Quantum.Weeks));
            OneMonth = new DateRangePeriod(ONE_MONTH, new TimeSpan(1, Quantum.Months));
            ThreeMonths = new DateRangePeriod(THREE_MONTHS, new TimeSpan(3, Quantum.Months));
            OneQuarter = new DateRangePeriod(ONE_QUARTER, new TimeSpan(1, Quantum.Quarter));
            SixMonths = new DateRangePeriod(SIX_MONTHS, new TimeSpan(6, Quantum.Months));
            OneYear = new DateRangePeriod(ONE_YEAR, new TimeSpan(1, Quantum.Years));
            FifteenMonths = new DateRangePeriod(FIFTEEN_MONTHS, new TimeSpan(15, Quantum.Months));
            EighteenMonths = new DateRangePeriod(EIGHTEEN_MONTHS, new TimeSpan(18, Quantum.Months));
            TwoYears = new DateRangePeriod(TWO_YEARS, new TimeSpan(2, Quantum.Years));
            ThreeYears = new DateRangePeriod(THREE_YEARS, new TimeSpan(3, Quantum.Years));
            FiveYears = new DateRangePeriod(FIVE_YEARS, new TimeSpan(5, Quantum.Years));
            FourYears = new DateRangePeriod(FOUR_YEARS, new TimeSpan(4, Quantum.Years));
            TenYears = new DateRangePeriod(TEN_YEARS, new TimeSpan(10, Quantum.Years));
            ThirtyBusinessDays = new DateRangePeriod(THIRTY_BUSINESS_DAYS, new TimeSpan(30, Quantum.BusinessDays));
        }

        public string Name
        {
            get
            {
                return m_name;
            }
        }
        public DateTime To
        {
            get
            {
                return m_toDate;
            }
            set
            {
                m_toDate = value;
            }
        }
        /// <summary>
        /// Rebuilt on every read, ending at the current day, so its value changes from one day to
        /// the next.
        /// </summary>
        public DateRange DateRange
        {
            get
            {
                return getToDateRange(DateTime.Today);
            }
        }
        public TimeSpan Span
        {
            get
            {
                return m_timeSpan;
            }
        }
        public DateRange getToDateRange(DateTime toDate)
        {
            return getToDateRange(toDate, true);
        }

        /// <summary>
        /// The start is toDate minus the span, moved one day later when fromDateInclusive is false.
        /// OneWeek ending on day 10 gives day 3–10, eight inclusive days, or day 4–10 when
        /// exclusive. A negative amount puts the start after toDate, and the DateRange constructor
        /// then throws.
        /// </summary>
        public DateRange getToDateRange(DateTime toDate, bool fromDateInclusive)
        {
            DateTime fromDate = addTimeSpan(toDate, m_timeSpan, true);
            if (!fromDateInclusive)
            {
                fromDate = fromDate.AddDays(1);
            }
            return new DateRange(fromDate, toDate);
        }

        public DateRange getFromDateRange(DateTime fromDate)
        {
            DateTime toDate = addTimeSpan(fromDate, m_timeSpan, false);
            // Pulling the end back a day makes the range hold exactly the span's days: OneWeek
            // from day 3 gives day 3–9.
            toDate = toDate.AddDays(-1);
            return new DateRange(fromDate, toDate);
        }

        /// <summary>
        /// Returns the number of days in this DateRangePeriod starting from the fromDate supplied.
        /// The result will be a positive number if the startingDate is < the end of the DateRangePeriod
        /// and negative if the startingDate is > the end of the DateRangePeriod.
        /// </summary>
        /// <param name="fromDate"></param>
        public int getDaysFrom(DateTime fromDate)
        {
            DateTime toDate = addTimeSpan(fromDate, m_timeSpan, false);
            // OneWeek gives 7. OneMonth gives the length of the month being crossed, for example
            // 30 from the 1st of a 30-day month.
            return (toDate - fromDate).Days;
        }

        /// <summary>
        /// Returns the number of days in this DateRangePeriod up until the toDate supplied.
        /// The result will be a positive number if the toDate is > the start of the DateRangePeriod
        /// and negative if the toDate is < the start of the DateRangePeriod.
        /// </summary>
        /// <param name="toDate"></param>
        public int getDaysTo(DateTime toDate)
        {
            DateTime fromDate = addTimeSpan(toDate, m_timeSpan, true);
            // Counts backwards from toDate, so for month-based spans the result depends on the
            // length of the preceding month.
            return (toDate - fromDate).Days;
        }

        public override string ToString()
        {
            return m_name;
        }

        public static ICollection DateRangePeriods
        {
            get
            {
                // Returns the live list, not a copy, so periods that Parse adds later show up
                // here.
                return s_chartPeriods;
            }
        }

        public static DateRangePeriod FindByName(string name)
        {
            // Goes through Parse, so a well-formed unknown text such as "4 Days" creates and
            // registers a period instead of returning null. Null or empty input returns null.
            return Parse(name);
        }

        private static DateRangePeriod findByName(string name)
        {
            // Matching lowercases both names with the current culture and returns the first match
            // in registry order.
            string lowerName = name.ToLower();
            for (int i = 0; i < s_chartPeriods.Count; i++)
            {
                if (((DateRangePeriod)s_chartPeriods[i]).Name.ToLower() == lowerName)
                {
                    return (DateRangePeriod)s_chartPeriods[i];
                }
            }
            return null;
        }

        public static DateRangePeriod Parse(string period)
        {
            // convert a CHART "x days/months/weeks/years" string into a useful DateRangePeriod
            // or find an existing one.
            DateRangePeriod ret = null;
            // Null or empty input returns null without throwing.
            if (!string.IsNullOrEmpty(period))
            {
                period = period.Trim();
                // check for an exact match first:
                ret = findByName(period);
                if (ret == null)
                {
                    try
                    {
                        // Runs of spaces collapse, so the text must be exactly a number followed
                        // by a unit word.
                        string[] tokens = period.Split(new char[] {' '}, StringSplitOptions.RemoveEmptyEntries);
                        if (tokens.Length == 2)
                        {
                            int amount = int.Parse(tokens[0]);
                            string quantumstr = tokens[1];
                            // "1 day" becomes amount 1 in Days and finds OneDay through the span
                            // search. "7 days" does not equal OneWeek's 1 in Weeks, so it creates
                            // and registers "7 Days".
                            TimeSpan ts = new TimeSpan(amount, quantumstr);
                            ret = Parse(ts);
                            if (ret == null)
                            {
                                ret = new DateRangePeriod(ts);
                            }
                        }
                        else
                        {
                            throw new ArgumentException("Invalid number of tokens " + tokens.Length);
                        }
                    }
                    catch (Exception ex)
                    {
                        // Every failure is wrapped here, including int.Parse's FormatException and
                        // the count error above.
                        throw new ArgumentException("Unable to parse date range period " + period, ex);
                    }
                }
            }
            return ret;
        }

        /// <summary>
        /// Find this period or create a new one. Overload supplied for perfomance since building ToString() is expensive.
        /// </summary>
        /// <param name="ts"></param>
        /// <returns></returns>
        public static DateRangePeriod Parse(TimeSpan ts)
        {
            // A linear scan returns the first period whose amount and unit both match; 3 Months
            // finds ThreeMonths, while 1 Quarter finds OneQuarter.
            for (int i = 0; i < s_chartPeriods.Count; i++)
            {
                DateRangePeriod drp = (DateRangePeriod) s_chartPeriods[i];
                if (drp.Span.Equals(ts))
                {
                    return drp;
                }
            }
            return new DateRangePeriod(ts);
        }

        [Serializable()]
        public enum Quantum
        {
            Days,
            Weeks,
            Months,
            Quarter,
            Years,
            BusinessDays
        }

        [Serializable()]
        public struct TimeSpan
        {
            // days, weeks, months or years
            private int amount;
            private Quantum quantum;

            public TimeSpan(int amount) : this(amount, Quantum.Days)
            {
            }

            public TimeSpan(Quantum quantum) : this(1, quantum)
            {
            }

            public TimeSpan(int _amount, Quantum _quantum)
            {
                amount = _amount;
                quantum = _quantum;
            }

            /// <summary>
            /// Only the first letter of the upper-cased word is read, so "w", "Weeks" and "wk" all
            /// mean weeks. Any unknown letter falls back to Days. An empty string would fail on the
            /// index, but Parse never passes one, because it removes empty entries.
            /// </summary>
            public TimeSpan(int _amount, string _quantum)
            {
                amount = _amount;
                _quantum = _quantum.ToUpper();
                switch (_quantum[0])
                {
                    case 'D':
                        quantum = Quantum.Days;
                        break;
                    case 'W':
                        quantum = Quantum.Weeks;
                        break;
                    case 'M':
                        quantum = Quantum.Months;
                        break;
                    case 'Q':
                        quantum = Quantum.Quarter;
                        break;
                    case 'Y':
                        quantum = Quantum.Years;
                        break;
                    case 'B':
                        quantum = Quantum.BusinessDays;
                        break;
                    default:
                        quantum = Quantum.Days;
                        break;
                }
            }

            public int Amount
            {
                get
                {
                    return amount;
                }
            }
            public Quantum Quantum
            {
                get
                {
                    return quantum;
                }
            }

            public static TimeSpan operator *(TimeSpan timespan, int multiple)
            {
                // Delegates to the int-first overload: amount 2 in Weeks times 3 gives 6 in Weeks.
                return (multiple * timespan);
            }

            public static TimeSpan operator *(int multiple, TimeSpan timeSpan)
            {
                return new TimeSpan(timeSpan.amount * multiple, timeSpan.quantum);
            }

            public override bool Equals(object obj)
            {
                // The direct cast means a non-TimeSpan argument throws InvalidCastException and a
                // null throws NullReferenceException. Two spans are equal only when amount and
                // unit both match, so 7 Days differs from 1 Weeks.
                TimeSpan ts = (TimeSpan) obj;
                return (quantum == ts.quantum && amount == ts.amount);
            }

            public override int GetHashCode()
            {
                // The unit's ordinal plus the amount: 1 in Weeks gives 1 + 1 = 2, the same as 2 in
                // Days.
                return (int) quantum + amount;
            }

            public override string ToString()
            {
                // Produces text such as "15 Months", which unnamed periods use as their name.
                return (Amount.ToString() + ' ' + this.Quantum.ToString());
            }

            public static TimeSpan DAY = new TimeSpan(1, Quantum.Days);
            public static TimeSpan WEEK = new TimeSpan(1, Quantum.Weeks);
            public static TimeSpan MONTH = new TimeSpan(1, Quantum.Months);
            /// <summary>
            /// QUARTER and YEAR are stored as 3 and 12 Months, so they do not equal 1 Quarter or 1
            /// Years, and Parse(YEAR) does not return OneYear.
            /// </summary>
            public static TimeSpan QUARTER = new TimeSpan(3, Quantum.Months);
            public static TimeSpan YEAR = new TimeSpan(12, Quantum.Months);
        }

        /// <summary>
        /// Assigned by InitialiseDateRangePeriods; its null initialiser runs first, as noted at the
        /// static constructor.
        /// </summary>
        private static BusinessDateHelper s_businessDateHelper = null;

        /// <summary>
        /// Calculates the resulting date of the supplied date plus or minus the current
        /// timespan.
        /// </summary>
        /// <param name="dateTime"></param>
        /// <param name="timeSpan"></param>
        /// <param name="negate"></param>
        /// <returns></returns>
        private DateTime addTimeSpan(DateTime dateTime, TimeSpan timeSpan, bool negate)
        {
            // negate flips the amount's sign before the unit is applied. Weeks become 7 days each,
            // quarters 3 months and years 12 months. AddMonths clamps to the last valid day, so
            // one month back from the 31st of a month after a 30-day month lands on the 30th. A
            // result outside the DateTime range throws.
            switch (timeSpan.Quantum)
            {
                case Quantum.Days:
                    return
                        dateTime.AddDays((negate ? (-timeSpan.Amount) : (timeSpan.Amount)));
                case Quantum.Weeks:
                    return
                        dateTime.AddDays((negate ? (-timeSpan.Amount) : (timeSpan.Amount)) * 7);
                case Quantum.Months:
                    return
                        dateTime.AddMonths((negate ? (-timeSpan.Amount) : (timeSpan.Amount)));
                case Quantum.Quarter:
                    return
                        dateTime.AddMonths((negate ? (-timeSpan.Amount) : (timeSpan.Amount)) * 3);
                case Quantum.Years:
                    return
                        dateTime.AddMonths((negate ? (-timeSpan.Amount) : (timeSpan.Amount)) * 12);
                case Quantum.BusinessDays:
                    // The helper gets the unsigned amount and the negate flag, not a signed
                    // amount.
                    return s_businessDateHelper.getValidBusinessDate(dateTime, timeSpan.Amount, negate);
                default:
                    return dateTime;
            }
        }

        #endregion Public interface

        #region Object Overrides

        /// <summary>
        /// Two periods are equal when their ranges ending today start on the same day. OneWeek
        /// therefore equals a registered "7 Days" period even though their spans differ.
        /// </summary>
        public override bool Equals(Object obj)
        {
            DateRangePeriod drp = obj as DateRangePeriod;
            if (drp != null)
            {
                if (!this.DateRange.From.Equals(drp.DateRange.From))
                {
                    return false;
                }
                return this.DateRange.To.Equals(drp.DateRange.To);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // Consistent with Equals, but built from today's range, so the value changes from one
            // day to the next.
            return this.DateRange.GetHashCode();
        }

        #endregion Object Overrides
    }
}
