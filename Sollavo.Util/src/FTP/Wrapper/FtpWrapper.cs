using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using EnterpriseDT.Net.Ftp;
using EnterpriseDT.Util.Debug;

namespace Sollavo.Util.FTP.Wrapper
{
    // Summary:
    //     Handles Secure Ftp communications to the specified server
    public class FtpWrapper : IDisposable
    {
        #region private fields
        /// <summary>
        /// Set on the first Dispose so a second call, including the one from the finalizer, skips
        /// the disconnect.
        /// </summary>
        private bool m_disposed;

        private EnterpriseDT.Net.Ftp.SecureFTPConnection m_ftpConnection;
        /// <summary>
        /// Kept here because each reconnect in checkConnection and each download reapply it to the
        /// connection.
        /// </summary>
        private FTPTransferType m_transferType = FTPTransferType.ASCII;
        private string m_lastError;
        private bool m_connected;
        private bool m_loggedIn;
        private bool m_fileUploaded;
        private bool m_fileDownloaded;
        private const string ROOT_DIR = "/";
        /// <summary>
        /// Last directory changed into successfully. After a reconnect, checkConnection changes
        /// back into it unless it is still the root.
        /// </summary>
        private string m_currentDir = ROOT_DIR;
        /// <summary>
        /// Number of connect and login rounds in checkConnection. With zero the loop never runs,
        /// and an unconnected check throws at once.
        /// </summary>
        private int m_maxAttempts = 1;
        /// <summary>
        /// Pause between failed rounds. The default of 10000 ms is 10 s.
        /// </summary>
        private int m_reconnectDelayMilliseconds = 10000;
        #endregion

        #region public delegates
        /// <summary>
        /// When error is true, notify appends the connection details to the text before raising the
        /// event.
        /// </summary>
        public delegate void Notification(string notification, bool error);
        #endregion

        #region public events
        /// <summary>
        /// With no handler attached, notifications are dropped.
        /// </summary>
        public event Notification OnFtpNotification;
        #endregion

        #region public constructors

        // Summary:
        //      Constructor for the (SFTP & FTP) FTP warpper object, sets up any required event handling.

        // Parameters:
        // filename:
        //     The file from which the connection settings are loaded.
        //
        // username:
        //     The server’s user name, which must be valid on the server you are connecting to.
        //
        // password:
        //      Specifies the server password, which must be valid on the server you are connecting to.
        //
        // logFile:
        //     The file to which the connection writes its log; no logging if empty.
        //
        // licenseOwner:
        // licenseKey:
        //     The licence details for the ftp component.
        //
        // serverAddress:
        //     Indicates the address (IP Address or host name) of the server to connect to.
        public FtpWrapper(string filename, string username, string password, string logFile,
            string licenseOwner, string licenseKey, string serverAddress)
        {
            m_ftpConnection = new SecureFTPConnection();
            // Settings are loaded first, so the arguments set below take precedence over the
            // file's values.
            m_ftpConnection.Load(filename);
            // Captured so the file's transfer type is reapplied after each reconnect.
            m_transferType = m_ftpConnection.TransferType;
            m_ftpConnection.ServerAddress = serverAddress;
            m_ftpConnection.UserName = username;
            m_ftpConnection.Password = password;
            m_ftpConnection.LicenseOwner = licenseOwner;
            m_ftpConnection.LicenseKey = licenseKey;
            // This constructor keeps the default single attempt and 10 s delay.
            initialiseLogFile(logFile);
            initialiseEvents();
        }

