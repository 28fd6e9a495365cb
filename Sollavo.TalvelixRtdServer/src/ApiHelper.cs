/*
 * Wraps the web-service API client for the real-time data server, holding connection, login and
 * version state and copying the login and connection flags into a shared data object. The
 * constructor builds the client, its SOAP header and the proxy helper, and loads any remembered
 * credentials. start then reads the configs, sets up logging, creates fresh shared data and checks
 * the server version; when allowed, it logs in and runs a heartbeat. Data requests first confirm
 * the connection through repeated heartbeats, and each heartbeat also reads the server status
 * header to warn of, or detect, a scheduled shutdown. Credentials come from the registry, a dialog
 * or, in integration mode, an external login factory, whose change events can force a logout or a
 * fresh login.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Net.NetworkInformation;
using System.Threading;
using System.Web.Services.Protocols;
using System.Windows.Forms;
using Caldera.ShellHandler;
using NSpring.Logging;
using Sollavo.TalvelixApiClient;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.Exceptions;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixClientCommon.Forms;
using Sollavo.TalvelixComAddin;
using Level = NSpring.Logging.Level;
using ProxyType = Sollavo.TalvelixClientCommon.ProxyHelper.ApiWebServiceProxyType;
using SuppressableMessages = Sollavo.TalvelixClientCommon.DataModel.MessageHelper.SuppressableMessages;



namespace Sollavo.TalvelixRtdServer
{
	/// <summary>
	/// This class is a wrapper for the API
	/// </summary>
	public class ApiHelper : IProxyHelper
	{
		#region Private Definitions

		private const string LOG_APP_NAME = "RtdServer";
		private const string CLIENT_TYPE_NONE = "None";
		private const string BUILD_VERSION_UNKNOWN = "Unknown";
		/// <summary>
		/// Appended after the server status text when an offline message is shown during scheduled
		/// downtime.
		/// </summary>
		private const string OFFLINE_SAVE_WARNING_MESSAGE = "Any changes made whilst offline " +
														"may be lost. You will be notified once the connection has been re-established.";
		#endregion Private Definitions

		#region Member Variables

		/// <summary>
		/// Static, so every instance shares it. It is cleared once the admin-rights message has
		/// been shown, or when that message was shown in the last seven days, and no shown code
		/// sets it back to true, so the message appears at most once per process.
		/// </summary>
		private static bool m_isShowMessage = true;

		private ApiClient m_client;
		private ProxyHelper m_proxyHelper;
		private RegistryHelper m_registryHelper = new RegistryHelper();
		private RtdLoginFactory m_loginFactory;
		private RtdLogging m_logging;
		private bool m_rtdConfigInitialised;
		private bool m_fieldConfigInitialised;
		private bool m_hasCredentials;
		private bool m_isLoggedIn;
		private bool m_isEmulated;
		private bool m_serverConnected;
		/// <summary>
		/// Set during stop so that the IsLoggedIn and ServerConnected setters leave the shared data
		/// alone and heartBeat skips the server call.
		/// </summary>
		private bool m_stopping;
		/// <summary>
		/// Only logout sets this and start clears it; loginFactory_Changed starts a new login only
		/// while it is set.
		/// </summary>
		private bool m_isReconnected;
		/// <summary>
		/// Starts true so heartbeats run before checkVersion. handleVersionChange clears it for an
		/// incompatible server, and checkVersion sets it true again before each comparison.
		/// </summary>
		private bool m_versionValid = true;
		private string m_proxyUser;
		private string m_proxyPassword;
		private string m_proxyDomain;
		private string m_userName = String.Empty;
		private string m_passwordHash = String.Empty;
		private string m_userEmail = String.Empty;
		private DateTime? m_sessionStartTime;
		private SharedData m_sharedData;
		/// <summary>
		/// MinValue lets the first limit warning pass the elapsed-time check.
		/// </summary>
		private DateTime m_lastLimitWarning = DateTime.MinValue;
		/// <summary>
		/// Minute count of the last shutdown warning shown, so the same trigger is not repeated; it
		/// is reset to 0 once the server is no longer stopping.
		/// </summary>
		private int m_lastShownShutdownMessageMinutes;
		/// <summary>
		/// Set when the status header reports stopping or stopped. It changes the offline message
		/// text, and showOnlineMessage clears it.
		/// </summary>
		private bool m_scheduledDowntime;
		private string m_scheduledDowntimeMessage = String.Empty;

		#endregion Member Variables


		#region Constructors

		public ApiHelper()
		{
			// this needs to be initialised prior to the configs being read
			Preferences.initConfig(null);

			// Timeout precedence: if either the local config or the preferences give a positive
			// value, a positive preferences value wins, otherwise the local config value is used.
			// Otherwise the shared RtdConfig value applies. For example, local 30 and preferences
			// 0 gives 30; local 0 and preferences -1 falls through to RtdConfig.
			int timeout = RtdLocalConfig.Instance.QueryTimeout > 0 || Preferences.getInstance().QueryTimeout > 0 ? 
				Preferences.getInstance().QueryTimeout > 0 ? Preferences.getInstance().QueryTimeout : RtdLocalConfig.Instance.QueryTimeout
				: RtdConfig.Instance.QueryTimeout;

			m_client = new ApiClient(RtdLocalConfig.Instance.ApiUrl, timeout);
			ApiSoapHeader ApiHeader = new ApiSoapHeader(); 
			ApiHeader.ClientApplicationId = RtdLocalConfig.Instance.ClientApplicationId;
			ApiHeader.ApiVersion = RtdLocalConfig.Instance.ApiVersion;

			ApiHeader.ClientBuildVersion = getClientBuildVersion();
			
			// Currency comes from preferences when they exist and give a non-empty code; otherwise
			// the local config code is used. checkVersion logs the same choice.
			ApiHeader.ClientCurrencyISO = Preferences.getInstance() == null ? RtdLocalConfig.Instance.ClientCurrencyISO
					: string.IsNullOrEmpty(Preferences.getInstance().ClientCurrencyISO) ? RtdLocalConfig.Instance.ClientCurrencyISO : Preferences.getInstance().ClientCurrencyISO;

			m_client.ApiHeader = ApiHeader;

			// Credentials remembered earlier are read from the registry; a non-empty user name
			// lets checkCredentials skip the prompt and the login factory.
			m_userName = m_registryHelper.UserName;
			m_passwordHash = m_registryHelper.PasswordHash;

			// testGetApiVersion is handed to the proxy helper as the probe it runs against a URL,
			// and the helper's two log events are routed into this class's logger.
			m_proxyHelper = new ProxyHelper(testGetApiVersion, RtdLocalConfig.Instance);
			m_proxyHelper.LogError += proxyHelper_LogError;
			m_proxyHelper.LogMessage += proxyHelper_LogMessage;

			// The login factory is created only in integration mode, and each member that uses it
			// checks that mode first. A failure here is logged and leaves the factory null.
			if (RtdLocalConfig.Instance.IsIntegrationMode)
			{
				try
				{
					m_loginFactory = new RtdLoginFactory();
					m_loginFactory.Changed += loginFactory_Changed;
					// Logger is created lazily at this point, from whatever RtdConfig holds before
					// start reads the configs.
					RtdLogging.LogMessage(Logger,
						String.Format("Starting Rtd in GARRALIN CaldeRa Integration mode"));
				}
				catch (Exception ex)
				{
					RtdLogging.LogError(Logger, ex);
				}
			}

			NetworkChange.NetworkAvailabilityChanged += NetworkChange_NetworkAvailabilityChanged;
			
		}

		/// <summary>
		/// True only in integration mode once the factory holds login details; the &amp;&amp; keeps
		/// the factory untouched outside that mode.
		/// </summary>
		private bool LoggedInToGARRALINCaldera
		{
			get
			{
				return RtdLocalConfig.Instance.IsIntegrationMode && m_loginFactory.LastKnownLoginDetails != null;
			}
		}

		/// <summary>
		/// When the network comes back, the heartbeat runs again so ServerConnected is set from a
		/// real call. When the network is lost, the server is marked disconnected without
		/// contacting it.
		/// </summary>
		private void NetworkChange_NetworkAvailabilityChanged(object sender, NetworkAvailabilityEventArgs e)
		{
			if (e.IsAvailable)
			{
				checkServerConnectionHealth();
			}
			else
			{
				ServerConnected = false;
			}
		}

		void proxyHelper_LogMessage(Level logLevel, string message)
		{
			RtdLogging.LogMessage(Logger, logLevel, message);
		}

		private void proxyHelper_LogError(Exception ex)
		{
			RtdLogging.LogError(Logger, ex);
		}
		#endregion Constructors

		#region Event Handlers

		/// <summary>
		/// When already logged in, or when the details are cleared, a null or different user name
		/// logs out and forgets the in-memory credentials, so the next login asks the factory
		/// again; the same user changes nothing. When not logged in and details arrive, a new login
		/// runs only if IsReconnected is set, which only logout does. The old shared file is
		/// housekept and fresh shared data created first, so the new session starts clean.
		/// </summary>
		private void loginFactory_Changed(object sender, ChangedEventArgs e)
		{
			if (IsLoggedIn || e.LoginDetails == null)
			{
				if (e.LoginDetails == null || e.LoginDetails.UserName != m_userName)
				{
					logout();
					m_userName = String.Empty;
					m_passwordHash = String.Empty;
				}
			}
			else
			{
				if (RtdLocalConfig.Instance.IsIntegrationMode)
				{
					if (IsReconnected)
					{
						SharedData.HouseKeep();
						m_sharedData = new SharedData();
						login();
					}
				}
			}
		}
		#endregion Event Handlers

		#region Public Methods

		/// <summary>
		/// Order matters here. Configs must be read before logging, which reads RtdConfig. Shared
		/// data must exist before login writes to it, and the version must be valid before login
		/// runs. Any exception, including the connection exception thrown by initialiseConfigs, is
		/// logged and ends start early, leaving the helper not logged in.
		/// </summary>
		public void start()
		{
			try
			{
				// In integration mode the external login is triggered first, parented to the host
				// window of this process.
				if (RtdLocalConfig.Instance.IsIntegrationMode)
				{
					IntPtr xlWindowHandle = findXLWindowHandle();
					m_loginFactory.Login(CalderaApplication.Excel, xlWindowHandle);
				}

				initialiseConfigs();
				// Logging follows the RtdConfig just read.
				initialiseLogging();
				// Cleared so that login-factory change events start no second login until a logout
				// has happened.
				IsReconnected = false; 
				
				// Old shared data is housekept before a new instance is made; from here on the
				// IsLoggedIn and ServerConnected setters write into this new instance.
				SharedData.HouseKeep();
				m_sharedData = new SharedData();

				if (Logger != null)
				{
					Logger.RefreshLoggers();
				}

				logConfigs();

				checkVersion();

				if (m_versionValid)
				{
					// Outside integration mode login always runs, and it may prompt; in
					// integration mode it runs only when the factory already holds login details.
					if (!RtdLocalConfig.Instance.IsIntegrationMode || LoggedInToGARRALINCaldera)
					{
						bool successfulLogin = login();
						if (successfulLogin)
						{
							checkServerConnectionHealth();
						}
					}
				}
			}
			catch (Exception ex)
			{
				RtdLogging.LogError(Logger, ex);
			}
		}

		public void stop()
		{
			m_stopping = true;
			try
			{
				// The shared file is removed before logout, and m_stopping keeps logout's
				// IsLoggedIn change out of the shared data.
				SharedData.DeleteFile();

				logout();

				Logger.Close();
			}
			finally
			{
				// Reset in finally, so the flag is cleared even if logout or closing the logger
				// throws.
				m_stopping = false;
			}
		}

		/// <summary>
		/// Any exception from the heartbeat marks the server disconnected, including the connection
		/// exception raised for a STOPPED server status; success marks it connected. Nothing is
		/// rethrown.
		/// </summary>
		public void checkServerConnectionHealth()
		{
			try
			{
				heartBeat();
				ServerConnected = true;
			}
			catch(Exception)
			{
				ServerConnected = false;
			}
		}

		/// <summary>
		/// validate checks the password against the server and returns the hash that loginHashed
		/// uses later. The registry copy is written when rememberMe is set and cleared otherwise,
		/// so an earlier remembered login is forgotten. An authentication failure returns false in
		/// integration mode and propagates in other modes. Any other failure is shown and returns
		/// false.
		/// </summary>
		public bool updateCredentials(string username, string password, bool rememberMe)
		{
			try
			{
				string passwordHash = m_client.validate(username, password);
				m_userName = username;
				m_passwordHash = passwordHash;

				if (rememberMe)
				{
					m_registryHelper.UserName = username;
					m_registryHelper.PasswordHash = passwordHash;
				}
				else
				{
					m_registryHelper.UserName = String.Empty;
					m_registryHelper.PasswordHash = String.Empty;
				}
				m_hasCredentials = true;

				return true;
			}
			catch (AuthenticationException)
			{
				if (RtdLocalConfig.Instance.IsIntegrationMode)
				{
					m_hasCredentials = false;
					return false;
				}
				throw;
			}
			catch (Exception ex)
			{
				raiseError(ex);
				m_hasCredentials = false;
				return false;
			}
		}

		/// <summary>
		/// Each request first confirms the connection with checkApiConnection. A limit-exceeded
		/// error returns null after a throttled warning, and other unexpected errors are shown and
		/// also give null. Connection, permission and version errors update state and are rethrown
		/// so the caller can pause.
		/// </summary>
		public Query getData(Query query)
		{
			Query result = null;
			try
			{
				checkApiConnection();
				result = m_client.getData(query);
			}
			catch (LimitExceededException lee)
			{
				reportLimitsExceeded(lee);
			}
			catch (ApiConnectionException)
			{
				ServerConnected = false;
				throw;
			}
			catch (NoApiPermissionException)
			{
				IsLoggedIn = false;
				throw;
			}
			catch (IncompatibleVersionException)
			{
				handleVersionChange(ServerVersion, RtdLocalConfig.Instance.ApiVersion);
				ServerConnected = false;
				// this rethrow is to move out of current execution flow so the data provider is paused.
				// if the version is changed, the resumption of the data flow will be handled in version change
				throw;
			}
			catch (Exception ex)
			{
				raiseError(ex);
			}
			return result;
		}

		/// <summary>
		/// Probe given to ProxyHelper. data is expected to be the URL as a string, and anything
		/// else is ignored. Unless the helper uses the network proxy type, its proxy is first
		/// copied onto the client so the version call goes through it. Exceptions from the call
		/// reach the caller.
		/// </summary>
		void testGetApiVersion(Object data)
		{
			string url = data as String;
			if (!string.IsNullOrEmpty(url))
			{
				if (m_proxyHelper.CurrentProxyType != ProxyType.NETWORK)
				{
					m_client.Proxy = m_proxyHelper.Proxy;
				}
				var apiVerson = m_client.getApiVersion();
				RtdLogging.LogMessage(Logger, String.Format("testGetApiVersion - API Version {0}:{1}", apiVerson.MajorVersion, apiVerson.MinorVersion));
			}
		}

		/// <summary>
		/// ToString(3) gives major.minor.build, for example 2.5.1; any failure yields the unknown
		/// text instead of throwing.
		/// </summary>
		public string getClientBuildVersion()
		{
			try
			{
				return ClientInfo.Version.ToString(3);
			}
			catch
			{
				return BUILD_VERSION_UNKNOWN;
			}
		}

		public bool getClientHasPermission(string category)
		{
			return m_client.getHasPermission(category);
		}

		/// <summary>
		/// The list is copied to an array for the service call, and the returned array is wrapped
		/// in a new list.
		/// </summary>
		public List<string> getPermissionedCategories(List<string> categories)
		{
			return new List<string>(m_client.getPermissionedCategories(categories.ToArray()));
		}

		public string emulateUserAccount(string authenticatedUsername, string emulatedUsername, bool refresh)
		{
			return m_client.emulateUserAccount(authenticatedUsername, emulatedUsername, refresh);
		}

		private bool canEmulateFromLocation()
		{
			return m_client.canEmulateFromCurrentLocation();
		}

		public List<string> getEmulatedUsernames()
		{
			return m_client.getEmulatedUsernames();
		}

		/// <summary>
		/// A failed call is only logged. A null, empty or failed result becomes the None client
		/// type.
		/// </summary>
		public string getClientType()
		{
			string result = null;
			try
			{
				result = m_client.getClientType();
			}
			catch (Exception ex)
			{
				RtdLogging.LogError(Logger, ex);
			}
			if (string.IsNullOrEmpty(result))
			{
				return CLIENT_TYPE_NONE;
			}
			return result;
		}

		public bool ClientDataVisibility
		{
			get
			{
				return m_client.getClientDataVisibility();
			}
		}

		public DataUpdateInfoList getDataUpdateInfo(DataUpdateQuery updateQuery)
		{
			DataUpdateInfoList result = null;
			try
			{
				checkApiConnection();
				result = m_client.getDataUpdateDatesFromQuery(updateQuery);
			}
			catch (ApiConnectionException)
			{
				ServerConnected = false;
                throw;
			}
			catch (IncompatibleVersionException)
			{
				handleVersionChange(ServerVersion, RtdLocalConfig.Instance.ApiVersion);
				ServerConnected = false;
				// this rethrow is to move out of current execution flow so the data provider is paused.
				// if the version is changed, the resumption of the data flow will be handled in version change
               	throw;
			}
			catch (Exception ex)
			{
				raiseError(ex);
			}
			return result;
		}

		/// <summary>
		/// Yes/No dialog captioned with the product display name; callers compare the result with
		/// Yes or No.
		/// </summary>
		public System.Windows.Forms.DialogResult askUserQuestion(string message)
		{
			return MessageBox.Show(WindowWrapper.FromCurrentProcess, message, RtdConfig.Instance.ProductDisplayName, MessageBoxButtons.YesNo);
		}

		/// <summary>
		/// IsReconnected is set even when not logged in, which lets a later login-factory change
		/// start a fresh login. IsLoggedIn is cleared before the server call, so local state shows
		/// logged out even if the call fails. In that case the error is shown and the session start
		/// time keeps its value. Only an explicit logout in integration mode resets the factory's
		/// login state.
		/// </summary>
		public void logout(bool isExplicit = false)
		{
			IsReconnected = true;
			if (m_isLoggedIn)
			{
				IsLoggedIn = false;

				try
				{
					m_client.logout();
					if (RtdLocalConfig.Instance.IsIntegrationMode & isExplicit)
					{
						m_loginFactory.ResetLoginState();
					}
					m_sessionStartTime = null;
				}
				catch (Exception ex)
				{
					raiseError(ex);
				}
			}
		}

		/// <summary>
		/// Every message is logged. A box appears outside integration mode, or inside it only when
		/// forced.
		/// </summary>
		public void showMessage(string message, bool isForced = false)
		{
			RtdLogging.LogMessage(Logger, message);
			if (!RtdLocalConfig.Instance.IsIntegrationMode | isForced)
			{
				MessageBox.Show(WindowWrapper.FromCurrentProcess, message, RtdConfig.Instance.ProductDisplayName);
			}
		}

		/// <summary>
		/// During scheduled downtime, the caller's text is replaced by the server status message,
		/// with literal escape sequences turned into line breaks, then a blank line and the offline
		/// warning. Nothing is shown in integration mode.
		/// </summary>
		public void showOfflineMessage(string message)
		{

			if (m_scheduledDowntime)
			{
				message = String.Format("{0}{1}{2}{3}", ReplaceCharsWithNewLines(m_client.ApiHeader.StatusMessage),Environment.NewLine, Environment.NewLine, OFFLINE_SAVE_WARNING_MESSAGE);
			}

			if (!RtdLocalConfig.Instance.IsIntegrationMode)
			{
				showMessage(message);
			}
		}

		/// <summary>
		/// The first online message after downtime clears the downtime flag and shows the
		/// configured shutdown-finished text instead; later ones show the caller's text.
		/// </summary>
		public void showOnlineMessage(string message)
		{
			if (m_scheduledDowntime)
			{
				m_scheduledDowntime = false;
				message = ReplaceCharsWithNewLines(RtdConfig.Instance.ShutdownFinishedMessage);
			}

			if (!RtdLocalConfig.Instance.IsIntegrationMode)
			{
				showMessage(message);
			}
		}

		/// <summary>
		/// Removes the two-character text backslash-r as well as real carriage returns, then turns
		/// the text backslash-n into Environment.NewLine. For example, a\r\nb written with literal
		/// backslashes becomes a, a line break, then b. message must not be null.
		/// </summary>
		public string ReplaceCharsWithNewLines(string message)
		{
			message = message.Replace(@"\r", String.Empty);
			message = message.Replace("\r", String.Empty);
			message = message.Replace(@"\n", Environment.NewLine);
			return message;
		}

		public DialogResult showSuppressableMessage(string message, SuppressableMessages smessage, int timeOut = 0)
		{
			return showSuppressableMessage(message, smessage, SuppressableMessageBoxButtons.OK, timeOut);
		}

		/// <summary>
		/// The box is built in every mode but shown only outside integration mode. In integration
		/// mode the result is None, which callers that compare with Yes treat as a refusal.
		/// </summary>
		public DialogResult showSuppressableMessage(string message, SuppressableMessages smessage, SuppressableMessageBoxButtons buttons, int timeOut = 0)
		{
			RtdLogging.LogMessage(Logger, message);
			var suppressableMessageBox = new SuppressableMessageBox(message, RtdConfig.Instance.ProductDisplayName, smessage, buttons, timeOut);
			if (!RtdLocalConfig.Instance.IsIntegrationMode)
			{
				return suppressableMessageBox.ShowDialog(WindowWrapper.FromCurrentProcess);
			}
			else
			{
				return DialogResult.None;
			}
		}

		

		/// <summary>
		/// Clears both the in-memory and the remembered credentials, so the next checkCredentials
		/// prompts again or asks the login factory.
		/// </summary>
		public void clearCredentials()
		{
			m_userName = string.Empty;
			m_passwordHash = string.Empty;
			m_registryHelper.PasswordHash = String.Empty;
			m_registryHelper.UserName = String.Empty;
		}

		/// <summary>
		/// Logs the full exception but shows only its message, following showMessage's
		/// integration-mode rule.
		/// </summary>
		public void raiseError(Exception ex, bool isForced = false)
		{
			RtdLogging.LogError(Logger, ex);
			showMessage(ex.Message, isForced);
		}

		public SharedData SharedData
		{
			get
			{
				return m_sharedData;
			}
		}

		public ProxyHelper ProxyHelper
		{
			get
			{
				return m_proxyHelper;
			}
		}

		public string LoggedInUserName
		{
			get
			{
				return m_userName;
			}
		}

		/// <summary>
		/// Each read makes a server call; errors are logged and give null.
		/// </summary>
		public string LoggedInUserEmail
		{
			get
			{
				try
				{
					return m_client.getUserEmail();
				}
				catch (Exception ex)
				{
					RtdLogging.LogError(Logger, ex);
				}
				return null;
			}
		}

		public DateTime? SessionStartTime
		{
			get
			{
				return m_sessionStartTime;
			}
		}

		/// <summary>
		/// These dates come from the server on every read, and failures propagate to the caller.
		/// </summary>
		public DateTime? LatestDataDate
		{
			get
			{
				return m_client.getLatestDataDate();
			}
		}

		public DateTime? EarliestDataDate
		{
			get
			{
				return m_client.getEarliestDataDate();
			}
		}
		public DateTime? LatestIntradayDataDate
		{
			get
			{
				return m_client.getLatestIntradayDataDate();
			}
		}
		
		public DateTime? LatestDataPublishDate
		{
			get
			{
				return m_client.getLatestDataPublishDate();
			}
		}

		/// <summary>
		/// The setter copies the value into the shared data under a lock on that instance. It skips
		/// this while stopping and before start has created the shared data.
		/// </summary>
		public bool IsLoggedIn 
		{ 
			get
			{
				return m_isLoggedIn;
			}
			set
			{
				m_isLoggedIn = value;
				if (!m_stopping && m_sharedData!=null)
				{
					lock (m_sharedData)
					{
						m_sharedData.IsLoggedIn = value;
					}
				}
			}
		}

		/// <summary>
		/// Requires RtdConfig to have loaded and the server version to be usable.
		/// </summary>
		public bool IsStarted
		{
			get
			{
				return m_rtdConfigInitialised && m_versionValid;
			}
		}

		public bool IsConnected
		{
			get
			{
				return m_serverConnected && m_isLoggedIn;
			}
		}

		/// <summary>
		/// Copies the value into the shared IsConnected flag, the same way IsLoggedIn does.
		/// </summary>
		public bool ServerConnected 
		{
			get
			{
				return m_serverConnected;
			}
			set
			{
				m_serverConnected = value;
				if (!m_stopping && m_sharedData != null)
				{
					lock (m_sharedData)
					{
						m_sharedData.IsConnected = value;
					}
				}
			}
		}

		public bool IsReconnected
		{
			get
			{
				return m_isReconnected;
			}
			set
			{
				m_isReconnected = value;
			}
		}

		public bool VersionValid
		{
			get
			{
				return m_versionValid;
			}
		}

		/// <summary>
		/// Makes a server call on each read.
		/// </summary>
		public ApiVersion ServerVersion
		{
			get
			{
				return m_client.getApiVersion();
			}
		}

		public System.Net.IWebProxy WebProxy
		{
			get
			{
				return m_client.Proxy;
			}
		}

		public bool HttpCompressionEnabled
		{
			get
			{
				var result = false;

                if (RtdLocalConfig.Instance.IsIntegrationMode)
				{
					// In integration mode LastKnownLoginDetails is null until the external login
					// succeeds, and compression is then off. Compression needs both the per-user
					// setting and the shared config switch.
					result = m_loginFactory.LastKnownLoginDetails != null &&
						m_loginFactory.LastKnownLoginDetails.HttpCompressionEnabled.GetValueOrDefault();
				}
				else
				{
					// Outside integration mode, the local config setting takes the place of the
					// per-user setting.
					result = RtdLocalConfig.Instance.EnableHttpCompression;
				}

				return result && RtdConfig.Instance.EnableHttpCompression;
			}
		}

		public string ProxyUser
		{
			get
			{
				return m_proxyUser;
			}
		}

		public string ProxyDomain
		{
			get
			{
				return m_proxyDomain;
			}
		}

		/// <summary>
		/// Logs in with the stored hash. An ApiException carrying the connection error code is
		/// rethrown as ApiConnectionException, so the connection handlers in login and the data
		/// methods catch it; other API errors pass through unchanged. Login state and session start
		/// time change only after a successful call.
		/// </summary>
		public void clientLogin()
		{
			try
			{
				m_client.loginHashed(m_userName, m_passwordHash);
			}
			catch (ApiException apiex)
			{
				if (apiex.ExceptionType == ApiErrorCode.ApiConnectionError)
				{
					throw new ApiConnectionException(apiex);
				}
				throw;
			}
			IsLoggedIn = true;
			m_sessionStartTime = DateTime.Now;
		}

		private void checkPermission(string permissionType)
		{
			if (getClientHasPermission(permissionType))
			{
				m_sharedData.setPermission(permissionType, true);
			}
		}

		/// <summary>
		/// Asks the server which of the configured categories, plus an appended empty name, the
		/// user holds, and sets each returned one to true in the shared data. None are set false
		/// here, so only a fresh SharedData clears earlier grants.
		/// </summary>
		private void getPermissions()
		{
			List<string> permissions = RtdConfig.Instance.PermissionCategoryNames;
			permissions.Add( string.Empty );
			var suppliedPermissions = new string[]  {};
			if (permissions.Count > 0)
			{
				suppliedPermissions = m_client.getPermissionedCategories(permissions.ToArray ());
			}
			foreach (string permission in suppliedPermissions)
			{
				m_sharedData.setPermission(permission, true);
			}
		}

		/// <summary>
		/// Runs only outside integration mode. The splash config is fetched with the same
		/// compression and proxy settings as the client. When it asks for a splash screen, the
		/// cookies the client holds for the API URL are copied by name into the definition stored
		/// in shared data.
		/// </summary>
		private void InitSplashScreenDefinition()
		{
			if (!RtdLocalConfig.Instance.IsIntegrationMode)
			{
				var splashScreenConfig = SplashScreenConfig.GetConfig(RtdLocalConfig.Instance.ApiUrl,
					HttpCompressionEnabled, !(ProxyHelper.CurrentProxyType == ProxyType.NETWORK), WebProxy, m_client.CookieContainer);
				if (splashScreenConfig != null && splashScreenConfig.DisplaySplashScreen)
				{
					var cookies = new Dictionary<string, string>();
					var httpResponseCookies = m_client.CookieContainer.GetCookies(new Uri(RtdLocalConfig.Instance.ApiUrl));
					for (int i = 0; i < httpResponseCookies.Count; i++)
					{
						cookies.Add(httpResponseCookies[i].Name, httpResponseCookies[i].Value);
					}
					m_sharedData.SplashScreenDefinition = new SplashScreenDefinition(splashScreenConfig, cookies);
				}
			}
		}

		/// <summary>
		/// Clears login state, then gets credentials, which may prompt or call the login factory.
		/// It then logs in and fills the shared data with user name, permissions, data visibility,
		/// client type and email, loads field config from the web and sets up the splash screen.
		/// loginOk is set before the field config step, so a later failure is shown but the method
		/// still returns true.
		/// </summary>
		private bool login()
		{
			bool loginOk = false;
			IsLoggedIn = false;
			checkCredentials(false);
			if (m_hasCredentials)
			{
				try
				{
					clientLogin();
					m_sharedData.UserName = m_userName;
					RtdLogging.LogMessage(Logger, Level.Debug, "Authenticated User: " + m_userName);

					getPermissions();
					m_sharedData.HasClientDataVisibility =  ClientDataVisibility;
					RtdLogging.LogMessage(Logger, Level.Debug, "Has Client Data Visibility: " + m_sharedData.HasClientDataVisibility);

					m_sharedData.ClientType = getClientType();
					RtdLogging.LogMessage(Logger, Level.Debug, "Client Type: " + m_sharedData.ClientType);

					m_sharedData.LoggedInUserEmail = LoggedInUserEmail;
					RtdLogging.LogMessage(Logger, Level.Debug, "User Email: " + m_sharedData.LoggedInUserEmail);

					loginOk = true;

					// get config based on the login credentials
					m_fieldConfigInitialised = FieldConfig.initConfigFromWeb(RtdLocalConfig.Instance.ApiUrl,
						RtdConfig.Instance.ProductDisplayName,	HttpCompressionEnabled, !(ProxyHelper.CurrentProxyType == ProxyType.NETWORK), 
						WebProxy,m_client.CookieContainer);

					RtdLogging.LogMessage(Logger, Level.Config, "Field Config Initialised: " + m_fieldConfigInitialised);
					InitSplashScreenDefinition();
				}
				catch (AuthenticationException autx)
				{
					clearCredentials();
					if (RtdLocalConfig.Instance.IsIntegrationMode)
					{
						raiseError(autx, true);
						m_hasCredentials = false;
						m_userName = String.Empty;
						m_passwordHash = String.Empty;
						return false;
					}
					raiseError(autx);
				}
				catch (RestrictedIpAccessException riax)
				{
					clearCredentials();
					if (RtdLocalConfig.Instance.IsIntegrationMode)
					{
						raiseError(riax, true);
						m_hasCredentials = false;
						m_userName = String.Empty;
						m_passwordHash = String.Empty;
						return false;
					}
					raiseError(riax);

				}
				catch (ApiConnectionException)
				{
					ServerConnected = false;
					throw;
				}
				catch (Exception ex)
				{
					raiseError(ex);
				}
				if (loginOk)
				{
					checkServerConnectionHealth();
				}
			}
			return loginOk;
		}

		/// <summary>
		/// Writes the factory's result to the log between marker lines; the password is not among
		/// the fields logged.
		/// </summary>
		private void logLoginDetails(ILoginDetails loginDetails)
		{
			RtdLogging.LogMessage(Logger,"*** LoginFactory Result Begin ***");
			RtdLogging.LogMessage(Logger,"AccountId: " + loginDetails.AccountId);
			RtdLogging.LogMessage(Logger,"Proxy: " + loginDetails.Proxy);
			RtdLogging.LogMessage(Logger,"ProxyDomain: " + loginDetails.ProxyDomain);
			RtdLogging.LogMessage(Logger,"ProxyUserName: " + loginDetails.ProxyUserName);
			RtdLogging.LogMessage(Logger,"Server: " + loginDetails.Server);
			RtdLogging.LogMessage(Logger,"UserName: " + loginDetails.UserName);
			RtdLogging.LogMessage(Logger,"Version: " + loginDetails.Version);
			RtdLogging.LogMessage(Logger,"*** LoginFactory Result End ***");
		}

		/// <summary>
		/// Sets m_hasCredentials and returns whether credentials are available. When a user name is
		/// already held, nothing is checked against the server. Without one, integration mode asks
		/// the login factory, and a null result means no credentials. Other modes show the
		/// Credentials dialog, which receives this helper and loginFailure; any result other than
		/// OK means no credentials.
		/// </summary>
		private bool checkCredentials(bool loginFailure)
		{
			m_isEmulated = false;

			if (String.IsNullOrEmpty(m_userName))
			{
                // This server call is made in every mode, but only the dialog uses the result.
                bool canEmulate = canEmulateFromLocation();

				if (RtdLocalConfig.Instance.IsIntegrationMode)
				{
					IntPtr xlWindowHandle = findXLWindowHandle();
					var loginDetails = m_loginFactory.Login(CalderaApplication.Excel, xlWindowHandle);

					if (loginDetails == null)
					{
						m_hasCredentials = false;
						return false;
					}

					logLoginDetails(loginDetails);

					// An emulated session's user name is the authenticating user followed by the
					// emulated user in square brackets, for example ab[cd]. Here sep is 2 and
					// authUser is ab; the second Substring takes length 6 - 4 = 2 from index 3,
					// giving cd, so the final character is dropped as the closing bracket. A
					// missing bracket, or one at index 0, gives no credentials.
					if (loginDetails.EmulatedSession == true)
					{
						try
						{
							string user, authUser;
							int sep = loginDetails.UserName.IndexOf('[');
							if (sep <= 0)
							{
								m_hasCredentials = false;
								return false;
							}
							authUser = loginDetails.UserName.Substring(0, sep);
							user = loginDetails.UserName.Substring(sep + 1, loginDetails.UserName.Length - (sep + 2));
							if (!RtdLocalConfig.Instance.IsIntegrationMode)
							{
								updateCredentials(authUser, loginDetails.Password, false);
								clientLogin();
								m_client.logout();
							}
							string passwordHash = emulateUserAccount(authUser, user, true);

							updateCredentials(passwordHash, loginDetails.Password, false);
							m_isEmulated = true;
							m_hasCredentials = true;
						}
						catch (EmulationException ex)
						{
							// An emulation failure is forced on screen, the credentials are wiped
							// and the factory's state is reset, so the next attempt starts a new
							// external login.
							raiseError(ex, true);
							m_hasCredentials = false;
							m_userName = string.Empty;
							m_passwordHash = string.Empty;
							m_loginFactory.ResetLoginState();
							return false;
						}
					}
					else
					{
						// m_hasCredentials is set before validation, and updateCredentials may
						// clear it again; its result becomes the return value.
						m_hasCredentials = true;
						return updateCredentials(loginDetails.UserName, loginDetails.Password, false);
					}
				}
				else
				{
					if (new Credentials(this, loginFailure, canEmulate){Text = RtdConfig.Instance.ProductDisplayName}.ShowDialog() != DialogResult.OK)
					{
						m_hasCredentials = false;
						return false;
					}
				}
			}
			else
			{
				m_hasCredentials = true;
			}
			return true;
		}

		/// <summary>
		/// Logs the client and server API versions, the build and the currency, then offers an
		/// upgrade when the client API version is older. If fetching the server version fails, the
		/// error is shown and m_versionValid keeps its previous value.
		/// </summary>
		void checkVersion()
		{
			ApiVersion serverVersion = null;
			try
			{
				serverVersion = ServerVersion;
				ApiVersion clientVersion = RtdLocalConfig.Instance.ApiVersion;

				string clientBuildVersion = getClientBuildVersion();

				RtdLogging.LogMessage(Logger, "Client API Version: " + clientVersion);
				RtdLogging.LogMessage(Logger, "Server API Version: " + serverVersion);
				RtdLogging.LogMessage(Logger, "Client Version: " + clientBuildVersion);

				RtdLogging.LogMessage(Logger, "Client Currency: " + 
					(Preferences.getInstance() == null ? RtdLocalConfig.Instance.ClientCurrencyISO
					: string.IsNullOrEmpty(Preferences.getInstance().ClientCurrencyISO) ? RtdLocalConfig.Instance.ClientCurrencyISO : Preferences.getInstance().ClientCurrencyISO));
				m_versionValid = true;

				if (clientVersion.isOlderThan(serverVersion))
				{
					handleVersionChange(serverVersion, clientVersion);
				}
			}
			catch (Exception ex)
			{
				raiseError(ex);
			}
		}

		/// <summary>
		/// A newer but compatible server gives an optional upgrade prompt, which can be suppressed
		/// and then answered from the stored choice. An incompatible server clears m_versionValid,
		/// which stops heartbeats and marks the helper not started, and asks a plain Yes/No
		/// question. Yes opens the download URL with the system's default handler. Declining a
		/// required upgrade asks for confirmation, and answering No to that also opens the
		/// download.
		/// </summary>
		private void handleVersionChange(ApiVersion serverVersion, ApiVersion clientVersion)
		{
			string message = String.Format("A newer version of the {0} is available for download.", RtdConfig.Instance.ProductDisplayName);

			if (!serverVersion.isCompatible(clientVersion))
			{
				message = String.Format("{0}{1}{2}You must update to the latest version to use the {3}.", message, Environment.NewLine, Environment.NewLine, RtdConfig.Instance.ProductDisplayName);
				m_versionValid = false;
			}

			message = String.Format("{0}{1}{2}Would you like to download this now?", message, Environment.NewLine, Environment.NewLine, RtdConfig.Instance.ProductDisplayName);

			bool launchDownload = false;
			DialogResult userAction;
			if (m_versionValid)
			{
				if (!MessageHelper.IsMessageSuppressed(Preferences.getInstance().SuppressedMessages, SuppressableMessages.UpgradeAvailable))
				{
					userAction = showSuppressableMessage(message, SuppressableMessages.UpgradeAvailable, SuppressableMessageBoxButtons.YesNo);
				}
				else
				{
					userAction = (DialogResult)MessageHelper.GetSuppressedResult(Preferences.getInstance().SuppressedMessages, SuppressableMessages.UpgradeAvailable);
				}
			}
			else
			{
				userAction = askUserQuestion(message);
			}
			if (userAction == DialogResult.Yes)
			{
				launchDownload = true;
			}
			else if (!m_versionValid)
			{
				message = "Are you sure you do not want to install the " + RtdConfig.Instance.ProductDisplayName + "?";
				userAction = askUserQuestion(message);
				if (userAction == DialogResult.No)
				{
					launchDownload = true;
				}
			}
			if (launchDownload)
			{
				Process.Start(RtdConfig.Instance.DownloadUrl);
				RtdLogging.LogMessage(Logger, "Downloading new client version");
			}
		}

		/// <summary>
		/// Shows a limit error at most once per configured number of minutes. For example, with a
		/// limit of 10 and a warning shown at minute 0, one at minute 5 is dropped and one at
		/// minute 12 is shown. Dropped warnings are not logged either.
		/// </summary>
		private void reportLimitsExceeded(LimitExceededException ex)
		{
			TimeSpan diff = (DateTime.Now).Subtract(m_lastLimitWarning);
			if (diff.TotalMinutes > RtdConfig.Instance.LimitWarningTimeLimitMinutes)
			{
				m_lastLimitWarning = DateTime.Now;
				raiseError(ex);
			}
		}

		/// <summary>
		/// Skipped while the version is invalid or during stop. An expired login triggers a fresh
		/// login instead of failing, and that login may still throw a connection exception. Any
		/// other error reaches the caller, including the STOPPED status exception from
		/// processApplicationStatus.
		/// </summary>
		private void heartBeat()
		{
			if (!m_versionValid)
			{
				return;
			}
			try
			{
				if (!m_stopping)
				{
					m_client.heartBeat();

					processApplicationStatus();
				}
			}
			catch (LoginExpiredException)
			{
				// if the heartbeat detects the login is not valid, try a login again
				login();
			}
		}

		/// <summary>
		/// Retries the heartbeat every half second until it succeeds or the failure count reaches
		/// the configured tolerance. With a tolerance of 3, the first two failures each sleep 500
		/// ms and the third throws. A tolerance of 1 or less throws on the first failure.
		/// </summary>
		private void checkApiConnection()
		{
			bool connectionChecked = false;
			int failCount = 0;
			while (!connectionChecked)
			{
				try
				{
					heartBeat();
					connectionChecked = true;
				}
				catch (Exception ex)
				{
					failCount++;
					if (failCount >= RtdConfig.Instance.HeartbeatFailureTolerance)
					{
						throw new ApiConnectionException(ex);
					}
					Thread.Sleep(500);
				}
			}
		}

		/// <summary>
		/// Reads the status fields the last heartbeat left on the client header. STOPPING needs
		/// both the duration and the start time to be present, since .Value throws otherwise.
		/// </summary>
		private void processApplicationStatus()
		{
			ApiSoapHeader header = m_client.ApiHeader;
			var targetStatus = header.StatusType;
			
			if (!String.IsNullOrEmpty(targetStatus) && String.Compare(targetStatus, "STOPPING", true) == 0)
			{
				RtdLogging.LogMessage(Logger, "Application Server is stopping");

				m_scheduledDowntime = true;
				
				int durationMinutes = header.StatusDuration.Value;
				DateTime startTime = header.StatusStartTime.Value;
				TimeSpan elapsedTime = DateTime.Now - startTime;

				// The start time and duration come from the status header; the duration is in
				// minutes, and the whole minutes elapsed are taken from it.
				// The result is compared against the configured trigger list, so only exact
				// matches produce a warning.
				int minutesUntilShutdown = durationMinutes - (int) elapsedTime.TotalMinutes;

				// For example, a 30-minute window that started 12 minutes 40 seconds ago gives 12
				// elapsed minutes and 18 remaining. The warning shows if 18 is a trigger and was
				// not the last one shown, so further heartbeats within that minute stay silent.
				if (RtdConfig.Instance.ShutdownWarningTriggers.Contains(minutesUntilShutdown) &&
					m_lastShownShutdownMessageMinutes != minutesUntilShutdown)
				{
					showMessage(string.Format(RtdConfig.Instance.ShutdownWarningMessage, minutesUntilShutdown));
					m_lastShownShutdownMessageMinutes = minutesUntilShutdown;
				}
			}
			else
			{
				// Leaving the STOPPING state resets the record of shown warnings, so a later
				// shutdown can warn at the same minutes again.
				m_lastShownShutdownMessageMinutes = 0;

				// STOPPED is reported as a connection failure carrying the server's status text,
				// so health checks mark the server disconnected and data requests fail after their
				// retries.
				if (!String.IsNullOrEmpty(targetStatus) && String.Compare(targetStatus, "STOPPED", true) == 0)
				{
					m_scheduledDowntime = true;
					throw new ApiConnectionException(header.StatusMessage);
				}
			}
		}

		/// <summary>
		/// First points this AppDomain at the shared config file before any config is read; a
		/// failure there is only logged. The proxy helper then probes the API URL and RtdConfig is
		/// loaded, and its result drives IsStarted. Preferences and add-in config are read next,
		/// client compression is set from the loaded configs, and server values are copied into
		/// local settings. Any failure in this second part is shown and rethrown as a connection
		/// exception, which ends start.
		/// </summary>
		private void initialiseConfigs()
		{
			try
			{
                RtdLogging.LogMessage(Logger, string.Format("Loading the shared app config file: {0}", ClientInfo.ConfigName));
				AppDomain.CurrentDomain.SetData("APP_CONFIG_FILE", ClientInfo.ConfigName);
			}
			catch (Exception ex)
			{
				RtdLogging.LogError(Logger, ex);
			}

			try
			{
				m_proxyHelper.InitialiseConnection(RtdLocalConfig.Instance.ApiUrl);

				m_rtdConfigInitialised = RtdConfig.init(this);
				Preferences.initConfig(null);
				AddinConfig.init();

				m_client.EnableHttpCompression = HttpCompressionEnabled;

				updateConfigFromAPI();

				
			}
			catch (Exception ex)
			{
				ApiConnectionException e = new ApiConnectionException(ex);
				raiseError(e);
				throw e;
			}
		}

		/// <summary>
		/// Copies the server's help URL and support email into preferences when they are set,
		/// differ from the add-in config and are not already stored. It also copies a differing
		/// server API URL into the local config file. Each store is saved only when changed and
		/// re-read in finally, so later reads see the new values.
		/// </summary>
		private void updateConfigFromAPI()
		{
			bool configChanged = false;
			bool preferenceChanged = false;

			try
			{
				// suppress the message for 7 days after it was last shown
				if (Convert.ToDateTime(Preferences.getInstance().LastMessageShown).Date.AddDays(7).Date >
					DateTime.Now.Date)
				{
					// For example, with the message last shown on day 0, on day 5 the test day 7 >
					// day 5 holds and the flag is cleared; from day 7 the test fails and the flag
					// keeps its value.
					if (m_isShowMessage)
						m_isShowMessage = false;
				}

				if (!string.IsNullOrEmpty(RtdConfig.Instance.HelpUrl) &&
					RtdConfig.Instance.HelpUrl != AddinConfig.Instance.HelpUrl &&
					Preferences.getInstance().HelpUrl != RtdConfig.Instance.HelpUrl)
				{
					Preferences.getInstance().HelpUrl = RtdConfig.Instance.HelpUrl;
					preferenceChanged = true;
				}

				if (!string.IsNullOrEmpty(RtdConfig.Instance.SupportEmail) &&
					RtdConfig.Instance.SupportEmail != AddinConfig.Instance.SupportEmail &&
					Preferences.getInstance().SupportEmail != RtdConfig.Instance.SupportEmail)
				{
					Preferences.getInstance().SupportEmail = RtdConfig.Instance.SupportEmail;
					preferenceChanged = true;
				}

				if (preferenceChanged)
				{
					Preferences.getInstance().saveConfig();
				}

				if (!string.IsNullOrEmpty(RtdConfig.Instance.ApiUrl) && RtdLocalConfig.Instance.ApiUrl != RtdConfig.Instance.ApiUrl)
				{
					RtdLocalConfig.Instance.ApiUrl = RtdConfig.Instance.ApiUrl;
					configChanged = true;
				}


				if (configChanged)
				{
					RtdLocalConfig.saveXmlToFilePreserveFormatting();
				}
			}
			catch (UnauthorizedAccessException ex)
			{
				// When the local config can't be written for lack of admin rights, the request is
				// shown at most once, its date is stored for the seven-day suppression and the
				// error is logged.
				if (m_isShowMessage)
				{
					showMessage("An update is required to the Toolkit configuration file. " +
							"You must have admin rights to update ‘C:\\Program Files (x86)\\GARRALIN Caldera\\GARRALIN Caldera Toolkit\\rtdlocal_config.xml’. " +
							"Please contact your IT team.");
					m_isShowMessage = false;
					//save Last Message Shown date to App configure
					Preferences.getInstance().LastMessageShown = DateTime.Now.Date;
					Preferences.getInstance().saveConfig();
				}
				Logger.Log(ex);
			}
			catch (Exception e)
			{
				// Other failures are shown and logged but do not stop start.
				showMessage(e.Message);
				Logger.Log(e);
			}
			finally
			{
				if (configChanged)
				{
					RtdLocalConfig.init();
				}

				if (preferenceChanged)
				{
					Preferences.initConfig(null);
				}
			}
		}

		#region Logging

		/// <summary>
		/// Created on first use. If creation fails, m_logging stays null, this getter returns null
		/// and the next read tries again.
		/// </summary>
		public RtdLogging Logger
		{
			get
			{
				if (m_logging == null)
				{
					initialiseLogging();
				}
				return m_logging;
			}
		}

		private void logConfigs()
		{
			// Logs only when logging is enabled. The logged batch size is the preferences value
			// unless that value is the unknown marker, in which case the local config value is
			// used.
			if (Logger != null && Logger.LoggingEnabled)
			{
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.DownloadUrl : " + RtdConfig.Instance.DownloadUrl);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.LimitWarningTimeLimitMinutes : " + RtdConfig.Instance.LimitWarningTimeLimitMinutes);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.LookupTimerFrequencyInMilliseconds : " + RtdConfig.Instance.LookupTimerFrequencyInMilliseconds);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.OfflineReminderFrequencyInMilliseconds : " + RtdConfig.Instance.OfflineReminderFrequencyInMilliseconds);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.ProductDisplayName : " + RtdConfig.Instance.ProductDisplayName);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.QueryBatchSize : " + (Preferences.getInstance() == null ? Convert.ToDecimal(RtdLocalConfig.Instance.QueryBatchSize)
					: Preferences.getInstance().QueryBatchSize == (int)QueryBatchSize.UNKNOWN_BATCH_SIZE ? RtdLocalConfig.Instance.QueryBatchSize : Preferences.getInstance().QueryBatchSize));
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.RefreshLagInMilliseconds : " + RtdConfig.Instance.RefreshLagInMilliseconds);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.RefreshLagPendingCountOverride : " + RtdConfig.Instance.RefreshLagPendingCountOverride);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.RefreshTimerFrequencyInMilliseconds : " + RtdConfig.Instance.RefreshTimerFrequencyInMilliseconds);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.RetryServerStartFrequencyInMilliseconds : " + RtdConfig.Instance.RetryServerStartFrequencyInMilliseconds);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.ServerHealthCheckFrequencyInMilliseconds : " + RtdConfig.Instance.ServerHealthCheckFrequencyInMilliseconds);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.ShowOfflineReminder : " + RtdConfig.Instance.ShowOfflineReminder);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdConfig.UnresolvedRetryFrequencyInMilliseconds : " + RtdConfig.Instance.UnresolvedRetryFrequencyInMilliseconds);
				RtdLogging.LogMessage(Logger, Level.Config, "RtdLocalConfig.ApiUrl : " + RtdLocalConfig.Instance.ApiUrl);
			}
		}

		private void initialiseLogging()
		{
			try
			{
				// Uses RtdConfig's log settings, so start calls this again after the configs load.
				// Errors are swallowed, and an exception during construction leaves m_logging as
				// it was.
				m_logging = new RtdLogging(LOG_APP_NAME,
											RtdConfig.Instance.LogFileEnabled, RtdConfig.Instance.LogFileLevel,
											RtdConfig.Instance.EventLogEnabled, RtdConfig.Instance.LogEventLogLevel, RtdConfig.Instance.ProductDisplayName);

				// log the System config details
				if (Logger.LoggingEnabled)
				{
					RtdLogging.LogMessage(Logger, Level.Info, "Operation System: {0}",
										  Environment.OSVersion);
					RtdLogging.LogMessage(Logger, Level.Info, "AppDomain: {0}",
										  AppDomain.CurrentDomain);

					var excelVersion = RegistryHelper.ExcelVersion;

					if (!string.IsNullOrEmpty(excelVersion))
					{
						RtdLogging.LogMessage(Logger, Level.Info, "Excel Version: {0}", excelVersion);
					}

					RtdLogging.LogMessage(Logger, Level.Info, "User: {0}",
										  Environment.UserName);
					RtdLogging.LogMessage(Logger, Level.Info, "Machine: {0}",
										  Environment.MachineName);
					RtdLogging.LogMessage(Logger, Level.Info, "Domain: {0}",
										  Environment.UserDomainName);
				}
			}
			catch
			{
			}
		}

		#endregion Logging

		private static IntPtr findXLWindowHandle()
		{
			IntPtr desktopHwnd = NativeMethods.GetDesktopWindow();
			IntPtr xlWindowHandle = IntPtr.Zero;
			// Walks top-level windows of class XLMAIN, each search continuing after the previous
			// hit, until one belongs to this process. tempPid is reset on each pass, so when the
			// search runs out it is 0, which differs from the process id, and the desktop handle
			// is returned.
			int pid = Process.GetCurrentProcess().Id;
			uint tempPid;
			do
			{
				tempPid = 0;
				xlWindowHandle = NativeMethods.FindWindowEx(desktopHwnd, xlWindowHandle, "XLMAIN", null);
				if (xlWindowHandle != IntPtr.Zero)
				{
					NativeMethods.GetWindowThreadProcessId(xlWindowHandle, out tempPid);
				}
			} while (xlWindowHandle != IntPtr.Zero && tempPid != pid);

			// if xl window handle not found, set the window handle to the desktop
			// so the login window is parented to the desktop window - needed under Citrix
			if (tempPid != (uint) pid) 
			{
				xlWindowHandle = desktopHwnd;
			}
			return xlWindowHandle;
		}
		#endregion Public Methods
	}


}
