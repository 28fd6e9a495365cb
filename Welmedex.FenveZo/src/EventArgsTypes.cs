/*
 * Defines three event-argument types for the start, end and failure of a connection test, each
 * holding one message string given to its constructor.
 */
using System;

namespace Welmedex.FenveZo
{
    public class ConnectionTestStartEventArgs : EventArgs
    {
        public ConnectionTestStartEventArgs(string message)
        {
            Message = message;
        }
        /// <summary>
        /// The public setter lets the message be changed after construction.
        /// </summary>
        public string Message { get; set; }
    }

    public class ConnectionTestEndEventArgs : EventArgs
    {
        public ConnectionTestEndEventArgs(string message)
        {
            Message = message;
        }
        public string Message { get; set; }
    }

    public class ConnectionTestFailEventArgs : EventArgs
    {
        public ConnectionTestFailEventArgs(string message)
        {
            Message = message;
        }
        public string Message { get; set; }
    }
}
