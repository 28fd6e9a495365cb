using System;
using System.IO;

namespace Sollavo.Util.Export
{

    /// <summary>
    /// Exports the data directly to a Stream i.e. for outputting binary content directly to the client
    /// </summary>
    public interface IHttpExporter
    {
        /// <summary>
        /// The MIME type for outputing text using a StreamWriter
        /// </summary>
        String ContentMIMEType { get; set; }

        /// <summary>
        /// The file extension for outputing text using a StreamWriter
        /// </summary>
        String FileExtension { get; set; }

        /// <summary>
        /// Exports the data to the response stream
        /// </summary>
        /// <param name="response"></param>
        void export(Stream response);
    }
}
