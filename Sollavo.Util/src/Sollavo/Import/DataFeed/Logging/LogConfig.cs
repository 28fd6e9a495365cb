using System;
using System.IO;
using Sollavo.Util;
using NSpring.Logging;
using Sollavo.Util.Configuration;
using System.Collections;
using System.Xml.Serialization;


namespace Sollavo.Import.DataFeed.Logging
{
    /// <summary>
    /// Summary description for LogConfig.
    /// </summary>
    public class LogConfig : Config
    {
        private static LogConfig m_instance;
        private string m_logDatabaseMachineName;
        private string m_logDatabaseName;
        private string m_logDirectory;

        /// <summary>
        /// Default file name, used unless the loaded configuration sets another.
        /// </summary>
        private string m_logFileName = "import.txt";
        private string m_logSMTPServer;
        private string m_logToEmailAddress;
        private string m_logFromEmailAddress;
        private string m_logEmailLevel; //the user facing string representation of the database level

        private ArrayList m_emailLogFilters = new ArrayList(); //lines that should have emails sent to users
        /// <summary>
        /// Used until LogDatabaseLevelDescription is set to a non-null value.
        /// </summary>
        private Level m_databaseLogLevel = Level.Verbose;

        /// <summary>
        /// Level string value used to find the report log level for this instance (config elements)
        /// </summary>
        private string m_logReportLevelName = "REPORT";
        /// <summary>
        /// Priority to use foruse by the logger when creating the report Level
        /// </summary>
        private int m_logReportLevelPriority;
        /// <summary>
        /// The Level object to use for the report message level
        /// </summary>
        private Level m_logReportLevel; 
        /// <summary>
        /// Level string value used to find the abort log level for this instance (config elements)
        /// </summary>
        private string m_logAbortLevelName = "ABORT";
        /// <summary>
        /// Priority to use foruse by the logger when creating the abort Level
        /// </summary>
        private int m_logAbortLevelPriority;
        /// <summary>
        /// The Level object to use for the abort message level
        /// </summary>
        private Level m_logAbortLevel;

        /// <summary>
        /// Whether the logger should use environment newlines or the hard carriage retuns that appear in log files
        /// </summary>
        private bool m_logUseEnvNewLine;

        /// <summary>
        /// This environment or application
        /// </summary>
        private string m_logEventLogApplicationName;
        
        /// <summary>
        /// The minimum event log level used to determine whether or not an SSRS event log should be saved off 
        /// for the execution of the import.
        /// </summary>
        private string m_logEventLogLevel;
        
        /// <summary>
        /// Setting this through the property also recomputes m_databaseLogLevel. Assigning the
        /// field directly does not.
        /// </summary>
        private string m_databaseLogLevelDescription;


		public string EmailLogPattern { get; set; }


        /// <summary>
        /// Needed for XML serialization and by Clone. It does not load any configuration file.
        /// </summary>
        public LogConfig() {}

        /// <summary>
        /// Constructor that should be used. Its not necessary to instantiate the config class. This should just be called
        /// as a static method before using the singleton getInstance()
        /// </summary>
        /// <param name="dirName">Local directory path where config file is located</param>
        public LogConfig( string dirName ) : base( dirName, "log_config.xml" )
        {
        }


        /// <summary>
        /// Initialize a static singleton. Please call this method instead of creating a new instance.
        /// </summary>
        /// <param name="dirName"></param>
        public static void initConfig( string dirName )
        {
            // Replaced at once by the object that load returns, so the instance built from dirName
            // is only used to do the loading.
            m_instance = new LogConfig( dirName );
            m_instance = (LogConfig)m_instance.load();
        }


        /// <summary>
        /// Intialize a static singleton
        /// </summary>
        /// <returns></returns>
        public static LogConfig getInstance()
        {
            // Whatever checkInstance returns becomes the stored singleton, even if it is a
            // different object.
            m_instance = (LogConfig)checkInstance( m_instance );
            return m_instance;
        }

        /// <summary>
        /// Copies the listed properties into a fresh instance. EmailLogPattern and the cached Level
        /// objects are not copied; the clone builds its levels from the copied names and priorities
        /// on first use.
        /// </summary>
        public LogConfig Clone()
        {
            LogConfig newConfig = new LogConfig();

            newConfig.LogAbortLevelName = LogAbortLevelName;
            newConfig.LogAbortLevelPriority = LogAbortLevelPriority;
            // Setting this through the property also recomputes the clone's database Level.
            newConfig.LogDatabaseLevelDescription = LogDatabaseLevelDescription;
            newConfig.LogDatabaseMachineName = LogDatabaseMachineName;
            newConfig.LogDatabaseName = LogDatabaseName;
            newConfig.LogDirectory = LogDirectory;
            // A new list, so adding or removing filters on the clone does not change this
            // instance's list. The elements themselves are shared.
            newConfig.LogEmailFilterList = new ArrayList( LogEmailFilterList );
            newConfig.LogEmailLevel = LogEmailLevel;
            newConfig.LogEventLogApplicationName = LogEventLogApplicationName;
            newConfig.LogEventLogLevel = LogEventLogLevel;
            newConfig.LogFileName = LogFileName;
            newConfig.LogFromEmailAddress = LogFromEmailAddress;
            newConfig.LogReportLevelName = LogReportLevelName;
            newConfig.LogReportLevelPriority = LogReportLevelPriority;
            newConfig.LogSMTPServer = LogSMTPServer;
            newConfig.LogToEmailAddress = LogToEmailAddress;
            newConfig.LogUseEnvNewLine = LogUseEnvNewLine;

            return newConfig;
        }

