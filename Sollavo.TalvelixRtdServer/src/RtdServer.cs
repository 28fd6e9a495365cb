/*
 * Implements Excel's real-time data (RTD) server interface. Worksheet topics become batched
 * queries against a remote API through ApiHelper, and results go back through the host's update
 * callback. ConnectData sorts each new topic into a command (logout, refresh, login), a
 * system-info request answered at once, or a data topic queued in a pending list. A thread-pool
 * timer drains the pending, refresh and unresolved lists one batch per tick, buffers results in
 * m_availableResults and calls UpdateNotify so the host collects them through RefreshData.
 * Completed topics are indexed by update type and data date so server update notices or a REFRESH
 * topic can requeue them. Disconnects are only recorded and are applied on the timer thread; lists
 * are locked individually while the timer, start, login, logout and stop paths share m_timerLock.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using NSpring.Logging;
using Sollavo.TalvelixApiClient;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.Exceptions;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixRtdServer.TopicMap;
using Sollavo.Util;
using Sollavo.Util.Serialization;

namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// COM registration: the ProgId is the name an RTD worksheet formula uses to reach this server
    /// and the Guid fixes its class identity, so changing either detaches existing workbooks.
    /// </summary>
    [
        ComVisible(true),
        Guid("5D861C57-D326-441E-9D97-4DCE88B6A175"),
        ProgId("GARRALINCalderaRtdServer"),
    ]
    public class RtdServer : IRtdServer
    {
        private const string METHOD_GET_GROUP_DATA = "GROUPDATA";

        /// <summary>
        /// Callback supplied by the host in ServerStart; calling its UpdateNotify prompts the host
        /// to call RefreshData. It is null until ServerStart has run.
        /// </summary>
        private IRTDUpdateEvent m_rtdUpdateEvent;

        /// <summary>
        /// The formatted templates take four arguments, filled in initialiseOfflineMessages in this
        /// order: the three contact numbers, then the email.
        /// </summary>
        private const string INITIAL_OFFLINE_MESSAGE = "An error occurred while attempting to connect to the server.\n\nYou are now in offline mode. Any changes made whilst offline may be lost.\n\nYou will be notified once the connection has been re-established.\n\nFor further information, please call {0}, {1} or {2} or email {3}.";
        /// <summary>
        /// The NO_SERVER variants have no placeholders and are used unchanged whenever any contact
        /// setting is empty.
        /// </summary>
        private const string INITIAL_OFFLINE_MESSAGE_NO_SERVER = "An error occurred while attempting to connect to the server.\n\nYou are now in offline mode. Any changes made whilst offline may be lost.\n\nYou will be notified once the connection has been re-established.\n\nFor further information, please go to www.toolkit-help.example and click Contact Support for contact numbers.";
        private const string OFFLINE_MESSAGE = "You are offline. Any changes made whilst offline may be lost.\n\nFor further information, please call {0}, {1} or {2} or email {3}.";
        private const string OFFLINE_MESSAGE_NO_SERVER = "You are offline. Any changes made whilst offline may be lost.\n\nFor further information, please go to www.toolkit-help.example and click Contact Support for contact numbers.";
        private const string INVALID_VERSION_OFFLINE_MESSAGE = "You are now in offline mode and will be unable to use the GARRALIN Caldera Toolkit until the latest version is installed.\n\nAny changes made whilst offline may be lost.\n\nFor further information, please call {0}, {1} or {2} or email {3}.";
        private const string INVALID_VERSION_OFFLINE_MESSAGE_NO_SERVER = "You are now in offline mode and will be unable to use the GARRALIN Caldera Toolkit until the latest version is installed.\n\nAny changes made whilst offline may be lost.\n\nFor further information, please go to www.toolkit-info.example and click Contact Support for contact numbers.";
        /// <summary>
        /// Shown by showOnlineMessage, and only after an offline notice has been recorded.
        /// </summary>
        private const string ONLINE_MESSAGE = "You are now online.";

        /// <summary>
        /// Base name of the per-update-type archive file; checkForUpdates appends the data type and
        /// ".xml", so each update type keeps its own file.
        /// </summary>
        private const string DATA_UPDATE_INFO_FILE_NAME = "DataUpdateInfo";

        /// <summary>
        /// Values matched case-insensitively against the first topic string to mark command topics
        /// rather than data requests.
        /// </summary>
        private const string REFRESH = "REFRESH";
        private const string LOGOUT = "LOGOUT";
        private const string LOGIN = "LOGIN";
        /// <summary>
        /// SYSINFO marks a system-info topic whose field name is at index 2; the constants below it
        /// are the field names getSystemInfoResult accepts after upper-casing, with HASPERMISSION
        /// matched only as a prefix.
        /// </summary>
        private const string SYSINFO = "SYSINFO";
        private const string SERVER_VERSION = "SERVERVERSION";
        private const string CLIENT_VERSION = "CLIENTVERSION";
        private const string SERVER_URL = "SERVERURL";
        private const string SESSION_START = "SESSIONSTART";
        private const string LATEST_DATA_DATE = "LATESTDATADATE";
        private const string EARLIEST_DATA_DATE = "EARLIESTDATADATE";
        private const string LATEST_INTRADAY_DATA_DATE = "LATESTINTRADAYDATADATE";
        private const string USERNAME = "USERNAME";
        private const string CLIENT_BUILD_VERSION = "CLIENTBUILDVERSION";
        private const string CLIENT_DATA_VISIBILITY = "CLIENTDATAVISIBILITY";
        private const string CLIENT_TYPE = "CLIENTTYPE";
        private const string HAS_PERMISSION = "HASPERMISSION";
        private const string TEMPLATES_URL = "TEMPLATESURL";

        /// <summary>
        /// Messages wrapped around the original exception when UpdateNotify fails; see
        /// updateExcel(batch, pendingList).
        /// </summary>
        private const string RECOVERABLE_UPDATENOTIFY_FAILURE_MESSAGE = "Excel failed to respond in a timely fashion to the GARRALIN Caldera Server. Please try again later.";
        private const string UNRECOVERABLE_UPDATENOTIFY_FAILURE_MESSAGE = "An unrecoverable failure has occurred. Please check your installation.";
        private const string CLIENT_CURRENCY = "CLIENTCURRENCY";

        #region RTD Topics
        /// <summary>
        /// New data topics awaiting their first query. lookupUpNextPendingBatch drains this list
        /// before any other list.
        /// </summary>
        private TopicList m_pendingTopics = new TopicList();
        /// <summary>
        /// Topics that hold a result; a refresh moves them from here to m_pendingRefreshTopics, and
        /// the update-check item list is built from them.
        /// </summary>
        private TopicList m_completedTopics = new TopicList();
        /// <summary>
        /// Completed topics to be queried again; their batches are sent with QueryType.Refresh.
        /// </summary>
        private TopicList m_pendingRefreshTopics = new TopicList();
        /// <summary>
        /// Results waiting for the host; RefreshData hands over the whole list and empties it.
        /// </summary>
        private TopicList m_availableResults = new TopicList();
        /// <summary>
        /// System-info topics whose values still need to be pushed through RefreshData;
        /// processSysInfoRequests moves them into m_availableResults on the next tick.
        /// </summary>
        private TopicList m_sysInfoResults = new TopicList();
        /// <summary>
        /// Date-type system-info topics that checkForUpdates recomputes after each update check.
        /// </summary>
        private TopicList m_sysInfoRefreshTopics = new TopicList();
        /// <summary>
        /// Topics whose batch produced no result, whether from an exception or from a missing item;
        /// they are retried only after UnresolvedRetryFrequencyInMilliseconds.
        /// </summary>
        private TopicList m_unresolvedTopics = new TopicList();
        /// <summary>
        /// IDs from DisconnectData that checkForDeletions removes on the timer thread; an online
        /// ConnectData for the same ID cancels its entry.
        /// </summary>
        private List<int> m_pendingDisconnects = new List<int>();
        #endregion

        #region Timing
        /// <summary>
        /// Set for each accepted data topic; onLookupTimer holds back lookups while new topics keep
        /// arriving within RefreshLagInMilliseconds.
        /// </summary>
        private DateTime m_lastConnectTime = DateTime.Now;
        /// <summary>
        /// Null means no offline notice has been shown since the last online state. Otherwise it
        /// holds the time of the last notice, which drives reminders and the single "now online"
        /// message.
        /// </summary>
        private DateTime? m_lastOfflineReminderTime;
        /// <summary>
        /// Time of the last update check for each update type. The first entry is seeded with the
        /// current time, so the first check waits one full RefreshFrequency.
        /// </summary>
        private Dictionary<UpdateType, DateTime> m_lastRefreshCheckTimes = new Dictionary<UpdateType, DateTime>();
        /// <summary>
        /// Reset whenever a batch leaves topics unresolved, which delays the next retry of
        /// m_unresolvedTopics.
        /// </summary>
        private DateTime m_lastUnresolvedUpdateTime = DateTime.Now;
        /// <summary>
        /// Spaces automatic restart attempts in checkServerConnection.
        /// </summary>
        private DateTime m_lastServerStartAttemptTime = DateTime.Now;
        /// <summary>
        /// Spaces health checks in checkServerConnection.
        /// </summary>
        private DateTime m_lastServerHealthCheckTime = DateTime.Now;
        #endregion

        /// <summary>
        /// Index from update type, then data date, to topic IDs. It selects the completed topics to
        /// requeue when the server reports new data for a date or a dated REFRESH arrives. Topics
        /// with errors are not added.
        /// </summary>
        private Dictionary<string, Dictionary<DateTime, List<int>>> m_dateTopicsByUpdateType = new Dictionary<string, Dictionary<DateTime, List<int>>>();
        /// <summary>
        /// Method name to update type map, built on first use in getUpdateType.
        /// </summary>
        private Dictionary<string, string> m_updateTypesByMethod;

        private string m_initialOfflineMessage = String.Empty;
        private string m_offlineMessage = String.Empty;
        private string m_invalidVersionOfflineMessage = String.Empty;

        /// <summary>
        /// Gate for timer work: set when the timer is created and cleared on logout, stop or an
        /// incompatible version. While it is false a tick only pauses the timer and does not re-arm
        /// it.
        /// </summary>
        private bool m_isRunning;

        /// <summary>
        /// Created by initialiseLookupTimer; onLookupTimer pauses and re-arms it around each tick.
        /// </summary>
        private System.Threading.Timer m_lookupTimer;

        /// <summary>
        /// Links query items back to their topics between buildQuery and getItemTopicMap;
        /// processBatch removes the entry by query ID once results are mapped.
        /// </summary>
        private QueryTopicMap m_queryTopicMap = new QueryTopicMap();

        private ApiHelper m_apiHelper;
        /// <summary>
        /// Shared lock that serialises timer ticks with ServerStart, LOGIN, LOGOUT and stopServer.
        /// Every path locks this one boxed reference.
        /// </summary>
        private object m_timerLock = 1;

        /// <summary>
        /// Consecutive UpdateNotify failures, compared with MaxRetryAttempts in updateExcel.
        /// </summary>
        private int m_failedAttemptCount = 0;
        /// <summary>
        /// Consecutive offline ticks, compared with HeartbeatFailureTolerance before the user is
        /// told.
        /// </summary>
        private int m_heartbeatFailureCount = 0;

        /// <summary>
        /// Used in two ways by the TEMPLATESURL field: as the path segment when no permission
        /// categories match, and as the client type value that is replaced by "N".
        /// </summary>
        private const string CLIENT_TYPE_NONE = "None";

        /// <summary>
        /// Name looked up among the configured template URLs to get the base of the TEMPLATESURL
        /// result.
        /// </summary>
        private const string TEMPLATES_URL_DEFAULT = "Default";

        /// <summary>
        /// Loads local configuration first, then creates the API helper and builds the message
        /// texts from contact settings; no connection is attempted until ServerStart.
        /// </summary>
        public RtdServer()
        {
            RtdLocalConfig.init();

            m_apiHelper = new ApiHelper();

            initialiseOfflineMessages();
        }

        /// <summary>
        /// Chooses all three messages together, so they always come either all from contact details
        /// or all from the fixed no-contact texts.
        /// </summary>
        private void initialiseOfflineMessages()
        {
            string email = RtdConfig.Instance.ContactEmail;
            string ukNumber = RtdConfig.Instance.ContactNumberUK;
            string usNumber = RtdConfig.Instance.ContactNumberUS;
            string hkNumber = RtdConfig.Instance.ContactNumberHK;
            
            // All four settings must be non-empty; one empty value switches every message to its
            // NO_SERVER text.
            if (!email.Equals(string.Empty) && !ukNumber.Equals(string.Empty) && !usNumber.Equals(string.Empty) && !hkNumber.Equals(string.Empty))
            {
                m_initialOfflineMessage = String.Format(INITIAL_OFFLINE_MESSAGE, ukNumber, usNumber, hkNumber, email);
                m_invalidVersionOfflineMessage = String.Format(INVALID_VERSION_OFFLINE_MESSAGE, ukNumber, usNumber, hkNumber, email);
                m_offlineMessage = String.Format(OFFLINE_MESSAGE, ukNumber, usNumber, hkNumber, email);
            }
            else
            {
                m_initialOfflineMessage = INITIAL_OFFLINE_MESSAGE_NO_SERVER;
                m_invalidVersionOfflineMessage = INVALID_VERSION_OFFLINE_MESSAGE_NO_SERVER;
                m_offlineMessage = OFFLINE_MESSAGE_NO_SERVER;
            }
        }

        /// <summary>
        /// Called by the host for each new topic. The checks run in the order logout, refresh,
        /// login and short-circuit, so the first matching command handles the topic. System-info
        /// topics are answered at once. Data topics that pass validation are queued, or are filed
        /// as completed or refresh topics when the host does not ask for new values.
        /// </summary>
        public Object ConnectData(int TopicID, ref Array Strings, ref bool GetNewValues)
        {
            string errorMessage = null;
            // Placeholder until validateNewTopic parses the date string; it is only read after
            // validation succeeds.
            DateTime queryDate = DateTime.MaxValue;

            if (!checkForLogout(ref Strings) &&
                !checkForRefresh(ref Strings, ref errorMessage) &&
                !checkForLogin(ref Strings))
            {
                object returnResult = String.Empty;
                // When this returns true, returnResult already holds the field value or an error
                // text for the cell.
                if (!checkForSystemInfo(TopicID, ref Strings, out returnResult))
                {
                    // On failure errorMessage is set, control falls through, and the error text is
                    // returned as the cell value.
                    if (validateNewTopic(Strings, ref errorMessage, ref queryDate))
                    {
                        m_lastConnectTime = DateTime.Now;
                        Topic topic = new Topic(TopicID, Strings);

                        if (GetNewValues)
                        {
                            // Online: the topic is queued for the next batch, and any pending
                            // disconnect for the same ID is dropped so checkForDeletions does not
                            // remove the topic that just reconnected.
                            if (m_apiHelper.IsStarted && m_apiHelper.IsConnected)
                            {
                                lock (m_pendingTopics)
                                {
                                    m_pendingTopics.Add(new Topic(TopicID, Strings));
                                }
                                lock (m_pendingDisconnects)
                                {
                                    m_pendingDisconnects.Remove(TopicID);
                                }
                                return "#DX: PENDING#";
                            }
                            // Offline: the topic is still queued, so a later tick looks it up once
                            // checkServerConnection reports the connection is back.
                            lock (m_pendingTopics)
                            {
                                m_pendingTopics.Add(new Topic(TopicID, Strings));
                            }
                            return "#DX: OFFLINE MODE#";
                        }
                        // Latest-date topics go to the refresh queue and are queried on the next
                        // tick. Fixed-date topics are treated as complete and indexed by date so
                        // they refresh only when an update is reported for that date.
                        if (queryDate.Equals(QueryDate.DATE_LATEST))
                        {
                            lock (m_pendingRefreshTopics)
                            {
                                m_pendingRefreshTopics.Add(topic);
                            }
                        }
                        else
                        {
                            lock (m_completedTopics)
                            {
                                m_completedTopics.Add(topic);
                            }
                            lock (m_dateTopicsByUpdateType)
                            {
                                addTopicToDateTopicHash(topic);
                            }
                        }
                        // No placeholder is returned on this path because the host did not request
                        // a new value.
                        return null;
                    }
                }
                else
                {
                    return returnResult;
                }
            }
            // Reached for LOGOUT, LOGIN and REFRESH topics and for failed validation. For example,
            // a LOGIN topic returns "#DX: NON-DATA METHOD#", and a REFRESH with an unparseable
            // date returns "#DX: INVALID DATE SPECIFIED#".
            return !String.IsNullOrEmpty(errorMessage) ? errorMessage : "#DX: NON-DATA METHOD#";
        }

        /// <summary>
        /// Records the ID only; checkForDeletions removes the topic from every list and the date
        /// index on the next timer tick.
        /// </summary>
        public void DisconnectData(int TopicID)
        {
            lock (m_pendingDisconnects)
            {
                m_pendingDisconnects.Add(TopicID);
            }
        }

        /// <summary>
        /// A constant 1 tells the host the server is alive whatever the API connection state.
        /// </summary>
        public int Heartbeat()
        {
            return 1;
        }

        /// <summary>
        /// Passes on every buffered result in one call under the buffer's lock, then clears the
        /// buffer so each result is delivered once. With an empty buffer it returns null and sets
        /// the count to zero.
        /// </summary>
        public Array RefreshData(ref int TopicCount)
        {
            lock (m_availableResults)
            {
                if (m_availableResults.Count == 0)
                {
                    TopicCount = 0;
                    return null;
                }
                
                // Two rows by N columns: row 0 holds topic IDs and row 1 the values. For example,
                // results for topics 5 and 9 give [[5, 9], [r5, r9]] and a count of 2.
                Array results = Array.CreateInstance(typeof(object), 2, m_availableResults.Count);
                int i = 0;
                foreach (Topic topic in m_availableResults)
                {
                    results.SetValue(topic.ID, 0, i);
                    results.SetValue(topic.Result, 1, i);
                    i++;
                }
                TopicCount = m_availableResults.Count;
                m_availableResults.Clear();
                return results;
            }
        }

        /// <summary>
        /// Stores the callback before anything else so later updateExcel calls can notify the host.
        /// A failed start (helper not started or not logged in) shows the offline message and
        /// creates no timer. A later LOGIN topic is then what starts lookups.
        /// </summary>
        public int ServerStart(IRTDUpdateEvent CallbackObject)
        {
            lock (m_timerLock)
            {
                try
                {
                    RtdLogging.LogMessage(Logger, Level.Verbose, "RTD Server started");

                    m_rtdUpdateEvent = CallbackObject;

                    if (!startApiHelper())
                    {
                        // Show message
                        showOfflineMessage();
                    }
                    else
                    {
                        // Start the lookup timer
                        initialiseLookupTimer();
                    }
                    // Returned whether or not the API start succeeded; only an exception leads to
                    // 0.
                    return 1;
                }
                catch (Exception ex)
                {
                    RtdLogging.LogError(Logger, ex);
                }
                return 0;
            }
        }

        /// <summary>
        /// Delegates to stopServer, which leaves the helper running for one registry-reported Excel
        /// version.
        /// </summary>
        public void ServerTerminate()
        {
            RtdLogging.LogMessage(Logger, Level.Verbose, "RTD Server terminated");

            stopServer();
        }

        /// <summary>
        /// The first tick fires after one period, then once per period. onLookupTimer pauses the
        /// timer on entry and re-arms it on exit, so ticks never run back to back. Each call
        /// creates a new Timer and assigns it to the field.
        /// </summary>
        private void initialiseLookupTimer()
        {
            m_lookupTimer = new System.Threading.Timer(onLookupTimer, null, RtdConfig.Instance.LookupTimerFrequencyInMilliseconds, RtdConfig.Instance.LookupTimerFrequencyInMilliseconds);
            m_isRunning = true;
        }
        
        /// <summary>
        /// Answers the request immediately and also queues the topic in m_sysInfoResults, so the
        /// next tick pushes the same value through RefreshData. Results without errors are indexed
        /// under the update type getUpdateType gives for the SYSINFO method name.
        /// </summary>
        private bool checkForSystemInfo(int TopicID, ref System.Array strings, out object systemInfo)
        {
            bool systemInfoRequest = false;

            systemInfo = String.Empty;

            if (String.Compare(strings.GetValue(0) as string, SYSINFO, true) == 0)
            {
                Topic topic = new Topic(TopicID, strings);

                // The requested field is read from index 2, so at least 3 strings are needed.
                if (strings.Length >= 3)
                {
                    systemInfo = getSystemInfoResult(topic);
                }
                else
                {
                    systemInfo = "#DX: INSUFFICIENT PARAMETERS SPECIFIED#";
                }
                topic.Result = systemInfo;
                // Queued so processSysInfoRequests can deliver the value through RefreshData on
                // the next tick.
                m_sysInfoResults.Add(topic);

                lock (m_dateTopicsByUpdateType)
                {
                    if (!topic.HasErrors)
                    {
                        addTopicToDateTopicHash(topic);
                    }
                }
                systemInfoRequest = true;
            }
            return systemInfoRequest;
        }

        /// <summary>
        /// Reads the field name from index 2 and checks the online state once. Fields that need the
        /// server return "#DX: OFFLINE MODE#" while offline, while CLIENTVERSION,
        /// CLIENTBUILDVERSION and CLIENTCURRENCY are answered from local data in either state. This
        /// method is also called again from checkForUpdates for registered refresh topics.
        /// </summary>
        private object getSystemInfoResult(Topic siTopic)
        {
            string systemInfoField = siTopic.Values.GetValue(2) as string;

            bool isOnline = m_apiHelper.IsStarted && m_apiHelper.IsConnected;

            object result = String.Empty;
            // The field is upper-cased for matching, so "username" and "USERNAME" select the same
            // case.
            switch (systemInfoField.ToUpper())
            {
                case CLIENT_VERSION:
                    result = RtdLocalConfig.Instance.ApiVersion.ToString();
                    break;
                case CLIENT_BUILD_VERSION:
                    result = m_apiHelper.getClientBuildVersion();
                    break;
                case CLIENT_DATA_VISIBILITY:
                    result = isOnline ? m_apiHelper.ClientDataVisibility.ToString() : "#DX: OFFLINE MODE#";
                    break;
                case CLIENT_TYPE:
                    result = isOnline ? m_apiHelper.getClientType() : "#DX: OFFLINE MODE#";
                    break;
                case SERVER_URL:
                    result = isOnline ? RtdLocalConfig.Instance.ApiUrl : "#DX: OFFLINE MODE#";
                    break;
                case SERVER_VERSION:
                    result = isOnline ? m_apiHelper.ServerVersion.ToString() : "#DX: OFFLINE MODE#";
                    break;
                case SESSION_START:
                    // Online but with no session start time recorded gives "#DX: SYSTEM INFO
                    // UNAVAILABLE#" instead of a time.
                    result = !isOnline
                                 ? "#DX: OFFLINE MODE#"
                                 : (m_apiHelper.SessionStartTime == null
                                        ? "#DX: SYSTEM INFO UNAVAILABLE#"
                                        : m_apiHelper.SessionStartTime.Value.ToString());
                    break;
                case LATEST_DATA_DATE:
                    if (isOnline)
                    {
                        if (m_apiHelper.LatestDataDate != null)
                        {
                            result = m_apiHelper.LatestDataDate.Value;
                            // Registration happens only when a date is available. The Find by ID
                            // keeps it to one entry, because checkForUpdates calls this method
                            // again for the same topic.
                            lock (m_sysInfoRefreshTopics)
                            {
                                if (m_sysInfoRefreshTopics.Find(siTopic.ID) == null)
                                {
                                    m_sysInfoRefreshTopics.Add(siTopic);
                                }
                            }
                        }
                        else
                        {
                            result = "#DX: SYSTEM INFO UNAVAILABLE#";
                        }
                    }
                    else
                    {
                        result = "#DX: OFFLINE MODE#";
                    }
                    break;
                case EARLIEST_DATA_DATE:
                    if (isOnline)
                    {
                        if (m_apiHelper.EarliestDataDate != null)
                        {
                            result = m_apiHelper.EarliestDataDate.Value;
                        }
                        else
                        {
                            result = "#DX: SYSTEM INFO UNAVAILABLE#";
                        }
                    }
                    else
                    {
                        result = "#DX: OFFLINE MODE#";
                    }
                    break;
                case LATEST_INTRADAY_DATA_DATE:
                    if (isOnline)
                    {
                        if (m_apiHelper.LatestIntradayDataDate != null)
                        {
                            result = m_apiHelper.LatestIntradayDataDate.Value;
                            lock (m_sysInfoRefreshTopics)
                            {
                                if (m_sysInfoRefreshTopics.Find(siTopic.ID) == null)
                                {
                                    m_sysInfoRefreshTopics.Add(siTopic);
                                }
                            }
                        }
                        else
                        {
                            result = "#DX: SYSTEM INFO UNAVAILABLE#";
                        }
                    }
                    else
                    {
                        result = "#DX: OFFLINE MODE#";
                    }
                    break;
                case USERNAME:
                    result = isOnline ? m_apiHelper.LoggedInUserName : "#DX: OFFLINE MODE#";
                    break;
                // Builds base/permissions/clientType/visibility. For example, base "B", categories
                // "A" and "C", client type "X" and visibility true give "B/A_C/X/Yes". With no
                // matching categories, client type "None" and visibility false, the result is
                // "B/None/N/No".
                case TEMPLATES_URL:
                    if (isOnline)
                    {
                        if (m_apiHelper.IsLoggedIn)
                        {
                            var templateUrl = RtdConfig.Instance.FindTemplateUrlByName(TEMPLATES_URL_DEFAULT);
                            if (templateUrl != null)
                            {
                                StringBuilder templatesURL = new StringBuilder(templateUrl.Url);

                                const string categorySeparator = "_";
                                const string urlSeparator = "/";
                                var permissions = getPermissionsForTemplateURL();

                                templatesURL.Append(urlSeparator);

                                // Permission short names arrive sorted from
                                // getPermissionsForTemplateURL, so the segment is the same
                                // whatever order the permissions were granted in.
                                if (permissions.Count > 0)
                                {
                                    for (int i = 0; i < permissions.Count; i++)
                                    {
                                        // The separator goes only between names (i < Count - 1),
                                        // so three names give "A_B_C" with no trailing underscore.
                                        templatesURL.AppendFormat("{0}{1}",
                                            permissions[i],
                                            i < permissions.Count - 1 ? categorySeparator : String.Empty);
                                    }
                                }
                                else
                                {
                                    templatesURL.Append(CLIENT_TYPE_NONE);
                                }

                                var clientType = m_apiHelper.getClientType();
                                // A client type of "None" is written as "N"; any other type is
                                // used as-is.
                                templatesURL.AppendFormat("{0}{1}",
                                                       urlSeparator,
                                                       clientType != CLIENT_TYPE_NONE ? clientType : "N");

                                templatesURL.AppendFormat("{0}{1}",
                                                       urlSeparator,
                                                       m_apiHelper.ClientDataVisibility ? "Yes" : "No");

                                result = templatesURL.ToString();
                            }
                            else
                            {
                                result = "#DX: SYSTEM INFO UNAVAILABLE#";
                            }
                        }
                        else
                        {
                            result = "#DX: OFFLINE MODE#";
                        }
                    }
                    else
                    {
                        result = "#DX: OFFLINE MODE#";
                    }
                    break;
                case CLIENT_CURRENCY:
                    // Takes the preference value when preferences exist and the value is
                    // non-empty; otherwise it uses the locally configured currency.
                    Preferences prefs = Preferences.getInstance();
                    result = prefs == null ? RtdLocalConfig.Instance.ClientCurrencyISO :
                        string.IsNullOrEmpty(prefs.ClientCurrencyISO) ? RtdLocalConfig.Instance.ClientCurrencyISO : prefs.ClientCurrencyISO;
                    break;
                default:
                    // Expects "HASPERMISSION;name". The split is done on the original field, so
                    // the permission name keeps its case. "HASPERMISSION;Foo" checks "Foo", while
                    // "HASPERMISSION" or "HASPERMISSION;a;b" yields insufficient parameters.
                    if (systemInfoField.StartsWith(HAS_PERMISSION, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Only ';' separates parts, so exactly one separator with a non-empty name
                        // is required.
                        string[] permissionTuple = systemInfoField.Split(';');
                        if (permissionTuple.Length == 2 && !String.IsNullOrEmpty(permissionTuple[1]))
                        {
                            result = isOnline
                                         ? m_apiHelper.getClientHasPermission(permissionTuple[1]).ToString()
                                         : "#DX: OFFLINE MODE#";
                        }
                        else
                        {
                            result = "#DX: INSUFFICIENT PARAMETERS SPECIFIED#";
                        }
                    }
                    else
                    {
                        result = "#DX: INVALID SYSTEM INFO FIELD#";
                    }
                    break;
            }

            return result;
        }

        /// <summary>
        /// Collects permission category short names, de-duplicated and sorted by the
        /// SortedDictionary key.
        /// </summary>
        private ArrayList getPermissionsForTemplateURL()
        {
            var permissions = new SortedDictionary<string,string>();
            // When the shared data holds permissions, each one is matched case-insensitively
            // against configured categories by name, and the category's non-empty short name is
            // kept.
            if (m_apiHelper.SharedData.Permissions != null)
            {
                foreach (string permission in m_apiHelper.SharedData.Permissions)
                {
                    if (!string.IsNullOrEmpty(permission))
                    {
                        var permissionCategory = RtdConfig.Instance.PermissionCategoriesExt.FirstOrDefault(x => x.PermissionName.Equals(permission, StringComparison.InvariantCultureIgnoreCase));
                        if (permissionCategory != null)
                        {
                            string shortName = permissionCategory.ShortName;
                            if (!string.IsNullOrEmpty(shortName) && !permissions.ContainsKey(shortName))
                            {
                                permissions.Add(shortName, shortName);
                            }
                        }
                    }
                }
            }
            else
            {
                // When the shared data holds no permissions, the API is asked which of the
                // configured short names the client is permitted.
                foreach (string permission in m_apiHelper.getPermissionedCategories(RtdConfig.Instance.PermissionCategoryShortNames))
                {
                    permissions.Add(permission, permission);
                }
            }
            // Values come out in key order, which fixes the order of the URL segment.
            return new ArrayList(permissions.Values);
        }

        /// <summary>
        /// Handles a LOGIN topic and always returns true for one, so ConnectData returns the
        /// non-data marker. If a user is already logged in, only an informational message is shown.
        /// Otherwise the start and timer creation run under m_timerLock so they cannot interleave
        /// with a tick.
        /// </summary>
        private bool checkForLogin(ref System.Array strings)
        {
            bool logonRequest = false;

            if (String.Compare(strings.GetValue(0) as string, LOGIN, true) == 0)
            {
                if (m_apiHelper.IsLoggedIn)
                {
                    if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdLoggedIntoServer))
                    {
                        m_apiHelper.showSuppressableMessage("You are currently logged in.", MessageHelper.SuppressableMessages.ExcelRtdLoggedIntoServer, 0);
                    }
                }
                else
                {
                    lock (m_timerLock)
                    {
                        // Integration mode starts the helper only if it is not started yet, and
                        // creates a timer only when the start leaves it started and logged in.
                        if (RtdLocalConfig.Instance.IsIntegrationMode)
                        {
                            if (!m_apiHelper.IsStarted && startApiHelper())
                            {
                                initialiseLookupTimer();
                            }
                        }
                        else
                        {
                            // Outside integration mode the helper is started and a timer created
                            // whatever the outcome; ticks then handle any offline state.
                            m_apiHelper.start();
                            initialiseLookupTimer();
                        }

                        // The success message depends on the connection state, not on whether the
                        // start reported a login.
                        if (m_apiHelper.IsConnected)
                        {
                            if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdLoginSuccess))
                            {
                                m_apiHelper.showSuppressableMessage("You have been successfully logged in.", MessageHelper.SuppressableMessages.ExcelRtdLoginSuccess, 0);
                            }
                        }
                    }
                }
                logonRequest = true;
            }
            return logonRequest;
        }

        /// <summary>
        /// Handles a LOGOUT topic after the user confirms. It always returns true for one, so the
        /// topic never reaches data validation.
        /// </summary>
        private bool checkForLogout(ref System.Array strings)
        {
            bool logoutRequest = false;
            if (String.Compare(strings.GetValue(0) as string, LOGOUT, true) == 0)
            {
                if (!m_apiHelper.IsLoggedIn)
                {
                    m_apiHelper.showMessage("You are not currently logged in.", false);
                }
                else
                {
                    // Any answer other than Yes leaves the session unchanged.
                    if (m_apiHelper.askUserQuestion("Are you sure you wish to log out?") == DialogResult.Yes)
                    {
                        lock (m_timerLock)
                        {
                            m_apiHelper.logout(true);
                            m_apiHelper.clearCredentials();
                            // Clearing the gate under the timer lock means the next tick finds it
                            // false and leaves the timer stopped; a later LOGIN creates a new
                            // timer.
                            m_isRunning = false;
                        }

                        if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdLogoutSuccess))
                        {
                            m_apiHelper.showSuppressableMessage("You have been successfully logged out.", MessageHelper.SuppressableMessages.ExcelRtdLogoutSuccess, 0);
                        }
                    }
                }
                logoutRequest = true;
            }
            return logoutRequest;
        }

        /// <summary>
        /// Handles a REFRESH topic by moving completed topics to m_pendingRefreshTopics, where the
        /// next ticks re-query them as refresh batches. It returns true for any REFRESH topic,
        /// including one with an invalid date, so later checks are skipped.
        /// </summary>
        private bool checkForRefresh(ref System.Array strings, ref string errorMessage)
        {
            if (String.Compare(strings.GetValue(0) as string, REFRESH, true) == 0)
            {
                DateTime refreshDate = DateTime.MinValue;
                // A date is read only when exactly two strings are present; with one string
                // refreshDate stays MinValue and the refresh covers everything.
                if (strings.Length == 2)
                {
                    refreshDate = DataConversionHelper.getDateFromString(strings.GetValue(1) as string);
                    if (refreshDate == DataConversionHelper.DATE_ERROR)
                    {
                        errorMessage = "#DX: INVALID DATE SPECIFIED#";

                        return true;
                    }
                }
                // With no completed topics there is nothing to move, and the command does nothing.
                if (m_completedTopics.Count > 0)
                {
                    // A date strictly between MinValue and MaxValue limits the refresh to topics
                    // indexed under that date, across every update type.
                    if (refreshDate > DateTime.MinValue && refreshDate < DateTime.MaxValue)
                    {
                        foreach (string updateType in m_dateTopicsByUpdateType.Keys)
                        {
                            moveAssociatedTopicsToPendingList(updateType, refreshDate);
                        }
                    }
                    else
                    {
                        // Otherwise every completed topic is requeued. For example, three
                        // completed topics all move to the refresh list.
                        List<int> updateMarkedTopics = new List<int>();

                        foreach (Topic topic in m_completedTopics)
                        {
                            updateMarkedTopics.Add(topic.ID);
                        }
                        moveTopics(updateMarkedTopics, m_completedTopics, m_pendingRefreshTopics);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Stops ticks and the API helper under the timer lock. Nothing is stopped when the
        /// registry reports "Excel.Application.16".
        /// </summary>
        private void stopServer()
        {
            lock (m_timerLock)
            {
                if (RegistryHelper.ExcelVersion != "Excel.Application.16")
                {
                    m_isRunning = false;

                    m_apiHelper.stop();
                }
            }
        }

        /// <summary>
        /// Checks a data topic in a fixed order and stops at the first failure, setting
        /// errorMessage. At least seven strings are required because the identifier is read from
        /// index 6; with six strings the result is insufficient parameters. queryDate receives the
        /// parsed date.
        /// </summary>
        private bool validateNewTopic(Array Strings, ref string errorMessage, ref DateTime queryDate)
        {
            if (Strings.Length <= 6)
            {
                errorMessage = "#DX: INSUFFICIENT PARAMETERS SPECIFIED#";
                return false;
            }

            string method = Strings.GetValue(TopicValueIndices.METHOD_NAME) as string;

            if (method == null || !FieldConfig.getInstance(false).isValidMethod(method))
            {
                errorMessage = "#DX: INVALID FUNCTION SPECIFIED#";
                return false;
            }
            // For the "Rates" method the first identifier type must be CURRENCYISO, compared
            // case-insensitively after ToUpper.
            if (method == "Rates" && Strings.GetValue(TopicValueIndices.FIRST_ID_TYPE).ToString().ToUpper() != "CURRENCYISO")
            {
                errorMessage = "#DX: INSUFFICIENT PARAMETERS SPECIFIED#";
                return false;
            }

            string fieldName = Strings.GetValue(TopicValueIndices.FIELD_NAME) as string;
            if (fieldName == null || fieldName.Length == 0)
            {
                errorMessage = "#DX: NO FIELD NAME SPECIFIED#";
                return false;
            }

            string idType = Strings.GetValue(TopicValueIndices.FIRST_ID_TYPE) as string;
            // The identifier is read from the fixed index 6, not from a TopicValueIndices
            // constant.
            string identifier = Strings.GetValue(6) as string;
            if (String.IsNullOrEmpty(idType))
            {
                errorMessage = "#DX: NO IDENTIFIER TYPE SPECIFIED#";
                return false;
            }
            if (idType.Equals("WRAPPER_INVALID_ID_TYPE"))
            {
                errorMessage = "#DX: INVALID NAMESPACE SPECIFIED#";
                return false;
            }
            if (String.IsNullOrEmpty(identifier))
            {
                errorMessage = "#DX: NO IDENTIFIER SPECIFIED#";
                return false;
            }

            // A date string that cannot be parsed yields DATE_ERROR and rejects the topic; any
            // other parsed value is passed back to ConnectData.
            string dateString = Strings.GetValue(TopicValueIndices.DATE) as string;
            queryDate = DataConversionHelper.getDateFromString(dateString);
            if (queryDate == DataConversionHelper.DATE_ERROR)
            {
                errorMessage = "#DX: INVALID DATE SPECIFIED#";
                return false;
            }
            return true;
        }

        #region Lookup methods
        /// <summary>
        /// Takes topics that share the first topic's method name (index 0, case-insensitive) up to
        /// the batch size, and removes them from the pending list. For example, pending [A1, B1,
        /// A2] with size 10 gives the batch [A1, A2], and B1 waits for a later tick.
        /// </summary>
        private TopicList buildBatch(TopicList pendingList)
        {
            TopicList batch = new TopicList();

            lock (pendingList)
            {
                // If either local config or preferences has a positive size, the preference wins
                // when it exceeds UNKNOWN_BATCH_SIZE and local config is used otherwise. If
                // neither is positive, the shared config size applies. A size of 0 or less sends
                // one topic per batch, since the break triggers after the first Add.
                int queryBatchSize = (RtdLocalConfig.Instance.QueryBatchSize > 0 || Preferences.getInstance().QueryBatchSize > 0) ?
                                        (Preferences.getInstance().QueryBatchSize > (int)QueryBatchSize.UNKNOWN_BATCH_SIZE ? Preferences.getInstance().QueryBatchSize : RtdLocalConfig.Instance.QueryBatchSize)
                                        : RtdConfig.Instance.QueryBatchSize;

                foreach (Topic topic in pendingList)
                {
                    string thisTopicMethodName = topic.Values.GetValue(0) as string;
                    // The first topic fixes the method for the whole batch; topics for other
                    // methods are skipped, not ended on.
                    if (string.IsNullOrEmpty(batch.MethodName))
                    {
                        batch.MethodName = thisTopicMethodName;
                    }
                    else if (string.Compare(batch.MethodName, thisTopicMethodName, true) != 0)
                    {
                        continue;
                    }
                    batch.Add(topic);
                    if (batch.Count >= queryBatchSize)
                    {
                        break;
                    }
                }
                // Removal happens after the enumeration, because removing during the foreach would
                // invalidate the enumerator.
                foreach (Topic topic in batch)
                {
                    pendingList.Remove(topic);
                }
            }
            return batch;
        }

        /// <summary>
        /// Works one list per tick. New topics come first, then refresh topics, then unresolved
        /// topics once their retry delay has passed. Batch topics without a result are recorded as
        /// unresolved. Waiting system-info results are flushed, and one UpdateNotify covers both. A
        /// query exception is held until after the notify, then rethrown to the tick's handlers.
        /// </summary>
        private void lookupUpNextPendingBatch()
        {
            TopicList currentList = null;
            bool isRefresh = false;

            // The priority means a steady flow of new topics postpones refreshes and retries until
            // m_pendingTopics is empty.
            if (m_pendingTopics.Count > 0)
            {
                currentList = m_pendingTopics;
            }
            else if (m_pendingRefreshTopics.Count > 0)
            {
                currentList = m_pendingRefreshTopics;
                isRefresh = true;
            }
            else if (m_unresolvedTopics.Count > 0)
            {
                // Unresolved topics wait at least UnresolvedRetryFrequencyInMilliseconds after the
                // last time a batch added any.
                TimeSpan unresolvedRetryDelay = DateTime.Now.Subtract(m_lastUnresolvedUpdateTime);
                if (unresolvedRetryDelay.TotalMilliseconds > RtdConfig.Instance.UnresolvedRetryFrequencyInMilliseconds)
                {
                    currentList = m_unresolvedTopics;
                }
            }

            bool updateExcelRequired = false;
            Exception saveException = null;
            TopicList batch = null;

            // Only a refresh-list batch is marked as a refresh; retries of unresolved topics are
            // sent as ordinary data queries.
            if (currentList != null && currentList.Count > 0)
            {
                batch = buildBatch(currentList);
                TopicList resolvedTopics = new TopicList();
                try
                {
                    resolvedTopics = processBatch(batch, isRefresh);
                }
                catch (Exception ex)
                {
                    saveException = ex;
                }

                // If processBatch threw, resolvedTopics is still the empty list, so every topic in
                // the batch lands in m_unresolvedTopics for a retry.
                lock (m_unresolvedTopics)
                {
                    bool updateRequired = false;
                    foreach (Topic topic in batch)
                    {
                        // Unresolved topics taken from m_unresolvedTopics are added back here,
                        // which also restarts their retry delay.
                        if (resolvedTopics.Find(topic.ID) == null)
                        {
                            m_unresolvedTopics.Add(topic);
                            updateRequired = true;
                        }
                    }
                    if (updateRequired)
                    {
                        m_lastUnresolvedUpdateTime = DateTime.Now;
                    }
                }
                RtdLogging.LogMessage(Logger, Level.Info, "CompletedTopics: {0}", m_completedTopics.Count);
                RtdLogging.LogMessage(Logger, Level.Info, "UnresolvedTopics: {0}", m_unresolvedTopics.Count);
                updateExcelRequired = true;
            }

            // System-info values queued by ConnectData or checkForUpdates are delivered on any
            // tick, even when no batch ran.
            if (m_sysInfoResults != null && m_sysInfoResults.Count > 0)
            {
                processSysInfoRequests();
                updateExcelRequired = true;
            }

            if (updateExcelRequired)
            {
                // batch is null when only system-info results were flushed, so a failed notify
                // then has nothing to requeue.
                updateExcel(batch, currentList);
            }

            // Rethrown after the host notify, so an ApiConnectionException still reaches
            // onLookupTimer and shows the offline message.
            if (saveException != null)
            {
                throw saveException;
            }
        }

        /// <summary>
        /// Notifies the host and logs COM failures, with no retry counting and no requeueing.
        /// </summary>
        private void updateExcel()
        {
            try
            {
                // Notify rtd host connection that new data is available
                m_rtdUpdateEvent.UpdateNotify();
            }
            catch (COMException ex)
            {
                RtdLogging.LogError(Logger, ex);
            }
        }

        /// <summary>
        /// Notifies the host that results are waiting. Success resets the failure count. A
        /// COMException below MaxRetryAttempts moves the batch from the completed list back to the
        /// list it came from, for a fresh query on a later tick. At the limit it throws the wrapped
        /// recoverable message.
        /// </summary>
        private void updateExcel(TopicList batch, TopicList pendingList)
        {
            try
            {
                // Notify rtd host connection that new data is available
                m_rtdUpdateEvent.UpdateNotify();

                // Any successful notify clears the streak, so only consecutive failures count
                // toward the limit.
                m_failedAttemptCount = 0;
            }
            catch (COMException ex)
            {
                int maxRetryAttempts = RtdConfig.Instance.MaxRetryAttempts;

                // With MaxRetryAttempts of 3, the first three consecutive failures requeue the
                // batch and the fourth throws.
                if (m_failedAttemptCount < maxRetryAttempts)
                {
                    // Move batch back to pending list to retry
                    if (batch != null)
                    {
                        // Only topics that reached m_completedTopics can be found and moved;
                        // unresolved topics are already in m_unresolvedTopics.
                        moveTopics(batch, m_completedTopics, pendingList);
                    }

                    m_failedAttemptCount++;

                    RtdLogging.LogError(Logger, ex);
                    
                    RtdLogging.LogMessage(Logger, Level.Info, "Attempt #{0} to update Excel failed. {1} attempts remaining. {2} topics pending.", m_failedAttemptCount, (maxRetryAttempts - m_failedAttemptCount), pendingList != null ? pendingList.Count : 0);
                }
                else
                {
                    // The count resets before throwing, so the next failure starts a new run of
                    // retries. An exception thrown inside this catch is not caught by the catch
                    // (Exception) below; it goes to onLookupTimer.
                    m_failedAttemptCount = 0;

                    // Throw informative exception for final failed attempt
                    throw new Exception(RECOVERABLE_UPDATENOTIFY_FAILURE_MESSAGE, ex);
                }
            }
            catch (Exception ex)
            {
                // Any non-COM failure of the callback, such as a null callback, is wrapped as
                // unrecoverable.
                m_failedAttemptCount = 0;

                // Throw informative exception for any other failure mode
                throw new Exception(UNRECOVERABLE_UPDATENOTIFY_FAILURE_MESSAGE, ex);
            }
        }

        /// <summary>
        /// Moves every waiting system-info topic into the host buffer and clears the source. The
        /// lock order here is the buffer first, then m_sysInfoResults.
        /// </summary>
        private void processSysInfoRequests()
        {
            lock (m_availableResults)
            {
                lock (m_sysInfoResults)
                {
                    foreach (Topic topic in m_sysInfoResults)
                    {
                        m_availableResults.Add(topic);
                    }
                    m_sysInfoResults.Clear();
                }
            }
        }

        /// <summary>
        /// Builds one query from the batch and runs it, then maps the result back to topics level
        /// by level: query, item, field, date. An error at any level is set on every topic beneath
        /// it, and those topics still count as resolved. Resolved topics are published to the host
        /// buffer, appended to completed, and indexed by date unless they carry errors.
        /// </summary>
        private TopicList processBatch(TopicList topics, bool isRefresh)
        {
            RtdLogging.LogMessage(Logger, Level.Info, "BATCH QUERY: {0} topics", topics.Count);

            // The topic map keeps the topics under the query's ID so getItemTopicMap can find them
            // in the result.
            Query queryRequest = m_queryTopicMap.buildQuery(topics);
            Query queryResult = null;
            TopicList resolvedTopics = new TopicList();

            // Refresh batches come from m_pendingRefreshTopics; everything else is a plain data
            // query.
            queryRequest.Type = isRefresh ? QueryType.Refresh : QueryType.Data;

            RtdLogging.LogMessage(Logger, Level.Info, "QUERY:  [{0}] {3} items, [{1}|{2}])",
                queryRequest.ID,
                queryRequest.MethodName,
                queryRequest.Type,
                queryRequest.Items.Count);

            try
            {
                // PendingQueries is true only while a request with items is in flight; the finally
                // block clears it even when getData throws.
                if (m_apiHelper.SharedData != null)
                {
                    m_apiHelper.SharedData.PendingQueries = queryRequest.Items.Count > 0;
                }

                if (Logger.CanLogLevel(Level.Verbose))
                {
                    foreach (QueryItem item in queryRequest.Items)
                    {
                        RtdLogging.LogMessage(Logger, Level.Verbose, "ITEM: Id [{0}] Fields [{1}])", item.getIdentifierKey(), item.getFields());
                    }
                }

                queryResult = m_apiHelper.getData(queryRequest);
            }
            catch
            {
                throw;
            }
            finally
            {
                if (m_apiHelper.SharedData != null)
                {
                    m_apiHelper.SharedData.PendingQueries = false;
                }
            }

            // A null result leaves resolvedTopics empty, and the caller then records every topic
            // in the batch as unresolved.
            if (queryResult != null)
            {
                RtdLogging.LogMessage(Logger, Level.Info, "RESULT: [{0}] {1} items, {2} errors", queryResult.ID, queryResult.Items.Count, queryResult.Errors.Count);

                ItemTopicMap itemMap = m_queryTopicMap.getItemTopicMap(queryResult);
                // A query-level error marks all topics in the map at once, and the per-item walk
                // is skipped.
                if (queryResult.HasErrors)
                {
                    RtdErrors.setErrors(queryResult.Errors, itemMap.getAllTopics());
                    itemMap.getAllTopics(resolvedTopics);
                }
                else
                {
                    foreach (QueryItem item in queryResult.Items)
                    {
                        FieldTopicMap fieldMap = itemMap.getFieldTopicMap(item);
                        if (item.HasErrors) 
                        {
                            RtdErrors.setErrors(item.Errors, fieldMap.getAllTopics()); 
                            fieldMap.getAllTopics(resolvedTopics);
                        }
                        else
                        {
                            foreach (QueryField field in item.Fields)
                            {
                                DateTopicMap dateMap = fieldMap.getDateTopicMap(field);
                                if (field.HasErrors)
                                {
                                    RtdErrors.setErrors(field.Errors, dateMap.getAllTopics());
                                    dateMap.getAllTopics(resolvedTopics);
                                }
                                else
                                {
                                    foreach (QueryDate queryDate in field.Dates)
                                    {
                                        // Looks up the topic for this field and date; only dates
                                        // present in the result are resolved, and the others
                                        // become unresolved in the caller.
                                        Topic topic = dateMap[queryDate.Date];
                                        if (queryDate.HasErrors)
                                        {
                                            RtdErrors.setErrors(queryDate.Errors, topic);
                                        }
                                        else
                                        {
                                            topic.Result = queryDate.Result;
                                        }
                                        resolvedTopics.Add(topic);
                                    }
                                }
                            }
                        }
                    }
                }

                // Published to the host buffer first, then recorded as completed, each under its
                // own list lock.
                lock (m_availableResults)
                {
                    foreach (Topic resolvedTopic in resolvedTopics)
                    {
                        m_availableResults.Add(resolvedTopic);
                    }
                }

                lock (m_completedTopics)
                {
                    foreach (Topic resolvedTopic in resolvedTopics)
                    {
                        m_completedTopics.Add(resolvedTopic);
                    }
                }

                // Topics with errors are left out of the date index, so update notices never
                // requeue them.
                lock (m_dateTopicsByUpdateType)
                {
                    foreach (Topic resolvedTopic in resolvedTopics)
                    {
                        if (!resolvedTopic.HasErrors)
                        {
                            addTopicToDateTopicHash(resolvedTopic);
                        }
                    }
                }
            }
            // The query's map entry is dropped once results are mapped.
            m_queryTopicMap.Remove(queryRequest.ID);

            return resolvedTopics;
        }
        #endregion

        #region Refresh methods
        /// <summary>
        /// Returns the configured update type for the topic's method name (index 0), or "Data" for
        /// a method not in the config. Lookup uses the default case-sensitive comparer.
        /// </summary>
        private string getUpdateType(Topic topic)
        {
            string updateType = "Data";

            // Double-checked initialisation under lock(this), so concurrent first calls build the
            // map once.
            if (m_updateTypesByMethod == null)
            {
                lock (this)
                {
                    if (m_updateTypesByMethod == null)
                    {
                        m_updateTypesByMethod = new Dictionary<string, string>();
                        foreach (ApiMethodDefinition definition in FieldConfig.getInstance(false).MethodDefinitions.Values)
                        {
                            m_updateTypesByMethod.Add(definition.MethodName, definition.UpdateDataType);
                        }
                    }
                }
            }
            // The method name is taken from index 0 of the topic strings.
            string method = topic.Values.GetValue(0) as string;
            if (m_updateTypesByMethod.ContainsKey(method))
            {
                updateType = m_updateTypesByMethod[method];
            }
            return updateType;
        }

        /// <summary>
        /// Files the topic's ID under its update type and the date parsed from index 1, creating
        /// the nested dictionaries as needed. For example, topic 7 with update type "Data" and date
        /// D ends up in index["Data"][D] = [7]. The lock is re-entrant, so callers that already
        /// hold it can call in.
        /// </summary>
        private void addTopicToDateTopicHash(Topic topic)
        {
            // The date is parsed before the lock is taken.
            DateTime date = DataConversionHelper.getDateFromString(topic.Values.GetValue(1) as string);

            lock (m_dateTopicsByUpdateType)
            {
                Dictionary<DateTime, List<int>> datesByTopic = null;

                // Get update type for method
                string updateType = getUpdateType(topic);
                if (m_dateTopicsByUpdateType.ContainsKey(updateType))
                {
                    datesByTopic = m_dateTopicsByUpdateType[updateType];
                }
                else
                {
                    datesByTopic = new Dictionary<DateTime, List<int>>();
                    m_dateTopicsByUpdateType.Add(updateType, datesByTopic);
                }

                List<int> topicsByDate;
                if (datesByTopic.ContainsKey(date))
                {
                    topicsByDate = datesByTopic[date];
                }
                else
                {
                    topicsByDate = new List<int>();
                    datesByTopic.Add(date, topicsByDate);
                }

                // An ID is filed only once per date, so adding the same topic twice leaves a
                // single entry.
                if (!topicsByDate.Contains(topic.ID))
                {
                    topicsByDate.Add(topic.ID);
                }
            }
        }

        /// <summary>
        /// Removes the ID from every date list of every update type. Dates whose list becomes empty
        /// are dropped afterwards, because removing keys while enumerating Keys would throw.
        /// Update-type keys remain even when empty, and onLookupTimer skips types with no dates.
        /// </summary>
        private void removeTopicFromDateTopicHashById(int id)
        {
            lock (m_dateTopicsByUpdateType)
            {
                foreach (string updateType in m_dateTopicsByUpdateType.Keys)
                {
                    Dictionary<DateTime, List<int>> datesByTopic = m_dateTopicsByUpdateType[updateType];
                    List<DateTime> datesToRemove = new List<DateTime>();

                    // The ID is removed from every date list, not only the first one that holds
                    // it.
                    foreach (DateTime date in datesByTopic.Keys)
                    {
                        List<int> topicsByDate = datesByTopic[date];
                        topicsByDate.Remove(id);

                        if (topicsByDate.Count == 0)
                        {
                            datesToRemove.Add(date);
                        }
                    }
                    // Second pass over the collected dates, after the Keys enumeration has
                    // finished.
                    foreach (DateTime date in datesToRemove)
                    {
                        datesByTopic.Remove(date);
                    }
                }
            }
        }

        /// <summary>
        /// Removes each ID in turn; every call scans the whole index.
        /// </summary>
        private void removeTopicsFromDateTopicHashByIdList(List<int> idList)
        {
            foreach (int id in idList)
            {
                removeTopicFromDateTopicHashById(id);
            }
        }

        /// <summary>
        /// Asks the server for update info since the last check and compares it with the archived
        /// copy in the user's documents folder. Any date that is new or newer sends its topics to
        /// the refresh list, and then the archive is overwritten. Registered system-info topics are
        /// then recomputed and queued for delivery.
        /// </summary>
        private void checkForUpdates(DataUpdateQuery updateQuery)
        {
            DataUpdateInfoList latestDataUpdateInfoList = m_apiHelper.getDataUpdateInfo(updateQuery);

            // The archive folder sits under the Personal special folder, named after the
            // configured product display name, and is created on first use.
            string archiveDirectoryRoot = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), RtdConfig.Instance.ProductDisplayName);
            if (!Directory.Exists(archiveDirectoryRoot))
            {
                Directory.CreateDirectory(archiveDirectoryRoot);
            }
            // One file per data type, for example "DataUpdateInfo" + "Data" + ".xml" for the
            // "Data" type.
            string archiveFileName = DATA_UPDATE_INFO_FILE_NAME + updateQuery.DataType.ToString() + ".xml";
            string archiveFileFullName = Path.Combine(archiveDirectoryRoot, archiveFileName);
         
            bool fileDeleteRequired = false;
            DataUpdateInfoList archivedDataUpdateInfoList = null;
            // A missing file leaves the archive null, so every date the server reports counts as
            // updated.
            try
            {
                if (File.Exists(archiveFileFullName))
                {
                    archivedDataUpdateInfoList = ObjectXmlSerializationHelper<DataUpdateInfoList>.load(archiveFileFullName);
                }
            }
            catch (Exception)
            {
                try
                {
                    RtdLogging.LogMessage(Logger, Level.Exception, "Deserialisation of DataUpdateInfo file failed. Attempting file deletion...");
                    File.Delete(archiveFileFullName);
                    fileDeleteRequired = true;
                    RtdLogging.LogMessage(Logger, Level.Info, "File deletion successful.");
                }
                catch (Exception)
                {
                    RtdLogging.LogMessage(Logger, Level.Exception, "File deletion failed.");
                }
            }

            try
            {
                // After an unreadable archive is deleted, this round skips both comparison and
                // save; the next round finds no file and treats every reported date as new. If the
                // deletion itself fails, the flag stays false and the comparison runs with a null
                // archive.
                if (!fileDeleteRequired)
                {
                    compareDataUpdateInfo(updateQuery, archivedDataUpdateInfoList, latestDataUpdateInfoList);

                    // Update archive every time as it is updated every time an update event returned by the server
                    ObjectXmlSerializationHelper<DataUpdateInfoList>.save(latestDataUpdateInfoList, archiveFileFullName);
                }
            }
            catch (Exception ex)
            {
                RtdLogging.LogMessage(Logger, Level.Exception, "Error obtained in accessing/updating {0}: {1}", archiveFileName, ex.ToString());
            }

            // Get latest system information for sysinfo topics with ONLINE update requirements
            if (m_sysInfoRefreshTopics.Count > 0)
            {
                // Each registered topic's value is computed again and queued in m_sysInfoResults
                // for the next flush.
                lock (m_sysInfoRefreshTopics)
                {
                    foreach (Topic topic in m_sysInfoRefreshTopics)
                    {
                        topic.Result = getSystemInfoResult(topic);
                        lock (m_sysInfoResults)
                        {
                            m_sysInfoResults.Add(topic);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Requeues topics for each reported date that is absent from the archive or whose archived
        /// LastUpdateDate is earlier. For example, an archived time of 10:00 against a reported
        /// 10:05 requeues that date, and equal times leave it alone.
        /// </summary>
        private void compareDataUpdateInfo(DataUpdateQuery updateQuery, DataUpdateInfoList archivedDataUpdateInfoList, DataUpdateInfoList latestDataUpdateInfoList)
        {
            foreach (var latestDataUpdateInfo in latestDataUpdateInfoList)
            {
                DataUpdateInfo archivedDataUpdateInfo = archivedDataUpdateInfoList != null ? archivedDataUpdateInfoList.Find(latestDataUpdateInfo.DataDate) : null;
                // A null archive makes every reported date count as updated.
                if (archivedDataUpdateInfo == null || archivedDataUpdateInfo.LastUpdateDate < latestDataUpdateInfo.LastUpdateDate)
                {
                    moveAssociatedTopicsToPendingList(updateQuery.DataType, latestDataUpdateInfo.DataDate);
                }
            }
        }

        /// <summary>
        /// Moves the completed topics filed under this update type and date to the refresh list.
        /// The index keeps the IDs, so the topics are found again after their refreshed results
        /// return to completed.
        /// </summary>
        private void moveAssociatedTopicsToPendingList(string updateType, DateTime dataDate)
        {
            if (m_dateTopicsByUpdateType.ContainsKey(updateType))
            {
                Dictionary<DateTime, List<int>> datesByTopic = m_dateTopicsByUpdateType[updateType];
                if (datesByTopic.ContainsKey(dataDate))
                {
                    List<int> topicsByDate = datesByTopic[dataDate];
                    if (topicsByDate != null)
                    {
                        moveTopics(topicsByDate, m_completedTopics, m_pendingRefreshTopics);
                    }
                }
            }
        }
        #endregion
        /// <summary>
        /// Reduces the topics to distinct IDs and moves them with the ID overload.
        /// </summary>
        private void moveTopics(TopicList topics, TopicList sourceList, TopicList destinationList)
        {
            List<int> topicIds = new List<int>();
            foreach (Topic topic in topics)
            {
                if (!topicIds.Contains(topic.ID))
                {
                    topicIds.Add(topic.ID);
                }
            }
            moveTopics(topicIds, sourceList, destinationList);
        }

        /// <summary>
        /// Collects the topics with these IDs from the source, removes the IDs from the source,
        /// then adds the collected topics to the destination. IDs missing from the source add
        /// nothing to the destination.
        /// </summary>
        private void moveTopics(List<int> topicIds, TopicList sourceList, TopicList destinationList)
        {
            TopicList tempList = new TopicList();
            foreach (int topicId in topicIds)
            {
                Topic topic = sourceList.Find(topicId);
                if (topic != null)
                {
                    tempList.Add(topic);
                }
            }
            // Deletion comes before the add so a topic is never in both lists after the move.
            deleteTopics(topicIds, sourceList);
            addTopics(tempList, destinationList);
        }

        private void addTopics(TopicList topics, TopicList list)
        {
            lock (list)
            {
                foreach (Topic topic in topics)
                {
                    list.Add(topic);
                }
            }
        }

        /// <summary>
        /// Removes each ID under the list's own lock; TopicList.Remove is called with the ID.
        /// </summary>
        private void deleteTopics(List<int> topicIds, TopicList list)
        {
            lock (list)
            {
                foreach (int id in topicIds)
                {
                    list.Remove(id);
                }
            }
        }

        /// <summary>
        /// Takes a snapshot of the disconnect queue and clears it under its lock, so DisconnectData
        /// can keep adding while the topics are removed from five lists and the date index.
        /// </summary>
        private void checkForDeletions()
        {
            if (m_pendingDisconnects.Count > 0)
            {
                List<int> topicsToDelete;
                lock (m_pendingDisconnects)
                {
                    // The copy allows the removals below to run without holding the queue's lock.
                    topicsToDelete = new List<int>(m_pendingDisconnects);
                    m_pendingDisconnects.Clear();
                }
                if (topicsToDelete.Count > 0)
                {
                    deleteTopics(topicsToDelete, m_completedTopics);
                    deleteTopics(topicsToDelete, m_pendingTopics);
                    deleteTopics(topicsToDelete, m_pendingRefreshTopics);
                    deleteTopics(topicsToDelete, m_unresolvedTopics);
                    deleteTopics(topicsToDelete, m_sysInfoRefreshTopics);
                    removeTopicsFromDateTopicHashByIdList(topicsToDelete);
                }
            }
        }

        /// <summary>
        /// Runs once per tick. It retries a failed start after
        /// RetryServerStartFrequencyInMilliseconds and runs a health check after
        /// ServerHealthCheckFrequencyInMilliseconds. It then updates the user messages and returns
        /// whether the helper is started and connected.
        /// </summary>
        private bool checkServerConnection()
        {
            // A restart attempt is made only when the helper is not started; a started but
            // disconnected helper is left to the health check.
            if (!m_apiHelper.IsStarted)
            {
                TimeSpan serverRestartDelay = DateTime.Now.Subtract(m_lastServerStartAttemptTime);
                if (serverRestartDelay.TotalMilliseconds > RtdConfig.Instance.RetryServerStartFrequencyInMilliseconds)
                {
                    startApiHelper();
                }
            }

            // The health check runs on its own interval whether or not a restart was attempted on
            // this tick.
            TimeSpan serverHealthCheckDelay = DateTime.Now.Subtract(m_lastServerHealthCheckTime);
            if (serverHealthCheckDelay.TotalMilliseconds > RtdConfig.Instance.ServerHealthCheckFrequencyInMilliseconds)
            {
                m_apiHelper.checkServerConnectionHealth();
                m_lastServerHealthCheckTime = DateTime.Now;
            }

            // This value decides whether the rest of the tick runs in onLookupTimer.
            bool onlineCheck = m_apiHelper.IsStarted && m_apiHelper.IsConnected;
            
            // Manage online/offline messaging
            handleConnectivityMessaging(onlineCheck);

            return onlineCheck;
        }

        /// <summary>
        /// Online resets the failure count and may show the online message. Each offline tick
        /// raises the count, and the offline message is shown only after the count exceeds
        /// HeartbeatFailureTolerance.
        /// </summary>
        private void handleConnectivityMessaging(bool online)
        {
            if (online)
            {
                m_heartbeatFailureCount = 0;
                showOnlineMessage();
            }
            else
            {
                // With a tolerance of 2, the third consecutive offline tick is the first one that
                // shows a message.
                m_heartbeatFailureCount++;

                // Allow for some failures to ignore until messaging user
                if (m_heartbeatFailureCount > RtdConfig.Instance.HeartbeatFailureTolerance)
                {
                    showOfflineMessage();
                }
            }
        }

        /// <summary>
        /// The attempt time is recorded after start returns, and checkServerConnection measures the
        /// retry delay from it. Success requires the helper to be both started and logged in.
        /// </summary>
        private bool startApiHelper()
        {
            m_apiHelper.start();
            m_lastServerStartAttemptTime = DateTime.Now;
            return m_apiHelper.IsStarted && m_apiHelper.IsLoggedIn;
        }

        #region Messaging
        /// <summary>
        /// Runs on every online tick but acts only after an offline notice has been recorded.
        /// </summary>
        private void showOnlineMessage()
        {
            if (m_lastOfflineReminderTime != null)
            {
                // Clearing the time restores the initial state, so the next outage shows the full
                // first offline message again.
                m_lastOfflineReminderTime = null;
                if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdConnected))
                {
                    m_apiHelper.showSuppressableMessage(ONLINE_MESSAGE, MessageHelper.SuppressableMessages.ExcelRtdConnected, 0);
                }
            }
        }

        /// <summary>
        /// Does nothing while the helper is started and connected. The first offline notice depends
        /// on version and login: an invalid version gets a non-suppressible message, a logged-in
        /// user gets the initial text, and anyone else gets the shorter text. Later calls repeat
        /// the short text only when reminders are enabled and the reminder interval has passed.
        /// </summary>
        private void showOfflineMessage()
        {
            if (!m_apiHelper.IsStarted || !m_apiHelper.IsConnected)
            {
                if (m_lastOfflineReminderTime == null)
                {
                    // An invalid version skips the suppression check and the timeout, using
                    // showMessage instead.
                    if (m_apiHelper.VersionValid)
                    {
                        if (m_apiHelper.IsLoggedIn)
                        {
                            RtdLogging.LogMessage(Logger, "Offline 1");
                            if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdDisconnected))
                                m_apiHelper.showSuppressableMessage(m_initialOfflineMessage, MessageHelper.SuppressableMessages.ExcelRtdDisconnected, RtdConfig.Instance.OfflineMessageTimeOutMilliseconds);
                        }
                        else
                        {
                            RtdLogging.LogMessage(Logger, "Offline 2");
                            if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdDisconnected))
                                m_apiHelper.showSuppressableMessage(m_offlineMessage, MessageHelper.SuppressableMessages.ExcelRtdDisconnected, RtdConfig.Instance.OfflineMessageTimeOutMilliseconds);
                        }
                    }
                    else
                    {
                        m_apiHelper.showMessage(m_invalidVersionOfflineMessage, false);
                    }

                    // The time is recorded even when the message was suppressed, so reminders and
                    // the online message still follow the outage.
                    m_lastOfflineReminderTime = DateTime.Now;
                }
                else
                {
                    // With reminders disabled, only the first notice of each outage is shown.
                    if (RtdConfig.Instance.ShowOfflineReminder)
                    {
                        TimeSpan reminderDuration = DateTime.Now.Subtract((DateTime)m_lastOfflineReminderTime);
                        if (reminderDuration.TotalMilliseconds > RtdConfig.Instance.OfflineReminderFrequencyInMilliseconds)
                        {
                            RtdLogging.LogMessage(Logger, "Offline 3");
                            if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdDisconnected))
                                m_apiHelper.showSuppressableMessage(m_offlineMessage, MessageHelper.SuppressableMessages.ExcelRtdDisconnected, RtdConfig.Instance.OfflineMessageTimeOutMilliseconds);
                            m_lastOfflineReminderTime = DateTime.Now;
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Comes from the API helper; it is null only if the helper has not been created.
        /// </summary>
        public RtdLogging Logger
        {
            get 
            {
                return m_apiHelper != null ? m_apiHelper.Logger : null;
            }
        }

        #region Timer event handlers
        /// <summary>
        /// Runs one tick under m_timerLock. The timer is paused first and re-armed in the finally
        /// block, but only if m_isRunning was true at entry. The tick runs in this order:
        /// connection check, one lookup batch, update checks for each configured type, then
        /// disconnect removals. Connection and version exceptions turn into offline messages, and
        /// any other exception goes to raiseError.
        /// </summary>
        public void onLookupTimer(object o)
        {
            lock (m_timerLock)
            {
                // Passing -1 for both values disables the timer, so no second tick starts while
                // this one runs.
                m_lookupTimer.Change(-1, -1);
                if (m_isRunning)
                {
                    try
                    {
                        if (checkServerConnection())
                        {
                            TimeSpan timeSinceLastConnect = DateTime.Now.Subtract(m_lastConnectTime);
                            
                            // Holds back lookups while topics are still arriving. With a lag of
                            // 500 ms and an override of 100, 150 pending topics and a last connect
                            // 200 ms ago skip the tick, while 50 pending topics proceed. The
                            // return still passes through the finally block, which re-arms the
                            // timer.
                            if (timeSinceLastConnect.TotalMilliseconds < RtdConfig.Instance.RefreshLagInMilliseconds && m_pendingTopics.Count > RtdConfig.Instance.RefreshLagPendingCountOverride)
                            {
                                return;
                            }

                            // Check to see if new requests are pending
                            lookupUpNextPendingBatch();

                            // Check to see if any updated data is available for any update types
                            foreach (UpdateType updateType in RtdConfig.Instance.UpdateTypes)
                            {
                                // Only update types with at least one indexed date are checked.
                                if (m_dateTopicsByUpdateType.ContainsKey(updateType.UpdateDataType) &&
                                    m_dateTopicsByUpdateType[updateType.UpdateDataType].Count > 0)
                                {
                                    DateTime checkTime = DateTime.Now;
                                    // A type seen for the first time is seeded with the current
                                    // time, so its first server check waits one full
                                    // RefreshFrequencyInMilliseconds.
                                    if (!m_lastRefreshCheckTimes.ContainsKey(updateType))
                                    {
                                        m_lastRefreshCheckTimes.Add(updateType, DateTime.Now);
                                    }
                                    DateTime lastCheckTime = m_lastRefreshCheckTimes[updateType];
                                    TimeSpan duration = checkTime.Subtract(lastCheckTime);
                                    if (duration.TotalMilliseconds > updateType.RefreshFrequencyInMilliseconds)
                                    {
                                        Dictionary<string, QueryItem> queryItems = new Dictionary<string,QueryItem>();
                                        // With IncludeItems, one query item is built per distinct
                                        // key from getIdentifierKey called with "RANK", and topics
                                        // not currently in m_completedTopics are skipped.
                                        if (updateType.IncludeItems)
                                        {
                                            foreach (List<int> topicList in m_dateTopicsByUpdateType[updateType.UpdateDataType].Values)
                                            {
                                                foreach (int topicId in topicList)
                                                {
                                                    Topic topic = m_completedTopics.Find(topicId);
                                                    if (topic != null)
                                                    {
                                                        QueryItem item = ItemTopicMap.CreateQueryItem(topic);
                                                        // Topics that produce the same key share a single
                                                        // item in the update query.
                                                        string identifierKey = item.getIdentifierKey(new[] {"RANK"});
                                                        if(!queryItems.ContainsKey(identifierKey))
                                                        {
                                                            queryItems.Add(identifierKey, item);
                                                        }
                                                    }
                                                }
                                            }
                                        }

                                        // The window starts at the previous check time, sent as
                                        // UTC. If checkForUpdates throws, the stored time is not
                                        // advanced and the same window is asked for again on the
                                        // next tick.
                                        DataUpdateQuery updateQuery = new DataUpdateQuery()
                                        {
                                            LastQueryDateTime = lastCheckTime.ToUniversalTime(),
                                            DataType = updateType.UpdateDataType,
                                            Items = queryItems.Values.ToList(),
                                        };
                                        checkForUpdates(updateQuery);
                                        // Update last check time for updateType
                                        m_lastRefreshCheckTimes[updateType] = checkTime;
                                    }
                                }
                            }
                            // Check to see if any topics are to be removed as disconnected
                            checkForDeletions();
                        }
                    }
                    catch (ApiConnectionException)
                    {
                        // Connection failures show or repeat the offline message; the finally
                        // block re-arms the timer so the next tick can reconnect.
                        showOfflineMessage();
                    }
                    catch (IncompatibleVersionException)
                    {
                        // An incompatible version clears the gate. This finally block still
                        // re-arms the timer once, and the next tick then finds the gate false and
                        // leaves the timer stopped.
                        showOfflineMessage();
                        m_isRunning = false;
                    }
                    catch (Exception ex)
                    {
                        // All other failures, including the wrapped UpdateNotify exceptions, go to
                        // the helper's raiseError.
                        m_apiHelper.raiseError(ex, false);
                    }
                    finally
                    {
                        // Re-arms the timer with the configured period; this runs only on ticks
                        // that began with m_isRunning set.
                        m_lookupTimer.Change(RtdConfig.Instance.LookupTimerFrequencyInMilliseconds, RtdConfig.Instance.LookupTimerFrequencyInMilliseconds);
                    }
                }
            }
        }
        #endregion
    }
}
