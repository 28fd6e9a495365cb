/*
 * The tests cover configuration loading: the log config with environment-variable expansion and
 * reload on change, the XML merge helper, merge-format Config subclasses, the search for the
 * environment identification file, and application info and status. Each instance works in a fresh
 * temp directory that is deleted on dispose. The write helper back-dates file times, so a later
 * write always looks newer and triggers a reload. Tests that expand variables swap in a fresh
 * ConfigEnvironment.Instance and restore the previous one in finally, so other tests keep theirs.
 */
using System;
using System.IO;
using NSpring.Logging;
using Sollavo.Import.DataFeed.Logging;
using Sollavo.Util.Application;
using Sollavo.Util.Configuration;
using Sollavo.Util.Configuration.DataModel;
using Sollavo.Util.Logging;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    /// <summary>
    /// Membership in the LogHelper collection keeps this class from running in parallel with other
    /// classes in that collection; one test here replaces the static LogHelper.Log.
    /// </summary>
    [Collection("LogHelper")]
    public class ConfigurationTests : IDisposable
    {
        readonly string m_dir = Path.Combine(Path.GetTempPath(), "sollavo-config-" + Guid.NewGuid().ToString("N"));

        public ConfigurationTests() { Directory.CreateDirectory(m_dir); }

        public void Dispose() { Directory.Delete(m_dir, true); }

        /// <summary>
        /// minutesAgo moves the file time into the past; a file written 10 minutes ago and then
        /// rewritten with the default 0 gets a newer time, which the reload checks detect.
        /// </summary>
        string write(string name, string text, int minutesAgo = 0)
        {
            string path = Path.Combine(m_dir, name);
            File.WriteAllText(path, text);
            File.SetLastWriteTime(path, DateTime.Now.AddMinutes(-minutesAgo));
            return path;
        }

        [Fact]
        public void LogConfigLoadsWithVariablesAndReloadsWhenTheFileChanges()
        {
            // The variable is set process-wide and is not removed afterwards.
            System.Environment.SetEnvironmentVariable("SOLLAVO_IMPORT_LOGS", "/var/log/import");
            write("log_config.xml", "<LogConfig><ReloadDelay>0</ReloadDelay><LogDirectory>%SOLLAVO_IMPORT_LOGS%</LogDirectory>" +
                "<LogDatabaseLevelDescription>warning</LogDatabaseLevelDescription><LogReportLevelName>trade_report</LogReportLevelName>" +
                "<LogReportLevelPriority>45</LogReportLevelPriority></LogConfig>", 10);
            ConfigEnvironment previous = ConfigEnvironment.Instance;
            ConfigEnvironment.Instance = new ConfigEnvironment();
            try
            {
                LogConfig.initConfig(m_dir);
                LogConfig config = LogConfig.getInstance();
                Assert.Equal("/var/log/import", config.LogDirectory);
                // The file names no log file, so the default name applies.
                Assert.Equal("import.txt", config.LogFileName);
                Assert.Same(Level.Warning, config.LogDatabaseLevel);
                // The configured name comes back upper-cased, with priority 45.
                Assert.Equal("TRADE_REPORT", config.LogReportLevel.Name);
                Assert.Equal(45, config.LogReportLevel.Priority);
                // The clone shares the same level object rather than a copy.
                Assert.Same(config.LogReportLevel, config.Clone().LogReportLevel);
                // While the file is unchanged, getInstance returns the same object.
                Assert.Same(config, LogConfig.getInstance());

                write("log_config.xml", "<LogConfig><LogFileName>prices.txt</LogFileName></LogConfig>");
                // With a ReloadDelay of 0 and a newer file time, getInstance reloads right away;
                // omitted settings fall back to defaults: a null directory and Verbose for the
                // database level.
                config = LogConfig.getInstance();
                Assert.Equal("prices.txt", config.LogFileName);
                Assert.Null(config.LogDirectory);
                Assert.Same(Level.Verbose, config.LogDatabaseLevel);

                write("log_config.xml", "<LogConfig><LogDirectory>%SOLLAVO_NOT_SET%</LogDirectory></LogConfig>");
                // An unset variable makes initialisation throw, and the exception lists every
                // missing name.
                var missing = Assert.Throws<MissingEnvironmentVariableException>(() => LogConfig.initConfig(m_dir));
                Assert.Equal(new[] { "SOLLAVO_NOT_SET" }, missing.MissingVariables);
                Directory.Delete(m_dir, true);
                // With no directory, initialisation must fail; the directory is created again so
                // Dispose can delete it.
                Assert.ThrowsAny<Exception>(() => LogConfig.initConfig(m_dir));
                Directory.CreateDirectory(m_dir);
            }
            finally
            {
                ConfigEnvironment.Instance = previous;
            }
        }

        [Fact]
        public void MergeHelperCombinesListedFiles()
        {
            // Feeds are keyed by name and Users by the combined domain and login. The parts are
            // read in list order. broken.xml is malformed and missing.xml does not exist, yet Load
            // still returns a document.
            string merge = write("merge.xml", "<Config><MergeElement name='Feeds' key='name'/><MergeElement name='Users' key='domain+login'/>" +
                "<MergeFile name='a.xml'/><MergeFile name='b.xml'/><MergeFile name='broken.xml'/><MergeFile name='missing.xml'/>" +
                "<Feeds><Feed name='fx' url='old'/></Feeds></Config>", 30);
            write("a.xml", "<X><Feeds><Feed name='fx' url='new'/><Feed name='rates' url='r'/></Feeds><Users><User domain='eu' login='ann'/></Users></X>", 20);
            string b = write("b.xml", "<X><Users><User domain='us' login='ann'/></Users></X>", 5);
            write("broken.xml", "<X><Feeds>", 40);

            var ignored = XmlMergeHelper.Load(merge, XmlMergeHelper.DuplicateAction.Ignore);
            // Ignore keeps the first fx, the merge file's own url 'old', and adds the new key
            // rates.
            Assert.Equal("old,r", string.Join(",", System.Linq.Enumerable.Select(ignored.Root.Element("Feeds").Elements(), e => (string)e.Attribute("url"))));
            // The two ann users differ in domain, so the composite key keeps both.
            Assert.Equal(2, System.Linq.Enumerable.Count(ignored.Root.Element("Users").Elements()));
            var overridden = XmlMergeHelper.Load(merge, XmlMergeHelper.DuplicateAction.Override);
            // Override lets the later entry from a.xml replace fx's url with 'new'.
            Assert.Equal("new,r", string.Join(",", System.Linq.Enumerable.Select(overridden.Root.Element("Feeds").Elements(), e => (string)e.Attribute("url"))));
            // The default load rejects the duplicate fx key, and the message names both the
            // element and the key.
            var duplicate = Assert.Throws<ApplicationException>(() => XmlMergeHelper.LoadAsString(merge));
            Assert.Contains("Feeds with keys fx", duplicate.Message);
            // b.xml, written 5 minutes ago, is newer than the merge file (30), a.xml (20) and
            // broken.xml (40), so its time is the one returned.
            Assert.Equal(File.GetLastWriteTime(b), XmlMergeHelper.GetLastWriteTime(merge));
        }

        /// <summary>
        /// The Config subclass reads feeds.xml from the given directory; check exposes the
        /// protected checkInstance, which hands back the instance to use from then on, reloaded
        /// when the files have changed.
        /// </summary>
        public class MergedFeeds : Config
        {
            public class Feed { [System.Xml.Serialization.XmlAttribute] public string name; }
            public System.Collections.Generic.List<Feed> Feeds = new System.Collections.Generic.List<Feed>();
            public MergedFeeds() { }
            public MergedFeeds(string dir, bool isMergeFileFormat = true, bool isEnvVarReplacementAllowed = true)
                : base(dir, "feeds.xml", isMergeFileFormat, isEnvVarReplacementAllowed) { }
            public static MergedFeeds check(MergedFeeds feeds) { return (MergedFeeds)checkInstance(feeds); }
            public string Names { get { return string.Join(",", Feeds.ConvertAll(f => f.name)); } }
        }

        [Fact]
        public void MergeFormatConfigReloadsWhenAMergedPartOrTheMergeFileChanges()
        {
            const string MERGE = "<MergedFeeds><ReloadDelay>0</ReloadDelay><MergeElement name='Feeds' key='name'/><MergeFile name='fx.xml'/></MergedFeeds>";
            write("feeds.xml", MERGE, 30);
            write("fx.xml", "<X><Feeds><Feed name='fx'/></Feeds></X>", 20);
            var feeds = (MergedFeeds)new MergedFeeds(m_dir).load();
            Assert.Equal("fx", feeds.Names);
            // Only the merged part changes; its new time is still in the past but newer than
            // before, so the next check reloads.
            write("fx.xml", "<X><Feeds><Feed name='fx'/><Feed name='rates'/></Feeds></X>", 10);
            feeds = MergedFeeds.check(feeds);
            Assert.Equal("fx,rates", feeds.Names);
            // The merge file itself is rewritten; the earlier delay of 0 allows an immediate
            // reload, which also picks up the new delay of 1.
            write("feeds.xml", MERGE.Replace("<ReloadDelay>0", "<ReloadDelay>1"));
            feeds = MergedFeeds.check(feeds);
            Assert.Equal(new object[] { 1, "fx,rates" }, new object[] { feeds.ReloadDelay, feeds.Names });
        }

        [Fact]
        public void ConfigWithoutVariableReplacementKeepsItWhenReloaded()
        {
            // The feed list is left open so that each write can append its own entries and closing
            // tags.
            const string FEEDS = "<MergedFeeds><ReloadDelay>0</ReloadDelay><Feeds><Feed name='%SOLLAVO_NOT_SET%'/>";
            write("feeds.xml", FEEDS + "</Feeds></MergedFeeds>", 30);
            ConfigEnvironment previous = ConfigEnvironment.Instance;
            ConfigEnvironment.Instance = new ConfigEnvironment();
            try
            {
                // With variable replacement turned off, the unset variable stays literal instead
                // of throwing as it did for the log config, and it stays literal after the reload.
                var feeds = (MergedFeeds)new MergedFeeds(m_dir, false, false).load();
                write("feeds.xml", FEEDS + "<Feed name='rates'/></Feeds></MergedFeeds>");
                feeds = MergedFeeds.check(feeds);
                Assert.Equal("%SOLLAVO_NOT_SET%,rates", feeds.Names);
            }
            finally
            {
                ConfigEnvironment.Instance = previous;
            }
        }

        [Fact]
        public void EnvironmentIdentificationIsSearchedUpToTheTopDirectory()
        {
            string app = Path.Combine(m_dir, "apps", "import");
            Directory.CreateDirectory(app);
            // The search starts at the app directory and stops at the apps directory, where no
            // identification file exists; the message names the starting directory.
            var notFound = Assert.Throws<EnvironmentConfigException>(() => EnvironmentConfigHelper.InitialiseEnvironmentConfig(Path.Combine(m_dir, "apps"), app));
            Assert.Contains(app, notFound.Message);

            // Written in the test root, two levels above the app directory, which the next search
            // is allowed to reach.
            write("EnvironmentIdentificationConfig.xml", "<EnvironmentIdentificationConfig><EnvironmentConfigPathSystemVariable>SOLLAVO_ENV_CONFIG</EnvironmentConfigPathSystemVariable>" +
                "<EnvironmentNamespace>prod.eu</EnvironmentNamespace></EnvironmentIdentificationConfig>");
            // Found two levels up and logged; the path of the environment config is then read
            // from the machine-level variable, which Mono has only on Windows.
            var log = new ListLog();
            // The static log is replaced only inside try and reset in finally, so later code does
            // not write into this list.
            LogHelper.Log = log;
            Exception noMachineVariable;
            try
            {
                noMachineVariable = Assert.Throws<EnvironmentConfigException>(() => EnvironmentConfigHelper.InitialiseEnvironmentConfig(m_dir, app));
            }
            finally
            {
                LogHelper.Log = null;
            }
            Assert.Contains("SystemVariable: SOLLAVO_ENV_CONFIG", log.Text.ToString());
            Assert.Contains("'prod.eu'", noMachineVariable.Message);
            // The outer message names the environment namespace, and the inner exception gives the
            // variable that could not be read.
            Assert.Equal("Missing system variable 'SOLLAVO_ENV_CONFIG'", noMachineVariable.InnerException.Message);
        }

        [Fact]
        public void ApplicationInfoAndStatus()
        {
            System.Environment.SetEnvironmentVariable("SOLLAVO_SUPPORT", "help@example.com");
            ConfigEnvironment previous = ConfigEnvironment.Instance;
            ConfigEnvironment.Instance = new ConfigEnvironment();
            ApplicationInfo info;
            try
            {
                // Surrounding spaces are trimmed from the name, type 2 maps to APPLICATION_EXE,
                // and the root URL defaults to "/".
                info = ApplicationInfo.fromXml("<ApplicationInfo><ApplicationName> Talvelix </ApplicationName><SupportEmail>%SOLLAVO_SUPPORT%</SupportEmail>" +
                    "<ApplicationType>2</ApplicationType></ApplicationInfo>");
            }
            finally
            {
                ConfigEnvironment.Instance = previous;
            }
            Assert.Equal("Talvelix", info.Name);
            Assert.Equal("help@example.com", info.SupportEmail);
            Assert.Equal(ApplicationInfo.APPLICATION_EXE, info.ApplicationType);
            Assert.Equal("/", info.ApplicationRootUrl);
            // Empty input gives null, not an exception.
            Assert.Null(ApplicationInfo.fromXml(""));
            ApplicationInfo copy = ApplicationInfo.fromXml(info.toXml());
            Assert.Equal("help@example.com", copy.SupportEmail);
            // CompanyLongName was not in the input, yet a default value survives the round trip.
            Assert.Equal("Example Holdings Limited", copy.CompanyLongName);

            var status = new ApplicationStatus { Status = ApplicationStatus.STATUS_RESTARTING, StatusDuration = 30, StartTime = DateTime.Now.AddMinutes(-10) };
            // A 30-minute restart that began 10 minutes ago leaves about 20 minutes; the lower
            // bound allows for time spent running the test.
            Assert.InRange(status.getTimeLeft().TotalMinutes, 19.9, 20);
            status.StartTime = DateTime.Now.AddHours(-1);
            // Once the duration has passed, the time left is clamped to zero instead of going
            // negative.
            Assert.Equal(TimeSpan.Zero, status.getTimeLeft());
        }
    }
}
