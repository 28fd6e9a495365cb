using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixComAddin.Controls;
using SollavoTalvelix.Tests.Rtd;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SollavoTalvelix.Tests.Pane
{
    [Collection("Rtd")]
    public class QueryTests
    {
        const double HRBF_PRICE = 4.18 / 0.7880;
        readonly RtdTestServer m_api;

        public QueryTests(RtdTestServer api)
        {
            m_api = api;
        }

        static T field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        /// <summary>A text holding an opening bracket in a selected cell's formula ends the
        /// reading of its parameters there, keeping those before it.</summary>
        [Fact]
        public void A_formula_with_an_unmatched_bracket_in_a_text_keeps_its_identifier()
        {
            var formula = Sollavo.TalvelixComAddin.TalvelixFormulaParams.FromString("=dxg(\"ANY=HRBF\",\"Price (\")");
            Assert.Equal("ANY=HRBF", formula.Identifier.Value);
        }

        /// <summary>Presses Enter in the identifier box.</summary>
        static void enter(ComboIdentifierControl box)
        {
            box.GetType().GetMethod("cmbIdentifier_KeyDown", BindingFlags.NonPublic | BindingFlags.Instance)
                .Invoke(box, new object[] { null, new KeyEventArgs(Keys.Return) });
        }

        /// <summary>
        /// Group Data chosen, its Price field found through the search box, then Enter in the
        /// identifier box: nothing for an empty identifier, the =dxg formula at the active cell
        /// for HRBF, and the stand-in's price in the cell; a captured cell reference and a date
        /// from the advanced panel go into the formula; with Price and Volume ticked Get Results
        /// writes both fields across the row, or down the column without horizontal output; a
        /// filled cell is kept when overwriting is off.
        /// </summary>
        [Fact]
        public void Enter_and_Get_Results_write_the_matching_formulas_and_the_cells_show_the_values()
        {
            using (var dialogs = new Dialogs((form, message) =>
            {
                if (form.GetType().Name == "InputBoxForm")
                    form.Controls.OfType<TextBox>().Single().Text = "E1";   // the user picks E1
                return null;
            }))
            using (var host = PaneHost.LoggedIn(m_api))
            {
                var sheet = (Excel.Worksheet)host.Window.App.ActiveSheet;
                host.ChooseMethod("GroupData");
                var fields = host.Get<TreeViewEx>("tvFields");
                field<TextBox>(fields, "txtSearch").Text = "pri";
                Application.DoEvents();
                Assert.Equal(new[] { "Price" }, PaneHost.Nodes(fields.Tree.Nodes).Where(n => n.Nodes.Count == 0).Select(n => n.Text));
                fields.Tree.SelectedNode = PaneHost.Nodes(fields.Tree.Nodes).Single(n => n.Text == "Price");

                var id = host.Get<ComboIdentifierControl>("ctlInstrumentId");
                enter(id);
                Assert.Equal("", sheet.Cells[1, 1].Formula);

                id.Identifier = "HRBF";
                enter(id);
                Assert.Equal("=dxg(\"ANY=HRBF\",\"GroupData.Instrument.Price\")", sheet.Cells[1, 1].Formula);
                Assert.True(PaneHost.Until(() => sheet.Cells[1, 1].Value2 is double));
                Assert.Equal(HRBF_PRICE, (double)sheet.Cells[1, 1].Value2, 6);

                // a cell reference captured with the reference button, a date from the advanced panel
                sheet.Cells[1, 5].Value2 = "HRBF";
                field<Button>(id, "btnReference").PerformClick();
                Assert.Equal("=E1", id.Identifier);
                var advanced = host.Get<CollapsiblePanel>("pnlAdvancedOptions");
                advanced.radSingleDate.Checked = true;
                advanced.dtSingleDate.Value = new DateTime(2024, 3, 1);
                sheet.Cells[2, 1].Select();
                var getResults = host.Get<Button>("btnCalculate");
                Assert.True(PaneHost.Until(() => getResults.Enabled));
                getResults.PerformClick();
                Assert.Equal("=dxg(\"ANY=\"&E1&\"\",\"GroupData.Instrument.Price\",\"Mar 01 2024\")", sheet.Cells[2, 1].Formula);
                Assert.True(PaneHost.Until(() => sheet.Cells[2, 1].Value2 is double));

                // several fields: across the row (horizontal output: each field's dates run down), or down the column
                advanced.radLatestDate.Checked = true;
                field<TextBox>(fields, "txtSearch").Text = "";
                id.Identifier = "HRBF";
                foreach (TreeNode node in PaneHost.Nodes(fields.Tree.Nodes).Where(n => n.Text == "Price" || n.Text == "Volume").ToList())
                    node.Checked = true;
                sheet.Cells[1, 3].Select();
                getResults.PerformClick();
                Preferences.getInstance().HorizontalOutput = false;
                sheet.Cells[4, 3].Select();
                getResults.PerformClick();
                string price = "=dxg(\"ANY=HRBF\",\"GroupData.Instrument.Price\")", volume = "=dxg(\"ANY=HRBF\",\"GroupData.Instrument.Volume\")";
                Assert.Equal(new object[] { price, volume, price, volume },
                    new[] { sheet.Cells[1, 3], sheet.Cells[1, 4], sheet.Cells[4, 3], sheet.Cells[5, 3] }.Select(c => c.Formula));
                Assert.True(PaneHost.Until(() => 980000.0.Equals(sheet.Cells[5, 3].Value2)));

                // overwriting off: a filled cell stays, and the pane says why
                Preferences.getInstance().OverwriteExisting = false;
                id.Identifier = "ALPC";
                sheet.Cells[4, 3].Select();
                getResults.PerformClick();
                Assert.Equal(price, sheet.Cells[4, 3].Formula);
                Assert.Equal("The operation has stopped and existing cell content will not be overwritten", dialogs.Messages.Last());
            }
        }

        /// <summary>
        /// The advanced panel as a user drives it: choosing Price shows the Date option's panel;
        /// Single Date 2024-03-01 writes the dated formula and the cell shows that day's price;
        /// selecting the dated cell again loads its date back; the Modifier option (Price Type:
        /// High) and the Filter option on Volume (Trading Venue: Dark) land in the formulas and the
        /// cells show the stand-in's values for them.
        /// </summary>
        [Fact]
        public void Advanced_options_put_a_date_a_modifier_and_a_filter_into_the_formula_and_a_dated_cell_loads_its_date()
        {
            using (new Dialogs())
            using (var host = PaneHost.LoggedIn(m_api))
            {
                var sheet = (Excel.Worksheet)host.Window.App.ActiveSheet;
                host.ChooseMethod("GroupData");
                var fields = host.Get<TreeViewEx>("tvFields");
                var advanced = host.Get<CollapsiblePanel>("pnlAdvancedOptions");
                advanced.ShowPanel = true;                                          // the Advanced Options link
                fields.Tree.SelectedNode = PaneHost.Nodes(fields.Tree.Nodes).Single(n => n.Text == "Price");
                host.Get<ComboIdentifierControl>("ctlInstrumentId").Identifier = "HRBF";
                var options = field<ComboBox>(advanced, "cmbOptions");
                Assert.True(PaneHost.Until(() => options.Enabled));
                Assert.True(field<Panel>(advanced, "pnlDateOptions").Visible);

                advanced.radSingleDate.PerformClick();
                Assert.True(PaneHost.Until(() => advanced.dtSingleDate.Enabled));
                advanced.dtSingleDate.Value = new DateTime(2024, 3, 1);
                var getResults = host.Get<Button>("btnCalculate");
                getResults.PerformClick();
                Assert.Equal("=dxg(\"ANY=HRBF\",\"GroupData.Instrument.Price\",\"Mar 01 2024\")", sheet.Cells[1, 1].Formula);
                Assert.True(PaneHost.Until(() => sheet.Cells[1, 1].Value2 is double));
                Assert.Equal(4.12 / 0.7915, (double)sheet.Cells[1, 1].Value2, 6);

                advanced.radLatestDate.PerformClick();
                sheet.Cells[3, 3].Select();
                sheet.Cells[1, 1].Select();
                Assert.True(advanced.radSingleDate.Checked);
                Assert.Equal(new DateTime(2024, 3, 1), advanced.dtSingleDate.Value.Date);

                advanced.radLatestDate.PerformClick();
                options.SelectedItem = options.Items.Cast<object>().Single(o => o.ToString() == "Modifier");
                Assert.True(field<Panel>(advanced, "pnlModifierOptions").Visible);
                advanced.cmbModifierType.SelectedIndex = 1;                       // Price Type
                advanced.cmbModifierValue.SelectedItem = "High";
                sheet.Cells[2, 1].Select();
                Assert.True(PaneHost.Until(() => advanced.cmbModifierValue.Enabled && field<Control>(advanced, "btnModifierReference").Enabled));
                getResults.PerformClick();
                Assert.Equal("=dxg(\"ANY=HRBF\",\"GroupData.Instrument.Price\",,\"PRICETYPE: High\")", sheet.Cells[2, 1].Formula);
                Assert.True(PaneHost.Until(() => sheet.Cells[2, 1].Value2 is double));
                Assert.Equal(4.22 / 0.7880, (double)sheet.Cells[2, 1].Value2, 6);

                fields.Tree.SelectedNode = PaneHost.Nodes(fields.Tree.Nodes).Single(n => n.Text == "Volume");
                options.SelectedItem = options.Items.Cast<object>().Single(o => o.ToString() == "Filter");
                advanced.cmbFilterType.SelectedIndex = 0;                         // Trading Venue
                advanced.cmbFilterValue.SelectedItem = "Dark";
                Assert.True(PaneHost.Until(() => field<Button>(advanced, "btnAddToFilter").Enabled));
                field<Button>(advanced, "btnAddToFilter").PerformClick();
                field<Button>(advanced, "btnAddToFilter").PerformClick();      // the same venue again is refused
                sheet.Cells[3, 1].Select();
                Assert.True(PaneHost.Until(() => field<ListBox>(advanced, "lstFilter").Enabled && field<Control>(advanced, "btnFilterReference").Enabled));
                getResults.PerformClick();
                Assert.Equal("=dxg(\"ANY=HRBF\",\"GroupData.Instrument.Volume\",,,\"VENUE: Dark\")", sheet.Cells[3, 1].Formula);
                Assert.True(PaneHost.Until(() => 165000.0.Equals(sheet.Cells[3, 1].Value2)));
            }
        }

        /// <summary>
        /// Most Traded (ranked instruments) chosen, a market typed and the split button's ranged
        /// result picked: Get Results writes a block of ranks 1 to 3 down from the active cell,
        /// and the cells show Europe's instruments by volume, the third rank none.
        /// </summary>
        [Fact]
        public void Get_Results_with_a_ranked_range_writes_a_formula_per_rank()
        {
            using (new Dialogs())
            using (var host = PaneHost.LoggedIn(m_api))
            {
                var sheet = (Excel.Worksheet)host.Window.App.ActiveSheet;
                host.ChooseMethod("GroupData");
                var fields = host.Get<TreeViewEx>("tvFields");
                var mostTraded = PaneHost.Nodes(fields.Tree.Nodes).Single(n => n.Text == "Most Traded");
                fields.Tree.SelectedNode = PaneHost.Nodes(mostTraded.Nodes).Single(n => n.Text == "Instrument Name");
                host.Get<ComboIdentifierControl>("ctlRankedInstrumentId").Identifier = "Europe";

                var ranged = host.Get<ToolStripMenuItem>("mnuRangedResult");
                Assert.True(PaneHost.Until(() => ranged.Enabled));
                // the user picks the ranged result in the split button's menu
                typeof(ToolStrip).GetMethod("OnItemClicked", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(ranged.Owner, new object[] { new ToolStripItemClickedEventArgs(ranged) });
                host.Get<NumericUpDown>("numRankRangeSize").Value = 3;
                host.Get<Button>("btnCalculate").PerformClick();

                string formula = "=dxg(\"Market=Europe;Rank={0}\",\"GroupData.MostTraded.InstrumentName\")";
                Assert.Equal(new object[] { string.Format(formula, 1), string.Format(formula, 2), string.Format(formula, 3) },
                    new[] { sheet.Cells[1, 1], sheet.Cells[2, 1], sheet.Cells[3, 1] }.Select(c => c.Formula));
                Assert.True(PaneHost.Until(() => "Alpine Chemie AG".Equals(sheet.Cells[2, 1].Value2)));
                Assert.Equal("Harbour Foods plc", sheet.Cells[1, 1].Value2);
                Assert.StartsWith("#DX:", (string)sheet.Cells[3, 1].Value2);
            }
        }
    }
}
