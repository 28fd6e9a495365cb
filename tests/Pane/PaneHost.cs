using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using ExcelHost;
using Sollavo.TalvelixComAddin;
using Sollavo.TalvelixComAddin.Controls;
using Sollavo.TalvelixRtdServer;
using SollavoTalvelix.Tests.ClientCommon;
using SollavoTalvelix.Tests.Rtd;
using Xunit;
using SollavoTalvelix.Tests.Api;

namespace SollavoTalvelix.Tests.Pane
{
    /// <summary>
    /// Excel's stand-in window with the add-in started in it (as AddinStartTests starts it), the
    /// task pane shown, and the pane's own controls reached by their names.
    /// </summary>
    sealed class PaneHost : IDisposable
    {
        public readonly HostWindow Window = new HostWindow();
        public readonly ActionPane Pane;

        public PaneHost()
        {
            AddinHelper.SharedData = null;   // as in a new Excel process
            Window.Show();
            Window.Start(new AddinModule());
            Pane = Window.Controls.OfType<ActionPane>().Single();
            Pane.Visible = true;
            Application.DoEvents();
        }

        /// <summary>The pane as a user sees it after logging in from its status bar (the login
        /// remembered for the RTD server, so no dialog asks for it).</summary>
        public static PaneHost LoggedIn(RtdTestServer api)
        {
            RememberLogin(api);
            var host = new PaneHost();
            host.StatusButton("Log in");
            Assert.True(AddinHelper.IsLoggedIn);
            return host;
        }

        /// <summary>New preferences, and analyst's login remembered for the RTD server.</summary>
        public static void RememberLogin(RtdTestServer api)
        {
            PreferencesTests.UseNewPreferencesFolder();
            var registry = new RegistryHelper();
            registry.UserName = "analyst";
            registry.PasswordHash = api.Server.NewClient().validate("analyst", "Harbour-42");
        }

        /// <summary>Changes a data file of the API stand-in until disposed.</summary>
        public static IDisposable ChangeData(RtdTestServer api, string name, Func<string, string> change)
        {
            string file = api.DataFile(name), shipped = File.ReadAllText(file);
            File.WriteAllText(file, change(shipped));
            return new Restore(() => File.WriteAllText(file, shipped));
        }

        sealed class Restore : IDisposable
        {
            readonly Action m_restore;
            public Restore(Action restore) { m_restore = restore; }
            public void Dispose() { m_restore(); }
        }

        /// <summary>Every node of the tree, depth first.</summary>
        public static IEnumerable<TreeNode> Nodes(TreeNodeCollection roots)
        {
            foreach (TreeNode node in roots)
            {
                yield return node;
                foreach (TreeNode child in Nodes(node.Nodes))
                    yield return child;
            }
        }

        public T Get<T>(string name)
        {
            return (T)typeof(ActionPane).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(Pane);
        }

        /// <summary>Presses the status bar's button with this text.</summary>
        public void StatusButton(string text)
        {
            Pane.Controls.OfType<Sollavo.TalvelixComAddin.StatusBar>().Single()
                .Controls.OfType<Button>().Single(b => b.Text == text).PerformClick();
            Application.DoEvents();
        }

        /// <summary>Chooses the Query tab's source, the method of this name.</summary>
        public void ChooseMethod(string methodName)
        {
            var methods = Get<ComboBox>("cmbFunctions");
            methods.SelectedItem = methods.Items.Cast<Sollavo.TalvelixApiCommon.DataModel.ApiMethodDefinition>().Single(m => m.MethodName == methodName);
        }

        public string[] Tabs
        {
            get { return Get<TabControl>("tabControl1").TabPages.Cast<TabPage>().Select(t => t.Text).ToArray(); }
        }

        /// <summary>Lets the window handle its messages, and be idle, until the condition holds
        /// (Mono's DoEvents raises no Idle, as a message loop does).</summary>
        public static bool Until(Func<bool> condition, int seconds = 20)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > end)
                    return false;
                Application.DoEvents();
                Application.RaiseIdle(EventArgs.Empty);
                Thread.Sleep(50);
            }
            return true;
        }

        public void Dispose()
        {
            Window.Close();
            Window.Dispose();
        }

        /// <summary>Changes addin_config.xml beside the add-in through AddinConfig's own save, and
        /// puts the shipped file back when disposed.</summary>
        public sealed class Config : IDisposable
        {
            readonly string m_shipped = File.ReadAllText(AddinConfig.GetFileName());

            public Config(Action<AddinConfig> change)
            {
                AddinConfig.init();
                change(AddinConfig.Instance);
                AddinConfig.saveXmlToFilePreserveFormatting();
            }

            public void Dispose()
            {
                File.WriteAllText(AddinConfig.GetFileName(), m_shipped);
                AddinConfig.init();
            }
        }
    }

    /// <summary>Serves the given pages on a free 127.0.0.1 port and records the requests.</summary>
    sealed class PageServer : IDisposable
    {
        readonly HttpListener m_listener = new HttpListener();
        public readonly Dictionary<string, string> Pages = new Dictionary<string, string>();
        public readonly List<string> Requests = new List<string>();
        public readonly string Url;

        public PageServer()
        {
            int port = ApiServerFixture.FreePort();
            Url = "http://127.0.0.1:" + port;
            m_listener.Prefixes.Add(Url + "/");
            m_listener.Start();
            new Thread(serve) { IsBackground = true }.Start();
        }

        void serve()
        {
            while (m_listener.IsListening)
            {
                HttpListenerContext context;
                try { context = m_listener.GetContext(); }
                catch (Exception) { return; }
                lock (Requests) Requests.Add(context.Request.Url.PathAndQuery);
                string page;
                lock (Pages) Pages.TryGetValue(context.Request.Url.AbsolutePath, out page);
                context.Response.StatusCode = page == null ? 404 : 200;
                byte[] body = Encoding.UTF8.GetBytes(page ?? "not found");
                context.Response.OutputStream.Write(body, 0, body.Length);
                context.Response.Close();
            }
        }

        public void Dispose()
        {
            m_listener.Close();
        }
    }
}
