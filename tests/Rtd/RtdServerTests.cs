/*
 * Tests the RTD server through two entry points: rtd goes through Excel's WorksheetFunction.RTD,
 * while Host calls ConnectData and RefreshData itself and keeps the values by topic ID. Before
 * each test the constructor gives the server a fresh preferences folder and stored analyst
 * credentials; clearCredentials empties them where a test needs the login dialog. Tests that
 * change the local config, the server's data file or process settings put them back in finally.
 * Results are checked through cell values, the messages Dialogs records and the server's log lines
 * since a start time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Microsoft.Office.Interop.Excel;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixRtdServer;
using SollavoTalvelix.Tests.ClientCommon;
using Xunit;

namespace SollavoTalvelix.Tests.Rtd
{
    /// <summary>
    /// Sollavo.TalvelixRtdServer's RtdServer started as Excel starts it: through the Excel stand-in's RTD function, or
    /// called directly with an update event of the test's own where the test needs to see what
    /// RefreshData hands over; the API stand-in answers (RtdTestServer).
    /// </summary>
    [Collection("Rtd")]
    public class RtdServerTests
    {
        /// <summary>
        /// Program ID handed to every RTD call.
        /// </summary>
        const string PROG_ID = "GARRALINCalderaRtdServer";
        /// <summary>
        /// Cell values the server returns for a data topic still being fetched, for topics asked
        /// while offline, and for command topics such as Refresh, Login and Logout.
        /// </summary>
        const string PENDING = "#DX: PENDING#";
        const string OFFLINE = "#DX: OFFLINE MODE#";
        const string NON_DATA = "#DX: NON-DATA METHOD#";
        /// <summary>
        /// The layout every data topic here uses: method, date, field, two empty arguments,
        /// identifier kind and identifier.
        /// </summary>
        static readonly object[] HRBF_PRICE = { "GroupData", "2024-03-04", "Price", "", "", "TICKER", "HRBF" };

        readonly RtdTestServer m_api;

        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts with this preferences
        /// folder and registry state.
        /// </summary>
        public RtdServerTests(RtdTestServer api)
        {
            m_api = api;
            PreferencesTests.UseNewPreferencesFolder();
            var registry = new RegistryHelper();
            registry.UserName = "analyst";
            // The stored hash is the one validate returns for these credentials, which lets a
            // server start log in without the dialog.
            registry.PasswordHash = m_api.Server.NewClient().validate("analyst", "Harbour-42");
        }

        /// <summary>
        /// Empties both values, so the next server start shows the Credentials dialog.
        /// </summary>
        static void clearCredentials()
        {
            var registry = new RegistryHelper();
            registry.UserName = String.Empty;
            registry.PasswordHash = String.Empty;
        }

        /// <summary>Excel with no UI thread of its own: RTD updates arrive on the thread pool.</summary>
        static Application newExcel()
        {
            // The context is cleared only around the constructor and restored in finally, even if
            // construction throws.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try { return new Application(); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        static object rtd(Application excel, params object[] topics)
        {
            // The empty string goes ahead of the topics: rtd(excel, "SysInfo", "", "UserName")
            // passes PROG_ID with {"", "SysInfo", "", "UserName"}.
            return excel.WorksheetFunction.RTD(PROG_ID, new object[] { "" }.Concat(topics).ToArray());
        }

        /// <summary>Excel's side of a server called directly: the values RefreshData hands over
        /// after each UpdateNotify, by topic ID.</summary>
        sealed class Host : IRTDUpdateEvent
        {
            public readonly RtdServer Server = new RtdServer();
            public readonly Dictionary<int, object> Values = new Dictionary<int, object>();
            /// <summary>
            /// Raised by UpdateNotify on the server's threads and read by Next on the test thread,
            /// hence Interlocked; Values is touched only from the test thread.
            /// </summary>
            int m_notified;

            public void UpdateNotify()
            {
                Interlocked.Increment(ref m_notified);
            }

            public object Connect(int id, params object[] topics)
            {
                // ConnectData takes the topics as a ref Array together with a ref getNewValues
                // flag; its return value is the topic's first value, such as PENDING.
                Array strings = topics;
                bool getNewValues = true;
                return Server.ConnectData(id, ref strings, ref getNewValues);
            }

            /// <summary>Waits for the topic's next value.</summary>
            public object Next(int id, int seconds = 20)
            {
                // Removed first so that a value from an earlier update cannot end the wait.
                Values.Remove(id);
                Assert.True(RtdTestServer.Until(() =>
                {
                    // Exchange reads and resets the count, so several notifications lead to a
                    // single RefreshData call.
                    if (Interlocked.Exchange(ref m_notified, 0) > 0)
                    {
                        int count = 0;
                        // RefreshData returns a 2 by count array, with topic IDs in row 0 and
                        // values in row 1; a later value for the same ID overwrites an earlier
                        // one.
                        Array data = Server.RefreshData(ref count);
                        for (int i = 0; i < count; i++)
                            Values[(int)data.GetValue(0, i)] = data.GetValue(1, i);
                    }
                    return Values.ContainsKey(id);
                }, seconds), "no value for topic " + id);
                return Values[id];
            }
        }

        [Fact]
        public void Start_logs_in_through_the_login_dialog_and_then_with_the_remembered_credentials()
        {
            // Without stored credentials the first start opens the Credentials dialog, which
            // Dialogs fills in with Remember me checked.
            clearCredentials();
            using (var dialogs = new Dialogs())
            {
                Application excel = newExcel();
                Assert.Equal("analyst", rtd(excel, "SysInfo", "", "UserName"));
                excel.Quit();
                // The login dialog has no message label, so Dialogs records its name and title.
                Assert.Equal(new[] { "Credentials: GARRALIN Caldera Toolkit" }, dialogs.Messages);
                Assert.Equal("analyst", new RegistryHelper().UserName);

                excel = newExcel();
                Assert.Equal("analyst", rtd(excel, "SysInfo", "", "UserName"));
                excel.Quit();
                // The second start finds the remembered credentials and opens no further dialog.
                Assert.Single(dialogs.Messages);
            }
        }

        [Fact]
        public void An_incompatible_version_offers_the_upgrade_and_keeps_the_server_offline_without_login()
        {
            // The shipped text is kept so that finally can write it back unchanged.
            string shipped = File.ReadAllText(RtdLocalConfig.GetFileName());
            XDocument local = XDocument.Parse(shipped, LoadOptions.PreserveWhitespace);
            // MajorVersion is set to 3; PreserveWhitespace keeps the file's layout for the save.
            local.Root.Element("ApiVersion").SetAttributeValue("MajorVersion", 3);
            local.Save(RtdLocalConfig.GetFileName());
            clearCredentials();
            try
            {
                // Declines the download, confirms not installing, and leaves the offline notice to
                // the default OK.
                using (var dialogs = new Dialogs((form, message) =>
                    message.EndsWith("Would you like to download this now?") ? "No"
                    : message.StartsWith("Are you sure you do not want to install") ? "Yes" : null))
                {
                    Application excel = newExcel();
                    Assert.Equal(OFFLINE, rtd(excel, HRBF_PRICE));
                    // The topic is still OFFLINE a second later.
                    Thread.Sleep(1000);
                    Assert.Equal(OFFLINE, rtd(excel, HRBF_PRICE));
                    excel.Quit();

                    string[] messages = dialogs.Messages;
                    Assert.Equal(3, messages.Length);   // no login dialog
                    Assert.Contains("You must update to the latest version to use the GARRALIN Caldera Toolkit.", messages[0]);
                    Assert.Equal("Are you sure you do not want to install the GARRALIN Caldera Toolkit?", messages[1]);
                    Assert.StartsWith("You are now in offline mode and will be unable to use", messages[2]);
                }
            }
            finally
            {
                File.WriteAllText(RtdLocalConfig.GetFileName(), shipped);
                RtdLocalConfig.init();
            }
        }

        [Fact]
        public void Data_topics_of_every_method_are_pending_then_answered_in_a_batch_per_method()
        {
            // Twelve topics over nine methods, four of them GroupData; the Intraday and Pending
            // topics leave the date empty. The array keys compare by reference, which is enough
            // because the keys are only enumerated.
            var topics = new Dictionary<object[], object>
            {
                { HRBF_PRICE, 4.18 / 0.7880 },
                { new object[] { "GroupData", "2024-03-04", "InstrumentName", "", "", "TICKER", "HRBF" }, "Harbour Foods plc" },
                { new object[] { "GroupData", "2024-03-04", "NoSuchField", "", "", "TICKER", "HRBF" }, "#DX: INVALID FIELD#" },
                { new object[] { "GroupData", "2024-03-04", "Price", "", "", "TICKER", "NOSUCH" }, "#DX: NOT FOUND#" },
                { new object[] { "ClientData", "2024-03-04", "Position", "", "", "TICKER", "HRBF" }, 52000.0 },
                { new object[] { "ClientVarianceData", "2024-03-04", "PositionChange", "", "", "ISIN", "US66503N1028" }, 2000.0 },
                { new object[] { "IMData", "2024-03-04", "Holding", "", "", "SEDOL", "B7HRBF4" }, 0.0168 },
                { new object[] { "PublicData", "2024-03-01", "SharesOutstanding", "", "", "ANY", "NWMT" }, 1150000000.0 },
                { new object[] { "Rates", "2024-03-01", "ExchangeRate", "", "", "CURRENCYISO", "EUR" }, 0.9240 },
                { new object[] { "AccountPerformance", "2024-03-04", "Return", "", "", "ACCOUNT", "ACC-1001" }, -0.0017 },
                { new object[] { "Intraday", "", "LastPrice", "", "", "TICKER", "HRBF" }, 4.21 / 0.7880 },
                { new object[] { "Pending", "", "PendingVolume", "", "", "TICKER", "NWMT" }, 150000.0 },
            };
            // Taken before Excel starts so that LogSince covers every batch the test causes.
            DateTime start = DateTime.Now;
            using (new Dialogs())
            {
                Application excel = newExcel();
                try
                {
                    // Every first call returns PENDING, including the invalid field and the
                    // unknown ticker, which are answered only after their batch.
                    foreach (object[] topic in topics.Keys)
                        Assert.Equal(PENDING, rtd(excel, topic));
                    // Polls until no topic is PENDING; the calls that follow then read the
                    // answered values.
                    Assert.True(RtdTestServer.Until(() => topics.Keys.All(topic => !PENDING.Equals(rtd(excel, topic)))));
                    foreach (var topic in topics)
                    {
                        object value = rtd(excel, topic.Key);
                        if (topic.Value is double)
                            Assert.Equal((double)topic.Value, Convert.ToDouble(value), 6);
                        else
                            Assert.Equal(topic.Value, value);
                    }
                }
                finally
                {
                    excel.Quit();
                }
            }
            // One batch per method gives nine lines, and the GroupData batch holds its four
            // topics.
            string[] batches = RtdTestServer.LogSince(start).Where(line => line.Contains("BATCH QUERY")).ToArray();
            Assert.Equal(9, batches.Length);
            Assert.Contains(batches, line => line.EndsWith("BATCH QUERY: 4 topics"));
        }

        [Fact]
        public void SysInfo_fields_are_answered_at_once()
        {
            using (new Dialogs())
            {
                Application excel = newExcel();
                try
                {
                    // SysInfo topics take a field name after an empty argument; each field is
                    // checked on its first call, with no PENDING step.
                    Func<string, object> field = name => rtd(excel, "SysInfo", "", name);
                    Assert.Equal("4.2", field("ClientVersion"));
                    Assert.Equal(m_api.Url, field("ServerUrl"));
                    Assert.Equal("4.2", field("ServerVersion"));
                    Assert.True(DateTime.Now - DateTime.Parse((string)field("SessionStart")) < TimeSpan.FromMinutes(1));
                    Assert.Equal(new DateTime(2024, 3, 4), field("LatestDataDate"));
                    Assert.Equal(new DateTime(2023, 1, 3), field("EarliestDataDate"));
                    Assert.Equal(new DateTime(2024, 3, 5), field("LatestIntradayDataDate"));
                    Assert.Equal("analyst", field("UserName"));
                    Assert.Equal("ASSETMANAGER", field("ClientType"));
                    Assert.Equal("http://127.0.0.1:8085/templates/Client_Group_IM_Intraday_Pending_Performance_Public_Rates/ASSETMANAGER/Yes", field("TemplatesUrl"));
                    Assert.Equal("USD", field("ClientCurrency"));
                    // HasPermission takes a method name after a semicolon and answers the strings
                    // True or False; without a name, like a missing field, it reports insufficient
                    // parameters.
                    Assert.Equal("True", field("HasPermission;Rates"));
                    Assert.Equal("False", field("HasPermission;Internal"));
                    Assert.Equal("#DX: INSUFFICIENT PARAMETERS SPECIFIED#", field("HasPermission"));
                    Assert.Equal("#DX: INVALID SYSTEM INFO FIELD#", field("Weather"));
                    Assert.Equal("#DX: INSUFFICIENT PARAMETERS SPECIFIED#", rtd(excel, "SysInfo", ""));
                }
                finally
                {
                    excel.Quit();
                }
            }
        }

        [Fact]
        public void Login_logout_and_refresh_topics_and_disconnected_topics()
        {
            using (var dialogs = new Dialogs())
            {
                var host = new Host();
                // Host receives the server's UpdateNotify calls, so Next can pull each update with
                // RefreshData.
                Assert.Equal(1, host.Server.ServerStart(host));
                try
                {
                    Assert.Equal(PENDING, host.Connect(1, HRBF_PRICE));
                    Assert.Equal(4.18 / 0.7880, (double)host.Next(1), 6);

                    // Refresh is a command topic: it answers NON_DATA and queries topic 1 again,
                    // which Next waits for.
                    Assert.Equal(NON_DATA, host.Connect(2, "Refresh"));
                    Assert.Equal(4.18 / 0.7880, (double)host.Next(1), 6);
                    Assert.Equal("#DX: INVALID DATE SPECIFIED#", host.Connect(3, "Refresh", "someday"));

                    // Logging in while already logged in only shows a notice.
                    Assert.Equal(NON_DATA, host.Connect(4, "Login"));
                    Assert.Equal("You are currently logged in.", dialogs.Messages.Last());

                    Assert.Equal(NON_DATA, host.Connect(5, "Logout"));
                    // Skip(1) passes over the earlier notice; Dialogs answers Yes to the
                    // confirmation.
                    Assert.Equal(new[] { "Are you sure you wish to log out?", "You have been successfully logged out." }, dialogs.Messages.Skip(1));
                    Assert.Equal(String.Empty, new RegistryHelper().UserName);
                    // Once logged out, a new data topic answers OFFLINE and is answered later,
                    // after a login.
                    Assert.Equal(OFFLINE, host.Connect(6, "GroupData", "2024-03-04", "Volume", "", "", "TICKER", "HRBF"));

                    Assert.Equal(NON_DATA, host.Connect(7, "Login"));
                    // The logout cleared the stored user name, so this login opens the Credentials
                    // dialog.
                    Assert.Equal(new[] { "Credentials: GARRALIN Caldera Toolkit", "You have been successfully logged in." }, dialogs.Messages.Skip(3));
                    Assert.Equal(980000.0, host.Next(6));   // the topic asked for offline

                    // Disconnecting topic 1 and clearing Values leaves only updates delivered
                    // after the dated Refresh: topic 6 comes back, and topic 1 must not.
                    host.Server.DisconnectData(1);
                    Thread.Sleep(1000);
                    host.Values.Clear();
                    Assert.Equal(NON_DATA, host.Connect(8, "Refresh", "2024-03-04"));
                    Assert.Equal(980000.0, host.Next(6));
                    Assert.False(host.Values.ContainsKey(1));
                }
                finally
                {
                    host.Server.ServerTerminate();
                }
            }
        }

        [Fact]
        public void Heartbeat_goes_offline_when_the_server_stops_answering_and_online_when_it_answers_again()
        {
            using (var relay = new Relay(m_api.Url))
            using (var dialogs = new Dialogs())
            {
                // The server is pointed at the relay and the config saved, so stopping the relay
                // cuts the server off; finally points it back.
                RtdLocalConfig.Instance.ApiUrl = relay.Url;
                RtdLocalConfig.saveXmlToFilePreserveFormatting();
                var host = new Host();
                try
                {
                    // The offline and online notices are shown on the server's timer thread, a pool
                    // thread. WinForms would leave its context there, and Mono's HttpWebRequest,
                    // which waits on its own async work, would then wait for it until the timeout.
                    System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = false;
                    Assert.Equal(1, host.Server.ServerStart(host));
                    Assert.Equal(PENDING, host.Connect(1, HRBF_PRICE));
                    Assert.Equal(4.18 / 0.7880, (double)host.Next(1), 6);
                    Assert.Equal(1, host.Server.Heartbeat());   // Excel's check that the server lives

                    relay.Stop();   // more failed heartbeats than HeartbeatFailureTolerance, then the notice
                    Assert.True(RtdTestServer.Until(() => dialogs.Messages.Any(m => m.StartsWith("An error occurred while attempting to connect to the server."))));
                    // Once offline, a new data topic answers OFFLINE.
                    Assert.Equal(OFFLINE, host.Connect(2, "GroupData", "2024-03-04", "Volume", "", "", "TICKER", "HRBF"));

                    // The relay listens again on the same port, so the configured URL works again.
                    relay.Start();
                    Assert.True(RtdTestServer.Until(() => dialogs.Messages.Contains("You are now online.")));
                    Assert.Equal(980000.0, host.Next(2));   // the topic asked for offline
                }
                finally
                {
                    host.Server.ServerTerminate();
                    RtdLocalConfig.Instance.ApiUrl = m_api.Url;
                    RtdLocalConfig.saveXmlToFilePreserveFormatting();
                    System.Windows.Forms.WindowsFormsSynchronizationContext.AutoInstall = true;
                }
            }
        }

        [Fact]
        public void Polling_for_data_updates_queries_the_topics_of_an_updated_date_again()
        {
            // Deleted so that its reappearance marks the first completed update check.
            string archive = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GARRALIN Caldera Toolkit", "DataUpdateInfoData.xml");
            File.Delete(archive);
            // The original data file text, written back in finally.
            string data = File.ReadAllText(m_api.DataFile("stand_in_data.xml"));
            using (new Dialogs())
            {
                var host = new Host();
                Assert.Equal(1, host.Server.ServerStart(host));
                try
                {
                    Assert.Equal(PENDING, host.Connect(1, "GroupData", "2024-03-04", "Volume", "", "", "TICKER", "ALPC"));
                    Assert.Equal(610000.0, host.Next(1));
                    Assert.True(RtdTestServer.Until(() => File.Exists(archive)));   // first check: nothing new

                    // The server publishes a new volume for that date; its update time lies a
                    // little ahead, so the next check is sure to be older than it.
                    XDocument changed = XDocument.Parse(data);
                    // Single throws unless exactly one entity has this dxlid; its Volume for the
                    // date is the 610000 read above.
                    XElement alpc = changed.Root.Element("Entities").Elements().Single(e => (string)e.Attribute("dxlid") == "DX00000103");
                    alpc.Elements("Value").Single(v => (string)v.Attribute("field") == "Volume").Value = "720000";
                    changed.Root.Element("Updates").Add(new XElement("Update", new XAttribute("dataType", "Data"), new XAttribute("dataDate", "2024-03-04"),
                        new XAttribute("updated", DateTime.UtcNow.AddSeconds(3)), new XAttribute("dxlid", "DX00000103")));
                    changed.Save(m_api.DataFile("stand_in_data.xml"));
                    // The server's data cache is cleared after the save, and cleared again in
                    // finally after the restore.
                    clearServerCache();

                    // The next poll sees the update, queries topic 1 again and brings back the new
                    // volume.
                    Assert.Equal(720000.0, host.Next(1));
                }
                finally
                {
                    host.Server.ServerTerminate();
                    File.WriteAllText(m_api.DataFile("stand_in_data.xml"), data);
                    clearServerCache();
                }
            }
        }

        void clearServerCache()
        {
            // Logs in as admin with the hash that validate returns, then asks the server to clear
            // its data cache.
            var admin = m_api.Server.NewClient();
            admin.loginHashed("admin", admin.validate("admin", "Alpine-99"));
            admin.clearDataCache();
        }

        [Fact]
        public void ServerTerminate_logs_out_and_removes_the_shared_data_file()
        {
            using (new Dialogs())
            {
                Application excel = newExcel();
                Assert.Equal("analyst", rtd(excel, "SysInfo", "", "UserName"));
                // While Excel runs, the shared data file on disk says the user is logged in.
                Assert.True(SharedData.DeserializeFromXml().IsLoggedIn);

                // Quitting Excel ends the server through ServerTerminate, which deletes the file
                // at StoragePath.
                excel.Quit();
                Assert.False(File.Exists(SharedData.StoragePath));
            }
        }
    }
}
