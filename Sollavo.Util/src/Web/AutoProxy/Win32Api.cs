/*
 * Declares the WinHTTP calls, structures and constants used to ask Windows which proxy serves a
 * URL, and turns the WinHTTP error codes listed here into readable messages. The calls go in
 * order: WinHttpOpen for a session handle, WinHttpGetProxyForUrl with that handle, then
 * WinHttpCloseHandle. After a failed call the error code can be passed to getErrorMessageFromCode,
 * which returns a fixed message for each listed code and "UNKNOWN ERROR" for any other.
 */
using System;
using System.Runtime.InteropServices;

namespace Sollavo.Util.Web.AutoProxy
{
    /// <summary>
    /// Holds only static members, constants and nested structures, and keeps no state.
    /// </summary>
    public class Win32Api
    {       
        #region Help on Structures (from MSDN)

        /// <summary>
        /// Passed by reference to WinHttpGetProxyForUrl. Sequential layout with Unicode strings
        /// must match the native structure, so fields cannot be reordered, added or removed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WINHTTP_AUTOPROXY_OPTIONS
        {
            /// A set of flags that indicate which autodetection or configuration protocol
            ///		to use.
            [MarshalAs(UnmanagedType.U4)]
            public int dwFlags;

            /// If WINHTTP_AUTOPROXY_AUTO_DETECT is set in <i>dwFlags</i>, then
            ///		<i>dwAutoDetectFlags</i> indicates the specific protocols to use.
            ///		Available protocols are the following.
            [MarshalAs(UnmanagedType.U4)]
            public int dwAutoDetectFlags;

            /// If WINHTTP_AUTOPROXY_CONFIG_URL is set in <i>dwFlags</i>, then
            ///		<i>lpszAutoconfigUrl</i> contains a pointer to a null-terminated
            ///		Unicode string that references the URL of the PAC file.
            public string lpszAutoConfigUrl;

            /// Reserved.
            public IntPtr lpvReserved;

            /// Reserved.
            [MarshalAs(UnmanagedType.U4)]
            public int dwReserved;

            /// If this value is <b>TRUE</b>, WinHTTP should automatically respond to
            ///		NTLM or Negotiate authentication challenges with the network user's
            ///		current credentials. (See Remarks for more information.)
            /// Fill this parameter with false.
            [MarshalAs(UnmanagedType.Bool)]
            public bool fAutoLoginIfChallenged;
        };

        /// <summary>
        /// Filled in by WinHttpGetProxyForUrl on success; dwAccessType holds one of the
        /// WINHTTP_ACCESS_TYPE values below.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WINHTTP_PROXY_INFO
        {
            /// Proxy access type supported.
            [MarshalAs(UnmanagedType.U4)]
            public int dwAccessType;

            /// Specifies a pointer to a null-terminated string that specifies the
            ///		server names and ports of the proxy.
            public string lpszProxy;

            /// Specifies a pointer to a null-terminated string that specifies the
            ///		servers that should not use the specified proxy server.
            public string lpszProxyBypass;
        };

        #endregion

        /// <summary>
        /// Access types are single values, while the AUTOPROXY and AUTO_DETECT_TYPE values are bit
        /// flags combined with OR. For example, asking for both detection types gives
        /// dwAutoDetectFlags = 0x1 | 0x2 = 0x3.
        /// </summary>
        public const int WINHTTP_ACCESS_TYPE_DEFAULT_PROXY = 0,
            WINHTTP_ACCESS_TYPE_NO_PROXY = 1,
            WINHTTP_ACCESS_TYPE_NAMED_PROXY = 3,
            WINHTTP_AUTOPROXY_AUTO_DETECT = 0x1,
            WINHTTP_AUTOPROXY_CONFIG_URL = 0x2,
            WINHTTP_AUTOPROXY_RUN_INPROCESS = 0x00010000,
            WINHTTP_AUTOPROXY_RUN_OUTPROCESS_ONLY = 0x00020000,
            WINHTTP_AUTO_DETECT_TYPE_DHCP = 0x00000001,
            WINHTTP_AUTO_DETECT_TYPE_DNS_A = 0x00000002;
        #region Error Codes

