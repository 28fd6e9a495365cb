namespace Sollavo.TalvelixClientCommon.Forms
{
    /// <summary>
    /// The buttons a SuppressableMessageBox offers.
    /// </summary>
    public enum SuppressableMessageBoxButtons
    {
        OK,
        YesNo
    }
}
