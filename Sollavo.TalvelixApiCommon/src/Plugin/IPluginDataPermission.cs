/*
 * Declares a single check of whether a named category is held.
 */
namespace Sollavo.TalvelixApiCommon.Plugin
{
    public interface IPluginDataPermission
    {
        bool HasCategory(string category);
    }
}
