using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixComAddin.Controls;
using SollavoTalvelix.Tests.Rtd;
using Xunit;
using Excel = Microsoft.Office.Interop.Excel;

namespace SollavoTalvelix.Tests.Pane
{
    [Collection("Rtd")]
    public class SelectionDefineTests
    {
        readonly RtdTestServer m_api;

        public SelectionDefineTests(RtdTestServer api)
        {
            m_api = api;
        }

        static IEnumerable<Control> all(Control parent)
        {
            foreach (Control child in parent.Controls)
            {
                yield return child;
                foreach (Control inner in all(child))
                    yield return inner;
            }
        }

        /// <summary>Selecting a cell that holds a data formula loads its method, field and
        /// identifier back into the Query tab.</summary>
        [Fact]
        public void Selecting_a_formula_cell_loads_it_into_the_pane()
        {
            using (new Dialogs())
            using (var host = PaneHost.LoggedIn(m_api))
            {
                var sheet = (Excel.Worksheet)host.Window.App.ActiveSheet;
                sheet.Cells[2, 2].Formula = "=dxc(\"TICKER=HRBF\",\"ClientData.Instrument.Position\")";
                sheet.Cells[2, 2].Select();

                Assert.Equal("ClientData", ((ApiMethodDefinition)host.Get<ComboBox>("cmbFunctions").SelectedItem).MethodName);
                Assert.Equal("Position", host.Get<TreeViewEx>("tvFields").Tree.SelectedNode.Text);
                Assert.Equal("TICKER=HRBF", host.Get<ComboIdentifierControl>("ctlInstrumentId").Identifier);
            }
        }

        /// <summary>The Define button beside the identifier of a generic field opens
        /// GenericDataIdentifierForm with that identifier; what is typed there comes back into the
        /// box. Its labels, once scaled, still hold a whole line (Mono draws none of a shorter one).</summary>
        [Fact]
        public void Define_opens_the_identifier_form_and_takes_its_identifier()
        {
            string[] shortLabels = null;
            using (new Dialogs((form, message) =>
            {
                if (form.Name == "GenericDataIdentifierForm")
                {
                    all(form).OfType<TextBox>().Single(t => t.Text == "NWMT").Text = "HRBF";
                    shortLabels = all(form).OfType<Label>().Where(l => l.Height < l.Font.Height).Select(l => l.Text).ToArray();
                }
                return null;
            }))
            using (var host = PaneHost.LoggedIn(m_api))
            {
                host.ChooseMethod("Pending");
                var fields = host.Get<TreeViewEx>("tvFields");
                fields.Tree.SelectedNode = PaneHost.Nodes(fields.Tree.Nodes).Single(n => n.Text == "Pending Volume");
                var id = host.Get<ComboIdentifierControl>("comboGenericIdentifier");
                id.Identifier = "TICKER=NWMT";

                host.Get<Button>("buttonGenericIdentifierDefine").PerformClick();
                Assert.Equal("TICKER=HRBF", id.Identifier);
            }
            Assert.Empty(shortLabels);
        }
    }
}
