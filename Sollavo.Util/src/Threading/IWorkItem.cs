using System;

namespace Sollavo.Util.Threading
{
	/// <summary>
	/// Specifies the interface that must be supported by items to be
	/// added to a JobQueue instance.
	/// </summary>
	public interface IWorkItem : IComparable<IWorkItem>
	{
		/// <summary>
		/// Gets or sets the callback method that is to be used by
		/// the queue to perform the task.  This is an Action&lt;IWorkItem&gt;
		/// delegate that takes an IWorkItem as it's argument.
		/// </summary>
		Action<IWorkItem> Callback
		{
			// The queue calls this with the item itself; the order of items comes from CompareTo.
			get;
			set;
		}
	}
}
