using Sollavo.Util.Locking;
using System;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Cache {
    /// <summary>
    /// A PersistentCacheBucket is a cache entry which does not have an associated key.
    /// It contains an object which is updated over time, but which can also be flushed and re-created,
    /// if needed (because the underlying data changes).
    /// 
    /// Cache users delegate the responsibility of object creation to the cache.  When someone asks for the contents of
    /// the cache bucket they do so through the use of a specifier object.  This specifer is not mandatory - it is entirely
    /// possible to ask for the contents using a null specifier, if only a single content type will be required throughout the map.
    /// However, in cases where the contents may vary based on one or more dimensions, the specifier can be used to identify the
    /// desired object.  It is then up to the caller to manage cache entries which do NOT depend solely on the specifier.  For example, 
    /// it is acceptable to use a cache for holding images where the specifier identifies the image and a seperate object identifies the size.  
    /// However, it is NOT acceptable to use cache for holding images where teh specifier identifies the size and a seperate object identifies the image.
    /// 
    /// The first form could use two seperate caches, provided the cost of cache management does not offset the benefit of caching.
    /// The second form would not be a good candidate for any implementation of cache.
    /// </summary>

    public abstract class PersistentCacheBucket : ICacheBucket {
        /// <summary>
        /// Single-item bucket with no activity tracking. Refreshes are checked on each get, at most
        /// once per RefreshCheckInterval, unless forceRefresh asks for one.
        /// </summary>
        private DateTime m_checkedOn;
        private DateTime m_filledOn;

        protected ICacheUpdateManager m_updateManager;
        private CacheConfig m_cacheConfig;
        protected object m_containedItem;

        public PersistentCacheBucket(ICacheUpdateManager updateManager, CacheConfig cacheConfig) {
            m_updateManager = updateManager;
            m_cacheConfig = cacheConfig;
            m_checkedOn = DateTime.MinValue;
            m_filledOn = DateTime.MinValue;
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

        public object get(object specifier) {
            refreshBucket(specifier);
            return getFromBucket(specifier);
        }

        /// <summary>
        /// New content is built before the old is released, and the swap happens only on success.
        /// If creation throws, the old item stays and the check time still advances, so the retry
        /// waits a full interval.
        /// </summary>
        private void refreshBucket(object specifier) {
            object newContent = null;
            DateTime updatedOn = DateTime.MinValue;
            try {
                if (forceRefresh(specifier)) {
                    newContent = createBucketContents();
                    updatedOn = DateTime.Now;
                } else if (DateTime.Now - m_checkedOn > new TimeSpan(0, 0, m_cacheConfig.RefreshCheckInterval)) {
                    DateTime sourceUpdated = m_updateManager.getSourceUpdateDate(this);
                    if (sourceUpdated > m_filledOn) {
                        newContent = createBucketContents();
                        updatedOn = sourceUpdated;
                    }
                }
            } catch {
                // we weren't able to create the bucket content, we'll just keep going with what
                // we already have.  A bucket is a cache entry, not a guarantee of presence!
            } finally {
                m_checkedOn = DateTime.Now;
            }

            // MinValue marks "nothing new built". A successful build that returns null still
            // replaces the item, and getFromBucket then creates it lazily.
            if (DateTime.MinValue != updatedOn) {
                releaseBucketContents();
                m_containedItem = newContent;
                m_filledOn = updatedOn;
            }
        }

        /// <summary>
        /// Lets derived buckets demand an immediate rebuild for a given specifier, bypassing the
        /// interval and source date checks.
        /// </summary>
        protected virtual bool forceRefresh(object testValue) {
            /* the spec is that you MUST create the object early if asked.  We'll leave it to the derived classes
             * to override this feature if needed
             */
            return false;
        }

        /// <summary>
        /// The key is ignored here: one item serves every specifier unless a subclass overrides
        /// this.
        /// </summary>
        protected virtual object getFromBucket(object key) {
            if (m_containedItem == null) {
                m_containedItem = createBucketContents();
            }
            return m_containedItem;
        }

        protected virtual void releaseBucketContents() {
            m_containedItem = null;
        }

        protected abstract object createBucketContents();
    }
}
