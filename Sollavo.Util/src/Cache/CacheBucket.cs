/*
 * Holds one bucket of a BucketCache, made of two parts: an activity score that decays over time
 * and rises on each access, and contents held by the subclass that are filled from the source
 * while the bucket is cached. get first calls touch to update the score. It then either serves
 * from the contents after refreshBucket, or calls getDirect when the bucket is not cached. The
 * owner must set UpdateManager and Config before the first get, because touch, Activity and
 * refreshBucket all read them.
 */
using Sollavo.Util.Locking;
using System;
using System.Linq;
using System.Text;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Cache {
    public abstract class CacheBucket : ICacheBucket {
        private object m_bucketKey;

        /// <summary>
        /// Source update date of the last fill; DateTime.MinValue marks a bucket never filled,
        /// which refreshBucket treats as needing an initial fill.
        /// </summary>
        protected DateTime m_filledOn;
        private DateTime m_checkedOn;
        private DateTime m_lastAccessed;

        private CacheConfig m_config;

        /// <summary>
        /// Score between 0 and 1 as of m_lastAccessed; Activity decays it from there.
        /// </summary>
        private float m_activityAtLastHit;

        protected bool m_isCached;

        private ICacheUpdateManager m_updateManager;

        public CacheBucket(object bucketKey) {
            m_bucketKey = bucketKey;
            m_checkedOn = DateTime.MinValue;
            m_filledOn = DateTime.MinValue;
            m_lastAccessed = DateTime.MinValue;
        }

        public ICacheUpdateManager UpdateManager {
            set {
                m_updateManager = value;
            }
        }

        public CacheConfig Config {
            set {
                m_config = value;
            }
        }

        public DateTime FilledOn {
            get {
                return m_filledOn;
            }
        }

        public virtual DateRange ValueRange {
            get {
                return DateRange.NullRange;
            }
        }

        private void touch() {
            float activityBefore = Activity;

            double timeSinceLastAccess;
            if (m_lastAccessed == DateTime.MinValue) {
                // A first access counts as one half-life since the previous one.
                timeSinceLastAccess = 1;
            } else {
                timeSinceLastAccess = (DateTime.Now - m_lastAccessed).TotalSeconds / m_config.HalfLife;
            }

            // The boost is the headroom 1 minus activity, halved once per half-life since the last
            // access and divided by Inertia, so quick repeat hits push toward 1. With Inertia 4, a
            // first access gives 1/2/4 = 0.125; a second access one half-life later starts from
            // 0.0625 and adds 0.9375/2/4, about 0.117, for about 0.180.
            float inertiaScore = Convert.ToSingle((1f - activityBefore) / Math.Pow(2d, timeSinceLastAccess) / m_config.Inertia);
            float adjustedScore = activityBefore + inertiaScore;
            // The clamp keeps the score within 0 and 1 even when Inertia is below 1.
            m_activityAtLastHit = Math.Max(0f, Math.Min(1f, adjustedScore));

            m_lastAccessed = DateTime.Now;
        }

        public float Activity {
            get {
                // HalfLife is in seconds: a score of 0.8 at the last hit reads 0.2 after two
                // half-lives, for example 120 s later with HalfLife 60.
                double timeSinceLastAccess = (DateTime.Now - m_lastAccessed).TotalSeconds / m_config.HalfLife;
                return Convert.ToSingle(m_activityAtLastHit / Math.Pow(2d, timeSinceLastAccess));
            }
        }

        /* ICacheBucket members */
        public object Key { get { return m_bucketKey; } }

        public bool IsCached {
            get {
                return m_isCached;
            }
            set {
                // Any assignment discards the contents and the fill date, so the next cached get
                // starts with an initial fill.
                emptyBucket();
                m_filledOn = DateTime.MinValue;
                m_isCached = value;
            }
        }

        public object get(object key) {
            // Touching before either branch lets uncached buckets gain activity too, which is how
            // they climb back into the cache.
            touch();
            if (m_isCached) {
                refreshBucket();
                return getFromBucket(key);
            } else {
                return getDirect(key);
            }
        }

        protected virtual void refreshBucket() {
            bool initialFill = (!m_isCached || m_filledOn == DateTime.MinValue);
            TimeSpan timeSinceLastCheck = DateTime.Now - m_checkedOn;
            // The test runs once without Lock.getLock, to skip locking when nothing is due, and
            // again after it against dates that may have changed meanwhile.
            if (initialFill || timeSinceLastCheck > new TimeSpan(0, 0, m_config.RefreshCheckInterval)) {
                Lock.getLock(this);
                try {
                    timeSinceLastCheck = DateTime.Now - m_checkedOn;
                    initialFill = (!m_isCached || m_filledOn == DateTime.MinValue);
                    if (initialFill || timeSinceLastCheck > new TimeSpan(0, 0, m_config.RefreshCheckInterval)) {
                        DateTime sourceUpdated = m_updateManager.getSourceUpdateDate(this);
                        if (initialFill || sourceUpdated > m_filledOn) {
                            emptyBucket();
                            fillBucket();
                            // The stored date is the source's, not now, so later checks compare
                            // source dates with source dates.
                            m_filledOn = sourceUpdated;
                        }
                        // Moves on even when nothing was refilled, so the next source check waits
                        // a full interval.
                        m_checkedOn = DateTime.Now;
                    }
                } finally {
                    Lock.releaseLock(this);
                }
            }
        }

        public override string ToString() {
            StringBuilder sb = new StringBuilder();

            sb.Append("Cache Bucket : ");
            sb.Append(m_bucketKey.ToString());
            sb.Append("\nFilled at: ");
            sb.Append(m_filledOn);
            sb.Append("\nChecked at: ");
            sb.Append(m_checkedOn);
            sb.Append("\nLast accessed at: ");
            sb.Append(m_lastAccessed);
            sb.Append("\nActivity (at last hit) : ");
            sb.Append(Activity);
            sb.Append(" (");
            sb.Append(m_activityAtLastHit);
            sb.Append(")\n");
            return sb.ToString();
        }

        protected abstract void fillBucket();

        protected abstract void emptyBucket();

        protected abstract object getFromBucket(object key);

        /// <summary>
        /// Serves a key without the bucket's contents; get uses it whenever IsCached is false.
        /// </summary>
        protected abstract object getDirect(object key);
    }
}