        public FtpWrapper(FtpWrapperConnection connectionDetails)
        {
            // Copied as given, with no range check. MaxAttempts of zero makes checkConnection fail
            // without trying.
            m_maxAttempts = connectionDetails.MaxAttempts;
            m_reconnectDelayMilliseconds = connectionDetails.ReconnectDelayMilliseconds;
            
            m_ftpConnection = new SecureFTPConnection();
            // Done before the other settings. The log target is static, so it applies to every
            // connection in the process.
            initialiseLogFile(connectionDetails.LogFile);

            m_ftpConnection.LicenseOwner = connectionDetails.LicenseOwner;
            m_ftpConnection.LicenseKey = connectionDetails.LicenseKey;
            m_ftpConnection.ServerAddress = connectionDetails.ServerAddress;
            m_ftpConnection.ServerPort = connectionDetails.ServerPort;
            m_ftpConnection.UserName = connectionDetails.UserName;
            m_ftpConnection.Password = connectionDetails.Password;
            m_ftpConnection.Timeout = connectionDetails.Timeout;
            m_ftpConnection.KeepAliveIdle = connectionDetails.KeepAliveWhileIdle;
            m_ftpConnection.TransferBufferSize = connectionDetails.TransferBufferSize;
            m_ftpConnection.KeepAliveTransfer = connectionDetails.KeepAliveTransfer;
            m_ftpConnection.ServerDirectory = connectionDetails.WorkingDirectory;
            // Protocol and validation change only when a name is given. Otherwise the component's
            // defaults stay.
            if (!string.IsNullOrEmpty(connectionDetails.FileTransferProtocol))
            {
                m_ftpConnection.Protocol = getFileTransferProtocol(connectionDetails.FileTransferProtocol);
            }
            if (!string.IsNullOrEmpty(connectionDetails.ServerValidation))
            {
                m_ftpConnection.ServerValidation = getSecureFTPServerValidationType(connectionDetails.ServerValidation);
            }
            
            initialiseEvents();
        }

        /// <summary>
        /// Names match case-insensitively. TryParse also accepts numeric strings, which IsDefined
        /// then rejects. For example "sftp" gives SFTP, while "99" or "bogus" gives FTP.
        /// </summary>
        private FileTransferProtocol getFileTransferProtocol(string protocol)
        {
            FileTransferProtocol protocolValue;
            if (!Enum.TryParse<FileTransferProtocol>(protocol, true, out protocolValue))
            {
                protocolValue = FileTransferProtocol.FTP;
            }
            else
            {
                if (!Enum.IsDefined(typeof(FileTransferProtocol), protocolValue))
                {
                    protocolValue = FileTransferProtocol.FTP;
                }
            }
            return protocolValue;
        }

        //FTPS Variables
        private SecureFTPServerValidationType getSecureFTPServerValidationType(string type)
        {
            // Same parsing as getFileTransferProtocol, with None as the fallback.
            SecureFTPServerValidationType typeValue;
            if (!Enum.TryParse<SecureFTPServerValidationType>(type, true, out typeValue))
            {
                typeValue = SecureFTPServerValidationType.None;
            }
            else
            {
                if (!Enum.IsDefined(typeof(SecureFTPServerValidationType), typeValue))
                {
                    typeValue = SecureFTPServerValidationType.None;
                }
            }
            return typeValue;
        }

        public bool IsSFtpConnection
        {
            // False before the first connect even when SFTP is configured, so sendUserName then
            // sends the commands anyway.
            get { return m_connected && m_ftpConnection.Protocol == FileTransferProtocol.SFTP; ; }
        }

        private void initialiseEvents()
        {
            // Register this object to listen to Error events raised by FTPConnection.
            m_ftpConnection.Error += new FTPErrorEventHandler(ftpConnection_Error);
            // Register this object to listen to LoggingIn events raised by FTPConnection.
            m_ftpConnection.LoggingIn += new FTPLogInEventHandler(ftpConnection_LoggingIn);
            // Register this object to listen to LoggedIn events raised by FTPConnection.
            m_ftpConnection.LoggedIn += new FTPLogInEventHandler(ftpConnection_LoggedIn);
            // Register this object to listen to Connecting events raised by FTPConnection.
            m_ftpConnection.Connecting +=
                new FTPConnectionEventHandler(ftpConnection_Connecting);
            // Register this object to listen to Connected events raised by FTPConnection.
            m_ftpConnection.Connected +=
                 new FTPConnectionEventHandler(ftpConnection_Connected);
            // Register this object to listen to Uploading events raised by FTPConnection.
            m_ftpConnection.Uploading +=
                new FTPFileTransferEventHandler(ftpConnection_Uploading);
            // Register this object to listen to Uploaded events raised by FTPConnection.
            m_ftpConnection.Uploaded +=
                new FTPFileTransferEventHandler(ftpConnection_Uploaded);
            // Register this object to listen to Downloading events raised by FTPConnection.
            m_ftpConnection.Downloading +=
                new FTPFileTransferEventHandler(ftpConnection_Downloading);
            // Register this object to listen to Downloaded events raised by FTPConnection.
            m_ftpConnection.Downloaded +=
                new FTPFileTransferEventHandler(ftpConnection_Downloaded);
            // Register this object to listen to Closed events raised by FTPConnection.
            m_ftpConnection.Closed +=
                new FTPConnectionEventHandler(ftpConnection_Closed);
        }

