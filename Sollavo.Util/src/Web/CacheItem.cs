/*
 * Pairs a cached object with the time at which it expires.
 */
using System;

namespace Sollavo.Util.Web
{
    [Serializable]
    class CacheItem
    {
        public object Item;
        public DateTime Expires;
    }
}
