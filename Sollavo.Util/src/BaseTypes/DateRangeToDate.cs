using System;

namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// Describes the interval that has elapsed since the start of a particular year, quarter or month. 
	/// </summary>
	[Serializable]
	public enum DateRangeToDate
	{
		/// <summary>
		/// No relevant interval
		/// </summary>
		None,
		/// <summary>
		/// The interval since the start of a calendar year
		/// </summary>
		YearToDate,
		/// <summary>
		/// The interval since the start of a calendar quarter
		/// </summary>
		QuarterToDate,
		/// <summary>
		/// The interval since the start of a calendar month
		/// </summary>
		MonthToDate
	}
}