        private void initialiseLogFile(string logFile)
        {
            // Turn on logging and set the debug log level.
            if (logFile != null && logFile.Length > 0)
            {
                // LogFile and LogLevel are static members. The last wrapper created with a log
                // file decides where every connection logs. A null or empty name leaves them
                // unchanged.
                FTPConnection.LogFile = logFile;
                FTPConnection.LogLevel = LogLevel.All;
            }
        }
        #endregion

        #region properites

        // Summary:
        //      Returns the last error message from the last action that failed
        public string LastError
        {
            get { return m_lastError; }
        }

        // Summary:
        //      Returns if connected to the FTP Server or not
        public bool Connected
        {
            get { return m_connected; }
        }

        // Summary:
        //      Returns if currently logged in the FTP Server or not
        public bool LoggedIn
        {
            get { return m_loggedIn; }
        }

        // Summary:
        //      Returns the current server folder
        public string ServerFolder
        {
            get
            {
                return m_ftpConnection.ServerDirectory;
            }
        }

        private ExFTPConnection FtpConnection
        {
            get { return m_ftpConnection; }
        }
        #endregion

        #region private functions

        private bool connect(bool autoLogin)
        {
            try
            {
                // The Connect call's outcome is not used. The result is the flag set by the
                // Connected and Connecting handlers.
                FtpConnection.AutoLogin = autoLogin;
                FtpConnection.Connect();
            }
            catch (FTPException)
            {
                //exceptions will be caught in the event notifiers
            }
            return m_connected;
        }

        private bool login()
        {
            // Already logged in returns at once, with no round trip to the server.
            if (m_connected && m_loggedIn)
            {
                return true;
            }
            // Login is only done separately when AutoLogin is off and a connection exists.
            // checkConnection calls connect(false) for this reason.
            if (FtpConnection.AutoLogin)
            {
                throw new FTPException("AutoLogin is set, use connect method to perform login");
            }
            if (!m_connected)
            {
                throw new FTPException("Must connect before loggin in");
            }
            FtpConnection.Login();

            // Set by the LoggingIn and LoggedIn handlers, not by the Login call.
            return m_loggedIn;
        }
        #endregion

        #region exposed functions

        // Summary:
        //      Sends username for secure ftp connections.
        // Parameters:
        //     username:
        //     password:
        //
        // Remarks:
        //     Not applicable for SFTP Connections.
        public bool sendUserName(string username, string password)
        {
            // SFTP has no separate user and password commands, so only the current state is
            // reported.
            if (IsSFtpConnection)
            {
                return m_loggedIn;
            }
            FtpConnection.SendUserName(username);
            FtpConnection.SendPassword(password);

            // 230 is the FTP reply for a completed login. Any other reply, such as 331 or 530,
            // leaves the wrapper logged out.
            m_loggedIn = FtpConnection.LastValidReply.ReplyCode == "230";

            return m_loggedIn;
        }

        // Summary:
        //     Gets file modified times in details for the current working directory.
        // Parameters:
        //     remoteDirectory:
        //          Specifies the remote directory from which to retrieve the name of the file and its last modified time
        //          in a List collection.
        // Returns:
        //     Returns a list of file names and last modified times.
        //
        public List<Tuple<string, DateTime>> getFileModifiedTimes(string remoteDirectory)
        {
            List<Tuple<string, DateTime>> response = new List<Tuple<string, DateTime>>();

            resetLastError();

            // An empty list means the connection could not be made, or the directory is empty.
            // checkConnection may also throw when it never connects.
            if (!checkConnection())
            {
                return response;
            }
            foreach (FTPFile fileInfo in FtpConnection.GetFileInfos(remoteDirectory))
            {
                response.Add(new Tuple<string, DateTime>(fileInfo.Name, fileInfo.LastModified));
            }

            return response;
        }

