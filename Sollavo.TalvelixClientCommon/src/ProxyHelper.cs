using System;
using System.Net;
using NSpring.Logging;
using Sollavo.TalvelixClientCommon.HttpProxy;

namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// Chooses the proxy through which the API server is reached and probes the connection
    /// with it. The probe is the caller's own call of the API (run with the URL as argument);
    /// it throws when the server cannot be reached.
    /// </summary>
    public class ProxyHelper
    {
        public enum ApiWebServiceProxyType
        {
            /// <summary>
            /// The network's own settings: requests keep their default proxy.
            /// </summary>
            NETWORK,

            /// <summary>
            /// LAN override: the system proxy, signed in with the user's Windows account.
            /// </summary>
            NtAccount
        }

        private readonly Action<object> m_testConnection;
        private readonly RtdLocalConfig m_localConfig;

        public event LogErrorEventHandler LogError;
        public event LogMessageEventHandler LogMessage;

        public ProxyHelper(Action<object> testConnection, RtdLocalConfig localConfig)
        {
            m_testConnection = testConnection;
            m_localConfig = localConfig;
            CurrentProxyType = ApiWebServiceProxyType.NETWORK;
            Proxy = WebRequest.DefaultWebProxy;
        }

        public ApiWebServiceProxyType CurrentProxyType { get; private set; }

        public IWebProxy Proxy { get; private set; }

        /// <summary>
        /// With EnableLanOverride the NT account proxy is tried first and the network's settings
        /// second; otherwise only the network's settings. Each failure is reported through
        /// LogError and the last one is thrown.
        /// </summary>
        public void InitialiseConnection(string url)
        {
            var proxyTypes = m_localConfig.EnableLanOverride
                ? new[] { ApiWebServiceProxyType.NtAccount, ApiWebServiceProxyType.NETWORK }
                : new[] { ApiWebServiceProxyType.NETWORK };

            for (int i = 0; i < proxyTypes.Length; i++)
            {
                CurrentProxyType = proxyTypes[i];
                if (CurrentProxyType == ApiWebServiceProxyType.NtAccount)
                {
                    Proxy = WebRequest.GetSystemWebProxy();
                    Proxy.Credentials = CredentialCache.DefaultNetworkCredentials;
                }
                else
                {
                    Proxy = WebRequest.DefaultWebProxy;
                }

                onLogMessage(Level.Info, string.Format("Testing the connection to {0} with proxy type {1}", url, CurrentProxyType));
                try
                {
                    m_testConnection(url);
                    onLogMessage(Level.Info, string.Format("Connected with proxy type {0}", CurrentProxyType));
                    return;
                }
                catch (Exception ex)
                {
                    var handler = LogError;
                    if (handler != null)
                        handler(ex);
                    if (i == proxyTypes.Length - 1)
                        throw;
                }
            }
        }

        private void onLogMessage(Level logLevel, string message)
        {
            var handler = LogMessage;
            if (handler != null)
                handler(logLevel, message);
        }
    }
}
