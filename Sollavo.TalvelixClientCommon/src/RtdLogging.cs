using System;
using System.Collections.Generic;
using System.IO;
using NSpring.Logging;

namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// Logging of the add-in, its worksheet functions and the RTD server: one daily file,
    /// ApplicationLog_&lt;application&gt;_&lt;yyyyMMdd&gt;.txt, in a folder of the user's Documents, and
    /// optionally the event log. The loggers open on first use; the static methods take a null
    /// instance and then log nothing, so callers can log before logging is set up.
    /// </summary>
    public class RtdLogging
    {
        private const string DEFAULT_LOG_DIRECTORY_NAME = "GARRALIN Caldera Toolkit";

        private readonly string m_applicationName;
        private readonly string m_logDirectoryName;
        private readonly bool m_logFileEnabled;
        private readonly Level m_logFileLevel;
        private readonly bool m_eventLogEnabled;
        private readonly Level m_eventLogLevel;
        private List<Logger> m_loggers;

        public RtdLogging(string applicationName)
            : this(applicationName, DEFAULT_LOG_DIRECTORY_NAME)
        {
        }

        public RtdLogging(string applicationName, string logDirectoryName)
            : this(applicationName, true, Level.Info.Name, false, Level.Exception.Name, logDirectoryName)
        {
        }

        /// <summary>
        /// The levels are level names ("Info", "Exception" ...); an unknown name gives Info for
        /// the file and Exception for the event log.
        /// </summary>
        public RtdLogging(string applicationName, bool logFileEnabled, string logFileLevel,
            bool eventLogEnabled, string eventLogLevel, string logDirectoryName)
        {
            m_applicationName = applicationName;
            m_logDirectoryName = string.IsNullOrEmpty(logDirectoryName) ? DEFAULT_LOG_DIRECTORY_NAME : logDirectoryName;
            m_logFileEnabled = logFileEnabled;
            m_logFileLevel = Level.GetLevel(logFileLevel) ?? Level.Info;
            m_eventLogEnabled = eventLogEnabled;
            m_eventLogLevel = Level.GetLevel(eventLogLevel) ?? Level.Exception;
        }

        public string LogDirectoryPath
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), m_logDirectoryName); }
        }

        /// <summary>
        /// True when a file or event-log logger is on. Reading it opens the loggers.
        /// </summary>
        public bool LoggingEnabled
        {
            get { return Loggers.Count > 0; }
        }

        public bool CanLogLevel(Level level)
        {
            foreach (Logger logger in Loggers)
            {
                if (level.Priority >= logger.Level.Priority)
                    return true;
            }
            return false;
        }

        public void Log(Level level, string message)
        {
            foreach (Logger logger in Loggers)
                logger.Log(new Event(level, message, m_applicationName));
        }

        public void Log(Exception ex)
        {
            foreach (Logger logger in Loggers)
                logger.Log(new Event(Level.Exception, ex.ToString(), m_applicationName, ex));
        }

        /// <summary>
        /// Closes the loggers; the next log call opens them again.
        /// </summary>
        public void RefreshLoggers()
        {
            Close();
        }

        public void Close()
        {
            lock (this)
            {
                if (m_loggers != null)
                {
                    foreach (Logger logger in m_loggers)
                        logger.Close();
                    m_loggers = null;
                }
            }
        }

        private List<Logger> Loggers
        {
            get
            {
                lock (this)
                {
                    if (m_loggers == null)
                    {
                        var loggers = new List<Logger>();
                        if (m_logFileEnabled)
                        {
                            loggers.Add(new FileLogger(Path.Combine(LogDirectoryPath, "ApplicationLog_" + m_applicationName + "_{date}.txt")) { Level = m_logFileLevel });
                        }
                        if (m_eventLogEnabled)
                        {
                            loggers.Add(new EventLogLogger(m_logDirectoryName) { Level = m_eventLogLevel });
                        }
                        foreach (Logger logger in loggers)
                            logger.Open();
                        m_loggers = loggers;
                    }
                    return m_loggers;
                }
            }
        }

        public static void LogMessage(RtdLogging logging, string message)
        {
            LogMessage(logging, Level.Info, message);
        }

        /// <summary>
        /// The message is a format only when arguments are given, so braces in a plain message
        /// are written as they are.
        /// </summary>
        public static void LogMessage(RtdLogging logging, Level level, string format, params object[] args)
        {
            if (logging != null)
            {
                logging.Log(level, args != null && args.Length > 0 ? string.Format(format, args) : format);
            }
        }

        public static void LogError(RtdLogging logging, Exception ex)
        {
            if (logging != null)
            {
                logging.Log(ex);
            }
        }
    }
}
