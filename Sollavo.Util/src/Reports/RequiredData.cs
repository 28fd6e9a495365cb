namespace Sollavo.Util.Reports
{
    /// <summary>
    /// A byte identifier the UX client uses to represent the given dataset
    /// </summary>
    public enum RequiredData : byte
    {
        /// <summary>
        /// The client reads these byte values, so members must keep their numbers.
        /// </summary>
        None = 78, // N
        Instrument = 70, // F
        MarketArea = 82
    }
}
