using System;
using System.Collections;
using System.Web;

namespace Sollavo.Web.HttpModules
{
    /// <summary>
    ///     This HttpModule will compress the response from the server
    ///     if the client supports it. It checks the value set in the
    ///     'Accept-Encoding' HTTP-Header and then ensures the output stream
    ///     is encoded using the appropriate routines.
    /// </summary>
    public class SollavoHttpCompressionModule : IHttpModule
    {
        #region IHttpModule Interface

        /// <summary>
        /// Wires up the filter.
        /// </summary>
        /// <param name="context"></param>
        void IHttpModule.Init(HttpApplication context)
        {
            // Request bodies are unwrapped at BeginRequest, before any handler reads them;
            // response filters are attached only after the handler has run.
            context.BeginRequest += new EventHandler(handleRequestFilter);
            context.PostRequestHandlerExecute +=
                new EventHandler(handleResponseFilter);
        }

        /// <summary>
        /// Does nothing.  IHttpModule
        /// </summary>
        void IHttpModule.Dispose()
        {
        }

        #endregion
        
        private void handleRequestFilter(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;

            // get the module's settings
            SollavoCompressionModuleSettings settings = SollavoCompressionModuleSettings.GetInstance();

            // check whether this request should be handled or not and return
            // immediately if it is not supposed to pass the filter
            if (!isMatch(application.Request))
                return;

            // Set up request filter to handle compressed requests

            System.IO.Stream stream = null;
            string contentEncoding = application.Request.Headers.Get("Content-Encoding");
            contentEncoding = contentEncoding == null ? string.Empty : contentEncoding;
            // The match ignores case, so gzip and GZIP both work; a value listing several codings,
            // such as gzip, deflate, matches neither case.
            switch (contentEncoding.ToUpper())
            {
                case "DEFLATE":
                    // The new stream wraps the current Request.Filter, so any filter installed
                    // earlier stays in the chain.
                    stream = new System.IO.Compression.DeflateStream(application.Request.Filter, System.IO.Compression.CompressionMode.Decompress);
                    break;
                case "GZIP":
                    stream = new System.IO.Compression.GZipStream(application.Request.Filter, System.IO.Compression.CompressionMode.Decompress);
                    break;
            }

            if (stream != null)
            {
                // Handlers then read the decompressed body. Request bodies are decoded with
                // System.IO.Compression, while responses are encoded with SharpZipLib filters.
                application.Request.Filter = stream;
                return;
            }

            // If compression filter not applied
            application.Context.Trace.Write("SollavoHttpCompressionModule",
                string.Format("Cannot find decompression filter to support any of the client's compression scheme - {0}",
                contentEncoding));
        }

        /// <summary>
        ///     Filters the response stream so that it is properly compressed
        ///     and has the correct compression headers added to it.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void handleResponseFilter(object sender, EventArgs e)
        {
            HttpApplication application = (HttpApplication)sender;

            // get the module's settings
            SollavoCompressionModuleSettings settings = SollavoCompressionModuleSettings.GetInstance();

            // check whether this request should be handled or not and return
            // immediately if it is not supposed to pass the filter
            if (!isMatch(application.Request))
                return;

            // Get accepted encoding header

            string acceptEncoding = application.Request.Headers.Get("Accept-Encoding");

            // If Accept-Encoding is missing, the request's own Content-Encoding is used instead,
            // on the basis that a client that sent compressed data can read it. If both are empty,
            // the response is not compressed.
            if (string.IsNullOrEmpty(acceptEncoding))
            {
                acceptEncoding = application.Request.Headers.Get("Content-Encoding");
                if (string.IsNullOrEmpty(acceptEncoding))
                    return;
            }

            // try to find a compression filter, that can handle one of the accepted encodings
            blowery.Web.HttpModules.HttpCompressingFilter filter =
                Util.Web.HttpCompression.CompressionHelper.getFilterBasedOnCompressionPreferences(
                application.Response.Filter,
                acceptEncoding,
                settings.CompressionLevel,
                settings.PreferredAlgorithm);

            // if a filter has been found, apply it; otherwise do nothing
            if (filter != null)
            {
                // The filter wraps the current Response.Filter, and the header is added only when
                // a filter was actually installed.
                application.Response.Filter = filter;
                addContentEncodingHeader(application.Response, filter.NameOfContentEncoding);
                return;
            }

            // If compression filter not applied
            application.Context.Trace.Write("SollavoHttpCompressionModule",
                string.Format("Cannot find a compression filter to support " +
                "any of the client's desired compression schemes - {0}",
                acceptEncoding));
        }

        private bool isMatch(HttpRequest request)
        {
            string filePath = request.FilePath;
            // Length of the application path plus its slash. For /app and /app/reports/x.aspx this
            // gives 5 and reports/x.aspx. For the root path / it gives 1 and default.aspx from
            // /default.aspx.
            int appPathLen = request.ApplicationPath.TrimEnd('/').Length + 1;
            string pageName = "";

            if (filePath.Length >= appPathLen)
            {
                // A FilePath shorter than the application prefix leaves pageName empty, and that
                // empty name is still matched against the patterns.
                pageName = filePath.Substring(appPathLen, filePath.Length - appPathLen);
            }

            if (!SollavoCompressionModuleSettings.GetInstance().Match(pageName))
            {
                return false;
            }
            return true;
        }

        private void addContentEncodingHeader(HttpResponse response, string contentEncodingValue)
        {
            bool contentEncodingAlreadyExists = false;


            try
            {
                // sometimes the Content-Encoding header already exists, we need to add
                // the advanced logic in order to prevent an exception being thrown

                // get the advanced content encoding setting
                if (SollavoCompressionModuleSettings.GetInstance().UseAdvancedContentEncodingLogic)
                {
                    // Reads HttpResponse's private _customHeaders list by reflection. If the field
                    // or its members are missing, the catch below swallows the error.
                    ArrayList list = ((ArrayList)response.GetType().InvokeMember("_customHeaders",
                                                    (System.Reflection.BindingFlags.GetField | System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic),
                                                    null, response, null));

                    if (list != null)
                    {
                        for (int i = 0; i < list.Count; i++)
                        {
                            // The header name is compared ignoring case, so content-encoding also
                            // counts as an existing header.
                            if (((string)(list[i].GetType().GetProperty("Name",
                                            (System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)).GetValue(list[i], null)))
                                            .Equals("Content-Encoding", StringComparison.InvariantCultureIgnoreCase))
                            {
                                contentEncodingAlreadyExists = true;

                                System.Reflection.FieldInfo f = list[i].GetType().GetField("_value",
                                    System.Reflection.BindingFlags.Instance |
                                    System.Reflection.BindingFlags.NonPublic);

                                // now we ensure that an encoding has been made, and if not add one
                                if (((string)f.GetValue(list[i])).IndexOf(contentEncodingValue, 0, StringComparison.InvariantCultureIgnoreCase) == -1)
                                {
                                    // An existing value that already contains the encoding name,
                                    // ignoring case, is left alone; otherwise it is overwritten.
                                    // In both cases the flag is already set, so no second header
                                    // is added. For example, deflate becomes gzip, and gzip stays
                                    // gzip.
                                    f.SetValue(list[i], contentEncodingValue);
                                    break;
                                }
                            }
                        }
                    }
                }
            }
            catch
            {
                // any exceptions here just ignore
            }

            // Also reached after a swallowed reflection error. If that error happens after the
            // flag is set, no header is appended.
            if (!contentEncodingAlreadyExists)
            {
                response.AppendHeader("Content-Encoding", contentEncodingValue);
            }
        }
    }
}
