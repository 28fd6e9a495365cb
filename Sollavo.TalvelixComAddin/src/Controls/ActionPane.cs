/*
 * Implements the Excel task pane that builds data formulas, searches for instruments, shows a
 * document library, reads RSS news and displays help, each on its own tab. On the Query tab, each
 * tree selection in tvFields sets m_selectedDataType. That value decides which identifier panel is
 * brought to the front and which combo ActiveCombo returns. DoCalculation then combines that
 * combo, the advanced options and the chosen fields into a formula parameter object and writes it
 * into the active sheet. HandleSelectionChange works the other way: it parses a cell's formula
 * back into those same controls. A search writes dxg formulas into the search sheet, reads them
 * back through GetSafeRtdValue, and posts the grid once HandleSearchResultsChanged finds no cell
 * still pending. Login status changes reload the field configuration and method list, and
 * Application_Idle keeps control enablement in step with login state and the range-selection box.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Excel = Microsoft.Office.Interop.Excel;
using AddinExpress.XL;
using System.Threading;
using System.Xml.Linq;
using System.Xml.XPath;
using NSpring.Logging;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixComAddin.DataModel;
using Sollavo.TalvelixComAddin.Forms;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.Util.BaseTypes;

namespace Sollavo.TalvelixComAddin.Controls
{
    /// <summary>
    /// Task pane built on the Add-in Express Excel pane base class. Its visibility is decided by
    /// the Show override together with the ADXBeforeTaskPaneShow and ADXCloseButtonClick handlers.
    /// Several methods check InvokeRequired and re-enter themselves through Invoke, so their
    /// control updates happen on the UI thread.
    /// </summary>
    public class ActionPane : ADXExcelTaskPane
    {
        /// <summary>
        /// Instrument type names. They are compared with ApiAvailableValue.Name for entries of the
        /// INSTRUMENTTYPE identifier list, and they are also written verbatim into formulas as
        /// InstrumentType=&lt;name&gt;. Any name that matches none of these is treated as bonds by
        /// the search and as Any by the field tree.
        /// </summary>
        private const string INSTRUMENT_TYPES_ALL_INSTRUMENTS = "Any";
        private const string INSTRUMENT_TYPES_ALL_EQUITIES = "Equity";
        private const string INSTRUMENT_TYPES_ALL_BONDS = "Bond";
        private const string INSTRUMENT_TYPES_US_EQUITIES = "UsEquity";
        private const string INSTRUMENT_TYPES_EURO_EQUITIES = "EuroEquity";

        /// <summary>
        /// Data type codes compared exactly, and case-sensitively, with ApiDataDefinition.DataType
        /// in HandleTreeViewChange to choose m_selectedDataType and the identifier panel to show.
        /// </summary>
        private const string RANKED_INSTRUMENT_TYPE = "RANKEDINSTRUMENT";
        private const string TRANSACTION_TYPE = "TRANSACTION";
        private const string CLIENT_TRANSACTION_TYPE = "CLIENTTRANSACTION";
        private const string MARKET_SHARE = "MARKETSHARE";
        private const string EXCHANGE_TYPE = "EXCHANGE";
        private const string DISCLOSURE_TYPE = "DISCLOSURE";
        private const string BAN_TYPE = "BAN";
        private const string MARGIN_TYPE = "MARGIN";
        private const string MARKET_TYPE = "MARKET";
        private const string CURRENCY_TYPE = "CURRENCY";
        private const string RANKED_COUNTERPART_TYPE = "RANKEDCOUNTERPART";
        private const string COUNTERPART_TYPE = "COUNTERPART";
        private const string ACCOUNT_TYPE = "ACCOUNT";
        /// <summary>
        /// The code for instrument issues. Its value differs from its constant name, so a new case
        /// must compare against this constant and not against the text "INSTRUMENT_ISSUE".
        /// </summary>
        private const string INSTRUMENT_ISSUE_TYPE = "ISSUES";
        private const string NEWS_TYPE = "NEWS";
        private const string INSTRUMENT_TYPE = "INSTRUMENT";
        private const string RELATED_CORPS = "RELATEDCORPS";
        /// <summary>
        /// Compared case-insensitively with the selected method name. When it matches, every data
        /// type uses ctlAPId and the Account-prefixed ParamType history lists.
        /// </summary>
        private const string ACCOUNT_PERFORMANCE = "ACCOUNTPERFORMANCE";
        /// <summary>
        /// When the selected method name equals this text, a tree node of type INSTRUMENT is
        /// handled as Generic and uses panelGenericIdentifier instead of the instrument panel.
        /// </summary>
        private const string PENDING = "PENDING";

        /// <summary>
        /// One-based column numbers on the search sheet. DXLID_COL comes last because every other
        /// field formula in a row refers to the DXLID cell of that row, and UseSearchResultInQuery
        /// subtracts an offset from these numbers to find grid column indexes.
        /// </summary>
        private const int INST_ID_COL = 1;
        private const int INST_NAME_COL = 2;
        private const int TICKER_COL = 3;
        private const int MARKET_COL = 4;
        private const int EXCHANGE_COL = 5;
        private const int ISIN_COL = 6;
        private const int SEDOL_COL = 7;
        private const int CUSIP_COL = 8;
        private const int QUICK_COL = 9;
        private const int DXLID_COL = 10;

        /// <summary>
        /// Column names of m_searchResults. The grid generates its columns from the DataTable in
        /// the order they are added in btnSearch_Click, so that order must stay aligned with the
        /// index arithmetic in UseSearchResultInQuery. INST_NAME_COL_NAME also matches the "Name"
        /// entry of cmbIdentifierType.
        /// </summary>
        private const string INST_ID_COL_NAME = "ID";
        private const string INST_NAME_COL_NAME = "Name";
        private const string MARKET_COL_NAME = "Market";
        private const string EXCHANGE_COL_NAME = "Exchange";
        private const string TICKER_COL_NAME = "TICKER";
        private const string ISIN_COL_NAME = "ISIN";
        private const string SEDOL_COL_NAME = "SEDOL";
        private const string CUSIP_COL_NAME = "CUSIP";
        private const string QUICK_COL_NAME = "QUICK";
        private const string DXLID_COL_NAME = "DXLID";

        /// <summary>
        /// Shown in a message box when WriteFormulaToCell returns CellWriteResult.OverwriteBlock.
        /// DoCalculation stops writing further fields at that point.
        /// </summary>
        private const string OVERWRITE_BLOCKED = "The operation has stopped and existing cell content will not be overwritten";
        /// <summary>
        /// HTML put into webNews by HandleNewsError when a feed cannot be read, replacing whatever
        /// item was shown.
        /// </summary>
        private const string NEWS_ERROR = "<div style=\"text-align: center\"><strong><span style=\"color: red\">News content is currently unavailable</span></strong></div>";
        private const string LBL_MARKET = "Market:";
        private const string LBL_IDENTIFIER = "Identifier:";
        private const string LBL_ACCOUNT = "Account:";

        /// <summary>
        /// Written to lblInfo when DoCalculation shortens a ranked range so that it does not pass
        /// the rank maximum.
        /// </summary>
        private const string MAX_RESULTS_EXCEEDED = "Max Rank Exceeded!";
        /// <summary>
        /// The modifier name that enables ranked range mode, but only when the advanced options
        /// panel reports a MaxModifierRange.
        /// </summary>
        private const string INDEX_MODIFIER = "INDEX";

        #region Private DataTypes

        /// <summary>
        /// Keys for the per-kind identifier histories in m_comboItems and m_selectedItems. Each
        /// kind keeps its own list, so identifiers typed for one kind of data are not offered in
        /// the combo for another. getParamType maps the current method and data type to one of
        /// these keys.
        /// </summary>
        private enum ParamType
        {
            Identifier,
            MarketConstituents,
            MarketAggregates,
            ClientMarketConstituents,
            PublicBans,
            PublicDisclosures,
            PublicExchanges,
            PublicMargins,
            PublicNews,
            FxRates,

            /// <summary>
            /// Keys used only when the selected method name contains "Account". The keys above are
            /// used for every other method.
            /// </summary>
            Account,
            AccountMarket,
            AccountInstrument,
            AccountCounterpart,
            AccountRankedCounterpart,
            AccountRankedInstrument
        }

        /// <summary>
        /// Delegate types for Control.Invoke, so that PopulateFunctions, SetControlStates,
        /// RemoveLibraryTab and SetInfoMessage can call themselves again on the UI thread.
        /// </summary>
        public delegate void PopulateFunctionsDelegate( bool selectFirstItem );
        public delegate void NoParameterDelegate();
        public delegate void SetInfoMessageCallBack( string message );
        #endregion

        #region Private Members

        /// <summary>
        /// The single selected tree namespace, set at the end of HandleTreeViewChange. It is null
        /// when zero or several namespaces are selected, and in that case getFullIdValue leaves the
        /// identifier without a type prefix.
        /// </summary>
        private ApiDataDefinition m_selectedDataDefinition;
        /// <summary>
        /// Page template and item prefix for news HTML, read from embedded resources in
        /// ActionPane_Load. If loading fails they stay null, and the failure is only logged.
        /// </summary>
        private string m_rssTemplateText;
        private string m_rssItemPrefix;
        private bool m_allowPanelDisplay = false;                               // flag to override the default behaviour of displaying the panel when the workbook is activated
        /// <summary>
        /// True until the first ADXBeforeTaskPaneShow. That first event always applies the saved
        /// visibility preferences, even if Show was already called.
        /// </summary>
        private bool m_firstStart = true;
        /// <summary>
        /// Gate for handlers that must ignore changes the code makes itself. It is cleared around
        /// programmatic combo and grid changes and restored afterwards, usually from a saved copy
        /// so that nested callers keep their own state.
        /// </summary>
        private bool m_eventsEnabled = true;
        private RssReader m_rssReader;
        private bool m_templatesInitialised = false;
        /// <summary>
        /// Holds the rows of the current search. btnSearch_Click replaces it with a new table on
        /// each search, and it is bound to dgResults only by PostSearchResults.
        /// </summary>
        private DataTable m_searchResults = new DataTable();
        /// <summary>
        /// Two copies of the grid's default style. The suppress copy sets its selection colors
        /// equal to its normal colors, so a cell using it shows no visible selection.
        /// </summary>
        private DataGridViewCellStyle m_normalHighlight;
        private DataGridViewCellStyle m_suppressHighlight;
        /// <summary>
        /// Set only after btnSearch_Click has written every formula and found pending cells. This
        /// keeps HandleSearchResultsChanged from posting results while the formulas are still being
        /// written.
        /// </summary>
        private bool m_searchCellsSeeded = false;
        /// <summary>
        /// Counts cells that read exactly "#DX: PENDING#". GetSafeRtdValue increments it;
        /// btnSearch_Click and each HandleSearchResultsChanged pass reset it to zero before
        /// recounting. Double-click and Use in Query stay blocked while it is non-zero.
        /// </summary>
        private int m_pendingSearchResultsCount = 0;
        /// <summary>
        /// Once true, later searches rewrite only the DXLID formulas. The per-field formulas stay
        /// in place because they refer to the DXLID cell by address and pick up the new search on
        /// their own.
        /// </summary>
        private bool m_searchGridComplete = false;
        /// <summary>
        /// Whether the active identifier is a plain value (true) or an Excel expression such as a
        /// cell reference (false). It decides between the "TYPE=value" form and the
        /// "\"TYPE=\"&amp;ref" concatenation form when DoCalculation builds formulas.
        /// </summary>
        private bool m_identifierIsLiteral = false;
        private bool m_fieldConfigDownloaded = false;
        private bool m_searching = false;
        /// <summary>
        /// Number of search rows written, read back and shown. It starts at 20 and is replaced by
        /// the MaxRank of the GroupData method's Search definition once field config has loaded
        /// after login.
        /// </summary>
        private int m_maxSearchRank = 20;
        private ApiDataType m_selectedDataType = ApiDataType.Instrument;
        /// <summary>
        /// m_rankedRangeMode is the user's choice from the split-button menu.
        /// m_allowRankedRangeMode is whether the current selection supports ranges at all. Range
        /// formulas are built only when both are true, and SetControlStates turns the mode off
        /// whenever it is not allowed.
        /// </summary>
        private bool m_rankedRangeMode = false;
        private bool m_allowRankedRangeMode = false;
        /// <summary>
        /// Guards m_rangeBoxDisplayed, which is set by the AddinHelper range box events and read by
        /// SetControlStates to disable the whole pane while a range box is open.
        /// </summary>
        private object m_rangeBoxLock = new object();
        private bool m_rangeBoxDisplayed = false;
        /// <summary>
        /// m_comboItems holds the identifiers already used, per ParamType. m_selectedItems holds
        /// the last selected index or typed text per ParamType, so UpdateComboList can restore a
        /// combo after the user switches data types.
        /// </summary>
        private Dictionary<ParamType, List<TalvelixFormulaParam>> m_comboItems = new Dictionary<ParamType, List<TalvelixFormulaParam>>();
        private Dictionary<ParamType, ComboBoxItem> m_selectedItems = new Dictionary<ParamType, ComboBoxItem>();

        /// <summary>
        /// Cached host window handle. It stays at IntPtr.Zero until HostWindowHwnd first reads a
        /// non-zero value.
        /// </summary>
        private IntPtr m_hwnd = IntPtr.Zero;
        #endregion

        /// <summary>
        /// Builds the controls and hooks up the events that InitializeComponent does not wire.
        /// PopulateSelectedItems must run here, because UpdateComboList indexes m_selectedItems by
        /// key without checking that the key exists.
        /// </summary>
        public ActionPane()
        {
            InitializeComponent();

            // In integration mode the Help tab is removed for good. RefreshWebHelp, InitialiseHelp
            // and webHelp_Navigating all skip their work in that mode as well.
            if (RtdLocalConfig.Instance.IsIntegrationMode)
            {
                tabControl1.Controls.Remove(tabHelp);
            }

            // allow help to be refreshed when login status changes
            pnlStatus.SetActionOnLogin(() =>
                                           {
                                               this.ShowSplashScreen();
                                               this.RefreshWebHelp();
                                           });

            // Typing the date column as nullable DateTime makes InitialiseNews sort items by date
            // value, not by the text of the date.
            colDate.ValueType = typeof(DateTime?);

            Font font = new Font("Arial", 8);
            dgNewsItems.DefaultCellStyle.Font = font;
            dgResults.DefaultCellStyle.Font = font;

            // Both styles start as copies of the grid default, so they differ only in the
            // selection colors set below.
            m_normalHighlight = new DataGridViewCellStyle(dgResults.DefaultCellStyle);
            m_suppressHighlight = new DataGridViewCellStyle(dgResults.DefaultCellStyle);
            m_suppressHighlight.SelectionBackColor = m_suppressHighlight.BackColor;
            m_suppressHighlight.SelectionForeColor = m_suppressHighlight.ForeColor;

            tvFields.SelectionChange += tvFields_SelectionChange;
            tvFields.CheckedChange += tvFields_CheckedChange;

            pnlStatus.StatusChanged += pnlStatus_StatusChanged;
            pnlAdvancedOptions.ShowHideStatusChange += pnlAdvancedOptions_ShowHideStatusChange;
            AddinHelper.RangeBoxOpened += AddinHelper_RangeBoxOpened;
            AddinHelper.RangeBoxClosed += AddinHelper_RangeBoxClosed;
            pnlAdvancedOptions.ModifierSelectionChanged += pnlAdvancedOptions_ModifierSelectionChanged;
            PopulateSelectedItems();
        }

        /// <summary>
        /// Reads the non-public HostHandle property of the pane through reflection and caches the
        /// result. A zero handle is not cached, so the lookup is tried again on the next read.
        /// </summary>
        public IntPtr HostWindowHwnd
        {
            get
            {
                if (m_hwnd.Equals(IntPtr.Zero))
                {
                    m_hwnd = (IntPtr) this.GetType().InvokeMember("HostHandle", 
                                                                  BindingFlags.Instance | BindingFlags.NonPublic | 
                                                                  BindingFlags.GetProperty, 
                                                                  null, this, null);

                }
                return m_hwnd;
            }
        }

        /// <summary>
        /// Acts only when the advanced options panel has a MaxModifierRange. In that case range
        /// mode is allowed only for the INDEX modifier (compared case-insensitively), and the range
        /// size control's upper bound becomes that maximum.
        /// </summary>
        private void pnlAdvancedOptions_ModifierSelectionChanged(object sender, ModifierSelectionChangedEventArgs e)
        {
            if (pnlAdvancedOptions.MaxModifierRange.HasValue)
            {
                m_allowRankedRangeMode = string.Equals(e.SelectedModifier, INDEX_MODIFIER, StringComparison.InvariantCultureIgnoreCase);
                numRankRangeSize.Maximum = pnlAdvancedOptions.MaxModifierRange.Value;
            }
        }

        /// <summary>
        /// Resets every ParamType to an empty ComboBoxItem. Clear is needed first because
        /// Dictionary.Add throws on an existing key, and this method runs again from
        /// ResetControlStates after logout.
        /// </summary>
        private void PopulateSelectedItems()
        {
            m_selectedItems.Clear();
            m_selectedItems.Add(ParamType.Identifier, new ComboBoxItem());
            m_selectedItems.Add(ParamType.ClientMarketConstituents, new ComboBoxItem());
            m_selectedItems.Add(ParamType.MarketAggregates, new ComboBoxItem());
            m_selectedItems.Add(ParamType.MarketConstituents, new ComboBoxItem());
            m_selectedItems.Add(ParamType.FxRates, new ComboBoxItem());
            m_selectedItems.Add(ParamType.PublicBans, new ComboBoxItem());
            m_selectedItems.Add(ParamType.PublicDisclosures, new ComboBoxItem());
            m_selectedItems.Add(ParamType.PublicExchanges, new ComboBoxItem());
            m_selectedItems.Add(ParamType.PublicMargins, new ComboBoxItem());
            m_selectedItems.Add(ParamType.PublicNews, new ComboBoxItem());
            m_selectedItems.Add(ParamType.Account, new ComboBoxItem());
            m_selectedItems.Add(ParamType.AccountMarket, new ComboBoxItem());
            m_selectedItems.Add(ParamType.AccountInstrument, new ComboBoxItem());
            m_selectedItems.Add(ParamType.AccountCounterpart, new ComboBoxItem());
            m_selectedItems.Add(ParamType.AccountRankedInstrument, new ComboBoxItem());
            m_selectedItems.Add(ParamType.AccountRankedCounterpart, new ComboBoxItem());
        }

        /// <summary>
        /// Lock-protected write so that SetControlStates sees a consistent flag when it re-enables
        /// the pane after a range box closes.
        /// </summary>
        private void AddinHelper_RangeBoxClosed(object sender, EventArgs e)
        {
            lock (m_rangeBoxLock)
            {
                m_rangeBoxDisplayed = false;
            }
        }

        private void AddinHelper_RangeBoxOpened(object sender, EventArgs e)
        {
            lock (m_rangeBoxLock)
            {
                m_rangeBoxDisplayed = true;
            }
        }

        private void rssReader_Error(object sender, RssReaderErrorEventArgs e)
        {
            this.HandleNewsError(e.Message);
        }

        /// <summary>
        /// Raised by IdentifierSubmitted on every identifier combo. It uses the same CanCalculate
        /// check that enables the Get Results button, so submitting cannot write a formula the
        /// button would refuse.
        /// </summary>
        private void IdentifierKeyDown(object sender, EventArgs e)
        {
            if (CanCalculate())
            {
                DoCalculation();
            }
        }

        /// <summary>
        /// Runs on every text change of any identifier combo. It refreshes the literal flag, the
        /// rank limits and the remembered selection for the current ParamType.
        /// </summary>
        private void IdentifierTextChanged(object sender, EventArgs e)
        {
            ComboIdentifierControl combo = sender as ComboIdentifierControl;

            if (combo != null)
            {
                // An identifier is literal only if it does not start with "=" and the static
                // formula check also accepts it. For example "=B4" is treated as a cell reference,
                // not a value.
                m_identifierIsLiteral = !combo.Identifier.StartsWith("=");
                m_identifierIsLiteral = m_identifierIsLiteral && TalvelixFormulaParams.TextBoxValueIsLiteral(combo.Identifier);
                lblSearchInstrumentName.Visible = false;
                // Clears the instrument name stored by UseSearchResultInQuery, so the
                // search-result label is not shown again for text the user has changed.
                combo.Tag = null;

                // when a new repeating group identifier is provided, update the range maximum
                if (m_selectedDataType == ApiDataType.RankedInstrument)
                {
                    List<ApiDataDefinition> nodeList = this.tvFields.GetSelectedNamespaces();

                    if (nodeList.Count == 1)
                    {
                        string rankType = AddinHelper.GetRankTypeFromFormula(combo.Text);
                        if (!string.IsNullOrEmpty(rankType) && nodeList[0].RankMaximums.findRankMaximum(rankType) != null)
                            this.numRankRangeSize.Maximum = nodeList[0].RankMaximums.findRankMaximum(rankType).MaximumRanking;
                        else
                            this.numRankRangeSize.Maximum = nodeList[0].MaxRank;
                    }
                }
                else if( m_selectedDataType == ApiDataType.Margin )
                {
                    m_allowRankedRangeMode = AllowMarginRankedRangeMode();
                }

                // store combo items in case we need to retrieve them
                bool exists = false;
                // If the typed text equals a stored history entry (ignoring case), the combo's
                // current index is remembered. Otherwise index -1 and the raw text are stored, and
                // UpdateComboList restores the text instead of an index.
                ParamType paramType = getParamType(m_selectedDataType);

                if (m_comboItems.ContainsKey(paramType))
                {
                    foreach (TalvelixFormulaParam item in m_comboItems[paramType])
                    {
                        if (item.Value.Equals(combo.Text, StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_selectedItems[paramType] = new ComboBoxItem(combo.SelectedIndex, combo.Text);
                            exists = true;
                            break;
                        }
                    }
                }

                if (!exists)
                {
                    m_selectedItems[paramType] = new ComboBoxItem(-1, combo.Text);
                }
            }
        }

        /// <summary>
        /// These three handlers save the combo index into Preferences. PopulateIdentifierPanels
        /// reads the saved values back after each login status change.
        /// </summary>
        private void cmbSearchType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Preferences.getInstance().InstrumentSearchType = cmbSearchType.SelectedIndex;
        }

        private void cmbInstrumentType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Preferences.getInstance().InstrumentQueryType = cmbInstrumentType.SelectedIndex;
        }

        private void cmbIdentifierType_SelectedIndexChanged(object sender, EventArgs e)
        {
            Preferences.getInstance().InstrumentSearchIdType = cmbIdentifierType.SelectedIndex;
        }

        /// <summary>
        /// Removes the status handler and the idle handler, so SetControlStates is not called on a
        /// closed pane.
        /// </summary>
        private void ActionPane_FormClosing(object sender, FormClosingEventArgs e)
        {
            pnlStatus.StatusChanged -= pnlStatus_StatusChanged;
            Application.Idle -= this.Application_Idle;
        }

        private void txtSearchValue_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter starts a search only when the Search button is enabled. SetControlStates
            // enables it only when the user is logged in, the search text is not empty and the
            // user is not limited to API permissions.
            if (e.KeyCode == Keys.Return)
            {
                if (btnSearch.Enabled) btnSearch_Click(null, null);
            }
        }

        private void dgResults_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // Only a left double-click with no pending cells uses a row. This stops a row from
            // being used while the grid still shows incomplete values.
            if (e.Button == MouseButtons.Left && m_pendingSearchResultsCount == 0)
            {
                UseSearchResultInQuery(e.RowIndex);
            }
        }

        /// <summary>
        /// Manual sort for the results grid, whose columns PostSearchResults sets to programmatic
        /// sort mode. A column with no glyph is sorted ascending; a column that already shows a
        /// glyph is sorted again in the direction its glyph shows.
        /// </summary>
        private void dgResults_ColumnHeaderMouseClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            int prevPos = dgResults.HorizontalScrollingOffset;
            SortOrder sortOrder = dgResults.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection;
            if (sortOrder == SortOrder.None)
            {
                sortOrder = SortOrder.Ascending;
            }

            // do sort
            if (dgResults.Rows.Count > 0)
            {
                // Sorting an empty grid is skipped, but the glyphs are still updated below.
                dgResults.Sort(dgResults.Columns[e.ColumnIndex], (sortOrder == SortOrder.Ascending ? ListSortDirection.Ascending : ListSortDirection.Descending));
            }

            // update sort indicators
            foreach (DataGridViewColumn column in dgResults.Columns)
            {
                if (column.Index == e.ColumnIndex)
                {
                    dgResults.Columns[e.ColumnIndex].HeaderCell.SortGlyphDirection = sortOrder;
                }
                else
                {
                    dgResults.Columns[column.Index].HeaderCell.SortGlyphDirection = SortOrder.None;
                }
            }

            // try to scroll back left to previous position if the sorted column is now off screen
            if (prevPos > this.Width / 3)
            {
                dgResults.FirstDisplayedScrollingColumnIndex = e.ColumnIndex;
            }

            // ensure highlight repainted other wise it doesn't appear at first until row is selected
            dgResults.Refresh();
        }

        private void btnUseInQuery_Click(object sender, EventArgs e)
        {
            // Uses the first selected row. SetControlStates enables this button only when exactly
            // one row is selected and nothing is pending.
            UseSearchResultInQuery(dgResults.SelectedRows[0].Index);
        }

        private void tvFields_SelectionChange(object sender, TreeViewEventArgs e)
        {
            object prop = (e.Node as TreeNodeEx).Property;
            // Both the selection handler and the checked handler go through HandleTreeViewChange,
            // so single-field and multi-field selection recompute the same state.
            HandleTreeViewChange();
        }

        private void tvFields_CheckedChange(object sender, TreeViewEventArgs e)
        {
            HandleTreeViewChange();
        }

        /// <summary>
        /// Runs when the status bar reports a login change. Field config is loaded once per login.
        /// If it fails, m_fieldConfigDownloaded stays false, so the load is tried again on the next
        /// status change.
        /// </summary>
        private void pnlStatus_StatusChanged(object sender, EventArgs e)
        {
            // TalvelixApiCommon.fieldConfig holds the configuration for the data tools. Download this after login access is confirmed.
            if (!m_fieldConfigDownloaded)
            {
                try
                {
                    FieldConfig.initConfigFromLocal("GARRALIN Caldera Toolkit");
                    m_fieldConfigDownloaded = true;
                    AddinHelper.LogMessage(Level.Info, "Field config downloaded");
                }
                catch( Exception ex )
                {
                    AddinHelper.LogError(ex);
                }

                try
                {
                    // The search row count comes from the Search definition of the GroupData
                    // method. If either lookup returns null, m_maxSearchRank keeps its current
                    // value.
                    var apiMethod = AddinHelper.GetMethodDefinition("GroupData");
                    if (apiMethod != null)
                    {
                        var apiDataDefinition = apiMethod.findDataDefinitionByNamespace("Search");
                        if (apiDataDefinition != null)
                        {
                            m_maxSearchRank = apiDataDefinition.MaxRank;
                        }
                    }
                }
                catch (Exception ex)
                {
                    AddinHelper.LogError(ex);
                }
            }

            // Reloaded on every status change: instrument types, saved combo indexes, the method
            // list (selecting the configured default) and the browser context menu rights.
            this.populateInstrumentTypes();

            PopulateIdentifierPanels();
            PopulateFunctions(true);
            this.SetWebPagePermissions();

            // A search that was running when the status changed is ended without posting results.
            if (m_searching)
            {
                SetSearchProgressState(false);
            }

            // The library tab and advanced options are reset if either login or connection is
            // missing. The config reload flag below is cleared only when both are missing, so a
            // dropped connection alone does not force the config to load again.
            if (!AddinHelper.IsLoggedIn || !AddinHelper.IsConnected)
            {
                this.RemoveLibraryTab();
                pnlAdvancedOptions.Reset();
            }

            if (!AddinHelper.IsLoggedIn && !AddinHelper.IsConnected)
            {
                // login status went to logged out.
                m_fieldConfigDownloaded = false;
            }
        }

        /// <summary>
        /// Horizontal DPI divided by 100. For example, 96 DPI gives 0.96 and 120 DPI gives 1.2.
        /// </summary>
        private float getScaleFactor()
        {
            return this.CreateGraphics().DpiX / 100;
        }

        /// <summary>
        /// When the advanced panel opens, its height and filter item height are scaled by the DPI
        /// factor. The splitter is then moved so the panel stays visible below the field tree.
        /// </summary>
        private void pnlAdvancedOptions_ShowHideStatusChange(object sender, EventArgs e)
        {
            float scale = this.getScaleFactor();

            if( pnlAdvancedOptions.ShowPanel )
            {
                ScaleControl( pnlAdvancedOptions, scale );
                pnlAdvancedOptions.SetFilterItemHeight( scale );
            }

            AdjustSplitterDistance();
        }

        private void ActionPane_Resize(object sender, EventArgs e)
        {
            if (!this.DesignMode == true)
            {
                float scale = this.getScaleFactor();

                AdjustSplitterDistance();
            }
        }

        private void cmbFunctions_SelectedValueChanged(object sender, EventArgs e)
        {
            // Changing the source method refills the field tree with that method's fields.
            this.tvFields.ShowMethodFields(this.getSelectedMethodName(), true);
        }

        private void btnCalculate_Click(object sender, EventArgs e)
        {
            DoCalculation();
        }

        /// <summary>
        /// One button both starts and stops a search, depending on m_searching. Stopping only
        /// resets the progress state and detaches the results handler; rows already read are not
        /// posted.
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            AddinHelper.ApplySafeUICulture();

            if (m_searching)
            {
                AddinHelper.LogMessage(Level.Verbose, "Stop existing search");
                try
                {
                    SetSearchProgressState(false);
                }
                catch (Exception ex)
                {
                    AddinHelper.LogError(ex);
                }
            }
            else
            {
                AddinHelper.LogMessage(Level.Verbose, "Start new search");

                try
                {
                    // Set before any work so that HandleSearchResultsChanged will fill rows while
                    // the formulas are written. The catch block clears it again if anything
                    // throws.
                    m_searching = true;

                    // Maps a one-based column number to its letter by index (column - 1).
                    // DXLID_COL 10 gives index 9, which is 'J', so each field formula in row 3
                    // reads from J3.
                    char[] colLabels = { 'A', 'B', 'C', 'D', 'E', 'F', 'G', 'H', 'I', 'J', 'K', 'L', 'M', 'N', 'O', 'P', 'Q', 'R', 'S', 'T', 'U', 'V', 'W', 'Y', 'Z' };

                    this.Cursor = Cursors.WaitCursor;
                    lblPreSearch.Visible = true;
                    btnUseInQuery.Enabled = false;

                    // The grid is unbound and cleared, then DoEvents lets it repaint with the
                    // "Building search query" label before the slow cell writes begin.
                    dgResults.DataSource = null;
                    m_searchCellsSeeded = false;
                    dgResults.Rows.Clear();
                    Application.DoEvents();

                    m_searchResults = new DataTable();
                    m_pendingSearchResultsCount = 0;

                    // The ID column exists only for internal users. UseSearchResultInQuery relies
                    // on this to shift its column indexes by one.
                    if (AddinHelper.IsInternalUser) m_searchResults.Columns.Add(INST_ID_COL_NAME);
                    m_searchResults.Columns.Add(INST_NAME_COL_NAME);
                    m_searchResults.Columns.Add(TICKER_COL_NAME);
                    m_searchResults.Columns.Add(MARKET_COL_NAME);
                    m_searchResults.Columns.Add(EXCHANGE_COL_NAME);
                    m_searchResults.Columns.Add(ISIN_COL_NAME);
                    m_searchResults.Columns.Add(SEDOL_COL_NAME);
                    m_searchResults.Columns.Add(CUSIP_COL_NAME);
                    m_searchResults.Columns.Add(QUICK_COL_NAME);
                    m_searchResults.Columns.Add(DXLID_COL_NAME);

                    // Translates the chosen identifier type into the search key. "Any identifier"
                    // becomes ANY and "Name" becomes InstrumentName (both compared
                    // case-insensitively); the others, such as ISIN, are passed unchanged.
                    string idType = cmbIdentifierType.Text;
                    string instType = null;

                    if (idType.Equals("Any Identifier", StringComparison.InvariantCultureIgnoreCase))
                    {
                        idType = "ANY";
                    }
                    else if (idType.Equals(INST_NAME_COL_NAME, StringComparison.InvariantCultureIgnoreCase))
                    {
                        idType = "InstrumentName";
                    }

                    // The four equity and any-instrument names pass through unchanged. Every other
                    // name, including Bond, becomes Bond.
                    switch ((cmbSearchType.SelectedItem as ApiAvailableValue).Name)
                    {
                        case INSTRUMENT_TYPES_ALL_INSTRUMENTS:
                            instType = INSTRUMENT_TYPES_ALL_INSTRUMENTS;
                            break;
                        case INSTRUMENT_TYPES_ALL_EQUITIES:
                            instType = INSTRUMENT_TYPES_ALL_EQUITIES;
                            break;
                        case INSTRUMENT_TYPES_US_EQUITIES:
                            instType = INSTRUMENT_TYPES_US_EQUITIES;
                            break;
                        case INSTRUMENT_TYPES_EURO_EQUITIES:
                            instType = INSTRUMENT_TYPES_EURO_EQUITIES;
                            break;
                        default :
                            instType = INSTRUMENT_TYPES_ALL_BONDS;
                            break;
                    }

                    try
                    {
                        // The results handler is set up before any formula is written, and screen
                        // updating is switched off for the writes. The finally block below turns
                        // screen updating back on.
                        AddinHelper.AddinModule.InitialiseSearchResultsHandler();
                        AddinHelper.ScreenUpdating = false;

                        // Writes one search formula per rank. For example, an ISIN search for ABC
                        // with type Equity puts
                        // =dxg("ISIN=ABC;Rank=3;InstrumentType=Equity","Search.DXLID") into row 3,
                        // column 10.
                        for (int row = 1; row <= m_maxSearchRank; row++)
                        {
                            string dxlIdFormula = string.Format("=dxg(\"{0}={1};Rank={2};InstrumentType={3}\",\"Search.DXLID\")", idType, txtSearchValue.Text, row, instType);

                            AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, DXLID_COL, dxlIdFormula);
                        }

                        // The second pass writes the field formulas on the first search only, then
                        // reads every field cell. The values read here are discarded; only the
                        // pending count that GetSafeRtdValue keeps matters.
                        for (int row = 1; row <= m_maxSearchRank; row++)
                        {
                            int col = DXLID_COL;
                            string formula = null;

                            if (!m_searchGridComplete)
                            {
                                if (AddinHelper.IsInternalUser)
                                {
                                    formula = string.Format("=dxg({0}{1},\"InstrumentId\")", colLabels[col - 1], row);
                                    AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, INST_ID_COL, formula);
                                }

                                formula = string.Format("=dxg({0}{1},\"InstrumentName\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, INST_NAME_COL, formula);

                                formula = string.Format("=dxg({0}{1},\"Ticker\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, TICKER_COL, formula);

                                formula = string.Format("=dxg({0}{1},\"MarketArea\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, MARKET_COL, formula);

                                formula = string.Format("=dxg({0}{1},\"Exchange\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, EXCHANGE_COL, formula);

                                formula = string.Format("=dxg({0}{1},\"ISIN\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, ISIN_COL, formula);

                                formula = string.Format("=dxg({0}{1},\"SEDOL\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, SEDOL_COL, formula);

                                formula = string.Format("=dxg({0}{1},\"CUSIP\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, CUSIP_COL, formula);
                            
                                formula = string.Format("=dxg({0}{1},\"QUICK\")", colLabels[col - 1], row);
                                AddinHelper.WriteToHiddenCell(AddinHelper.SearchSheet, row, QUICK_COL, formula);
                            }

                            #region Read RTD Values

                            if (AddinHelper.IsInternalUser) GetSafeRtdValue(row, INST_ID_COL);

                            GetSafeRtdValue(row, INST_NAME_COL);
                            GetSafeRtdValue(row, TICKER_COL);
                            GetSafeRtdValue(row, MARKET_COL);
                            GetSafeRtdValue(row, EXCHANGE_COL);
                            GetSafeRtdValue(row, ISIN_COL);
                            GetSafeRtdValue(row, SEDOL_COL);
                            GetSafeRtdValue(row, CUSIP_COL);
                            GetSafeRtdValue(row, QUICK_COL);

                            #endregion
                        }

                        m_searchGridComplete = true;
                    }
                    finally
                    {
                        AddinHelper.ScreenUpdating = true;
                    }

                    // If any cell is still pending, the pane shows progress and waits for
                    // HandleSearchResultsChanged, which posts once nothing is pending. Otherwise
                    // the rows were never filled on this path, so PostSearchResults removes them
                    // as blank and reports no matches.
                    if (m_pendingSearchResultsCount > 0)
                    {
                        SetSearchProgressState(true);
                        m_searchCellsSeeded = true;
                    }
                    else
                    {
                        this.PostSearchResults();
                    }
                }
                catch (Exception ex)
                {
                    m_searching = false;
                    AddinHelper.LogError(ex);
                }
            }

            // These two lines run after both branches, so the wait cursor and the UI culture
            // change never outlast the click.
            this.Cursor = Cursors.Default;

            AddinHelper.RestoreOriginalUICulture();
        }

        /// <summary>
        /// The library tab is removed at load, and SetControlStates adds it back through
        /// InitialiseLibrary once the user is logged in. The first feed is selected while events
        /// are off, and the SelectedIndexChanged handler is attached only after InitialiseNews, so
        /// the first feed is loaded once and not twice.
        /// </summary>
        private void ActionPane_Load(object sender, EventArgs e)
        {
            this.RemoveLibraryTab();

            try
            {
                Stream textStream = this.GetType().Assembly.GetManifestResourceStream("Sollavo.TalvelixComAddin.RssTemplateText.htm");
                StreamReader textReader = new StreamReader(textStream);
                m_rssTemplateText = textReader.ReadToEnd();

                Stream prefixStream = this.GetType().Assembly.GetManifestResourceStream("Sollavo.TalvelixComAddin.RssItemPrefix.htm");
                StreamReader prefixReader = new StreamReader(prefixStream);
                m_rssItemPrefix = prefixReader.ReadToEnd();
            }
            catch (Exception ex)
            {
                // it doesn't matter if the templates can't be loaded.
                AddinHelper.LogError(ex);
            }
            
            PopulateFeedsList();

            if (cmbSelectFeed.Items.Count > 0)
            {
                m_eventsEnabled = false;
                cmbSelectFeed.SelectedIndex = 0;
                m_eventsEnabled = true;
            }

            Application.Idle += this.Application_Idle;
            this.InitialiseNews();
            cmbSelectFeed.SelectedIndexChanged += cmbSelectFeed_SelectedIndexChanged;

            // Help is started on a new thread. InitialiseHelp then re-enters on the UI thread
            // through Invoke before navigating.
            Thread initialiseThread = new Thread(new ThreadStart(this.InitialiseHelp));
            initialiseThread.Start();
        }

        /// <summary>
        /// Reloads the help page from GetHelpUrl. This runs after each login through the status bar
        /// action, so the URL can include the logged-in user's email.
        /// </summary>
        private void RefreshWebHelp()
        {
            try
            {
                if (!RtdLocalConfig.Instance.IsIntegrationMode)
                {
                    webHelp.Navigate(GetHelpUrl());
                }
            }
            catch (Exception ex)
            {
                AddinHelper.RaiseError(ex);
            }
        }

        /// <summary>
        /// Shows the splash form modally, but only outside integration mode and only when the
        /// shared data provides a definition. Failures are logged and never stop the login action.
        /// </summary>
        private void ShowSplashScreen()
        {
            try
            {
                if (!RtdLocalConfig.Instance.IsIntegrationMode)
                {
                    SplashScreenDefinition ss = GetSplashScreenDefinition();

                    if (ss != null)
                    {
                        SplashForm frm = new SplashForm(ss);
                        frm.ShowDialog(WindowWrapper.FromCurrentProcess);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Marks this show as requested, so the next before-show event keeps the pane visible
        /// instead of applying the saved preference. In integration mode it also starts a login
        /// first.
        /// </summary>
        public override void Show()
        {
            m_allowPanelDisplay = true;
            if (RtdLocalConfig.Instance.IsIntegrationMode)
            {
                AddinHelper.Login();
            }

            base.Show();
        }

        /// <summary>
        /// Runs on every application idle, keeping control enablement in step with login state, the
        /// range box flag and the current selection.
        /// </summary>
        private void Application_Idle(object sender, EventArgs e)
        {
            SetControlStates();
        }

        /// <summary>
        /// On the first event, or on any event not preceded by Show, visibility comes from the
        /// PaneVisible preference (hidden in integration mode), and the advanced options settings
        /// are restored. An event that follows Show keeps the pane as it is and uses up the
        /// request, so later events fall back to the preference.
        /// </summary>
        private void ActionPane_ADXBeforeTaskPaneShow(object sender, ADXBeforeTaskPaneShowEventArgs e)
        {
            if (m_firstStart || !m_allowPanelDisplay)
            {
                m_firstStart = false;
                if (Preferences.getInstance() != null)
                {
                    if (!RtdLocalConfig.Instance.IsIntegrationMode)
                    {
                        this.Visible = Preferences.getInstance().PaneVisible;
                    }
                    else
                    {
                        this.Visible = false;
                    }

                    pnlAdvancedOptions.ShowPanel = Preferences.getInstance().ShowAdvancedOptions;
                    pnlAdvancedOptions.chkShowFieldNames.Checked = Preferences.getInstance().ShowFieldNames;
                }
            }
            else
            {
                // the be fore panel show event triggers constantly after this point.
                m_allowPanelDisplay = false;
            }

            AddinHelper.AddinModule.OnPanelVisibleChanged();
        }

        /// <summary>
        /// Saves the pane as hidden outside integration mode, so the next before-show event that
        /// applies preferences keeps it closed.
        /// </summary>
        private void ActionPane_ADXCloseButtonClick(object sender, ADXCloseButtonClickEventArgs e)
        {
            if (Preferences.getInstance() != null)
            {
                if (!RtdLocalConfig.Instance.IsIntegrationMode)
                {
                    Preferences.getInstance().PaneVisible = false;
                }
            }

            AddinHelper.AddinModule.OnPanelVisibleChanged();
        }

        /// <summary>
        /// Opens the item link in the default browser, but only for absolute http or https links
        /// taken from the row's RssItem tag.
        /// </summary>
        private void dgNewsItems_CellDoubleClick(object sender, DataGridViewCellEventArgs e)
        {
            try
            {
                if (e.RowIndex >= 0)
                {
                    RssItem? item = this.GetRssItemFromRow(e.RowIndex);

                    Uri linkUri;
                    if (item != null && !string.IsNullOrEmpty(item.Value.Link) && TryGetWebLink(item.Value.Link, out linkUri))
                    {
                        // launch the browser and give it the item link.
                        Process.Start(linkUri.AbsoluteUri);
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Accepts only absolute URIs with an http or https scheme. A relative path or a file: URI
        /// returns false and leaves nothing to launch.
        /// </summary>
        private static bool TryGetWebLink(string link, out Uri uri)
        {
            return Uri.TryCreate(link, UriKind.Absolute, out uri) &&
                   (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps);
        }

        /// <summary>
        /// Ignored while m_eventsEnabled is false, which InitialiseNews uses to stop rows from
        /// rendering one by one while it refills the grid.
        /// </summary>
        private void dgNewsItems_SelectionChanged(object sender, EventArgs e)
        {
            if (m_eventsEnabled)
            {
                try
                {
                    if (dgNewsItems.SelectedRows.Count > 0)
                    {
                        int selIndex = dgNewsItems.SelectedRows[0].Index;
                        this.ShowNewsItem(selIndex);
                    }
                }
                catch (Exception ex)
                {
                    AddinHelper.LogError(ex);
                }
            }
        }

        /// <summary>
        /// The wait cursor is reset in finally. InitialiseNews catches its own errors, so the
        /// cursor is restored even when a feed fails.
        /// </summary>
        private void btnRefresh_Click(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                InitialiseNews();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        private void cmbSelectFeed_SelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                this.Cursor = Cursors.WaitCursor;
                InitialiseNews();
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// A full refresh of the library browser. Errors are raised to the user here, whereas the
        /// library navigation handler only logs its own outer errors.
        /// </summary>
        private void btnRefreshTemplate_Click(object sender, EventArgs e)
        {
            try
            {
                webTemplates.Refresh(WebBrowserRefreshOption.Completely);
            }
            catch( Exception ex )
            {
                AddinHelper.RaiseError(ex);
            }
        }

        /// <summary>
        /// When the help page tries to navigate to a URL containing cmd=windowUnloaded, that
        /// navigation is cancelled and the help start page is loaded again.
        /// </summary>
        private void webHelp_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            try
            {
                if (!RtdLocalConfig.Instance.IsIntegrationMode)
                {
                    //prevent navigation to the new url if the window has been closed otherwise we get a javascript error
                    if (e.Url.ToString().Contains("cmd=windowUnloaded"))
                    {
                        e.Cancel = true;
                        webHelp.Navigate(GetHelpUrl());
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.RaiseError(ex);
            }
        }

        /// <summary>
        /// Cancelling NewWindow keeps help links from opening separate browser windows.
        /// </summary>
        private void webHelp_NewWindow(object sender, CancelEventArgs e)
        {
            //prevent browser windows from opening
            e.Cancel = true;
        }

        private void btnRestartHelp_Click(object sender, EventArgs e)
        {
            RefreshWebHelp();
        }

        /// <summary>
        /// Limits the field tree to fields for the chosen type: the three equity names give Equity,
        /// Bond gives Bond, and anything else gives Any. The tree is refreshed only when events are
        /// enabled, so a programmatic index change updates the filter without rebuilding the tree.
        /// </summary>
        private void cmbInstrumentType_SelectedValueChanged(object sender, EventArgs e)
        {
            switch ((cmbInstrumentType.SelectedItem as ApiAvailableValue).Name)
            {
                case INSTRUMENT_TYPES_ALL_EQUITIES:
                case INSTRUMENT_TYPES_US_EQUITIES:
                case INSTRUMENT_TYPES_EURO_EQUITIES:
                    tvFields.ApplicableType = InstrumentType.Equity;
                    break;
                case INSTRUMENT_TYPES_ALL_BONDS:
                    tvFields.ApplicableType = InstrumentType.Bond;
                    break;
                default :
                    tvFields.ApplicableType = InstrumentType.Any;
                    break;
            }

            if (m_eventsEnabled)
            {
                tvFields.ShowMethodFields(this.getSelectedMethodName(), false);
            }
        }

        /// <summary>
        /// Opens the identifier builder for the first selected namespace, prefilled with the public
        /// data identifier. The flag passed is true only for margin data. The result replaces the
        /// identifier only when the dialog returns OK.
        /// </summary>
        private void btnDefineAuthority_Click(object sender, EventArgs e)
        {
            List<ApiDataDefinition> nodeList = this.tvFields.GetSelectedNamespaces();

            if (nodeList.Count > 0)
            {
                bool valueIsBanRsn = (m_selectedDataType == ApiDataType.Margin);

                GenericDataIdentifierForm idForm = new GenericDataIdentifierForm(null, nodeList[0], ctlPublicDataId.Identifier, valueIsBanRsn, null);
                if (idForm.ShowDialog() == DialogResult.OK)
                {
                    ctlPublicDataId.Identifier = idForm.IdentifierResult;
                }
            }
        }

        private void buttonGenericIdentifierDefine_Click(object sender, EventArgs e)
        {
            List<ApiDataDefinition> nodeList = this.tvFields.GetSelectedNamespaces();

            if (nodeList.Count > 0)
            {
                GenericDataIdentifierForm idForm = new GenericDataIdentifierForm(null, nodeList[0], comboGenericIdentifier.Identifier, false, null);
                if (idForm.ShowDialog() == DialogResult.OK)
                {
                    comboGenericIdentifier.Identifier = idForm.IdentifierResult;
                }
            }
        }

        /// <summary>
        /// Keeps each identifier type from the fixed list that every given definition supports. For
        /// example, if A supports ACCOUNT and RANK and B supports only ACCOUNT, the result is
        /// [ACCOUNT]. An empty list of definitions returns all seven.
        /// </summary>
        private List<string> buildListOfSupportedAPIds(List<ApiDataDefinition> defs)
        {
            List<string> supportedIds = new List<string>();
            {
                string[] ids = "ACCOUNT,COUNTERPART,INSTRUMENTID,MARKET,RANK,RANKTYPE,SOURCE".Split(new char[] { ',' });
                foreach(string id in ids)
                {
                    bool allNodesSupportThisType = true;
                    foreach(ApiDataDefinition def in defs)
                    {
                        if(!def.supportsIdentifierType(id))
                        {
                            allNodesSupportThisType = false;
                            break;
                        }
                    }

                    if(allNodesSupportThisType)
                        supportedIds.Add(id);
                }
            }
            return supportedIds;
        }

        /// <summary>
        /// Returns the rank types common to the selection. Candidates come only from the first
        /// definition that has any rank maximums. Each candidate is kept if every definition with a
        /// non-null RankMaximums contains its type; definitions with null maximums are not checked.
        /// For example, candidates {A, B} and a second definition holding only A give {A}.
        /// </summary>
        private RankMaximumSet getRankMaximumsFromAPSelection(List<ApiDataDefinition> defs)
        {
            RankMaximumSet retval = new RankMaximumSet();
            // build a list of common rank types currently selected
            RankMaximumSet allExistingTypes = new RankMaximumSet();
            foreach(ApiDataDefinition def in defs)
            {
                if(def.RankMaximums != null && def.RankMaximums.Count > 0)
                {
                    foreach(RankMaximum rankMax in def.RankMaximums.Values)
                    {
                        if(!allExistingTypes.ContainsKey(rankMax.RankType))
                            allExistingTypes.Add(rankMax.RankType, rankMax);
                    }
                    break;   // assume all nodes will have the same rank types
                }
            }

            // track down types not supported by any node
            foreach(RankMaximum rankMax in allExistingTypes.Values)
            {
                bool allNodesSupportThisType = true;
                foreach(ApiDataDefinition def in defs)
                {
                    if(def.RankMaximums != null)
                        if(!def.RankMaximums.ContainsKey(rankMax.RankType))
                        {
                            allNodesSupportThisType = false;
                            break;
                        }
                }

                if(allNodesSupportThisType)
                {
                    retval.Add(rankMax.RankType, rankMax);
                }
            }

            return retval;
        }

        /// <summary>
        /// Opens the identifier builder for the account performance identifier, seeded with the
        /// first selected namespace.
        /// </summary>
        private void btnDefineAPId_Click(object sender, EventArgs e)
        {
            List<ApiDataDefinition> nodeList = this.tvFields.GetSelectedNamespaces();

            if (nodeList.Count > 0)
            {
                GenericDataIdentifierForm idForm = new GenericDataIdentifierForm(null, nodeList[0], ctlAPId.Identifier, false, null);

                if (idForm.ShowDialog() == DialogResult.OK)
                {
                    ctlAPId.Identifier = idForm.IdentifierResult;
                }
            }
        }

        private void btnDefineConstituent_Click(object sender, EventArgs e)
        {
            List<ApiDataDefinition> nodeList = this.tvFields.GetSelectedNamespaces();

            if (nodeList.Count > 0)
            {
                // For ranked instrument namespaces the builder is told the member type is MARKET.
                // Other namespaces pass null.
                string memberType = nodeList[0].DataType == RANKED_INSTRUMENT_TYPE ? MARKET_TYPE : null;

                GenericDataIdentifierForm idForm = new GenericDataIdentifierForm(null, nodeList[0], ctlRankedInstrumentId.Identifier, false, memberType);

                if (idForm.ShowDialog() == DialogResult.OK)
                {
                    ctlRankedInstrumentId.Identifier = idForm.IdentifierResult;
                }
            }
        }

        /// <summary>
        /// Library browser navigation. Once initialised, every navigation is cancelled, so the
        /// browser never leaves the library page. Spreadsheet links are opened in Excel, and other
        /// http or https links go to the external browser on a separate thread.
        /// </summary>
        private void webTemplates_Navigating(object sender, WebBrowserNavigatingEventArgs e)
        {
            try
            {
                if (m_templatesInitialised)
                {
                    string url = e.Url.ToString();
                    AddinHelper.LogMessage(Level.Verbose, "Library navigating to Url: {0}", url);

                    // The extension check uses only the URL path, so a query string after .xlsx
                    // does not stop a link from being treated as a spreadsheet.
                    if (e.Url.AbsolutePath.EndsWith("xls", StringComparison.InvariantCultureIgnoreCase) || e.Url.AbsolutePath.EndsWith("xlsx", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Opening a workbook while a cell is being edited is refused with a
                        // warning, and the navigation is still cancelled.
                        if (AddinHelper.IsEditing())
                        {
                            MessageBox.Show(WindowWrapper.FromCurrentProcess, "Please exit cell edit mode before downloading a spreadsheet", "Download Spreadsheet", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        }
                        else
                        {
                            try
                            {
                                AddinHelper.OpenWorkbook(url);
                            }
                            catch (COMException comEx)
                            {
                                //ignore CustomUI exception - it is a known issue and not terminal to the process.
                                if (comEx.ErrorCode != -2146827284)
                                {
                                    AddinHelper.RaiseError(comEx);
                                }
                            }
                            catch (Exception ex)
                            {
                                AddinHelper.RaiseError(ex);
                            }
                        }
                    }
                    else
                    {
                        Uri linkUri;
                        if (TryGetWebLink(url, out linkUri))
                        {
                            LaunchInExternalBrowser(url);
                        }
                    }

                    e.Cancel = true;
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Centres the progress picture and pre-search label over the grid. For example, a
        /// 458-pixel-wide grid and a 48-pixel picture give Left = 229 - 24 = 205.
        /// </summary>
        private void dgResults_Resize(object sender, EventArgs e)
        {
            if (!this.DesignMode == true)
            {
                this.picSearching.Left = dgResults.Width / 2 - picSearching.Width / 2;
                this.picSearching.Top = dgResults.Height / 2 - picSearching.Height / 2;

                this.lblPreSearch.Left = dgResults.Width / 2 - lblPreSearch.Width / 2;
                this.lblPreSearch.Top = dgResults.Height / 2 - lblPreSearch.Height / 2;
            }
        }

        private void IdentifierSelectedValueChanged(object sender, EventArgs e)
        {
            // On a combo selection, shows the instrument name stored with the chosen history
            // entry, or hides the label when there is none.
            ComboIdentifierControl combo = sender as ComboIdentifierControl;

            if (combo != null)
            {
                HandleSearchInstrumentName(combo);
            }
        }

        private void contextMnuRange_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            // Item 0 is Single Result; any other item turns on ranged results. The mode changes
            // only when it differs from the current one. Any earlier info message is cleared
            // first.
            int index = this.contextMnuRange.Items.IndexOf(e.ClickedItem);

            SetInfoMessage(string.Empty);

            // update mode and menu states

            if (index == 0)
            {
                if (m_rankedRangeMode)
                {
                    SetRankedRangeMode(false);
                }
            }
            else
            {
                if (!m_rankedRangeMode)
                {
                    SetRankedRangeMode(true);
                }
            }
        }

        #region IDisposable Support
        /// <summary>
        /// Exceptions thrown while disposing are swallowed, so closing the pane cannot fail because
        /// of a control that is already gone.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                }

                base.Dispose(disposing);
            }
            catch
            {
            }
        }
        #endregion

        /// <summary>
        /// Designer layout. All seven identifier panels share location (0,34) and the same size, so
        /// only BringToFront in HandleTreeViewChange decides which one the user sees. Both rank
        /// controls run from 1 to 1000; the range size starts at 20 and the transaction rank at 1.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var dataGridViewCellStyle1 = new System.Windows.Forms.DataGridViewCellStyle();
            var dataGridViewCellStyle2 = new System.Windows.Forms.DataGridViewCellStyle();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(ActionPane));
            this.tabQuery = new System.Windows.Forms.TabPage();
            this.pnlButtons = new System.Windows.Forms.Panel();
            this.lblRange = new System.Windows.Forms.Label();
            this.btnCalculate = new SplitButton();
            this.contextMnuRange = new ContextMenuStrip(this.components);
            this.mnuSingleResult = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRangedResult = new System.Windows.Forms.ToolStripMenuItem();
            this.lblInfo = new System.Windows.Forms.Label();
            this.numRankRangeSize = new System.Windows.Forms.NumericUpDown();
            this.pnlBasicQuery = new System.Windows.Forms.Panel();
            this.pnlPublicDataId = new System.Windows.Forms.Panel();
            this.ctlPublicDataId = new Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl();
            this.btnDefineAuthority = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlTransactionId = new System.Windows.Forms.Panel();
            this.label3 = new System.Windows.Forms.Label();
            this.ctlTransactionId = new Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl();
            this.numTransactionRank = new Sollavo.TalvelixComAddin.Controls.NumericUpDownControl();
            this.label11 = new System.Windows.Forms.Label();
            this.pnlRankedInstrumentId = new System.Windows.Forms.Panel();
            this.ctlRankedInstrumentId = new Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl();
            this.btnDefineConstituent = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.label8 = new System.Windows.Forms.Label();
            this.pnlAPId = new System.Windows.Forms.Panel();
            this.ctlAPId = new Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl();
            this.btnDefineAPId = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.lblApiId = new System.Windows.Forms.Label();
            this.pnlGenericId = new System.Windows.Forms.Panel();
            this.ctlGenericId = new Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl();
            this.lblGenericId = new System.Windows.Forms.Label();
            this.pnlInstrumentId = new System.Windows.Forms.Panel();
            this.ctlInstrumentId = new Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl();
            this.cmbInstrumentType = new System.Windows.Forms.ComboBox();
            this.lblInstrumentId = new System.Windows.Forms.Label();
            this.panelGenericIdentifier = new System.Windows.Forms.Panel();
            this.comboGenericIdentifier = new Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl();
            this.buttonGenericIdentifierDefine = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.labelGenericIdentifier = new System.Windows.Forms.Label();
            this.lblSearchInstrumentName = new System.Windows.Forms.Label();
            this.splitQuery = new System.Windows.Forms.SplitContainer();
            this.tvFields = new Sollavo.TalvelixComAddin.Controls.TreeViewEx();
            this.label2 = new System.Windows.Forms.Label();
            this.pnlAdvancedOptions = new Sollavo.TalvelixComAddin.Controls.CollapsiblePanel();
            this.cmbFunctions = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.label12 = new System.Windows.Forms.Label();
            this.tabSearch = new System.Windows.Forms.TabPage();
            this.grpResults = new System.Windows.Forms.GroupBox();
            this.lblPreSearch = new System.Windows.Forms.Label();
            this.picSearching = new System.Windows.Forms.PictureBox();
            this.btnUseInQuery = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.dgResults = new System.Windows.Forms.DataGridView();
            this.label6 = new System.Windows.Forms.Label();
            this.txtSearchValue = new System.Windows.Forms.TextBox();
            this.cmbIdentifierType = new System.Windows.Forms.ComboBox();
            this.label4 = new System.Windows.Forms.Label();
            this.cmbSearchType = new System.Windows.Forms.ComboBox();
            this.btnSearch = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabLibrary = new System.Windows.Forms.TabPage();
            this.webTemplates = new System.Windows.Forms.WebBrowser();
            this.pnlLibraryControls = new System.Windows.Forms.Panel();
            this.btnRefreshTemplate = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.tabNews = new System.Windows.Forms.TabPage();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this.dgNewsItems = new System.Windows.Forms.DataGridView();
            this.colTitle = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colDate = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.colSpacer = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.pnlFeedControls = new System.Windows.Forms.Panel();
            this.cmbSelectFeed = new System.Windows.Forms.ComboBox();
            this.label7 = new System.Windows.Forms.Label();
            this.btnRefresh = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.webNews = new System.Windows.Forms.WebBrowser();
            this.tabHelp = new System.Windows.Forms.TabPage();
            this.webHelp = new System.Windows.Forms.WebBrowser();
            this.panel1 = new System.Windows.Forms.Panel();
            this.btnRestartHelp = new Sollavo.TalvelixComAddin.Controls.ButtonEx();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.Column2 = new System.Windows.Forms.DataGridViewTextBoxColumn();
            this.Column3 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
            this.webBrowser1 = new System.Windows.Forms.WebBrowser();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.pnlStatus = new Sollavo.TalvelixComAddin.StatusBar();
            this.tabQuery.SuspendLayout();
            this.pnlButtons.SuspendLayout();
            this.contextMnuRange.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numRankRangeSize)).BeginInit();
            this.pnlBasicQuery.SuspendLayout();
            this.pnlPublicDataId.SuspendLayout();
            this.pnlTransactionId.SuspendLayout();
            this.pnlRankedInstrumentId.SuspendLayout();
            this.pnlAPId.SuspendLayout();
            this.pnlGenericId.SuspendLayout();
            this.pnlInstrumentId.SuspendLayout();
            this.panelGenericIdentifier.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitQuery)).BeginInit();
            this.splitQuery.Panel1.SuspendLayout();
            this.splitQuery.Panel2.SuspendLayout();
            this.splitQuery.SuspendLayout();
            this.tabSearch.SuspendLayout();
            this.grpResults.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picSearching)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgResults)).BeginInit();
            this.tabControl1.SuspendLayout();
            this.tabLibrary.SuspendLayout();
            this.pnlLibraryControls.SuspendLayout();
            this.tabNews.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dgNewsItems)).BeginInit();
            this.pnlFeedControls.SuspendLayout();
            this.tabHelp.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabQuery
            // 
            this.tabQuery.BackColor = System.Drawing.Color.White;
            this.tabQuery.Controls.Add(this.pnlButtons);
            this.tabQuery.Controls.Add(this.pnlBasicQuery);
            this.tabQuery.ImageIndex = 2;
            this.tabQuery.Location = new System.Drawing.Point(4, 22);
            this.tabQuery.Name = "tabQuery";
            this.tabQuery.Padding = new System.Windows.Forms.Padding(3);
            this.tabQuery.Size = new System.Drawing.Size(469, 669);
            this.tabQuery.TabIndex = 0;
            this.tabQuery.Text = "Query";
            // 
            // pnlButtons
            // 
            this.pnlButtons.Controls.Add(this.lblRange);
            this.pnlButtons.Controls.Add(this.btnCalculate);
            this.pnlButtons.Controls.Add(this.lblInfo);
            this.pnlButtons.Controls.Add(this.numRankRangeSize);
            this.pnlButtons.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlButtons.Location = new System.Drawing.Point(3, 623);
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Size = new System.Drawing.Size(463, 43);
            this.pnlButtons.TabIndex = 1;
            // 
            // lblRange
            // 
            this.lblRange.AutoSize = true;
            this.lblRange.Location = new System.Drawing.Point(106, 15);
            this.lblRange.Name = "lblRange";
            this.lblRange.Size = new System.Drawing.Size(42, 13);
            this.lblRange.TabIndex = 12;
            this.lblRange.Text = "Range:";
            this.lblRange.Visible = false;
            // 
            // btnCalculate
            // 
            this.btnCalculate.AutoSize = true;
            this.btnCalculate.ContextMenuStrip = this.contextMnuRange;
            this.btnCalculate.Location = new System.Drawing.Point(10, 6);
            this.btnCalculate.Name = "btnCalculate";
            this.btnCalculate.Size = new System.Drawing.Size(91, 31);
            this.btnCalculate.SplitMenuStrip = this.contextMnuRange;
            this.btnCalculate.TabIndex = 11;
            this.btnCalculate.Text = "Get Results";
            this.btnCalculate.UseVisualStyleBackColor = true;
            this.btnCalculate.Click += new System.EventHandler(this.btnCalculate_Click);
            // 
            // contextMnuRange
            // 
            this.contextMnuRange.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuSingleResult,
            this.mnuRangedResult});
            this.contextMnuRange.Name = "contextMenuStrip1";
            this.contextMnuRange.Size = new System.Drawing.Size(162, 48);
            this.contextMnuRange.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.contextMnuRange_ItemClicked);
            // 
            // mnuSingleResult
            // 
            this.mnuSingleResult.Checked = true;
            this.mnuSingleResult.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuSingleResult.Name = "mnuSingleResult";
            this.mnuSingleResult.Size = new System.Drawing.Size(161, 22);
            this.mnuSingleResult.Text = "Single Result";
            // 
            // mnuRangedResult
            // 
            this.mnuRangedResult.Name = "mnuRangedResult";
            this.mnuRangedResult.Size = new System.Drawing.Size(161, 22);
            this.mnuRangedResult.Text = "Range of Results";
            // 
            // lblInfo
            // 
            this.lblInfo.AutoSize = true;
            this.lblInfo.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblInfo.ForeColor = System.Drawing.Color.Red;
            this.lblInfo.Location = new System.Drawing.Point(210, 17);
            this.lblInfo.Margin = new System.Windows.Forms.Padding(3, 7, 3, 0);
            this.lblInfo.Name = "lblInfo";
            this.lblInfo.Size = new System.Drawing.Size(0, 13);
            this.lblInfo.TabIndex = 10;
            // 
            // numRankRangeSize
            // 
            this.numRankRangeSize.Location = new System.Drawing.Point(148, 13);
            this.numRankRangeSize.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numRankRangeSize.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numRankRangeSize.Name = "numRankRangeSize";
            this.numRankRangeSize.Size = new System.Drawing.Size(56, 20);
            this.numRankRangeSize.TabIndex = 4;
            this.toolTip1.SetToolTip(this.numRankRangeSize, "Specify the number of ranked results to return");
            this.numRankRangeSize.Value = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numRankRangeSize.Visible = false;
            // 
            // pnlBasicQuery
            // 
            this.pnlBasicQuery.AutoScroll = true;
            this.pnlBasicQuery.Controls.Add(this.pnlPublicDataId);
            this.pnlBasicQuery.Controls.Add(this.pnlTransactionId);
            this.pnlBasicQuery.Controls.Add(this.pnlRankedInstrumentId);
            this.pnlBasicQuery.Controls.Add(this.pnlAPId);
            this.pnlBasicQuery.Controls.Add(this.pnlGenericId);
            this.pnlBasicQuery.Controls.Add(this.pnlInstrumentId);
            this.pnlBasicQuery.Controls.Add(this.panelGenericIdentifier);
            this.pnlBasicQuery.Controls.Add(this.lblSearchInstrumentName);
            this.pnlBasicQuery.Controls.Add(this.splitQuery);
            this.pnlBasicQuery.Controls.Add(this.cmbFunctions);
            this.pnlBasicQuery.Controls.Add(this.label1);
            this.pnlBasicQuery.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlBasicQuery.Location = new System.Drawing.Point(3, 3);
            this.pnlBasicQuery.Name = "pnlBasicQuery";
            this.pnlBasicQuery.Size = new System.Drawing.Size(463, 663);
            this.pnlBasicQuery.TabIndex = 0;
            // 
            // pnlPublicDataId
            // 
            this.pnlPublicDataId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlPublicDataId.Controls.Add(this.ctlPublicDataId);
            this.pnlPublicDataId.Controls.Add(this.btnDefineAuthority);
            this.pnlPublicDataId.Controls.Add(this.label5);
            this.pnlPublicDataId.Location = new System.Drawing.Point(0, 34);
            this.pnlPublicDataId.Name = "pnlPublicDataId";
            this.pnlPublicDataId.Size = new System.Drawing.Size(463, 42);
            this.pnlPublicDataId.TabIndex = 45;
            // 
            // ctlPublicDataId
            // 
            this.ctlPublicDataId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlPublicDataId.AutoSize = true;
            this.ctlPublicDataId.CellRefBoxPrompt = "Please select a cell which contains an identifier";
            this.ctlPublicDataId.CellRefBoxTitle = "Select Identifier";
            this.ctlPublicDataId.DisplayMember = "Value";
            this.ctlPublicDataId.Identifier = "";
            this.ctlPublicDataId.Location = new System.Drawing.Point(60, 4);
            this.ctlPublicDataId.Name = "ctlPublicDataId";
            this.ctlPublicDataId.SelectedIndex = -1;
            this.ctlPublicDataId.SelectedItem = null;
            this.ctlPublicDataId.Size = new System.Drawing.Size(333, 21);
            this.ctlPublicDataId.TabIndex = 41;
            this.ctlPublicDataId.IdentifierSubmitted += new System.EventHandler(this.IdentifierKeyDown);
            this.ctlPublicDataId.IdentifierTextChanged += new System.EventHandler(this.IdentifierTextChanged);
            this.ctlPublicDataId.SelectedValueChanged += new System.EventHandler(this.IdentifierSelectedValueChanged);
            // 
            // btnDefineAuthority
            // 
            this.btnDefineAuthority.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDefineAuthority.Location = new System.Drawing.Point(402, 3);
            this.btnDefineAuthority.Name = "btnDefineAuthority";
            this.btnDefineAuthority.Size = new System.Drawing.Size(56, 23);
            this.btnDefineAuthority.TabIndex = 40;
            this.btnDefineAuthority.Text = "Define...";
            this.btnDefineAuthority.UseVisualStyleBackColor = true;
            this.btnDefineAuthority.Click += new System.EventHandler(this.btnDefineAuthority_Click);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(3, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(50, 13);
            this.label5.TabIndex = 39;
            this.label5.Text = "Identifier:";
            // 
            // pnlTransactionId
            // 
            this.pnlTransactionId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlTransactionId.Controls.Add(this.label3);
            this.pnlTransactionId.Controls.Add(this.ctlTransactionId);
            this.pnlTransactionId.Controls.Add(this.numTransactionRank);
            this.pnlTransactionId.Controls.Add(this.label11);
            this.pnlTransactionId.Location = new System.Drawing.Point(0, 34);
            this.pnlTransactionId.Name = "pnlTransactionId";
            this.pnlTransactionId.Size = new System.Drawing.Size(463, 42);
            this.pnlTransactionId.TabIndex = 47;
            // 
            // label3
            // 
            this.label3.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(313, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(36, 13);
            this.label3.TabIndex = 9;
            this.label3.Text = "Rank:";
            // 
            // ctlTransactionId
            // 
            this.ctlTransactionId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlTransactionId.AutoSize = true;
            this.ctlTransactionId.CellRefBoxPrompt = "Please select a cell which contains a constituent identifier";
            this.ctlTransactionId.CellRefBoxTitle = "Select Consituent Identifier";
            this.ctlTransactionId.DisplayMember = "Value";
            this.ctlTransactionId.Identifier = "";
            this.ctlTransactionId.Location = new System.Drawing.Point(60, 4);
            this.ctlTransactionId.Name = "ctlTransactionId";
            this.ctlTransactionId.SelectedIndex = -1;
            this.ctlTransactionId.SelectedItem = null;
            this.ctlTransactionId.Size = new System.Drawing.Size(247, 21);
            this.ctlTransactionId.TabIndex = 6;
            this.ctlTransactionId.IdentifierSubmitted += new System.EventHandler(this.IdentifierKeyDown);
            this.ctlTransactionId.IdentifierTextChanged += new System.EventHandler(this.IdentifierTextChanged);
            this.ctlTransactionId.SelectedValueChanged += new System.EventHandler(this.IdentifierSelectedValueChanged);
            // 
            // numTransactionRank
            // 
            this.numTransactionRank.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.numTransactionRank.AutoSize = true;
            this.numTransactionRank.CellReference = "";
            this.numTransactionRank.Location = new System.Drawing.Point(355, 4);
            this.numTransactionRank.Maximum = new decimal(new int[] {
            1000,
            0,
            0,
            0});
            this.numTransactionRank.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numTransactionRank.Name = "numTransactionRank";
            this.numTransactionRank.Size = new System.Drawing.Size(101, 21);
            this.numTransactionRank.TabIndex = 8;
            this.numTransactionRank.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // label11
            // 
            this.label11.AutoSize = true;
            this.label11.Location = new System.Drawing.Point(3, 8);
            this.label11.Name = "label11";
            this.label11.Size = new System.Drawing.Size(50, 13);
            this.label11.TabIndex = 0;
            this.label11.Text = "Identifier:";
            // 
            // pnlRankedInstrumentId
            // 
            this.pnlRankedInstrumentId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlRankedInstrumentId.Controls.Add(this.ctlRankedInstrumentId);
            this.pnlRankedInstrumentId.Controls.Add(this.btnDefineConstituent);
            this.pnlRankedInstrumentId.Controls.Add(this.label8);
            this.pnlRankedInstrumentId.Location = new System.Drawing.Point(0, 34);
            this.pnlRankedInstrumentId.Name = "pnlRankedInstrumentId";
            this.pnlRankedInstrumentId.Size = new System.Drawing.Size(463, 42);
            this.pnlRankedInstrumentId.TabIndex = 46;
            // 
            // ctlRankedInstrumentId
            // 
            this.ctlRankedInstrumentId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlRankedInstrumentId.AutoSize = true;
            this.ctlRankedInstrumentId.CellRefBoxPrompt = "Please select a cell which contains an identifier";
            this.ctlRankedInstrumentId.CellRefBoxTitle = "Select Identifier";
            this.ctlRankedInstrumentId.DisplayMember = "Value";
            this.ctlRankedInstrumentId.Identifier = "";
            this.ctlRankedInstrumentId.Location = new System.Drawing.Point(60, 4);
            this.ctlRankedInstrumentId.Name = "ctlRankedInstrumentId";
            this.ctlRankedInstrumentId.SelectedIndex = -1;
            this.ctlRankedInstrumentId.SelectedItem = null;
            this.ctlRankedInstrumentId.Size = new System.Drawing.Size(333, 21);
            this.ctlRankedInstrumentId.TabIndex = 42;
            this.ctlRankedInstrumentId.IdentifierSubmitted += new System.EventHandler(this.IdentifierKeyDown);
            this.ctlRankedInstrumentId.IdentifierTextChanged += new System.EventHandler(this.IdentifierTextChanged);
            this.ctlRankedInstrumentId.SelectedValueChanged += new System.EventHandler(this.IdentifierSelectedValueChanged);
            // 
            // btnDefineConstituent
            // 
            this.btnDefineConstituent.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDefineConstituent.Location = new System.Drawing.Point(402, 3);
            this.btnDefineConstituent.Name = "btnDefineConstituent";
            this.btnDefineConstituent.Size = new System.Drawing.Size(56, 23);
            this.btnDefineConstituent.TabIndex = 41;
            this.btnDefineConstituent.Text = "Define...";
            this.btnDefineConstituent.UseVisualStyleBackColor = true;
            this.btnDefineConstituent.Click += new System.EventHandler(this.btnDefineConstituent_Click);
            // 
            // label8
            // 
            this.label8.AutoSize = true;
            this.label8.Location = new System.Drawing.Point(3, 8);
            this.label8.Name = "label8";
            this.label8.Size = new System.Drawing.Size(43, 13);
            this.label8.TabIndex = 0;
            this.label8.Text = "Market:";
            // 
            // pnlAPId
            // 
            this.pnlAPId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAPId.Controls.Add(this.ctlAPId);
            this.pnlAPId.Controls.Add(this.btnDefineAPId);
            this.pnlAPId.Controls.Add(this.lblApiId);
            this.pnlAPId.Location = new System.Drawing.Point(0, 34);
            this.pnlAPId.Name = "pnlAPId";
            this.pnlAPId.Size = new System.Drawing.Size(463, 42);
            this.pnlAPId.TabIndex = 54;
            // 
            // ctlAPId
            // 
            this.ctlAPId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlAPId.AutoSize = true;
            this.ctlAPId.CellRefBoxPrompt = "Please select a cell which contains an identifier";
            this.ctlAPId.CellRefBoxTitle = "Select Identifier";
            this.ctlAPId.DisplayMember = "Value";
            this.ctlAPId.Identifier = "";
            this.ctlAPId.Location = new System.Drawing.Point(60, 4);
            this.ctlAPId.Name = "ctlAPId";
            this.ctlAPId.SelectedIndex = -1;
            this.ctlAPId.SelectedItem = null;
            this.ctlAPId.Size = new System.Drawing.Size(333, 21);
            this.ctlAPId.TabIndex = 42;
            this.ctlAPId.IdentifierSubmitted += new System.EventHandler(this.IdentifierKeyDown);
            this.ctlAPId.IdentifierTextChanged += new System.EventHandler(this.IdentifierTextChanged);
            this.ctlAPId.SelectedValueChanged += new System.EventHandler(this.IdentifierSelectedValueChanged);
            // 
            // btnDefineAPId
            // 
            this.btnDefineAPId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnDefineAPId.Location = new System.Drawing.Point(402, 3);
            this.btnDefineAPId.Name = "btnDefineAPId";
            this.btnDefineAPId.Size = new System.Drawing.Size(56, 23);
            this.btnDefineAPId.TabIndex = 41;
            this.btnDefineAPId.Text = "Define...";
            this.btnDefineAPId.UseVisualStyleBackColor = true;
            this.btnDefineAPId.Click += new System.EventHandler(this.btnDefineAPId_Click);
            // 
            // lblApiId
            // 
            this.lblApiId.AutoSize = true;
            this.lblApiId.Location = new System.Drawing.Point(3, 8);
            this.lblApiId.Name = "lblApiId";
            this.lblApiId.Size = new System.Drawing.Size(50, 13);
            this.lblApiId.TabIndex = 0;
            this.lblApiId.Text = "Identifier:";
            // 
            // pnlGenericId
            // 
            this.pnlGenericId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlGenericId.Controls.Add(this.ctlGenericId);
            this.pnlGenericId.Controls.Add(this.lblGenericId);
            this.pnlGenericId.Location = new System.Drawing.Point(0, 34);
            this.pnlGenericId.Name = "pnlGenericId";
            this.pnlGenericId.Size = new System.Drawing.Size(463, 42);
            this.pnlGenericId.TabIndex = 49;
            // 
            // ctlGenericId
            // 
            this.ctlGenericId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlGenericId.AutoSize = true;
            this.ctlGenericId.CellRefBoxPrompt = "Please select a cell which contains a valid identifier";
            this.ctlGenericId.CellRefBoxTitle = "Select Identifier";
            this.ctlGenericId.DisplayMember = "Value";
            this.ctlGenericId.Identifier = "";
            this.ctlGenericId.Location = new System.Drawing.Point(60, 4);
            this.ctlGenericId.Name = "ctlGenericId";
            this.ctlGenericId.SelectedIndex = -1;
            this.ctlGenericId.SelectedItem = null;
            this.ctlGenericId.Size = new System.Drawing.Size(396, 21);
            this.ctlGenericId.TabIndex = 2;
            this.ctlGenericId.IdentifierSubmitted += new System.EventHandler(this.IdentifierKeyDown);
            this.ctlGenericId.IdentifierTextChanged += new System.EventHandler(this.IdentifierTextChanged);
            this.ctlGenericId.SelectedValueChanged += new System.EventHandler(this.IdentifierSelectedValueChanged);
            // 
            // lblGenericId
            // 
            this.lblGenericId.AutoSize = true;
            this.lblGenericId.Location = new System.Drawing.Point(3, 8);
            this.lblGenericId.Name = "lblGenericId";
            this.lblGenericId.Size = new System.Drawing.Size(50, 13);
            this.lblGenericId.TabIndex = 0;
            this.lblGenericId.Text = "Identifier:";
            // 
            // pnlInstrumentId
            // 
            this.pnlInstrumentId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlInstrumentId.Controls.Add(this.ctlInstrumentId);
            this.pnlInstrumentId.Controls.Add(this.cmbInstrumentType);
            this.pnlInstrumentId.Controls.Add(this.lblInstrumentId);
            this.pnlInstrumentId.Location = new System.Drawing.Point(0, 34);
            this.pnlInstrumentId.Name = "pnlInstrumentId";
            this.pnlInstrumentId.Size = new System.Drawing.Size(463, 42);
            this.pnlInstrumentId.TabIndex = 2;
            // 
            // ctlInstrumentId
            // 
            this.ctlInstrumentId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.ctlInstrumentId.AutoSize = true;
            this.ctlInstrumentId.CellRefBoxPrompt = "Please select a cell which contains a valid identifier";
            this.ctlInstrumentId.CellRefBoxTitle = "Select Identifier";
            this.ctlInstrumentId.DisplayMember = "Value";
            this.ctlInstrumentId.Identifier = "";
            this.ctlInstrumentId.Location = new System.Drawing.Point(60, 4);
            this.ctlInstrumentId.Name = "ctlInstrumentId";
            this.ctlInstrumentId.SelectedIndex = -1;
            this.ctlInstrumentId.SelectedItem = null;
            this.ctlInstrumentId.Size = new System.Drawing.Size(258, 21);
            this.ctlInstrumentId.TabIndex = 2;
            this.ctlInstrumentId.IdentifierSubmitted += new System.EventHandler(this.IdentifierKeyDown);
            this.ctlInstrumentId.IdentifierTextChanged += new System.EventHandler(this.IdentifierTextChanged);
            this.ctlInstrumentId.SelectedValueChanged += new System.EventHandler(this.IdentifierSelectedValueChanged);
            // 
            // cmbInstrumentType
            // 
            this.cmbInstrumentType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbInstrumentType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbInstrumentType.FormattingEnabled = true;
            this.cmbInstrumentType.Location = new System.Drawing.Point(324, 4);
            this.cmbInstrumentType.Name = "cmbInstrumentType";
            this.cmbInstrumentType.Size = new System.Drawing.Size(132, 21);
            this.cmbInstrumentType.TabIndex = 1;
            this.cmbInstrumentType.SelectedIndexChanged += new System.EventHandler(this.cmbInstrumentType_SelectedIndexChanged);
            this.cmbInstrumentType.SelectedValueChanged += new System.EventHandler(this.cmbInstrumentType_SelectedValueChanged);
            // 
            // lblInstrumentId
            // 
            this.lblInstrumentId.AutoSize = true;
            this.lblInstrumentId.Location = new System.Drawing.Point(3, 8);
            this.lblInstrumentId.Name = "lblInstrumentId";
            this.lblInstrumentId.Size = new System.Drawing.Size(50, 13);
            this.lblInstrumentId.TabIndex = 0;
            this.lblInstrumentId.Text = "Identifier:";
            // 
            // panelGenericIdentifier
            // 
            this.panelGenericIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panelGenericIdentifier.Controls.Add(this.comboGenericIdentifier);
            this.panelGenericIdentifier.Controls.Add(this.buttonGenericIdentifierDefine);
            this.panelGenericIdentifier.Controls.Add(this.labelGenericIdentifier);
            this.panelGenericIdentifier.Location = new System.Drawing.Point(0, 34);
            this.panelGenericIdentifier.Name = "panelGenericIdentifier";
            this.panelGenericIdentifier.Size = new System.Drawing.Size(463, 42);
            this.panelGenericIdentifier.TabIndex = 45;
            // 
            // comboGenericIdentifier
            // 
            this.comboGenericIdentifier.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboGenericIdentifier.AutoSize = true;
            this.comboGenericIdentifier.CellRefBoxPrompt = "Please select a cell which contains an identifier";
            this.comboGenericIdentifier.CellRefBoxTitle = "Select Identifier";
            this.comboGenericIdentifier.DisplayMember = "Value";
            this.comboGenericIdentifier.Identifier = "";
            this.comboGenericIdentifier.Location = new System.Drawing.Point(60, 4);
            this.comboGenericIdentifier.Name = "comboGenericIdentifier";
            this.comboGenericIdentifier.SelectedIndex = -1;
            this.comboGenericIdentifier.SelectedItem = null;
            this.comboGenericIdentifier.Size = new System.Drawing.Size(333, 21);
            this.comboGenericIdentifier.TabIndex = 41;
            this.comboGenericIdentifier.IdentifierSubmitted += new System.EventHandler(this.IdentifierKeyDown);
            this.comboGenericIdentifier.IdentifierTextChanged += new System.EventHandler(this.IdentifierTextChanged);
            this.comboGenericIdentifier.SelectedValueChanged += new System.EventHandler(this.IdentifierSelectedValueChanged);
            // 
            // buttonGenericIdentifierDefine
            // 
            this.buttonGenericIdentifierDefine.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonGenericIdentifierDefine.Location = new System.Drawing.Point(402, 3);
            this.buttonGenericIdentifierDefine.Name = "buttonGenericIdentifierDefine";
            this.buttonGenericIdentifierDefine.Size = new System.Drawing.Size(56, 23);
            this.buttonGenericIdentifierDefine.TabIndex = 40;
            this.buttonGenericIdentifierDefine.Text = "Define...";
            this.buttonGenericIdentifierDefine.UseVisualStyleBackColor = true;
            this.buttonGenericIdentifierDefine.Click += new System.EventHandler(this.buttonGenericIdentifierDefine_Click);
            // 
            // labelGenericIdentifier
            // 
            this.labelGenericIdentifier.AutoSize = true;
            this.labelGenericIdentifier.Location = new System.Drawing.Point(3, 8);
            this.labelGenericIdentifier.Name = "labelGenericIdentifier";
            this.labelGenericIdentifier.Size = new System.Drawing.Size(50, 13);
            this.labelGenericIdentifier.TabIndex = 39;
            this.labelGenericIdentifier.Text = "Identifier:";
            // 
            // lblSearchInstrumentName
            // 
            this.lblSearchInstrumentName.AutoSize = true;
            this.lblSearchInstrumentName.ForeColor = System.Drawing.Color.RoyalBlue;
            this.lblSearchInstrumentName.Location = new System.Drawing.Point(70, 60);
            this.lblSearchInstrumentName.Name = "lblSearchInstrumentName";
            this.lblSearchInstrumentName.Size = new System.Drawing.Size(124, 13);
            this.lblSearchInstrumentName.TabIndex = 48;
            this.lblSearchInstrumentName.Text = "Search Instrument Name";
            this.lblSearchInstrumentName.Visible = false;
            // 
            // splitQuery
            // 
            this.splitQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.splitQuery.Location = new System.Drawing.Point(3, 79);
            this.splitQuery.Name = "splitQuery";
            this.splitQuery.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitQuery.Panel1
            // 
            this.splitQuery.Panel1.Controls.Add(this.tvFields);
            this.splitQuery.Panel1.Controls.Add(this.label2);
            // 
            // splitQuery.Panel2
            // 
            this.splitQuery.Panel2.Controls.Add(this.pnlAdvancedOptions);
            this.splitQuery.Size = new System.Drawing.Size(457, 531);
            this.splitQuery.SplitterDistance = 479;
            this.splitQuery.TabIndex = 3;
            // 
            // tvFields
            // 
            this.tvFields.AllowAutoDeselect = false;
            this.tvFields.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tvFields.ApplicableType = InstrumentType.Any;
            this.tvFields.BackColor = System.Drawing.Color.Transparent;
            this.tvFields.Location = new System.Drawing.Point(59, 3);
            this.tvFields.Name = "tvFields";
            this.tvFields.Size = new System.Drawing.Size(395, 473);
            this.tvFields.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(3, 12);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(32, 13);
            this.label2.TabIndex = 0;
            this.label2.Text = "Field:";
            // 
            // pnlAdvancedOptions
            // 
            this.pnlAdvancedOptions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.pnlAdvancedOptions.BackColor = System.Drawing.Color.Transparent;
            this.pnlAdvancedOptions.HeaderColor = System.Drawing.Color.White;
            this.pnlAdvancedOptions.HidePanelHeaderText = "Advanced Options";
            this.pnlAdvancedOptions.HidePanelLabelColor = System.Drawing.Color.FromArgb(((int)(((byte)(38)))), ((int)(((byte)(91)))), ((int)(((byte)(63)))));
            this.pnlAdvancedOptions.Location = new System.Drawing.Point(3, 3);
            this.pnlAdvancedOptions.MaxModifierRange = null;
            this.pnlAdvancedOptions.Name = "pnlAdvancedOptions";
            this.pnlAdvancedOptions.ShowPanel = false;
            this.pnlAdvancedOptions.ShowPanelHeaderText = "Advanced Options";
            this.pnlAdvancedOptions.ShowPanelLabelColor = System.Drawing.Color.FromArgb(((int)(((byte)(0)))), ((int)(((byte)(153)))), ((int)(((byte)(62)))));
            this.pnlAdvancedOptions.Size = new System.Drawing.Size(451, 20);
            this.pnlAdvancedOptions.TabIndex = 0;
            // 
            // cmbFunctions
            // 
            this.cmbFunctions.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbFunctions.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbFunctions.FormattingEnabled = true;
            this.cmbFunctions.Location = new System.Drawing.Point(60, 7);
            this.cmbFunctions.Name = "cmbFunctions";
            this.cmbFunctions.Size = new System.Drawing.Size(396, 21);
            this.cmbFunctions.TabIndex = 1;
            this.cmbFunctions.SelectedValueChanged += new System.EventHandler(this.cmbFunctions_SelectedValueChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(3, 10);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(44, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Source:";
            // 
            // label12
            // 
            this.label12.AutoSize = true;
            this.label12.Location = new System.Drawing.Point(9, 17);
            this.label12.Name = "label12";
            this.label12.Size = new System.Drawing.Size(44, 13);
            this.label12.TabIndex = 0;
            this.label12.Text = "Search:";
            // 
            // tabSearch
            // 
            this.tabSearch.BackColor = System.Drawing.Color.White;
            this.tabSearch.Controls.Add(this.grpResults);
            this.tabSearch.Controls.Add(this.label6);
            this.tabSearch.Controls.Add(this.txtSearchValue);
            this.tabSearch.Controls.Add(this.cmbIdentifierType);
            this.tabSearch.Controls.Add(this.label4);
            this.tabSearch.Controls.Add(this.cmbSearchType);
            this.tabSearch.Controls.Add(this.label12);
            this.tabSearch.Controls.Add(this.btnSearch);
            this.tabSearch.ImageIndex = 3;
            this.tabSearch.Location = new System.Drawing.Point(4, 22);
            this.tabSearch.Name = "tabSearch";
            this.tabSearch.Size = new System.Drawing.Size(469, 669);
            this.tabSearch.TabIndex = 4;
            this.tabSearch.Text = "Search";
            // 
            // grpResults
            // 
            this.grpResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpResults.Controls.Add(this.lblPreSearch);
            this.grpResults.Controls.Add(this.picSearching);
            this.grpResults.Controls.Add(this.btnUseInQuery);
            this.grpResults.Controls.Add(this.dgResults);
            this.grpResults.Location = new System.Drawing.Point(0, 73);
            this.grpResults.Name = "grpResults";
            this.grpResults.Size = new System.Drawing.Size(466, 595);
            this.grpResults.TabIndex = 7;
            this.grpResults.TabStop = false;
            this.grpResults.Text = "Results";
            // 
            // lblPreSearch
            // 
            this.lblPreSearch.AutoSize = true;
            this.lblPreSearch.BackColor = System.Drawing.SystemColors.Window;
            this.lblPreSearch.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(54)))), ((int)(((byte)(59)))));
            this.lblPreSearch.Location = new System.Drawing.Point(167, 292);
            this.lblPreSearch.Name = "lblPreSearch";
            this.lblPreSearch.Size = new System.Drawing.Size(117, 13);
            this.lblPreSearch.TabIndex = 3;
            this.lblPreSearch.Text = "Building search query...";
            this.lblPreSearch.Visible = false;
            // 
            // picSearching
            // 
            this.picSearching.Image = global::Sollavo.TalvelixComAddin.Resources.Searching;
            this.picSearching.Location = new System.Drawing.Point(218, 214);
            this.picSearching.Name = "picSearching";
            this.picSearching.Size = new System.Drawing.Size(48, 48);
            this.picSearching.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.picSearching.TabIndex = 2;
            this.picSearching.TabStop = false;
            this.picSearching.Visible = false;
            // 
            // btnUseInQuery
            // 
            this.btnUseInQuery.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnUseInQuery.Location = new System.Drawing.Point(3, 568);
            this.btnUseInQuery.Name = "btnUseInQuery";
            this.btnUseInQuery.Size = new System.Drawing.Size(85, 21);
            this.btnUseInQuery.TabIndex = 1;
            this.btnUseInQuery.Text = "Use in Query";
            this.btnUseInQuery.UseVisualStyleBackColor = true;
            this.btnUseInQuery.Click += new System.EventHandler(this.btnUseInQuery_Click);
            // 
            // dgResults
            // 
            this.dgResults.AllowUserToAddRows = false;
            this.dgResults.AllowUserToDeleteRows = false;
            this.dgResults.AllowUserToResizeRows = false;
            dataGridViewCellStyle1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(224)))), ((int)(((byte)(227)))), ((int)(((byte)(252)))));
            this.dgResults.AlternatingRowsDefaultCellStyle = dataGridViewCellStyle1;
            this.dgResults.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dgResults.AutoSizeColumnsMode = System.Windows.Forms.DataGridViewAutoSizeColumnsMode.AllCells;
            this.dgResults.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgResults.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgResults.GridColor = System.Drawing.SystemColors.Window;
            this.dgResults.Location = new System.Drawing.Point(3, 16);
            this.dgResults.MultiSelect = false;
            this.dgResults.Name = "dgResults";
            this.dgResults.ReadOnly = true;
            this.dgResults.RowHeadersVisible = false;
            this.dgResults.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgResults.Size = new System.Drawing.Size(458, 546);
            this.dgResults.TabIndex = 0;
            this.dgResults.CellMouseDoubleClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgResults_CellMouseDoubleClick);
            this.dgResults.ColumnHeaderMouseClick += new System.Windows.Forms.DataGridViewCellMouseEventHandler(this.dgResults_ColumnHeaderMouseClick);
            this.dgResults.Resize += new System.EventHandler(this.dgResults_Resize);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(11, 50);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(37, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Value:";
            // 
            // txtSearchValue
            // 
            this.txtSearchValue.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtSearchValue.Location = new System.Drawing.Point(59, 46);
            this.txtSearchValue.Name = "txtSearchValue";
            this.txtSearchValue.Size = new System.Drawing.Size(343, 20);
            this.txtSearchValue.TabIndex = 2;
            this.txtSearchValue.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtSearchValue_KeyDown);
            // 
            // cmbIdentifierType
            // 
            this.cmbIdentifierType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbIdentifierType.FormattingEnabled = true;
            this.cmbIdentifierType.Items.AddRange(new object[] {
            "Name",
            "Any identifier",
            "Ticker",
            "ISIN",
            "SEDOL",
            "CUSIP",
            "QUICK"});
            this.cmbIdentifierType.Location = new System.Drawing.Point(221, 14);
            this.cmbIdentifierType.Name = "cmbIdentifierType";
            this.cmbIdentifierType.Size = new System.Drawing.Size(116, 21);
            this.cmbIdentifierType.TabIndex = 1;
            this.cmbIdentifierType.SelectedIndexChanged += new System.EventHandler(this.cmbIdentifierType_SelectedIndexChanged);
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(202, 17);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(18, 13);
            this.label4.TabIndex = 2;
            this.label4.Text = "by";
            // 
            // cmbSearchType
            // 
            this.cmbSearchType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSearchType.FormattingEnabled = true;
            this.cmbSearchType.Location = new System.Drawing.Point(59, 14);
            this.cmbSearchType.Name = "cmbSearchType";
            this.cmbSearchType.Size = new System.Drawing.Size(137, 21);
            this.cmbSearchType.TabIndex = 0;
            this.cmbSearchType.SelectedIndexChanged += new System.EventHandler(this.cmbSearchType_SelectedIndexChanged);
            // 
            // btnSearch
            // 
            this.btnSearch.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnSearch.Location = new System.Drawing.Point(408, 45);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(53, 21);
            this.btnSearch.TabIndex = 3;
            this.btnSearch.Text = "Search";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            // 
            // tabControl1
            // 
            this.tabControl1.Controls.Add(this.tabQuery);
            this.tabControl1.Controls.Add(this.tabSearch);
            this.tabControl1.Controls.Add(this.tabLibrary);
            this.tabControl1.Controls.Add(this.tabNews);
            this.tabControl1.Controls.Add(this.tabHelp);
            this.tabControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(477, 695);
            this.tabControl1.TabIndex = 0;
            // 
            // tabLibrary
            // 
            this.tabLibrary.BackColor = System.Drawing.Color.White;
            this.tabLibrary.Controls.Add(this.webTemplates);
            this.tabLibrary.Controls.Add(this.pnlLibraryControls);
            this.tabLibrary.ImageIndex = 4;
            this.tabLibrary.Location = new System.Drawing.Point(4, 22);
            this.tabLibrary.Name = "tabLibrary";
            this.tabLibrary.Size = new System.Drawing.Size(469, 669);
            this.tabLibrary.TabIndex = 5;
            this.tabLibrary.Text = "Documents";
            // 
            // webTemplates
            // 
            this.webTemplates.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webTemplates.IsWebBrowserContextMenuEnabled = false;
            this.webTemplates.Location = new System.Drawing.Point(0, 32);
            this.webTemplates.MinimumSize = new System.Drawing.Size(20, 20);
            this.webTemplates.Name = "webTemplates";
            this.webTemplates.Size = new System.Drawing.Size(469, 637);
            this.webTemplates.TabIndex = 1;
            // 
            // pnlLibraryControls
            // 
            this.pnlLibraryControls.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlLibraryControls.Controls.Add(this.btnRefreshTemplate);
            this.pnlLibraryControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlLibraryControls.Location = new System.Drawing.Point(0, 0);
            this.pnlLibraryControls.Name = "pnlLibraryControls";
            this.pnlLibraryControls.Size = new System.Drawing.Size(469, 32);
            this.pnlLibraryControls.TabIndex = 0;
            // 
            // btnRefreshTemplate
            // 
            this.btnRefreshTemplate.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefreshTemplate.Location = new System.Drawing.Point(386, 4);
            this.btnRefreshTemplate.Name = "btnRefreshTemplate";
            this.btnRefreshTemplate.Size = new System.Drawing.Size(75, 23);
            this.btnRefreshTemplate.TabIndex = 0;
            this.btnRefreshTemplate.Text = "Refresh";
            this.btnRefreshTemplate.UseVisualStyleBackColor = true;
            this.btnRefreshTemplate.Click += new System.EventHandler(this.btnRefreshTemplate_Click);
            // 
            // tabNews
            // 
            this.tabNews.BackColor = System.Drawing.Color.White;
            this.tabNews.Controls.Add(this.splitContainer1);
            this.tabNews.ImageIndex = 0;
            this.tabNews.Location = new System.Drawing.Point(4, 22);
            this.tabNews.Name = "tabNews";
            this.tabNews.Size = new System.Drawing.Size(469, 669);
            this.tabNews.TabIndex = 7;
            this.tabNews.Text = "News";
            // 
            // splitContainer1
            // 
            this.splitContainer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.splitContainer1.Location = new System.Drawing.Point(0, 0);
            this.splitContainer1.Name = "splitContainer1";
            this.splitContainer1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this.dgNewsItems);
            this.splitContainer1.Panel1.Controls.Add(this.pnlFeedControls);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this.webNews);
            this.splitContainer1.Size = new System.Drawing.Size(469, 669);
            this.splitContainer1.SplitterDistance = 297;
            this.splitContainer1.TabIndex = 3;
            // 
            // dgNewsItems
            // 
            this.dgNewsItems.AllowUserToAddRows = false;
            this.dgNewsItems.AllowUserToDeleteRows = false;
            this.dgNewsItems.AllowUserToResizeRows = false;
            this.dgNewsItems.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dgNewsItems.BackgroundColor = System.Drawing.SystemColors.Window;
            this.dgNewsItems.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dgNewsItems.Columns.AddRange(new System.Windows.Forms.DataGridViewColumn[] {
            this.colTitle,
            this.colDate,
            this.colSpacer});
            this.dgNewsItems.Dock = System.Windows.Forms.DockStyle.Fill;
            this.dgNewsItems.GridColor = System.Drawing.SystemColors.Window;
            this.dgNewsItems.Location = new System.Drawing.Point(0, 32);
            this.dgNewsItems.MultiSelect = false;
            this.dgNewsItems.Name = "dgNewsItems";
            this.dgNewsItems.ReadOnly = true;
            this.dgNewsItems.RowHeadersVisible = false;
            this.dgNewsItems.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
            this.dgNewsItems.Size = new System.Drawing.Size(469, 265);
            this.dgNewsItems.TabIndex = 1;
            this.dgNewsItems.CellDoubleClick += new System.Windows.Forms.DataGridViewCellEventHandler(this.dgNewsItems_CellDoubleClick);
            this.dgNewsItems.SelectionChanged += new System.EventHandler(this.dgNewsItems_SelectionChanged);
            // 
            // colTitle
            // 
            this.colTitle.HeaderText = "Title";
            this.colTitle.Name = "colTitle";
            this.colTitle.ReadOnly = true;
            this.colTitle.Width = 250;
            // 
            // colDate
            // 
            this.colDate.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.AllCells;
            dataGridViewCellStyle2.Format = "g";
            dataGridViewCellStyle2.NullValue = null;
            this.colDate.DefaultCellStyle = dataGridViewCellStyle2;
            this.colDate.HeaderText = "Date";
            this.colDate.Name = "colDate";
            this.colDate.ReadOnly = true;
            this.colDate.Width = 55;
            // 
            // colSpacer
            // 
            this.colSpacer.AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
            this.colSpacer.HeaderText = "";
            this.colSpacer.Name = "colSpacer";
            this.colSpacer.ReadOnly = true;
            // 
            // pnlFeedControls
            // 
            this.pnlFeedControls.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.pnlFeedControls.Controls.Add(this.cmbSelectFeed);
            this.pnlFeedControls.Controls.Add(this.label7);
            this.pnlFeedControls.Controls.Add(this.btnRefresh);
            this.pnlFeedControls.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlFeedControls.Location = new System.Drawing.Point(0, 0);
            this.pnlFeedControls.Name = "pnlFeedControls";
            this.pnlFeedControls.Size = new System.Drawing.Size(469, 32);
            this.pnlFeedControls.TabIndex = 0;
            // 
            // cmbSelectFeed
            // 
            this.cmbSelectFeed.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSelectFeed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbSelectFeed.FormattingEnabled = true;
            this.cmbSelectFeed.Location = new System.Drawing.Point(48, 5);
            this.cmbSelectFeed.Name = "cmbSelectFeed";
            this.cmbSelectFeed.Size = new System.Drawing.Size(332, 21);
            this.cmbSelectFeed.TabIndex = 0;
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(8, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(34, 13);
            this.label7.TabIndex = 0;
            this.label7.Text = "Feed:";
            // 
            // btnRefresh
            // 
            this.btnRefresh.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRefresh.Location = new System.Drawing.Point(386, 4);
            this.btnRefresh.Name = "btnRefresh";
            this.btnRefresh.Size = new System.Drawing.Size(75, 23);
            this.btnRefresh.TabIndex = 1;
            this.btnRefresh.Text = "Refresh";
            this.btnRefresh.UseVisualStyleBackColor = true;
            this.btnRefresh.Click += new System.EventHandler(this.btnRefresh_Click);
            // 
            // webNews
            // 
            this.webNews.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webNews.IsWebBrowserContextMenuEnabled = false;
            this.webNews.Location = new System.Drawing.Point(0, 0);
            this.webNews.MinimumSize = new System.Drawing.Size(20, 20);
            this.webNews.Name = "webNews";
            this.webNews.ScriptErrorsSuppressed = true;
            this.webNews.Size = new System.Drawing.Size(469, 368);
            this.webNews.TabIndex = 0;
            // 
            // tabHelp
            // 
            this.tabHelp.BackColor = System.Drawing.Color.White;
            this.tabHelp.Controls.Add(this.webHelp);
            this.tabHelp.Controls.Add(this.panel1);
            this.tabHelp.ImageIndex = 1;
            this.tabHelp.Location = new System.Drawing.Point(4, 22);
            this.tabHelp.Name = "tabHelp";
            this.tabHelp.Size = new System.Drawing.Size(469, 669);
            this.tabHelp.TabIndex = 6;
            this.tabHelp.Text = "Help";
            // 
            // webHelp
            // 
            this.webHelp.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webHelp.IsWebBrowserContextMenuEnabled = false;
            this.webHelp.Location = new System.Drawing.Point(0, 32);
            this.webHelp.MinimumSize = new System.Drawing.Size(20, 20);
            this.webHelp.Name = "webHelp";
            this.webHelp.ScriptErrorsSuppressed = true;
            this.webHelp.Size = new System.Drawing.Size(469, 637);
            this.webHelp.TabIndex = 1;
            this.webHelp.Navigating += new System.Windows.Forms.WebBrowserNavigatingEventHandler(this.webHelp_Navigating);
            this.webHelp.NewWindow += new System.ComponentModel.CancelEventHandler(this.webHelp_NewWindow);
            // 
            // panel1
            // 
            this.panel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(244)))), ((int)(((byte)(248)))), ((int)(((byte)(250)))));
            this.panel1.Controls.Add(this.btnRestartHelp);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(469, 32);
            this.panel1.TabIndex = 0;
            // 
            // btnRestartHelp
            // 
            this.btnRestartHelp.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnRestartHelp.Location = new System.Drawing.Point(386, 4);
            this.btnRestartHelp.Name = "btnRestartHelp";
            this.btnRestartHelp.Size = new System.Drawing.Size(75, 23);
            this.btnRestartHelp.TabIndex = 0;
            this.btnRestartHelp.Text = "Restart";
            this.btnRestartHelp.UseVisualStyleBackColor = true;
            this.btnRestartHelp.Click += new System.EventHandler(this.btnRestartHelp_Click);
            // 
            // imageList1
            // 
            this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
            this.imageList1.TransparentColor = System.Drawing.Color.Black;
            this.imageList1.Images.SetKeyName(0, "Rss.png");
            this.imageList1.Images.SetKeyName(1, "Help.png");
            this.imageList1.Images.SetKeyName(2, "Query.png");
            this.imageList1.Images.SetKeyName(3, "Search.png");
            this.imageList1.Images.SetKeyName(4, "Library.png");
            this.imageList1.Images.SetKeyName(5, "");
            this.imageList1.Images.SetKeyName(6, "");
            this.imageList1.Images.SetKeyName(7, "");
            this.imageList1.Images.SetKeyName(8, "");
            this.imageList1.Images.SetKeyName(9, "");
            this.imageList1.Images.SetKeyName(10, "");
            // 
            // Column2
            // 
            this.Column2.HeaderText = "Name";
            this.Column2.Name = "Column2";
            this.Column2.ReadOnly = true;
            this.Column2.Width = 60;
            // 
            // Column3
            // 
            this.Column3.HeaderText = "Latest Date?";
            this.Column3.Name = "Column3";
            this.Column3.ReadOnly = true;
            this.Column3.Width = 74;
            // 
            // webBrowser1
            // 
            this.webBrowser1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webBrowser1.Location = new System.Drawing.Point(0, 0);
            this.webBrowser1.MinimumSize = new System.Drawing.Size(20, 20);
            this.webBrowser1.Name = "webBrowser1";
            this.webBrowser1.Size = new System.Drawing.Size(516, 714);
            this.webBrowser1.TabIndex = 2;
            // 
            // pnlStatus
            // 
            this.pnlStatus.BackColor = System.Drawing.Color.White;
            this.pnlStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlStatus.Location = new System.Drawing.Point(0, 695);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(477, 30);
            this.pnlStatus.TabIndex = 1;
            // 
            // ActionPane
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(477, 725);
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.pnlStatus);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(54)))), ((int)(((byte)(59)))));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "ActionPane";
            this.Text = "GARRALIN Caldera Toolkit";
            this.ADXBeforeTaskPaneShow += new AddinExpress.XL.ADXBeforeTaskPaneShowEventHandler(this.ActionPane_ADXBeforeTaskPaneShow);
            this.ADXCloseButtonClick += new AddinExpress.XL.ADXCloseButtonClickEventHandler(this.ActionPane_ADXCloseButtonClick);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.ActionPane_FormClosing);
            this.Load += new System.EventHandler(this.ActionPane_Load);
            this.Resize += new System.EventHandler(this.ActionPane_Resize);
            this.tabQuery.ResumeLayout(false);
            this.pnlButtons.ResumeLayout(false);
            this.pnlButtons.PerformLayout();
            this.contextMnuRange.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.numRankRangeSize)).EndInit();
            this.pnlBasicQuery.ResumeLayout(false);
            this.pnlBasicQuery.PerformLayout();
            this.pnlPublicDataId.ResumeLayout(false);
            this.pnlPublicDataId.PerformLayout();
            this.pnlTransactionId.ResumeLayout(false);
            this.pnlTransactionId.PerformLayout();
            this.pnlRankedInstrumentId.ResumeLayout(false);
            this.pnlRankedInstrumentId.PerformLayout();
            this.pnlAPId.ResumeLayout(false);
            this.pnlAPId.PerformLayout();
            this.pnlGenericId.ResumeLayout(false);
            this.pnlGenericId.PerformLayout();
            this.pnlInstrumentId.ResumeLayout(false);
            this.pnlInstrumentId.PerformLayout();
            this.panelGenericIdentifier.ResumeLayout(false);
            this.panelGenericIdentifier.PerformLayout();
            this.splitQuery.Panel1.ResumeLayout(false);
            this.splitQuery.Panel1.PerformLayout();
            this.splitQuery.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitQuery)).EndInit();
            this.splitQuery.ResumeLayout(false);
            this.tabSearch.ResumeLayout(false);
            this.tabSearch.PerformLayout();
            this.grpResults.ResumeLayout(false);
            this.grpResults.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.picSearching)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.dgResults)).EndInit();
            this.tabControl1.ResumeLayout(false);
            this.tabLibrary.ResumeLayout(false);
            this.pnlLibraryControls.ResumeLayout(false);
            this.tabNews.ResumeLayout(false);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.dgNewsItems)).EndInit();
            this.pnlFeedControls.ResumeLayout(false);
            this.pnlFeedControls.PerformLayout();
            this.tabHelp.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnSearch;
        private System.Windows.Forms.TabPage tabQuery;
        private System.Windows.Forms.Label label12;
        private System.Windows.Forms.TabPage tabSearch;
        private System.Windows.Forms.TabControl tabControl1;
        /// <summary>
        /// The library tab is not always in tabControl1. RemoveLibraryTab takes it out, and
        /// InitialiseLibrary inserts it at index 2 only when a templates URL is available.
        /// </summary>
        private System.Windows.Forms.TabPage tabLibrary;
        private System.Windows.Forms.DataGridViewTextBoxColumn Column2;
        private System.Windows.Forms.DataGridViewCheckBoxColumn Column3;
        /// <summary>
        /// Removed from tabControl1 in the constructor when in integration mode, and never added
        /// back.
        /// </summary>
        private System.Windows.Forms.TabPage tabHelp;
        private System.Windows.Forms.WebBrowser webHelp;
        private Sollavo.TalvelixComAddin.StatusBar pnlStatus;
        private System.Windows.Forms.Panel pnlButtons;
        private System.Windows.Forms.Panel pnlBasicQuery;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.ComboBox cmbFunctions;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TabPage tabNews;
        private System.Windows.Forms.WebBrowser webTemplates;
        private System.Windows.Forms.WebBrowser webBrowser1;
        private System.Windows.Forms.ToolTip toolTip1;
        private System.Windows.Forms.ImageList imageList1;
        private System.Windows.Forms.ComboBox cmbIdentifierType;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.ComboBox cmbSearchType;
        private System.Windows.Forms.TextBox txtSearchValue;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.GroupBox grpResults;
        private System.Windows.Forms.DataGridView dgResults;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.WebBrowser webNews;
        private System.Windows.Forms.DataGridView dgNewsItems;
        private System.Windows.Forms.Panel pnlFeedControls;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnRefresh;
        private System.Windows.Forms.ComboBox cmbSelectFeed;
        private System.Windows.Forms.Label label7;
        private System.Windows.Forms.DataGridViewTextBoxColumn colTitle;
        private System.Windows.Forms.DataGridViewTextBoxColumn colDate;
        private System.Windows.Forms.DataGridViewTextBoxColumn colSpacer;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnUseInQuery;
        private System.Windows.Forms.Panel pnlLibraryControls;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnRefreshTemplate;
        private System.Windows.Forms.SplitContainer splitQuery;
        private Sollavo.TalvelixComAddin.Controls.TreeViewEx tvFields;
        private Sollavo.TalvelixComAddin.Controls.CollapsiblePanel pnlAdvancedOptions;
        private System.Windows.Forms.Panel panel1;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnRestartHelp;
        private System.Windows.Forms.Panel pnlInstrumentId;
        private System.Windows.Forms.ComboBox cmbInstrumentType;
        private System.Windows.Forms.Label lblInstrumentId;
        private System.Windows.Forms.Panel pnlPublicDataId;
        private System.Windows.Forms.Label label5;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnDefineAuthority;
        private System.Windows.Forms.Panel pnlRankedInstrumentId;
        private System.Windows.Forms.Label label8;
        private System.Windows.Forms.Panel pnlTransactionId;
        private System.Windows.Forms.Label label11;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnDefineConstituent;
        private System.Windows.Forms.PictureBox picSearching;
        private System.Windows.Forms.Label lblPreSearch;
        private System.Windows.Forms.Label lblSearchInstrumentName;
        private Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl ctlInstrumentId;
        private Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl ctlTransactionId;
        private Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl ctlPublicDataId;
        private Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl ctlRankedInstrumentId;
        /// <summary>
        /// Holds either a numeric rank or a cell reference. CellReferenceMode decides which one
        /// DoCalculation and UpdateTransactionRank read.
        /// </summary>
        private Sollavo.TalvelixComAddin.Controls.NumericUpDownControl numTransactionRank;
        private System.Windows.Forms.NumericUpDown numRankRangeSize;
        private System.Windows.Forms.Label lblInfo;
        private System.Windows.Forms.Label label3;
        /// <summary>
        /// The split menu of this button switches between single and ranged results. Its ShowSplit
        /// and the ranged menu item are enabled only when the selection allows ranges.
        /// </summary>
        private SplitButton btnCalculate;
        private System.Windows.Forms.ContextMenuStrip contextMnuRange;
        private System.Windows.Forms.ToolStripMenuItem mnuSingleResult;
        private System.Windows.Forms.ToolStripMenuItem mnuRangedResult;
        private System.Windows.Forms.Label lblRange;
        private System.Windows.Forms.Panel pnlGenericId;
        private Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl ctlGenericId;
        private System.Windows.Forms.Label lblGenericId;
        private System.Windows.Forms.Panel pnlAPId;
        private Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl ctlAPId;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx btnDefineAPId;
        private System.Windows.Forms.Label lblApiId;
        private System.Windows.Forms.Panel panelGenericIdentifier;
        private Sollavo.TalvelixComAddin.Controls.ComboIdentifierControl comboGenericIdentifier;
        private Sollavo.TalvelixComAddin.Controls.ButtonEx buttonGenericIdentifierDefine;
        private System.Windows.Forms.Label labelGenericIdentifier;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Picks the identifier combo that matches the current selection. The AccountPerformance
        /// method always uses ctlAPId. Otherwise the combo follows m_selectedDataType, and any type
        /// not listed, such as Generic or Account, uses comboGenericIdentifier, so the result is
        /// never null.
        /// </summary>
        private ComboIdentifierControl ActiveCombo
        {
            get
            {
                ComboIdentifierControl control = null;

                if( this.getSelectedMethodName().Equals( ACCOUNT_PERFORMANCE, StringComparison.InvariantCultureIgnoreCase ))
                {
                    control = ctlAPId;
                }
                else
                {
                    switch( m_selectedDataType )
                    {
                        case ApiDataType.Ban:
                        case ApiDataType.Disclosure:
                        case ApiDataType.Exchange:
                        case ApiDataType.Margin:
                        case ApiDataType.News:
                            control = ctlPublicDataId;
                            break;
                        case ApiDataType.RankedInstrument:
                            control = ctlRankedInstrumentId;
                            break;
                        case ApiDataType.Transaction:
                        case ApiDataType.Issues:
                        case ApiDataType.ClientTransaction:
                            control = ctlTransactionId;
                            break;
                        case ApiDataType.Market:
                        case ApiDataType.Currency:
                            control = ctlGenericId;
                            break;
                        case ApiDataType.Instrument:
                            control = ctlInstrumentId;
                            break;
                        default:
                            control = comboGenericIdentifier;
                            break;
                    }
                }

                return control;
            }
        }

        #region Public Methods
        /// <summary>
        /// Handles changes to the RTD cells to collect search results and update the search results grid once they are available
        /// </summary>
        public void HandleSearchResultsChanged()
        {
            // Works only while a search is in progress. Each call recounts pending cells from zero
            // and refreshes every row, reusing rows already in the table and appending new ones in
            // rank order.
            if (m_searching)
            {
                m_pendingSearchResultsCount = 0;

                for (int row = 1; row <= m_maxSearchRank; row++)
                {
                    bool newRow = false;
                    DataRow dataRow = null;

                    if (m_searchResults.Rows.Count < row)
                    {
                        // add a new row to the results
                        dataRow = m_searchResults.NewRow();
                        newRow = true;
                    }
                    else
                    {
                        // use an existing data row in the results
                        dataRow = m_searchResults.Rows[row - 1];
                    }

                    try
                    {
                        // The ID cell is read only for internal users, matching the columns
                        // created for this search. The DXLID cell is read as well, so it can add
                        // to the pending count too.
                        if (AddinHelper.IsInternalUser) dataRow[INST_ID_COL_NAME] = GetSafeRtdValue(row, INST_ID_COL);
                        dataRow[INST_NAME_COL_NAME] = GetSafeRtdValue(row, INST_NAME_COL);
                        dataRow[TICKER_COL_NAME] = GetSafeRtdValue(row, TICKER_COL);
                        dataRow[SEDOL_COL_NAME] = GetSafeRtdValue(row, SEDOL_COL);
                        dataRow[MARKET_COL_NAME] = GetSafeRtdValue(row, MARKET_COL);
                        dataRow[EXCHANGE_COL_NAME] = GetSafeRtdValue(row, EXCHANGE_COL);
                        dataRow[ISIN_COL_NAME] = GetSafeRtdValue(row, ISIN_COL);
                        dataRow[CUSIP_COL_NAME] = GetSafeRtdValue(row, CUSIP_COL);
                        dataRow[QUICK_COL_NAME] = GetSafeRtdValue(row, QUICK_COL);
                        dataRow[DXLID_COL_NAME] = GetSafeRtdValue(row, DXLID_COL);

                        if (newRow)
                        {
                            m_searchResults.Rows.Add(dataRow);
                        }
                    }
                    catch { }
                }

                // Posting needs both zero pending cells and a finished formula setup. Calls that
                // arrive while btnSearch_Click is still writing formulas update rows but never
                // post.
                if (m_pendingSearchResultsCount == 0 && m_searchCellsSeeded)
                {
                    this.PostSearchResults();
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the controls from a formula string, such as the contents of a selected cell. It
        /// does nothing while events are disabled or the user is logged out, and it stops early
        /// when the text does not parse or has no wrapper name.
        /// </summary>
        public void HandleSelectionChange( string value )
        {
            if( !m_eventsEnabled || !AddinHelper.IsLoggedIn )
                return;

            TalvelixFormulaParams formula = TalvelixFormulaParams.FromString(value);

            if (formula == null)
            {
                return;
            }

            // if value is not a formula, don't try to update the user interface
            if (string.IsNullOrEmpty(formula.WrapperName))
            {
                return;
            }

            tvFields.ClearSearch();
            // Maps the formula wrapper to its source method. This is the inverse of the prefix
            // switch in DoCalculation; an unknown wrapper leaves the method selection unchanged.
            switch (formula.WrapperName.ToUpper())
            {
                case "DXG":
                    this.setSelectedMethod("GroupData");
                    break;
                case "DXIM":
                    this.setSelectedMethod("IMData");
                    break;
                case "DXCV":
                    this.setSelectedMethod("ClientVarianceData");
                    break;
                case "DXC":
                    this.setSelectedMethod("ClientData");
                    break;
                case "DXX":
                    this.setSelectedMethod("Rates");
                    break;
                case "DXP":
                    this.setSelectedMethod("PublicData");
                    break;
                case "DXAP":
                    this.setSelectedMethod("AccountPerformance");
                    break;
                case "DXI":
                    this.setSelectedMethod("Intraday");
                    break;
                case "DXPN":
                    this.setSelectedMethod("Pending");
                    break;
            }

            string fieldValue = null;

            // set the selected items in the combobox tree 
            // this is a bit of a hack, because it is set by matching the last part of an api member path, which may not be a perfect match
            // and is only reliable when a formula is set by the user
            if( formula != null && formula.Field != null )
            {
                fieldValue = formula.Field.Value;
            }

            // Only a literal field path is matched in the tree. "A.B.C" selects method A,
            // namespace B and field C. "B.C" gives namespace B and field C under the current
            // method. "C" uses the method's default namespace.
            if( !string.IsNullOrEmpty( fieldValue ) && formula.Field.IsLiteral )
            {
                string[] pathParts = fieldValue.Split('.');
                string apiField = fieldValue;
                string apiNamespace = null;

                if (pathParts.Length > 1)
                {
                    apiNamespace = pathParts[pathParts.Length - 2];
                    apiField = pathParts[pathParts.Length - 1];

                    if( pathParts.Length > 2 )
                    {
                        this.setSelectedMethod(pathParts[0]);
                    }
                }
                else
                {
                    ApiMethodDefinition method = this.getSelectedMethod();
                    if (method != null)
                    {
                        apiNamespace = method.DefaultDefinitionNamespace;
                    }
                }

                if (!string.IsNullOrEmpty(apiNamespace) && !string.IsNullOrEmpty(apiField))
                {
                    try
                    {
                        // Auto-deselect is allowed only while Find runs, and is switched off again
                        // in finally even if Find throws.
                        tvFields.AllowAutoDeselect = true;
                        tvFields.Find(apiNamespace, apiField, true);
                    }
                    catch (Exception ex)
                    {
                        AddinHelper.LogError(ex);
                    }
                    finally
                    {
                        tvFields.AllowAutoDeselect = false;
                    }
                }
            }

            // Fills the active combo from the formula's identifier. For instrument-like types
            // InstrumentId is preferred over Identifier, and transaction ranks go into
            // numTransactionRank.
            ComboIdentifierControl combo = this.ActiveCombo;
            if (combo != null)
            {
                string idValue = string.Empty;

                switch (m_selectedDataType)
                {
                    case ApiDataType.Transaction:
                    case ApiDataType.Instrument:
                    case ApiDataType.Market:
                    case ApiDataType.Currency:
                    case ApiDataType.ClientTransaction:
                    case ApiDataType.RelatedCorps:
                        if (formula.InstrumentId != null)
                        {
                            if (m_selectedDataType == ApiDataType.Transaction || m_selectedDataType == ApiDataType.ClientTransaction)
                            {
                                UpdateTransactionRank(formula);
                            }

                            if (!string.IsNullOrEmpty(formula.InstrumentId.Value))
                            {
                                idValue = formula.InstrumentId.Value;
                                // A specific identifier type is put back in front of the value.
                                // For example, InstrumentIdType ISIN and InstrumentId ABC give
                                // "ISIN=ABC", while type ANY leaves just "ABC".
                                if (formula.InstrumentIdType != null && !string.IsNullOrEmpty(formula.InstrumentIdType.Value) && !formula.InstrumentIdType.Value.Equals("ANY"))
                                {
                                    idValue = string.Format("{0}={1}", formula.InstrumentIdType.Value, idValue);
                                }

                                // A non-literal value that looks like an Excel reference is shown
                                // with a leading "=", such as "=B2", so that IdentifierTextChanged
                                // marks it as a reference again.
                                if (!formula.InstrumentId.IsLiteral && TalvelixFormulaParams.IsExcelReference(idValue))
                                {
                                    combo.Identifier = string.Format("={0}", idValue);
                                }
                                else
                                {
                                    combo.Identifier = idValue;
                                }
                            }

                            m_identifierIsLiteral = formula.InstrumentId.IsLiteral;
                        }
                        else if (formula.Identifier != null && !string.IsNullOrEmpty(formula.Identifier.Value))
                        {
                            bool idSplit = false;

                            try
                            {
                                if (m_selectedDataType == ApiDataType.Transaction || m_selectedDataType == ApiDataType.ClientTransaction)
                                {
                                    // If the formula has no separate rank, an identifier of
                                    // exactly two ';' parts is split into value and rank. For
                                    // example, "ABC;5" puts ABC in the combo and 5 in the rank
                                    // box. A conversion failure is swallowed, and the whole
                                    // identifier is then used as it is.
                                    if (!UpdateTransactionRank(formula))
                                    {
                                        // couldn't find a rank - check if it's in the identifier
                                        string[] idParts = formula.Identifier.Value.Split(';');
                                        if (idParts.Length == 2)
                                        {
                                            combo.Identifier = idParts[0];
                                            numTransactionRank.Value = Convert.ToInt32(idParts[1]);
                                            idSplit = true;
                                        }
                                    }
                                }
                            }
                            catch { }

                            if (!idSplit)
                            {
                                if (!formula.Identifier.IsLiteral && TalvelixFormulaParams.IsExcelReference(formula.Identifier.Value))
                                {
                                    combo.Identifier = string.Format("={0}", formula.Identifier.Value);
                                }
                                else
                                {
                                    combo.Identifier = formula.Identifier.Value;
                                }
                            }

                            m_identifierIsLiteral = formula.Identifier.IsLiteral;
                        }

                        // Restores the instrument type combo by fixed index: UsEquity 0,
                        // EuroEquity 1, Equity 2, Bond 3, and 4 for any other value or none.
                        // Events are off meanwhile, so cmbInstrumentType_SelectedValueChanged does
                        // not rebuild the tree.
                        if (m_selectedDataType == ApiDataType.Instrument || m_selectedDataType == ApiDataType.RelatedCorps)
                        {
                            bool tempEvents = m_eventsEnabled;
                            m_eventsEnabled = false;
                            try
                            {
                                // combo
                                if (formula.InstrumentType != null && !string.IsNullOrEmpty(formula.InstrumentType.Value))
                                {
                                    if (formula.InstrumentType.Value.Equals(INSTRUMENT_TYPES_US_EQUITIES))
                                    {
                                        cmbInstrumentType.SelectedIndex = 0;
                                    }
                                    else if (formula.InstrumentType.Value.Equals(INSTRUMENT_TYPES_EURO_EQUITIES))
                                    {
                                        cmbInstrumentType.SelectedIndex = 1;
                                    }
                                    else if (formula.InstrumentType.Value.Equals(INSTRUMENT_TYPES_ALL_EQUITIES))
                                    {
                                        cmbInstrumentType.SelectedIndex = 2;
                                    }
                                    else if (formula.InstrumentType.Value.Equals(INSTRUMENT_TYPES_ALL_BONDS))
                                    {
                                        cmbInstrumentType.SelectedIndex = 3;
                                    }
                                    else
                                    {
                                        cmbInstrumentType.SelectedIndex = 4;
                                    }
                                }
                                else
                                {
                                    cmbInstrumentType.SelectedIndex = 4;
                                }
                            }
                            finally
                            {
                                m_eventsEnabled = tempEvents;
                            }
                        }
                        break;
                    case ApiDataType.Ban:
                    case ApiDataType.Disclosure:
                    case ApiDataType.Exchange:
                    case ApiDataType.RankedInstrument:
                    case ApiDataType.Margin:
                    case ApiDataType.Generic:
                        // Public data, ranked instrument and generic types copy the identifier
                        // text as it is. When it is missing the combo is set to empty, clearing
                        // any earlier value.
                        if (formula.Identifier != null && !string.IsNullOrEmpty(formula.Identifier.Value))
                        {
                            idValue = formula.Identifier.Value;
                        }

                        combo.Identifier = idValue;
                        break;
                }
            }

            // modifier
            if (formula.Modifier != null)
            {
                pnlAdvancedOptions.SetModifier(formula.Modifier);
            }
            else
            {
                pnlAdvancedOptions.ResetModifier();
            }

            // filter
            if (formula.Filter != null)
            {
                pnlAdvancedOptions.SetFilter(formula.Filter);
            }
            else
            {
                pnlAdvancedOptions.ResetFilter();
            }

            // date
            pnlAdvancedOptions.SetDateOptions(formula.StartDate);
        }

        /// <summary>
        /// update the transaction rank from the specified formula parameters
        /// </summary>
        /// <param name="formula">information about calculating the data value</param>
        /// <returns>true if transaction rank was defined in the formula</returns>
        private bool UpdateTransactionRank(TalvelixFormulaParams formula)
        {
            // Returns true when the formula has a rank. A literal rank is converted to a number,
            // and falls back to 1 if the conversion throws (for example, a value outside 1 to
            // 1000). A reference rank keeps only the part before the first '+': "A92+$C$7" becomes
            // "A92", and a '+' at position 0 keeps the whole text.
            if (formula.Rank != null && !string.IsNullOrEmpty(formula.Rank.Value))
            {
                if (formula.Rank.IsLiteral)
                {
                    try
                    {
                        // this can fail if the rank value is out of range
                        numTransactionRank.Value = Convert.ToInt32(formula.Rank.Value);
                    }
                    catch
                    {
                        numTransactionRank.Value = 1;
                    }
                }
                else
                {
                    int index = formula.Rank.Value.IndexOf("+", 0);         // supports above 200 results,A92+$C$7
                    numTransactionRank.CellReference = formula.Rank.Value.Substring(0, (index > 0) ? index : formula.Rank.Value.Length);
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// enable or disable views depending on whether an active grid is available
        /// </summary>
        private void SetControlStates()
        {
            // Called from the idle handler, which may not run on the UI thread, so it re-enters
            // itself through Invoke.
            if (this.InvokeRequired)
            {
                this.Invoke(new NoParameterDelegate(SetControlStates));
                return;
            }

            // disable the pane while a range selection box is open
            this.Enabled = !m_rangeBoxDisplayed;

            // Logged in here means both logged in and connected. Losing either one clears the info
            // message and resets every identifier combo, its history and the search results.
            bool loggedIn = AddinHelper.IsLoggedIn && AddinHelper.IsConnected;
            if (!loggedIn)
            {
                cmbInstrumentType.Enabled = false;

                // remove role based messages if not logged in
                this.SetInfoMessage(string.Empty);
                ResetControlStates();
            }

            btnCalculate.Enabled = CanCalculate();
            cmbFunctions.Enabled = loggedIn;
            ctlInstrumentId.Enabled = loggedIn;
            ctlRankedInstrumentId.Enabled = loggedIn;
            ctlTransactionId.Enabled = loggedIn;
            ctlGenericId.Enabled = loggedIn;
            numTransactionRank.Enabled = loggedIn;
            ctlPublicDataId.Enabled = loggedIn;
            comboGenericIdentifier.Enabled = loggedIn;
            pnlAdvancedOptions.Enabled = loggedIn;
            // The define buttons and search are also disabled for users limited to API
            // permissions, even when logged in.
            btnDefineAuthority.Enabled = loggedIn && !AddinHelper.IsApiPermissionsOnly;
            btnDefineConstituent.Enabled = loggedIn && !AddinHelper.IsApiPermissionsOnly;
            btnSearch.Enabled = loggedIn && (txtSearchValue.Text.Length > 0) && !AddinHelper.IsApiPermissionsOnly;
            btnUseInQuery.Enabled = loggedIn && (dgResults.SelectedRows.Count == 1 && m_pendingSearchResultsCount == 0);
            cmbSearchType.Enabled = loggedIn;
            cmbIdentifierType.Enabled = loggedIn;
            txtSearchValue.Enabled = loggedIn;
            mnuRangedResult.Enabled = m_allowRankedRangeMode & loggedIn;

            btnCalculate.ShowSplit = m_allowRankedRangeMode & loggedIn;
            // Re-applying the mode on every idle turns ranged mode off, and unchecks its menu
            // item, as soon as the selection or login state no longer allows ranges.
            SetRankedRangeMode(m_rankedRangeMode && m_allowRankedRangeMode && loggedIn);

            // The library is set up lazily on the first idle with full access. InitialiseLibrary
            // sets m_templatesInitialised, so this does not repeat until RemoveLibraryTab clears
            // the flag.
            if (!m_templatesInitialised && AddinHelper.IsLoggedIn && AddinHelper.IsConnected && !AddinHelper.IsApiPermissionsOnly)
            {
                this.InitialiseLibrary();
            }
        }

        private void AdjustSplitterDistance()
        {
            // Leaves room for the advanced panel plus 10 pixels under the field tree. For example,
            // a 531-pixel split and a 20-pixel panel give 501. Below 100 pixels the tree pane is
            // collapsed instead.
            int dist = splitQuery.Height - pnlAdvancedOptions.Height - 10;
            if (dist >= 100)
            {
                splitQuery.Panel1Collapsed = false;
                splitQuery.SplitterDistance = dist;
            }
            else
            {
                splitQuery.Panel1Collapsed = true;
            }
        }

        /// <summary>
        /// Scales only the control's height, with layout suspended so the change is applied in one
        /// pass.
        /// </summary>
        private void ScaleControl(Control control, float scaleFactor)
        {
            control.SuspendLayout();

            // control specific scaling here
            control.Height = (int)(control.Height * scaleFactor);

            control.ResumeLayout(false);
            control.PerformLayout();
        }

        private bool CanCalculate()
        {
            // News needs only a logged-in connection, an active sheet, and either the combo or a
            // non-empty filter. Every other type also needs identifier text and either checked
            // multi-fields or a selected node that is an ApiProperty.
            ComboIdentifierControl combo = this.ActiveCombo;

            var  calculate = false;
            if (m_selectedDataType == ApiDataType.News)
            {
                bool literalValue = false;
                string filterValue = pnlAdvancedOptions.GetFilter(ref literalValue);
                calculate = AddinHelper.IsLoggedIn && AddinHelper.IsConnected &&
                            AddinHelper.ActiveSheetAvailable && (combo != null || !string.IsNullOrEmpty(filterValue));
            }
            else
            {
                calculate = AddinHelper.IsLoggedIn && AddinHelper.IsConnected && combo != null &&
                            combo.Identifier.Length > 0 &&
                            (tvFields.MultiFields.Count > 0 || (tvFields.SelectedNode != null && tvFields.SelectedNode.Property is ApiProperty)) &&
                            AddinHelper.ActiveSheetAvailable;
            }

            return calculate;
        }

        private string getFullIdValue(string original)
        {
            // Completes a generic identifier. After the leading '=' is removed, a value with no
            // '=' or ';' gets the first supported identifier type of the selected definition. For
            // example, literal "ABC" becomes "ISIN=ABC", and reference "A1" becomes "\"ISIN=\"&A1"
            // when the first type is ISIN.
            string leanIdentifier = this.GetCleanIdentifier(original);

            // fully populate the identifier, e.g. isin=EU0009652759
            if (m_selectedDataDefinition != null)
            {
                string idType = m_selectedDataDefinition.SupportedIdentifiers.Identifiers[0].Name;
                if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                {
                    if (m_identifierIsLiteral)
                    {
                        leanIdentifier = string.Format("{0}={1}", idType, leanIdentifier);
                    }
                    else
                    {
                        leanIdentifier = string.Format("\"{0}=\"&{1}", idType, leanIdentifier);
                    }
                }
            }

            // if in range mode, setup valid json formulae (if it doesn't already have it) have the cell or set it to the starting value to "1"
            if (m_allowRankedRangeMode && m_rankedRangeMode && leanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) == -1)
            {
                if (m_identifierIsLiteral)
                {
                    leanIdentifier += ";Rank=1";
                }
                else
                {
                    leanIdentifier += (@"&"";Rank=1""");
                }
            }

            return leanIdentifier;
        }

        /// <summary>
        /// Calculates the data and writes it to the active sheet at the active cell.
        /// </summary>
        private void DoCalculation()
        {
            // Builds the formula from the current controls and writes it at the active cell.
            // Events are off for the whole write, so controls that react to sheet selection cannot
            // reload the pane mid-write; the saved state is restored in finally.
            bool tempEvents = m_eventsEnabled;
            CellWriteResult result = CellWriteResult.OK;

            try
            {
                this.Cursor = Cursors.WaitCursor;
                SetInfoMessage(string.Empty);
                m_eventsEnabled = false;

                List<TreeNodeEx> nodeList = tvFields.MultiFields;

                if (tvFields.Tree.SelectedNode != null || nodeList.Count > 0)
                {
                    string instFormulaPrefix = null;

                    ApiMethodDefinition selMethod = this.getSelectedMethod();
                    if (selMethod != null)
                    {
                        // The source method decides the formula wrapper, the reverse of the switch
                        // in HandleSelectionChange. Any method not listed gets dxd, so the prefix
                        // is never null after this switch.
                        switch (selMethod.MethodName)
                        {
                            case "GroupData":
                                instFormulaPrefix = "dxg";
                                break;
                            case "IMData":
                                instFormulaPrefix = "dxim";
                                break;
                            case "ClientVarianceData":
                                instFormulaPrefix = "dxcv";
                                break;
                            case "ClientData":
                                instFormulaPrefix = "dxc";
                                break;
                            case "Rates":
                                instFormulaPrefix = "dxx";
                                break;
                            case "PublicData":
                                instFormulaPrefix = "dxp";
                                break;
                            case "AccountPerformance":
                                instFormulaPrefix = "dxap";
                                break;
                            case "Intraday":
                                instFormulaPrefix = "dxi";
                                break;
                            case "Pending":
                                instFormulaPrefix = "dxpn";
                                break;
                            default :
                                instFormulaPrefix = "dxd";
                                break;
                        }

                        if (instFormulaPrefix != null)
                        {
                            string leanIdentifier = null;    // the full formula to use (includes prefix).
                            ComboIdentifierControl combo = this.ActiveCombo;

                            // For account performance the identifier always comes from ctlAPId.
                            // Most types add an "Account=" prefix when the value has no '=' or
                            // ';'. Transaction and Currency keep the cleaned identifier unchanged.
                            if( selMethod.MethodName.Equals( ACCOUNT_PERFORMANCE, StringComparison.InvariantCultureIgnoreCase ))
                            {
                                leanIdentifier = this.GetCleanIdentifier(ctlAPId.Identifier);

                                switch( m_selectedDataType )
                                {
                                    case ApiDataType.Transaction:       // transaction section takes care of this
                                        break;
                                    case ApiDataType.Currency:          // market/currency section take care of this
                                        break;
                                    case ApiDataType.RankedInstrument:
                                        // Ranked instruments under account performance always get
                                        // a start rank. For example, literal "12345" becomes
                                        // "Account=12345;Rank=1". A reference becomes
                                        // "\"Account=\"&A1&\";Rank=1\"".
                                        if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("Account={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"Account=\"&{0}", leanIdentifier);
                                            }
                                        }

                                        // if it's an excel formula, there's nothing we can do here.
                                        if (leanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier += ";Rank=1";
                                            }
                                            else
                                            {
                                                leanIdentifier += ("&\";Rank=1\"");
                                            }
                                        }
                                        break;
                                    case ApiDataType.Instrument:
                                    case ApiDataType.RelatedCorps:
                                        string cleanIdentifier = this.GetCleanIdentifier(ctlAPId.Identifier);

                                        // When an instrument type other than Any is enabled, a
                                        // bare identifier is prefixed with ANY=. The reference
                                        // form ends with &"", so the built string is still a
                                        // complete Excel concatenation.
                                        if (cmbInstrumentType.Enabled && !cleanIdentifier.Contains(";") && !cleanIdentifier.Contains("=") && (cmbInstrumentType.SelectedItem as ApiAvailableValue).Name != INSTRUMENT_TYPES_ALL_INSTRUMENTS)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("ANY={0}", cleanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"ANY=\"&{0}&\"\"", cleanIdentifier);
                                            }
                                        }
                                        else
                                        {
                                            leanIdentifier = cleanIdentifier;
                                        }
                                        break;
                                    case ApiDataType.Market:
                                        if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("Account={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"Account=\"&{0}", leanIdentifier);
                                            }
                                        }
                                        break;
                                    case ApiDataType.Account:
                                        if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("Account={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"Account=\"&{0}", leanIdentifier);
                                            }
                                        }

                                        // if in range mode, setup valid json formulae (if it doesn't already have it) have the cell or set it to the starting value to "1"
                                        if (m_allowRankedRangeMode && m_rankedRangeMode && leanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier += ";Rank=1";
                                            }
                                            else
                                            {
                                                leanIdentifier += (@"&"";Rank=1""");
                                            }
                                        }
                                        break;
                                    case ApiDataType.RankedCounterpart:
                                        if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("Account={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"Account=\"&{0}", leanIdentifier);
                                            }
                                        }

                                        // if it's an excel formula, there's nothing we can do here.
                                        if (leanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier += ";Rank=1";
                                            }
                                            else
                                            {
                                                leanIdentifier += ("&\";Rank=1\"");
                                            }
                                        }
                                        break;
                                    case ApiDataType.Counterpart:
                                        if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("Account={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"Account=\"&{0}", leanIdentifier);
                                            }
                                        }
                                        break;
                                }
                            }
                            else
                            {
                                // build a full identifier to include the prefix
                                switch (m_selectedDataType)
                                {
                                    case ApiDataType.Ban:
                                    case ApiDataType.Disclosure:
                                    case ApiDataType.Exchange:
                                    case ApiDataType.Margin:
                                        leanIdentifier = this.GetCleanIdentifier(ctlPublicDataId.Identifier);
                                        // Ban, disclosure, exchange and margin identifiers get an
                                        // ANY= prefix when bare. Only ban and disclosure also get
                                        // ";Rank=1"; exchange and margin never have a rank added
                                        // here.
                                        if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("ANY={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"ANY=\"&{0}", leanIdentifier);
                                            }
                                        }

                                        // set up valid json formulae
                                        if (m_selectedDataType != ApiDataType.Exchange && m_selectedDataType != ApiDataType.Margin &&
                                            leanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier += ";Rank=1";
                                            }
                                            else
                                            {
                                                leanIdentifier += (@"&"";Rank=1""");
                                            }
                                        }
                                        break;
                                    case ApiDataType.News:
                                        leanIdentifier = this.GetCleanIdentifier(ctlPublicDataId.Identifier);
                                        if (!string.IsNullOrEmpty(leanIdentifier) && leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("ANY={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"ANY=\"&{0}", leanIdentifier);
                                            }
                                        }

                                        // set up valid json formulae
                                        if (leanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) == -1)
                                        {
                                            // An empty news identifier is treated as literal, so
                                            // the result is just "Rank=1". Otherwise the start
                                            // rank is appended like the other types.
                                            if (string.IsNullOrEmpty(leanIdentifier))
                                                m_identifierIsLiteral = true;

                                            if (m_identifierIsLiteral)
                                            {
                                                if (leanIdentifier.Length > 0)
                                                    leanIdentifier += ";Rank=1";
                                                else
                                                    leanIdentifier = "Rank=1";
                                            }
                                            else
                                            {
                                                if (leanIdentifier.Length > 0)
                                                    leanIdentifier += (@"&"";Rank=1""");
                                                else
                                                    leanIdentifier = (@"&""Rank=1""");
                                            }
                                        }
                                        break;
                                    case ApiDataType.RankedInstrument:
                                        leanIdentifier = this.GetCleanIdentifier(ctlRankedInstrumentId.Identifier);
                                        // Ranked instruments use "Market=" as their default key,
                                        // and always get a start rank. For example, "XYZ" becomes
                                        // "Market=XYZ;Rank=1".
                                        if (leanIdentifier.IndexOfAny(new char[] { '=', ';' }) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier = string.Format("Market={0}", leanIdentifier);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("\"Market=\"&{0}", leanIdentifier);
                                            }
                                        }

                                        // set up valid json formulae
                                        if (leanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) == -1)
                                        {
                                            if (m_identifierIsLiteral)
                                            {
                                                leanIdentifier += ";Rank=1";
                                            }
                                            else
                                            {
                                                leanIdentifier += (@"&"";Rank=1""");
                                            }
                                        }
                                        break;
                                    case ApiDataType.Transaction:
                                    case ApiDataType.Issues:
                                    case ApiDataType.ClientTransaction:
                                        string identifierValue = this.GetCleanIdentifier(ctlTransactionId.Identifier);
                                        string rankValue = null;    // could be a cell reference or a literal
                                        bool quoted = true;

                                        // The rank is either a number formatted without decimals
                                        // (3 gives "3"), or a cell reference written as "\"&C7" so
                                        // that it closes the string and joins the reference. A
                                        // reference mode with no cell falls back to 1.
                                        if( numTransactionRank.CellReferenceMode )
                                        {
                                            if (string.IsNullOrEmpty(numTransactionRank.CellReference))
                                            {
                                                rankValue = "1";
                                            }
                                            else
                                            {
                                                rankValue = string.Format("\"&{0}", numTransactionRank.CellReference);
                                                quoted = false;
                                            }
                                        }
                                        else
                                        {
                                            rankValue = string.Format("{0:#}", numTransactionRank.Value);
                                        }

                                        // For example, literal ABC with rank 3 gives
                                        // "ANY=ABC;Rank=3". With rank cell C7 it becomes
                                        // "\"ANY=ABC;Rank=\"&C7", and the identifier stops being
                                        // literal because the text is now an Excel expression. A
                                        // reference identifier A1 with rank 3 gives
                                        // "\"ANY=\"&A1&\";Rank=3\"".
                                        if (m_identifierIsLiteral)
                                        {
                                            if (identifierValue.IndexOf('=') == -1)
                                            {
                                                leanIdentifier = string.Format("ANY={0};Rank={1}", identifierValue, rankValue);
                                            }
                                            else
                                            {
                                                leanIdentifier = string.Format("{0};Rank={1}", identifierValue, rankValue);
                                            }

                                            // temper the result to represent how the user starts building their formula
                                            if (!quoted)
                                            {
                                                leanIdentifier = "\"" + leanIdentifier;
                                                m_identifierIsLiteral = false;
                                            }
                                        }
                                        else
                                        {
                                            leanIdentifier = string.Format("\"ANY=\"&{0}&\";Rank={1}", identifierValue, rankValue);
                                            if (quoted)
                                            {
                                                leanIdentifier += "\"";
                                            }
                                        }
                                        break;
                                    case ApiDataType.Instrument:
                                    case ApiDataType.RelatedCorps:
                                        string cleanIdentifier = this.GetCleanIdentifier(ctlInstrumentId.Identifier);
                                        // A bare instrument identifier gets ANY= and, when a
                                        // specific type is chosen, ";InstrumentType=<type>". For
                                        // example, ABC with UsEquity gives
                                        // "ANY=ABC;InstrumentType=UsEquity". An identifier that
                                        // already has '=' or ';' is used as it is.
                                        if (!cleanIdentifier.Contains(";") && !cleanIdentifier.Contains("="))
                                        {
                                            string instrumentType = INSTRUMENT_TYPES_ALL_INSTRUMENTS;

                                            if (cmbInstrumentType.Enabled && (cmbInstrumentType.SelectedItem as ApiAvailableValue).Name != INSTRUMENT_TYPES_ALL_INSTRUMENTS)
                                            {
                                                switch ((cmbInstrumentType.SelectedItem as ApiAvailableValue).Name)
                                                {
                                                    case INSTRUMENT_TYPES_US_EQUITIES:
                                                        instrumentType = INSTRUMENT_TYPES_US_EQUITIES;
                                                        break;
                                                    case INSTRUMENT_TYPES_EURO_EQUITIES:
                                                        instrumentType = INSTRUMENT_TYPES_EURO_EQUITIES;
                                                        break;
                                                    case INSTRUMENT_TYPES_ALL_EQUITIES:
                                                        instrumentType = INSTRUMENT_TYPES_ALL_EQUITIES;
                                                        break;
                                                    case INSTRUMENT_TYPES_ALL_BONDS:
                                                        instrumentType = INSTRUMENT_TYPES_ALL_BONDS;
                                                        break;
                                                }
                                            }

                                            if (m_identifierIsLiteral)
                                            {
                                                if (instrumentType != INSTRUMENT_TYPES_ALL_INSTRUMENTS)
                                                {
                                                    leanIdentifier = string.Format("ANY={0};InstrumentType={1}", cleanIdentifier, instrumentType);
                                                }
                                                else
                                                {
                                                    leanIdentifier = string.Format("ANY={0}", cleanIdentifier);
                                                }
                                            }
                                            else
                                            {
                                                if (instrumentType != INSTRUMENT_TYPES_ALL_INSTRUMENTS)
                                                {
                                                    leanIdentifier = string.Format("\"ANY=\"&{0}&\";InstrumentType={1}\"", cleanIdentifier, instrumentType);
                                                }
                                                else
                                                {
                                                    leanIdentifier = string.Format("\"ANY=\"&{0}&\"\"", cleanIdentifier);
                                                }
                                            }
                                        }
                                        else
                                        {
                                            leanIdentifier = cleanIdentifier;
                                        }
                                        break;
                                    case ApiDataType.Market:
                                    case ApiDataType.Currency:
                                        // Market and currency identifiers are passed on cleaned of
                                        // their leading '=' only. Generic identifiers are
                                        // completed by getFullIdValue.
                                        leanIdentifier = this.GetCleanIdentifier(ctlGenericId.Identifier);
                                        break;
                                    case ApiDataType.Generic:
                                        leanIdentifier = this.getFullIdValue(comboGenericIdentifier.Identifier);
                                        break;
                                }
                            }

                            if (combo != null)
                            {
                                bool literalModifier = false;
                                string currentIdentifier = combo.Identifier;

                                // save settings for later
                                MaintainParamList( combo );

                                // build the formula parameter object
                                TalvelixFormulaParams formulaParams = new TalvelixFormulaParams();
                                formulaParams.SourceName = selMethod.MethodName;
                                formulaParams.WrapperName = instFormulaPrefix;
                                // The literal flag here reflects any change made above. The
                                // transaction branch clears it when the rank comes from a cell,
                                // and the news branch sets it when the identifier is empty.
                                formulaParams.Identifier = new TalvelixFormulaParam(leanIdentifier, m_identifierIsLiteral );
                                formulaParams.MultiField = nodeList.Count > 0;
                                formulaParams.ShowFieldNames = pnlAdvancedOptions.chkShowFieldNames.Checked;

                                string modifierValue = pnlAdvancedOptions.GetModifier( ref literalModifier );
                                formulaParams.Modifier = new TalvelixFormulaParam( modifierValue, literalModifier );

                                // give precedence to the repeating group filter
                                // any manual filter will replace this with the latest attempt later
                                string filterValue = pnlAdvancedOptions.GetFilter(ref literalModifier);
                                formulaParams.Filter = new TalvelixFormulaParam( filterValue, literalModifier );

                                // Ranged results need a start rank and a size. With a modifier
                                // range, the start rank is the text after the first ':' of the
                                // modifier, such as "5" from "X:5". Otherwise it comes from the
                                // identifier or the transaction rank control.
                                if( m_allowRankedRangeMode && m_rankedRangeMode )
                                {
                                    int rankRange = Convert.ToInt32(numRankRangeSize.Value);
                                    int rankMax = Convert.ToInt32( numRankRangeSize.Maximum );
                                    string firstRank = null;
                                    int firstInt = 1;
                                    bool firstRankLiteral = true;

                                    //for DataModifier choose the IndexFilter
                                    if( pnlAdvancedOptions.MaxModifierRange.HasValue && modifierValue.Contains(":"))
                                    {
                                        formulaParams.HasModifierRange = true;
                                       string [] modifierSplit = modifierValue.Split(':');
                                       firstRank = modifierSplit[1];
                                    }
                                    else
                                    {
                                        formulaParams.HasRankedRange =  m_rankedRangeMode;

                                        // For a transaction whose rank came from a cell, the
                                        // branch above has already cleared m_identifierIsLiteral,
                                        // so the rank is read back from numTransactionRank instead
                                        // of being parsed out of the formula.
                                        if (m_identifierIsLiteral || (m_selectedDataType != ApiDataType.Transaction && m_selectedDataType != ApiDataType.ClientTransaction))
                                        {
                                            // use the formula to get the rank
                                          firstRank = AddinHelper.GetRankFromFormula(formulaParams.Identifier.Value);
                                        }
                                        else if (numTransactionRank.CellReferenceMode)
                                        {
                                            firstRank = numTransactionRank.CellReference;

                                        }
                                        else
                                        {
                                            firstRank = numTransactionRank.Value.ToString();
                                        }
                                    }

                                    // check that the first rank is a whole number - convert to literal if necessary
                                    if (!int.TryParse(firstRank, out firstInt))
                                    {
                                        firstRankLiteral = false;
                                    }

                                    // check that selection doesn't exceed MaxRank
                                    if ((firstInt + rankRange - 1) > rankMax)
                                    {
                                        rankRange = rankMax - firstInt + 1;
                                        SetInfoMessage(MAX_RESULTS_EXCEEDED);
                                    }

                                    formulaParams.Rank = new TalvelixFormulaParam(firstRank, firstRankLiteral );
                                    formulaParams.RankRangeSize = new TalvelixFormulaParam( rankRange.ToString(), false );
                                }

                                // The instrument type is sent as its own literal parameter
                                // whenever the combo is enabled, including Any, and also on the
                                // account performance path.
                                if (m_selectedDataType == ApiDataType.Instrument || m_selectedDataType == ApiDataType.RelatedCorps)
                                {
                                    if (cmbInstrumentType.Enabled)
                                    {
                                        formulaParams.InstrumentType = new TalvelixFormulaParam((cmbInstrumentType.SelectedItem as ApiAvailableValue).Name, true);
                                    }
                                }

                                // A single date is passed as a literal or reference parameter. A
                                // date range is looked up by its "<number> <unit>" text, for
                                // example "5 Days" if that unit is chosen, together with the
                                // absolute-dates flag.
                                if (pnlAdvancedOptions.radSingleDate.Checked)
                                {
                                    string singleDate = pnlAdvancedOptions.GetSingleDate(ref literalModifier);
                                    formulaParams.StartDate = new TalvelixFormulaParam( singleDate, literalModifier );
                                }
                                else if (pnlAdvancedOptions.radDateRange.Checked)
                                {
                                    string datePeriod = string.Format( "{0} {1}", pnlAdvancedOptions.numRangeValue.Value, pnlAdvancedOptions.cmbRangeType.SelectedItem );
                                    formulaParams.DateRange = DateRangePeriod.FindByName(datePeriod);
                                    formulaParams.AbsoluteDates = pnlAdvancedOptions.chkUseAbsoluteDates.Checked;
                                }

                                try
                                {
                                    tvFields.EventsEnabled = false;

                                    // For a date range, WriteDateRange writes the dates first and
                                    // returns a cell, which is then passed to every formula write.
                                    // Otherwise the cell stays null.
                                    Excel.Range cell = null;
                                    AddinHelper.ScreenUpdating = false;

                                    if (formulaParams.DateRange != null )
                                    {
                                        // calculate the date range and write it to cells any adjoining cells
                                        cell = AddinHelper.WriteDateRange(formulaParams);
                                    }

                                    // Each checked field gets its own formula, built from the same
                                    // parameters with only Field and FieldDisplayName changed.
                                    // Writing stops at the first result that is not OK.
                                    if (formulaParams.MultiField)
                                    {
                                        foreach (TreeNodeEx multiNode in nodeList)
                                        {
                                            formulaParams.Field = new TalvelixFormulaParam(multiNode.FieldName, true);
                                            formulaParams.FieldDisplayName = AddinHelper.GetPropertyDisplayName(multiNode.Property as ApiProperty);
                                            result = AddinHelper.WriteFormulaToCell(formulaParams, cell, this.NodePropertyIsDateValue(multiNode));

                                            if (result != CellWriteResult.OK)
                                            {
                                                break;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        TreeNodeEx n = (TreeNodeEx)tvFields.Tree.SelectedNode;
                                        formulaParams.Field = new TalvelixFormulaParam(n.FieldName, true);
                                        formulaParams.FieldDisplayName = AddinHelper.GetPropertyDisplayName(n.Property as ApiProperty);
                                        result = AddinHelper.WriteFormulaToCell(formulaParams, cell, this.NodePropertyIsDateValue(n));
                                    }
                                }
                                finally
                                {
                                    // Screen updating and tree events are restored even when a
                                    // write throws. The overwrite warning is shown after that, so
                                    // the user sees a repainted sheet.
                                    AddinHelper.ScreenUpdating = true;
                                    tvFields.EventsEnabled = true;

                                    if (result == CellWriteResult.OverwriteBlock)
                                    {
                                        MessageBox.Show(OVERWRITE_BLOCKED, "Get Results", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
            finally
            {
                m_eventsEnabled = tempEvents;
                this.Cursor = Cursors.Default;
            }
        }

        private void MaintainParamList(ComboIdentifierControl combo)
        {
            // Adds the current identifier text to the history for the current ParamType, unless an
            // entry with the same text (ignoring case) is already there. The new entry is added to
            // the combo's items as well, so it is offered at once.
            if (combo != null)
            {
                bool exists = false;
                string currentIdentifier = combo.Identifier;

                List<TalvelixFormulaParam> paramList = new List<TalvelixFormulaParam>();
                ParamType paramType = getParamType(m_selectedDataType);

                if (m_comboItems.ContainsKey(paramType))
                {
                    paramList = m_comboItems[paramType];
                }

                foreach (TalvelixFormulaParam item in paramList)
                {
                    if (item.Value.Equals(currentIdentifier, StringComparison.InvariantCultureIgnoreCase))
                    {
                        exists = true;
                        break;
                    }
                }

                if (!exists)
                {
                    TalvelixFormulaParam param = new TalvelixFormulaParam(currentIdentifier, m_identifierIsLiteral);
                    // When the text came from a search result, the displayed instrument name is
                    // stored with the entry, and HandleSearchInstrumentName shows it again when
                    // that entry is picked later.
                    if (lblSearchInstrumentName.Visible && lblSearchInstrumentName.Text.Length > 0)
                    {
                        param.SupplementaryDisplayName = lblSearchInstrumentName.Text;
                    }

                    paramList.Add(param);
                    m_comboItems[paramType] = paramList;
                    combo.Items.Add(param);
                }
            }
        }

        private void UpdateComboList(ComboIdentifierControl combo)
        {
            // Rebuilds the combo's list from the history of the current ParamType, then restores
            // the last selection: by index when one was recorded, otherwise by setting the text
            // typed earlier.
            if (combo != null)
            {
                List<TalvelixFormulaParam> paramList = new List<TalvelixFormulaParam>();

                ParamType paramType = getParamType(m_selectedDataType);
                if (m_comboItems.ContainsKey(paramType))
                {
                    paramList = m_comboItems[paramType];
                }

                combo.Items.Clear();
                foreach (TalvelixFormulaParam item in paramList)
                {
                    combo.Items.Add(item);
                }

                ComboBoxItem selectedItem = m_selectedItems[paramType];
                if (selectedItem.SelectedIndex >= 0)
                {
                    combo.SelectedIndex = selectedItem.SelectedIndex;
                }
                else
                {
                    combo.Text = selectedItem.Text;
                }
            }
        }

        private ParamType getParamType( ApiDataType selectedDataType )
        {
            // A method name containing "Account" (case-sensitive) uses the account keys. Otherwise
            // ranked instruments are split by whether the method name contains "Group". Types not
            // listed, such as News and Instrument, share the Identifier key.
            ParamType paramType = ParamType.Identifier;

            if( this.getSelectedMethodName().Contains( "Account" ))
            {
                switch( selectedDataType )
                {
                    case ApiDataType.Instrument:
                        paramType = ParamType.AccountInstrument;
                        break;
                    case ApiDataType.Counterpart:
                        paramType = ParamType.AccountCounterpart;
                        break;
                    case ApiDataType.RankedCounterpart:
                        paramType = ParamType.AccountRankedCounterpart;
                        break;
                    case ApiDataType.Market:
                        paramType = ParamType.AccountMarket;
                        break;
                    case ApiDataType.RankedInstrument:
                        paramType = ParamType.AccountRankedInstrument;
                        break;
                    default:
                        paramType = ParamType.Account;
                        break;
                }
            }
            else
            {
                switch (selectedDataType)
                {
                    case ApiDataType.Ban:
                        paramType = ParamType.PublicBans;
                        break;
                    case ApiDataType.Disclosure:
                        paramType = ParamType.PublicDisclosures;
                        break;
                    case ApiDataType.Exchange:
                        paramType = ParamType.PublicExchanges;
                        break;
                    case ApiDataType.Margin:
                        paramType = ParamType.PublicMargins;
                        break;
                    case ApiDataType.Market:
                        paramType = ParamType.MarketAggregates;
                        break;
                    case ApiDataType.Transaction:
                    case ApiDataType.ClientTransaction:
                        paramType = ParamType.Identifier;
                        break;
                    case ApiDataType.RankedInstrument:
                        if (this.getSelectedMethodName().Contains("Group"))
                        {
                            paramType = ParamType.MarketConstituents;
                        }
                        else
                        {
                            paramType = ParamType.ClientMarketConstituents;
                        }
                        break;
                    case ApiDataType.Currency:
                        paramType = ParamType.FxRates;
                        break;
                    default:
                        paramType = ParamType.Identifier;
                        break;
                }
            }

            return paramType;
        }

        private string GetCleanIdentifier(string idValue)
        {
            // Null becomes an empty string, so callers can use IndexOf and Contains without a null
            // check. Only one leading '=' is removed: "==A1" becomes "=A1".
            if (idValue == null)
            {
                return string.Empty;
            }

            // remove the first equals if there is one
            if (idValue.StartsWith("="))
            {
                idValue = idValue.Remove(0, 1);
            }

            return idValue;
        }

        private bool NodePropertyIsDateValue(TreeNodeEx node)
        {
            // False when the node holds no ApiProperty, such as a namespace node. The date flag is
            // passed to every formula write.
            ApiProperty prop = node.Property as ApiProperty;
            return (prop != null && prop.IsDateValue);
        }

        private void SetSearchProgressState(bool startSearch)
        {
            // Starting shows the progress picture and turns the button into Stop. Finishing hides
            // both, clears m_searching and detaches the results handler, so later cell changes no
            // longer reach HandleSearchResultsChanged as part of this search.
            if (startSearch)
            {
                // searching is about to start so make changes to reflect this. OnSearchResultsChanged will cause search to finish
                lblPreSearch.Visible = false;
                this.picSearching.Visible = true;
                btnSearch.Text = "Stop";
            }
            else
            {
                // search has finished
                // restore controls
                this.lblPreSearch.Visible = false;
                this.picSearching.Visible = false;
                m_searching = false;
                btnSearch.Text = "Search";
                AddinHelper.AddinModule.FinaliseSearchResultsHandler();
            }
        }

        private void PostSearchResults()
        {
            try
            {
                // remove blank rows before posting to screen
                List<DataRow> remove = new List<DataRow>();

                foreach (DataRow row in m_searchResults.Rows)
                {
                    bool hasData = false;
                    foreach (object cellValue in row.ItemArray)
                    {
                        if (!string.IsNullOrEmpty((string)cellValue))
                        {
                            hasData = true;
                            break;
                        }
                    }

                    if (!hasData)
                    {
                        remove.Add(row);
                    }
                }

                foreach (DataRow row in remove)
                {
                    m_searchResults.Rows.Remove(row);
                }

                // Programmatic sort mode turns off the grid's own header sorting, so only
                // dgResults_ColumnHeaderMouseClick sorts and sets the glyphs.
                foreach (object col in dgResults.Columns)
                {
                    ((DataGridViewColumn)col).SortMode = DataGridViewColumnSortMode.Programmatic;
                }
                dgResults.DataSource = m_searchResults;
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
            finally
            {
                // Progress is always ended, even after an error, and the no-match message depends
                // only on the row count left after blank rows are removed.
                SetSearchProgressState(false);

                if (m_searchResults.Rows.Count == 0)
                {
                    MessageBox.Show("Your search returned no matching instruments", "Search", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        private void UseSearchResultInQuery(int rowIndex)
        {
            try
            {
                if (rowIndex >= 0)
                {
                    // Converts sheet column numbers into grid indexes. For internal users the ID
                    // column is at index 0, so DXLID is at 10 - 1 = 9 and Name at 1. Without the
                    // ID column, DXLID is at 8 and Name at 0.
                    int col = 1;

                    if (!AddinHelper.IsInternalUser)
                    {
                        col += 1;
                    }

                    string id = dgResults[DXLID_COL - col, rowIndex].Value as string;
                    string name = dgResults[INST_NAME_COL - col, rowIndex].Value as string;

                    if (!string.IsNullOrEmpty(id))
                    {
                        ComboIdentifierControl combo = this.ActiveCombo;
                        if (combo != null)
                        {
                            // The identifier is put in the active combo and marked literal. The
                            // name is kept in the combo's Tag, where HandleSearchInstrumentName
                            // looks when the entry has no stored name of its own.
                            if (combo == ctlPublicDataId)
                            {
                                // no need for type because it is ignored by the datapoint. this gets around data that are represented by a number which could be mistaken for a non dxlid.
                                combo.Identifier = string.Format("DXLID={0}", id);
                            }
                            else
                            {
                                combo.Identifier = id;
                            }
                            m_identifierIsLiteral = true;

                            if (!string.IsNullOrEmpty(name))
                            {
                                combo.Tag = name;
                                this.ShowInstrumentName(name);
                            }
                            else
                            {
                                combo.Tag = null;
                            }

                            // switch to the instrument combo
                            if (combo == ctlInstrumentId)
                            {
                                // switch instrument type as well
                                cmbInstrumentType.SelectedIndex = cmbSearchType.SelectedIndex;
                            }

                            // switch to the Query tab 
                            tabControl1.SelectedTab = tabQuery;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        private void ShowInstrumentName(string instrumentName)
        {
            // BringToFront is needed because the label sits inside the same panel area as the
            // stacked identifier panels.
            lblSearchInstrumentName.Text = instrumentName;
            lblSearchInstrumentName.Visible = true;
            lblSearchInstrumentName.BringToFront();
        }

        private void HandleSearchInstrumentName(ComboIdentifierControl sender)
        {
            // The name stored with the selected history entry comes first, then the Tag set by a
            // search result. If neither gives a name, the label is hidden and the Tag cleared.
            TalvelixFormulaParam param = sender.SelectedItem as TalvelixFormulaParam;
            string instrumentName = null;

            if( param != null && !string.IsNullOrEmpty( param.SupplementaryDisplayName ))
            {
                instrumentName = param.SupplementaryDisplayName;
            }
            else
            {
                // otherwise use the temporarily stored one
                instrumentName = sender.Tag as string;
            }

            // show it if we have one
            if (!string.IsNullOrEmpty(instrumentName))
            {
                this.ShowInstrumentName(instrumentName);
            }
            else
            {
                lblSearchInstrumentName.Visible = false;
                sender.Tag = null;
            }
        }

        /// <summary>
        /// Returns the value of an RTD cell without the DX Caldera status message. Returns an empty string if there is an error or no data available
        /// </summary>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns></returns>
        private string GetSafeRtdValue(int row, int col)
        {
            try
            {
                // A value starting with "#DX:" is a status, not data, and yields an empty string.
                // Only the exact text "#DX: PENDING#" adds to the pending count; any other status
                // is simply treated as empty.
                string value = AddinHelper.ReadFromHiddenCell(AddinHelper.SearchSheet, row, col);
                if (!string.IsNullOrEmpty(value))
                {
                    if (!value.StartsWith("#DX:"))
                    {
                        return value;
                    }
                    else if (value.Equals("#DX: PENDING#"))
                    {
                        m_pendingSearchResultsCount++;
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }

            return string.Empty;
        }

        private void ShowNewsItem(int rowIndex)
        {
            try
            {
                // Renders the tagged item into webNews with the loaded templates. A row without an
                // RssItem tag leaves the current page as it is.
                RssItem? item = this.GetRssItemFromRow(rowIndex);

                if (item != null)
                {
                    string html = RssReader.CreateHtmlItem(item.Value, m_rssTemplateText, m_rssItemPrefix);
                    this.webNews.DocumentText = html;
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        private void SetWebPagePermissions()
        {
            // Only internal users get the browser context menus on the library, news and help
            // pages. This is re-applied on every login status change.
            webTemplates.IsWebBrowserContextMenuEnabled = (AddinHelper.IsInternalUser);
            webNews.IsWebBrowserContextMenuEnabled = (AddinHelper.IsInternalUser);
            webHelp.IsWebBrowserContextMenuEnabled = (AddinHelper.IsInternalUser);
        }

        private void populateInstrumentTypes()
        {
            // Both combos are cleared and refilled from the same INSTRUMENTTYPE values, keeping
            // their indexes aligned. If the config has no such identifier, both stay empty.
            cmbInstrumentType.Items.Clear();
            cmbSearchType.Items.Clear();

            ApiIdentifierList idList = FieldConfig.getInstance(false).ApiIdentifiers;
            if( idList != null )
            {
                ApiIdentifier id = idList.Find( "INSTRUMENTTYPE" );
                if( id != null && id.AvailableValues != null )
                {
                    foreach( ApiAvailableValue item in id.AvailableValues )
                    {
                        cmbInstrumentType.Items.Add( item );
                        cmbSearchType.Items.Add( item );
                    }
                }
            }
        }

        private void PopulateFunctions( bool selectFirstItem )
        {
            // Re-enters on the UI thread. Errors from the cross-thread Invoke itself are
            // swallowed.
            if( this.InvokeRequired == true )
            {
                try
                {
                    this.Invoke( new PopulateFunctionsDelegate( this.PopulateFunctions), new object[] { selectFirstItem });
                }
                catch
                {
                }
            }
            else
            {
                try
                {
                    // The combo and field tree are cleared first, so an exception in the loop
                    // leaves both empty. For example, SortedList.Add throws on two visible methods
                    // with the same display name, and the catch only logs it.
                    this.cmbFunctions.DisplayMember = "DisplayName";
                    this.cmbFunctions.Items.Clear();
                    this.tvFields.Tree.Nodes.Clear();

                    ApiMethodDefinition activeItem = null;
                    int activeIndex = -1;
                    SortedList<string, ApiMethodDefinition> sortedList = new SortedList<string, ApiMethodDefinition>();

                    string defaultMethod = RtdLocalConfig.Instance.DefaultMethodSelection;
                    foreach (ApiMethodDefinition method in AddinHelper.GetPermissionedMethodDefinitions())
                    {
                        // Hidden methods are left out of the list but can still match the
                        // configured default. In that case activeIndex stays -1 and the first
                        // method in display-name order is selected.
                        if (!method.Hidden.Value)
                        {
                            sortedList.Add(method.DisplayName, method);
                        }

                        if( !string.IsNullOrEmpty( defaultMethod ) && method.MethodName.Equals( defaultMethod, StringComparison.OrdinalIgnoreCase))
                        {
                            activeItem = method;
                        }
                    }

                    foreach (ApiMethodDefinition method in sortedList.Values)
                    {
                        this.cmbFunctions.Items.Add( method );

                        if (activeItem == method)
                        {
                            activeIndex = cmbFunctions.Items.Count - 1;
                        }
                    }

                    if (activeIndex < 0)
                    {
                        activeIndex = 0;
                    }

                    if ( activeIndex >= 0 && this.cmbFunctions.Items.Count > 0)
                    {
                        this.cmbFunctions.SelectedIndex = activeIndex;
                    }
                }
                catch (Exception ex)
                {
                    AddinHelper.LogError(ex);
                }
            }
        }

        private void ResetControlStates()
        {
            // Clears every identifier combo, its history and the search state when the user is no
            // longer logged in. PopulateSelectedItems puts back an entry for every key that
            // UpdateComboList reads.
            tvFields.ResetViewStates(); // hack for getting the labels to reset. something to do with top paned being hidden in the list panel.
            m_comboItems.Clear();
            PopulateSelectedItems();

            ctlInstrumentId.Text = string.Empty;
            ctlGenericId.Text = string.Empty;
            ctlTransactionId.Text = string.Empty;
            ctlRankedInstrumentId.Text = string.Empty;
            ctlPublicDataId.Text = string.Empty;
            comboGenericIdentifier.Text = string.Empty;

            txtSearchValue.Text = string.Empty;
            dgResults.DataSource = null;
        }

        private string getSelectedMethodName()
        {
            // Returns an empty string when no method is selected, so callers can use Equals and
            // Contains without a null check.
            string apiName = string.Empty;
            ApiMethodDefinition method = this.getSelectedMethod();
            if (method != null)
            {
                apiName = method.MethodName;
            }
            return apiName;
        }

        private ApiMethodDefinition getSelectedMethod()
        {
            return (ApiMethodDefinition)this.cmbFunctions.SelectedItem;
        }

        /// <summary>
        /// select the method with the specified name or namespace
        /// </summary>
        /// <param name="methodName"></param>
        private void setSelectedMethod(string methodName)
        {
            // Matches the method name first, then the namespace, both ignoring case. If nothing
            // matches, the current selection is left unchanged.
            bool found = false;
            foreach (ApiMethodDefinition method in this.cmbFunctions.Items)
            {
                if (method.MethodName.Equals(methodName, StringComparison.InvariantCultureIgnoreCase))
                {
                    this.cmbFunctions.SelectedItem = method;
                    found = true;
                    break;
                }
            }

            // if not found, look for an equivalent namespace
            if (!found)
            {
                foreach (ApiMethodDefinition m in this.cmbFunctions.Items)
                {
                    if (m.Namespace.Equals(methodName, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.cmbFunctions.SelectedItem = m;
                        found = true;
                        break;
                    }
                }
            }
        }

        private void InitialiseNews()
        {
            // Runs on the UI thread, marshalling itself when needed. Events stay off while rows
            // are replaced, so selecting the rows does not render each one.
            if (this.InvokeRequired == false)
            {
                bool eventState = m_eventsEnabled;
                m_eventsEnabled = false;

                try
                {
                    dgNewsItems.Rows.Clear();

                    // The reader is created once and reused for every feed, with one error handler
                    // attached.
                    if (m_rssReader == null)
                    {
                        m_rssReader = new RssReader();
                        m_rssReader.RdfMode = false;
                        m_rssReader.Error += new RssReaderErrorEventHandler(this.rssReader_Error);
                    }

                    if (cmbSelectFeed.Items.Count > 0)
                    {
                        FeedItem selFeed = cmbSelectFeed.SelectedItem as FeedItem;

                        if (selFeed != null && !string.IsNullOrEmpty(selFeed.Url))
                        {
                            RssFeed feed = m_rssReader.Retrieve(selFeed.Url);

                            // Rows are added only for a feed without an error message, each tagged
                            // with its RssItem for later display. The grid is then sorted newest
                            // first by the typed date column.
                            if (string.IsNullOrEmpty(feed.ErrorMessage))
                            {
                                foreach (RssItem item in feed.Items)
                                {
                                    int row = dgNewsItems.Rows.Add(new object[] { item.Title, item.ShortPubDate });
                                    dgNewsItems.Rows[row].Tag = item;
                                }
                            }

                            dgNewsItems.Sort(this.colDate, ListSortDirection.Descending);
                        }
                    }
                }
                catch (Exception ex)
                {
                    this.HandleNewsError(ex.ToString());
                }
                finally
                {
                    // The first row is selected while events are still off, and it is shown
                    // explicitly only after events come back on, so it is rendered once and not
                    // again by the selection handler.
                    bool hasRows = dgNewsItems.Rows.Count > 0;

                    // auto select the first row
                    if (hasRows)
                    {
                        dgNewsItems.Rows[0].Selected = true;
                    }

                    m_eventsEnabled = eventState;

                    // display the first item after the events are turned on again
                    if (hasRows)
                    {
                        ShowNewsItem(0);
                    }
                }
            }
            else
            {
                // execute initialisation in UI thread
                this.Invoke(new ThreadStart(this.InitialiseNews));
            }
        }

        private void HandleNewsError(string msg)
        {
            // The error page replaces the news view, and the message is logged at exception level.
            webNews.DocumentText = NEWS_ERROR;
            AddinHelper.LogMessage(Level.Exception, msg);
        }

        private void InitialiseHelp()
        {
            // Does nothing in integration mode. Otherwise it re-enters itself on the UI thread,
            // because ActionPane_Load runs it on a new thread.
            if (!RtdLocalConfig.Instance.IsIntegrationMode)
            {
                if (this.InvokeRequired == false)
                {
                    this.webHelp.Navigate(this.GetHelpUrl());
                }
                else
                {
                    this.Invoke(new ThreadStart(this.InitialiseHelp));
                }
            }
        }

        /// <summary>
        /// Retrieves more information about the sheet and the environment such as templates url and adds the templates tab
        /// </summary>
        private void InitialiseLibrary()
        {
            if (this.InvokeRequired == false)
            {
                try
                {
                    // The library tab is inserted at index 2 only when the templates URL is
                    // available and the tab is not already shown. The Navigating handler is
                    // attached after navigation and DoEvents, so the first page load is not
                    // cancelled by webTemplates_Navigating.
                    var templatesUrl = AddinHelper.EvaluateSysInfo("TemplatesUrl") as string;

                    //If we are unable to retrieve the templates url then don't add the tab.
                    if (!string.IsNullOrEmpty(templatesUrl) &&
                        (!templatesUrl.Equals("#DX: SYSTEM INFO UNAVAILABLE#")) &&
                        (!tabControl1.TabPages.Contains(tabLibrary)))
                    {
                        AddinHelper.LogMessage(Level.Debug, "Library Url: {0}", templatesUrl);

                        tabControl1.TabPages.Insert(2, tabLibrary);

                        webTemplates.Navigate(templatesUrl);

                        // allow some time for the platform to navigate correctly and fetch the data.
                        Application.DoEvents();

                        webTemplates.Navigating += webTemplates_Navigating;
                    }

                    // Set even when no URL is available, so SetControlStates does not try again on
                    // every idle. RemoveLibraryTab clears it on the next logout or disconnect.
                    m_templatesInitialised = true;
                }
                catch (Exception ex)
                {
                    AddinHelper.LogError(ex);
                }
            }
            else
            {
                this.Invoke(new ThreadStart(this.InitialiseLibrary));
            }
        }

        private void PopulateFeedsList()
        {
            // Fills the feed combo from the add-in configuration. The list stays empty when the
            // configuration or its feed list is null, and InitialiseNews then loads nothing.
            cmbSelectFeed.Items.Clear();
            cmbSelectFeed.DisplayMember = "DisplayName";

            if (AddinConfig.Instance != null && AddinConfig.Instance.FeedItems != null)
            {
                foreach (FeedItem item in AddinConfig.Instance.FeedItems)
                {
                    cmbSelectFeed.Items.Add(item);
                }
            }
        }

        private RssItem? GetRssItemFromRow(int rowIndex)
        {
            // Returns null when the row is not tagged with an RssItem, or when the index is out of
            // range; in the second case the exception is logged.
            try
            {
                if (dgNewsItems.Rows[rowIndex].Tag is RssItem)
                {
                    return (RssItem)dgNewsItems.Rows[rowIndex].Tag;
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }

            return null;
        }

        /// <summary>
        /// a helper method for multi threaded execution of a launch. this is needed because Thread.Start only handles single parameter
        /// </summary>
        /// <param name="url"></param>
        private void LaunchInExternalBrowser(string url)
        {
            // The URL is passed as the thread's single object argument.
            Thread launchThread = new Thread(new ParameterizedThreadStart(this.DoLaunchInExternalBrowser));
            launchThread.Start(url);
        }

        /// <summary>
        /// launch an external process to open the specified url in a remote thread. This stops the UI from hanging
        /// if the web client takes a while to respond
        /// </summary>
        /// <param name="value">(String) the url to launch</param>
        private void DoLaunchInExternalBrowser(object value)
        {
            string url = value as string;

            try
            {
                // Runs off the UI thread and touches no controls. A null URL does nothing, and a
                // launch failure is only logged.
                if (url != null)
                {
                    Process.Start(url.ToString());
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Executed when an item on the field treeview is selected or checked, it updates the advanced options pane and enables/disables the calculate button
        /// </summary>
        private void HandleTreeViewChange()
        {
            // Passes the selected properties to the advanced panel first, so its MaxModifierRange
            // is current before range permission is decided below.
            List<ApiProperty> propertyList = tvFields.GetSelectedProperties();
            m_allowRankedRangeMode = false;

            pnlAdvancedOptions.SelectedProperties = propertyList;
            pnlAdvancedOptions.HandleSelectionChange();

            List<ApiDataDefinition> nodeList = tvFields.GetSelectedNamespaces();
            m_allowRankedRangeMode = false;
            // Ranges are allowed when the first selected namespace supports ranking, or when the
            // panel has a modifier range. In the second case the range size maximum is also set to
            // that modifier range.
            if (nodeList.Count > 0)
            {
                if (nodeList[0].SupportsRanking)
                {
                    m_allowRankedRangeMode = true;
                }
                if(pnlAdvancedOptions.MaxModifierRange != null)
                {
                    m_allowRankedRangeMode = true;
                    numRankRangeSize.Maximum = (decimal)pnlAdvancedOptions.MaxModifierRange;
                }
            }

            // find the datatype required for this selection (for determining which param list to display in the dropdown )
            if (nodeList.Count == 1 && this.getSelectedMethodName().Equals(ACCOUNT_PERFORMANCE, StringComparison.InvariantCultureIgnoreCase))
            {
                pnlAPId.BringToFront();
                lblApiId.Text = LBL_IDENTIFIER;

                // use the calculated rank maximum, if there is one
                string rankType = AddinHelper.GetRankTypeFromFormula(this.ActiveCombo.Text);
                if (!string.IsNullOrEmpty(rankType) && nodeList[0].RankMaximums.findRankMaximum(rankType) != null)
                    this.numRankRangeSize.Maximum = nodeList[0].RankMaximums.findRankMaximum(rankType).MaximumRanking;
                else
                    this.numRankRangeSize.Maximum = nodeList[0].MaxRank;

                numRankRangeSize.Value = this.GetDefaultValue(numRankRangeSize.Maximum, nodeList[0].DefaultRankRange);

                switch (nodeList[0].DataType)
                {
                    case ACCOUNT_TYPE:
                        m_selectedDataType = ApiDataType.Account;
                        break;
                    case COUNTERPART_TYPE:
                        m_selectedDataType = ApiDataType.Counterpart;
                        break;
                    case MARKET_TYPE:
                        m_selectedDataType = ApiDataType.Market;
                        break;
                    case RANKED_COUNTERPART_TYPE:
                        m_selectedDataType = ApiDataType.RankedCounterpart;
                        break;
                    case RANKED_INSTRUMENT_TYPE:
                        m_selectedDataType = ApiDataType.RankedInstrument;
                        break;
                    case RELATED_CORPS:
                        m_selectedDataType = ApiDataType.RelatedCorps;
                        break;
                    default:
                        m_selectedDataType = ApiDataType.Instrument;
                        break;
                }
            }
            else if (nodeList.Count == 1)
            {
                // For a ranked namespace, the range maximum follows the identifier's rank type.
                // The size is reset to the default when it falls outside [default, maximum]. For
                // example, maximum 50 and default range 20 give 20: a size of 10 becomes 20, and a
                // size of 35 is kept.
                if (nodeList[0].SupportsRanking)
                {
                    // use the calculated rank maximum, if there is one
                    string rankType = AddinHelper.GetRankTypeFromFormula(this.ActiveCombo.Text);

                    if (!string.IsNullOrEmpty(rankType) && nodeList[0].RankMaximums.findRankMaximum(rankType) != null)
                        this.numRankRangeSize.Maximum = nodeList[0].RankMaximums.findRankMaximum(rankType).MaximumRanking;
                    else
                        this.numRankRangeSize.Maximum = nodeList[0].MaxRank;

                    decimal defaultMaximumValue = this.GetDefaultValue(numRankRangeSize.Maximum, nodeList[0].DefaultRankRange);
                    if (numRankRangeSize.Value > numRankRangeSize.Maximum || numRankRangeSize.Value < defaultMaximumValue)
                    {
                        numRankRangeSize.Value = defaultMaximumValue;
                    }
                }

                // first check  binding the combo boxes onto the correct tree
                switch (nodeList[0].DataType)
                {
                    case RANKED_INSTRUMENT_TYPE:
                        m_selectedDataType = ApiDataType.RankedInstrument;
                        pnlRankedInstrumentId.BringToFront();
                        break;
                    case TRANSACTION_TYPE:
                    case CLIENT_TRANSACTION_TYPE:
                    case MARKET_SHARE:
                        // set this value as soon as possible because it needs to get set before control bounds events fire
                        if (nodeList[0].DataType.Equals(CLIENT_TRANSACTION_TYPE))
                        {
                            m_selectedDataType = ApiDataType.ClientTransaction;
                        }
                        else
                        {
                            m_selectedDataType = ApiDataType.Transaction;                            
                        }

                        // Transaction rank and range size share the namespace MaxRank, and the
                        // range size starts at the smaller of that value and the default range.
                        numTransactionRank.Maximum = numRankRangeSize.Maximum = nodeList[0].MaxRank;
                        numRankRangeSize.Value = this.GetDefaultValue(numRankRangeSize.Maximum, nodeList[0].DefaultRankRange);

                        pnlTransactionId.BringToFront();

                        break;
                    case EXCHANGE_TYPE:     // implies its public data.
                        m_selectedDataType = ApiDataType.Exchange;      // has a static value ANY. rank is not valid.
                        pnlPublicDataId.BringToFront();
                        break;
                    case DISCLOSURE_TYPE:
                        m_selectedDataType = ApiDataType.Disclosure;
                        pnlPublicDataId.BringToFront();
                        break;
                    case BAN_TYPE:
                        m_selectedDataType = ApiDataType.Ban;
                        pnlPublicDataId.BringToFront();
                        break;
                    case MARGIN_TYPE:
                        m_selectedDataType = ApiDataType.Margin;
                        // The range permission is recomputed after the type is set, because
                        // AllowMarginRankedRangeMode checks m_selectedDataType as well as the
                        // identifier.
                        m_allowRankedRangeMode = this.AllowMarginRankedRangeMode();
                        pnlPublicDataId.BringToFront();
                        break;
                    case NEWS_TYPE:
                        m_selectedDataType = ApiDataType.News;
                        pnlPublicDataId.BringToFront();
                        break;
                    case MARKET_TYPE:
                        m_selectedDataType = ApiDataType.Market;
                        pnlGenericId.BringToFront();
                        lblGenericId.Text = LBL_MARKET;
                        break;
                    case CURRENCY_TYPE:
                        m_selectedDataType = ApiDataType.Currency;
                        pnlGenericId.BringToFront();
                        lblGenericId.Text = LBL_IDENTIFIER;
                        break;
                    case INSTRUMENT_ISSUE_TYPE:
                        m_selectedDataType = ApiDataType.Issues;
                        pnlTransactionId.BringToFront();
                        break;
                    case INSTRUMENT_TYPE:
                        if (this.getSelectedMethodName().Equals(PENDING, StringComparison.InvariantCultureIgnoreCase))
                        {
                            m_selectedDataType = ApiDataType.Generic;
                            panelGenericIdentifier.BringToFront();
                        }
                        else
                        {
                            m_selectedDataType = ApiDataType.Instrument;
                            pnlInstrumentId.BringToFront();
                        }
                        break;
                    case RELATED_CORPS:
                        m_selectedDataType = ApiDataType.RelatedCorps;
                        pnlInstrumentId.BringToFront();
                        break;
                    default:
                        m_selectedDataType = ApiDataType.Generic;
                        this.panelGenericIdentifier.BringToFront();
                        break;
                }
            }
            else
            {
                string method = this.getSelectedMethodName();

                // Several public data namespaces share one identifier, and the type is chosen by
                // priority: Exchange, then Margin, then Ban, then Disclosure. For example, a Ban
                // plus Margin selection is treated as Margin. Non-exchange selections also reset
                // the range maximum and size from the first namespace.
                if (!string.IsNullOrEmpty(method) && method.Equals("PublicData", StringComparison.InvariantCultureIgnoreCase))
                {
                    List<ApiDataType> pdTypes = new List<ApiDataType>();
                    foreach (ApiDataDefinition def in nodeList)
                    {
                        switch (def.DataType)
                        {
                            case MARGIN_TYPE:
                                pdTypes.Add(ApiDataType.Margin);
                                break;
                            case EXCHANGE_TYPE:
                                pdTypes.Add(ApiDataType.Exchange);
                                break;
                            case DISCLOSURE_TYPE:
                                pdTypes.Add(ApiDataType.Disclosure);
                                break;
                            case BAN_TYPE:
                                pdTypes.Add(ApiDataType.Ban);
                                break;
                            default:
                                break;
                        }
                    }

                    if (pdTypes.Contains(ApiDataType.Exchange))
                    {
                        m_selectedDataType = ApiDataType.Exchange;
                    }
                    else if (pdTypes.Contains(ApiDataType.Margin))
                    {
                        m_selectedDataType = ApiDataType.Margin;
                    }
                    else if (pdTypes.Contains(ApiDataType.Ban))
                    {
                        m_selectedDataType = ApiDataType.Ban;
                    }
                    else
                    {
                        m_selectedDataType = ApiDataType.Disclosure;
                    }

                    // reset the max rank
                    if (nodeList != null && nodeList.Count > 0 && m_selectedDataType != ApiDataType.Exchange)
                    {
                        numRankRangeSize.Maximum = nodeList[0].MaxRank;
                        numRankRangeSize.Value = this.GetDefaultValue( numRankRangeSize.Maximum, nodeList[0].DefaultRankRange );
                    }

                    pnlPublicDataId.BringToFront();
                }
                else
                {
                    // clientdata with account namespace -> treat as account id
                    bool isAccountData = true;

                    // Several namespaces count as account data only when every one has an
                    // AccountPerformance method as its parent. Otherwise the selection falls back
                    // to instrument mode.
                    foreach (ApiDataDefinition def in nodeList)
                    {
                        if (!(def.Parent is ApiMethodDefinition && (def.Parent as ApiMethodDefinition).MethodName.Equals(ACCOUNT_PERFORMANCE, StringComparison.InvariantCultureIgnoreCase)))
                        {
                            isAccountData = false;
                            break;
                        }
                    }

                    if (isAccountData)
                    {
                        m_selectedDataType = ApiDataType.Account;
                        pnlGenericId.BringToFront();
                        lblGenericId.Text = LBL_IDENTIFIER;
                    }
                    else
                    {
                        // go back to generic instrument mode
                        m_selectedDataType = ApiDataType.Instrument;

                        // ensure the correct parameter set is visible
                        pnlGenericId.BringToFront();
                    }
                }
            }

            // The instrument type combo is enabled only when at least one namespace is selected
            // and every selected one supports INSTRUMENTTYPE.
            bool visibleInstrumentTypes = nodeList.Count > 0;
            foreach (ApiDataDefinition def in nodeList)
            {
                if (!def.supportsIdentifierType("INSTRUMENTTYPE"))
                {
                    visibleInstrumentTypes = false;
                    break;
                }
            }

            cmbInstrumentType.Enabled = visibleInstrumentTypes;

            // Refreshes the name label and the combo history for the combo that ActiveCombo
            // returns now that m_selectedDataType has changed.
            if (this.ActiveCombo != null)
            {
                this.HandleSearchInstrumentName(this.ActiveCombo);
                this.UpdateComboList(this.ActiveCombo);
            }
            
            if (lblSearchInstrumentName.Visible)
            {
                lblSearchInstrumentName.BringToFront();
            }

            // we need to fully populate the parameter if only one datafield is selected (multi field uses defaults)
            if (nodeList.Count == 1)
            {
                m_selectedDataDefinition = nodeList[0];
            }
            else
            {
                m_selectedDataDefinition = null;
            }
        }

        private void PopulateIdentifierPanels()
        {
            //populate instrumenttype drop downs
            m_eventsEnabled = false;

            ctlInstrumentId.SetFocus();
            cmbInstrumentType.SelectedIndex = Preferences.getInstance().InstrumentQueryType;
            cmbSearchType.SelectedIndex = Preferences.getInstance().InstrumentSearchType;
            cmbIdentifierType.SelectedIndex = Preferences.getInstance().InstrumentSearchIdType;

            m_eventsEnabled = true;
        }

        private void RemoveLibraryTab()
        {
            // Re-enters on the UI thread, swallowing errors from Invoke. The handler is detached
            // before the tab is removed, and clearing m_templatesInitialised lets SetControlStates
            // set the library up again later.
            if (this.InvokeRequired)
            {
                try
                {
                    this.Invoke(new NoParameterDelegate(RemoveLibraryTab));
                }
                catch
                {
                }
            }
            else
            {
                webTemplates.Navigating -= webTemplates_Navigating;
                tabControl1.TabPages.Remove(tabLibrary);
                m_templatesInitialised = false;
            }
        }

        private void SetRankedRangeMode(bool rankedRangeMode)
        {
            // The range box and its label follow the requested mode. The menu marks ranged only
            // when ranges are also allowed, and the single-result item is always the opposite of
            // the ranged item.
            m_rankedRangeMode = rankedRangeMode;
            numRankRangeSize.Visible = lblRange.Visible = m_rankedRangeMode;
            mnuRangedResult.Checked = m_rankedRangeMode && m_allowRankedRangeMode;
            mnuSingleResult.Checked = !mnuRangedResult.Checked;

            // The info message, such as the max-rank warning, is cleared only when ranges are both
            // off and not allowed.
            if (!m_rankedRangeMode && !m_allowRankedRangeMode)
            {
                SetInfoMessage(string.Empty);
            }
        }

        private void SetInfoMessage(string message)
        {
            // Re-enters on the UI thread through the callback delegate. Any exception is
            // swallowed, so a failed message update never interrupts the caller.
            try
            {
                if( this.InvokeRequired )
                {
                    var callback = new SetInfoMessageCallBack( this.SetInfoMessage);
                    this.Invoke( callback, new object[] { message});
                }
                else
                {
                    lblInfo.Text = message;
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Returns the lowest value provided.
        /// </summary>
        /// <param name="max"></param>
        /// <param name="defaultMax"></param>
        /// <returns></returns>
        private decimal GetDefaultValue( decimal max, decimal defaultMax )
        {
            // For example, a maximum of 50 with a default range of 20 gives 20, and a maximum of
            // 10 with a default range of 20 gives 10.
            return Math.Min(max, defaultMax);
        }

        /// <summary>
        /// Returns true if the app should allow ranked results for margin data, i.e. the identifier contains a rank.
        /// </summary>
        /// <returns></returns>
        private bool AllowMarginRankedRangeMode()
        {
            // True only when the current type is Margin and the public data identifier contains
            // "rank=" in any case, such as "ANY=ABC;Rank=2".
            bool ret = false;

            string cleanIdentifier = this.GetCleanIdentifier(ctlPublicDataId.Identifier);
            if( m_selectedDataType == ApiDataType.Margin && cleanIdentifier.IndexOf("rank=", StringComparison.InvariantCultureIgnoreCase) != -1 )
            {
                ret = true;
            }

            return ret;
        }

        private string GetHelpUrl()
        {
            // The email is null when no shared data exists. The help URL comes from the
            // preferences file when it holds one, and otherwise from the add-in configuration.
            string email = (AddinHelper.SharedData == null) ? null : AddinHelper.SharedData.LoggedInUserEmail;

            if( Preferences.getInstance() == null )
            {
                return AddinConfig.Instance.GetHelpUrl( email );
            }
            else
            {
                // try the preference file, then the addinconfig/rtdlocalconfig
                if (string.IsNullOrEmpty(Preferences.getInstance().HelpUrl))
                {
                    return AddinConfig.Instance.GetHelpUrl( email );
                }
                else
                {
                    return Preferences.getInstance().GetHelpUrl( email );
                }
            }
        }

        private SplashScreenDefinition GetSplashScreenDefinition()
        {
            // Returns null without shared data, and ShowSplashScreen then skips the splash form.
            if (AddinHelper.SharedData == null)
            {
                return null;
            }

            return AddinHelper.SharedData.SplashScreenDefinition;
        }
    }
}