        /// <summary>
        /// Get Log Database Machine Name
        /// </summary>
        /// <returns>
        /// The database name that the logs should be written to
        /// </returns>
        public string LogDatabaseMachineName
        {
            get{ return m_logDatabaseMachineName; }
            set{m_logDatabaseMachineName=value;}
        }


        /// <summary>
        /// Get Log Database Name
        /// </summary>
        /// <returns></returns>
        public string LogDatabaseName
        {
            get{ return m_logDatabaseName; }
            set{ m_logDatabaseName = value; }
        }


        /// <summary>
        /// Get Log File Directory.  This is the directory where the log file will live.
        /// </summary>
        /// <returns></returns>
        public string LogDirectory
        {
            get{ return m_logDirectory; }
            set{ m_logDirectory = value; }
        }


        public string LogFileName
        {
            get{ return m_logFileName; }
            set{ m_logFileName = value; }
        }


        /// <summary>
        /// Get the SMTP server that will be used to send out error emails
        /// </summary>
        /// <returns></returns>
        public string LogSMTPServer
        {
            get{ return m_logSMTPServer; }
            set{ m_logSMTPServer = value; }
        }


        /// <summary>
        /// Get the person who should receive the error emails
        /// </summary>
        /// <returns></returns>
        public string LogToEmailAddress
        {
            get{ return m_logToEmailAddress; }
            set{ m_logToEmailAddress=value; }
        }


        /// <summary>
        /// Get the email address that should be used as the "from" email address
        /// </summary>
        /// <returns></returns>
        public string LogFromEmailAddress
        {
            get{ return m_logFromEmailAddress; }
            set{m_logFromEmailAddress=value;}
        }

        public string LogEmailLevel
        {
            get{ return m_logEmailLevel; }
            set{ m_logEmailLevel = value; }
        }

        public ArrayList LogEmailFilterList
        {
            get{return m_emailLogFilters;}
            set{m_emailLogFilters=value;}
        }

        /// <summary>
        /// Whether environment or hard carriage return newlines should be used
        /// </summary>
        public bool LogUseEnvNewLine
        {
            get{return m_logUseEnvNewLine;}
            set{m_logUseEnvNewLine=value;}
        }

        public string LogEventLogApplicationName {
            get { return m_logEventLogApplicationName; }
            set { m_logEventLogApplicationName = value; }
        }

        public string LogEventLogLevel { 
            get { return m_logEventLogLevel; }
            set { m_logEventLogLevel = value; }
        }

        /// <summary>
        /// The actual Level object to use when writing to the database.  Should not be directly set.
        /// It should be computed from LogDatabaseLevelDescription
        /// </summary>
        [XmlIgnore()]
        public Level LogDatabaseLevel
        {
            // XmlIgnore because this is derived from LogDatabaseLevelDescription. Verbose is the
            // value until a description is set.
            get{return m_databaseLogLevel;}
        }

        public string LogDatabaseLevelDescription
        {
            get{ return m_databaseLogLevelDescription; }
            set
            {
                m_databaseLogLevelDescription = value;

                // A null description leaves the previous Level in place.
                if( m_databaseLogLevelDescription != null )
                {
                    m_databaseLogLevel = Level.GetLevel( m_databaseLogLevelDescription );
                }
            }
        }

        /// <summary>
        /// Level priority that identifies abort level
        /// </summary>
        /// <returns></returns>
        public int LogAbortLevelPriority
        {
            set { m_logAbortLevelPriority = value; } 
            get { return m_logAbortLevelPriority; }
        }//LogAbortLevelPriority

        public Level LogAbortLevel
        {
            get
            {
                // Created once from the priority and name at first read. Changing
                // LogAbortLevelName or LogAbortLevelPriority afterwards does not change the cached
                // Level.
                if( m_logAbortLevel == null )
                {
                    m_logAbortLevel = Level.CreateLevel( LogAbortLevelPriority, LogAbortLevelName );
                }
                return m_logAbortLevel;
            }
        }

        /// <summary>
        /// Level string value used to determin report level message
        /// </summary>
       ///  <returns></returns>
        public string LogReportLevelName
        {
            // Null is ignored, keeping the previous name (REPORT by default). Other values are
            // stored upper-cased, so report and REPORT are the same name.
            set { if( value != null ) m_logReportLevelName = value.ToUpper(); }
            get { return m_logReportLevelName; }
        }//LogReportLevelName

        /// <summary>
        /// Level priority that identifies report level
        /// </summary>
        /// <returns></returns>
        public int LogReportLevelPriority
        {
            set { m_logReportLevelPriority = value; } 
            get { return m_logReportLevelPriority; }
        }//LogReportLevelPriority

        public Level LogReportLevel
        {
            get
            {
                if( m_logReportLevel == null )
                {
                    // An existing level with this name is reused. A new one is created from the
                    // priority only when the lookup returns null. The result is cached from then
                    // on.
                    Level report = Level.GetLevel(LogReportLevelName);
                    m_logReportLevel = ( report != null ) ? report : Level.CreateLevel( LogReportLevelPriority
                         , LogReportLevelName );
                }
                return m_logReportLevel;
            }
        }//LogReportLevel 

        public string LogAbortLevelName
        {
            // Null is ignored, keeping ABORT by default. Other values are stored upper-cased.
            set { if( value != null ) m_logAbortLevelName = value.ToUpper(); }
            get { return m_logAbortLevelName; }
        }


    }
}
