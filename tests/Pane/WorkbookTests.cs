using System.Linq;
using Sollavo.TalvelixComAddin;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SollavoTalvelix.Tests.Pane
{
    [Collection("Rtd")]
    public class WorkbookTests
    {
        /// <summary>
        /// The add-in's hidden workbook, changed by a write to its summary sheet, is marked saved
        /// when Excel closes it, so closing never asks about it; a user's workbook keeps its state.
        /// </summary>
        [Fact]
        public void Closing_the_hidden_workbook_marks_it_saved()
        {
            using (var host = new PaneHost())
            {
                Assert.True(AddinHelper.WriteToHiddenCell(AddinHelper.SummarySheet, 1, 1, "keep-alive"));
                Excel.Workbook hidden = host.Window.App.Workbooks.Cast<Excel.Workbook>().Single(AddinHelper.IsHiddenWorkbook);
                Excel.Workbook user = host.Window.App.ActiveWorkbook;
                ((Excel.Worksheet)user.Worksheets[1]).Cells[1, 1].Value2 = "changed";
                Assert.False(hidden.Saved);

                hidden.Close(false, null, null);
                user.Close(false, null, null);

                Assert.True(hidden.Saved);
                Assert.False(user.Saved);
                Assert.Equal(0, host.Window.App.Workbooks.Count);
            }
        }
    }
}
