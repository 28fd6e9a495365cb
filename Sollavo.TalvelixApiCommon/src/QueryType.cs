namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// The following enumerated constants indicates what type of query is being made.
    /// </summary>
    public enum QueryType : int
    {
        /// <summary>
        /// present data query.
        /// </summary>
        Data = 0,

        /// <summary>
        /// update query.
        /// </summary>
        Refresh = 1
    }
}
