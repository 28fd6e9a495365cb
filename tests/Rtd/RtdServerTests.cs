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
    /// 008's RtdServer started as Excel starts it: through the Excel stand-in's RTD function, or
    /// called directly with an update event of the test's own where the test needs to see what
    /// RefreshData hands over; the API stand-in answers (RtdTestServer).
    /// </summary>
    [Collection("Rtd")]
    public class RtdServerTests
    {
        const string PROG_ID = "GARRALINCalderaRtdServer";
        const string PENDING = "#DX: PENDING#";
        const string OFFLINE = "#DX: OFFLINE MODE#";
        const string NON_DATA = "#DX: NON-DATA METHOD#";
        static readonly object[] HRBF_PRICE = { "GroupData", "2024-03-04", "Price", "", "", "TICKER", "HRBF" };

        readonly RtdTestServer m_api;

        public RtdServerTests(RtdTestServer api)
        {
            m_api = api;
            PreferencesTests.UseNewPreferencesFolder();
            var registry = new RegistryHelper();
            registry.UserName = "analyst";
            registry.PasswordHash = m_api.Server.NewClient().validate("analyst", "Harbour-42");
        }

        static void clearCredentials()
        {
            var registry = new RegistryHelper();
            registry.UserName = String.Empty;
            registry.PasswordHash = String.Empty;
        }

        /// <summary>Excel with no UI thread of its own: RTD updates arrive on the thread pool.</summary>
        static Application newExcel()
        {
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try { return new Application(); }
            finally { SynchronizationContext.SetSynchronizationContext(context); }
        }

        static object rtd(Application excel, params object[] topics)
        {
            return excel.WorksheetFunction.RTD(PROG_ID, new object[] { "" }.Concat(topics).ToArray());
        }

        /// <summary>Excel's side of a server called directly: the values RefreshData hands over
        /// after each UpdateNotify, by topic ID.</summary>
        sealed class Host : IRTDUpdateEvent
        {
            public readonly RtdServer Server = new RtdServer();
            public readonly Dictionary<int, object> Values = new Dictionary<int, object>();
            int m_notified;

            public void UpdateNotify()
            {
                Interlocked.Increment(ref m_notified);
            }

            public object Connect(int id, params object[] topics)
            {
                Array strings = topics;
                bool getNewValues = true;
                return Server.ConnectData(id, ref strings, ref getNewValues);
            }

            /// <summary>Waits for the topic's next value.</summary>
            public object Next(int id, int seconds = 20)
            {
                Values.Remove(id);
                Assert.True(RtdTestServer.Until(() =>
                {
                    if (Interlocked.Exchange(ref m_notified, 0) > 0)
                    {
                        int count = 0;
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
            clearCredentials();
            using (var dialogs = new Dialogs())
            {
                Application excel = newExcel();
                Assert.Equal("analyst", rtd(excel, "SysInfo", "", "UserName"));
                excel.Quit();
                Assert.Equal(new[] { "Credentials: GARRALIN Caldera Toolkit" }, dialogs.Messages);
                Assert.Equal("analyst", new RegistryHelper().UserName);

                excel = newExcel();
                Assert.Equal("analyst", rtd(excel, "SysInfo", "", "UserName"));
                excel.Quit();
                Assert.Single(dialogs.Messages);
            }
        }

        [Fact]
        public void An_incompatible_version_offers_the_upgrade_and_keeps_the_server_offline_without_login()
        {
            string shipped = File.ReadAllText(RtdLocalConfig.GetFileName());
            XDocument local = XDocument.Parse(shipped, LoadOptions.PreserveWhitespace);
            local.Root.Element("ApiVersion").SetAttributeValue("MajorVersion", 3);
            local.Save(RtdLocalConfig.GetFileName());
            clearCredentials();
            try
            {
                using (var dialogs = new Dialogs((form, message) =>
                    message.EndsWith("Would you like to download this now?") ? "No"
                    : message.StartsWith("Are you sure you do not want to install") ? "Yes" : null))
                {
                    Application excel = newExcel();
                    Assert.Equal(OFFLINE, rtd(excel, HRBF_PRICE));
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
            DateTime start = DateTime.Now;
            using (new Dialogs())
            {
                Application excel = newExcel();
                try
                {
                    foreach (object[] topic in topics.Keys)
                        Assert.Equal(PENDING, rtd(excel, topic));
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
            string[] batches = logSince(start).Where(line => line.Contains("BATCH QUERY")).ToArray();
            Assert.Equal(9, batches.Length);
            Assert.Contains(batches, line => line.EndsWith("BATCH QUERY: 4 topics"));
        }

        /// <summary>The RTD server's log lines written since the time given.</summary>
        static IEnumerable<string> logSince(DateTime start)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GARRALIN Caldera Toolkit");
            string file = new DirectoryInfo(dir).GetFiles("ApplicationLog_RtdServer_*.txt").OrderBy(f => f.LastWriteTime).Last().FullName;
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                DateTime time;
                return reader.ReadToEnd().Split('\n')
                    .Where(line => line.Length > 23 && DateTime.TryParse(line.Substring(0, 23), out time) && time >= start.AddMilliseconds(-1)).ToList();
            }
        }
    }
}
