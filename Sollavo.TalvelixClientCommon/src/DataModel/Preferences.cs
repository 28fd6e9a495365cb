using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Linq;
using Sollavo.Util;
using Sollavo.Util.Configuration;
using Sollavo.Util.Serialization;
using Sollavo.Util.Web;

namespace Sollavo.TalvelixClientCommon.DataModel
{
    /// <summary>
    /// User preferences for the Ms Excel Addin.
    /// </summary>
    [XmlRoot("Preferences"), XmlInclude(typeof(Message))]
    public class Preferences : Config
    {
        /// <summary>
        /// Singleton instance of the configuration class.
        /// </summary>
        private static Preferences s_instance = null;

        /// <summary>
        /// Shared by StoragePath and ApplicationDir. Assigning ApplicationDir changes the folder
        /// that StoragePath returns and that saveConfig writes to.
        /// </summary>
        static string m_storagePath = null;

        /// <summary>
        /// These are the standard LiveChat URLs
        /// </summary>
        static readonly string[] s_defaultLiveChatLinks = new string[]
        {
            "https://livechat.example",
            "https://livechat.secure.example",
            "https://livechat2.example",
            "https://livechat2.secure.example"
        };

        #region Instance variables
        //The default instance to horizontal output.
        private bool m_horizontalOutput = true;

        //Pane visible.
        private bool m_paneVisible = true;

        private bool m_showFieldNames;

        //The default setting shows the fields.
        private bool m_showDeltaFields = true;
        private bool m_showQuantityFields = true;
        private bool m_showValueFields = true;

        //Show advanced features
        private bool m_showAdvancedOptions = false;

        //Use advanced email
        private bool m_useAdvancedEmail = true;

        private int m_instrumentSearchIdType = 1;

        private int m_instrumentSearchType;

        //The default Output is by display names
        private bool m_outputDisplayNames = true;

        //Flag overwriting a sheet is a one time option and not to be persisted.
        private bool m_overwriteExisting = false;

        //List of Messages that will be suppressed from the user (stored serialized).
        private List<Message> m_supressedMessages = new List<Message>();

        //The configured SPS extension mail server is not to be persisted
        private string m_mailServer;
        private string m_addinConfigMailServer;

        // The server specific support email address are not to be persisted
        private string m_emailAddress;

        //Instrument query type
        private int m_instrumentQueryType;

        //Client's currency iso code, this needs to be persated so it can be applied
        //to fields that are both quantities and values
        private string m_clientCurrencyISO = string.Empty;

        // The Latest Data Publish Date
        private DateTime? m_latestDataPublishDate;

        //The number of instruments to process each batch.  A value of -1 will be ignored.
        private int m_queryBatchSize = -1;

        //The timeout in milliseconds for a query.  A value of -1 will be ignored.
        private int m_queryTimeout = -1;

        // temporary URL points to live chat site
        private string m_helpUrl;
        private string m_supportEmail;

        private const string PRODUCT_NAME = "GARRALIN Caldera Toolkit";          
        private const string PREF_FILENAME = "Preferences.xml";
        private const int RELOAD_DELAY = 1;
        private DateTime m_lastMessageShown = DateTime.MinValue;
        #endregion

        #region Constructor
        public Preferences()
        {
        }

