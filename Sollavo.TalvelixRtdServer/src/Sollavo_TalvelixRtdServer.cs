/*
 * Keeps the RTD server's settings in two places: per-user values in the current user's registry,
 * and a configuration document fetched over HTTP. RegistryHelper reads and writes a stored user
 * name and password value under one HKEY_CURRENT_USER subkey, creating that subkey on first use,
 * and reports the registered Excel version from HKEY_CLASSES_ROOT. RtdConfig is an
 * XML-serializable settings object exposed through a static Instance; until init runs, Instance
 * yields an object holding only the field defaults. init downloads the document from the API URL
 * held in RtdLocalConfig, deserializes it and swaps it in as the shared instance, so init must run
 * before callers rely on server-supplied values such as template URLs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixClientCommon;
using Sollavo.Util.Serialization;

namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// Each instance rereads or rewrites the registry on every property access and caches nothing,
    /// so separate instances see the same stored values.
    /// </summary>
    public class RegistryHelper
    {
        #region constants

        /// <summary>
        /// Subkey under HKEY_CURRENT_USER that holds both credential values; being in the user
        /// hive, each Windows user keeps a separate pair.
        /// </summary>
        private const string KEY = @"Software\ObreNex\API";
        private const string VALUE_USERNAME = "UserName";
        private const string VALUE_PASSWORD = "Password";
        /// <summary>
        /// Class key under HKEY_CLASSES_ROOT whose CurVer subkey holds the registered Excel version
        /// as its default value.
        /// </summary>
        private const string EXCEL_APP_KEY = "Excel.Application";
        private const string EXCEL_VER_KEY = "CurVer";

        #endregion

        #region private methods

        /// <summary>
        /// Returns the credentials subkey opened read-only or writable; if it does not exist yet it
        /// is created first, so callers get an open key instead of null on first use.
        /// </summary>
        private RegistryKey getKey(bool forEdit)
        {
            RegistryKey key = Registry.CurrentUser.OpenSubKey(KEY, forEdit);
            if (key == null) 
            {
                key = Registry.CurrentUser.CreateSubKey(KEY);
                // CreateSubKey hands back a writable key, so the key is opened again to honour
                // forEdit and give a read-only handle when the caller only reads.
                key = Registry.CurrentUser.OpenSubKey(KEY, forEdit);
            }
            return key;
        }

        private string getValue(string valueName)
        {
            // A missing value comes back as null; a value stored with a non-string registry type
            // would make the cast throw.
            return (string)getKey(false).GetValue(valueName);
        }

        private void setValue(string valueName, string value)
        {
            // Needs the writable handle from getKey(true), since SetValue on a read-only key
            // throws.
            getKey(true).SetValue(valueName, value);
        }

        #endregion

        #region public properties

        public string UserName
        {
            get { return getValue(VALUE_USERNAME); }
            set { setValue(VALUE_USERNAME, value); }
        }

        /// <summary>
        /// Whatever string the caller assigns is stored unchanged under the Password value name and
        /// returned as stored.
        /// </summary>
        public string PasswordHash
        {
            get { return getValue(VALUE_PASSWORD); }
            set { setValue(VALUE_PASSWORD, value); }
        }

        #endregion

        #region static methods

        /// <summary>
        /// Gets the version of Excel (1.2 for Excel97, 9.0 for 2000, 10.0 for XP, etc)
        /// Return null if the version of Excel is undefined.
        /// </summary>
        public static string ExcelVersion
        {
            get 
            {
                // http://support.microsoft.com/default.aspx?scid=kb%3Ben-us%3B170787&x=14&y=19
                string version = null;
                // A missing class key, a missing value or an access error ends in the catch below,
                // so the property returns null instead of throwing.
                try
                {
                    RegistryKey excelApp = Registry.ClassesRoot.OpenSubKey(EXCEL_APP_KEY);
                    if (excelApp != null) {
                        RegistryKey excelVer = excelApp.OpenSubKey(EXCEL_VER_KEY);
                        if (excelVer != null)  {
                            // GetValue(null) reads the key's unnamed default value and returns it
                            // as text unchanged; if that default value is absent, ToString on null
                            // throws and version stays null.
                            version = excelVer.GetValue(null).ToString();
                        }
                    }
                }
                catch {}   // ignore failed attempts to read version from the registry.
                return version;
            }
        }

        #endregion
    }
    /// <summary>
    /// The root element name must match the document rtd_config.aspx serves, because init
    /// deserializes that response straight into this type.
    /// </summary>
    [System.Xml.Serialization.XmlRootAttribute("RtdConfig")]
    public class RtdConfig
    {
        #region private members

        /// <summary>
        /// Shared instance handed out by Instance; init replaces it wholesale, so references
        /// obtained before init keep pointing at the old object and its values.
        /// </summary>
        private static RtdConfig s_instance;

        /// <summary>
        /// Has no initializer, unlike the other lists, so it stays null until set, normally by
        /// deserializing a TemplateUrls element.
        /// </summary>
        private List<TemplateUrl> m_templateUrls;
        private bool m_eventLogEnabled;
        private bool m_logFileEnabled;

        private string m_apiUrl;
        private string m_helpUrl;
        private string m_supportEmail;
        /// <summary>
        /// These initializers act as defaults whenever the downloaded XML omits the matching
        /// element, because the serializer builds the object through the parameterless constructor;
        /// 30000 ms is 30 seconds.
        /// </summary>
        private int m_offlineMessageTimeOutMilliseconds = 30000;
        private int m_refreshLagInMilliseconds = 500;

        private int m_lookupTimerFrequencyInMilliseconds = 2000;
        /// <summary>
        /// A count of failures, not a duration, unlike the timing fields around it.
        /// </summary>
        private int m_heartbeatFailureTolerance = 30;

        private int m_refreshTimerFrequencyInMilliseconds = 1800000; //30 minutes
        private int m_unresolvedRetryFrequencyInMilliseconds = 300000; //5 minutes
        /// <summary>
        /// Also a plain count (10000), not milliseconds, despite sitting among the timing fields.
        /// </summary>
        private int m_refreshLagPendingCountOverride = 10000;
        private int m_queryBatchSize = 1000;
        /// <summary>
        /// Same default as the refresh timer: 1800000 ms is 30 minutes.
        /// </summary>
        private int m_queryTimeout = 1800000;

        private List<string> m_allowedClientIds = new List<string>();
        private string m_downloadUrl = @"http://www.toolkit-download.example/toolkitinstall";

        private string m_productDisplayName = "ObreNex Toolkit";

        // Limit warnings
        private int m_limitWarningTimeLimitMinutes = 30;

        // Log levels
        private string m_logFileLevel = "Info";
        private string m_logEventLogLevel = "Exception";

        // Allowed methods; server start retry
        private List<string> m_allowedMethodNames = new List<string>();
        private int m_retryServerStartFrequencyInMilliseconds = 60000; //60 seconds

        // Offline reminder and server health check
        private int m_offlineReminderFrequencyInMilliseconds = 1800000; //30 minutes
        private int m_serverHealthCheckFrequencyInMilliseconds = 60000; //60 seconds
        private bool m_showOfflineReminder = true;

        // Shutdown warnings
        private List<int> m_shutdownWarningTriggers = new List<int>();
        /// <summary>
        /// Empty rather than null by default, so the messages can be used without a null check when
        /// the XML leaves them out.
        /// </summary>
        private string m_shutdownWarningMessage = string.Empty;
        private string m_shutdownFinishedMessage = string.Empty;

        private int m_maxRetryAttempts = 3;

        // HTTP compression
        private bool m_enableHttpCompression;

        // Support contacts
        private string m_contactEmail = string.Empty;
        private string m_contactNumberUK = string.Empty;
        private string m_contactNumberUS = string.Empty;
        private string m_contactNumberHK = string.Empty;

        // Update types
        private List<UpdateType> m_updateTypes = new List<UpdateType>();

        // Permission categories
        private List<PermissionCategory> m_permissionCategories = new List<PermissionCategory>();
        
        #endregion

        #region construction and initialization

        /// <summary>
        /// XmlSerializer needs this public parameterless constructor; it leaves every field at its
        /// initializer.
        /// </summary>
        public RtdConfig()
        { }

        /// <summary>
        /// On the first read before init, creates an object holding only defaults; after init,
        /// returns the deserialized object instead.
        /// </summary>
        public static RtdConfig Instance
        {
            get
            {
                if (s_instance == null)
                {
                    lock (typeof(RtdConfig))
                    {
                        s_instance = new RtdConfig();
                    }
                }

                return s_instance;
            }
        }

        /// <summary>
        /// Performs a blocking GET and returns the whole response body as text; network and HTTP
        /// errors from GetResponse propagate to the caller, as there is no catch.
        /// </summary>
        private static string getConfigXmlFromUrl(string url, ApiHelper helper)
        {
            string retval = string.Empty;
            System.IO.StreamReader rdr = null;
            HttpWebResponse response = null;
            HttpWebRequest request = null;
            try
            {
                request = (HttpWebRequest)WebRequest.Create(url);
                // For the NtAccount proxy type the request keeps the proxy set by
                // WebRequest.Create; every other type uses the helper's configured proxy.
                if (helper.ProxyHelper.CurrentProxyType != ProxyHelper.ApiWebServiceProxyType.NtAccount)
                {
                    request.Proxy = helper.ProxyHelper.Proxy;
                }
                request.Method = "GET";
                response = (HttpWebResponse)(request.GetResponse());
                rdr = new System.IO.StreamReader(response.GetResponseStream());
                retval = rdr.ReadToEnd();
            }
            finally
            {
                if (rdr != null) { rdr.Close(); }
                // Closing the response stream releases the connection even when reading failed
                // partway through.
                if (response != null) { response.GetResponseStream().Close(); }
            }
            return retval;
        }

        /// <summary>
        /// Returns true once the document is both downloaded and parsed; a failure in either step
        /// propagates as an exception and leaves the previous instance in place, since s_instance
        /// is assigned only after both succeed.
        /// </summary>
        public static bool init(ApiHelper helper)
        {
            // Built from the locally stored ApiUrl rather than this class's ApiUrl property,
            // because the server document has not been loaded at this point; a trailing slash on
            // the local value would yield a double slash before TalvelixApi.
            string url = RtdLocalConfig.Instance.ApiUrl + @"/TalvelixApi/rtd_config.aspx";
            System.IO.TextReader txtRdr = null;
            bool isInit = false;
            try
            {
                s_instance = ObjectXmlSerializationHelper<RtdConfig>.loadFromString( getConfigXmlFromUrl(url, helper) );
                isInit = true;
            }
            finally 
            {
                if (txtRdr != null) { txtRdr.Close(); }
            }

            return isInit;
        }

        #endregion

        #region public members

        /// <summary>
        /// Linear, case-insensitive comparison under the invariant culture; returns the first entry
        /// whose name matches, or null if none does. Requires TemplateUrls to be populated, since
        /// m_templateUrls starts out null.
        /// </summary>
        public TemplateUrl FindTemplateUrlByName(string templateName)
        {
            foreach (TemplateUrl templateUrl in m_templateUrls)
            {
                if (templateUrl.Name.Equals(templateName, StringComparison.InvariantCultureIgnoreCase))
                {
                    return templateUrl;
                }
            }

            return null;
        }
        #endregion

        #region public properties

        public int HeartbeatFailureTolerance
        {
            get { return m_heartbeatFailureTolerance; }
            set { m_heartbeatFailureTolerance = value; }
        }

        /// <summary>
        /// XmlArray and XmlArrayItem map this list to one wrapper element containing a child
        /// element per entry; the same pattern applies to the other list properties below.
        /// </summary>
        [System.Xml.Serialization.XmlArray("AllowedMethodNames")]
        [System.Xml.Serialization.XmlArrayItem("AllowedMethodName")]
        public List<string> AllowedMethodNames
        {
            get { return m_allowedMethodNames; }
            set { m_allowedMethodNames = value; }
        }

        [System.Xml.Serialization.XmlArray("TemplateUrls")]
        [System.Xml.Serialization.XmlArrayItem("TemplateUrl")]
        public List<TemplateUrl> TemplateUrls
        {
            get { return m_templateUrls; }
            set { m_templateUrls = value; }
        }

        /// <summary>
        /// Starts empty, so when the XML carries no triggers the list has no entries rather than
        /// being null.
        /// </summary>
        [System.Xml.Serialization.XmlArray("ShutdownWarningTriggers")]
        [System.Xml.Serialization.XmlArrayItem("ShutdownWarningTrigger")]
        public List<int> ShutdownWarningTriggers
        {
            get { return m_shutdownWarningTriggers; }
            set { m_shutdownWarningTriggers = value; }
        }

        public string ShutdownWarningMessage
        {
            get { return m_shutdownWarningMessage; }
            set { m_shutdownWarningMessage = value; }
        }

        public string ShutdownFinishedMessage
        {
            get { return m_shutdownFinishedMessage; }
            set { m_shutdownFinishedMessage = value; }
        }
        
        public int RefreshLagInMilliseconds
        {
            get { return m_refreshLagInMilliseconds; }
            set { m_refreshLagInMilliseconds = value; }
        }

        public int OfflineMessageTimeOutMilliseconds
        {
            get { return m_offlineMessageTimeOutMilliseconds; }
            set { m_offlineMessageTimeOutMilliseconds = value; }
        }

        public int LookupTimerFrequencyInMilliseconds
        {
            get { return m_lookupTimerFrequencyInMilliseconds; }
            set { m_lookupTimerFrequencyInMilliseconds = value; }
        }

        public int RefreshTimerFrequencyInMilliseconds
        {
            get { return m_refreshTimerFrequencyInMilliseconds; }
            set { m_refreshTimerFrequencyInMilliseconds = value; }
        }

        public int UnresolvedRetryFrequencyInMilliseconds
        {
            get { return m_unresolvedRetryFrequencyInMilliseconds; }
            set { m_unresolvedRetryFrequencyInMilliseconds = value; }
        }

        public int RefreshLagPendingCountOverride
        {
            get { return m_refreshLagPendingCountOverride; }
            set { m_refreshLagPendingCountOverride = value; }
        }

        public int QueryBatchSize
        {
            get { return m_queryBatchSize; }
            set { m_queryBatchSize = value; }
        }

        public int QueryTimeout
        {
            get { return m_queryTimeout; }
            set { m_queryTimeout = value; }
        }

        public string DownloadUrl
        {
            get { return m_downloadUrl; }
            set { m_downloadUrl = value; }
        }

        /// <summary>
        /// The serialized element name differs from the property name, so the XML must use exactly
        /// the attribute's spelling or the default display name is kept.
        /// </summary>
        [System.Xml.Serialization.XmlElement("ObreNexProductDislayName")]
        public string ProductDisplayName
        {
            get { return m_productDisplayName; }
            set { m_productDisplayName = value; }
        }

        public int LimitWarningTimeLimitMinutes
        {
            get { return m_limitWarningTimeLimitMinutes; }
            set { m_limitWarningTimeLimitMinutes = value; }
        }

        public int ServerHealthCheckFrequencyInMilliseconds
        {
            get { return m_serverHealthCheckFrequencyInMilliseconds; }
            set { m_serverHealthCheckFrequencyInMilliseconds = value; }
        }

        public bool ShowOfflineReminder
        {
            get { return m_showOfflineReminder; }
            set { m_showOfflineReminder = value; }
        }

        public bool EventLogEnabled
        {
            get { return m_eventLogEnabled; }
            set { m_eventLogEnabled = value; }
        }

        public bool LogFileEnabled
        {
            get { return m_logFileEnabled; }
            set { m_logFileEnabled = value; }
        }

        public string LogFileLevel
        {
            get { return m_logFileLevel; }
            set { m_logFileLevel = value; }
        }
        
        public string LogEventLogLevel
        {
            get { return m_logEventLogLevel; }
            set { m_logEventLogLevel = value; }
        }

        public int RetryServerStartFrequencyInMilliseconds
        {
            get { return m_retryServerStartFrequencyInMilliseconds; }
            set { m_retryServerStartFrequencyInMilliseconds = value; }
        }

        public int OfflineReminderFrequencyInMilliseconds
        {
            get { return m_offlineReminderFrequencyInMilliseconds; }
            set { m_offlineReminderFrequencyInMilliseconds = value; }
        }

        public int MaxRetryAttempts
        {
            get { return m_maxRetryAttempts; }
            set { m_maxRetryAttempts = value; }
        }

        public bool EnableHttpCompression
        {
            get { return m_enableHttpCompression; }
            set { m_enableHttpCompression = value; }
        }

        public string ContactEmail
        {
            get { return m_contactEmail; }
            set { m_contactEmail = value; }
        }

        public string ContactNumberUK
        {
            get { return m_contactNumberUK; }
            set { m_contactNumberUK = value; }
        }

        public string ContactNumberUS
        {
            get { return m_contactNumberUS; }
            set { m_contactNumberUS = value; }
        }

        public string ContactNumberHK
        {
            get { return m_contactNumberHK; }
            set { m_contactNumberHK = value; }
        }

        [System.Xml.Serialization.XmlArray("UpdateTypes")]
        [System.Xml.Serialization.XmlArrayItem("UpdateType")]
        public List<UpdateType> UpdateTypes
        {
            get { return m_updateTypes; }
            set { m_updateTypes = value; }
        }

        /// <summary>
        /// Each read projects the categories into a new list, so changing the returned list does
        /// not alter the configuration; XmlIgnore keeps these derived views out of the XML.
        /// </summary>
        [System.Xml.Serialization.XmlIgnore]
        public List<string> PermissionCategoryNames
        {
            get { return m_permissionCategories.Select(x => x.PermissionName).ToList(); }
        }

        [System.Xml.Serialization.XmlIgnore]
        public List<string> PermissionCategoryShortNames
        {
            get { return m_permissionCategories.Select(x => x.ShortName).ToList(); }
        }

        /// <summary>
        /// The only serialized form of the permission categories; each Category element becomes a
        /// PermissionCategory that both name views above read from.
        /// </summary>
        [System.Xml.Serialization.XmlArray("PermissionCategories")]
        [System.Xml.Serialization.XmlArrayItem("Category")]
        public List<PermissionCategory> PermissionCategoriesExt
        {
            get { return m_permissionCategories; }
            set { m_permissionCategories = value; }
        }

        /// <summary>
        /// Filled from the downloaded XML; distinct from RtdLocalConfig.ApiUrl, which init uses to
        /// locate that XML.
        /// </summary>
        public string ApiUrl
        {
            get { return this.m_apiUrl; }
            set { this.m_apiUrl = value; }
        }

        public string HelpUrl
        {
            get { return this.m_helpUrl; }
            set { this.m_helpUrl = value; }
        }

        public string SupportEmail
        {
            get { return this.m_supportEmail; }
            set { this.m_supportEmail = value; }
        }

        #endregion
    }
}
