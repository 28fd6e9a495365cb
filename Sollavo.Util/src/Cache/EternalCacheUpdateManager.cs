/*
 * Reports the same date, one day after DateTime.MinValue, for every bucket, so a CacheBucket fills
 * once and never sees a newer source; MinValue itself would read as never filled.
 */
using Sollavo.Util;
using System;

namespace Sollavo.Util.Cache {
    public class EternalCacheUpdateManager : ICacheUpdateManager {
        public EternalCacheUpdateManager() { /* empty constructor */}

        //
        // METHODS
        //

        public DateTime getSourceUpdateDate(ICacheBucket bucket) {
            return DateTime.MinValue.AddDays(1.0);
        }
    }
}
