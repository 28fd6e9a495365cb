using System.Resources;

namespace Sollavo.Util.Logging
{
	/// <summary>
	/// Enumerates the different message levels used by the application.
	/// </summary>
	public enum LogLevel
	{
		/// <summary>
		/// Reports all messages to the log.
		/// </summary>
		ALL,

		/// <summary>
		/// Reports informational entries.
		/// </summary>
		INFO,

		/// <summary>
		/// Reports messages of "warning" severity.
		/// </summary>
		WARNING,

		/// <summary>
		/// Reports exceptional occurances of "error" severity.
		/// </summary>
		EXCEPTION,

		/// <summary>
		/// Reports messages of "debug" severity.
		/// </summary>
		DEBUG
	}

}
