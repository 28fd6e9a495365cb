using System;
using System.Runtime.Remoting.Messaging;

namespace Sollavo.Util.Serialization {
    /// <summary>
    /// Stores information about a client to server method call
    /// </summary>
    [Serializable]
    public class RemoteContextData : ILogicalThreadAffinative 
    {
        #region Static

        /// <summary>
        /// Sets the context for the current thread 
        /// </summary>
        /// <param name="data"></param>
        public static void SetContext(RemoteContextData data)
        {
            // Stored in the logical call context, so the value flows with the call rather than
            // staying on one physical thread; ILogicalThreadAffinative and [Serializable] let it
            // travel across remoting calls.
            CallContext.LogicalSetData(CONTEXT_DATA_NAME, data);
        }


        /// <summary>
        /// Gets the context for the current thread (null if not set)
        /// </summary>
        /// <returns></returns>
        public static RemoteContextData GetContext()
        {
            // The as-cast yields null both when nothing is stored and when the slot holds some
            // other type.
            return CallContext.LogicalGetData(CONTEXT_DATA_NAME) as RemoteContextData;
        }

        /// <summary>
        /// The (logical) name of the context data used with CallContext.LogicalGetData
        /// or CallContext.LogicalSetData
        /// </summary>
        public const string CONTEXT_DATA_NAME="RemotingContextData";
        #endregion

        #region Properties
        /// <summary>
        /// A unique context keys that "groups" a series of request/response messages.  Used
        /// to group a series of <see cref="RemoteContextData"/> objects for debugging/profiling/analysis.        
        /// </summary>        
        public string CallContextKey { get; set; }

        /// <summary>
        /// Gets/sets the time at which the client call started.
        /// </summary>
        public DateTime ClientCallStartTime { get; set; }


        /// <summary>
        /// Gets/sets the total time spent in the client.
        /// </summary>
        public TimeSpan ClientCallExecutionTime { get; set; }

        /// <summary>
        /// Gets/sets the total time spent in the server call.
        /// </summary>
        public TimeSpan ServerCallExecutionTime { get; set; }

        /// <summary>
        /// Gets/sets the total number of records (or IDs) searched on the server.
        /// </summary>
        public long ServerRecordsSearched { get; set; }


        /// <summary>
        /// Gets/sets a sequence number that is incremented for every call made from the client. 
        /// </summary>
        public int RequestId { get; set; }        
        #endregion

        #region Constructor
        /// <summary>
        /// CallContextKey starts as an empty string rather than null, so ToString and callers never
        /// see a null key; ClientCallStartTime and RequestId keep their defaults until set.
        /// </summary>
        public RemoteContextData()
        {
            CallContextKey = String.Empty;
            ServerCallExecutionTime = TimeSpan.Zero;
            ServerRecordsSearched = 0;
            ClientCallExecutionTime = TimeSpan.Zero;            
        }

        #endregion

        #region Methods
        public override string ToString()
        {
            // "hh" is a 12-hour clock with no AM/PM marker, so 13:05:02.250 prints as
            // 01:05:02.250; durations are truncated to whole milliseconds, so 1.9 ms shows as 1.
            return string.Format("Key={0}, RequestId={1}, StartTime={2}, ClientCallExecutionTime={3}, ServerCallExecutionTime={4}, ServerRecordsSearched={5}",
                CallContextKey,
                RequestId,
                ClientCallStartTime.ToString("hh:mm:ss.fff"),                
                (long)ClientCallExecutionTime.TotalMilliseconds,
                (long)ServerCallExecutionTime.TotalMilliseconds,
                ServerRecordsSearched);
                
        }
        #endregion
    }
}
