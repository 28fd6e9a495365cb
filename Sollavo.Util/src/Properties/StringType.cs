namespace Sollavo.Util.Properties
{
    /// <summary>
    /// An enum describing the type of string presented
    /// in order that formatting this appropriately, for
    /// example for tooltips
    /// </summary>
    public enum StringType
    {
        /// <summary>
        /// PlainText is zero, so it is the default for an unset value.
        /// </summary>
        PlainText,
        Xml,
        Html
    }
}
