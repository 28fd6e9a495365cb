using System;

namespace Sollavo.Util.Import
{
    /// <summary>
    /// Provides the signarure of an I.T.R.Index definition
    /// </summary>
    public interface IIndexDefinition
    {
        /// <summary>
        /// The name to be allocated to the index instrument
        /// </summary>
        string Name { get; set; }

        /// <summary>
        /// The value of #f.ppempid# for the index instrument
        /// </summary>
        string Id { get; set; }

        /// <summary>
        /// The value of #C.ASSET_CLASS# for the index instrument
        /// </summary>
        string AssetClass { get; set; }
    }
}
