using System.IO;

namespace Sollavo.Util.Export
{
    #region IBinaryExporter interface

    /// <summary>
    /// Exports the data directly to a Stream i.e. for outputting binary content directly to the client
    /// </summary>
    public interface IBinaryExporter
    {
        /// <summary>
        /// Exports the data to the response stream
        /// </summary>
        /// <param name="response"></param>
        /// <param name="values"></param>
        void export(Stream response, object[] values);
    }

    #endregion
}
