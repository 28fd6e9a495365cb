/*
 * Declares read-only Name and Version strings that describe a data provider factory.
 */
using System;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;

namespace Sollavo.TalvelixApiCommon.Plugin
{
    public interface IPluginDataProviderFactoryMeta
    {
        string Name { get; }
        string Version { get; }
    }
}
