namespace Sollavo.Util.BaseTypes
{
	/// <summary>
	/// Provides typed operators that handle the null case more gracefully.
	/// </summary>
	/// <remarks>
	/// More specifically, this is designed to allow aggregation of data
	/// sets that may contain either all valid data, or a mix of valid and null data.  In the
	/// latter case, any nulls that are encountered are simply ignored.  An example of
	/// this usage would be to allow you to sum a collection of data where some of it
	/// might be null-valued, but you only want to sum the valid data.
	/// <para>
	/// Use HasValue() to test whether a value is null or not, and use AddIfNotNull() to
	/// aggregate the valid data while ignoring any nulls.  The AddIfNotNull() operator returns 
	/// TRUE if the data was added, or FALSE if it wasn't (because it was null).
	/// </para>
	/// </remarks>
	internal interface INullOp<T>
	{
		/// <summary>
		/// Tests whether a value is null or not
		/// </summary>
		/// <param name="value">The value to test</param>
		/// <returns>TRUE if the value is not null, otherwise FALSE if the value is null</returns>
		bool HasValue(T value);

		/// <summary>
		/// Adds the given value together with the current running total if the value is not null
		/// </summary>
		/// <param name="accumulator">The total is passed by reference, and will contain the total after the operation</param>
		/// <param name="value">The value to add to the total</param>
		/// <returns>TRUE if the value was not null, or FALSE if it was null</returns>
		bool AddIfNotNull(ref T accumulator, T value);
	}
}
