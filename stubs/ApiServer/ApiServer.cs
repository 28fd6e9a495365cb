// Stand-in for the API server that Sollavo.TalvelixApiClient's ApiClient calls: the SOAP 1.1 web service at
// <ApiUrl>/TalvelixApi/Api.asmx and the configuration pages rtd_config.aspx, field_config.aspx and
// splash_screen_config.aspx. It listens on 127.0.0.1 (port from the Port setting in
// ApiServer.exe.config or from --port), keeps sessions in a cookie, answers from data/ beside the
// program and reaches the field values and update dates through Sollavo.TalvelixApiCommon's plugin contract (the
// StandInData plug-in, loaded by MEF from plugins/). Faults are built by Sollavo.TalvelixApiCommon's ApiExceptionFactory.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Web.Services.Protocols;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixApiCommon.Exceptions;
using Sollavo.TalvelixApiCommon.Plugin;
using Sollavo.Util.Serialization;

namespace Sollavo.ApiServer
{
    public static class Program
    {
        /// <summary>Serves until the process is stopped (Ctrl+C).</summary>
        public static void Main(string[] args)
        {
            int port = int.Parse(ConfigurationManager.AppSettings["Port"] ?? "8085");
            for (int i = 0; i + 1 < args.Length; i++)
            {
                if (args[i] == "--port")
                    port = int.Parse(args[i + 1]);
            }
            new ApiServer(port).Start();
            Console.WriteLine("Listening on http://127.0.0.1:{0}/TalvelixApi/Api.asmx", port);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class ApiServer
    {
        const string NS = "http://localhost/TalvelixApi/TalvelixApi/";
        const string SOAP_NS = "http://schemas.xmlsoap.org/soap/envelope/";
        const string SESSION_COOKIE = "TalvelixApiSession";
        static readonly string[] CONFIG_PAGES = { "rtd_config", "field_config", "splash_screen_config" };

        readonly HttpListener m_listener = new HttpListener();
        readonly string m_dataDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");
        readonly ConcurrentDictionary<string, Session> m_sessions = new ConcurrentDictionary<string, Session>();
        readonly ConcurrentDictionary<string, XmlSerializer> m_serializers = new ConcurrentDictionary<string, XmlSerializer>();
        XElement m_data;
        FieldConfig m_fieldConfig;
        ApiVersion m_version;

        class Session
        {
            public string Key, AuthName, UserName;
            public DateTime LastUse;
        }

        /// <summary>One SOAP call: its parameters, header and session.</summary>
        class Call
        {
            public HttpListenerContext Context;
            public XmlElement Element;
            public ApiSoapHeader Header;
            public Session Session;
        }

        public ApiServer(int port)
        {
            m_listener.Prefixes.Add(String.Format("http://127.0.0.1:{0}/", port));
            load();
        }

        /// <summary>Reads the data and field config and composes the data plug-ins anew.</summary>
        void load()
        {
            m_data = XDocument.Load(Path.Combine(m_dataDir, "stand_in_data.xml")).Root;
            XElement server = m_data.Element("Server");
            m_version = new ApiVersion((string)server.Attribute("version")) { MinimalMajorVersion = (int)server.Attribute("minimalMajorVersion"), MinimalMinorVersion = (int)server.Attribute("minimalMinorVersion") };
            FieldConfig fieldConfig = ObjectXmlSerializationHelper<FieldConfig>.loadFromString(File.ReadAllText(Path.Combine(m_dataDir, "field_config.xml")));
            fieldConfig.performPostSerialisationProcessing();
            m_fieldConfig = fieldConfig;
            PluginDataProviderConfig.RegisterProviders(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plugins"));
        }

        public void Start()
        {
            m_listener.Start();
            new Thread(() =>
            {
                while (m_listener.IsListening)
                {
                    HttpListenerContext context = m_listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => handle(context));
                }
            }) { IsBackground = true }.Start();
        }

        void handle(HttpListenerContext context)
        {
            try
            {
                string path = context.Request.Url.AbsolutePath;
                string page = Path.GetFileNameWithoutExtension(path);
                if (context.Request.HttpMethod == "POST" && path.Equals("/TalvelixApi/Api.asmx", StringComparison.OrdinalIgnoreCase))
                {
                    handleSoap(context);
                }
                else if (context.Request.HttpMethod == "GET" && path.StartsWith("/TalvelixApi/") && path.EndsWith(".aspx") && CONFIG_PAGES.Contains(page))
                {
                    writeBody(context.Response, File.ReadAllBytes(Path.Combine(m_dataDir, page + ".xml")));
                }
                else
                {
                    context.Response.StatusCode = 404;
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine(ex);
                try { context.Response.StatusCode = 500; }
                catch (InvalidOperationException) { }   // the response had begun
            }
            finally
            {
                try { context.Response.Close(); }
                catch (Exception) { }   // the client has gone
            }
        }

        void handleSoap(HttpListenerContext context)
        {
            var document = new XmlDocument();
            document.Load(context.Request.InputStream);
            var namespaces = new XmlNamespaceManager(document.NameTable);
            namespaces.AddNamespace("soap", SOAP_NS);
            namespaces.AddNamespace("api", NS);
            var call = new Call
            {
                Context = context,
                Element = (XmlElement)document.SelectSingleNode("/soap:Envelope/soap:Body/*", namespaces),
            };
            var header = (XmlElement)document.SelectSingleNode("/soap:Envelope/soap:Header/api:ApiSoapHeader", namespaces);
            if (header != null)
                call.Header = (ApiSoapHeader)serializer(typeof(ApiSoapHeader), header.LocalName).Deserialize(new XmlNodeReader(header));
            call.Session = findSession(context.Request.Cookies[SESSION_COOKIE]);

            string method = call.Element.LocalName;
            try
            {
                if (method != "getApiVersion")
                    checkVersion(call.Header);
                Type type;
                object result = invoke(method, call, out type);
                ApiSoapHeader outHeader = method == "heartBeat" ? statusHeader(call.Header) : null;
                writeEnvelope(context.Response, outHeader, w =>
                {
                    w.WriteStartElement(method + "Response", NS);
                    if (type != null)
                        serializer(type, method + "Result").Serialize(w, result);
                    w.WriteEndElement();
                });
            }
            catch (Exception ex)
            {
                try
                {
                    ApiExceptionFactory.throwExceptionToSoap(ex);
                }
                catch (SoapException fault)
                {
                    context.Response.StatusCode = 500;
                    writeEnvelope(context.Response, null, w =>
                    {
                        w.WriteStartElement("soap", "Fault", SOAP_NS);
                        w.WriteElementString("faultcode", "soap:" + fault.Code.Name);
                        w.WriteElementString("faultstring", fault.Message);
                        w.WriteElementString("faultactor", fault.Actor);
                        fault.Detail.WriteTo(w);
                        w.WriteEndElement();
                    });
                }
            }
        }

        /// <summary>Runs a web method of ApiClient; type is the type of its result, null for void.</summary>
        object invoke(string method, Call c, out Type type)
        {
            type = null;
            switch (method)
            {
                case "login":
                    startSession(c, authenticate(c, param<string>(c, "username"), user => (string)user.Attribute("password") == param<string>(c, "password")));
                    return null;
                case "validate":
                    string username = param<string>(c, "username"), password = param<string>(c, "password");
                    authenticate(c, username, user => (string)user.Attribute("password") == password);
                    type = typeof(string);
                    return passwordHash(username, password);
                case "loginHashed":
                    string name = param<string>(c, "username");
                    startSession(c, authenticate(c, name, user => passwordHash(name, (string)user.Attribute("password")) == param<string>(c, "passwordHash")));
                    return null;
                case "logout":
                    Session ended;
                    m_sessions.TryRemove(requireSession(c).Key, out ended);
                    return null;
                case "emulateUserAccount":
                    string authUser = param<string>(c, "authenticatedUsername"), emulated = param<string>(c, "emulatedUsername");
                    checkEmulation(c, findUser(authUser), emulated);
                    type = typeof(string);
                    return String.Format("{0}[{1}]", authUser, emulated);
                case "getEmulatedUsernames":
                    type = typeof(List<string>);
                    return findUser(requireSession(c).AuthName).Elements("Emulates").Select(e => e.Value).ToList();
                case "canEmulateFromCurrentLocation":
                    type = typeof(bool);
                    // Asked before login as well (the login dialog offers emulation by it): then
                    // whether any user may emulate from the caller's address.
                    return c.Session != null ? canEmulateFromHere(c, findUser(c.Session.AuthName))
                        : m_data.Element("Users").Elements("User").Any(user => canEmulateFromHere(c, user));
                case "getData":
                    type = typeof(Query);
                    return getData(c, param<Query>(c, "query"));
                case "getDataUpdateDates":
                    type = typeof(DataUpdateInfoList);
                    return updateDates(c, new DataUpdateQuery { DataType = DataType.Data.ToString() });
                case "getDataUpdateDatesForType":
                    type = typeof(DataUpdateInfoList);
                    return updateDates(c, new DataUpdateQuery { DataType = param<DataType>(c, "updateType").ToString() });
                case "getDataUpdateDatesFromQuery":
                    type = typeof(DataUpdateInfoList);
                    return updateDates(c, param<DataUpdateQuery>(c, "updateQuery"));
                case "getUserEmail":
                    type = typeof(string);
                    return (string)sessionUser(c).Attribute("email");
                case "getApiVersion":
                    type = typeof(ApiVersion);
                    return m_version;
                case "getLatestDataDate":
                    type = typeof(DateTime?);
                    return updateDates(c, new DataUpdateQuery { DataType = DataType.Data.ToString() }).Select(u => (DateTime?)u.DataDate).Max();
                case "getEarliestDataDate":
                    type = typeof(DateTime?);
                    return updateDates(c, new DataUpdateQuery { DataType = DataType.Data.ToString() }).Select(u => (DateTime?)u.DataDate).Min();
                case "getLatestIntradayDataDate":
                    type = typeof(DateTime?);
                    return updateDates(c, new DataUpdateQuery { DataType = DataType.IntradayData.ToString() }).Select(u => (DateTime?)u.DataDate).Max();
                case "getLatestDataPublishDate":
                    type = typeof(DateTime?);
                    return updateDates(c, new DataUpdateQuery { DataType = DataType.Data.ToString() }).Select(u => (DateTime?)u.LastUpdateDate).Max();
                case "getHasPermission":
                    type = typeof(bool);
                    return hasCategory(permissions(c), param<string>(c, "category"));
                case "getPermissionedCategories":
                    IPluginDataPermission[] granted = permissions(c);
                    type = typeof(string[]);
                    return (param<string[]>(c, "categories") ?? new string[0]).Where(category => hasCategory(granted, category)).ToArray();
                case "getClientType":
                    type = typeof(string);
                    return (string)sessionUser(c).Attribute("clientType");
                case "getClientDataVisibility":
                    type = typeof(bool);
                    return (bool)sessionUser(c).Attribute("clientDataVisibility");
                case "heartBeat":
                    requireSession(c);
                    type = typeof(bool);
                    return true;
                case "clearDataCache":
                    if (!(bool)findUser(requireSession(c).AuthName).Attribute("admin"))
                        throw new NoApiPermissionException("Only server administrators may clear the data cache.");
                    load();
                    return null;
            }
            throw new ApiException("Unknown web method " + method);
        }

        #region Users and sessions

        XElement findUser(string name)
        {
            return m_data.Element("Users").Elements("User").FirstOrDefault(u => String.Equals((string)u.Attribute("name"), name, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The hash that validate hands out and loginHashed takes instead of the password.</summary>
        static string passwordHash(string username, string password)
        {
            using (var sha = SHA256.Create())
                return Convert.ToBase64String(sha.ComputeHash(Encoding.UTF8.GetBytes(username.ToLowerInvariant() + ":" + password)));
        }

        /// <summary>
        /// Checks the login name ("user", or "user[emulatedUser]" as emulateUserAccount gives it)
        /// and the password of the authenticated user; the user logged in must have API access.
        /// </summary>
        Session authenticate(Call c, string loginName, Func<XElement, bool> passwordMatches)
        {
            loginName = loginName ?? String.Empty;
            string authName = loginName, userName = loginName;
            int sep = loginName.IndexOf('[');
            if (sep > 0 && loginName.EndsWith("]"))
            {
                authName = loginName.Substring(0, sep);
                userName = loginName.Substring(sep + 1, loginName.Length - sep - 2);
            }
            XElement authUser = findUser(authName);
            if (authUser == null || !passwordMatches(authUser))
                throw new AuthenticationException();
            if (userName != authName)
                checkEmulation(c, authUser, userName);
            var session = new Session { AuthName = (string)authUser.Attribute("name"), UserName = (string)findUser(userName).Attribute("name"), LastUse = DateTime.Now };
            if (!hasCategory(permissions(session), String.Empty))
                throw new NoApiPermissionException();
            return session;
        }

        void checkEmulation(Call c, XElement authUser, string emulated)
        {
            if (authUser == null || findUser(emulated) == null || !authUser.Elements("Emulates").Any(e => e.Value.Equals(emulated, StringComparison.OrdinalIgnoreCase)))
                throw new EmulationException("This account may not emulate " + emulated + ".");
            if (!canEmulateFromHere(c, authUser))
                throw new EmulationException("Emulation is not allowed from this location.");
        }

        static bool canEmulateFromHere(Call c, XElement authUser)
        {
            string address = c.Context.Request.RemoteEndPoint.Address.ToString();
            return ((string)authUser.Attribute("emulateFrom") ?? String.Empty).Split(',').Any(a => a.Trim() == address);
        }

        void startSession(Call c, Session session)
        {
            session.Key = Guid.NewGuid().ToString("N");
            m_sessions[session.Key] = session;
            c.Context.Response.SetCookie(new Cookie(SESSION_COOKIE, session.Key, "/"));
        }

        /// <summary>The session of the cookie, unless it has been idle longer than the data allows.</summary>
        Session findSession(Cookie cookie)
        {
            Session session;
            if (cookie == null || !m_sessions.TryGetValue(cookie.Value, out session))
                return null;
            if (session.LastUse.AddMinutes((int)m_data.Element("Server").Attribute("sessionMinutes")) < DateTime.Now)
            {
                m_sessions.TryRemove(cookie.Value, out session);
                return null;
            }
            session.LastUse = DateTime.Now;
            return session;
        }

        Session requireSession(Call c)
        {
            if (c.Session == null)
                throw new LoginExpiredException("Your session has expired. Please log in again.");
            return c.Session;
        }

        XElement sessionUser(Call c)
        {
            return findUser(requireSession(c).UserName);
        }

        void checkVersion(ApiSoapHeader header)
        {
            if (header != null && header.ApiVersion != null && !m_version.isCompatible(header.ApiVersion))
                throw new IncompatibleVersionException();
        }

        /// <summary>
        /// The caller's header with the server status: STOPPING from the warning time before the
        /// maintenance window in the data (duration: the warning minutes), STOPPED during it.
        /// </summary>
        ApiSoapHeader statusHeader(ApiSoapHeader header)
        {
            header = header ?? new ApiSoapHeader();
            header.StatusType = "RUNNING";
            XElement maintenance = m_data.Element("Server").Element("Maintenance");
            if (maintenance != null)
            {
                DateTime start = (DateTime)maintenance.Attribute("start");
                int minutes = (int)maintenance.Attribute("minutes"), warning = (int)maintenance.Attribute("warningMinutes");
                if (DateTime.Now >= start.AddMinutes(-warning) && DateTime.Now < start.AddMinutes(minutes))
                {
                    bool stopped = DateTime.Now >= start;
                    header.StatusType = stopped ? "STOPPED" : "STOPPING";
                    header.StatusStartTime = stopped ? start : start.AddMinutes(-warning);
                    header.StatusDuration = stopped ? minutes : warning;
                    header.StatusMessage = maintenance.Value;
                }
            }
            return header;
        }

        #endregion

        #region Data through the plug-ins

        PluginContext pluginContext(Session session)
        {
            return new PluginContext(session.UserName, (string)findUser(session.UserName).Attribute("password"));
        }

        IPluginDataPermission[] permissions(Session session)
        {
            return PluginDataProviderConfig.GetInstance().GetAllDataPermissions(pluginContext(session));
        }

        IPluginDataPermission[] permissions(Call c)
        {
            return permissions(requireSession(c));
        }

        static bool hasCategory(IPluginDataPermission[] permissions, string category)
        {
            return permissions.Any(p => p != null && p.HasCategory(category ?? String.Empty));
        }

        DataUpdateInfoList updateDates(Call c, DataUpdateQuery query)
        {
            PluginContext context = pluginContext(requireSession(c));
            var list = new DataUpdateInfoList();
            foreach (IPluginDataProviderFactory factory in PluginDataProviderConfig.GetInstance().GetAllDataProviders())
            {
                IPluginDataUpdateHandler handler = factory.GetDataUpdateHandler(context, query.DataType);
                if (handler != null)
                {
                    foreach (DataUpdateInfo info in handler.getDataUpdates(query))
                        list.Add(info);
                }
            }
            return list;
        }

        /// <summary>
        /// Fills in the query it was sent: each item is matched to a data definition of the method
        /// by its identifiers and read through the data plug-in; errors go on the query, item,
        /// field or date they concern.
        /// </summary>
        Query getData(Call c, Query query)
        {
            Session session = requireSession(c);
            ApiMethodDefinition method = m_fieldConfig.MethodDefinitions.findDataDefinitionSet(query.MethodName ?? String.Empty);
            if (method == null)
            {
                query.Errors.Add(ApiErrors.ERROR_CODE_INAPPLICABLE_METHOD);
                return query;
            }
            PluginContext context = pluginContext(session);
            IPluginDataPermission[] granted = permissions(session);
            string currencyIso = c.Header != null ? c.Header.ClientCurrencyISO : null;
            foreach (var items in query.Items.GroupBy(item => method.findDataDefinition(item)))
            {
                ApiDataDefinition definition = items.Key;
                if (definition == null)
                {
                    foreach (QueryItem item in items)
                        item.Errors.Add(ApiErrors.ERROR_CODE_INVALID_ID_TYPE);
                    continue;
                }
                query.DataName = query.DataName ?? definition.Namespace;
                IPluginDataProvider provider = PluginDataProviderConfig.GetInstance().GetAllDataProviders()
                    .Select(factory => factory.GetDataProvider(context, definition)).First(p => p != null);
                provider.initialise(items);
                foreach (QueryItem item in items)
                {
                    if (!provider.setItemContext(item))
                    {
                        item.Errors.Add(ApiErrors.ERROR_CODE_NOT_FOUND);
                        continue;
                    }
                    foreach (QueryField field in item.Fields)
                    {
                        ApiProperty property = definition.Properties.Find(field.Name ?? String.Empty);
                        bool filterValid = true;
                        if (property == null)
                            field.Errors.Add(ApiErrors.ERROR_CODE_INVALID_FIELD);
                        else if (!hasCategory(granted, property.Category))
                            field.Errors.Add(ApiErrors.ERROR_CODE_NO_PERMISSION);
                        else if (!String.IsNullOrEmpty(field.Modifier) && !property.supportsModifier(field.Modifier.Split(':')[0].Trim()))   // "NAME: value"
                            field.Errors.Add(ApiErrors.ERROR_CODE_INVALID_MODIFIER);
                        else if (!provider.isPropertySupported(property))
                            field.Errors.Add(ApiErrors.ERROR_CODE_INAPPLICABLE_FIELD);
                        else if (!provider.setFilterContext(field.Filter, out filterValid) || !filterValid)
                            field.Errors.Add(ApiErrors.ERROR_CODE_INVALID_FILTER_VALUE);
                        if (field.HasErrors)
                            continue;
                        foreach (QueryDate date in field.Dates)
                        {
                            if (property.LatestDataOnly && date.Date != QueryDate.DATE_LATEST)
                                date.Errors.Add(ApiErrors.ERROR_CODE_LATEST_DATA_ONLY);
                            else if (!provider.setDateContext(date.Date))
                                date.Errors.Add(ApiErrors.ERROR_CODE_INVALID_DATE);
                            else
                                date.Result = provider.getResult(property, field.Modifier, currencyIso, date.Errors);
                        }
                    }
                }
            }
            return query;
        }

        #endregion

        #region SOAP reading and writing

        /// <summary>An XmlSerializer for a parameter or result element of the given name in the service namespace.</summary>
        XmlSerializer serializer(Type type, string elementName)
        {
            return m_serializers.GetOrAdd(type.FullName + "|" + elementName,
                _ => new XmlSerializer(type, null, new Type[0], new XmlRootAttribute(elementName) { Namespace = NS, IsNullable = !type.IsValueType || Nullable.GetUnderlyingType(type) != null }, NS));
        }

        T param<T>(Call c, string name)
        {
            XmlElement element = c.Element.ChildNodes.OfType<XmlElement>().FirstOrDefault(e => e.LocalName == name);
            return element == null ? default(T) : (T)serializer(typeof(T), name).Deserialize(new XmlNodeReader(element));
        }

        void writeEnvelope(HttpListenerResponse response, ApiSoapHeader header, Action<XmlWriter> body)
        {
            var stream = new MemoryStream();
            using (XmlWriter w = XmlWriter.Create(stream, new XmlWriterSettings { Encoding = new UTF8Encoding(false) }))
            {
                w.WriteStartDocument();
                w.WriteStartElement("soap", "Envelope", SOAP_NS);
                w.WriteAttributeString("xmlns", "xsi", null, XmlSchema.InstanceNamespace);
                w.WriteAttributeString("xmlns", "xsd", null, XmlSchema.Namespace);
                if (header != null)
                {
                    w.WriteStartElement("soap", "Header", SOAP_NS);
                    serializer(typeof(ApiSoapHeader), "ApiSoapHeader").Serialize(w, header);
                    w.WriteEndElement();
                }
                w.WriteStartElement("soap", "Body", SOAP_NS);
                body(w);
                w.WriteEndElement();
                w.WriteEndElement();
            }
            writeBody(response, stream.ToArray());
        }

        static void writeBody(HttpListenerResponse response, byte[] body)
        {
            response.ContentType = "text/xml; charset=utf-8";
            response.ContentLength64 = body.Length;
            response.OutputStream.Write(body, 0, body.Length);
        }

        #endregion
    }
}
