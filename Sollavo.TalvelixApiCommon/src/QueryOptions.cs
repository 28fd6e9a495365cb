namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// Options that modify how a query is processed.
    /// </summary>
    public class QueryOptions
    {
        /// <summary>
        /// Immutable once constructed.
        /// </summary>
        public QueryOptions(bool byPassCache, bool prePopulateCache)
        {
            ByPassCache = byPassCache;
            PrePopulateCache = prePopulateCache;
        }

        public bool ByPassCache
        {
            get;
            private set;
        }

        public bool PrePopulateCache
        {
            get;
            private set;
        }
    }
}
