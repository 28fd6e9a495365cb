using System;

namespace Sollavo.Util.RSS
{
    /// <summary>
    /// Interface for an RSS Item
    /// </summary>
    public interface IRssItem
    {
        /// <summary>
        /// ID of the Document / Page this Item points to
        /// </summary>
        Int32 ID { get; set; }

        /// <summary>
        /// Title of RSS item
        /// </summary>
        String Title { get; set; }

        /// <summary>
        /// URL of the Item
        /// </summary>
        String Link { get; set; }

        /// <summary>
        /// Description
        /// </summary>
        String Description { get; set; }

        /// <summary>
        /// Content Author
        /// </summary>
        String Author { get; set; }
    }
}
