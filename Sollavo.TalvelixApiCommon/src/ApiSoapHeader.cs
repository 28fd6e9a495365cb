/*
 * ApiSoapHeader is a SOAP header with get/set properties for client identification, the API
 * version, an optional status notice and a client currency ISO code. It only holds data, and the
 * ASP.NET web services stack serializes it along with SOAP messages.
 */
using System;
using System.Web.Services;
using System.Web.Services.Protocols;

namespace Sollavo.TalvelixApiCommon
{
    #region ApiSoapHeader
    public class ApiSoapHeader : SoapHeader
    {
        public string ClientApplicationId { get { return m_clientApplicationId; } set { m_clientApplicationId = value; } }
        public string ClientBuildVersion { get {  return m_clientBuildVersion; } set { m_clientBuildVersion = value; } }
        public ApiVersion ApiVersion { get { return m_apiVersion; } set { m_apiVersion = value; } }
        /// <summary>
        /// The start time and duration are nullable and the other fields are references, so each
        /// can be left unset when no status is carried.
        /// </summary>
        public DateTime? StatusStartTime { get { return m_statusStartTime; } set { m_statusStartTime = value; } }
        public int? StatusDuration { get { return m_statusDuration; } set { m_statusDuration = value; } }
        public string StatusMessage { get { return m_statusMessage; } set { m_statusMessage = value; } }
        public string StatusType { get { return m_statusType; } set { m_statusType = value; } }
        public string ClientCurrencyISO { get { return m_clientCurrencyISO; } set { m_clientCurrencyISO = value; } }

        string m_clientApplicationId;
        string m_clientBuildVersion;
        ApiVersion m_apiVersion;
        DateTime? m_statusStartTime;
        int? m_statusDuration;
        string m_statusMessage;
        string m_statusType;
        string m_clientCurrencyISO;
    }
    #endregion

}
