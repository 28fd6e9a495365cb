/*
 * The tests start a local HTTP listener that answers every request with the same three-fund XML
 * document, write an XML data configuration with four sources pointing at it, and then drive the
 * data cache, the query helper and the XPath extension functions against it. The constructor runs
 * before each test. It picks a free port, starts the listener and a background serving thread, and
 * reinitialises the configuration from a temp directory named after that port. The serving thread
 * counts requests per path in a shared dictionary, so a test can tell a network fetch from a cache
 * hit. A path ending in /404.xml gets status 404 but still carries the same body.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.XPath;
using Sollavo.Util.Cache.XML;
using Xunit;
using SollavoTalvelix.Tests.Api;

namespace SollavoTalvelix.Tests.UtilA
{
    /// <summary>Feeds the XML data cache from documents served on 127.0.0.1 by an HttpListener.</summary>
    public class XmlDataCacheTests : IDisposable
    {
        /// <summary>
        /// Every URL gets this one document; the third fund has no End element, so the date
        /// functions also meet a missing node.
        /// </summary>
        const string FUNDS =
            "<Funds xmlns='urn:funds'>" +
            "<Fund><Name>Omega Growth</Name><Start>2020-06-01</Start><End>2020-12-31</End></Fund>" +
            "<Fund><Name>Beta Income</Name><Start>2019-01-01</Start><End>2019-12-31</End></Fund>" +
            "<Fund><Name>Gamma Growth</Name><Start>2018-03-01</Start></Fund>" +
            "</Funds>";

        /// <summary>
        /// Static and reassigned by every constructor, so it always holds the address of the newest
        /// listener.
        /// </summary>
        static string s_baseUrl;
        /// <summary>
        /// Shared by all instances and the serving thread, locked on every access and never
        /// cleared, so counts build up across tests; each test asks for ids that no other test
        /// requests.
        /// </summary>
        static readonly Dictionary<string, int> s_hits = new Dictionary<string, int>();
        readonly HttpListener m_listener = new HttpListener();

        public XmlDataCacheTests()
        {
            int port = ApiServerFixture.FreePort();
            s_baseUrl = "http://127.0.0.1:" + port + "/";
            m_listener.Prefixes.Add(s_baseUrl);
            m_listener.Start();
            // The thread is marked background because serve loops forever and would otherwise keep
            // the process alive; it ends only when GetContext throws after the listener closes.
            new Thread(serve) { IsBackground = true }.Start();

            string dir = Path.Combine(Path.GetTempPath(), "xmldata-" + port);
            Directory.CreateDirectory(dir);
            // Placeholder {0} fills both the source name and its namespace, {1} the DataFrequency
            // and {2} AutoRefreshCache; the doubled braces in {{Id}} survive string.Format as a
            // literal {Id}, which is filled from the key's "Id" parameter.
            string source = "<XMLSource Name='{0}' Namespace='{0}'><Url>" + s_baseUrl + "funds/{{Id}}.xml</Url>" +
                "<DefaultNamespace>f</DefaultNamespace><DataFrequency>{1}</DataFrequency><AutoRefreshCache>{2}</AutoRefreshCache>" +
                "<Nodes><Node Name='Fund'><Path>/f:Funds/f:Fund[Match(f:Name, $search)]</Path>" +
                "<SortPath>f:Name</SortPath><SortOrderPath>'Descending'</SortOrderPath><Properties>" +
                "<Property Name='Name'><ValuePath>f:Name</ValuePath></Property>" +
                "<Property Name='Active' IsScalar='true'><ValuePath>IsActive(f:Start, f:End)</ValuePath></Property>" +
                "<Property Name='NewIn' IsScalar='true'><ValuePath>IsDateBetween(f:Start, $launch, $days)</ValuePath></Property>" +
                "</Properties></Node></Nodes></XMLSource>";
            // Funds refreshes at 3600, while Quick and Auto use a frequency of 1 and differ only
            // in auto refresh; Plain has no default namespace prefix and no properties.
            File.WriteAllText(Path.Combine(dir, "xml_data_config.xml"),
                "<XMLDataConfig><XMLSources>" + string.Format(source, "Funds", 3600, "false") +
                string.Format(source, "Quick", 1, "false") + string.Format(source, "Auto", 1, "true") +
                "<XMLSource Name='Plain' Namespace='Plain'><Url>" + s_baseUrl + "funds/{Id}.xml</Url><Nodes><Node Name='Fund'><Path>/Funds/Fund</Path></Node></Nodes></XMLSource>" +
                "</XMLSources><CacheRefreshTimerPeriod>0</CacheRefreshTimerPeriod></XMLDataConfig>");
            // This is called again for each test, so every configured URL points at the port of
            // this instance's listener.
            XMLDataConfig.initConfig(dir);
        }

        public void Dispose()
        {
            // Closing makes the blocked GetContext throw, which ends the serving thread through
            // its catch.
            m_listener.Close();
        }

        void serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = m_listener.GetContext();
                    string path = context.Request.Url.AbsolutePath;
                    // The request is counted before the response is written, so the count records
                    // requests received even when writing fails.
                    lock (s_hits) s_hits[path] = (s_hits.TryGetValue(path, out int n) ? n : 0) + 1;
                    byte[] body = Encoding.UTF8.GetBytes(FUNDS);
                    // Only the status code marks a missing document; the body is the same as for
                    // any other path.
                    context.Response.StatusCode = path.EndsWith("/404.xml") ? 404 : 200;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            }
            catch (Exception) { }   // listener closed
        }

        static int Hits(string path) { lock (s_hits) return s_hits.TryGetValue(path, out int n) ? n : 0; }

        /// <summary>
        /// The key's single "Id" parameter fills the {Id} in the source URL; for example,
        /// Key("Funds", 7) requests /funds/7.xml.
        /// </summary>
        static XMLDataKey Key(string source, object id)
        {
            return new XMLDataKey(source, new Dictionary<string, object> { { "Id", id } });
        }

        [Fact]
        public void QueriesNodesAndPropertiesThroughTheXslFunctions()
        {
            var context = new XMLDataContext();
            context.setVariable("search", "growth");
            context.setVariable("launch", "2020-01-01");
            XMLDataKey key = Key("Funds", 7);
            List<Dictionary<string, object>> rows = XMLHelper.QueryXML(new List<XMLDataKey> { key }, context, "Fund",
                new List<string> { "Name", "Active", "NewIn" }, 3);

            // matched by $search, sorted by name descending; the scalar properties hold one value
            Assert.Equal(new[] { "Omega Growth", "Gamma Growth" }, rows.Take(2).Select(r => (string)r["Name"]));
            // Omega Growth ended on 2020-12-31, so IsActive is false; scalar properties come back
            // as the strings "True" and "False", not booleans.
            Assert.Equal("False", rows[0]["Active"]);
            Assert.Equal("True", rows[0]["NewIn"]);      // started within a year from $launch
            // Any error left on the key after the query must be this one; an empty error list also
            // passes.
            Assert.All(key.Errors, e => Assert.Equal(XMLDataKey.Error.INDEX_OUT_OF_RANGE_ERROR, e));

            // Only the first query fetched the document; a new but equal key built afterwards must
            // not add a request.
            Assert.Equal(1, Hits("/funds/7.xml"));
            new XMLDataProvider(new[] { Key("Funds", 7) });                   // served from the cache
            Assert.Equal(1, Hits("/funds/7.xml"));

            // keys and contexts that differ only in a name are not equal; a null value hashes
            Assert.NotEqual(key, new XMLDataKey("Funds", new Dictionary<string, object> { { "Code", 7 } }));
            // Two separate keys with a null Id must hash and compare equal for the set lookup to
            // succeed.
            Assert.Contains(Key("Funds", null), new HashSet<XMLDataKey> { Key("Funds", null) });
            var other = new XMLDataContext();
            other.setVariable("query", "growth");
            other.setVariable("launch", "2020-01-01");
            // The values are identical and only the variable name differs, yet the contexts must
            // be unequal.
            Assert.NotEqual(context, other);

            // properties generated from a sample document, then listed as API definitions
            Assert.Contains("/Funds[1]/Fund[3]/Start[1]/text()[1]", XMLHelper.GenerateXPathFromUrl(s_baseUrl + "funds/9.xml").Values);
            // After generation from document 9, Plain's Fund node has a Start property whose path
            // is relative to the node, unlike the absolute paths checked just above.
            XMLHelper.GenerateXPath(new Dictionary<string, object> { { "Id", 9 } });
            // Plain declares no properties in the config file, so this property can only come from
            // the generation step.
            Assert.Equal("Start/text()", XMLDataConfig.getInstance().getXMLConfig("Plain").FindProperty("Fund", "Start").ValuePath);
            var api = new System.Xml.XmlDocument();
            XMLHelper.GenerateApiProperties(api);
            // The count equals the number of configured sources.
            Assert.Equal(4, api.SelectNodes("/Root/MethodDefinitions/MethodDefinition").Count);
            // Property names are prefixed with the node name, and the camel-case NewIn becomes the
            // display name "New In".
            Assert.NotNull(api.SelectSingleNode("//DataDefinition[@dataType='Funds']//Property[@name='Fund_NewIn'][ShortDisplayName='New In']"));
            // End is present in only two of the three funds, yet the generated definition for
            // Plain still includes it.
            Assert.NotNull(api.SelectSingleNode("//DataDefinition[@dataType='Plain']//Property[@name='Fund_End']"));

            XMLDataKey missing = Key("Funds", 404), unknown = Key("Nowhere", 1);
            // Neither key yields data; each failure is recorded as exactly one error on its own
            // key instead of being thrown.
            Assert.Empty(XMLDataCache.getInstance().load(new[] { missing, unknown }));
            Assert.Equal(XMLDataKey.Error.NOT_FOUND, missing.Errors.Single());
            Assert.Equal(XMLDataKey.Error.MISSING_SOURCE_CONFIG_ERROR, unknown.Errors.Single());
        }

        [Fact]
        public void ClearDropsOnlyExpiredEntriesAndReloadsAutoRefreshedOnes()
        {
            XMLDataCache cache = XMLDataCache.getInstance();
            // Entries for ids 1 and 2 are loaded before the sleep; the 1100 ms wait ages them past
            // a frequency of 1, while Quick 3, loaded afterwards, is still fresh.
            cache.load(new[] { Key("Quick", 1), Key("Auto", 2) });
            Thread.Sleep(1100);
            cache.load(new[] { Key("Quick", 3) });
            // Clearing a source without auto refresh drops only its expired entries, so id 1 goes
            // and id 3 stays.
            cache.clear("Quick");
            Assert.Null(cache.getCachedData(Key("Quick", 1)));
            Assert.NotNull(cache.getCachedData(Key("Quick", 3)));

            // Id 2 is requested by no other test, so the shared counter starts from this load.
            Assert.Equal(1, Hits("/funds/2.xml"));
            cache.clear("Auto");
            // For an auto-refreshed source, clear fetches the expired entry again instead of
            // dropping it, so the hit count rises to 2 and the entry stays cached.
            Assert.Equal(2, Hits("/funds/2.xml"));
            Assert.NotNull(cache.getCachedData(Key("Auto", 2)));
        }

        [Fact]
        public void XslFunctionsEvaluateInXPath()
        {
            // A null namespace manager works here because none of the expressions uses a prefix.
            var context = new XSLDynamicContext((System.Xml.XmlNamespaceManager)null);
            context.AddVariable("name", "Alpha Fund");
            XPathNavigator nav = new XPathDocument(new StringReader("<a><d>2020-01-01</d><d>2020-01-01</d><s>x_y</s></a>")).CreateNavigator();
            Func<string, object> eval = xpath =>
            {
                XPathExpression expr = XSLDynamicContext.Compile(xpath);
                expr.SetContext(context);
                // Evaluate returns the function result directly: a boolean for the tests, a string
                // for IIF.
                return nav.Evaluate(expr);
            };
            // The two strings differ only in case, so Compare ignores case.
            Assert.Equal(true, eval("Compare($name, 'ALPHA FUND')"));
            // Case is ignored, % stands for any run of characters and _ for exactly one, so
            // 'al%f_nd' matches "Alpha Fund".
            Assert.Equal(true, eval("WildCardMatch('Beta', $name, 'al%f_nd')"));
            Assert.Equal(false, eval("MatchExact($name, 'alpha')"));
            // Both d elements hold the same date, so every date in the node set is equal.
            Assert.Equal(true, eval("AreDatesEqual(/a/d)"));
            Assert.Equal(true, eval("IsDateLaterThan('2021-01-01', /a/d[1])"));
            // A path that selects nothing is not a valid date.
            Assert.Equal(false, eval("IsValidDate(/a/none)"));
            // An unset variable is reported as missing rather than raising an error.
            Assert.Equal(true, eval("IsMissing($nothing)"));
            Assert.Equal("yes", eval("IIF(IsMissing($nothing), 'yes', 'no')"));
            // 2020-01-05 is 4 days after 2020-01-01, inside the 7-day window; 2020-01-08 is
            // exactly 7 days after and is rejected, so the upper end is exclusive.
            Assert.Equal(true, eval("IsDateBetween('2020-01-05', '2020-01-01', 7)"));
            Assert.Equal(false, eval("IsDateBetween('2020-01-08', '2020-01-01', 7)"));
        }
    }
}
