/*
 * Declares how, for a PluginContext, a plugin supplies a data provider for an ApiDataDefinition,
 * an update handler for a data type name, and a permission checker.
 */
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;

namespace Sollavo.TalvelixApiCommon.Plugin
{
    public interface IPluginDataProviderFactory
    {
        IPluginDataProvider GetDataProvider(PluginContext context, ApiDataDefinition dataDefinition);

        IPluginDataUpdateHandler GetDataUpdateHandler(PluginContext context, string dataType);

        IPluginDataPermission GetDataPermission(PluginContext context);
    }
}