        /// <summary>
        /// Each code has a matching message constant below and a case in getErrorMessageFromCode.
        /// The values must stay distinct, because the switch rejects duplicate case labels.
        /// </summary>
        public const int ERROR_WINHTTP_AUTO_PROXY_SERVICE_ERROR = 12178,
            ERROR_WINHTTP_BAD_AUTO_PROXY_SCRIPT = 12166,
            ERROR_WINHTTP_INCORRECT_HANDLE_TYPE = 12018,
            ERROR_WINHTTP_INTERNAL_ERROR = 12004,
            ERROR_WINHTTP_INVALID_URL = 12005,
            ERROR_WINHTTP_LOGIN_FAILURE = 12015,
            ERROR_WINHTTP_OPERATION_CANCELLED = 12017,
            ERROR_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT = 12167,
            ERROR_WINHTTP_UNRECOGNIZED_SCHEME = 12006,
			
			///********************************
			///IMPORTANT NOT A WIN32API EXCEPTION
			///********************************
			ERROR_NOT_ENOUGH_MEMORY = 8;

        #endregion

        #region Error Codes Messages

        /// <summary>
        /// The messages are private and are reached only through getErrorMessageFromCode.
        /// </summary>
        private const string ERROR_MESSAGE_WINHTTP_AUTO_PROXY_SERVICE_ERROR =
            @"Returned by WinHttpGetProxyForUrl when a proxy for the specified URL cannot be located.";

        private const string ERROR_MESSAGE_WINHTTP_BAD_AUTO_PROXY_SCRIPT =
            @"An error occurred executing the script code in the Proxy Auto-Configuration (PAC) file.";

        private const string ERROR_MESSAGE_WINHTTP_INCORRECT_HANDLE_TYPE =
            @"The type of handle supplied is incorrect for this operation.";

        private const string ERROR_MESSAGE_WINHTTP_INTERNAL_ERROR =
            @"An internal error has occurred.";

        private const string ERROR_MESSAGE_WINHTTP_INVALID_URL =
            @"The URL is invalid.";

        /// <summary>
        /// Tells the caller to close the request handle and open a new one before retrying.
        /// </summary>
        private const string ERROR_MESSAGE_WINHTTP_LOGIN_FAILURE =
            @"The login attempt failed. When this error is encountered, close the request handle with WinHttpCloseHandle. A new request handle must be created before retrying the function that originally produced this error";

        private const string ERROR_MESSAGE_WINHTTP_OPERATION_CANCELLED =
            @"The operation was canceled, usually because the handle on which the request was operating was closed before the operation completed.";

        /// <summary>
        /// Covers both an unreachable PAC server and an HTTP error reply from it.
        /// </summary>
        private const string ERROR_MESSAGE_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT =
            @"The PAC file could not be downloaded. For example, the server referenced by the PAC URL may not have been reachable, or the server returned a 404 NOT FOUND response.";

        private const string ERROR_MESSAGE_WINHTTP_UNRECOGNIZED_SCHEME =
            @"The URL of the PAC file specified a scheme other than 'http:' or 'https:'.";


		///********************************
		///IMPORTANT NOT A WIN32API EXCEPTION
		///********************************
		private const string ERROR_MESSAGE_NOT_ENOUGH_MEMORY =
			@"Not enough memory was available to complete the requested operation. (Windows error code)";
		/// <summary>
		/// Code reason is wrong, errorcode is not identified.
		/// </summary>
		private const string ERROR_MESSAGE_UNKNOWN =
			@"UNKNOWN ERROR";


        #endregion

