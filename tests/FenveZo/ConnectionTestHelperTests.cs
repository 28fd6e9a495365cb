/*
 * Runs ConnectionTestHelper's simple and full connection tests against the RtdTestServer fixture
 * and checks the events they raise, and also checks LogFileHelper's list of log files. The
 * constructor runs before each test. It gives fresh preferences and stores the analyst login in
 * RegistryHelper, then records every Start, Fail and End event as one string, so tests can count
 * and read them in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixComAddin;
using Sollavo.TalvelixRtdServer;
using SollavoTalvelix.Tests.ClientCommon;
using SollavoTalvelix.Tests.Rtd;
using Welmedex.FenveZo;
using Xunit;

namespace SollavoTalvelix.Tests.FenveZo
{
    /// <summary>Welmedex.FenveZo's connection tests against the API stand-in and the RTD server it creates by
    /// ProgId, as the example program runs them.</summary>
    [Collection("Rtd")]
    public class ConnectionTestHelperTests
    {
        /// <summary>
        /// xUnit creates a new class instance for each test, so this list starts empty every time.
        /// </summary>
        readonly List<string> m_events = new List<string>();
        readonly ConnectionTestHelper m_helper;

        public ConnectionTestHelperTests(RtdTestServer api)
        {
            PreferencesTests.UseNewPreferencesFolder();
            var registry = new RegistryHelper();
            registry.UserName = "analyst";
            // The stored hash is what the server's validate returns for these credentials, so the
            // helper's login passes the server's check.
            registry.PasswordHash = api.Server.NewClient().validate("analyst", "Harbour-42");
            m_helper = new ConnectionTestHelper();
            m_helper.ConnectionTestStart += (sender, e) => m_events.Add("Start: " + e.Message);
            m_helper.ConnectionTestFail += (sender, e) => m_events.Add("Fail: " + e.Message);
            m_helper.ConnectionTestEnd += (sender, e) => m_events.Add("End: " + e.Message);
        }

        [Fact]
        public void RunSimpleTest_reports_the_server_API_version()
        {
            m_helper.RunSimpleTest();

            // Two events means Start and End, with no Fail between them.
            Assert.Equal(2, m_events.Count);
            Assert.StartsWith("Start: ----Starting", m_events[0]);
            Assert.StartsWith("End: ", m_events[1]);
            Assert.Contains("API Version 4.2", m_events[1]);
        }

        /// <summary>A query timeout of 0 in the preferences leaves the local config's timeout.</summary>
        [Fact]
        public void RunSimpleTest_with_a_zero_timeout_preference_uses_the_local_timeout()
        {
            // The next test's constructor makes a new preferences folder, so this 0 does not carry
            // over.
            Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance().QueryTimeout = 0;
            m_helper.RunSimpleTest();
            Assert.Contains("API Version 4.2", m_events.Last());
        }

        [Fact]
        public void RunTest_drives_the_RTD_server_and_reports_its_values_and_log()
        {
            using (new Dialogs())
            {
                m_helper.RunTest();
            }

            Assert.Equal(2, m_events.Count);   // no Fail
            string report = m_events[1];
            Assert.Contains("RTD Server Version = 4.2", report);
            // The instrument lookup is expected to miss, and the miss shows as a text value in the
            // report rather than as a Fail event.
            Assert.Contains("RTD Instrument Name = #DX: NOT FOUND#", report);
            Assert.Contains("RTD Exchange Rate = 0.788", report);
            Assert.Contains("[INFO] BATCH QUERY: 1 topics", report);   // from the RTD server's log file
            Assert.EndsWith("---ObreNex Toolkit connection test completed---", report);
        }

        [Fact]
        public void LogFileHelper_lists_the_loader_logs_and_the_newest_application_log()
        {
            // addin_config.xml ships with Sollavo.TalvelixComAddin; until it is beside the add-in, its defaults serve.
            string config = AddinConfig.GetFileName();
            // The file is created only when absent, and the flag makes finally delete only what
            // this test created.
            bool written = !File.Exists(config);
            if (written)
                File.WriteAllText(config, "<Config />");
            try
            {
                AddinConfig.init();
                // Writing a message now creates today's ApplicationLog file, so the third list
                // entry can be predicted from the logger name and today's date.
                var logging = new RtdLogging("LogFileHelperTest", AddinConfig.Instance.LogDirectoryName);
                RtdLogging.LogMessage(logging, "written now");
                logging.Close();
                string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
                string loaderLogs = Path.Combine(documents, AddinConfig.Instance.LoaderLogDirectoryName);

                List<string> files = LogFileHelper.GetLogFileList();

                // The two loader logs come first, registrator before loader, under the loader
                // folder in Documents; the application log follows at index 2.
                Assert.Equal(new[] { Path.Combine(loaderLogs, "adxregistrator.log"), Path.Combine(loaderLogs, "adxloader.log") }, files.Take(2));
                Assert.Equal(Path.Combine(documents, AddinConfig.Instance.LogDirectoryName, "ApplicationLog_LogFileHelperTest_" + DateTime.Now.ToString("yyyyMMdd") + ".txt"), files[2]);
            }
            finally
            {
                if (written)
                    File.Delete(config);
            }
        }
    }
}
