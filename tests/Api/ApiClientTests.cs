/*
 * Runs ApiClient against the API server process that ApiServerFixture starts once for this class
 * and shares with every test in it. Each test makes its own client, and most log in through
 * loggedIn first. The expected names, prices, dates, permissions and version come from the
 * server's data files, so those files and these asserts have to change together. Server faults are
 * checked for how they reach the caller, as typed exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Sollavo.TalvelixApiClient;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.Exceptions;
using Sollavo.Util.Serialization;
using Xunit;

namespace SollavoTalvelix.Tests.Api
{
    /// <summary>Sollavo.TalvelixApiClient's ApiClient against the API server stand-in and its data (stubs/ApiServer/data).</summary>
    public class ApiClientTests : IClassFixture<ApiServerFixture>
    {
        /// <summary>
        /// The one fixture xUnit creates for this class; it is passed to each test's constructor,
        /// so all tests talk to the same server process.
        /// </summary>
        readonly ApiServerFixture m_server;

        public ApiClientTests(ApiServerFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// Each call makes a new client and a new session, so a logout in one test cannot end
        /// another test's login; validate returns the hashed credential that loginHashed then
        /// takes.
        /// </summary>
        ApiClient loggedIn()
        {
            ApiClient client = m_server.NewClient();
            client.loginHashed("analyst", client.validate("analyst", "Harbour-42"));
            return client;
        }

        /// <summary>
        /// Builds an item with one identifier and one field per given name, each field asking for
        /// the single date 4 Mar 2024. With no names the item has no fields, as in the update-dates
        /// test, where only the identifier counts.
        /// </summary>
        static QueryItem item(string type, string value, params string[] fields)
        {
            var item = new QueryItem();
            item.Identifiers.Add(new ItemIdentifier { Type = type, Value = value });
            foreach (string name in fields)
            {
                var field = new QueryField { Name = name };
                field.Dates.Add(new QueryDate { Date = new DateTime(2024, 3, 4) });
                item.Fields.Add(field);
            }
            return item;
        }

        [Fact]
        public void ValidateLoginHashedAndLogoutOpenAndEndASession()
        {
            ApiClient client = loggedIn();
            // A live session first answers true, so the exception below can only come from the
            // logout.
            Assert.True(client.heartBeat());
            client.logout();
            Assert.Throws<LoginExpiredException>(() => client.heartBeat());
        }

        [Fact]
        public void GetDataAnswersTheQueryWithValuesAndErrorCodes()
        {
            // A fresh Guid is used so that the echoed ID can only have come from this query.
            var query = new Query { ID = Guid.NewGuid(), MethodName = "GroupData" };
            query.Items.Add(item("TICKER", "HRBF", "InstrumentName", "Price"));
            query.Items.Add(item("ISIN", "US66503N1028", "InstrumentName", "Price"));
            // An unknown identifier does not fail the whole query; it comes back as an item that
            // carries an error code.
            query.Items.Add(item("TICKER", "NOSUCH", "Price"));

            Query result = loggedIn().getData(query);

            Assert.Equal(query.ID, result.ID);
            // Results are read by position: Items, Fields and Dates keep the order of the query,
            // so index 0 is HRBF's InstrumentName.
            Assert.Equal("Harbour Foods plc", result.Items[0].Fields[0].Dates[0].Result);
            Assert.Equal(4.18 / 0.7880, (double)result.Items[0].Fields[1].Dates[0].Result, 6); // GBP price in USD
            Assert.Equal("Northwind Motors Inc", result.Items[1].Fields[0].Dates[0].Result);
            Assert.Equal(38.05, (double)result.Items[1].Fields[1].Dates[0].Result, 6);
            // The item's Errors must hold exactly one code, NOT_FOUND, with no extra codes.
            Assert.Equal(new[] { ApiErrors.ERROR_CODE_NOT_FOUND }, result.Items[2].Errors);
        }

        [Fact]
        public void UpdateDatesFromQueryAreThoseOfItsItemsSinceTheLastQuery()
        {
            // Only items changed since LastQueryDateTime (2 Mar, UTC) come back, and Assert.Single
            // requires exactly one.
            var updateQuery = new DataUpdateQuery { DataType = "Data", LastQueryDateTime = new DateTime(2024, 3, 2, 0, 0, 0, DateTimeKind.Utc) };
            updateQuery.Items.Add(item("TICKER", "ALPC"));

            DataUpdateInfo update = Assert.Single(loggedIn().getDataUpdateDatesFromQuery(updateQuery));

            Assert.Equal(new DateTime(2024, 3, 4), update.DataDate);
            // The value is converted with ToUniversalTime before comparing, so the check holds
            // whatever DateTimeKind the returned date carries.
            Assert.Equal(new DateTime(2024, 3, 5, 7, 10, 0, DateTimeKind.Utc), update.LastUpdateDate.ToUniversalTime());
        }

        [Fact]
        public void VersionPermissionsClientTypeAndDatesComeFromTheServerData()
        {
            ApiClient client = loggedIn();

            Assert.Equal("4.2", client.getApiVersion().ToString());
            // The filter keeps only permitted categories, in the order asked: "Internal" is
            // dropped, and the empty category is kept.
            Assert.Equal(new[] { "Group", "" }, client.getPermissionedCategories(new[] { "Group", "Internal", "" }));
            Assert.False(client.getHasPermission("Internal"));
            Assert.Equal("ASSETMANAGER", client.getClientType());
            Assert.Equal(new DateTime(2023, 1, 3), client.getEarliestDataDate());
            Assert.Equal(new DateTime(2024, 3, 4), client.getLatestDataDate());
            Assert.Equal(new DateTime(2024, 3, 5), client.getLatestIntradayDataDate());
        }

        [Fact]
        public void HeartBeatReturnsTheHeaderWithTheServerStatus()
        {
            ApiClient client = loggedIn();
            ApiSoapHeader sent = client.ApiHeader;

            Assert.True(client.heartBeat());

            // heartBeat replaces ApiHeader with the header the server sends back, so the object
            // sent is no longer the one held.
            Assert.NotSame(sent, client.ApiHeader);
            Assert.Equal("RUNNING", client.ApiHeader.StatusType);
            // The client's own fields come back unchanged in the returned header, next to the
            // server's status.
            Assert.Equal("SollavoTalvelix.Tests", client.ApiHeader.ClientApplicationId);
            Assert.Equal("USD", client.ApiHeader.ClientCurrencyISO);
        }

        [Fact]
        public void ServerFaultsArriveAsTypedExceptions()
        {
            Assert.Throws<AuthenticationException>(() => m_server.NewClient().validate("analyst", "wrong"));
            // getClientType on a client that never logged in fails as an expired login, not as an
            // authentication error.
            Assert.Throws<LoginExpiredException>(() => m_server.NewClient().getClientType());
            Assert.Throws<NoApiPermissionException>(() => m_server.NewClient().login("lapsed", "Lapsed-1"));
            // A client at 3.9 has a different major version from the server's 4.2; ApiVersionTests
            // shows that this alone makes the versions incompatible.
            Assert.Throws<IncompatibleVersionException>(() => m_server.NewClient("3.9").login("analyst", "Harbour-42"));
        }

        [Fact]
        public void ConfigPagesLoadInTheClientsConfigClasses()
        {
            FieldConfig fieldConfig = ObjectXmlSerializationHelper<FieldConfig>.loadFromString(
                FieldConfigHelper.getConfigXmlFromUrl(m_server.Url + "/TalvelixApi/field_config.aspx", false, false, null, null));
            fieldConfig.performPostSerialisationProcessing();

            foreach (string method in new[] { "GroupData", "ClientData", "ClientVarianceData", "IMData", "PublicData", "Rates", "AccountPerformance", "Intraday", "Pending" })
                Assert.True(fieldConfig.isValidMethod(method), method);
            Assert.NotNull(SplashScreenConfig.GetConfig(m_server.Url, false, false, null, null));
        }
    }
}
