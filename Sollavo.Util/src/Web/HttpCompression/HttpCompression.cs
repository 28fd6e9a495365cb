/*
 * Handles HTTP compression in both directions. On the serving side, CompressionHelper picks a GZip
 * or Deflate filter from the blowery module to match a request's Accept-Encoding. On the
 * requesting side, HttpWebRequestCompressed forwards its overridden members to the wrapped
 * HttpWebRequest. It wraps each synchronous or End response, and the response carried by a
 * WebException, in a Response whose GetResponseStream decodes the body as its Content-Encoding
 * says.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using blowery.Web.HttpModules;

namespace Sollavo.Util.Web.HttpCompression
{
    /// <summary>The content codings named in Accept-Encoding and Content-Encoding.</summary>
    public static class HttpCompressionScheme
    {
        public const string COMPRESSION_SCHEME_GZIP = "gzip";
        public const string COMPRESSION_SCHEME_DEFLATE = "deflate";
    }

    /// <summary>Chooses the response filter for a request's Accept-Encoding.</summary>
    public static class CompressionHelper
    {
        /// <summary>
        /// The filter for the preferred algorithm where the client accepts it, else for the
        /// other accepted one; null when the client accepts neither.
        /// </summary>
        public static HttpCompressingFilter getFilterBasedOnCompressionPreferences(Stream output, string acceptEncoding,
            CompressionLevels compressionLevel, CompressionTypes preferredAlgorithm)
        {
            // Matching is a lower-cased substring test, so q-values are ignored: "gzip;q=0" still
            // counts as accepting gzip, and "*" accepts both codings.
            string accepted = (acceptEncoding ?? String.Empty).ToLowerInvariant();
            bool gzip = accepted.Contains(HttpCompressionScheme.COMPRESSION_SCHEME_GZIP) || accepted.Contains("*");
            bool deflate = accepted.Contains(HttpCompressionScheme.COMPRESSION_SCHEME_DEFLATE) || accepted.Contains("*");
            // GZip is chosen when it is accepted and is either preferred or the only choice. With
            // "deflate, gzip" and Deflate preferred, the result is DeflateFilter. With only
            // "gzip", the result is GZipFilter whatever the preference. compressionLevel reaches
            // only the Deflate filter.
            if (gzip && (preferredAlgorithm == CompressionTypes.GZip || !deflate))
                return new GZipFilter(output);
            if (deflate)
                return new DeflateFilter(output, compressionLevel);
            return null;
        }
    }

    /// <summary>
    /// Wraps an HttpWebRequest that asks for a compressed answer, and hands back its response
    /// with the body decompressed as its Content-Encoding says.
    /// </summary>
    public class HttpWebRequestCompressed : WebRequest
    {
        private readonly HttpWebRequest m_request;

        /// <summary>
        /// The wrapper adds no Accept-Encoding header itself; the wrapped request carries whatever
        /// headers it was given.
        /// </summary>
        public HttpWebRequestCompressed(HttpWebRequest request) { m_request = request; }

        public override string Method { get { return m_request.Method; } set { m_request.Method = value; } }
        public override Uri RequestUri { get { return m_request.RequestUri; } }
        public override WebHeaderCollection Headers { get { return m_request.Headers; } set { m_request.Headers = value; } }
        public override string ContentType { get { return m_request.ContentType; } set { m_request.ContentType = value; } }
        public override long ContentLength { get { return m_request.ContentLength; } set { m_request.ContentLength = value; } }
        public override int Timeout { get { return m_request.Timeout; } set { m_request.Timeout = value; } }
        public override IWebProxy Proxy { get { return m_request.Proxy; } set { m_request.Proxy = value; } }
        public override ICredentials Credentials { get { return m_request.Credentials; } set { m_request.Credentials = value; } }
        public override bool PreAuthenticate { get { return m_request.PreAuthenticate; } set { m_request.PreAuthenticate = value; } }
        public override bool UseDefaultCredentials { get { return m_request.UseDefaultCredentials; } set { m_request.UseDefaultCredentials = value; } }

        public override Stream GetRequestStream() { return m_request.GetRequestStream(); }
        public override IAsyncResult BeginGetRequestStream(AsyncCallback callback, object state) { return m_request.BeginGetRequestStream(callback, state); }
        public override Stream EndGetRequestStream(IAsyncResult asyncResult) { return m_request.EndGetRequestStream(asyncResult); }

        public override WebResponse GetResponse() { return decompressed(() => m_request.GetResponse()); }
        /// <summary>
        /// The callback is passed straight through, and decoding happens only when the caller calls
        /// EndGetResponse on this wrapper.
        /// </summary>
        public override IAsyncResult BeginGetResponse(AsyncCallback callback, object state) { return m_request.BeginGetResponse(callback, state); }
        public override WebResponse EndGetResponse(IAsyncResult asyncResult) { return decompressed(() => m_request.EndGetResponse(asyncResult)); }
        public override void Abort() { m_request.Abort(); }

        /// <summary>
        /// The response, or an error's response (a SOAP fault comes with status 500), with its
        /// body decompressed.
        /// </summary>
        private static WebResponse decompressed(Func<WebResponse> getResponse)
        {
            try
            {
                return new Response((HttpWebResponse)getResponse());
            }
            catch (WebException ex) when (ex.Response is HttpWebResponse)
            {
                // The new exception keeps the message and status and holds the original as its
                // inner exception. It swaps in the wrapped response, so an error body read from it
                // comes back decompressed. Exceptions that carry no HTTP response pass through
                // unchanged.
                throw new WebException(ex.Message, ex, ex.Status, new Response((HttpWebResponse)ex.Response));
            }
        }

        private class Response : WebResponse
        {
            private readonly HttpWebResponse m_response;

            public Response(HttpWebResponse response) { m_response = response; }

            public override WebHeaderCollection Headers { get { return m_response.Headers; } }
            public override string ContentType { get { return m_response.ContentType; } set { } }
            /// <summary>
            /// Returns -1 (unknown) because the decoded body's length differs from the compressed
            /// length in the header. Both setters ignore their value.
            /// </summary>
            public override long ContentLength { get { return -1; } set { } }
            public override Uri ResponseUri { get { return m_response.ResponseUri; } }
            public override void Close() { m_response.Close(); }

            public override Stream GetResponseStream()
            {
                Stream body = m_response.GetResponseStream();
                // Gzip is checked before deflate, and a missing header returns the raw body.
                // Disposing a GZipStream or DeflateStream also closes the body stream it wraps.
                string encoding = (m_response.ContentEncoding ?? String.Empty).ToLowerInvariant();
                if (encoding.Contains(HttpCompressionScheme.COMPRESSION_SCHEME_GZIP))
                    return new GZipStream(body, CompressionMode.Decompress);
                if (encoding.Contains(HttpCompressionScheme.COMPRESSION_SCHEME_DEFLATE))
                    return new DeflateStream(body, CompressionMode.Decompress);
                return body;
            }
        }
    }
}
