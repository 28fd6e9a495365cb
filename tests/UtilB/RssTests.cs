/*
 * Tests the feed consumer against a local HttpListener that serves one RSS 2.0 document, one RDF
 * document and a 404 for any other path. Feed settings are deserialized from XML with
 * XmlSerializer. The test checks parsed item fields, caching of a feed's items within its reload
 * delay, and the handling of an unreachable feed and an unknown name. Serve is shared with the
 * compression tests.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml.Serialization;
using Sollavo.Util.RSS;
using Xunit;
using SollavoTalvelix.Tests.Api;

namespace SollavoTalvelix.Tests.UtilB
{
    public class RssTests
    {
        /// <summary>
        /// Of the three items, the one without a title is expected to be dropped. The first carries
        /// a link, author and date, and the last a description.
        /// </summary>
        const string Rss20 = "<rss version='2.0'><channel><title>desk</title>" +
            "<item><title>Rates</title><link>http://localhost/r</link><author>ann</author><pubDate>2024-03-01T10:00:00</pubDate></item>" +
            "<item><description>no title, dropped</description></item>" +
            "<item><title>FX</title><description>moves</description></item></channel></rss>";
        /// <summary>
        /// The channel's title is ignored, items sit beside the channel, and the Dublin Core
        /// creator supplies the author.
        /// </summary>
        const string Rdf = "<rdf:RDF xmlns:rdf='http://www.w3.org/1999/02/22-rdf-syntax-ns#' xmlns:dc='http://purl.org/dc/elements/1.1/'>" +
            "<channel><title>ignored</title></channel><item><title>Bonds</title><dc:creator>bob</dc:creator></item></rdf:RDF>";

        /// <summary>An HttpListener on 127.0.0.1 (a free port) that hands each request to handle.</summary>
        internal static HttpListener Serve(Action<HttpListenerContext> handle, out string baseUrl)
        {
            // The base URL ends in "/", as HttpListener prefixes require.
            int port = ApiServerFixture.FreePort();
            baseUrl = "http://127.0.0.1:" + port + "/";
            var listener = new HttpListener();
            listener.Prefixes.Add(baseUrl);
            listener.Start();
            // A single background thread serves requests one at a time. GetContext throws once the
            // listener is closed, which ends the loop, and an exception from handle becomes a 500.
            // Each response is closed so the client receives it.
            new Thread(() =>
            {
                while (listener.IsListening)
                {
                    HttpListenerContext context;
                    try { context = listener.GetContext(); } catch { return; }
                    try { handle(context); } catch (Exception) { context.Response.StatusCode = 500; }
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
            return listener;
        }

        [Fact]
        public void ConsumerReadsRssAndRdfFeedsAndKeepsThemUntilTheDelay()
        {
            int requests = 0;
            string url;
            using (var listener = Serve(context =>
            {
                // Counted with Interlocked because the handler runs on the listener thread, not
                // the test thread.
                Interlocked.Increment(ref requests);
                string path = context.Request.Url.AbsolutePath;
                string body = path == "/news.xml" ? Rss20 : path == "/bonds.rdf" ? Rdf : null;
                if (body == null) context.Response.StatusCode = 404;
                else context.Response.OutputStream.Write(Encoding.UTF8.GetBytes(body), 0, Encoding.UTF8.GetByteCount(body));
            }, out url))
            {
                var properties = (RssConsumerProperties)new XmlSerializer(typeof(RssConsumerProperties)).Deserialize(new StringReader(
                    "<RssConsumerProperties>" +
                    "<RssFeed><FeedUrl>" + url + "news.xml</FeedUrl><FeedName>news</FeedName><ReloadDelaySeconds>300</ReloadDelaySeconds><TimeoutSeconds>5</TimeoutSeconds></RssFeed>" +
                    "<RssFeed><FeedUrl>" + url + "bonds.rdf</FeedUrl><FeedName>bonds</FeedName></RssFeed>" +
                    "<RssFeed><FeedUrl>" + url + "gone.xml</FeedUrl><FeedName>gone</FeedName></RssFeed>" +
                    "</RssConsumerProperties>"));
                var consumer = new RssConsumer(properties);

                var news = consumer.getRssItems("news");
                Assert.Equal(new[] { "Rates", "FX" }, news.ConvertAll(i => i.Title));
                Assert.Equal("ann", news[0].Author);
                Assert.Equal(new DateTime(2024, 3, 1, 10, 0, 0), news[0].Published);
                Assert.Equal("moves", news[1].Description);
                // A second request for the feed within its 300-second delay returns the same list
                // instance and sends no HTTP request.
                int served = requests;
                Assert.Same(news, consumer.getRssItems("news"));
                Assert.Equal(served, requests);

                var bonds = consumer.getRssItems("bonds");
                Assert.Equal("Bonds", Assert.Single(bonds).Title);
                Assert.Equal("bob", bonds[0].Author);

                // A 404 feed gives an empty list, marks the feed as failed and sets its reload
                // delay to 20 minutes (1,200 seconds).
                Assert.Empty(consumer.getRssItems("gone"));
                Assert.True(properties.RssFeeds["gone"].ReadErrorOccurred);
                Assert.Equal(20 * 60, properties.RssFeeds["gone"].ReloadDelaySeconds);
                Assert.Throws<ApplicationException>(() => consumer.getRssItems("unknown"));
            }
        }
    }
}
