namespace Sollavo.Util.Charts
{
    /// <summary>
    /// An enum describing the type a minimum interval size is expressed in within a chart
    /// </summary>
    public enum ChartMinSizeType
    {
        /// <summary>
        /// Auto is zero, so an unassigned value reads as Auto, not NotSet.
        /// </summary>
        Auto,
        Number,
        Years,
        Months,
        Weeks,
        Days,
        Hours,
        Minutes,
        Seconds,
        Milliseconds,
        NotSet
    }
}
