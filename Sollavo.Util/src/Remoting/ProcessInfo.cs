using System;

namespace Sollavo.Util.Remoting
{
    /// <summary>
    /// Information about a running process
    /// </summary>
    [Serializable]
    public struct ProcessInfo
    {
        /// <summary>
        /// Eight bytes come from two four-byte int fields; change this if a field is added.
        /// </summary>
        public const int SIZE = 8;

        // the id of the process
        public int ProcessId;

        // the port the process is listening on
        public int Port;
    }
}