        // Summary:
        //     Gets complete file size of a file.
        // Parameters:
        //     filename:
        //          Specifies the remote file name and path for which to retrieve the file size. Filename includes the full remote pathname.
        // Returns:
        //     Returns the complete file size of the specified file, or long.MinValue if it could not be found.
        public long getFileSize(string filename)
        {
            // long.MinValue marks "not found" and triggers the listing fallback below.
            long size = long.MinValue;

            resetLastError();

            if (!checkConnection())
            {
                return size;
            }
            try
            {
                // Failures of the SIZE request are ignored in favour of the listing fallback.
                size = FtpConnection.GetSize(filename);
            }
            catch (Exception e) { }
            if (size == long.MinValue)
            {
                // The fallback lists only the current server directory and compares names exactly
                // and case-sensitively. With no match the result stays long.MinValue.
                foreach (FTPFile fileInfo in FtpConnection.GetFileInfos())
                {
                    if (fileInfo.Name.Equals(filename))
                    {
                        size = fileInfo.Size;
                        break;
                    }
                }
            }
            return size;
        }

        // Summary:
        //      Deletes a file from the current working directory
        // Parameters:
        //     filename:
        //          Specifes the file name relative to the current remote working directory.
        // Returns:
        //     True on success, false otherwise.
        public bool deleteFile(string filename)
        {
            resetLastError();
            if (!checkConnection())
            {
                return false;
            }
            return FtpConnection.DeleteFile(filename);
        }

        // Summary:
        //      Builds a complete list of ftp connection details in a string
        public string getConnectionDetails()
        {
            // Empty when there is no connection object.
            string connectionDetails = string.Empty;
            if (FtpConnection != null)
            {
                // Each entry ends with ';', as in "UserName: x;AutoLogin: False;".
                connectionDetails = string.Format("Version: {0};", FtpConnection.Version);
                connectionDetails += string.Format("LicenseKey: {0};", FtpConnection.LicenseKey);
                connectionDetails += string.Format("LicenseOwner: {0};", FtpConnection.LicenseOwner);
                connectionDetails += string.Format("UserName: {0};", FtpConnection.UserName);
                connectionDetails += string.Format("AutoLogin: {0};", FtpConnection.AutoLogin);
                connectionDetails += string.Format("ConnectMode: {0};", FtpConnection.ConnectMode);
                connectionDetails += string.Format("IsConnected: {0};", FtpConnection.IsConnected);
                connectionDetails += string.Format("ServerAddress: {0};", FtpConnection.ServerAddress);
                connectionDetails += string.Format("ServerDirectory: {0};", FtpConnection.ServerDirectory);
                connectionDetails += string.Format("ServerPort: {0};", FtpConnection.ServerPort);
                connectionDetails += string.Format("Timeout: {0};", FtpConnection.Timeout);
                connectionDetails += string.Format("DetectTransferMode: {0};", FtpConnection.DetectTransferMode);
                connectionDetails += string.Format("KeepAliveIdle: {0};", FtpConnection.KeepAliveIdle);
                connectionDetails += string.Format("KeepAlivePeriodSecs: {0};", FtpConnection.KeepAlivePeriodSecs);
                connectionDetails += string.Format("KeepAliveTransfer: {0};", FtpConnection.KeepAliveTransfer);
                connectionDetails += string.Format("LocalDirectory: {0};", FtpConnection.LocalDirectory);
                connectionDetails += string.Format("TransferBufferSize: {0};", FtpConnection.TransferBufferSize);
                connectionDetails += string.Format("TransferNotifyInterval: {0};", FtpConnection.TransferNotifyInterval);
                connectionDetails += string.Format("TransferType: {0};", FtpConnection.TransferType);
            }
            return connectionDetails;
        }

