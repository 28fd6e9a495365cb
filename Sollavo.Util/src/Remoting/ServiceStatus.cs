using System;

namespace Sollavo.Util.Remoting
{
    /// <summary>
    /// The state of a windows service
    /// </summary>
    [Serializable]
    public enum ServiceStatus
    {
        NotFound,
        Running,
        Stopped,
        StartPending,
        StopPending,
        Paused
    }
}
