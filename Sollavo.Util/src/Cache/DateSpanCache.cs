/*
 * Groups dates into fixed spans of DaysSpan days counted from each January 1st, so a BucketCache
 * keyed by dates gets one bucket per span.
 */
using System;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Cache {
    public abstract class DateSpanCache : BucketCache {
        public DateSpanCache(DateSpanCacheConfig config, ICacheUpdateManager updateManager) : base(config, updateManager) { }

        protected override Object getBucketKey(Object key) {
            if (key is DateRange) {
                // A DateRange is used as its own bucket key; any other key must be a DateTime or
                // the cast throws.
                return key;
            } else {
                DateTime date = (DateTime)key;

                DateTime yearStart = new DateTime(date.Year, 1, 1);
                int daysSpan = ((DateSpanCacheConfig)m_config).DaysSpan;
                int daysSinceYearStart = (date.DayOfYear - 1);
                // Integer division rounds down to the span start: with DaysSpan 7, February 10 is
                // 40 days in, 40/7*7 = 35, giving a bucket of February 5 to February 11.
                int daysIntoYearSpan = (daysSinceYearStart / daysSpan * daysSpan);
                DateTime bucketStart = yearStart.AddDays(daysIntoYearSpan);
                DateTime bucketEnd = bucketStart.AddDays(daysSpan - 1);

                return new DateRange(bucketStart, bucketEnd);
            }
        }
    }
}
