// Stand-in for edtFTPnet (EnterpriseDT.Net.Ftp: FTPConnection, ExFTPConnection,
// SecureFTPConnection, FTPFile, the event arguments; EnterpriseDT.Util.Debug.LogLevel): only the
// members that Sollavo.Util's FtpWrapper calls, written from that caller. Plain FTP is done for
// real through System.Net.FtpWebRequest (see FtpSite.cs), raising the events the wrapper listens
// to; SFTP is refused with NotSupportedException. The licence settings are only held.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Xml.Linq;
using EnterpriseDT.Util.Debug;
using FtpStandIn;

namespace EnterpriseDT.Util.Debug
{
    public enum LogLevel { All }
}

namespace EnterpriseDT.Net.Ftp
{
    public enum FTPTransferType { ASCII, BINARY }

    public enum FTPConnectMode { PASV, ACTIVE }

    public enum FileTransferProtocol { FTP, SFTP }

    public enum SecureFTPServerValidationType { None }

    public delegate void FTPErrorEventHandler(object sender, FTPErrorEventArgs e);
    public delegate void FTPLogInEventHandler(object sender, FTPLogInEventArgs e);
    public delegate void FTPConnectionEventHandler(object sender, FTPConnectionEventArgs e);
    public delegate void FTPFileTransferEventHandler(object sender, FTPFileTransferEventArgs e);

    public class FTPErrorEventArgs : EventArgs
    {
        public FTPErrorEventArgs(Exception exception) { Exception = exception; }
        public Exception Exception { get; private set; }
        public override string ToString() { return Exception.Message; }
    }

    public class FTPLogInEventArgs : EventArgs
    {
        public FTPLogInEventArgs(bool hasLoggedIn) { HasLoggedIn = hasLoggedIn; }
        public bool HasLoggedIn { get; private set; }
    }

    public class FTPConnectionEventArgs : EventArgs
    {
        public FTPConnectionEventArgs(bool isConnected) { IsConnected = isConnected; }
        public bool IsConnected { get; private set; }
    }

    public class FTPFileTransferEventArgs : EventArgs
    {
        public FTPFileTransferEventArgs(string localPath, string remoteFile) { LocalPath = localPath; RemoteFile = remoteFile; }
        public string LocalPath { get; private set; }
        public string RemoteFile { get; private set; }
    }

    /// <summary>The last reply the server gave to a login.</summary>
    public class FTPReply
    {
        public FTPReply(string replyCode) { ReplyCode = replyCode; }
        public string ReplyCode { get; private set; }
    }

    public class FTPFile
    {
        public string Name { get; internal set; }
        public long Size { get; internal set; }
        public DateTime LastModified { get; internal set; }
    }

    public class FTPConnection
    {
        readonly FtpSite m_site = new FtpSite { Binary = false };

        /// <summary>When set, every connection appends what it does to this file.</summary>
        public static string LogFile { get; set; }
        public static LogLevel LogLevel { get; set; }

        public event FTPErrorEventHandler Error;
        public event FTPLogInEventHandler LoggingIn;
        public event FTPLogInEventHandler LoggedIn;
        public event FTPConnectionEventHandler Connecting;
        public event FTPConnectionEventHandler Connected;
        public event FTPConnectionEventHandler Closed;
        public event FTPFileTransferEventHandler Uploading;
        public event FTPFileTransferEventHandler Uploaded;
        public event FTPFileTransferEventHandler Downloading;
        public event FTPFileTransferEventHandler Downloaded;

        public string Version { get { return GetType().Assembly.GetName().Version.ToString(); } }
        public string ServerAddress { get { return m_site.Host; } set { m_site.Host = value; } }
        public int ServerPort { get { return m_site.Port; } set { m_site.Port = value; } }
        public string UserName { get { return m_site.UserName; } set { m_site.UserName = value; } }
        public string Password { get { return m_site.Password; } set { m_site.Password = value; } }
        /// <summary>Milliseconds.</summary>
        public int Timeout { get { return m_site.Timeout; } set { m_site.Timeout = value; } }
        public string ServerDirectory { get { return m_site.Directory; } set { m_site.Directory = string.IsNullOrEmpty(value) ? "/" : m_site.Resolve(value); } }
        public FTPTransferType TransferType
        {
            get { return m_site.Binary ? FTPTransferType.BINARY : FTPTransferType.ASCII; }
            set { m_site.Binary = value == FTPTransferType.BINARY; }
        }
        public FTPConnectMode ConnectMode
        {
            get { return m_site.Passive ? FTPConnectMode.PASV : FTPConnectMode.ACTIVE; }
            set { m_site.Passive = value == FTPConnectMode.PASV; }
        }
        public bool AutoLogin { get; set; }
        public bool IsConnected { get; private set; }
        public FTPReply LastValidReply { get; private set; }
        public string LicenseOwner { get; set; }
        public string LicenseKey { get; set; }
        public bool KeepAliveIdle { get; set; }
        public bool KeepAliveTransfer { get; set; }
        public int KeepAlivePeriodSecs { get; set; }
        public int TransferBufferSize { get; set; }
        public long TransferNotifyInterval { get; set; }
        public bool DetectTransferMode { get; set; }
        public string LocalDirectory { get; set; }

