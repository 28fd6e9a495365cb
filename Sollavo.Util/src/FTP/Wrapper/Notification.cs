namespace Sollavo.Util.FTP.Wrapper
{
    //======================================================================
    /// <summary>
    /// Represents the method that will handle the event raised by an e.g. 
    /// <see cref="SecureFTP_PRO"/>
    /// instance when it wishes to provide feedback on its status.
    /// </summary>
    public delegate void Notification(string notification, bool error);
}
