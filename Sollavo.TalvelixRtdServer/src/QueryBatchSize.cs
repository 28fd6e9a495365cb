namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// The batch size of the preferences that means none was chosen.
    /// </summary>
    public enum QueryBatchSize
    {
        UNKNOWN_BATCH_SIZE = -1
    }
}
