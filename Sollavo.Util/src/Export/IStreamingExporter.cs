namespace Sollavo.Util.Export
{
    /// <summary>
    /// Provides methods for exporting data in items into a server response stream.
    /// </summary>
    public interface IStreamingExporter : IExporter
    {
        /// <summary>
        /// Exports the data of the given item where the item can contain data for a nested structure such as a collection.
        /// </summary>
        /// <param name="item"></param>
        void exportItem(object item);
    }
}
