using System.Web.Services.Protocols;
using Sollavo.Util.Configuration;


namespace Sollavo.Util.ServiceClient {
    /// <summary>
    /// Base class for Service Clients
    /// </summary>
    public class ProxyClientBase : SoapHttpClientProtocol {
        public ProxyClientBase(
            UrlConfig config,
            string serviceQuery) 
        {
            m_serviceQuery = serviceQuery;
            // m_serviceQuery must be assigned first because getServiceUrl reads it.
            Url = getServiceUrl(config);
            // Timeout is in milliseconds: 240000 ms is four minutes.
            Timeout = 240000;
        }

        #region Private

        /// <summary>
        /// Gets the service Url
        /// </summary>
        /// <returns></returns>
        private string getServiceUrl(UrlConfig config) {
            // Plain concatenation with no separator added between the two parts.
            return config.UrlInternal + m_serviceQuery;
        }

        /// <summary>
        /// Service Query
        /// </summary>
        private string m_serviceQuery;

        #endregion
    }

}
