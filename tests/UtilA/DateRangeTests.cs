/*
 * Checks the date utilities by their results: single ranges (subtract, split, intersect, join, day
 * enumeration, business-day counts, parsing), sets of ranges that merge on add and can be cut and
 * intersected, named periods, and the business-date helper. All dates fall in 2020, so the weekday
 * and leap-day notes hold only for that year.
 */
using System;
using System.Linq;
using Sollavo.Util.BaseTypes;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class DateRangeTests
    {
        /// <summary>
        /// 2020 is a leap year and 6 January 2020 is a Monday; the weekday notes and the 29
        /// February results below rely on this.
        /// </summary>
        static DateTime D(int month, int day) { return new DateTime(2020, month, day); }
        /// <summary>
        /// The asserts show both ends are inclusive: R(1, 5, 1, 6) enumerates two days.
        /// </summary>
        static DateRange R(int m1, int d1, int m2, int d2) { return new DateRange(D(m1, d1), D(m2, d2)); }

        [Fact]
        public void RangeSubtractSplitAndIntersect()
        {
            DateRange r = R(1, 5, 1, 10);
            // Subtracting an overlapping range keeps the part outside it, so 5–10 minus 1–7 leaves
            // 8–10. A range covering the whole gives the shared NullRange instance. One strictly
            // inside, such as 6–7, leaves the range unchanged, and Split covers that case instead.
            Assert.Equal(R(1, 8, 1, 10), r - R(1, 1, 1, 7));   // cut from a range starting earlier
            Assert.Equal(R(1, 8, 1, 10), r - R(1, 5, 1, 7));
            Assert.Equal(R(1, 5, 1, 7), r - R(1, 8, 1, 20));
            Assert.Same(DateRange.NullRange, r - R(1, 1, 1, 31));
            Assert.Equal(r, r - R(1, 6, 1, 7));

            // Split gives the pieces on each side of an inner range: 5–10 around 6–7 gives 5–5 and
            // 8–10. With no overlap it returns the shared DateRangePair.Null.
            DateRangePair pair = DateRange.Split(r, R(1, 6, 1, 7));
            Assert.Equal(R(1, 5, 1, 5), pair.Left);
            Assert.Equal(R(1, 8, 1, 10), pair.Right);
            Assert.Same(DateRangePair.Null, DateRange.Split(r, R(2, 1, 2, 2)));

            // Intersection returns null, not NullRange, when the ranges do not meet. The +
            // operator spans from the earlier start to the later end, so 1–3 plus 5–10 gives 1–10
            // even though 4 January lies in neither.
            Assert.Equal(R(1, 8, 1, 10), DateRange.Intersection(r, R(1, 8, 1, 20)));
            Assert.Null(DateRange.Intersection(r, R(2, 1, 2, 2)));
            Assert.Equal(R(1, 1, 1, 10), R(1, 1, 1, 3) + r);
            var days = new System.Collections.Generic.List<DateTime>();
            foreach (DateTime day in R(1, 5, 1, 6)) days.Add(day);
            Assert.Equal(new[] { D(1, 5), D(1, 6) }, days);
            // Each count equals the weekdays after the start day, up to and including the end day.
            // For 6–10 that is 7, 8, 9 and 10, giving 4. For Friday 10 to Monday 13 only the 13th
            // counts.
            Assert.Equal(4, R(1, 6, 1, 10).BusinessDays);        // Monday to Friday
            Assert.Equal(1, R(1, 10, 1, 13).BusinessDays);       // Friday over the weekend to Monday
            Assert.Equal(4, R(1, 6, 1, 11).BusinessDays);        // Monday to Saturday
            Assert.Equal(0, R(1, 11, 1, 12).BusinessDays);       // Saturday to Sunday
            // The start moves from Sunday 12 back to Friday 10, and the end stays the same.
            Assert.Equal(R(1, 10, 1, 13), R(1, 12, 1, 13).AlignStartOnBusinessDay());
            Assert.Equal(R(1, 14, 5, 17), DateRange.Parse("14/01/2020-17/05/2020", "dd/MM/yyyy", '-'));
        }

        [Fact]
        public void RangeSetMergesSubtractsAndIntersects()
        {
            // Adding single days joins neighbours, so 1, 2 and 3 become one range while 10 stays
            // apart. ToString and enumeration list the latest range first.
            var set = new DateRangeSet();
            foreach (int day in new[] { 1, 2, 3, 10 }) set.Add(D(1, day));
            Assert.Equal("[10/1/20->10/1/20][1/1/20->3/1/20]", set.ToString(null, null));
            Assert.Equal(2, set.Count);
            Assert.Equal(D(1, 10), set.Latest);
            Assert.Equal(D(1, 1), set.Earliest);

            // The range 4–9 fills the gap, so both ranges collapse into one, 1–10.
            set.Add(R(1, 4, 1, 9));
            Assert.Equal(R(1, 1, 1, 10), set.LatestRange);
            Assert.Single(set);

            // Cutting 5–6 from 1–10 leaves two ranges, latest first. Days counts both inclusively:
            // 7–10 is 4 days and 1–4 is 4 days, giving 8.
            DateRangeSet cut = set - R(1, 5, 1, 6);
            Assert.Equal(new[] { R(1, 7, 1, 10), R(1, 1, 1, 4) }, cut.Cast<DateRange>().ToArray());
            Assert.Equal(8, cut.Days);
            Assert.True(cut.Contains(D(1, 4)) && !cut.Contains(D(1, 5)));
            // Removing every day gives an empty set that is a new object, not the shared Empty
            // instance.
            DateRangeSet none = set - R(1, 1, 1, 31);
            Assert.Empty(none);
            Assert.NotSame(DateRangeSet.Empty, none);

            // AllDates lists each range in ascending order, with the latest range first: 7 and 8,
            // then 3 and 4.
            DateRangeSet common = DateRangeSet.Intersection(cut, R(1, 3, 1, 8));
            Assert.Equal(new[] { D(1, 7), D(1, 8), D(1, 3), D(1, 4) }, common.AllDates);
            // Putting back the removed 5–6 restores a set equal to the original 1–10. Insert at an
            // index is refused with NotSupportedException.
            Assert.Equal(set, cut + (DateRangeSet)new DateRangeSet { { R(1, 5, 1, 6), true } });
            Assert.Throws<NotSupportedException>(() => cut.Insert(0, R(1, 1, 1, 1)));

            // a range ending on Friday joins one starting the next Monday only when weekends are ignored
            var weeks = new DateRangeSet { { R(1, 13, 1, 15), true }, { R(1, 6, 1, 10), true } };
            Assert.Equal(2, weeks.Merge().Count);
            Assert.Equal(R(1, 6, 1, 15), weeks.Merge(true).LatestRange);
        }

        [Fact]
        public void NamedPeriodsAndBusinessDates()
        {
            DateRangePeriod threeMonths = DateRangePeriod.Parse("3 months");
            Assert.Same(DateRangePeriod.ThreeMonths, threeMonths);
            Assert.Same(DateRangePeriod.OneYear, DateRangePeriod.FindByName("one year"));
            // Three months back to 31 May reaches 29 February by default. With false the result
            // starts on 1 March instead.
            Assert.Equal(R(2, 29, 5, 31), threeMonths.getToDateRange(D(5, 31)));
            Assert.Equal(R(3, 1, 5, 31), threeMonths.getToDateRange(D(5, 31), false));
            // One week counted from Monday 6 January ends on Sunday 12 January, which is seven
            // days inclusive.
            Assert.Equal(R(1, 6, 1, 12), DateRangePeriod.OneWeek.getFromDateRange(D(1, 6)));
            // The days from 1 January are 31 in January, 29 in February and 31 in March: 91 in
            // total.
            Assert.Equal(91, threeMonths.getDaysFrom(D(1, 1)));
            // Five business days back to Friday 10 January starts on Friday 3 January. By the same
            // rule as BusinessDays, the five counted days are 6 to 10 January.
            Assert.Equal(R(1, 3, 1, 10), DateRangePeriod.Parse("5 businessdays").getToDateRange(D(1, 10)));
            // The short unit "w" is written out in the name. A count that is not a number makes
            // Parse throw ArgumentException.
            Assert.Equal("4 Weeks", DateRangePeriod.Parse("4 w").Name);
            Assert.Throws<ArgumentException>(() => DateRangePeriod.Parse("x months"));

            // With false, weekends are not business days. One day forward from Friday 10 gives
            // Monday 13, and one day back returns to Friday. Saturday 11 resolves back to Friday
            // 10, while a helper built with true accepts Saturday as valid.
            var helper = new BusinessDateHelper(false);
            Assert.Equal(D(1, 13), helper.getOffsetBusinessDate(D(1, 10), 1));
            Assert.Equal(D(1, 10), helper.getOffsetBusinessDate(D(1, 13), -1));
            Assert.Equal(D(1, 10), helper.getValidBusinessDate(D(1, 11), 0, true));
            Assert.True(new BusinessDateHelper(true).isValidBusinessDate(D(1, 11)));
            // The entry has no year, and it matches 25 December 2021 at 09:00. The asserts
            // therefore show that neither the year nor the time of day must match.
            helper.NoDataDates.Add("12/25");
            Assert.True(helper.isNoDataDate(new DateTime(2021, 12, 25, 9, 0, 0)));
            // 17 May falls in the second quarter, 1 April to 30 June. In 2020, February's month
            // range ends on the 29th.
            Assert.Equal(R(4, 1, 6, 30), helper.findQuarter(D(5, 17)));
            Assert.Equal(R(2, 1, 2, 29), helper.findCurrentMonth(D(2, 10)));
        }
    }
}