        /// <summary>
        /// The mail server comes from the add-in configuration and is never written to the
        /// preferences file.
        /// </summary>
        public Preferences(string dirName, string addinConfigMailServer)
            : base(dirName, PREF_FILENAME, false, true)
        {
            m_addinConfigMailServer = addinConfigMailServer;
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Initializes a default configuration object into the singleton instance.
        /// </summary>
        /// <param name="addinConfigMailServer"></param>
        public static void initConfig(string addinConfigMailServer)
        {
            // Reading StoragePath here creates the folder on first use.
            string dirName = Preferences.StoragePath;
            bool fileExists = false;

            // A default instance is built first so that load can run on it and copy its
            // non-persisted values. If loading throws, this default stays as the singleton.
            s_instance = new Preferences(dirName, addinConfigMailServer);
            if (!string.IsNullOrEmpty(dirName) && File.Exists(Path.Combine(dirName, PREF_FILENAME)))
            {
                try
                {
                    s_instance = (Preferences)s_instance.load();
                    fileExists = true;
                }
                catch
                {
                }
            }
            // A missing or unreadable file is overwritten with defaults, so a file that fails to
            // load is replaced rather than kept.
            if (!fileExists)
            {
                s_instance.saveConfig();
            }
            s_instance.ReloadDelay = RELOAD_DELAY;

            if (s_instance != null)
            {
                // ApplicationDir and AddinConfigMailServer are XmlIgnore, so they are reapplied
                // from the caller after a load from the file.
                s_instance.ApplicationDir = Preferences.StoragePath;
                s_instance.AddinConfigMailServer = addinConfigMailServer;
            }
        }

        /// <summary>
        /// Saves the config and returns a boolean for success/failure.
        /// </summary>
        /// <returns>Bool: true for success.</returns>
        public bool saveConfig()
        {
            // Always writes the singleton, whichever instance this is called on. Exceptions from
            // the save propagate, so the method never returns false.
            string filePath = Path.Combine(Preferences.StoragePath, PREF_FILENAME);
            ObjectXmlSerializationHelper<Preferences>.save(s_instance, filePath);

            return true;
        }

        /// <summary>
        /// Gets the singleton instance. Note that this might never get called before 
        /// a particular user object is called. 
        /// </summary>
        /// <returns>Config</returns>
        public static Preferences getInstance()
        {            
            s_instance = (Preferences)Config.checkInstance(s_instance);
            return s_instance;
        }

        /// <summary>
        /// Reloads the instance of the config.
        /// </summary>
        public override Config load()
        {
            Preferences retObj;
            // The base returns a Config; a result of any other type comes back here as null.
            retObj = base.load() as Preferences;
            if (retObj != null)
            {
                // These two values are not stored in the file, so the reloaded object would
                // otherwise lose them.
                retObj.ApplicationDir = this.ApplicationDir;
                retObj.AddinConfigMailServer = this.AddinConfigMailServer;
            }

            return retObj;
        }
        #endregion

        #region Public properties
        //Enforce that this has to be set from the ExcelAddIn
        /// <summary>
        /// Don't persist md path.
        /// </summary>
        [XmlIgnore()]
        public string ApplicationDir
        {
            set
            {
                m_storagePath = value;
            }
            get
            {
                return m_storagePath;
            }
        }

        public bool ShowFieldNames
        {
            set
            {
                this.m_showFieldNames = value;
            }
            get
            {
                return this.m_showFieldNames;
            }
        }

        public bool ShowDeltaFields
        {
            set
            {
                this.m_showDeltaFields = value;
            }
            get
            {
                return this.m_showDeltaFields;
            }
        }

        public bool ShowQuantityFields
        {
            set
            {
                this.m_showQuantityFields = value;
            }
            get
            {
                return this.m_showQuantityFields;
            }
        }

        public bool ShowValueFields
        {
            set
            {
                this.m_showValueFields = value;
            }
            get
            {
                return this.m_showValueFields;
            }
        }

        public bool ShowAdvancedOptions
        {
            set
            {
                this.m_showAdvancedOptions = value;
            }
            get
            {
                return this.m_showAdvancedOptions;
            }
        }

        public bool PaneVisible
        {
            set { this.m_paneVisible = value; }
            get
            {
                return this.m_paneVisible;
            }
        }

        public bool OverwriteExisting
        {
            set
            {
                this.m_overwriteExisting = value;
            }
            get
            {
                return this.m_overwriteExisting;
            }
        }

        public bool HorizontalOutput
        {
            set { this.m_horizontalOutput = value; }
            get { return this.m_horizontalOutput; }
        }

        public int InstrumentSearchIdType
        {
            set
            {
                this.m_instrumentSearchIdType = value;
            }
            get
            {
                return this.m_instrumentSearchIdType;
            }
        }

        public int InstrumentSearchType
        {
            set
            {
                this.m_instrumentSearchType = value;
            }
            get
            {
                return this.m_instrumentSearchType;
            }
        }

        public int InstrumentQueryType
        {
            set
            {
                this.m_instrumentQueryType = value;
            }
            get
            {
                return this.m_instrumentQueryType;
            }
        }

        public bool OutputDisplayNames
        {
            set
            {
                this.m_outputDisplayNames = value;
            }
            get
            {
                return this.m_outputDisplayNames;
            }
        }

        public string EmailAddress
        {
            set
            {
                this.m_emailAddress = value;
            }
            get
            {
                return this.m_emailAddress;
            }
        }
        /// <summary>
        /// Don't persist md mail server.
        /// </summary>
        [XmlIgnore()]
        public string AddinConfigMailServer
        {
            set
            {
                this.m_addinConfigMailServer = value;
            }
            get
            {
                return this.m_addinConfigMailServer;
            }
        }

        /// <summary>
        /// Whether to use new or legacy email for Customer Support
        /// </summary>
        public bool UseAdvancedEmail
        {
            set
            {
                this.m_useAdvancedEmail = value;
            }
            get
            {
                return m_useAdvancedEmail;
            }
        }

        /// <summary>
        /// Get the storage path for the serialized data file. Once set the storage path
        /// can't be changed.
        /// </summary>
        [XmlIgnore()]
        private static string StoragePath
        {
            get
            {
                if (string.IsNullOrEmpty(m_storagePath))
                {
                    // SpecialFolder.Personal is the user's Documents folder. The PRODUCT_NAME
                    // subfolder is created on first access.
                    m_storagePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), PRODUCT_NAME);

                    if (!Directory.Exists(m_storagePath))
                    {
                        Directory.CreateDirectory(m_storagePath);
                    }
                }

                return m_storagePath;
            }
        }

