/*
 * Wraps one PersistentCacheBucket and forwards each get to it with an optional specifier; the
 * parameterless get passes null. The bucket is created through the subclass's createBucket on
 * first use. The update manager and config are stored so subclasses can hand them to the bucket
 * they create.
 */
using Sollavo.Util.Locking;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Cache {
    public abstract class SingleBucketCache {
        private ICacheUpdateManager m_updateManager;
        private CacheConfig m_cacheConfig;
        private PersistentCacheBucket m_bucket = null;

        public SingleBucketCache(ICacheUpdateManager updateManager, CacheConfig cacheConfig) {
            m_updateManager = updateManager;
            m_cacheConfig = cacheConfig;
        }

        public object get() {
            return get(null);
        }

        public object get(object specifier) {
            return Bucket.get(specifier);
        }

        protected abstract PersistentCacheBucket createBucket(object refreshTest);

        protected ICacheUpdateManager UpdateManager {
            get {
                return m_updateManager;
            }
        }

        protected CacheConfig CacheConfig {
            get {
                return m_cacheConfig;
            }
        }

        protected PersistentCacheBucket Bucket {
            get {
                if(m_bucket == null) {
                    // This getter passes null to createBucket; assigning null through the setter
                    // makes the next read create a fresh bucket.
                    m_bucket = createBucket(null);
                }
                return m_bucket;
            }
            set {
                m_bucket = value;
            }
        }
    }
}
