namespace Sollavo.Util.BaseTypes
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Text;

    /// <summary>
    /// DateRangeSet stores date ranges in an ordered list.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The member list is ordered by a negative sort - ie most recent dates first.
    /// </para>
    /// <para>
    /// It supports the following operations:
    /// <list type="bullet">
    /// <item>
    /// <term>Set intersection</term>
    /// <description>AND</description>
    /// </item>
    /// <item>
    /// <term>Set union</term>
    /// <description>OR</description>
    /// </item>
    /// <item>
    /// <term>Set exclusion</term>
    /// <description>NOT</description>
    /// </item>
    /// </list>
    /// </para>
    /// </remarks>
    public class DateRangeSet : CollectionBase, IFormattable, ICloneable, IEnumerable
    {
        #region Static member variables

        /// <summary>
        /// Shared empty set; adding to it changes it for every holder.
        /// </summary>
        public static readonly DateRangeSet Empty = new DateRangeSet();

        #endregion Static member variables

        #region Constructors

        public DateRangeSet()
        {
        }

        /// <summary>
        /// Adds a single date to the set and merges it if it is adjacent to another date.
        /// </summary>
        /// <param name="date"></param>
        public virtual void Add(DateTime date)
        {
            // this is fairly inefficient - periodic merging would be more efficient
            // also could optimise by returning the existing dr if its a match
            // and inserting if we drop out the loop

            for (int i = 0; i < Count; i++)
            {
                DateRange dr = this[i];
                // Ranges are kept newest first, so the first range that touches the date is the
                // one to grow.
                if (dr.Adjoins(date))
                {
                    // Grows the stored range itself, not a copy.
                    dr.ExpandTo(date);

                    // merge with the next dr if we can
                    // it shouldn't need merging with any further ones by definition
                    // of the datarange ordering

                    if (i < Count - 1)
                    {
                        DateRange nextRange = this[i + 1];
                        // Growing downward can only close the gap to the next, older range, so one
                        // merge check is enough.
                        if (DateRange.Adjoins(dr, nextRange))
                        {
                            // Stretching to the older range's start takes in all of it, since its
                            // end is already within reach.
                            dr.ExpandTo(nextRange.From);
                            RemoveAt(i + 1);
                        }
                    }
                    return;
                }
                else if (date > dr.To)
                {
                    // The date is newer than this range and touches nothing before it, so it goes
                    // in front to keep the order.
                    List.Insert(i, new DateRange(date, date));
                    return;
                }
            }
            List.Add(new DateRange(date, date));
        }

        public virtual void Add(DateRange newRange, bool combine = true)
        {
            // could be more efficient using some sort of insert

            for (int i = 0; i < Count; i++)
            {
                DateRange thisRange = this[i];
                // With combine false, a touching or overlapping range is inserted as a separate
                // entry rather than merged.
                if (combine && DateRange.Adjoins(thisRange, newRange))
                {
                    DateRange workingRange = (DateRange) List[i];
                    // operator + builds a new range, so the stored one is replaced below instead
                    // of changed in place.
                    workingRange += newRange;

                    // merge with any subsequent ranges - this shouldn't be necessary with a well ordered rangeset
                    int nextRangeIndex = i;
                    // A wide new range can reach several older ranges, so merging goes on until
                    // one does not touch.
                    while (nextRangeIndex < Count - 1)
                    {
                        DateRange nextRange = (DateRange) List[nextRangeIndex + 1];
                        if (DateRange.Adjoins(workingRange, nextRange))
                        {
                            workingRange += nextRange;

                            // remove nextRange from the list
                            try
                            {
                                RemoveAt(nextRangeIndex + 1);
                            }
                            catch (Exception ex)
                            {
                                throw new Exception("nextRange does not exist " + Count, ex);
                            }
                        }
                        else
                        {
                            nextRangeIndex++;
                        }
                    }
                    List[i] = workingRange;
                    return;
                }
                else if (newRange.From > thisRange.To)
                {
                    // we have found the right place as ranges are ordered by to date descending
                    List.Insert(i, newRange);
                    return;
                }
            }
            // we have reached the end of the list
            List.Add(newRange);
        }

        public virtual void AddRange(System.Collections.ICollection dateRanges)
        {
            foreach (DateRange dr in dateRanges)
            {
                Add(dr, true);
            }
        }

        public virtual void Insert(int index, DateRange value)
        {
            // Direct insertion would break the ordering and merging that Add keeps.
            throw new NotSupportedException("Use DateRangeSet.Add() for insertion");
        }

        #endregion Constructors

        #region Accessors

        /// <summary>
        /// Returns true if the supplied day is contained within one of the dateranges.
        /// </summary>
        public bool Contains(DateTime day)
        {
            foreach (DateRange dr in this)
            {
                if (dr.Contains(day))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual bool Contains(DateRange value, bool exact = false)
        {
            foreach (DateRange dr in this)
            {
                if (dr.Contains(value, exact))
                {
                    return true;
                }
            }
            return false;
        }

        public virtual int IndexOf(DateRange value)
        {
            return List.IndexOf(value);
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        public virtual DateRange this[int index] // Note virtual
        {
            get
            {
                return (DateRange) List[index];
            }
        }

        /// <summary>
        /// Indexer.
        /// </summary>
        public DateRange this[DateTime day]
        {
            get
            {
                foreach (DateRange ndr in this)
                {
                    if (ndr.Contains(day))
                    {
                        return ndr;
                    }
                }
                return DateRange.NullRange;
            }
        }

        #endregion Accessors

        #region Methods

        public virtual void Remove(DateRange value)
        {
            // Matches by value through DateRange.Equals, removing the first range with the same
            // ends.
            List.Remove(value);
        }

        public int Days
        {
            get
            {
                if (List.Count == 0)
                {
                    return 0;
                }

                int count = 0;
                foreach (DateRange dr in this)
                {
                    // Ranges in the set never overlap once merged, so summing per range counts
                    // each day once.
                    count += dr.Days;
                }
                return count;
            }
        }

        public int BusinessDays
        {
            get
            {
                if (List.Count == 0)
                {
                    return 0;
                }

                int count = 0;
                foreach (DateRange dr in this)
                {
                    count += dr.BusinessDays;
                }
                return count;
            }
        }

        public int DaysInclusive
        {
            get
            {
                if (List.Count == 0)
                {
                    return 0;
                }

                int count = 0;
                foreach (DateRange dr in this)
                {
                    count += dr.DaysInclusive;
                }
                return count;
            }
        }

        /// <summary>
        /// Gets the day component of the most recent daterange in the set.
        /// </summary>
        public DateTime Latest
        {
            get
            {
                if (List.Count == 0)
                {
                    throw new InvalidOperationException("DateRangeSet is empty");
                }

                // Index 0 is the newest range because of the descending order.
                return this[0].To;
            }
        }

        /// <summary>
        /// Gets the day component of the most recent daterange in the set.
        /// </summary>
        public DateRange LatestRange
        {
            get
            {
                if (List.Count == 0)
                {
                    throw new InvalidOperationException("DateRangeSet is empty");
                }

                return this[0];
            }
        }

        /// <summary>
        /// Gets the day component of the earliest daterange in the set.
        /// </summary>
        public DateTime Earliest
        {
            get
            {
                if (List.Count == 0)
                {
                    throw new InvalidOperationException("DateRangeSet is empty");
                }

                // The last entry is the oldest range.
                return this[List.Count - 1].From;
            }
        }

        /// <summary>
        /// Gets the day component of the earliest daterange in the set.
        /// </summary>
        public DateRange EarliestRange
        {
            get
            {
                if (List.Count == 0)
                {
                    throw new InvalidOperationException("DateRangeSet is empty");
                }

                return this[List.Count - 1];
            }
        }

        /// <summary>
        /// Returns a list of the dates in the DateRangeSet.
        /// </summary>
        public List<DateTime> AllDates
        {
            get
            {
                List<DateTime> dates = new List<DateTime>();
                foreach (DateRange dr in List)
                {
                    foreach (DateTime day in dr)
                    {
                        dates.Add(day);
                    }
                }
                return dates;
            }
        }

        public override bool Equals(object o)
        {
            if (o == null || o.GetType() != GetType())
            {
                return false;
            }

            DateRangeSet bdrs = (DateRangeSet) o;
            if (bdrs.Count != Count)
            {
                return false;
            }
            for (int i = 0; i < Count; i++)
            {
                if (!bdrs[i].Equals(this[i]))
                {
                    return false;
                }
            }
            return true;
        }

        public override int GetHashCode()
        {
            // Order-sensitive through the per-index loop, in line with Equals comparing index by
            // index.
            int ret = Count.GetHashCode();
            for (int i = 0; i < Count; i++)
            {
                ret += 7*this[i].GetHashCode();
            }
            return ret;
        }

        #endregion Methods

        #region ICloneable implementation

        public object Clone()
        {
            DateRangeSet ret = new DateRangeSet();

            foreach (DateRange dr in this)
            {
                // Cloning each range keeps the copy from sharing ranges that Add(DateTime) grows
                // in place.
                ret.Add((DateRange)dr.Clone(), true);
            }

            return ret;
        }
        #endregion ICloneable implementation

        #region Merge rangeset
        public DateRangeSet Merge(bool ignoreWeekends = false)
        {
            DateRangeSet newDateRange = new DateRangeSet();

            // Walks oldest to newest and rebuilds through Add, so touching ranges are merged.
            for (int i = Count - 1; i >= 0; i--)
            {
                DateRange dr = new DateRange(this[i].From, this[i].To);

                if (ignoreWeekends)
                {
                    // A range ending on Friday is stretched over the weekend so it joins a range
                    // starting the next Monday; the oldest range is skipped.
                    if (dr.To.DayOfWeek == DayOfWeek.Friday && i > 0)
                    {
                        dr.ExpandTo(dr.To.AddDays(2));
                    }
                }
                
                newDateRange.Add(dr, true);
            }

            return newDateRange;
        }

        #endregion Merge rangeset

        #region IFormattable implementation

        public string ToString(string format, IFormatProvider formatProvider)
        {
            StringBuilder sb = new StringBuilder();
            foreach (DateRange d in this)
            {
                sb.AppendFormat("[{0}]", d);
            }
            return sb.ToString();
        }

        #endregion IFormattable implementation

        #region Operator overloads

        public static DateRangeSet operator +(DateRangeSet bdr1, DateRangeSet bdr2)
        {
            DateRangeSet ret = (DateRangeSet) bdr1.Clone();
            foreach (DateRange dr in bdr2)
            {
                ret.Add((DateRange)dr.Clone(), true);
            }
            return ret;
        }

        public static DateRangeSet operator -(DateRangeSet bdr1, DateRangeSet bdr2)
        {
            DateRangeSet workBdr = new DateRangeSet();

            // Nothing to remove returns a copy, so the caller can change the result freely.
            if (bdr2 == null || bdr2.Count==0)
            {
                return (DateRangeSet)bdr1.Clone();
            }

            foreach (DateRange dr1 in bdr1)
            {
                DateRange tempDr = (DateRange)dr1.Clone();
                foreach (DateRange dr2 in bdr2)
                {
                    // Overlaps alone would do; Split also checks both.
                    if (DateRange.Overlaps(tempDr, dr2) && DateRange.Adjoins(tempDr, dr2))
                    {
                        DateRangePair drp = DateRange.Split(tempDr, dr2);
                        if (drp.Right != DateRange.NullRange)
                        {
                            // merge into the overall range
                            workBdr.Add(drp.Right, true);
                        }
                        // Only the older leftover goes on to be cut by the remaining, older
                        // ranges.
                        tempDr = drp.Left;
                        if (tempDr == DateRange.NullRange)
                        {
                            break;
                        }
                    }
                }
                if (tempDr != DateRange.NullRange)
                {
                    workBdr.Add(tempDr, true);
                }
            }

            // Even when nothing is left, this is a fresh set, not the shared Empty instance.
            return workBdr;
        }

        public static DateRangeSet operator -(DateRangeSet bdr1, DateRange dr)
        {
            // Collection initialiser calling Add(dr, true).
            DateRangeSet workBdr = new DateRangeSet {{dr, true}};
            return bdr1 - workBdr;
        }

        public static DateRangeSet operator -(DateRange dr, DateRangeSet bdr2)
        {
            DateRangeSet workBdr = new DateRangeSet {{dr, true}};
            return workBdr - bdr2;
        }

        public static DateRangeSet Intersection(DateRangeSet rs, DateRange r)
        {
            // Returns a range of all values common to input ranges
            DateRangeSet ret = new DateRangeSet();
            foreach (DateRange dr in rs)
            {
                DateRange workingDr = DateRange.Intersection(dr, r);
                // DateRange.Intersection returns null when there is no overlap.
                if (workingDr != null && workingDr != DateRange.NullRange)
                {
                    ret.Add(workingDr, true);
                }
            }
            return ret;
        }

        #endregion Operator overloads

        #region IEnumerable implementation

        public virtual Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        /// <summary>
        /// Iterator for DateRangeSet class.
        /// date ranges in collection
        /// </summary>
        public class Enumerator : IEnumerator
        {
            private IEnumerator wrapped;

            public Enumerator(DateRangeSet collection)
            {
                // The cast reaches CollectionBase's own enumerator, avoiding a call back into this
                // class's GetEnumerator.
                wrapped = ((CollectionBase) collection).GetEnumerator();
            }

            public DateRange Current
            {
                get
                {
                    return (DateRange) wrapped.Current;
                }
            }

            object IEnumerator.Current
            {
                get
                {
                    return (DateRange) wrapped.Current;
                }
            }

            public bool MoveNext()
            {
                return wrapped.MoveNext();
            }

            public void Reset()
            {
                wrapped.Reset();
            }
        }

        #endregion IEnumerable implementation
    }
}
