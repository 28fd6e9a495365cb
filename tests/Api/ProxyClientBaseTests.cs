/*
 * Declares VersionClient, a minimal SOAP proxy built on ProxyClientBase with one wrapped literal
 * method, getApiVersion. It then checks that a proxy configured only with the server's base URL
 * reaches the service at that URL plus the service path, and decodes the returned version.
 */
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;
using Sollavo.TalvelixApiCommon;
using Sollavo.Util.Configuration;
using Sollavo.Util.ServiceClient;
using Xunit;

namespace SollavoTalvelix.Tests.Api
{
    /// <summary>Sollavo.Util's SOAP proxy base, as a service client derives from it, against the API stand-in.</summary>
    public class ProxyClientBaseTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// Used for the binding, the SOAP action and both message namespaces, so all of them must
        /// match what the server expects.
        /// </summary>
        const string NS = "http://localhost/TalvelixApi/TalvelixApi/";
        readonly ApiServerFixture m_server;

        public ProxyClientBaseTests(ApiServerFixture server)
        {
            m_server = server;
        }

        [WebServiceBinding(Name = "TalvelixApiServerSoap", Namespace = NS)]
        public class VersionClient : ProxyClientBase
        {
            /// <summary>
            /// ProxyClientBase is given the config and the service path that it joins to the
            /// configured address.
            /// </summary>
            public VersionClient(UrlConfig config) : base(config, "/TalvelixApi/Api.asmx") { }

            [SoapDocumentMethod(NS + "getApiVersion", RequestNamespace = NS, ResponseNamespace = NS, Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
            public ApiVersion getApiVersion()
            {
                // The first element of Invoke's result array is the value the method returns, cast
                // to ApiVersion.
                return (ApiVersion)Invoke("getApiVersion", new object[0])[0];
            }
        }

        /// <summary>The service is reached at the configured address followed by the service query.</summary>
        [Fact]
        public void A_proxy_calls_the_service_at_the_configured_address()
        {
            // Only UrlInternal is set, so the call shows that this address alone is enough to
            // reach the service.
            ApiVersion version = new VersionClient(new UrlConfig { UrlInternal = m_server.Url }).getApiVersion();
            Assert.Equal(4, version.MajorVersion);
            Assert.Equal(2, version.MinorVersion);
        }
    }
}
