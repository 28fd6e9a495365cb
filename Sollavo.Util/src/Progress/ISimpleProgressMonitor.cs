using System;

namespace Sollavo.Util.Progress
{
	//======================================================================
	/// <summary>
	/// Defines a simple progress monitoring interface that is loosely modelled
	/// after BES' IProgressMonitor (found in ReportInterfaces.dll).
	/// 
	/// The intended use is that the client will
	/// use "init()" to begin the progress monitoring, then
	/// call "increment()" repetitively to move the progress bar forward one
	/// step at a time until the underlying activity is complete.  If the user
	/// cancels the operation, then "IsCancelled" will return true, and the client
	/// must terminate processing.  Once the client is finished, it must call
	/// "finish()" so that the dialog will disposed and the state of the progress
	/// management object gets reset.
	/// </summary>
	/// <seealso cref="IProgressOwner"/>
	public interface ISimpleProgressMonitor
	{
        //------------------------------------------------------------------
        #region Signature

        /// <summary>
        /// Called to initiate Progress Monitoring.
        /// </summary>
        /// <param name="title">
        /// A user-readable title for this operation that will appear in the progress panel's title bar.
        /// </param>
        /// <param name="totalCount">
        /// The total number of items or steps required to complete the operation.
        /// </param>
        void init(string title, int totalCount);

		/// <summary>
		/// Called to display a message that indicates what stage of processing is
		/// currently underway.  The message will appear in the progress bar.
		/// </summary>
		/// <param name="msg">The message to be displayed.</param>
		void message(string msg);

		/// <summary>
		/// Called to indicate that the underlying set of work has progressed forward one increment.
		/// </summary>
		/// <param name="amount">amount to increment by.  If an amount of 1 is passed, then normally
		/// a terse message would be displayed to indicate that the underlying process is proceeding.
		/// If a larger amount is specified, then a more comprehensive message will be displayed.</param>
		void increment(int amount);

		/// <summary>
		/// Called to indicate that the underlying set of work has progressed forward one increment.
		/// </summary>
		/// <param name="amount">amount to increment by.  If an amount of 1 is passed, then normally
		/// a terse message would be displayed to indicate that the underlying process is proceeding.
		/// If a larger amount is specified, then a more comprehensive message will be displayed.</param>
		/// <param name="msg">The message to be displayed in the progress bar.</param>
		void increment(int amount, string msg);

		/// <summary>
		/// Tests whether the user has cancelled the process or not.
		/// </summary>
		bool IsCancelled {get;}

		/// <summary>
		/// Once a client initiates a progress monitoring it must call finish() to indicate
		/// that the process has completed - even if the client did not run to completion. 
		/// </summary>
		void finish();

        /// <summary>
        /// Called to display a terminative functional, ie: non-exception, error
        /// </summary>
        /// <param name="msg"></param>
        void fatalError(string msg);
		#endregion
		//------------------------------------------------------------------
	}
}
