using System;

namespace Sollavo.Util.Remoting
{
    /// <summary>
    /// Information about a script that has been run
    /// </summary>
    [Serializable]
    public struct ScriptInfo
    {
        /// <summary>
        /// Eight bytes come from two four-byte int fields; keep this in step with the fields.
        /// </summary>
        public const int SIZE = 8;

        // the id of the process running the script
        public int ProcessId;

        // the exit code of the script
        public int ExitCode;
    }
}
