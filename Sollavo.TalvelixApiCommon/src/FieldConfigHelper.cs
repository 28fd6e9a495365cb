/*
 * Fetches the field configuration XML over HTTP GET and decides whether a configuration element
 * applies to a given client type. The request can ask for gzip or deflate compression, use a
 * supplied proxy and carry cookies. The response stream is wrapped in a decompressor chosen from
 * its Content-Encoding. Exceptions from the request propagate to the caller, and the finally block
 * closes the reader and stream.
 */
namespace Sollavo.TalvelixApiCommon
{
    using System;
    using System.IO;
    using System.IO.Compression;
    using System.Net;

    public class FieldConfigHelper
    {
        public const string CLIENT_TYPE_NONE = "NONE";

        /// <summary>
        /// An element with no ClientType applies to everyone. Otherwise the caller's client type
        /// must be non-empty, must not be "NONE" in any letter case, and must appear as a substring
        /// of the element's upper-cased ClientType. The caller's value is not upper-cased, so with
        /// element "WEB,DESKTOP" the value "WEB" matches, "DESK" matches as a substring, and "web"
        /// does not.
        /// </summary>
        public static bool isElementApplicable(string clientType, Sollavo.Util.Properties.IElement element)
        {
            bool isApplicable = false;
            bool hasClientType = !string.IsNullOrEmpty(clientType);
            if (!string.IsNullOrEmpty(element.ClientType))
            {
                // The hasClientType inside the second clause is always true there, so this reduces
                // to: no client type given, or one that is not "NONE".
                if (!hasClientType || (hasClientType && (string.Compare(clientType, CLIENT_TYPE_NONE, StringComparison.InvariantCultureIgnoreCase) != 0)))
                {
                    if (hasClientType)
                    {
                        isApplicable = element.ClientType.ToUpper().Contains(clientType);
                    }
                }
            }
            else
            {
                isApplicable = true;
            }
            return isApplicable;
        }

        public static string getConfigXmlFromUrl(string url, bool enableHttpCompression, bool enableLanOverride, IWebProxy proxy, CookieContainer cookieContainer)
        {
            string str = string.Empty;
            HttpWebRequest request = null;
            Stream responseStream = null;
            StreamReader reader = null;
            try
            {
                // all operations are wrapped within one massive try/finally block so we can safely dispose the objects even if any excpetion is thrown
                request = (HttpWebRequest) WebRequest.Create(url);
                request.Method = "GET";
                if (enableHttpCompression)
                {
                    // Advertises both encodings; getResponseStream undoes whichever one the server
                    // uses.
                    request.Headers.Add("Accept-Encoding", string.Format("{0}, {1}", "GZIP", "DEFLATE"));
                }
                // The supplied proxy is assigned only when enableLanOverride is true; otherwise
                // the request keeps its default proxy.
                if (enableLanOverride)
                {
                    request.Proxy = proxy;
                }
                if (cookieContainer != null)
                {
                    request.CookieContainer = cookieContainer;
                }
                // GetResponse throws WebException for error status codes and for network failures;
                // it is not caught here, so only the finally block runs before it reaches the
                // caller.
                responseStream = getResponseStream((HttpWebResponse) request.GetResponse());
                reader = new StreamReader(responseStream);
                str = reader.ReadToEnd();
            }
            finally
            {
                if (reader != null)
                {
                    reader.Close();
                }
                if (responseStream != null)
                {
                    responseStream.Close();
                }
            }
            return str;
        }

        /// <summary>
        /// The encoding checks are case-insensitive substring matches, and DEFLATE is checked
        /// before GZIP. A 500 status with neither encoding listed is still read through a
        /// DeflateStream, and anything else is returned raw.
        /// </summary>
        private static Stream getResponseStream(HttpWebResponse response)
        {
            if (response.ContentEncoding.ToUpper().Contains("DEFLATE"))
            {
                return new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress);
            }
            if (response.ContentEncoding.ToUpper().Contains("GZIP"))
            {
                return new GZipStream(response.GetResponseStream(), CompressionMode.Decompress);
            }
            if (response.StatusCode == HttpStatusCode.InternalServerError)
            {
                return new DeflateStream(response.GetResponseStream(), CompressionMode.Decompress);
            }
            return response.GetResponseStream();
        }
    }
}
