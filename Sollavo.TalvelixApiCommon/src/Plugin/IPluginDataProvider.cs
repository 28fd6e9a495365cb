using System;
using System.Collections.Generic;

using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon.Plugin
{
    /// <summary>
    /// Implemented by data plug-ins. Calls are expected in order: initialise, then per item
    /// setItemContext, setFilterContext and setDateContext, then getResult.
    /// </summary>
    public interface IPluginDataProvider
    {
        /// <summary>
        /// Data Plugins are initialised with an array of QueryItems.  This happens on each PluginDataProvider and then
        /// retrieves the per Provider results back from the Data Plugins
        /// </summary>
        /// <param name="queryItems">The enumerable collection of QueryItems</param>
        void initialise(IEnumerable<QueryItem> queryItems);

        /// <summary>
        /// Sets the Data Plugins context to a given QueryItem
        /// </summary>
        bool setItemContext(QueryItem queryItem);


        /// <summary>
        /// Set the filter context on a given Data Plugin.  This needs to be done before result retrieval for each PropertyModifier,
        /// regardless of whether the FilterOptions are null.  This is because previous filters should be removed, if required.
        /// </summary>
        bool setFilterContext(String filterOptions, out bool filterValueIsValid);

        /// <summary>
        /// Sets the date context on the Data Plugin; used to retrieve results for a specific property.
        /// </summary>
        bool setDateContext(DateTime date);

        /// <summary>
        /// This is the method that return the result of a query being run, given a specified property, a modifier (as a result key)
        /// and a currency ISO (if applicable).
        /// </summary>
        /// <param name="modifierResultKey">Used to retrieve the result if added during initialise method</param>
        object getResult(ApiProperty property, Object modifierResultKey, String currencyIso, ApiErrorList errorList);

        /// <summary>
        /// This idicates whether the Data Plugin supports a given ApiProperty, i,e. Data Plugins may support
        /// multiple ApiProperties, but not all.
        /// </summary>
        /// <returns>isSupported (bool)</returns>
        bool isPropertySupported(ApiProperty property);
    }
}
