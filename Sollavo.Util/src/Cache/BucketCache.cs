/*
 * Maps each lookup key to a bucket through the subclass's getBucketKey and creates buckets on
 * demand with makeBucket. Only the Capacity most active buckets are kept filled. A bucket sits in
 * one of two tables: full ones have IsCached set and serve from their contents, while empty ones
 * go to the source directly. Each find, between Lock.getLock and releaseLock on the cache, adds
 * any missing bucket and reranks all buckets by Activity. The bucket's own get runs after the
 * cache is released, so a slow fill does not happen inside that section.
 */
using Sollavo.Util.Locking;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Sollavo.Util.Cache {
    public abstract class BucketCache {
        /// <summary>
        /// Buckets allowed to hold contents, keyed by bucket key; after checkBuckets each bucket
        /// sits in exactly one of the two tables.
        /// </summary>
        private Hashtable m_fullBuckets = new Hashtable();
        private Hashtable m_emptyBuckets = new Hashtable();
        private ICacheUpdateManager m_updateManager;

        protected CacheConfig m_config;

        public BucketCache(CacheConfig config, ICacheUpdateManager updateManager) {
            this.m_config = config;
            this.m_updateManager = updateManager;
        }

        public object find(object key) {
            object result = null;
            object bucketKey = getBucketKey(key);
            CacheBucket bucket = null;

            Lock.getLock(this);
            try {
                bucket = (CacheBucket)m_fullBuckets[bucketKey];
                if (bucket == null)
                    bucket = (CacheBucket)m_emptyBuckets[bucketKey];

                if (bucket == null) {
                    // A new bucket has not been touched yet, so its Activity is 0 and it ranks
                    // lowest; with Capacity 2 and two busier buckets it goes to the empty table
                    // and this first lookup is served by getDirect.
                    bucket = makeBucket(bucketKey);
                    bucket.UpdateManager = m_updateManager;
                    bucket.Config = m_config;

                    m_emptyBuckets.Add(bucketKey, bucket);
                }

                checkBuckets();
            } finally {
                Lock.releaseLock(this);
            }

            if (bucket != null) {
                // Runs outside the cache section; the bucket handles its own refresh and locking.
                result = bucket.get(key);
            }
            return result;
        }

        private void addScores(SortedList scores, Hashtable buckets) {
            foreach (CacheBucket bucket in buckets.Values) {
                float score = bucket.Activity;
                // SortedList.Add throws on a key it already holds, so equal scores are nudged
                // apart; two buckets at 0.5 become 0.5 and 0.50001.
                while (scores.Contains(score)) {
                    // we're gonna make sure all scores are unique, by incrementing the existing 
                    // score by a tiny increment
                    score += 0.00001f;
                }
                scores.Add(score, bucket);
            }
        }

        private void checkBuckets() {
            SortedList scores = new SortedList();
            addScores(scores, m_fullBuckets);
            addScores(scores, m_emptyBuckets);

            int buckets = scores.Count;

            // Scores run from lowest to highest and buckets counts the places left from the top,
            // so only the last Capacity buckets are cached; with five buckets and Capacity 2,
            // counts 5, 4 and 3 send the first three to the empty table and counts 2 and 1 fill
            // the two busiest.
            foreach (CacheBucket bucket in scores.Values) {
                if (buckets <= m_config.Capacity) {
                    if (m_emptyBuckets.Contains(bucket.Key)) {
                        m_emptyBuckets.Remove(bucket.Key);
                    }

                    if (!m_fullBuckets.Contains(bucket.Key)) {
                        m_fullBuckets.Add(bucket.Key, bucket);
                        // Setting IsCached empties the bucket and clears its fill date, so it is
                        // set only when a bucket changes table.
                        bucket.IsCached = true;
                    }
                } else {
                    if (m_fullBuckets.Contains(bucket.Key)) {
                        m_fullBuckets.Remove(bucket.Key);
                    }

                    if (!m_emptyBuckets.Contains(bucket.Key)) {
                        m_emptyBuckets.Add(bucket.Key, bucket);
                        bucket.IsCached = false;
                    }
                }

                buckets--;
            }
        }

        public void clearAllBuckets() {
            Lock.getLock(this);
            try {
                m_fullBuckets.Clear();
                m_emptyBuckets.Clear();
            } finally {
                Lock.releaseLock(this);
            }
        }

        /// <summary>
        /// The argument is looked up directly as a bucket key, without going through getBucketKey.
        /// </summary>
        public void clearBucket(object key) {
            Lock.getLock(this);
            try {
                if (m_fullBuckets.ContainsKey(key))
                    m_fullBuckets.Remove(key);

                if (m_emptyBuckets.ContainsKey(key))
                    m_emptyBuckets.Remove(key);
            } finally {
                Lock.releaseLock(this);
            }
        }

        public override String ToString() {
            StringBuilder sb = new StringBuilder();
            sb.Append("Bucket Cache:\n");
            sb.Append("  Full buckets: " + m_fullBuckets.Count + "\n");
            sb.Append("==========\n");
            foreach (CacheBucket bucket in m_fullBuckets.Values) {
                sb.Append(bucket.ToString() + "\n");
            }
            sb.Append("  Empty buckets: " + m_emptyBuckets.Count + "\n");
            sb.Append("==========\n");
            foreach (CacheBucket bucket in m_emptyBuckets.Values) {
                sb.Append(bucket.ToString() + "\n");
            }

            return sb.ToString();
        }

        protected abstract Object getBucketKey(Object key);

        protected abstract CacheBucket makeBucket(Object bucketKey);
    }
}
