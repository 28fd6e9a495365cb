namespace Sollavo.Util.Remoting
{   
    //======================================================================
    /// <summary>
    /// Defines a wrapper interface that is designed to enable processes to be controlled back and forth
    /// over client/server boundaries.
    /// 
    /// The object is implemented as a remotable object, which means that by default all
    /// method invocations will be proxied via a web service.  This provides unparalleled
    /// flexibility over windows services in that the process controller can run as a web
    /// service; that is:
    /// 
    /// 1) as a separate process
    /// 
    /// 2) hosted in-process e.g. in IIS or a .NET container (BES, MOM, Gorpo etc.)
    /// 
    /// 3) stand-alone, i.e. tightly-coupled directly to the underlying code, which
    /// is ideal for testing e.g.  Simply implement a subclass of ProcessController and
    /// override whatever methods you need to change.
    /// 
    /// 
    /// -----------
    /// Analysis
    /// -----------
    /// 
    /// The main use case is that servers and clusters will define a link (i.e. BES link) to a process
    /// controller implementation, after which the controller implementation would simply act as a tunneler
    /// through which process and service requests are forwarded to the target controller.
    /// 
    /// </summary>
    public interface IProcessController
    {
        #region Signature

        // Starts the given process.  The path is the directory containing the process.  The
        // process filename is the actual executable itself - may be with .exe or .bat extension.
        // You need to be able to override the path in cases where items aren't registered
        // on the path (such as when running Cob from a batch process).  Arguments are the
        // actual args passed to the process e.g. run 1 1
        int startProcess(string path, string processFileName, string arguments);

        /// <summary>
        /// Exactly the same as above, but it is assumed that the executable is on the path.
        /// </summary>
        /// <param name="processFileName"></param>
        /// <param name="arguments"></param>
        /// <returns></returns>
        int startProcess(string processFileName, string arguments);

        //runs a dos script and recovers its exitcode, waiting for it to finish
        ScriptInfo runScript(string scriptFileName, string arguments, bool waitForExit);

        // Kills a process by id
        bool killProcess(int processId);

        // Returns an array of ids of all running processes with the given process name
        int[] getRunningProcesses(string processName);

        /// <summary>
        /// Returns information about a given running process
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        ProcessInfo getProcessInfo(int processId);

        /// <summary>
        /// Returns the memory used by a process
        /// </summary>
        /// <param name="processId"></param>
        /// <returns></returns>
        long getMemoryUsed(int processId);

        // Returns whether a process is running or not
        bool pingProcess(int processId);

        /// <summary>
        /// Returns the resulting state rather than a bool, so a caller can tell NotFound or
        /// StartPending apart from Running instead of assuming the start succeeded.
        /// </summary>
        ServiceStatus startService(string serviceName);

        /// <summary>
        /// May come back as StopPending when the service has not finished stopping; callers that
        /// need it stopped should check getServiceStatus again.
        /// </summary>
        ServiceStatus stopService(string serviceName);

        /// <summary>
        /// Query only and changes nothing; NotFound is the status that stands for a name with no
        /// matching service.
        /// </summary>
        ServiceStatus getServiceStatus(string serviceName);

        /// <summary>
        /// Whether this is accessible and able to communicate to other machines
        /// </summary>
        /// <returns></returns>
        bool ping();
        #endregion

    }

}
