/*
 * Runs the compression module inside a real ASP.NET application domain and drives it over HTTP,
 * then tests the compressing filters and the settings parser directly. An HttpListener forwards
 * each request across the domain boundary to AspNetHost.Process. Process feeds a custom worker
 * request to HttpRuntime and returns the status, headers and body captured from it as a
 * serializable Reply. EchoPage handles every .aspx path, so each response shows the sign-in mode
 * the page saw and the request body it read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Web.UI;
using System.Xml;
using blowery.Web.HttpModules;
using Sollavo.Util.Web;
using Sollavo.Util.Web.HttpCompression;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    /// <summary>The page the site serves: reports the sign-in mode cookie, sets one on ?set=, echoes the body.</summary>
    public class EchoPage : Page
    {
        /// <summary>
        /// The mode is read before ?set= is handled, so a response reports the mode from the
        /// incoming cookie, not the one being set. The 2,000 x characters pad the body, and the
        /// tests match only its start.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            AuthenticationMode mode = AuthenticationHelper.GetAuthenticationMode(this);
            if (Request.QueryString["set"] != null)
                AuthenticationHelper.SetAuthenticationModeCookie(this, (AuthenticationMode)Enum.Parse(typeof(AuthenticationMode), Request.QueryString["set"]));
            if (Request.QueryString["fail"] != null)
                Response.StatusCode = 500;
            Response.Write("mode=" + mode + ";body=" + new StreamReader(Request.InputStream).ReadToEnd() + ";" + new string('x', 2000));
        }
    }

    /// <summary>
    /// Marked Serializable so Process can return it by value from the host's domain to the test's
    /// domain.
    /// </summary>
    [Serializable]
    public class Reply
    {
        public int Status;
        public List<string[]> Headers = new List<string[]>();
        public byte[] Body;
    }

    /// <summary>
    /// Mono's ASP.NET runtime (System.Web.Hosting) running the site in its own application
    /// domain; the test's HttpListener on 127.0.0.1 hands each request to Process.
    /// </summary>
    public class AspNetHost : MarshalByRefObject
    {
        /// <summary>
        /// Returning null gives the remoting proxy an unlimited lease, so the host stays reachable
        /// between requests however long the test runs.
        /// </summary>
        public override object InitializeLifetimeService() { return null; }

        /// <summary>
        /// Waits up to 30 seconds for EndOfRequest; if the wait times out, the reply carries
        /// whatever had been captured by then. Output is copied only after the wait, because
        /// ProcessRequest may return before the response is finished.
        /// </summary>
        public Reply Process(string verb, string page, string query, Dictionary<string, string> headers, byte[] body)
        {
            var request = new WorkerRequest(page, query, verb, headers, body);
            HttpRuntime.ProcessRequest(request);
            request.Done.WaitOne(30000);
            request.Reply.Body = request.Output.ToArray();
            return request.Reply;
        }

        /// <summary>
        /// Serves the request from the constructor's values instead of a connection. The whole body
        /// is reported as preloaded, and every status, header and body write is captured into Reply
        /// and Output.
        /// </summary>
        class WorkerRequest : SimpleWorkerRequest
        {
            readonly string m_verb;
            readonly Dictionary<string, string> m_headers;
            readonly byte[] m_body;
            public readonly Reply Reply = new Reply { Status = 200 };
            public readonly MemoryStream Output = new MemoryStream();
            public readonly ManualResetEvent Done = new ManualResetEvent(false);

            public WorkerRequest(string page, string query, string verb, Dictionary<string, string> headers, byte[] body)
                : base(page, query, TextWriter.Null)
            {
                m_verb = verb; m_headers = headers; m_body = body;
            }

            public override string GetHttpVerbName() { return m_verb; }
            public override string GetKnownRequestHeader(int index) { return GetUnknownRequestHeader(GetKnownRequestHeaderName(index)); }
            public override string GetUnknownRequestHeader(string name)
            {
                string value;
                return m_headers.TryGetValue(name, out value) ? value : null;
            }
            public override byte[] GetPreloadedEntityBody() { return m_body; }
            public override bool IsEntireEntityBodyIsPreloaded() { return true; }
            public override int GetTotalEntityBodyLength() { return m_body.Length; }
            public override int ReadEntityBody(byte[] buffer, int size) { return 0; }
            public override void SendStatus(int statusCode, string statusDescription) { Reply.Status = statusCode; }
            public override void SendKnownResponseHeader(int index, string value) { SendUnknownResponseHeader(GetKnownResponseHeaderName(index), value); }
            public override void SendUnknownResponseHeader(string name, string value) { Reply.Headers.Add(new[] { name, value }); }
            public override void SendResponseFromMemory(byte[] data, int length) { Output.Write(data, 0, length); }
            public override void EndOfRequest() { Done.Set(); }
        }
    }

    /// <summary>
    /// Being in the same xUnit collection as the other app-domain and thread-abort tests keeps
    /// those tests from running in parallel with these.
    /// </summary>
    [Collection("Aborts, app domains and windows")]
    public class HttpCompressionTests
    {
        /// <summary>
        /// Sets up a site that prefers deflate at high level and leaves pages matching ^plain
        /// uncompressed. It registers the module for all requests and makes EchoPage the handler
        /// for any .aspx path.
        /// </summary>
        const string WebConfig = @"<configuration>
  <configSections>
    <sectionGroup name='sollavo.web'>
      <section name='httpCompressionModule' type='Sollavo.Web.HttpModules.SollavoConfigSectionHandler, Sollavo.Util'/>
    </sectionGroup>
  </configSections>
  <sollavo.web>
    <httpCompressionModule preferredAlgorithm='deflate' compressionLevel='high'>
      <no_compress page='^plain'/>
      <use_advanced_content_encoding>true</use_advanced_content_encoding>
    </httpCompressionModule>
  </sollavo.web>
  <system.web>
    <compilation debug='true'/>
    <httpModules>
      <add name='Compression' type='Sollavo.Web.HttpModules.SollavoHttpCompressionModule, Sollavo.Util'/>
    </httpModules>
    <httpHandlers>
      <add verb='*' path='*.aspx' type='SollavoTalvelix.Tests.UtilB.EchoPage, SollavoTalvelix.Tests'/>
    </httpHandlers>
  </system.web>
</configuration>";

        /// <summary>
        /// Headers go into a case-insensitive dictionary and the body is read in full. The path
        /// loses its leading slash and the query its "?", as SimpleWorkerRequest expects.
        /// Content-Length and Transfer-Encoding are not copied, which leaves the listener to frame
        /// the body itself.
        /// </summary>
        static HttpListener Serve(AspNetHost host, out string baseUrl)
        {
            return RssTests.Serve(context =>
            {
                var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
                foreach (string name in context.Request.Headers) headers[name] = context.Request.Headers[name];
                var body = new MemoryStream();
                context.Request.InputStream.CopyTo(body);
                Reply reply = host.Process(context.Request.HttpMethod, context.Request.Url.AbsolutePath.TrimStart('/'), context.Request.Url.Query.TrimStart('?'), headers, body.ToArray());
                context.Response.StatusCode = reply.Status;
                foreach (string[] header in reply.Headers)
                    if (header[0] != "Content-Length" && header[0] != "Transfer-Encoding") context.Response.AppendHeader(header[0], header[1]);
                context.Response.OutputStream.Write(reply.Body, 0, reply.Body.Length);
            }, out baseUrl);
        }

        /// <summary>
        /// HttpWebRequest does not decompress by default, so the tests see the encoded bytes and
        /// decode them themselves.
        /// </summary>
        static HttpWebResponse get(string url, string acceptEncoding, string cookie = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(url);
            if (acceptEncoding != null) request.Headers["Accept-Encoding"] = acceptEncoding;
            if (cookie != null) request.Headers["Cookie"] = cookie;
            return (HttpWebResponse)request.GetResponse();
        }

        static string read(Stream stream) { using (var reader = new StreamReader(stream)) return reader.ReadToEnd(); }

        [Fact]
        public void ModuleCompressesPagesAndPagesKeepTheSignInModeCookie()
        {
            // One folder per test build, emptied here rather than after the test: deleting it
            // under the running application makes ASP.NET unload its domain, which Mono may
            // crash on while other tests still run.
            string site = Path.Combine(Path.GetTempPath(), "sollavo-site-" + AppDomain.CurrentDomain.BaseDirectory.GetHashCode().ToString("x"));
            if (Directory.Exists(site)) Directory.Delete(site, true);
            Directory.CreateDirectory(Path.Combine(site, "bin"));
            File.WriteAllText(Path.Combine(site, "web.config"), WebConfig);
            // Copies every DLL from the test folder into the site's bin so the new domain can load
            // the module, the page and AspNetHost.
            foreach (string dll in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                File.Copy(dll, Path.Combine(site, "bin", Path.GetFileName(dll)));
            var host = (AspNetHost)ApplicationHost.CreateApplicationHost(typeof(AspNetHost), "/", site);
            string url;
            using (Serve(host, out url))
            {
                // Both encodings are offered and deflate wins, as configured. With no cookie, the
                // page reports WELMEDEX_AS.
                using (var response = get(url + "echo.aspx", "gzip, deflate"))
                {
                    Assert.Equal("deflate", response.Headers["Content-Encoding"]);
                    Assert.StartsWith("mode=WELMEDEX_AS;body=;xxx", read(new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress)));
                }
                // When only gzip is offered, the module falls back to it. Reading through
                // GZipStream makes a malformed body fail the test.
                using (var response = get(url + "echo.aspx?set=USER_XS", "gzip"))
                {
                    Assert.Equal("gzip", response.Headers["Content-Encoding"]);
                    Assert.StartsWith("AuthenticationMode=USER_XS", response.Headers["Set-Cookie"]);
                    read(new GZipStream(response.GetResponseStream(), CompressionMode.Decompress));
                }
                // plain.aspx matches ^plain, so it goes out uncompressed, and the page reports the
                // mode sent in the cookie.
                using (var response = get(url + "plain.aspx", "gzip", "AuthenticationMode=IDENTITY_SERVER"))
                {
                    Assert.Null(response.Headers["Content-Encoding"]);
                    Assert.StartsWith("mode=IDENTITY_SERVER;", read(response.GetResponseStream()));
                }
                using (var response = get(url + "echo.aspx", null))
                {
                    Assert.Null(response.Headers["Content-Encoding"]);
                }

                // A gzip-compressed request body is unpacked before the page reads it, and the
                // library's own client reads the compressed answer.
                var request = (HttpWebRequest)WebRequest.Create(url + "echo.aspx");
                request.Method = "POST";
                request.Headers["Accept-Encoding"] = "gzip, deflate";
                request.Headers["Content-Encoding"] = "gzip";
                var client = new HttpWebRequestCompressed(request);
                // Disposing the GZipStream finishes the gzip data and closes the request stream
                // before GetResponse is called.
                using (var body = new GZipStream(client.GetRequestStream(), CompressionMode.Compress))
                    body.Write(Encoding.ASCII.GetBytes("<getData/>"), 0, 10);
                using (var response = client.GetResponse())
                    Assert.StartsWith("mode=WELMEDEX_AS;body=<getData/>;xxx", read(response.GetResponseStream()));
                // A 500 reply still exposes its body through WebException.Response, and the test
                // expects that body decoded as well.
                request = (HttpWebRequest)WebRequest.Create(url + "echo.aspx?fail=1");
                request.Headers["Accept-Encoding"] = "gzip";
                var failed = Assert.Throws<WebException>(() => new HttpWebRequestCompressed(request).GetResponse());   // the error's body too
                Assert.StartsWith("mode=WELMEDEX_AS;body=;xxx", read(failed.Response.GetResponseStream()));
            }
        }

        [Fact]
        public void FiltersCompressWhatIsWrittenThroughThem()
        {
            // Joining 500 null strings gives 499 commas, each replaced by "price,". The result is
            // 2,994 bytes of one repeated word.
            byte[] data = Encoding.ASCII.GetBytes(string.Join(",", new string[500]).Replace(",", "price,"));
            var sink = new MemoryStream();
            // The first write splits the data at 100 bytes, so the filter has to join several
            // writes into one compressed stream.
            HttpCompressingFilter filter = CompressionHelper.getFilterBasedOnCompressionPreferences(sink, "gzip, deflate", CompressionLevels.Normal, CompressionTypes.GZip);
            Assert.Equal("gzip", filter.NameOfContentEncoding);
            filter.Write(data, 0, 100);
            filter.Write(data, 100, data.Length - 100);
            // Close finishes the compressed data and also closes the sink, as the CanWrite check
            // shows.
            filter.Close();
            Assert.Equal(data, readAll(new GZipStream(new MemoryStream(sink.ToArray()), CompressionMode.Decompress)));
            Assert.False(sink.CanWrite);

            // Every level must round-trip and produce fewer than 299 bytes, since data.Length / 10
            // is 299 with integer division.
            foreach (CompressionLevels level in Enum.GetValues(typeof(CompressionLevels)))
            {
                sink = new MemoryStream();
                filter = CompressionHelper.getFilterBasedOnCompressionPreferences(sink, "deflate", level, CompressionTypes.GZip);
                filter.Write(data, 0, data.Length);
                filter.Close();
                Assert.Equal(data, readAll(new DeflateStream(new MemoryStream(sink.ToArray()), CompressionMode.Decompress)));
                Assert.True(sink.ToArray().Length < data.Length / 10);
            }
            // An encoding the helper does not offer gives null instead of a filter.
            Assert.Null(CompressionHelper.getFilterBasedOnCompressionPreferences(sink, "br", CompressionLevels.Normal, CompressionTypes.GZip));
            Assert.Throws<NotSupportedException>(() => new GZipFilter(new MemoryStream()).Read(new byte[1], 0, 1));

            var doc = new XmlDocument();
            doc.LoadXml("<httpCompressionModule preferredAlgorithm='Deflate' compressionLevel='low'/>");
            var settings = new HttpCompressionModuleSettings(doc.DocumentElement);
            Assert.Equal(CompressionTypes.Deflate, settings.PreferredAlgorithm);
            Assert.Equal(CompressionLevels.Low, settings.CompressionLevel);
        }

        static byte[] readAll(Stream stream)
        {
            var copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }
    }
}
