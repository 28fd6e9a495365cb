using System;
using NSpring.Logging;

namespace Sollavo.TalvelixClientCommon.HttpProxy
{
    /// <summary>
    /// Reports a failed connection attempt of ProxyHelper.
    /// </summary>
    public delegate void LogErrorEventHandler(Exception ex);

    /// <summary>
    /// Reports a step of ProxyHelper's connection probe.
    /// </summary>
    public delegate void LogMessageEventHandler(Level logLevel, string message);
}
