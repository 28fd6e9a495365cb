/*
 * Wraps a SOAP web service as a client proxy. Each public method sends one named operation through
 * SoapHttpClientProtocol.Invoke, passing its arguments in order, and casts the first returned
 * value to its own return type. All calls share the instance's URL, timeout, cookie container and
 * the ApiHeader field, which is sent as a SOAP header, so the header and any cookies the server
 * sets must be in place before calls that depend on them. SOAP faults go to ApiExceptionFactory,
 * and WebException is rethrown as ApiConnectionException; any other exception passes through
 * unchanged. GetWebRequest shapes each outgoing HTTP request according to the timeout and
 * EnableHttpCompression in force at call time.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Web.Services.Protocols;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.Exceptions;

namespace Sollavo.TalvelixApiClient
{
    /// <summary>
    /// Wrapper around the API web service endpoint.
    /// </summary>
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Web.Services.WebServiceBindingAttribute(Name = "TalvelixApiServerSoap", Namespace = "http://localhost/TalvelixApi/TalvelixApi/")]
    public class ApiClient : SoapHttpClientProtocol
    {
        /// <summary>
        /// Appended verbatim to the base URL passed to the constructor. No slash is trimmed, so a
        /// base ending in "/" produces "//TalvelixApi/Api.asmx".
        /// </summary>
        private const string SERVICE_QUERY = "/TalvelixApi/Api.asmx";

        /// <summary>
        /// Every operation carries this object as a SOAP header because of its
        /// SoapHeaderAttribute("ApiHeader"). It is read when each request is built, so assign it
        /// before calling. Only heartBeat declares InOut, so only that call can overwrite this
        /// field with the header the server returns.
        /// </summary>
        public ApiSoapHeader ApiHeader;

        /// <summary>
        /// Read in GetWebRequest on every request rather than at construction, so toggling
        /// EnableHttpCompression affects the next call made through this instance.
        /// </summary>
        private bool m_enableHttpCompression;
        /// <summary>
        /// Value is in milliseconds: 600 * 1000 = 600000 ms, which is 10 minutes. It is used both
        /// as the overall call timeout and as the per-request read/write timeout.
        /// </summary>
        private int m_queryTimeout = 600 * 1000; // 10 mins
        /// <summary>
        /// queryTimeout is in milliseconds; null keeps the 600000 ms default. For example, passing
        /// 30000 gives 30 seconds for both Timeout and the ReadWriteTimeout set in GetWebRequest.
        /// </summary>
        public ApiClient(string url, int? queryTimeout = null){
            // Client must use TLS 1.2
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            // Only set timeout if needed
            if (queryTimeout != null) m_queryTimeout = (int)queryTimeout;
            this.Url = url + SERVICE_QUERY;
            // HttpWebClientProtocol.Timeout bounds the whole synchronous call. GetWebRequest
            // separately applies the same value to stream reads and writes.
            this.Timeout = m_queryTimeout;
            // Without a CookieContainer, SoapHttpClientProtocol does not keep cookies. With one,
            // cookies set by a response (for example after login) are sent back on later calls
            // from this same instance; a new ApiClient starts with none.
            this.CookieContainer = new CookieContainer();
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/login", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public void login(string username, string password)
        {
            // login returns nothing; success is signalled only by the absence of an exception.
            try
            {
                this.Invoke("login", new object[] {
                        username,
                        password});
            }
            catch (SoapException soapEx)
            {
                // A server-side SOAP fault is translated here. If this call returns instead of
                // throwing, login simply completes as if it had succeeded.
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch(WebException webEx)
            {
                // Network, timeout and HTTP-level failures surface as WebException. It is kept as
                // the inner exception, so the status and response stay reachable through
                // InnerException.
                throw new ApiConnectionException(webEx);
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/validate", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public string validate(string username, string password)
        {
            // Invoke returns the operation's output values in an array; with the Wrapped parameter
            // style the method's return value is element 0.
            object[] results;
            try
            {
                results = this.Invoke("validate", new object[] {
                        username,
                        password});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                // Reached only if throwExceptionFromSoap returns without throwing; callers then
                // see null rather than a fault.
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // This is a direct cast, so a non-string element throws InvalidCastException, which
            // these catch blocks do not handle. A null element returns null.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Login with a hashed password
        /// </summary>
        /// <param name="username">Username</param>
        /// <param name="passwordHash">password Hash</param>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/loginHashed", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public void loginHashed(string username, string passwordHash) {
            // Same flow as login, but the second SOAP argument is named passwordHash. No hashing
            // happens here; the string is sent exactly as given.
            try
            {
                this.Invoke("loginHashed", new object[] {
                        username,
                        passwordHash});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/logout", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public void logout() {
            try
            {
                // An empty argument array means the operation takes no parameters. Only the
                // ApiHeader and cookies identify what is being ended.
                this.Invoke("logout", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/emulateUserAccount", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public string emulateUserAccount(string authenticatedUsername, string emulatedUsername, bool refresh)
        {
            object[] results;
            try
            {
                // Arguments are positional and must match the server operation's parameter order:
                // authenticated user, emulated user, then refresh flag.
                results = this.Invoke("emulateUserAccount", new object[] {
                        authenticatedUsername,
                        emulatedUsername,
                        refresh});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                // Unlike most string-returning methods here, which fall back to null, this
                // fallback after an unthrown SOAP fault is an empty string.
                return string.Empty;
            }
            catch (WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // The returned string is passed through as-is and is not stored on this instance or in
            // ApiHeader.
            return ((string)(results[0]));
        }

        /// <summary>
        /// Check with server to see the emulated usernames available to this account
        /// </summary>
        /// <returns></returns>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getEmulatedUsernames", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public System.Collections.Generic.List<string> getEmulatedUsernames() {
            object[] results;
            try
            {
                // Takes no arguments, so the server's answer depends only on the header and
                // cookies of the current session.
                results = this.Invoke("getEmulatedUsernames", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // The result is a direct cast of element 0 to List<string>. A null element returns
            // null rather than an empty list.
            return ((System.Collections.Generic.List<string>)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getData", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public Query getData(Query query) {
            object[] results;
            try
            {
                // The Query object is serialized into the request. The server sends back a Query
                // that becomes a new deserialized object; the argument passed in is not updated.
                results = this.Invoke("getData", new object[] {
                        query});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // Callers must use this returned Query, not the one they passed, to see the results.
            return ((Query)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getDataUpdateDates", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public DataUpdateInfoList getDataUpdateDates() {
            object[] results;
            try
            {
                // Takes no filter; compare getDataUpdateDatesForType and
                // getDataUpdateDatesFromQuery, which narrow the request with a DataType or a
                // DataUpdateQuery.
                results = this.Invoke("getDataUpdateDates", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // Null is returned when the server sends no element value. Otherwise the element is
            // cast directly, and a different type throws InvalidCastException.
            return ((DataUpdateInfoList)(results[0]));
        }

        /// <summary>
        /// DEPRECATED: Gets the data update dates for given data type.
        /// Returns information about all the files of the given type that have been successfully uploaded.
        /// </summary>
        /// <returns>Update dates for data types</returns>
        [Obsolete]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getDataUpdateDatesForType", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public DataUpdateInfoList getDataUpdateDatesForType(DataType updateType) {
            object[] results;
            try
            {
                // [Obsolete] makes the compiler warn at each call site, but the call still goes to
                // the server like any other operation.
                results = this.Invoke("getDataUpdateDatesForType", new object[] {
                        updateType});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return ((DataUpdateInfoList)(results[0]));
        }

        /// <summary>
        /// Retrieves the update dates for all data that exist in the query contact
        /// Returns information about all the successfully uploaded files matching the query metadata.
        /// </summary>
        /// <param name="updateQuery">Metadata query containing fields to query against</param>
        /// <returns>List of matching update dates and associated metadata</returns>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getDataUpdateDatesFromQuery", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public DataUpdateInfoList getDataUpdateDatesFromQuery(DataUpdateQuery updateQuery) {
            object[] results;
            try
            {
                // The DataUpdateQuery is serialized whole. Which of its fields act as filters is
                // decided by the server, not by this client.
                results = this.Invoke("getDataUpdateDatesFromQuery", new object[] {
                        updateQuery});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return ((DataUpdateInfoList)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getUserEmail", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public string getUserEmail() {
            object[] results;
            try
            {
                // Same call pattern as the other no-argument operations.
                results = this.Invoke("getUserEmail", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // Unlike the other string methods, "as" is used here, so a non-string or missing value
            // yields null instead of throwing InvalidCastException.
            return results[0] as string;
        }

        /// <summary>
        /// Get the API version running on the server.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getApiVersion", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public ApiVersion getApiVersion() {
            object[] results;
            try
            {
                // The server's version information is returned as an ApiVersion object; nothing
                // here compares it with a client version.
                results = this.Invoke("getApiVersion", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return ((ApiVersion)(results[0]));
        }

        /// <summary>
        /// Returns the most recent data update date to TALVELIX database among all users.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getLatestDataDate", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public DateTime? getLatestDataDate() {
            // Starts as null so that a SOAP fault which does not throw falls through to return
            // null.
            DateTime? result = null;
            try
            {
                // Invoke's result is indexed inline. Unboxing to DateTime? turns a boxed DateTime
                // into a value and a null element into null, so "no date" reaches the caller as
                // null.
                result = (DateTime?) this.Invoke("getLatestDataDate", new object[0])[0];
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch (WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }
            return result;
        }

        /// <summary>
        /// Returns the oldest data update date to TALVELIX database among all users.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getEarliestDataDate", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public DateTime? getEarliestDataDate() {
            DateTime? result = null;
            try
            {
                // Same pattern as getLatestDataDate: a missing value or an unthrown fault both
                // return null, so callers cannot tell them apart from the result alone.
                result = (DateTime?) this.Invoke("getEarliestDataDate", new object[0])[0];
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch (WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return result;
        }

        /// <summary>
        /// Returns the most recent intraday update date to TALVELIX database among all users.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getLatestIntradayDataDate", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public DateTime? getLatestIntradayDataDate() {
            DateTime? result = null;
            try
            {
                // Same nullable unboxing as the other date queries; only the operation name
                // differs.
                result = (DateTime?) this.Invoke("getLatestIntradayDataDate", new object[0])[0];
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch (WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return result;
        }

        /// <summary>
        /// Returns the most recent data publish date to TALVELIX database among all users.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getLatestDataPublishDate", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public DateTime? getLatestDataPublishDate() {
            DateTime? result = null;
            try
            {
                // Same nullable unboxing as the other date queries; only the operation name
                // differs.
                result = (DateTime?) this.Invoke("getLatestDataPublishDate", new object[0])[0];
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch (WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return result;
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getHasPermission", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public bool getHasPermission(string category) {
            object[] results;
            try
            {
                // A single category string is sent. The boolean answer comes from the server, and
                // nothing is cached on this client.
                results = this.Invoke("getHasPermission", new object[] {
                        category});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return false;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // Unboxing to bool throws if element 0 is null or not a bool. These catch blocks do
            // not handle that exception.
            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getPermissionedCategories", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public string[] getPermissionedCategories(string[] categories) {
            object[] results;
            try
            {
                // The whole array is sent as one argument, so the server receives and answers the
                // list in a single round trip.
                results = this.Invoke("getPermissionedCategories", new object[] {
                        categories});
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                // This fallback is an empty array rather than null, so callers can enumerate the
                // result without a null check in this path.
                return new string[0];
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            // The returned array is cast directly, and a null element returns null. It may be
            // shorter than the input; this code neither filters it nor checks it against the
            // request.
            return ((string[])(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getClientType", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public string getClientType() {
            object[] results;
            try
            {
                // Same call pattern as the other no-argument operations; no argument narrows the
                // answer.
                results = this.Invoke("getClientType", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return null;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return ((string)(results[0]));
        }

        /// <summary>
        /// Check the client to server to see if the client can see "Hidden" data.
        /// </summary>
        /// <returns></returns>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/getClientDataVisibility", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public bool getClientDataVisibility() {
            object[] results;
            try
            {
                // The visibility flag is decided by the server for the current session; this
                // method only relays it.
                results = this.Invoke("getClientDataVisibility", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return false;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return ((bool)(results[0]));
        }

        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/canEmulateFromCurrentLocation", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public bool canEmulateFromCurrentLocation() {
            object[] results;
            try
            {
                // Takes no location argument. Any location check is made by the server from the
                // request it receives.
                results = this.Invoke("canEmulateFromCurrentLocation", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                return false;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return ((bool)(results[0]));
        }

        /// <summary>
        /// Checks that API Server is still alive, and the user is still logged in.
        /// If you aren't performing any other API calls, call this at regular intervals
        /// in order to keep your session alive.
        /// </summary>
        /// <returns>true for successful heartbeat</returns>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/heartBeat", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader", Direction = System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        public bool heartBeat() {
            // heartBeat is the only operation whose header is InOut: after a successful call,
            // ApiHeader holds the header the server sent back.
            object[] results;
            try
            {
                results = this.Invoke("heartBeat", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
                // A SOAP fault that does not throw maps to false. A transport failure still throws
                // ApiConnectionException rather than returning false.
                return false;
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }

            return ((bool)(results[0]));
        }

        /// <summary>
        /// Empty the server data cache. This should be used lightly, as it will require
        /// the server to reload all cached data, which is often a very data I/O intensive process.
        /// Within TALVELIX, this method should only be used by server administrators.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://localhost/TalvelixApi/TalvelixApi/clearDataCache", RequestNamespace = "http://localhost/TalvelixApi/TalvelixApi/", ResponseNamespace = "http://localhost/TalvelixApi/TalvelixApi/", Use = System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle = System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        [System.Web.Services.Protocols.SoapHeaderAttribute("ApiHeader")]
        public void clearDataCache() {
            try
            {
                // No result is read; success is signalled only by the absence of an exception.
                this.Invoke("clearDataCache", new object[0]);
            }
            catch (SoapException soapEx)
            {
                ApiExceptionFactory.throwExceptionFromSoap(soapEx);
            }
            catch(WebException webEx)
            {
                throw new ApiConnectionException(webEx);
            }
        }

        /// <summary>
        /// Plain backing-field property with no side effects when set. The setting takes effect
        /// because GetWebRequest consults the field on each request.
        /// </summary>
        public bool EnableHttpCompression
        {
            set
            {
                m_enableHttpCompression = value;
            }
            get
            {
                return m_enableHttpCompression;
            }
        }

        /// <summary>
        /// SoapHttpClientProtocol calls this for every Invoke, so these settings apply to each
        /// operation above, one request at a time.
        /// </summary>
        protected override WebRequest GetWebRequest(Uri uri)
        {
            // The base returns a WebRequest. The cast to HttpWebRequest succeeds only for http and
            // https URLs, so any other scheme in Url throws InvalidCastException here.
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(uri);
            // The same millisecond value as Timeout is applied to stream reads and writes, so a
            // slow large response gets the same limit as the whole call.
            request.ReadWriteTimeout = m_queryTimeout;
            // Each call uses its own connection instead of reusing a pooled one. Continuity
            // between calls therefore rests on the cookies and ApiHeader, not on the connection.
            request.KeepAlive = false;
            // Tested per request, so changing EnableHttpCompression between calls switches
            // compression for the next request only.
            if (m_enableHttpCompression)
            {
                // The header lists the gzip scheme constant first and then deflate, joined by ",
                // ". This announces both encodings to the server for the response.
                request.Headers.Add("Accept-Encoding",
                    string.Format("{0}, {1}", Util.Web.HttpCompression.HttpCompressionScheme.COMPRESSION_SCHEME_GZIP,
                        Util.Web.HttpCompression.HttpCompressionScheme.COMPRESSION_SCHEME_DEFLATE));

                // The configured request is wrapped, and the wrapper is returned to the SOAP
                // machinery in place of the raw HttpWebRequest.
                return new Util.Web.HttpCompression.HttpWebRequestCompressed(request);
            }
            // Without compression the request is returned unwrapped, with only the timeout and
            // keep-alive settings applied.
            return request;
        }
    }

    /// <summary>
    /// Raised by every ApiClient operation when the underlying call throws WebException. Catching
    /// it covers transport failures but not SOAP faults, which go through ApiExceptionFactory.
    /// </summary>
    public class ApiConnectionException : Exception
    {
        /// <summary>
        /// Used as the Message whenever the exception wraps another exception. The originating
        /// WebException stays available as InnerException.
        /// </summary>
        private const string DEFAULT_MESSAGE =
            "An error occurred while connecting to the ObreNex server.";

        /// <summary>
        /// This is the overload the ApiClient catch blocks use; the message is fixed and the cause
        /// is kept as InnerException.
        /// </summary>
        public ApiConnectionException(Exception innerException) : base(DEFAULT_MESSAGE, innerException)
        {
        }

        /// <summary>
        /// Carries a caller-supplied message and no inner exception. Nothing in ApiClient calls
        /// this overload.
        /// </summary>
        public ApiConnectionException(string message)
            : base(message)
        {
        }
    }
}