        /// <summary>
        /// Returns false on failure. SetLastError = true makes the runtime keep the error code so
        /// that Marshal.GetLastWin32Error can read it afterwards. hSession must be a handle from
        /// WinHttpOpen.
        /// </summary>
        [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WinHttpGetProxyForUrl(IntPtr hSession,
                                                        string lpcwszUrl,
                                                        ref WINHTTP_AUTOPROXY_OPTIONS pAutoProxyOptions,
                                                        ref WINHTTP_PROXY_INFO pProxyInfo);

        /// <summary>
        /// Proxy name and bypass are IntPtr so IntPtr.Zero can be passed when there are none; a
        /// zero return means the session could not be opened.
        /// </summary>
        [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr WinHttpOpen(string pwszUserAgent,
                                                int dwAccessType,
                                                IntPtr pwszProxyName,
                                                IntPtr pwszProxyBypass,
                                                int dwFlags);

        /// <summary>
        /// Releases the handle from WinHttpOpen once the lookup is done, whether it succeeded or
        /// not.
        /// </summary>
        [DllImport("winhttp.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool WinHttpCloseHandle(IntPtr hInternet);

        [DllImport("kernel32.dll")]
        public static extern Int32 GetLastError();

        /// <summary>
        /// A pure lookup with no side effects, so it may be called from any thread.
        /// </summary>
        public static string getErrorMessageFromCode(int errorCode)
        {
            // Every branch, the default included, overwrites this, so the starting value is never
            // returned.
            string result = string.Empty;

            // Cases match on the const values; e.g. 12005 returns the invalid-URL message.
            switch (errorCode)
            {
                // 12178 is the code for no proxy being found for the URL.
                case ERROR_WINHTTP_AUTO_PROXY_SERVICE_ERROR:
                    result = ERROR_MESSAGE_WINHTTP_AUTO_PROXY_SERVICE_ERROR;
                    break;

                case ERROR_WINHTTP_BAD_AUTO_PROXY_SCRIPT:
                    result = ERROR_MESSAGE_WINHTTP_BAD_AUTO_PROXY_SCRIPT;
                    break;

                case ERROR_WINHTTP_INCORRECT_HANDLE_TYPE:
                    result = ERROR_MESSAGE_WINHTTP_INCORRECT_HANDLE_TYPE;
                    break;

                case ERROR_WINHTTP_INTERNAL_ERROR:
                    result = ERROR_MESSAGE_WINHTTP_INTERNAL_ERROR;
                    break;

                case ERROR_WINHTTP_INVALID_URL:
                    result = ERROR_MESSAGE_WINHTTP_INVALID_URL;
                    break;

                case ERROR_WINHTTP_LOGIN_FAILURE:
                    result = ERROR_MESSAGE_WINHTTP_LOGIN_FAILURE;
                    break;

                case ERROR_WINHTTP_OPERATION_CANCELLED:
                    result = ERROR_MESSAGE_WINHTTP_OPERATION_CANCELLED;
                    break;

                // 12167 means the PAC file itself could not be fetched, as opposed to 12166, where
                // it was fetched but its script failed.
                case ERROR_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT:
                    result = ERROR_MESSAGE_WINHTTP_UNABLE_TO_DOWNLOAD_SCRIPT;
                    break;

                case ERROR_WINHTTP_UNRECOGNIZED_SCHEME:
                    result = ERROR_MESSAGE_WINHTTP_UNRECOGNIZED_SCHEME;
                    break;

                ///********************************
                ///IMPORTANT NOT A WIN32API EXCEPTION
                ///********************************
                case ERROR_NOT_ENOUGH_MEMORY:
                    result = ERROR_MESSAGE_NOT_ENOUGH_MEMORY;
                    break;

				// Any other code, including 0 or a negative value, falls through here, so the
				// result is never empty.
				default:
					result = ERROR_MESSAGE_UNKNOWN;
					break;
            }

            // The text is one of the constants above and does not include the number, so a caller
            // that needs the code must keep it separately.
            return result;
        }
    }
}