        /// <summary>
        /// Reset all the message flags
        /// </summary>
        /// <returns></returns>
        public bool ResetSupressedMessages()
        {
            // Clears this instance's list, then saves the singleton.
            m_supressedMessages.Clear();
            return this.saveConfig();
        }

        /// <summary>
        /// List of Messages that will be suppressed from the user.
        /// </summary>
        [XmlArray("SuppressedMessages"), XmlArrayItem("Message")]
        public List<Message> SuppressedMessages
        {
            // Null is accepted here, and MessageHelper treats a null list as nothing suppressed.
            set
            {
                this.m_supressedMessages = value;
            }
            get
            {
                return this.m_supressedMessages;
            }
        }

        /// <summary>
        /// Gets/sets the Latest Data Publish Date
        /// </summary>
        public DateTime? LatestDataPublishDate
        {
            set
            {
                this.m_latestDataPublishDate = value;
            }
            get
            {
                return this.m_latestDataPublishDate;
            }
        }

        public string ClientCurrencyISO
        {
            set
            {
                this.m_clientCurrencyISO = value;
            }

            get
            {
                return this.m_clientCurrencyISO;
            }
        }

        public int QueryBatchSize
        {
            set
            {
                this.m_queryBatchSize = value;
            }
            get
            {
                return this.m_queryBatchSize;
            }

        }

        public int QueryTimeout
        {
            set
            {
                this.m_queryTimeout = value;
            }
            get
            {
                return this.m_queryTimeout;
            }

        }

        public String MailServer
        {
            set
            {
                this.m_mailServer = value;
            }
            get
            {
                return this.m_mailServer;
            }
        }

        #region Auto UPDATES URL from XML Schema definition version 2 changes
        /// <summary>
        /// Url to Live Chat site
        /// </summary>
        public String HelpUrl
        {
            set
            {
                this.m_helpUrl = value;
            }
            get
            {
                return this.m_helpUrl;
            }
        }
        #endregion
        #region Support email (XML schema version 2)
        public string SupportEmail
        {
            set
            {
                this.m_supportEmail = value;
            }
            get
            {
                return this.m_supportEmail;
            }
        }
        #endregion

        /// <summary>
        /// Starts at DateTime.MinValue, so any real time compares as later until a value is set.
        /// </summary>
        public DateTime LastMessageShown
        {
            set
            {
                this.m_lastMessageShown = value;
            }
            get
            {
                return this.m_lastMessageShown;
            }
        }
        #endregion

        #region Public methods

        /// <summary>
        /// get the help URL and add in the appropriate email address, product and button
        /// This only happens for live chat URLs, others are simply returned as they are
        /// </summary>
        /// <param name="email"></param>
        /// <returns></returns>
        public string GetHelpUrl(string email = null)
        {
            Dictionary<string, string> queryAdditions = new Dictionary<string, string>();
            string helpUrl = this.HelpUrl;
            if (helpUrl != null)
            {
                // Trimmed before the prefix test so that leading spaces do not stop a live chat
                // link from matching. StartsWith is case-sensitive here.
                helpUrl = helpUrl.Trim();
                // possibly not the most efficient, but we won't do this a lot and it saves us repeating
                // the code that does this in all the products/addins using this common library.
                if (s_defaultLiveChatLinks.Any(url => helpUrl.StartsWith(url)))
                {
                    // Any existing buttonOrigin and suppliedProduct parameters are stripped first,
                    // so the values added below are not duplicated.
                    helpUrl = URLPath.RemoveParametersFromUrl(helpUrl, new List<string> { "buttonOrigin", "suppliedProduct" });

                    queryAdditions.Add("buttonOrigin", "WELMEDEX");

                    queryAdditions.Add("suppliedEmail", email);

                    queryAdditions.Add("suppliedProduct", "SFT");
                }
            }

            return URLPath.AppendQueryToUrl(helpUrl, queryAdditions);
        }
        #endregion
    }
}