        // Summary:
        //     Changes the remote working  directory (i.e. the server directory) to the specified value.
        // Parameters:
        //     directory:
        //     The name and path of the directory to which to change.
        public bool changeDirectory(string directory)
        {
            resetLastError();
            try
            {
                if (!checkConnection())
                {
                    return false;
                }
                // m_currentDir changes only on success, so reconnects return to the last directory
                // that worked.
                if (FtpConnection.ChangeWorkingDirectory(directory))
                {
                    m_currentDir = FtpConnection.ServerDirectory;
                    return true;
                }
                else
                {
                    notify(string.Format("Could not change folder to {0}", directory), true);
                    return false;
                }
            }
            catch (FTPException e)
            {
                // The exception text is reported only when the Error handler recorded something
                // different during this call. If it recorded nothing, no message is sent here.
                if (LastError != null && LastError != e.Message)
                {
                    notify(e.Message, false);
                    m_lastError = e.Message;
                }
                return false;
            }
        }

        // Summary:
        //     Uploads the file to the specified directory on the server.
        // Parameters:
        //     fileName:
        //     Specifies the full path and name of the file to upload.
        public bool uploadFile(string fileName)
        {
            resetLastError();
            bool error = false;
            try
            {
                if (!checkConnection())
                {
                    return false;
                }
                // The remote name is the local name without its folder, written into the current
                // server directory.
                FtpConnection.UploadFile(fileName, Path.GetFileName(fileName));
            }
            catch (Exception e)
            {
                notify(string.Format("Error while uploading file : {0} : {1}", fileName, e.Message),true);
                error = true;
            }
            // The flag comes from the Uploading and Uploaded handlers and is not reset here. If
            // the call fails before Uploading fires, the flag still holds the previous upload's
            // outcome, so the error flag is also needed.
            if (!m_fileUploaded)
            {
                notify(string.Format("Failed to upload file : {0}", fileName), true);
            }
            return m_fileUploaded && !error;
        }

        // Summary:
        //      Doownloads the file from the specified path to the specified local path.
        // Parameters:
        //     localPath:
        //     Specifies the local download path and filename.
        //
        //     fileName:
        //      Specifies the full path and name of the file to download.
        public bool downloadFile(string localPath, string fileName)
        {
            resetLastError();
            // Cleared first, so a failure before the Downloading event cannot report an earlier
            // download's success.
            m_fileDownloaded = false;
            try
            {
                if (!checkConnection())
                {
                    return false;
                }
                // Reapplied before each download because the connection's type may have been
                // changed since connecting.
                FtpConnection.TransferType = m_transferType;
                FtpConnection.DownloadFile(localPath, fileName);
            }
            catch (Exception e)
            {
                if (LastError != null && LastError != e.Message)
                {
                    notify(e.Message, false);
                    m_lastError = e.Message;
                }
                notify(string.Format("Failed to download file {0} from Reuters Server to local file {1}. Exception: {2}", fileName, localPath, e.Message), true);
                m_fileDownloaded = false;
            }
            return m_fileDownloaded;
        }

        // Summary:
        //     Waits until the file is available or timesout.
        // Parameters:
        //     fileName:
        //     Specifies the full path and name of the file.
        // timeout:
        //     Specifies timeout value in seconds.
        public bool waitForFile(string filepath, string fileName, int timeout)
        {
            resetLastError();
            if (!checkConnection())
            {
                return false;
            }
            // Polls every 30 s using wall-clock time. With timeout 45, the file is checked at 0 s
            // and 30 s, and the method gives up at about 60 s without a final check. A timeout of
            // 0 still sleeps once.
            DateTime start = DateTime.Now;
            while (!fileExists(fileName))
            {
                System.Threading.Thread.Sleep(new TimeSpan(0, 0, 0, 30)); //wait 30 secs and recheck
                TimeSpan s = DateTime.Now.Subtract(start);
                if (s.TotalSeconds > timeout)
                {
                    notify(string.Format("File {0} was not created in the time allowed.  Timeout of {1} seconds.", fileName, timeout), true);
                    return false;
                }
                // Reconnects and logs in again between polls if the link was closed. It may throw
                // once the retries are used up.
                if (!checkConnection())
                {
                    return false;
                }
            }
            return true;
        }

