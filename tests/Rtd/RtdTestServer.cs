using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml.Linq;
using Sollavo.TalvelixClientCommon;
using SollavoTalvelix.Tests.Api;
using Xunit;

namespace SollavoTalvelix.Tests.Rtd
{
    /// <summary>
    /// The RTD server keeps its settings, preferences, shared data file and stored credentials in
    /// static state and per-user files, so its tests run one at a time.
    /// </summary>
    [CollectionDefinition("Rtd", DisableParallelization = true)]
    public class RtdCollection : ICollectionFixture<RtdTestServer> { }

    /// <summary>
    /// The API server stand-in run from a copy of its own, so that a test may change its data,
    /// with rtd_config timings short enough for tests; the client's rtdlocal_config.xml points at
    /// it while the tests run.
    /// </summary>
    public sealed class RtdTestServer : IDisposable
    {
        /// <summary>The RTD server's log lines written since the time given.</summary>
        internal static string[] LogSince(DateTime start)
        {
            string dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GARRALIN Caldera Toolkit");
            string file = new DirectoryInfo(dir).GetFiles("ApplicationLog_RtdServer_*.txt").OrderBy(f => f.LastWriteTime).Last().FullName;
            using (var reader = new StreamReader(new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite)))
            {
                DateTime time;
                return reader.ReadToEnd().Split('\n').Select(line => line.TrimEnd('\r'))
                    .Where(line => line.Length > 23 && DateTime.TryParse(line.Substring(0, 23), out time) && time >= start.AddMilliseconds(-1)).ToArray();
            }
        }

        readonly string m_dir = Path.Combine(Path.GetTempPath(), "rtd-api-" + Guid.NewGuid().ToString("N"));
        readonly string m_shippedLocalConfig = File.ReadAllText(RtdLocalConfig.GetFileName());
        ApiServerFixture m_server;

        public RtdTestServer()
        {
            foreach (string file in Directory.GetFiles(ApiServerFixture.BuiltServerDirectory, "*", SearchOption.AllDirectories))
            {
                string copy = m_dir + file.Substring(ApiServerFixture.BuiltServerDirectory.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(file, copy);
            }
            XDocument config = XDocument.Load(DataFile("rtd_config.xml"));
            setting(config, "LookupTimerFrequencyInMilliseconds", 300);
            setting(config, "ServerHealthCheckFrequencyInMilliseconds", 500);
            setting(config, "RefreshLagPendingCountOverride", 0);   // a burst of topics goes out in one batch
            config.Root.Element("UpdateTypes").Elements().First().SetAttributeValue("RefreshFrequencyInMilliseconds", 1000);
            config.Save(DataFile("rtd_config.xml"));

            m_server = new ApiServerFixture(m_dir);
            RtdLocalConfig.init();
            RtdLocalConfig.Instance.ApiUrl = Url;
            RtdLocalConfig.saveXmlToFilePreserveFormatting();
        }

        static void setting(XDocument config, string name, int value)
        {
            XElement element = config.Root.Element(name);
            if (element == null)
                config.Root.Add(element = new XElement(name));
            element.Value = value.ToString();
        }

        public string Url { get { return m_server.Url; } }

        public string DataFile(string name)
        {
            return Path.Combine(m_dir, "data", name);
        }

        public ApiServerFixture Server { get { return m_server; } }

        public void Dispose()
        {
            m_server.Dispose();
            File.WriteAllText(RtdLocalConfig.GetFileName(), m_shippedLocalConfig);
            RtdLocalConfig.init();
            try { Directory.Delete(m_dir, true); } catch (IOException) { }
        }

        /// <summary>Waits until the condition holds; false after the timeout.</summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Thread.Sleep(100);
            }
            return true;
        }
    }
}
