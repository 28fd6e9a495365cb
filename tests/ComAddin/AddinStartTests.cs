using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ExcelHost;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixComAddin;
using Sollavo.TalvelixComAddin.Controls;
using Xunit;

namespace SollavoTalvelix.Tests.ComAddin
{
    [Collection("Rtd")]   // one add-in module at a time (AddinHelper reads the current one)
    public class AddinStartTests
    {
        /// <summary>
        /// Excel starts the add-in: the task pane opens beside the sheet with its tabs and status
        /// bar, the command bar button and the ribbon's Show Panel toggle hide and show it, and
        /// closing Excel saves the preferences.
        /// </summary>
        [Fact]
        public void StartShowsThePaneWhichTheButtonsToggleAndExitSavesThePreferences()
        {
            DateTime started = DateTime.UtcNow.AddSeconds(-1);
            string saved = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "GARRALIN Caldera Toolkit", "Preferences.xml");
            new Preferences().ApplicationDir = Path.GetDirectoryName(saved);   // other tests move the folder
            HostWindow window = new HostWindow();
            window.Show();
            window.Start(new AddinModule());
            Application.DoEvents();

            ActionPane pane = window.Controls.OfType<ActionPane>().Single();
            if (!pane.Visible)
            {
                ClickToolStripItem(window, "Show Panel");
            }
            Assert.True(pane.Visible);
            string[] tabs = pane.Controls.OfType<TabControl>().Single().TabPages.Cast<TabPage>().Select(t => t.Text).ToArray();
            Assert.Equal(new[] { "Query", "Search", "News", "Help" }, tabs);
            Assert.True(pane.Controls.OfType<Sollavo.TalvelixComAddin.StatusBar>().Single().Visible);

            ClickToolStripItem(window, "Show/hide the Caldera Toolkit panel");
            Assert.False(pane.Visible);
            Assert.False(Preferences.getInstance().PaneVisible);

            ClickToolStripItem(window, "Show Panel");
            Assert.True(pane.Visible);
            Assert.True(Preferences.getInstance().PaneVisible);

            window.Close();
            Assert.True(File.GetLastWriteTimeUtc(saved) >= started);
            Assert.Contains("<PaneVisible>true</PaneVisible>", File.ReadAllText(saved));
        }

        private static void ClickToolStripItem(Form window, string textOrTip)
        {
            window.Controls.OfType<ToolStrip>().SelectMany(s => s.Items.Cast<ToolStripItem>())
                .Single(i => i.Text == textOrTip || i.ToolTipText == textOrTip).PerformClick();
            Application.DoEvents();
        }
    }
}
