namespace Sollavo.Util.Scheduling
{
	/// <summary>
	/// Defines the signature for an object that can define a schedule indicating when it
	/// should be updated.
	/// </summary>
	public interface IScheduled
	{
        /// <summary>
        /// The actual schedule may be one of many different types.  In order to govern which one
        /// is in effect, it is recommended that the Schedule itself should disallow changes to
        /// its type once it has been allocated to an object.
        /// </summary>
        Schedule Schedule { get; }
	}
}
