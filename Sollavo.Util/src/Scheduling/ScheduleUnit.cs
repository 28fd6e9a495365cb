namespace Sollavo.Util.Scheduling
{
	/// <summary>
	/// Enumerates the different ways that the unit of a schedule can be represented.
	/// </summary>
	public enum ScheduleUnit
	{
		/// <summary>
		/// Days is zero, so it is the default for an unset unit.
		/// </summary>
		Days,
		Weeks,
		Months,
		Years
	}
}
