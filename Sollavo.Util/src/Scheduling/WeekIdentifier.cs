namespace Sollavo.Util.Scheduling
{
	/// <summary>
	/// Enumerates the different ways in which a particular week within the month can be specified.
	/// </summary>
	public enum WeekIdentifier
	{
        First,
        Second,
        Third,
        Fourth,
        /// <summary>
        /// Names the final week, however many weeks the month has.
        /// </summary>
        Last
	}
}
