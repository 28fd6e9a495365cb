/*
 * Tests two caches. The first is keyed by date and split into week buckets: only as many buckets
 * as its capacity allows hold a filled table, and the rest answer from the source directly. The
 * second is a single persistent bucket that rebuilds its contents when the source's update date
 * moves on or a forced refresh is requested, and it keeps its old contents if a rebuild throws.
 */
using System;
using System.Collections.Generic;
using Sollavo.Util.BaseTypes;
using Sollavo.Util.Cache;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class CacheTests
    {
        /// <summary>
        /// The test moves this reported source date forward to make the persistent bucket stale.
        /// </summary>
        class Source : ICacheUpdateManager
        {
            public DateTime Updated = new DateTime(2020, 1, 1);
            public DateTime getSourceUpdateDate(ICacheBucket bucket) { return Updated; }
        }

        // A week-bucketed cache of day values: filled buckets answer from their table, the
        // others from the source directly.
        class DayCache : DateSpanCache
        {
            /// <summary>
            /// Fills counts bucket fills and Direct counts source reads; both are updated by
            /// WeekBucket.
            /// </summary>
            public int Fills, Direct;
            public DayCache(DateSpanCacheConfig config, ICacheUpdateManager manager) : base(config, manager) { }
            /// <summary>
            /// Each bucket is keyed by the date range that holds the requested day.
            /// </summary>
            protected override CacheBucket makeBucket(object bucketKey) { return new WeekBucket(this, (DateRange)bucketKey); }
        }

        class WeekBucket : CacheBucket
        {
            readonly DayCache m_owner;
            Dictionary<DateTime, string> m_days;
            public WeekBucket(DayCache owner, DateRange key) : base(key) { m_owner = owner; }
            protected override void fillBucket()
            {
                m_owner.Fills++;
                m_days = new Dictionary<DateTime, string>();
                // The filled table holds the same "v" plus day-of-month text that getDirect
                // returns. Results cannot show which path answered, so the counters do.
                foreach (DateTime day in (DateRange)Key) m_days[day] = "v" + day.Day;
            }
            protected override void emptyBucket() { m_days = null; }
            protected override object getFromBucket(object key) { return m_days[(DateTime)key]; }
            protected override object getDirect(object key) { m_owner.Direct++; return "v" + ((DateTime)key).Day; }
        }

        class TextCache : SingleBucketCache
        {
            public int Created;
            public bool Fail;
            public TextCache(ICacheUpdateManager manager, CacheConfig config) : base(manager, config) { }
            protected override PersistentCacheBucket createBucket(object refreshTest) { return new TextBucket(this, UpdateManager, CacheConfig); }
        }

        class TextBucket : PersistentCacheBucket
        {
            readonly TextCache m_owner;
            public TextBucket(TextCache owner, ICacheUpdateManager manager, CacheConfig config) : base(manager, config) { m_owner = owner; }
            protected override object createBucketContents()
            {
                if (m_owner.Fail) throw new InvalidOperationException("source down");
                // Each build numbers its contents, so results show how many builds have run.
                return "contents" + (++m_owner.Created);
            }
            /// <summary>
            /// A get with the test value "force" rebuilds whatever the source date says.
            /// </summary>
            protected override bool forceRefresh(object testValue) { return "force".Equals(testValue); }
        }

        [Fact]
        public void BucketCacheFillsTheMostActiveBucketsOnly()
        {
            // RefreshCheckInterval -1: the source date is asked on every get
            var config = new DateSpanCacheConfig { Capacity = 1, HalfLife = 600, Inertia = 1, RefreshCheckInterval = -1, DaysSpan = 7 };
            var cache = new DayCache(config, new EternalCacheUpdateManager());

            // The first find fills this week's bucket, and the next find reads from its table.
            Assert.Equal("v10", cache.find(new DateTime(2020, 1, 10)));
            Assert.Equal("v14", cache.find(new DateTime(2020, 1, 14)));   // same bucket, 8 to 14 January
            Assert.Equal(1, cache.Fills);                                     // the eternal source never refills
            Assert.Equal("v20", cache.find(new DateTime(2020, 2, 20)));   // a new, idle bucket stays empty
            // Direct counts the one read that bypassed a table.
            Assert.Equal(1, cache.Direct);
            // The cache's text reports how many buckets are full.
            Assert.Contains("Full buckets: 1", cache.ToString());

            // Clearing empties every bucket, so the next find in the first week refills it and
            // Fills becomes 2.
            cache.clearAllBuckets();
            Assert.Equal("v9", cache.find(new DateTime(2020, 1, 9)));
            Assert.Equal(2, cache.Fills);
        }

        [Fact]
        public void PersistentBucketRefreshesWhenTheSourceChanges()
        {
            var source = new Source();
            var cache = new TextCache(source, new CacheConfig { RefreshCheckInterval = -1 });
            // The first get builds the contents. The second sees an unchanged source date and
            // reuses them.
            Assert.Equal("contents1", cache.get());
            Assert.Equal("contents1", cache.get());
            source.Updated = source.Updated.AddDays(1);
            // A later source date triggers a rebuild.
            Assert.Equal("contents2", cache.get());
            Assert.Equal("contents3", cache.get("force"));

            cache.Fail = true;                              // a failed rebuild keeps what it had
            source.Updated = source.Updated.AddDays(1);
            Assert.Equal("contents3", cache.get());
        }
    }
}
