/*
 * Tests the News tab end to end. PageServer serves an RSS feed, and PaneHost.Config points the
 * add-in's first feed at it and its second at a path that is never served. The pane is then
 * opened, and the test checks the listed items, the rendered page, a change of selection and a
 * change of feed.
 */
using System.ComponentModel;
using System.Windows.Forms;
using Sollavo.TalvelixComAddin.DataModel;
using Xunit;

namespace SollavoTalvelix.Tests.Pane
{
    [Collection("Rtd")]
    public class NewsTests
    {
        /// <summary>
        /// The items are oldest first, so a grid starting with "Newer" shows the pane sorting by
        /// date. The escaped tags must come out as real "&lt;b&gt;" markup in the page.
        /// </summary>
        const string FEED = @"<?xml version=""1.0""?><rss version=""2.0""><channel><title>Caldera News</title>
<item><title>Older</title><link>http://127.0.0.1/1</link><description>First &lt;b&gt;story&lt;/b&gt;</description><pubDate>Mon, 04 Mar 2024 09:00:00 GMT</pubDate></item>
<item><title>Newer</title><link>http://127.0.0.1/2</link><description>Second &lt;b&gt;story&lt;/b&gt;</description><pubDate>Tue, 05 Mar 2024 09:00:00 GMT</pubDate></item>
</channel></rss>";

        /// <summary>
        /// The News tab reads the first feed of addin_config.xml, lists its items newest first and
        /// shows the chosen one through the embedded templates; a feed that can't be read shows
        /// the pane's news error instead.
        /// </summary>
        [Fact]
        public void News_lists_the_feed_and_renders_the_chosen_item_and_an_unreadable_feed_shows_the_error()
        {
            using (var server = new PageServer())
            {
                server.Pages["/news.xml"] = FEED;
                // Config wraps the host, so the feeds are in place when the pane starts. gone.xml
                // has no entry in Pages, so PageServer answers it with 404.
                using (new PaneHost.Config(config => config.FeedItems = new BindingList<FeedItem>
                {
                    new FeedItem { Url = server.Url + "/news.xml", DisplayName = "Caldera News" },
                    new FeedItem { Url = server.Url + "/gone.xml", DisplayName = "Old News" },
                }))
                using (var host = new PaneHost())
                {
                    var items = host.Get<DataGridView>("dgNewsItems");
                    var page = host.Get<WebBrowser>("webNews");
                    Assert.Equal(new[] { "Newer", "Older" }, new[] { items.Rows[0].Cells[0].Value, items.Rows[1].Cells[0].Value });
                    Assert.Contains("<h3><a href=\"http://127.0.0.1/2\">Newer</a></h3>", page.DocumentText);
                    Assert.Contains("Second <b>story</b>", page.DocumentText);

                    // Selecting a row redraws the page at once, with no wait before the check.
                    items.Rows[1].Selected = true;
                    Assert.Contains("First <b>story</b>", page.DocumentText);

                    host.Get<ComboBox>("cmbSelectFeed").SelectedIndex = 1;
                    // The unreadable feed clears the earlier feed's items instead of keeping them.
                    Assert.Equal(0, items.Rows.Count);
                    Assert.Contains("News content is currently unavailable", page.DocumentText);
                }
            }
        }
    }
}