        // Summary:
        //      Checks if file exists in remote server.
        // Parameters:
        //     filename:
        //     Specifies the full path and name of the file.
        public bool fileExists(string filename)
        {
            resetLastError();
            if (!checkConnection())
            {
                return false;
            }
            return FtpConnection.Exists(filename);
        }

        // Summary:
        //      Closes the current connection to the FTP Server.
        public void disconnect()
        {
            // The connection object and its settings stay, so a later checkConnection can connect
            // and log in again.
            resetLastError();
            if (Connected)
            {
                if (FtpConnection != null)
                {
                    try
                    {
                        // Close raises Closed, which clears both flags. m_connected is also
                        // cleared below in case Close throws first.
                        FtpConnection.Close();
                    }
                    catch (Exception e) { }
                }
            }
            m_connected = false;
        }

        // Summary:
        //      Checks connection to FTP Server.
        public bool checkConnection()
        {
            return checkConnection(true);
        }

        // Summary:
        //      Checks connection to FTP Server also force a login if required.
        public bool checkConnection(bool forceLogin)
        {
            resetLastError();
            // No round trip is made here. A dropped link is seen only through the Closed event.
            if (Connected && LoggedIn)
            {
                return true;
            }

            // Each round connects if needed, then logs in. A failed round costs one attempt plus a
            // sleep, including the last one. For example, 3 attempts at 10000 ms sleep about 30 s
            // before giving up.
            int attemptsCount = m_maxAttempts;

            while (attemptsCount > 0)
            {
                if (!Connected)
                {
                    if (connect(false))
                    {
                        m_connected = true;
                        m_ftpConnection.TransferType = m_transferType;
                    }
                }
                if (Connected)
                {
                    //ftp AND sftp
                    try
                    {
                        // Without forceLogin, being connected is enough and no login is tried.
                        if (!forceLogin)
                        {
                            break;
                        }
                        else if (login())
                        {
                            break;
                        }
                        else //if it didn't throw an exception but is still not logged in, don't trust it, try and reconnect
                        {
                            notify("Login failed", true);
                        }
                    }
                    catch (Exception e)
                    {
                        notify("Error during login: '" + e.Message + "'", true);
                    }
                }
                // Only rounds that ended without both connection and login use up an attempt.
                if (!Connected || !LoggedIn)
                {
                    attemptsCount--;
                    System.Threading.Thread.Sleep(m_reconnectDelayMilliseconds);
                }
            }

            // After the last attempt, a connection that never logged in is closed and false is
            // returned. A connection that was never made raises a notification and throws.
            if (attemptsCount == 0)
            {
                if (Connected)
                {
                    disconnect();
                    return false;
                }
                else
                {
                    notify(string.Format("Connection to {0} Server failed after {1} attempted retries", m_ftpConnection.ServerAddress, m_maxAttempts), false);
                    throw new Exception("Unable to connect & login to ftp server");
                }
            }

            // changeDirectory runs its own checkConnection with login forced, so this also logs in
            // when forceLogin was false.
            if (m_currentDir != ROOT_DIR)
            {
                changeDirectory(m_currentDir);
            }
            return true;
        }
        #endregion

        /// <summary>
        /// Error notifications carry the full connection details, from getConnectionDetails.
        /// </summary>
        private void notify(string notification, bool error)
        {
            if (OnFtpNotification != null)
            {
                if (error)
                {
                    notification += "; Connection Details: " + getConnectionDetails();
                }
                OnFtpNotification(notification, error);
            }
        }

        private void resetLastError()
        {
            m_lastError = null;
        }

        #region Event Handlers

        // Summary:
        //     Handles the Error event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPErrorEventArgs instance containing the event data.
        private void ftpConnection_Error(object sender, FTPErrorEventArgs e)
        {
            // Reported with error false, so no connection details are appended. LastError keeps
            // the text for callers and for the duplicate checks in changeDirectory and
            // downloadFile.
            m_lastError = e.ToString();
            notify(m_lastError, false);
        }

