using System.Data;
using System.Linq;
using System.Windows.Forms;
using Sollavo.TalvelixComAddin;
using Sollavo.TalvelixComAddin.Controls;
using SollavoTalvelix.Tests.Rtd;
using Xunit;

namespace SollavoTalvelix.Tests.Pane
{
    [Collection("Rtd")]
    public class SearchTests
    {
        readonly RtdTestServer m_api;

        public SearchTests(RtdTestServer api)
        {
            m_api = api;
        }

        /// <summary>
        /// A search for "in" in any identifier writes the ranked Search.DXLID formulas into the
        /// hidden search sheet, fills the grid from the sheet once it is calculated (the two
        /// instruments whose name holds "in", ranked by name), and Use in Query puts the chosen
        /// instrument's DXL ID into Group Data's identifier box.
        /// </summary>
        [Fact]
        public void A_search_fills_the_results_from_the_search_sheet_and_Use_in_Query_takes_the_identifier()
        {
            using (new Dialogs())
            using (var host = PaneHost.LoggedIn(m_api))
            {
                host.ChooseMethod("GroupData");
                var tabs = host.Get<TabControl>("tabControl1");
                tabs.SelectedTab = host.Get<TabPage>("tabSearch");
                host.Get<ComboBox>("cmbSearchType").SelectedIndex = 4;        // Any
                host.Get<ComboBox>("cmbIdentifierType").SelectedIndex = 1;    // Any identifier
                host.Get<TextBox>("txtSearchValue").Text = "in";
                var search = host.Get<ButtonEx>("btnSearch");
                Assert.True(PaneHost.Until(() => search.Enabled));
                search.PerformClick();
                Assert.Equal("=dxg(\"ANY=in;Rank=1;InstrumentType=Any\",\"Search.DXLID\")", AddinHelper.SearchSheet.Cells[1, 10].Formula);

                var grid = host.Get<DataGridView>("dgResults");
                Assert.True(PaneHost.Until(() => grid.DataSource != null && search.Text == "Search"));
                var rows = ((DataTable)grid.DataSource).Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray)).ToArray();
                Assert.Equal(new[]
                {
                    "Alpine Chemie AG|ALPC|Europe|Frankfurt|DE000A1ALPC7||||DX00000103",
                    "Northwind Motors Inc|NWMT|North America|New York|US66503N1028||66503N102||DX00000102",
                }, rows);

                grid.Rows[1].Selected = true;
                var useInQuery = host.Get<Button>("btnUseInQuery");
                Assert.True(PaneHost.Until(() => useInQuery.Enabled));
                useInQuery.PerformClick();
                Assert.Same(host.Get<TabPage>("tabQuery"), tabs.SelectedTab);
                Assert.Equal("DX00000102", host.Get<ComboIdentifierControl>("ctlInstrumentId").Identifier);
                Assert.Equal("Northwind Motors Inc", host.Get<Label>("lblSearchInstrumentName").Text);
            }
        }
    }
}
