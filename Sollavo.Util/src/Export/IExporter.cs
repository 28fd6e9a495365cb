using System.IO;

namespace Sollavo.Util.Export
{
    /// <summary>
    /// Provides methods for exporting data using a Writer
    /// </summary>
    public interface IExporter
    {
        /// <summary>
        /// The count of items exported
        /// </summary>
        int ExportCount { get; }

        /// <summary>
        /// Exports the data to the writer
        /// </summary>
        /// <param name="writer"></param>
        void export(TextWriter writer);
    }
}
