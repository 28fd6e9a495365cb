/*
 * Drives the Windows Forms progress window through its ISimpleProgressMonitor interface: init
 * shows the window with a title and a total, each increment updates the count label, status label
 * and bar, and the cancel button sets IsCancelled, hides the window and raises Finished. The
 * collection keeps it from running in parallel with other window tests.
 */
using System;
using System.Windows.Forms;
using Sollavo.Util.Progress;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    [Collection("Aborts, app domains and windows")]
    public class ProgressTests
    {
        [Fact]
        public void WinProgressShowsCountsAndCancels()
        {
            using (var progress = new WinProgress())
            {
                ISimpleProgressMonitor monitor = progress;
                bool? cancelledWhenHidden = null;
                // The handler records IsCancelled at the moment Finished fires, so null means it
                // has not fired.
                progress.Finished = (s, e) => cancelledWhenHidden = monitor.IsCancelled;
                monitor.init("Import", 3);
                Assert.True(progress.Visible);
                Assert.Equal("Import", progress.Text);
                Assert.Null(cancelledWhenHidden);                       // showing the window finishes nothing

                monitor.increment(1);
                monitor.increment(1, "Loading prices");
                Assert.Equal("2 of 3", progress.Controls["lblCount"].Text);
                Assert.Equal("Loading prices", progress.Controls["lblStatus"].Text);
                Assert.Equal(2, ((ProgressBar)progress.Controls["prgProgress"]).Value);
                // Two more steps would take the bar from 2 to 4, past its maximum of 3, and the
                // exception reaches the caller.
                Assert.Throws<ArgumentOutOfRangeException>(() => monitor.increment(2));

                Assert.False(monitor.IsCancelled);
                ((Button)progress.Controls["btnCancel"]).PerformClick();
                Assert.True(monitor.IsCancelled);
                Assert.False(progress.Visible);
                Assert.True(cancelledWhenHidden);
            }
        }
    }
}
