using System;
using System.Linq;
using System.Windows.Forms;
using Sollavo.TalvelixComAddin;
using SollavoTalvelix.Tests.Rtd;
using Xunit;

namespace SollavoTalvelix.Tests.Pane
{
    [Collection("Rtd")]
    public class DocumentsHelpTests
    {
        const string TEMPLATES = "/templates/Client_Group_IM_Intraday_Pending_Performance_Public_Rates/ASSETMANAGER/Yes";
        readonly RtdTestServer m_api;

        public DocumentsHelpTests(RtdTestServer api)
        {
            m_api = api;
        }

        /// <summary>
        /// The Documents tab shows the templates page at the server's templates URL for the
        /// user's permissions; following its workbook link opens that workbook in Excel instead of
        /// the page.
        /// </summary>
        [Fact]
        public void Documents_shows_the_templates_page_and_its_workbook_link_opens_the_workbook()
        {
            using (var pages = new PageServer())
            using (PaneHost.ChangeData(m_api, "rtd_config.xml", text => text.Replace("http://127.0.0.1:8085/templates", pages.Url + "/templates")))
            using (new Dialogs())
            {
                pages.Pages[TEMPLATES] = "<html><body><a href=\"/files/Holdings.xlsx\">Holdings</a></body></html>";
                using (var host = PaneHost.LoggedIn(m_api))
                {
                    Assert.True(PaneHost.Until(() => host.Tabs.Contains("Documents")));
                    var page = host.Get<WebBrowser>("webTemplates");
                    Assert.Equal(pages.Url + TEMPLATES, page.Url.ToString());

                    page.Navigate(new Uri(page.Url, "/files/Holdings.xlsx"));
                    Assert.Equal("Holdings.xlsx", host.Window.App.ActiveWorkbook.Name);
                }
            }
        }

        /// <summary>A live chat help address is trimmed and gets the origin, email and product once.</summary>
        [Fact]
        public void Help_url_of_live_chat_gets_origin_email_and_product_once()
        {
            var config = new AddinConfig { HelpUrl = " https://caldera.force.com/chat?buttonOrigin=OLD&lang=en" };
            Assert.Equal("https://caldera.force.com/chat?lang=en&buttonOrigin=WELMEDEX&suppliedEmail=a%40b.example&suppliedProduct=SFT",
                config.GetHelpUrl("a@b.example"));
        }

        /// <summary>The Help tab shows the help page of addin_config.xml once the user has logged in.</summary>
        [Fact]
        public void Help_shows_the_configured_help_page()
        {
            using (var pages = new PageServer())
            using (new PaneHost.Config(config => config.HelpUrl = pages.Url + "/help.htm?topic=pane"))
            using (new Dialogs())
            {
                pages.Pages["/help.htm"] = "<html><body>How to use the pane</body></html>";
                using (var host = PaneHost.LoggedIn(m_api))
                {
                    var page = host.Get<WebBrowser>("webHelp");
                    Assert.True(PaneHost.Until(() => page.DocumentText.Contains("How to use the pane")));
                    Assert.Equal(pages.Url + "/help.htm?topic=pane", page.Url.ToString());
                }
            }
        }
    }
}
