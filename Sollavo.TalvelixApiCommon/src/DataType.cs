namespace Sollavo.TalvelixApiCommon
{
    /// <summary>
    /// The following enumerated constants indicate what type of data record is being returned.
    /// </summary>
    public enum DataType : int
    {

        /// <summary>
        /// This standard data (e.g. reported data, reported estimates)
        /// </summary>
        Data = 0,        

        /// <summary>
        /// In day trading data.
        /// </summary>
        IntradayData = 1,

        /// <summary>
        /// Pending data (reported data collected from the exchanges/sources)
        /// </summary>
        PendingData = 2,

        /// <summary>
        /// This is standard data from DIME database, like Retro Ad and Products
        /// </summary>
        DIMEData = 3,

        /// <summary>
        /// IFlo data
        /// </summary>
        BondPricingData = 4,

        /// <summary>
        /// UNKNOWN data type.
        /// </summary>
        UNKNOWN = 99 //Must be last value

    }
}
