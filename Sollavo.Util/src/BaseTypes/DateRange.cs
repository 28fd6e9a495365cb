/*
 * Models a span between two DateTime endpoints that are both inclusive, with From never after To,
 * since every constructor, setter and ExpandTo keeps that order. The class answers containment,
 * overlap and adjacency queries, counts days and weekdays, and builds new ranges by intersection,
 * union, subtraction or splitting. Instances can be changed in place through the setters and
 * ExpandTo. NullRange serves as an "empty" marker. Split, operator - and DateRangeSet compare
 * results against NullRange by reference, because no == operator is overloaded. Intersection
 * reports no overlap with null, and Split reports it with DateRangePair.Null.
 */
#region Using Directives

using System;
using System.Collections;
using System.Collections.Generic;

#endregion Using Directives

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// Summary description for DateRange.
    /// </summary>
    [Serializable]
    public sealed class DateRange : ICloneable, IFormattable, IComparer<DateRange>, IComparable<DateRange>
    {
        #region Fields

        //Make a static NullRange
        [NonSerialized]
        public static readonly DateRange NullRange = new DateRange();

        /// <summary>
        /// Covers every value DateTime can hold.
        /// </summary>
        public static readonly DateRange MaxRange = new DateRange(DateTime.MinValue, DateTime.MaxValue);
        /// <summary>
        /// A single instant at DateTime.MinValue, which counts as one day in Days.
        /// </summary>
        public static readonly DateRange MinRange = new DateRange(DateTime.MinValue, DateTime.MinValue);

        /// <summary>
        /// Both endpoints default to MaxValue, so NullRange is a single instant at
        /// DateTime.MaxValue and the one-argument constructor leaves To open at MaxValue.
        /// </summary>
        private DateTime m_fromDate = DateTime.MaxValue;
        private DateTime m_toDate = DateTime.MaxValue;

        #endregion Fields

        #region Constructors

        public DateRange()
        {
        }

        /// <summary>
        /// Equal dates are allowed and give a one-day range; only a To earlier than From throws.
        /// </summary>
        public DateRange(DateTime fromDate, DateTime toDate)
        {
            if (toDate < fromDate)
            {
                throw new ArgumentOutOfRangeException(string.Format("Bad date range supplied. To date ({0}) is less than from date ({1}).", toDate, fromDate));
            }

            m_fromDate = fromDate;
            m_toDate = toDate;
        }

        /// <summary>
        /// The range runs from fromDate up to DateTime.MaxValue, which can never precede it, so no
        /// check is needed.
        /// </summary>
        public DateRange(DateTime fromDate)
        {
            m_fromDate = fromDate;
        }

        /// <summary>
        /// A call with just two dates binds to the public overload, because C# prefers a candidate
        /// that needs no omitted optional argument; only AlignStartOnBusinessDay reaches this one.
        /// Validation runs first through this(...), and moving From earlier cannot break the order.
        /// Saturday steps back 1 day and Sunday 2, both landing on Friday.
        /// </summary>
        private DateRange(DateTime fromDate, DateTime toDate, bool alignStartOnBusinessDay = false) : this(fromDate, toDate)
        {
            if (alignStartOnBusinessDay)
            {
                if (m_fromDate.DayOfWeek == DayOfWeek.Saturday)
                {
                    m_fromDate = m_fromDate.AddDays(-1);
                }
                else if (m_fromDate.DayOfWeek == DayOfWeek.Sunday)
                {
                    m_fromDate = m_fromDate.AddDays(-2);
                }
            }
        }

        #endregion Constructors

        #region Accessors

        public DateTime From
        {
            get
            {
                return m_fromDate;
            }
            set
            {
                // Rejects a start after the current end; to widen a range both ways, set To first
                // when moving it later.
                if (value > m_toDate)
                {
                    throw new ArgumentOutOfRangeException();
                }

                m_fromDate = value;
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
                if (value < m_fromDate)
                {
                    throw new ArgumentOutOfRangeException();
                }

                m_toDate = value;
            }
        }

        public int Days
        {
            get
            {
                // TimeSpan.Days truncates, so a leftover part-day is dropped, and the +1 counts
                // both end days: From at day 5 and To at day 7 gives 2 + 1 = 3. DaysInclusive
                // gives the same value.
                return (m_toDate - m_fromDate).Days + 1;
            }
        }

        public int DaysInclusive
        {
            get
            {
                return (m_toDate - m_fromDate).Days + 1;
            }
        }

        public int DaysExclusive
        {
            get
            {
                // Leaves out the start day: day 5 to day 7 gives 2.
                return (m_toDate - m_fromDate).Days;
            }
        }

        public int BusinessDays
        {
            get
            {
                int t1 = DaysExclusive;
                // Each whole week adds five weekdays, and each leftover day after the start counts
                // unless it is a Saturday or Sunday. Example: Monday to the following Wednesday is
                // 9 days exclusive, 1*5 + 2 = 7; Monday to Saturday is 4.
                int ret = (t1/7)*5;
                // The days checked are the first leftover ones after the start, not the last ones.
                // This gives the same weekdays, because shifting by whole weeks keeps each
                // weekday.
                for (int i = 1; i <= t1%7; i++)
                {
                    DayOfWeek day = m_fromDate.AddDays(i).DayOfWeek;
                    if (day != DayOfWeek.Saturday && day != DayOfWeek.Sunday)
                    {
                        ret++;
                    }
                }
                return ret;
            }
        }

        #endregion Accessors

        #region Public interface

        public bool Contains(DateTime date)
        {
            // Compares full DateTime values, so the time of day on each endpoint matters.
            return (date >= m_fromDate && date <= m_toDate);
        }

        /// <summary>
        /// Returns true if this contains the daterange supplied or if case of exact = true
        /// returns true if this has the exact start and end dates as the supplied daterange
        /// </summary>
        public bool Contains(DateRange dateRange, bool exact = false)
        {
            if (exact)
            {
                return (m_fromDate.Equals(dateRange.From) && m_toDate.Equals(dateRange.To));
            }
            else
            {
                // Both endpoints of the argument must lie inside this range, with shared endpoints
                // counting.
                return (Contains(dateRange.From) && Contains(dateRange.To));
            }
        }

        public static bool Overlaps(DateRange r1, DateRange r2)
        {
            // Testing both directions catches the case where one range encloses the other. Ranges
            // that only touch, one's To equal to the other's From, count as overlapping.
            return (r1.Contains(r2.From) ||
                r1.Contains(r2.To) ||
                r2.Contains(r1.From) ||
                r2.Contains(r1.To));
        }

        /// <summary>
        /// Widens the range by one day on each side and tests the date against that. The day 5–10
        /// range adjoins day 4 and day 11 but not day 12. Each widening is skipped at the DateTime
        /// limits, where AddDays would throw.
        /// </summary>
        public bool Adjoins(DateTime date)
        {
            DateTime minDate = m_fromDate;

            if (minDate.Date > DateTime.MinValue.Date)
            {
                minDate = minDate.AddDays(-1);
            }

            DateTime maxDate = m_toDate;

            if (maxDate.Date < DateTime.MaxValue.Date)
            {
                maxDate = maxDate.AddDays(1);
            }

            return (date >= minDate && date <= maxDate);
        }

        public void ExpandTo(DateTime date)
        {
            // A date already inside leaves the range unchanged. Otherwise only the nearer endpoint
            // moves, so any gap up to the date becomes part of the range.
            if (date < m_fromDate)
            {
                m_fromDate = date;
            }
            else if (date > m_toDate)
            {
                m_toDate = date;
            }
        }

        public static bool Adjoins(DateRange dr1, DateRange dr2)
        {
            // Any overlap also counts as adjoining, because the widened range still contains the
            // original one.
            return (dr1.Adjoins(dr2.From) ||
                dr1.Adjoins(dr2.To) ||
                dr2.Adjoins(dr1.From) ||
                dr2.Adjoins(dr1.To));
        }

        /// <summary>
        /// The result runs from the later start to the earlier end: day 1–10 with day 5–20 gives
        /// day 5–10. Touching ranges give a single-instant range.
        /// </summary>
        public static DateRange Intersection(DateRange r1, DateRange r2)
        {
            // Returns a range of all values common to input ranges
            if (!Overlaps(r1, r2))
            {
                return null;
            }
            DateTime start = r1.From > r2.From ? r1.From : r2.From;
            DateTime end = r1.To < r2.To ? r1.To : r2.To;
            return new DateRange(start, end);
        }

        /// <summary>
        /// Any overlap also satisfies Adjoins, so the guard returns Null exactly when the ranges
        /// share no instant. The left piece ends the day before r2 starts. The right piece starts
        /// the day after r2 ends. For r1 at day 1–10 and r2 at day 4–6, the result is day 1–3 and
        /// day 7–10.
        /// </summary>
        public static DateRangePair Split(DateRange r1, DateRange r2)
        {
            // returns the exclusive set of dates within r1 that are not contained in r2
            if (!Overlaps(r1, r2) || !Adjoins(r1, r2))
            {
                return DateRangePair.Null;
            }

            DateRange left = NullRange;
            DateRange right = NullRange;

            DateTime begin = r1.From;
            DateTime end = r2.From.AddDays(-1);
            if (end >= begin)
            {
                left = new DateRange(begin, end);
            }

            // At DateTime.MaxValue a day cannot be added, so begin stays at MaxValue, and the test
            // below then drops the right piece.
            if (r2.To < DateTime.MaxValue)
            {
                begin = r2.To.AddDays(1);
            }
            else
            {
                begin = r2.To;
            }
            end = r1.To;

            if (end >= begin && begin != DateTime.MaxValue)
            {
                right = new DateRange(begin, end);
            }
            // When r2 covers all of r1, both pieces are still NullRange and Null is returned.
            if (left != NullRange || right != NullRange)
            {
                return new DateRangePair(left, right);
            }
            return DateRangePair.Null;
        }

        #endregion Public interface

        #region Overloaded operators

        public static DateRange operator +(DateRange r1, DateRange r2)
        {
            // Combine two ranges into one - currently makes no checks as to whether this makes sense eg overlapping ranges
            return new DateRange(r1.From < r2.From ? r1.From : r2.From, r1.To > r2.To ? r1.To : r2.To);
        }

        /// <summary>
        /// Disjoint input returns r1 itself, not a copy. An r2 strictly inside r1 also returns r1
        /// unchanged, because one range cannot hold two pieces; Split handles that case. Otherwise
        /// the covered side is trimmed: r1 at day 1–10 minus day 8–15 gives day 1–7.
        /// </summary>
        public static DateRange operator -(DateRange r1, DateRange r2)
        {
            if (!Overlaps(r1, r2))
            {
                return r1;
            }
            if (r1.From < r2.From && r1.To > r2.To)
            {
                return r1;
            }
            if (r2.Contains(r1))
            {
                return NullRange;
            }
            DateTime begin = r1.From;
            // r2 starts at or before r1, so the start moves to the day after r2 ends.
            if (r2.From <= r1.From)
            {
                if (r2.To < DateTime.MaxValue)
                {
                    begin = r2.To.AddDays(1);
                }
                else
                {
                    begin = r2.To;
                }
            }
            DateTime end = r1.To;
            // r2 reaches r1's end, so the end moves to the day before r2 starts.
            if (r2.To >= r1.To)
            {
                end = r2.From.AddDays(-1);
            }
            return new DateRange(begin, end);
        }

        #endregion Overloaded operators

        #region Object overrides

        /// <summary>
        /// The text must split into exactly two parts on the single delimiter character. Parts are
        /// not trimmed, so any surrounding spaces must match dateFormat. ParseExact with a null
        /// provider uses the current culture, and the constructor throws if the end precedes the
        /// start.
        /// </summary>
        public static DateRange Parse(string rangeString, string dateFormat, char dateDelimiter)
        {
            // eg "14-JAN-2000 -> 17-MAY-2000"
            string[] parts = rangeString.Split(dateDelimiter);
            if (parts.Length != 2)
            {
                throw new ArgumentException(rangeString + " not in valid format");
            }
            DateTime dateStart = DateTime.ParseExact(parts[0], dateFormat, null);
            DateTime dateEnd = DateTime.ParseExact(parts[1], dateFormat, null);
            return new DateRange(dateStart, dateEnd);
        }

        /// <summary>
        /// Equality needs the same runtime type and identical From and To values, time of day
        /// included.
        /// </summary>
        public override bool Equals(object o)
        {
            if (o == null || o.GetType() != GetType())
            {
                return false;
            }
            if (o == this)
            {
                return true;
            }
            DateRange r = (DateRange) o;
            if (!From.Equals(r.From))
            {
                return false;
            }
            return To.Equals(r.To);
        }

        public override int GetHashCode()
        {
            // get values
            int fromHashCode = From.GetHashCode();
            int toHashCode = To.GetHashCode();
            // Summing the two hashes keeps equal ranges hashing equally.
            return toHashCode + fromHashCode;
        }

        public object Clone()
        {
            // Goes through the validating constructor, which cannot throw here because the
            // endpoint order always holds.
            return new DateRange(m_fromDate, m_toDate);
        }

        /// <summary>
        /// Returns a copy of the daterange whose start is moved back from a weekend to the preceding Friday
        /// </summary>
        /// <returns></returns>
        public DateRange AlignStartOnBusinessDay()
        {
           return new DateRange(m_fromDate, m_toDate, true);
        }

        public string ToString(string format, IFormatProvider formatProvider)
        {
            // format and formatProvider are ignored, and the fixed d/M/yy pattern drops the time
            // of day and the century.
            return string.Format("{0}->{1}", m_fromDate.ToString("d/M/yy"), m_toDate.ToString("d/M/yy"));
        }

        public override string ToString()
        {
            return ToString(null, null);
        }

        #endregion Object overrides

        #region IEnumerable implementation

        /// <summary>
        /// The class does not declare IEnumerable, but foreach still works on it through this
        /// method, as DateRangeSet.AllDates does.
        /// </summary>
        public IEnumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Iterator for DateRange class.
        /// days in range
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private DateRange range;
            private bool first;
            private DateTime date;

            public Enumerator(DateRange _range)
            {
                range = _range;
                first = true;
            }

            object IEnumerator.Current
            {
                get
                {
                    // Before the first MoveNext this is default(DateTime).
                    return date;
                }
            }

            /// <summary>
            /// The first call yields From, and each later call adds one day while keeping From's
            /// time of day. From 10:00 on day 1 to 09:00 on day 3 yields day 1 and day 2 only,
            /// because day 3 at 10:00 is past To.
            /// </summary>
            public bool MoveNext()
            {
                if (first)
                {
                    date = range.From;
                    first = false;
                }
                else
                {
                    date = date.AddDays(1);
                }
                return date <= range.To;
            }

            public void Reset()
            {
                // The next MoveNext starts again at From.
                first = true;
            }
        }

        #endregion IEnumerable implementation

        #region IComparer<DateRange> Members

        /// <summary>
        /// Orders by start only, so ranges with the same From compare as 0 whatever their To.
        /// </summary>
        public int Compare(DateRange x, DateRange y)
        {
            if (x.From > y.From)
            {
                return 1;
            }
            else if (x.From < y.From)
            {
                return -1;
            }
            return 0;
        }

        #endregion

        #region IComparable<DateRange> Members

        public int CompareTo(DateRange other)
        {
            return Compare(this, other);
        }

        #endregion
    }
}
