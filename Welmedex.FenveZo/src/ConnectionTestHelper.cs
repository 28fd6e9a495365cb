/*
 * Runs a connection test for the toolkit and reports progress through three events: Start when a
 * run begins, Fail with exception details, and End with the accumulated log. RunTest drives a COM
 * RTD server through a sequence of start, subscribe, heartbeat, refresh, disconnect and terminate
 * calls. It then appends matching lines from the newest ApplicationLog file. RunSimpleTest instead
 * builds a ProxyHelper whose callback queries the API version. Both paths write diagnostic lines
 * into one shared StringBuilder, whose text becomes the body of the End event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using NSpring.Logging;
using System.Reflection;
using System.IO;
using Sollavo.TalvelixClientCommon.DataModel;
using Microsoft.Win32;
using System.Web.Services.Protocols;
using System.Web;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiClient;
using Sollavo.TalvelixClientCommon;

namespace Welmedex.FenveZo
{
    public class ConnectionTestHelper
    {
        /// <summary>
        /// Set by RunSimpleTest before InitialiseConnection; getApiVersion reads its Proxy, so that
        /// callback relies on this field being assigned first.
        /// </summary>
        private ProxyHelper m_proxyHelper;

        /// <summary>
        /// Collects every line written by Log, including lines forwarded from ProxyHelper.
        /// RunSimpleTest clears it but testRTD does not, so repeated RTD runs on the same instance
        /// accumulate earlier output.
        /// </summary>
        StringBuilder m_logBuilder = new StringBuilder();

        public ConnectionTestHelper()
        {
            // Runs once per instance, before any test method reads Preferences.getInstance().
            Preferences.initConfig(null);
        }

        public event ConnectionTestStartEventHandler ConnectionTestStart;
        protected virtual void OnConnectionTestStart(string message)
        {
            // Copying the delegate to a local means a subscriber removed between the null check
            // and the call cannot cause a NullReferenceException.
            var handler = ConnectionTestStart;
            if (handler != null)
                handler(this, new ConnectionTestStartEventArgs(message));
        }

        public event ConnectionTestEndEventHandler ConnectionTestEnd;
        protected virtual void OnConnectionTestEnd(string message)
        {
            var handler = ConnectionTestEnd;
            if (handler != null)
                handler(this, new ConnectionTestEndEventArgs(message));
        }

        public event ConnectionTestFailEventHandler ConnectionTestFail;
        protected virtual void OnConnectionTestFail(string message)
        {
            var handler = ConnectionTestFail;
            if (handler != null)
                handler(this, new ConnectionTestFailEventArgs(message));
        }

        /// <summary>
        /// RunTest pairs this ProgID with "MSFRTD.UpdateEvent", the ProgId declared on
        /// TestUpdateEvent, which becomes the callback object passed to ServerStart.
        /// </summary>
        private const string RTDProgID = "GARRALINCalderaRtdServer";

        /// <summary>
        /// Blocks the caller for at least ten seconds, because testRTD sleeps through five
        /// two-second heartbeat rounds.
        /// </summary>
        public void RunTest(bool integrated = false)
        {
            testRTD(RTDProgID, "MSFRTD.UpdateEvent");
        }

        public void RunSimpleTest()
        {
            // The Start event is raised before the buffer is cleared, which loses nothing because
            // logStartMessage raises an event rather than writing to the buffer.
            logStartMessage();

            try
            {
                m_logBuilder.Clear();    // Remove any previous messages to definitively show current test's progress

                // getApiVersion is handed over as a callback taking an object, and it only acts
                // when that argument is a non-empty string URL. On success the End event is raised
                // from getApiVersion, not from this method.
                m_proxyHelper = new ProxyHelper(getApiVersion, RtdLocalConfig.Instance);
                m_proxyHelper.LogError += proxyHelper_LogError;
                m_proxyHelper.LogMessage += proxyHelper_LogMessage;

                m_proxyHelper.InitialiseConnection(RtdLocalConfig.Instance.ApiUrl);
            }
            catch (Exception ex)
            {
                // Only failures in setup or InitialiseConnection reach here; the test is then
                // reported as Fail followed by End, so listeners still receive a completion
                // message.
                OnConnectionTestFail(string.Format("{0}{1}{2}{3}{4}", ex.Message, Environment.NewLine, ex.StackTrace, Environment.NewLine, Environment.NewLine));
                OnConnectionTestEnd(string.Format("{0}{1}{2}{3}", m_logBuilder.ToString(), Environment.NewLine, Environment.NewLine, "---ObreNex Toolkit connection test completed---"));
            }

        }

        private void logStartMessage()
        {
            string bitVersion = "32";
            // IntPtr.Size is 8 in a 64-bit process and 4 in a 32-bit one, so the message shows the
            // bitness the test runs under.
            if (IntPtr.Size == 8)
            {
                bitVersion = "64";
            }

            OnConnectionTestStart(string.Format("----Starting {0} bit {1}", bitVersion, "ObreNex Toolkit connection test---", Environment.NewLine));
        }

        private void getApiVersion(object data)
        {
            // A null, empty or non-string argument leaves the method with no event raised.
            var url = data as string;
            ApiVersion apiVersion = null;
            if (!string.IsNullOrEmpty(url))
            {
                // Uses 30000 ms when neither timeout is positive. Otherwise the preference wins
                // when it is positive: preference 0 or -1 with local config 10000 gives 10000.
                int queryTimeout = (RtdLocalConfig.Instance.QueryTimeout <= 0 && Preferences.getInstance().QueryTimeout <= 0 ? 30000 : (Preferences.getInstance().QueryTimeout > 0 ? Preferences.getInstance().QueryTimeout : RtdLocalConfig.Instance.QueryTimeout));

                //API
                ApiClient apiClient = new ApiClient(url, queryTimeout);
                // The proxy from m_proxyHelper is applied only when the local config enables the
                // LAN override; otherwise no proxy is assigned here.
                if (RtdLocalConfig.Instance.EnableLanOverride)
                {
                    apiClient.Proxy = m_proxyHelper.Proxy;
                }
                apiVersion = apiClient.getApiVersion();

                // The End message is the buffered log, a line such as "API Version 2.1", a blank
                // line and the completion marker.
                OnConnectionTestEnd(string.Format("{0}{1}{2}{3}{4}{5}",
                    m_logBuilder.ToString(),
                    Environment.NewLine,
                    string.Format("API Version {0}.{1}", apiVersion.MajorVersion, apiVersion.MinorVersion),
                    Environment.NewLine,
                    Environment.NewLine,
                    "---ObreNex Toolkit connection test completed---"));
            }
        }

        /// <summary>
        /// Reads the log lines whose timestamp is at or after the start of the test run.
        /// </summary>
        /// <returns>The matching log lines.</returns>
        private string getLogMessagesFromLogFile(FileInfo logFile, DateTime runStartTime)
        {
            StringBuilder logMessageBuilder = new StringBuilder();

            string line;
            using (StreamReader logFileReader = new StreamReader(logFile.FullName))
            {
                // Read just those log lines that appear as a result of executing this test run.
                while ((line = logFileReader.ReadLine()) != null)
                {
                    // Only lines with at least 23 characters can carry the timestamp prefix.
                    // Shorter lines are dropped, as are longer ones whose first 23 characters
                    // don't parse as a date in the current culture, even if they belong to this
                    // run.
                    if (line.Length >= 23)
                    {
                        DateTime logLineDate;
                        if (DateTime.TryParse(line.Substring(0, 23), out logLineDate))
                        {
                            // runStartTime comes from DateTime.Now in testRTD, so lines stamped in
                            // local time at or after the run's start are kept.
                            if (logLineDate >= runStartTime)
                            {
                                logMessageBuilder.AppendLine(line);
                            }
                        }
                    }
                }
            }

            return logMessageBuilder.ToString();
        }

        #region Test RTD

        private void testRTD(string rtdProgID, string rtdUpdateEventProgID)
        {
            logStartMessage();

            // Captured before the COM server is created, so that log lines produced by the run
            // pass the filter in getLogMessagesFromLogFile.
            DateTime runStartTime = DateTime.Now;

            try
            {
                //To call members on a COM object, it must first be instantiated by using the Activator.CreateInstance method.
                //It can then be referenced by using a variable declared as Object, and members of the COM object can then be 
                //called by using the InvokeMember method.
                object rtdServer = Activator.CreateInstance(Microsoft.Office.Interop.Excel.ProgIds.GetTypeFromProgID(rtdProgID));
                // Log writes only to m_logBuilder, not to a file.
                Log(Level.Debug, "RTD", "rtdServer = {0}", rtdServer.ToString());

                object updateEvent = Activator.CreateInstance(Microsoft.Office.Interop.Excel.ProgIds.GetTypeFromProgID(rtdUpdateEventProgID));
                Log(Level.Debug, "RTD", "updateEvent = {0}", updateEvent.ToString());

                //ServerStart
                object[] args = new object[] { updateEvent };
                // The update event object is the callback given to the server, and the later
                // ConnectData, Heartbeat and RefreshData calls run against the started server.
                InvokeMethod("ServerStart", rtdServer, args, "Result");

                // Test subscribing to multiple services/topics at once
                bool neverListSubscription = true;
                // Post-increment makes the keys 1 to 5 in insertion order. Each key doubles as the
                // topic ID passed to ConnectData and matched against RefreshData results.
                int subscriberID = 1;
                Dictionary<int, Tuple<string, object[]>> subscribers = new Dictionary<int, Tuple<string, object[]>>();
                subscribers.Add(subscriberID++, Tuple.Create("Server Url", new object[] { "SysInfo", "", "serverUrl" }));
                subscribers.Add(subscriberID++, Tuple.Create("Server Version", new object[] { "SysInfo", "", "serverVersion" }));
                subscribers.Add(subscriberID++, Tuple.Create("Client Version", new object[] { "SysInfo", "", "clientVersion" }));
                subscribers.Add(subscriberID++, Tuple.Create("Instrument Name", new object[] { "GroupData", "", "InstrumentName", "", "", "ANY", "MSFT", "DATATYPE", "INSTRUMENT" }));
                subscribers.Add(subscriberID++, Tuple.Create("Exchange Rate", new object[] { "Rates", "", "ExchangeRate", "", "", "CURRENCYISO", "GBP", "DATATYPE", "CURRENCY" }));

                foreach (int id in subscribers.Keys)
                {
                    Tuple<string, object[]> subscriber = subscribers[id];
                    // ConnectData receives the topic ID, that topic's parameter strings and the
                    // neverListSubscription flag, in that order.
                    var connectDataArgs = new object[] { id, subscriber.Item2, neverListSubscription };
                    InvokeMethod("ConnectData", rtdServer, connectDataArgs, subscriber.Item1);
                }

                int heartbeatedTimes = 0;
                // Five rounds, each preceded by a two-second sleep, give the server about ten
                // seconds to deliver values.
                while (heartbeatedTimes < 5)
                {
                    System.Threading.Thread.Sleep(2 * 1000);
                    heartbeatedTimes++;

                    // Send the mandatory heartbeat message.  We don't expect a return value.
                    InvokeMethod("Heartbeat", rtdServer, null, "Result");

                    // Read the new/available topic values.  We always expect back an array of object arrays.  The first 
                    // object array will contain the list of topic IDs, the second object array will contain the array of
                    // topic values.  The rest of the object arrays case be ignored.
                    int connectMode = 0;
                    // connectMode is passed as RefreshData's single argument and is not read back
                    // afterwards.
                    var refreshArgs = new object[] { connectMode };
                    // Passing null as valueName makes InvokeMethod skip its result log line; the
                    // values are logged per topic below instead. A result that is not a
                    // two-dimensional object array becomes null, and that round is skipped.
                    object[,] refreshedTopics = InvokeMethod("RefreshData", rtdServer, refreshArgs, null) as object[,];
                    if (refreshedTopics != null && refreshedTopics.Length > 0)
                    {
                        // Dimension 1 indexes topics, so for three returned topics
                        // GetUpperBound(1) is 2 and the loop visits columns 0, 1 and 2.
                        int upperBound = refreshedTopics.GetUpperBound(1);  // Only the SEGMENT should be bounded

                        // Each array segment has the topic ID as the 1st element, the topic value as the 2nd element
                        for (int i = 0; i <= upperBound; i++)
                        {
                            // The cast throws if the server returns a topic ID boxed as a type
                            // other than int, and that exception ends the test through the catch
                            // below.
                            int topicID = (int)refreshedTopics.GetValue(0, i);
                            // IDs not subscribed here are ignored.
                            if (subscribers.ContainsKey(topicID))
                            {
                                Log(Level.Debug, "RTD", "{0} = {1}", subscribers[topicID].Item1, refreshedTopics.GetValue(1, i));
                            }
                        }
                    }
                }//end while

                // Every subscribed topic is disconnected before ServerTerminate, mirroring the
                // ConnectData loop.
                foreach (int id in subscribers.Keys)
                {
                    var disconnectDataArgs = new object[] { id };
                    InvokeMethod("DisconnectData", rtdServer, disconnectDataArgs, "Result");
                }

                //ServerTerminate
                InvokeMethod("ServerTerminate", rtdServer, null, "Result");
            }
            catch (Exception ex)
            {
                // A failure anywhere from COM creation through ServerTerminate lands here and
                // skips the remaining calls, but the finally block still runs.
                OnConnectionTestFail(string.Format("{0}{1}{2}{3}{4}", ex.ToString(), Environment.NewLine, ex.StackTrace, Environment.NewLine, Environment.NewLine));
            }
            finally
            {
                // Reads the newest ApplicationLog file in the Personal folder's "GARRALIN Caldera Toolkit"
                // directory. If no such file exists, only the in-memory log is reported.
                FileInfo mostRecentlyCreatedLogFile = SharedHelper.GetMostRecentLogFile(LogDirectoryPath);
                string logs = string.Empty;
                if (mostRecentlyCreatedLogFile != null)
                {
                    logs = getLogMessagesFromLogFile(mostRecentlyCreatedLogFile, runStartTime);
                }

                var resultDetail = string.Format("{0}{1}{2}{3}{4}",
                    m_logBuilder.ToString(),
                    Environment.NewLine,
                    logs,
                    Environment.NewLine,
                    "---ObreNex Toolkit connection test completed---");

                // End is raised on success and failure alike, so a failed run raises Fail and then
                // End.
                OnConnectionTestEnd(resultDetail);
            }
        }

        /// <summary>
        /// Logs the call with its arguments and invokes the named public instance method by late
        /// binding, which reaches COM objects through their dispatch interface. It then logs the
        /// result under valueName unless valueName is null.
        /// </summary>
        private object InvokeMethod(string method, object server, object[] parameters = null, string valueName = "Result")
        {
            string paramText = string.Empty;
            if (parameters != null)
            {
                StringBuilder paramBuilder = new StringBuilder();
                foreach (var parameter in parameters)
                {
                    if (parameter is object[])
                    {
                        // Nested arrays are joined with "|", so the arguments {1,
                        // {"SysInfo","","serverUrl"}, true} are written as
                        // "1,SysInfo||serverUrl,True".
                        paramBuilder.AppendFormat(",{0}", String.Join("|", parameter as object[]));
                    }
                    else
                    {
                        paramBuilder.AppendFormat(",{0}", parameter.ToString());
                    }
                }
                // Every parameter was prefixed with a comma, so starting at index 1 removes the
                // leading one.
                paramText = paramBuilder.ToString(1, paramBuilder.Length - 1);
            }
            Log(Level.Debug, "RTD", "{0}({1})", method, paramText);

            object result = server.GetType().InvokeMember(
                    method,
                    BindingFlags.InvokeMethod | BindingFlags.Public | BindingFlags.Instance,
                    null,
                    server,
                    parameters
                );

            if (valueName != null)
            {
                // A null result, as from a method with no return value, is logged as "void".
                string logResult = "void";
                if (result != null)
                {
                    if (result is object[,])
                    {
                        // Two-dimensional results are flattened in row-major order, so a two-row
                        // refresh result lists all topic IDs first and then all values.
                        logResult = String.Join(",", (result as object[,]).Cast<object>().ToArray());
                    }
                    else
                    {
                        logResult = result.ToString();
                    }
                }

                Log(Level.Debug, "RTD", "{0} = {1}", valueName, logResult);
            }
            return result;
        }

        /// <summary>
        /// Resolves to the same folder under the user's Personal folder on every call; the newest
        /// ApplicationLog file there supplies the file-based part of the RTD report.
        /// </summary>
        private string LogDirectoryPath { get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GARRALIN Caldera Toolkit"); } }

        private void Log(Level logLevel, string category, string format, params object[] args)
        {
            // Each entry becomes one line of the form "[level] category message", with args
            // applied to format first.
            m_logBuilder.AppendLine(String.Format("[{0}] {1} {2}", logLevel, category, String.Format(format, args)));
        }
        #endregion

        private void proxyHelper_LogMessage(Level logLevel, string message)
        {
            // Proxy messages land in the same buffer as the RTD lines, under the category "Proxy",
            // so they appear in the End message.
            Log(logLevel, "Proxy", message);
        }

        void proxyHelper_LogError(Exception ex)
        {
            // Proxy errors raise Fail only; no End event is raised from here.
            OnConnectionTestFail(string.Format("{0}{1}{2}", ex.Message, Environment.NewLine, ex.StackTrace));
        }
    }
}
