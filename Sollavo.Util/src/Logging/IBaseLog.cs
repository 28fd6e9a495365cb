using System;

namespace Sollavo.Util.Logging
{
    /// <summary>
    /// Defines the minimum requirements of any log.  All logs should
    /// implement at least what is specified in this interface.
    /// </summary>
    public interface IBaseLog
    {
        /// <summary>
        /// Performs whatever initializations are required in order to get the log
        /// to the point where it can be used.  Typically, this would involve opening
        /// resources to files or databases.
        /// <para>
        /// Opening a log may be a time-consuming operation, so a log can typically be
        /// opened once and then kept opened during the life of the application.  This
        /// saves the cost of repeatedly opening and closing the log.
        /// </para>
        /// </summary>
        void open();

        /// <summary>
        /// Closes the log and releases all associated resources.
        /// </summary>
        void close();

        /// <summary>
        /// Logs anthe entry with an associated message and category.  The message will typically
        /// identify some specific incident or occurrence that has transpired.  The category will
        /// provide a high-level grouping that can be used for filtering.  Whether any of these
        /// strings are recorded at all depends on the underlying logging configuration.
        /// </summary>
        /// <param name="message">The detailed message used to describe the message that
        /// will appear in the log.</param>
        /// <param name="category">The message category used to represent a high-level
        /// grouping that facilitates filtering messages in the log.</param>
        /// <param name="level"></param>
        void log(string message, string category, LogLevel level);

        /// <summary>
        /// Logs anthe entry with an associated message.  The message will typically
        /// identify some specific incident or occurrence that has transpired.  Whether
        /// the message is recorded at all depends on the underlying logging configuration.
        /// </summary>
        /// <param name="message">The detailed message used to describe the message that
        /// will appear in the log.</param>
        void log(string message, LogLevel level);

        /// <summary>
        /// Logs the stack trace of the specified exception.
        /// </summary>
        void log(Exception e);
    }

}
