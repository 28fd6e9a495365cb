/*
 * Holds one fixed set of FTP connection settings and exposes them through read-only properties.
 * Three constructors chain downward. The shortest one fills in port 21. The middle one passes
 * empty strings for fileTransferProtocol and serverValidation, and the longest assigns every
 * field. Because it is a struct, default(FtpWrapperConnection) skips all three, leaving strings
 * null, numbers zero and flags false instead of port 21 and empty strings.
 */
namespace Sollavo.Util.FTP.Wrapper
{
	/// <summary>
	/// The FtpWrapperConnection struct contains a collection
	/// of variables that can be seen by the <see cref="FtpWrapper"/> class,
	/// and can be used to set connection information in the <see cref="FtpWrapper.Init"/> 
	/// method.  
	/// </summary>
	/// <remarks>
	/// You should read the FTP wrapper DLL documentation for a complete
	/// explanation of the variables defined in this class.
	/// </remarks>
	/// <example>
	/// FtpWrapperConnection connectionDetails = 
	///         new FtpWrapperConnection(
	///             "ftp.example",
	///             "Host1",
	///             "hostpassword",
	///             5000,
	///             "/",
	///             3,
	///             "SOLLAVO",
	///             "enter license key here, could be empty string",
	///             false,
	///             30,
	///             false,
	///             4096,
	///             "",
	///             "");
	/// 
	/// FtpWrapper wrapper = new FtpWrapper();
	/// if (wrapper.Init(connectionDetails))
	/// {
	///     if (wrapper.Connect())
	///     {
    ///         wrapper.Login();
	///     }
	/// }
	/// </example>
	public struct FtpWrapperConnection
	{
		/// <summary>
		/// Used only by the shortest constructor; the other two take the port from the caller.
		/// </summary>
		private const int DEFAULT_SERVER_PORT = 21;

		private string m_serverAddress;
		private int m_serverPort;
		private string m_userName;
		private string m_password;
		private int m_timeout;
		private string m_workingDirectory;
		private int m_maxAttempts;
		private int m_reconnectDelayMilliseconds;
		private string m_licenseOwner;
		private string m_licenseKey;
		private bool m_keepAliveIdle;
		private bool m_keepAliveTransfer;
		private int m_transferBufferSize;
		private string m_logFile;
		private string m_fileTransferProtocol;
		private string m_serverValidation;

		/// <summary>
		/// Takes no port and forwards DEFAULT_SERVER_PORT, so its arguments shift by one place
		/// compared with the longer overloads.
		/// </summary>
		public FtpWrapperConnection(
			string serverAddress,
			string userName,
			string password,
			int timeout,
			string workingDirectory,
			int maxAttempts,
			string licenseOwner,
			string licenseKey,
			bool keepAliveIdle,
			int reconnectDelayMilliseconds,
			bool keepAliveTransfer,
			int transferBufferSize,
			string logFile ) : 
				this(serverAddress, DEFAULT_SERVER_PORT, userName,
					password, timeout, workingDirectory, 
					maxAttempts, licenseOwner, licenseKey, 
					keepAliveIdle, reconnectDelayMilliseconds, 
					keepAliveTransfer, transferBufferSize, logFile )
		{
		}

		/// <summary>
		/// Leaves the last two settings as empty strings, not null.
		/// </summary>
		public FtpWrapperConnection(
			string serverAddress,
			int serverPort,
			string userName,
			string password,
			int timeout,
			string workingDirectory,
			int maxAttempts,
			string licenseOwner,
			string licenseKey,
			bool keepAliveIdle,
			int reconnectDelayMilliseconds,
			bool keepAliveTransfer,
			int transferBufferSize,
			string logFile ) :
				this(serverAddress, serverPort, userName,
					password, timeout, workingDirectory, 
					maxAttempts, licenseOwner, licenseKey, 
					keepAliveIdle, reconnectDelayMilliseconds, 
					keepAliveTransfer, transferBufferSize, logFile, 
					"", "" )
		{
		}

		/// <summary>
		/// The only constructor that sets fields; the other two reach it through this(...).
		/// </summary>
		public FtpWrapperConnection(
			string serverAddress,
			int serverPort,
			string userName,
			string password,
			int timeout,
			string workingDirectory,
			int maxAttempts,
			string licenseOwner,
			string licenseKey,
			bool keepAliveIdle,
			int reconnectDelayMilliseconds,
			bool keepAliveTransfer,
			int transferBufferSize,
			string logFile,
			string fileTransferProtocol,
			string serverValidation )
		{
			m_serverAddress = serverAddress;
			m_serverPort = serverPort;
			m_userName = userName;
			m_password = password;
			m_timeout = timeout;
			m_workingDirectory = workingDirectory;
			m_maxAttempts = maxAttempts;
			m_licenseOwner = licenseOwner;
			m_licenseKey = licenseKey;
			m_keepAliveIdle = keepAliveIdle;
			m_reconnectDelayMilliseconds = reconnectDelayMilliseconds;
			m_keepAliveTransfer = keepAliveTransfer;
			m_transferBufferSize = transferBufferSize;
			m_logFile = logFile;
			m_fileTransferProtocol = fileTransferProtocol;
			m_serverValidation = serverValidation;
		}

		/// <summary>
		/// No setters exist, so settings cannot change after construction. Copies of the struct
		/// carry the same values.
		/// </summary>
		public string ServerAddress
		{
			get
			{
				return m_serverAddress;
			}
		}

		public int ServerPort
		{
			get
			{
				return m_serverPort;
			}
		}

		public string UserName
		{
			get
			{
				return m_userName;
			}
		}

		public string Password
		{
			get
			{
				return m_password;
			}
		}

		public int Timeout
		{
			get
			{
				return m_timeout;
			}
		}

		public string WorkingDirectory
		{
			get
			{
				return m_workingDirectory;
			}
		}

		public int MaxAttempts
		{
			get
			{
				return m_maxAttempts;
			}
		}

		public int ReconnectDelayMilliseconds
		{
			get
			{
                return m_reconnectDelayMilliseconds;
			}
		}

        public string LicenseOwner
        {
            get
            {
                return m_licenseOwner;
            }
        }

        public string LicenseKey
        {
            get
            {
                return m_licenseKey;
            }
        }

        /// <summary>
        /// Returns m_keepAliveIdle, set from the keepAliveIdle constructor argument.
        /// </summary>
        public bool KeepAliveWhileIdle
        {
            get
            {
                return m_keepAliveIdle;
            }
        }

        public bool KeepAliveTransfer
        {
            get
            {
                return m_keepAliveTransfer;
            }
        }

        public int TransferBufferSize
        {
            get
            {
                return m_transferBufferSize;
            }
        }

        public string LogFile
        {
            get
            {
                return m_logFile;
            }
        }

        public string FileTransferProtocol
        {
            get
            {
                return m_fileTransferProtocol;
            }
        }

        public string ServerValidation
        {
            get
            {
                return m_serverValidation;
            }
        }
    }
}
