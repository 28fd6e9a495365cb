using System;

namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// One progress or error message of CleanUpHelper.
    /// </summary>
    public class CleanUpHelperEventArgs : EventArgs
    {
        public CleanUpHelperEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }
}
