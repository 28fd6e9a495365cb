/*
 * Declares one call that turns a DataUpdateQuery into a DataUpdateInfoList of updates.
 */
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.Util.Properties;

namespace Sollavo.TalvelixApiCommon.Plugin
{
    public interface IPluginDataUpdateHandler
    {

        DataUpdateInfoList getDataUpdates(DataUpdateQuery updateQuery);
    }
}
