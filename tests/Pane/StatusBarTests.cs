/*
 * Walks the task pane through one status-bar session against the shared RTD test server. The
 * splash and templates config files are first rewritten to point at a local PageServer. The test
 * then logs in, checks the method list, the Documents tab and a live RTD cell, refreshes, logs out
 * and logs in again, while Dialogs answers any dialog the session opens.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixComAddin;
using SollavoTalvelix.Tests.Rtd;
using Xunit;

namespace SollavoTalvelix.Tests.Pane
{
    /// <summary>
    /// xUnit runs the tests of one collection one at a time and hands each the RtdTestServer
    /// collection fixture that the constructor takes.
    /// </summary>
    [Collection("Rtd")]
    public class StatusBarTests
    {
        readonly RtdTestServer m_api;

        public StatusBarTests(RtdTestServer api)
        {
            m_api = api;
        }

        /// <summary>
        /// Logging in from the status bar starts the RTD server, shows the server's splash page,
        /// lists the permitted methods and adds the Documents tab with the server's templates
        /// page; Refresh queries the data again; logging out drops the Documents tab and the
        /// methods, and logging in again brings them back.
        /// </summary>
        [Fact]
        public void Log_in_shows_the_splash_and_documents_refresh_requeries_log_out_drops_them()
        {
            // The lambdas below read pages.Url, so the PageServer is created first; the usings are
            // disposed in reverse order.
            using (var pages = new PageServer())
            using (PaneHost.ChangeData(m_api, "splash_screen_config.xml", text =>
            {
                // XElement.Element returns null for a missing element, so a config lacking any of
                // these three elements would throw here.
                XDocument config = XDocument.Parse(text);
                config.Root.Element("DisplaySplashScreen").Value = "true";
                config.Root.Element("Url").Value = pages.Url + "/splash.htm";
                config.Root.Element("TimeOut").Value = "1";
                return config.ToString();
            }))
            using (PaneHost.ChangeData(m_api, "rtd_config.xml", text => text.Replace("http://127.0.0.1:8085/templates", pages.Url + "/templates")))
            {
                // This path matches the TemplatesUrl the server reports once its host part is
                // replaced by the PageServer URL.
                pages.Pages["/splash.htm"] = "<html><body>Welcome <a id=\"close\">close</a></body></html>";
                pages.Pages["/templates/Client_Group_IM_Intraday_Pending_Performance_Public_Rates/ASSETMANAGER/Yes"] = "<html><body><a href=\"/book.xlsx\">Book</a></body></html>";

                PaneHost.RememberLogin(m_api);
                // No answer is passed, so every dialog of the session gets Dialogs' default one.
                using (var dialogs = new Dialogs())
                using (var host = new PaneHost())
                {
                    var methods = host.Get<ComboBox>("cmbFunctions");
                    Assert.False(AddinHelper.IsLoggedIn);
                    Assert.Empty(methods.Items);

                    host.StatusButton("Log in");
                    Assert.True(AddinHelper.IsLoggedIn);
                    Assert.Contains("/splash.htm", pages.Requests);
                    // Nine permitted methods in this order; after the second login only the count
                    // is checked.
                    Assert.Equal(new[] { "Account Performance", "Client Data", "Client Variance Data", "Exchange Rates", "Group Data", "IM Data", "Intraday", "Pending", "Public Data" },
                        methods.Items.Cast<ApiMethodDefinition>().Select(m => m.DisplayName));
                    // The Documents tab is polled with Until rather than asserted at once.
                    Assert.True(PaneHost.Until(() => host.Tabs.Contains("Documents")));
                    Assert.Contains("<a href=\"/book.xlsx\">", host.Get<WebBrowser>("webTemplates").DocumentText);

                    // The cell asks for the same ALPC volume that RtdServerTests reads as 610000,
                    // so its value shows that RTD data reaches the sheet.
                    var cell = ((Microsoft.Office.Interop.Excel.Worksheet)host.Window.App.ActiveSheet).Cells[1, 1];
                    cell.Formula = "=dxg(\"ALPC\",\"Volume\",\"2024-03-04\")";
                    Assert.True(PaneHost.Until(() => 610000.0.Equals(cell.Value2)));
                    // Taken before Refresh so LogSince sees only the batch the refresh causes: one
                    // topic, the cell above.
                    DateTime refreshed = DateTime.Now;
                    host.StatusButton("Refresh");
                    Assert.True(PaneHost.Until(() => RtdTestServer.LogSince(refreshed).Any(line => line.EndsWith("BATCH QUERY: 1 topics"))));

                    host.StatusButton("Log out");
                    Assert.False(AddinHelper.IsLoggedIn);
                    Assert.DoesNotContain("Documents", host.Tabs);
                    Assert.Empty(methods.Items);

                    host.StatusButton("Log in");
                    Assert.Equal(9, methods.Items.Count);
                }
            }
        }
    }
}
