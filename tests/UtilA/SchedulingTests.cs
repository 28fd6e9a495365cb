/*
 * Tests schedule recurrence. Daily, weekly, monthly and yearly patterns list their run dates
 * within a range, and a span builds a range back from an end date or forward from a start date. A
 * schedule keeps its weekly pattern and days through an XML round trip, and XML with another root
 * is rejected.
 */
using System;
using System.Collections.Generic;
using Sollavo.Util.BaseTypes;
using Sollavo.Util.Scheduling;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class SchedulingTests
    {
        static DateTime D(int year, int month, int day) { return new DateTime(year, month, day); }
        /// <summary>
        /// A three-month range shared by the monthly cases.
        /// </summary>
        static DateRange Q1 = new DateRange(D(2020, 1, 1), D(2020, 3, 31));

        [Fact]
        public void RecurrencesGiveTheNextOccurrences()
        {
            var daily = new DailyFrequencyPattern { Period = 1 };
            // Business days only by default: the weekend inside this five-day range is skipped,
            // leaving three dates.
            Assert.Equal(new[] { D(2020, 1, 3), D(2020, 1, 6), D(2020, 1, 7) }, daily.getDates(new DateRange(D(2020, 1, 3), D(2020, 1, 7))));
            daily.BusinessDaysOnly = false;
            // Turning the flag off lists all five days.
            Assert.Equal(5, daily.getDates(new DateRange(D(2020, 1, 3), D(2020, 1, 7))).Count);

            var weekly = new WeeklyFrequencyPattern { Period = 2, DaysToRun = new List<DayOfWeek> { DayOfWeek.Monday, DayOfWeek.Thursday } };
            // Period 2 runs every other week. It lists Monday and Thursday of the first week,
            // skips the next week, then lists both days of the third week.
            Assert.Equal(new[] { D(2020, 1, 6), D(2020, 1, 9), D(2020, 1, 20), D(2020, 1, 23) },
                weekly.getDates(new DateRange(D(2020, 1, 6), D(2020, 2, 2))));

            var monthly = new MonthlyFrequencyPattern { Period = 1, DayToRun = 5 };
            Assert.Equal(new[] { D(2020, 1, 5), D(2020, 2, 5), D(2020, 3, 5) }, monthly.getDates(Q1));
            monthly.UseNumberedDay = false;
            monthly.Week = WeekIdentifier.Last;
            monthly.DayOfWeek = DayOfWeek.Friday;
            // Last Friday of each month. February's is its 28th and March's is the 27th.
            Assert.Equal(new[] { D(2020, 1, 31), D(2020, 2, 28), D(2020, 3, 27) }, monthly.getDates(Q1));
            monthly.Week = WeekIdentifier.Second;
            monthly.DayOfWeek = DayOfWeek.Tuesday;
            // Second Tuesday of each month.
            Assert.Equal(new[] { D(2020, 1, 14), D(2020, 2, 11), D(2020, 3, 10) }, monthly.getDates(Q1));

            var yearly = new YearlyFrequencyPattern { Period = 1 };
            // The first year's occurrence falls before the range starts, so the listing begins a
            // year later.
            Assert.Equal(new[] { D(2021, 2, 28), D(2022, 2, 28) }, yearly.getDates(new DateRange(D(2020, 3, 1), D(2022, 12, 31))));

            var span = new ScheduleSpan { Count = 2, Unit = ScheduleUnit.Weeks };
            // Counting back two weeks from the end gives a range 14 days earlier, with both ends
            // included.
            Assert.Equal(new DateRange(D(2020, 1, 1), D(2020, 1, 15)), span.getRangeFromEnd(D(2020, 1, 15)));
            span.Unit = ScheduleUnit.Months;
            // Two months forward from a month's last day lands on the last day of the month two
            // months on.
            Assert.Equal(new DateRange(D(2020, 1, 31), D(2020, 3, 31)), span.getRangeFromStart(D(2020, 1, 31)));
        }

        [Fact]
        public void ScheduleKeepsItsRecurrenceThroughXml()
        {
            var schedule = new Schedule { IsScheduled = true, StartDate = D(2020, 1, 1), EndDate = D(2020, 1, 31) };
            schedule.Recurrence.FrequencyPattern.Period = 1;
            schedule.Recurrence.FrequencyType = ScheduleUnit.Weeks;            // a new weekly pattern, period kept
            ((WeeklyFrequencyPattern)schedule.Recurrence.FrequencyPattern).DaysToRun.Add(DayOfWeek.Wednesday);

            // The round trip keeps the pattern type and its day. The schedule starts on a
            // Wednesday, so every Wednesday of that month is listed.
            Schedule back = Schedule.FromXml(schedule.ToXml());
            Assert.IsType<WeeklyFrequencyPattern>(back.Recurrence.FrequencyPattern);
            Assert.Equal(new[] { D(2020, 1, 1), D(2020, 1, 8), D(2020, 1, 15), D(2020, 1, 22), D(2020, 1, 29) },
                back.Recurrence.FrequencyPattern.getDates(new DateRange(back.StartDate, back.EndDate)));
            // XML whose root is not a schedule throws.
            Assert.Throws<InvalidOperationException>(() => Schedule.FromXml("<Other/>"));
        }
    }
}
