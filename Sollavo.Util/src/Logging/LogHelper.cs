using System;
using System.Diagnostics;
using NSpring.Logging;
using NSpring.Logging.EventFormatters;

namespace Sollavo.Util.Logging
{
    public class LogHelper
    {
        private static Logger s_logger;

        private LogHelper()
        {
            //prevent instantiating a log helper object
        }

        /// <summary>
        /// Runs once, before the first use of LogHelper. The debug logger therefore exists before
        /// any debug call.
        /// </summary>
        static LogHelper()
        {
            initialiseSystemLogger();
        }

        //
        // I would prefer my properties to have private setters so it would not need this comment;
        // but there does not seem to be a clear way to configure the system using standard
        // config file mechanisms.
        static public IBaseLog Log { get; set; }

        /// <summary>
        /// Log stays null until a caller assigns it. Until then these methods do nothing.
        /// </summary>
        static public void log(string message, string category, LogLevel level)
        {
            if (Log != null)
            {
                Log.log(message, category, level);
            }
        }

        static public void log(string message, LogLevel level)
        {
            if (Log != null)
            {
                Log.log(message, level);
            }
        }

        static public void log(Exception e)
        {
            if (Log != null)
            {
                Log.log(e);
            }
        }

        /// <summary>
        /// Calls are dropped from callers built without DEBUG, along with the evaluation of their
        /// arguments.
        /// </summary>
        [Conditional("DEBUG")]
        static public void debug(string message, string category)
        {
            if (DebugLogger != null)
            {
                DebugLogger.Log(NSpring.Logging.Level.Debug, message, category);
            }
        }

        private static Logger DebugLogger
        {
            get
            {
                return s_logger;
            }
        }

        private static void initialiseSystemLogger()
        {
            if (s_logger == null)
            {
                // Writes to the console, and buffering is turned off below. This overrides the
                // SystemDebugLogger default, so each event appears at once.
                s_logger = new SystemDebugLogger(new TextWriterTraceListener(Console.Out));
                // Gives lines like "<timestamp> [DEBUG] message".
                s_logger.EventFormatter = new PatternEventFormatter(
                    "{timestamp} [{levelName:case=upper}] {message}");
                s_logger.IsBufferingEnabled = false;
                s_logger.Open();
            }
        }
    }
}