        // Summary:
        //     Handles the Connecting event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPConnectionEventArgs instance containing the event data.
        private void ftpConnection_Connecting(object sender, FTPConnectionEventArgs e)
        {
            // Cleared so a connect that fails without a Connected event leaves the wrapper
            // disconnected.
            m_connected = false;
        }

        // Summary:
        //     Handles the Connected event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPConnectionEventArgs instance containing the event data.
        private void ftpConnection_Connected(object sender, FTPConnectionEventArgs e)
        {
            m_connected = e.IsConnected;
        }

        // Summary:
        //     Handles the Uploaded event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPFileTransferEventArgs instance containing the event data.
        private void ftpConnection_Uploaded(object sender, FTPFileTransferEventArgs e)
        {
            m_fileUploaded = true;
        }

        // Summary:
        //     Handles the Uploading event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPFileTransferEventArgs instance containing the event data.
        private void ftpConnection_Uploading(object sender, FTPFileTransferEventArgs e)
        {
            m_fileUploaded = false;
        }

        // Summary:
        //     Handles the Downloaded event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPFileTransferEventArgs instance containing the event data.
        private void ftpConnection_Downloaded(object sender, FTPFileTransferEventArgs e)
        {
            m_fileDownloaded = true;
        }

        // Summary:
        //     Handles the Downloading event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPFileTransferEventArgs instance containing the event data.
        private void ftpConnection_Downloading(object sender, FTPFileTransferEventArgs e)
        {
            m_fileDownloaded = false;
        }

        // Summary:
        //     Handles the LoggedIn event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPLogInEventArgs instance containing the event data.
        private void ftpConnection_LoggedIn(object sender, FTPLogInEventArgs e)
        {
            m_loggedIn = e.HasLoggedIn;
        }

        // Summary:
        //     Handles the LoggingIn event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPLogInEventArgs instance containing the event data.
        private void ftpConnection_LoggingIn(object sender, FTPLogInEventArgs e)
        {
            m_loggedIn = false;
        }

        // Summary:
        //     Handles the Closed event of the FtpConnection control.
        // Parameters:
        //     sender:
        //     The source of the event.
        //
        //     e:
        //     The FTPConnectionEventArgs instance containing the event data.
        private void ftpConnection_Closed(object sender, FTPConnectionEventArgs e)
        {
            // Clearing both flags makes the next checkConnection reconnect and log in again.
            m_connected = false;
            m_loggedIn = false;
        }
        #endregion

        #region idisposable
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        private void Dispose(bool disposing)
        {
            // The lock is released in finally, so an exception cannot leave it held.
            Util.Locking.Lock.getLock(this);
            try
            {
                if (!m_disposed)
                {
                    try
                    {
                        // Errors while disconnecting are ignored, so the object is still marked
                        // disposed.
                        disconnect();
                    }
                    catch (Exception e) { }
                    m_loggedIn = false;
                    m_disposed = true;
                }
            }
            finally
            {
                Util.Locking.Lock.releaseLock(this);
            }
        }

        // This destructor will run only if the Dispose method does not get called.
        // It gives your base class the opportunity to finalize.
        // Do not provide destructors in types derived from this class.
        ~FtpWrapper()      // C# destructor syntax for finalization code.
        {
            // Do not re-create Dispose clean-up code here.
            // Calling Dispose(false) is optimal in terms of
            // readability and maintainability.
            Dispose(false);
        }
        #endregion


        /// <summary>
        /// These listing calls skip checkConnection and resetLastError, so the wrapper must already
        /// be connected and logged in.
        /// </summary>
        public FTPFile[] getFileDetails()
        {
            return FtpConnection.GetFileInfos();
        }

        public FTPFile[] getFileDetails(string directory)
        {
            return FtpConnection.GetFileInfos(directory);
        }

        public string[] getFileNames()
        {
            return FtpConnection.GetFiles();
        }

        public string[] getFileNames(string directory)
        {
            return FtpConnection.GetFiles(directory);
        }
    }
}
