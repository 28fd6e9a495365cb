/*
 * Holds a snapshot of the add-in's connection and session details. CurrentStatus builds it from
 * AddinHelper: the user counts as online only when both connected and logged in. User name,
 * server, session start and currency are read only when online and SharedData is present;
 * otherwise they stay empty. The client version is filled in every case, and the properties are
 * plain read-write wrappers over the fields.
 */
using Sollavo.TalvelixComAddin;
using Sollavo.TalvelixClientCommon;

namespace Sollavo.TalvelixComAddin.DataModel
{
    public class UserStatus
    {
        private bool m_onLine = false;
        private string m_userName = string.Empty;
        private string m_server = string.Empty;
        private string m_clientVersion = string.Empty;
        private string m_sessionStart = string.Empty;
        private string m_clientCurrency = string.Empty;

        /// <summary>
        /// Stores each argument as given, with no null checks; clientVersion comes before
        /// sessionStart in the parameter order.
        /// </summary>
        public UserStatus(bool onLine, string userName, string server, string clientVersion, string sessionStart, string clientCurrency)
        {
            m_onLine = onLine;
            m_userName = userName;
            m_server = server;
            m_sessionStart = sessionStart;
            m_clientVersion = clientVersion;
            m_clientCurrency = clientCurrency;
        }

        public static UserStatus CurrentStatus()
        {
            bool onLine = (AddinHelper.IsConnected && AddinHelper.IsLoggedIn);
            string userName = (onLine && AddinHelper.SharedData != null) ? AddinHelper.SharedData.UserName : string.Empty;
            // The as-string casts here and below yield null, not an empty string, when the
            // evaluated value is not a string.
            string server = (onLine && AddinHelper.SharedData != null) ? AddinHelper.EvaluateSysInfo("serverUrl") as string : string.Empty;
            string sessionStart = (onLine && AddinHelper.SharedData != null) ? AddinHelper.EvaluateSysInfoDate("sessionStart") as string : string.Empty;
            string clientVersion = Sollavo.TalvelixClientCommon.ClientInfo.Version.ToString(3);
            string clientCurrency = (onLine && AddinHelper.SharedData != null) ? AddinHelper.EvaluateSysInfo("clientCurrency") as string : string.Empty;
            return new UserStatus(onLine, userName, server, clientVersion, sessionStart, clientCurrency);
        }

        public string SessionStart
        {
            get { return m_sessionStart; }
            set { m_sessionStart = value; }
        }

        public string ClientVersion
        {
            get { return m_clientVersion; }
            set { m_clientVersion = value; }
        }

        public string Server
        {
            get { return m_server; }
            set { m_server = value; }
        }

        public string UserName
        {
            get { return m_userName; }
            set { m_userName = value; }
        }

        public bool OnLine
        {
            get { return m_onLine; }
            set { m_onLine = value; }
        }

        public string ClientCurrency
        {
            get { return m_clientCurrency; }
            set { m_clientCurrency = value; }
        }
    }
} // namespace