        /// <summary>
        /// Reads settings from an XML file whose root holds one element per property, e.g.
        /// &lt;ServerAddress&gt;127.0.0.1&lt;/ServerAddress&gt; or &lt;TransferType&gt;BINARY&lt;/TransferType&gt;.
        /// </summary>
        public void Load(string fileName)
        {
            foreach (XElement setting in XDocument.Load(fileName).Root.Elements())
            {
                PropertyInfo property = GetType().GetProperty(setting.Name.LocalName);
                if (property == null || !property.CanWrite || property.GetSetMethod() == null)
                    throw new InvalidDataException("Unknown setting " + setting.Name.LocalName + " in " + fileName);
                property.SetValue(this, property.PropertyType.IsEnum
                    ? Enum.Parse(property.PropertyType, setting.Value, true)
                    : Convert.ChangeType(setting.Value, property.PropertyType));
            }
        }

        /// <summary>Reaches the server and reads its greeting; logs in too when AutoLogin is set.</summary>
        public virtual void Connect()
        {
            Connecting?.Invoke(this, new FTPConnectionEventArgs(false));
            Do("connect to " + ServerAddress + ":" + ServerPort, () => m_site.CheckServer());
            IsConnected = true;
            Connected?.Invoke(this, new FTPConnectionEventArgs(true));
            if (AutoLogin)
                Login();
        }

        public void Login()
        {
            LoggingIn?.Invoke(this, new FTPLogInEventArgs(false));
            try
            {
                LogIn();
            }
            finally
            {
                LoggedIn?.Invoke(this, new FTPLogInEventArgs(LastValidReply != null && LastValidReply.ReplyCode == "230"));
            }
        }

        public void SendUserName(string userName)
        {
            UserName = userName;
            // Nothing is sent to the server here: this stub sets the reply 331 without asking,
            // while the library sends the USER command and keeps the reply the server gives.
            LastValidReply = new FTPReply("331");
        }

        /// <summary>Logs in with the name sent before; a refusal is told by LastValidReply only.</summary>
        public void SendPassword(string password)
        {
            Password = password;
            try
            {
                LogIn();
            }
            catch (WebException e) when (FtpSite.ReplyCode(e) != "") { }
        }

        void LogIn()
        {
            try
            {
                Do("log in as " + UserName, () => m_site.Login());
                LastValidReply = new FTPReply("230");
            }
            catch (WebException e)
            {
                LastValidReply = new FTPReply(FtpSite.ReplyCode(e));
                throw;
            }
        }

        public bool ChangeWorkingDirectory(string directory)
        {
            string path = m_site.Resolve(directory);
            try
            {
                Do("change folder to " + path, () => m_site.List(path));
            }
            catch (WebException)
            {
                return false;
            }
            m_site.Directory = path;
            return true;
        }

        public FTPFile[] GetFileInfos()
        {
            return GetFileInfos(".");
        }

        public FTPFile[] GetFileInfos(string directory)
        {
            FTPFile[] files = null;
            Do("list " + directory, () => files = m_site.List(directory)
                .Select(entry => new FTPFile { Name = entry.Name, Size = entry.Size, LastModified = entry.Modified }).ToArray());
            return files;
        }

        public string[] GetFiles()
        {
            return GetFiles(".");
        }

        public string[] GetFiles(string directory)
        {
            return GetFileInfos(directory).Select(file => file.Name).ToArray();
        }

        public long GetSize(string fileName)
        {
            long size = 0;
            Do("size of " + fileName, () => size = m_site.Size(fileName));
            return size;
        }

        public bool Exists(string fileName)
        {
            bool exists = false;
            Do("look for " + fileName, () => exists = m_site.Exists(fileName));
            return exists;
        }

        public bool DeleteFile(string fileName)
        {
            try
            {
                Do("delete " + fileName, () => m_site.Delete(fileName));
                return true;
            }
            catch (WebException)
            {
                return false;
            }
        }

        public void UploadFile(string localPath, string remoteFile)
        {
            var args = new FTPFileTransferEventArgs(localPath, remoteFile);
            Uploading?.Invoke(this, args);
            Do("upload " + localPath + " to " + remoteFile, () => m_site.Upload(localPath, remoteFile));
            Uploaded?.Invoke(this, args);
        }

        public void DownloadFile(string localPath, string remoteFile)
        {
            var args = new FTPFileTransferEventArgs(localPath, remoteFile);
            Downloading?.Invoke(this, args);
            Do("download " + remoteFile + " to " + localPath, () => m_site.Download(remoteFile, localPath));
            Downloaded?.Invoke(this, args);
        }

        public void Close()
        {
            // This stub sends nothing to the server and only marks the connection closed, whereas
            // the library sends QUIT and closes its control connection.
            IsConnected = false;
            Log("closed");
            Closed?.Invoke(this, new FTPConnectionEventArgs(false));
        }

        /// <summary>Runs one piece of FTP work: logs it, and on failure raises Error and throws on.</summary>
        void Do(string what, Action work)
        {
            Log(what);
            try
            {
                work();
            }
            catch (Exception e)
            {
                Log("failed: " + e.Message);
                Error?.Invoke(this, new FTPErrorEventArgs(e));
                throw;
            }
        }

        static void Log(string line)
        {
            if (!string.IsNullOrEmpty(LogFile))
                File.AppendAllText(LogFile, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " + line + Environment.NewLine);
        }
    }

    public class ExFTPConnection : FTPConnection
    {
    }

    public class SecureFTPConnection : ExFTPConnection
    {
        public FileTransferProtocol Protocol { get; set; }
        public SecureFTPServerValidationType ServerValidation { get; set; }

        public override void Connect()
        {
            // This stub refuses SFTP, unlike the library's SecureFTPConnection, which connects
            // over SFTP.
            if (Protocol == FileTransferProtocol.SFTP)
                throw new NotSupportedException("SFTP is not supported by this stand-in; only plain FTP is.");
            base.Connect();
        }
    }
}
