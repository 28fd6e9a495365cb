/*
 * Dialog for editing the parts of an account performance identifier: account, instrument,
 * counterpart, market, rank, rank type and source. The constructor parses the current identifier
 * into m_idParams. On Load, the form shows only the panels named in the supported ids and sizes
 * itself to them. It then fills the inputs, either by splitting a plain semicolon-separated
 * identifier or from each parsed parameter. Non-literal values become cell references: shown with
 * a leading "=" in the text inputs, or through a reference button for source and rank type. Every
 * input change re-evaluates the OK button, and the public properties read the final values back
 * with the "=" stripped, or DEFAULT when nothing usable is selected.
 */
using System;
using System.Windows.Forms;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using System.Collections.Generic;
using System.Drawing;
using Sollavo.TalvelixComAddin.Controls;

namespace Sollavo.TalvelixComAddin.Forms
{
    public partial class AccountPerformanceIdentifierForm : Form
    {
        #region Class Constants

        /// <summary>
        /// Case-insensitive prefix of a rank type name that gets the up arrow image in the rank
        /// type list.
        /// </summary>
        private const string TOP_BY = "TopBy";
        /// <summary>
        /// Case-insensitive prefix of a rank type name that gets the down arrow image in the rank
        /// type list.
        /// </summary>
        private const string BOTTOM_BY = "BottomBy";
        /// <summary>
        /// Sentinel returned by Source and RankType when no selection can be read, so callers
        /// always get a non-null string from those two properties.
        /// </summary>
        public const string DEFAULT = "<Default>";
        #endregion

        #region Private Class Variables

        /// <summary>
        /// Rank types with their maximum rankings; used to build the rank type list, whose
        /// selection then caps numRank.
        /// </summary>
        private RankMaximumSet m_rankMaximums;

        /// <summary>
        /// If the current identifier is a formula then hold the formula params here
        /// </summary>
        private TalvelixFormulaParams m_idParams = null;

        /// <summary>
        /// Upper-case id names such as "ACCOUNT" or "RANK" that decide which panels are shown and
        /// how tall the form is.
        /// </summary>
        private List<string> m_supportedIds;
        #endregion

        #region Public Constructors

        /// <summary>
        /// Takes the ids to show, the identifier being edited and the available rank types. Nothing
        /// is loaded into controls here; that waits for the Load event, after the panels are laid
        /// out.
        /// </summary>
        public AccountPerformanceIdentifierForm(
            List<string> supportedIds,
            string currentId,
            RankMaximumSet rankMaximums)
        {
            InitializeComponent();
            // Call this here before we set any additional fonts so it doesn't mess
            // up the text.
            AddinHelper.ScaleControls(this);
            // In the designer, no arguments are stored and m_idParams stays null, which the Load
            // handler checks before touching any field.
            if (!this.DesignMode)
            {
                this.m_supportedIds = supportedIds;
                this.m_rankMaximums = rankMaximums;

                // Decides once whether the whole current identifier is literal, then splits it
                // into per-field params, each with a Value and an IsLiteral flag, which Load maps
                // onto the inputs.
                this.m_idParams = new TalvelixFormulaParams();
                bool literal = TalvelixFormulaParams.TextBoxValueIsLiteral(currentId);
                TalvelixFormulaParams.FromIdentifierString(m_idParams, currentId, literal);
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Sizes the form to one row per supported id plus a fixed allowance for borders and the
        /// button row. For example, with 28-pixel rows and three ids, the height is 80 + 3 × 28 =
        /// 164.
        /// </summary>
        private void handleFormHeight()
        {
            int nWindowBorder = 80;
            // pnlAccountId serves as the row height for every panel, since all panels share the
            // same height in the layout.
            int nHeightOfVisibleField = this.pnlAccountId.Height * m_supportedIds.Count;
            this.Height = nWindowBorder + nHeightOfVisibleField;
        }

        /// <summary>
        /// Panels are docked to the top, so hiding one collapses its row and the visible panels
        /// stack without gaps. This must run before handleFormHeight so the height matches the rows
        /// left showing.
        /// </summary>
        private void handleInputVisibility()
        {
            // Hide all first
            pnlAccountId.Visible = false;
            pnlCounterpartId.Visible = false;
            pnlInstrumentId.Visible = false;
            pnlMarketId.Visible = false;
            pnlRank.Visible = false;
            pnlRankType.Visible = false;
            pnlSourceId.Visible = false;
            // Ids that match no case fall to default and show nothing; an id listed twice just
            // sets the same panel visible again.
            foreach (string id in m_supportedIds)
            {
                switch (id)
                {
                    case "ACCOUNT":
                        pnlAccountId.Visible = true;
                        break;
                    case "COUNTERPART":
                        pnlCounterpartId.Visible = true;
                        break;
                    case "INSTRUMENTID":
                        pnlInstrumentId.Visible = true;
                        break;
                    case "MARKET":
                        pnlMarketId.Visible = true;
                        break;
                    case "RANK":
                        pnlRank.Visible = true;
                        break;
                    case "RANKTYPE":
                        pnlRankType.Visible = true;
                        break;
                    case "SOURCE":
                        pnlSourceId.Visible = true;
                        break;
                    default:
                        break;
                }
            }

        }

        /// <summary>
        /// Form Load
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void accountPerformanceIdentifierForm_Load(object sender, EventArgs e)
        {
            // OK state is evaluated before any value is loaded; later text and selection changes
            // raised while filling the inputs evaluate it again.
            this.setOkButtonState();
            handleInputVisibility();
            handleFormHeight();

            this.txtRankTypeReference.ForeColor = AddinHelper.REFERENCE_COLOUR;

            // Two ways to load. A literal, non-empty identifier with no "=" is treated as one
            // plain string and split by getValuesFromIdentifier. Otherwise each parsed field is
            // applied to its own input.
            if (this.DesignMode == false
            && m_idParams != null)
            {
                if (m_idParams.Identifier != null
                &&  !string.IsNullOrEmpty(m_idParams.Identifier.Value)
                && m_idParams.Identifier.IsLiteral
                && !m_idParams.Identifier.Value.Contains("="))
                {
                    // the Identifier contains everything!!! Use good old parsing...
                    this.getValuesFromIdentifier();
                }
                else
                {

                    // set up Market
					if (m_idParams.Market != null
                        && m_idParams.Market.Value != null)
                    {
                        // A non-literal field is shown with a leading "=". For example, a market
                        // value "B2" that is not literal becomes "=B2"; MarketIsCellReference then
                        // reports true, and Market returns "B2" again.
                        this.textMarketId.Text = m_idParams.Market.Value;
                        if (!m_idParams.Market.IsLiteral)
                        {
                            this.textMarketId.Text = "=" + this.textMarketId.Text;
                        }
                    }

                    // set up Account
                    if (m_idParams.Account != null
                        && m_idParams.Account.Value != null)
                    {
                        this.textAccountId.Text = m_idParams.Account.Value;
                        if (!m_idParams.Account.IsLiteral)
                        {
                            this.textAccountId.Text = "=" + this.textAccountId.Text;
                        }
                    }

                    // set up Counterpart
                    if (m_idParams.Counterpart != null
                        && m_idParams.Counterpart.Value != null)
                    {
                        this.textCounterpartId.Text = m_idParams.Counterpart.Value;
                        if (!m_idParams.Counterpart.IsLiteral)
                        {
                            this.textCounterpartId.Text = "=" + this.textCounterpartId.Text;
                        }
                    }

                    // set up InstrumentId
                    if (m_idParams.InstrumentId != null
                        && m_idParams.InstrumentId.Value != null)
                    {
                        this.textInstrumentId.Text = m_idParams.InstrumentId.Value;
                        if (!m_idParams.InstrumentId.IsLiteral)
                        {
                            this.textInstrumentId.Text = "=" + this.textInstrumentId.Text;
                        }
                    }

                    // Only a literal source is passed as the list selection; a non-literal one
                    // goes to the reference box below instead.
                    string sourceSelected = null;
                    if (m_idParams.Source != null && m_idParams.Source.IsLiteral)
                    {
                        sourceSelected = m_idParams.Source.Value;
                    }

                    // The list is filled only when the source panel is shown, so a hidden combo
                    // stays empty and Source then returns DEFAULT.
                    if (m_supportedIds.Contains("SOURCE"))
                    {
                        this.populateSourceList(sourceSelected);
                    }
                    
                    // A cell-reference source puts its reference text in the box and switches the
                    // reference button to cell-reference mode, which SourceIsCellReference reads.
                    if (m_idParams.Source != null && !m_idParams.Source.IsLiteral)
                    {
                        this.txtSourceIdReference.Text = m_idParams.Source.Value;
                        this.btnReferenceSourceId.CellReferenceMode = true;
                    }

                    string rankTypeSelected = null;
                    if (m_idParams.RankType != null && m_idParams.RankType.IsLiteral)
                    {
                        rankTypeSelected = m_idParams.RankType.Value;
                    }
                    
                    // Filling the rank type list selects an item, which through
                    // cmbRankType_SelectedValueChanged sets numRank.Maximum. The literal rank
                    // below is therefore compared against that rank type's maximum, not the
                    // designer's default of 20.
                    if (m_supportedIds.Contains("RANKTYPE"))
                    {
                        this.populateRankTypesList(rankTypeSelected);
                    }
                    
                    // As with source, a rank type held in a cell is kept as reference text, and
                    // the button is put into cell-reference mode.
                    if (m_idParams.RankType != null && !m_idParams.RankType.IsLiteral)
                    {
                        this.txtRankTypeReference.Text = m_idParams.RankType.Value;
                        this.btnReferenceRankType.CellReferenceMode = true;
                    }

                    if(m_idParams.Rank != null 
                        && !string.IsNullOrEmpty(m_idParams.Rank.Value))
                    {
                        if(m_idParams.Rank.IsLiteral)
                        {
                            // A rank that is not a whole number above zero leaves numRank at its
                            // current value.
                            int val;
                            // For example, with Maximum 10, a rank of "15" is stored as 10, "3" is
                            // stored as 3, and "0" or "abc" are ignored.
                            if (int.TryParse(m_idParams.Rank.Value, out val) && val > 0)
                            {
                                if (val > this.numRank.Maximum)
                                {
                                    this.numRank.Value = this.numRank.Maximum;
                                }
                                else
                                {
                                    this.numRank.Value = val;
                                }
                            }
                        }
                        else
                        {
                            // A non-literal rank is kept as the control's cell reference; the Rank
                            // property returns it when the control is in cell-reference mode.
                            this.numRank.CellReference = m_idParams.Rank.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds every available source value from the field configuration to the combo and selects
        /// the one whose Name matches the literal source, ignoring case. When none matches, the
        /// first entry is selected.
        /// </summary>
        private void populateSourceList(string selectedSource)
        {
            bool found = false;
            // Load Current Values
            ApiIdentifier sourceIdentifier = FieldConfig.getInstance(false).ApiIdentifiers.Find("SOURCE");
            if (sourceIdentifier != null && sourceIdentifier.AvailableValues != null)
            {
                foreach (ApiAvailableValue availableValue in sourceIdentifier.AvailableValues)
                {
                    // populate the selected item
                    int idx = this.cmbSourceId.Items.Add(availableValue);
                    // The match is tested against m_idParams.Source rather than the selectedSource
                    // argument, so a call with null still selects the parsed source if it is
                    // literal.
                    if (this.m_idParams.Source != null
                    && this.m_idParams.Source.IsLiteral
                    && !string.IsNullOrEmpty(this.m_idParams.Source.Value)
                    && availableValue.Name.Equals(this.m_idParams.Source.Value, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.cmbSourceId.SelectedIndex = idx;
                        found = true;
                    }
                }

                if (!found)
                {
                    this.cmbSourceId.SelectedIndex = 0;
                }
            }
        }

        /// <summary>
        /// Builds the rank type list: a "None" entry first, when the set has one, then each visible
        /// rank type permitted for the current client type. The entry whose RankType equals
        /// selectedRankType, ignoring case, is selected, or the first entry when there is no match.
        /// </summary>
        private void populateRankTypesList(string selectedRankType)
        {
            bool found = false;
            // None Option first:
            RankMaximum none = m_rankMaximums.findRankMaximum("None");
            ImageComboItem imageComboItem = null;
            if (none != null)
            {
                imageComboItem = new ImageComboItem();
                imageComboItem.Item = new AccountPerformanceDisplayItem(none);
                this.cmbRankType.Items.Add(imageComboItem);
            }

            // clientType stays null when there is no shared data; that null is passed on to
            // ClientTypePermitted unchanged.
            string clientType = null;
            if (AddinHelper.SharedData != null)
            {
                clientType = AddinHelper.SharedData.ClientType;
            }
            foreach (RankMaximum rankMax in ((Dictionary<string, RankMaximum>)m_rankMaximums).Values)
            {
                // A Hidden flag of true skips the entry; a null or false Hidden flag keeps it.
                if (rankMax.Hidden.HasValue && rankMax.Hidden.Value)
                {
                    continue;
                }

                if (rankMax.ClientTypePermitted(clientType))
                {
                    string rankType = rankMax.RankType;
                    Image img = null;
                    // The image only marks direction. For example, a rank type starting with
                    // "topby" in any case gets the up arrow, one starting with "BottomBy" gets the
                    // down arrow, and any other gets no image.
                    if (rankType.StartsWith(TOP_BY, StringComparison.InvariantCultureIgnoreCase))
                    {
                        img = Resources.up;
                    }
                    else if (rankType.StartsWith(BOTTOM_BY, StringComparison.InvariantCultureIgnoreCase))
                    {
                        img = Resources.down;
                    }
                    imageComboItem = new ImageComboItem();
                    AccountPerformanceDisplayItem displayItem = new AccountPerformanceDisplayItem(rankMax);
                    imageComboItem.Image = img;
                    imageComboItem.Item = displayItem;
                    int idx = this.cmbRankType.Items.Add(imageComboItem);
                    if (!string.IsNullOrEmpty(selectedRankType)
                    && rankType.Equals(selectedRankType, StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Setting SelectedIndex here raises the selection-changed handler, which
                        // raises numRank.Maximum to this rank type's limit.
                        this.cmbRankType.SelectedIndex = idx;
                        found = true;
                    }
                }
            }
            if (!found)
            {
                this.cmbRankType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// OK is enabled when any visible input has a value
        /// </summary>
        private void setOkButtonState()
        {
            // The Visible getter also reflects the parent panel, so inputs in hidden panels never
            // enable OK. A visible source combo enables OK on its own, as does a visible rank that
            // is either a plain number or holds a cell reference.
            btnOK.Enabled = ( (this.textMarketId.Visible && !string.IsNullOrEmpty(textMarketId.Text)) ||
                                    (this.textAccountId.Visible && !string.IsNullOrEmpty(textAccountId.Text)) ||
                                    (this.textCounterpartId.Visible && !string.IsNullOrEmpty(textCounterpartId.Text)) ||
                                    (this.textInstrumentId.Visible && !string.IsNullOrEmpty(textInstrumentId.Text)) ||
                                    (this.textMarketId.Visible && !string.IsNullOrEmpty(textMarketId.Text)) ||
                                    (this.txtSourceIdReference.Visible && !string.IsNullOrEmpty(this.txtSourceIdReference.Text)) ||
                                    this.cmbSourceId.Visible ||
                                    (this.numRank.Visible && (!this.numRank.CellReferenceMode || !string.IsNullOrEmpty(numRank.CellReference)))
                                );
        }

        /// <summary>
        /// Splits a plain identifier on ';'. For example, "M1;3;TopByX" sets the market to "M1",
        /// the rank to 3 and the rank type to "TopByX"; fields after the third are ignored. A value
        /// without ';' is taken to be an account id. Any exception is logged, and the inputs are
        /// left as filled so far.
        /// </summary>
        private void getValuesFromIdentifier()
        {
            try
            {
                string[] parts = m_idParams.Identifier.Value.Split(';');
                string rankType = null;
                string rankText = null;
                if (parts.Length > 1)
                {
                    // core identifier format is separated by ;
                    int pos = 0;
                    foreach (string val in parts)
                    {
                        switch (pos)
                        {
                            case 0:
                                this.textMarketId.Text = val;
                                break;
                            case 1:
                                // The rank is applied once the rank type list has set Maximum.
                                // A value that is not a number is ignored, and one outside the
                                // range is clamped.
                                rankText = val;
                                break;
                            case 2:
                                rankType = val;
                                break;
                            default:
                                break;
                        }
                        pos++;
                    }
                }
                else
                {
                    // is an account id
                    this.textAccountId.Text = m_idParams.Identifier.Value;
                }

                // Unlike the rank type list, the source list is never preselected from the
                // identifier here; it takes the parsed literal source, or else its first entry.
                if (this.m_supportedIds.Contains("SOURCE"))
                {
                    this.populateSourceList(null);
                }
                // The rank type list is always filled on this path, even if its panel is hidden,
                // so numRank.Maximum is set before the rank below is clamped.
                this.populateRankTypesList(rankType);

                decimal rank;
                if (rankText != null && decimal.TryParse(rankText, out rank))
                {
                    // Clamped into [Minimum, Maximum]. For example, with Minimum 1 and Maximum 20,
                    // "25" becomes 20 and "0" becomes 1.
                    this.numRank.Value = Math.Max(this.numRank.Minimum, Math.Min(rank, this.numRank.Maximum));
                }
            }
            catch (Exception exc)
            {
                AddinHelper.LogError(exc);
            }
        }

        /// <summary>
        /// Shows exactly one of the rank type reference box and the rank type combo, depending on
        /// the reference button's mode.
        /// </summary>
        private void setCellReferenceMode()
        {
            this.txtRankTypeReference.Visible = this.btnReferenceRankType.CellReferenceMode;
            this.cmbRankType.Visible = !this.btnReferenceRankType.CellReferenceMode;
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// The text-input fields mark a cell reference with a leading "=", while source, rank type
        /// and rank take the flag from their reference controls.
        /// </summary>
        public bool MarketIsCellReference
        {
            get { return textMarketId.Text.StartsWith("="); }
        }

        public bool AccountIsCellReference
        {
            get { return textAccountId.Text.StartsWith("="); }
        }

        public bool SourceIsCellReference
        {
            get { return this.btnReferenceSourceId.CellReferenceMode; }
        }

        public bool InstrumentIsCellReference
        {
            get { return textInstrumentId.Text.StartsWith("="); }
        }

        public bool CounterpartIsCellReference
        {
            get { return textCounterpartId.Text.StartsWith("="); }
        }

        public bool RankTypeIsCellReference
        {
            get { return btnReferenceRankType.CellReferenceMode; }
        }

        public bool RankIsCellReference
        {
            get { return numRank.CellReferenceMode; }
        }

        /// <summary>
        /// Returns the account text with its leading "=" removed when it is a cell reference, so
        /// "=C4" gives "C4" and "ACC1" is returned unchanged.
        /// </summary>
        public string Account
        {
            get
            {
                if (this.AccountIsCellReference)
                {
                    return this.textAccountId.Text.Remove(0, 1);
                }
                else
                {
                    return this.textAccountId.Text;
                }
            }
        }

        public string Counterpart
        {
            get
            {
                if (this.CounterpartIsCellReference)
                {
                    return this.textCounterpartId.Text.Remove(0, 1);
                }
                else
                {
                    return this.textCounterpartId.Text;
                }
            }
        }

        public string Instrument
        {
            get
            {
                if (this.InstrumentIsCellReference)
                {
                    return this.textInstrumentId.Text.Remove(0, 1);
                }
                else
                {
                    return this.textInstrumentId.Text;
                }
            }
        }

        /// <summary>
        /// In reference mode, returns the reference text as typed. Otherwise it returns the Name of
        /// the selected source. With nothing selected the cast yields null, the access throws, and
        /// the empty catch falls through to DEFAULT.
        /// </summary>
        public string Source
        {
            get
            {
                try
                {
                    if (this.SourceIsCellReference)
                    {
                        return txtSourceIdReference.Text;
                    }
                    else
                    {
                        ApiAvailableValue value = this.cmbSourceId.SelectedItem as ApiAvailableValue;
                        return value.Name;
                    }
                }
                catch
                {
                }
                return DEFAULT;
            }
        }

        public string Market
        {
            get
            {
                if (this.MarketIsCellReference)
                {
                    return this.textMarketId.Text.Remove(0, 1);
                }
                else
                {
                    return this.textMarketId.Text;
                }
            }
        }

        /// <summary>
        /// Returns the reference text in cell-reference mode, otherwise the RankType of the
        /// selected entry's rank maximum. It returns DEFAULT when the selection is not an
        /// AccountPerformanceDisplayItem or reading it throws.
        /// </summary>
        public string RankType
        {
            get
            {
                try
                {
                    if (RankTypeIsCellReference)
                    {
                        return txtRankTypeReference.Text;
                    }
                    else
                    {
                        ImageComboItem item = cmbRankType.SelectedItem as ImageComboItem;
                        if (item != null && item.Item is AccountPerformanceDisplayItem)
                        {
                            return ((AccountPerformanceDisplayItem)item.Item).RankMaximum.RankType.ToString();
                        }
                    }
                }
                catch
                {

                }
                return DEFAULT;
            }
        }


        /// <summary>
        /// The "#" format writes the decimal as a whole number without separators, so 7 gives "7".
        /// With the designer minimum of 1, the result is never empty.
        /// </summary>
        public string Rank
        {
            get
            {
                if (this.RankIsCellReference)
                {
                    return numRank.CellReference;
                }
                else
                {
                    return String.Format("{0:#}", this.numRank.Value);
                }
            }
        }
        #endregion

        #region Static Methods

        #endregion

        #region Delegates, Events

        /// <summary>
        /// Validate input when the market text changes
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void txtMarketId_TextChanged(object sender, EventArgs e)
        {
            // The market input holds free text, so each edit may change whether any visible input
            // has a value.
            setOkButtonState();
        }

        private void textAccountId_IdentifierTextChanged(object sender, EventArgs e)
        {
            setOkButtonState();
        }

        private void textInstrumentId_IdentifierTextChanged(object sender, EventArgs e)
        {
            setOkButtonState();
        }

        private void textCounterpartId_IdentifierTextChanged(object sender, EventArgs e)
        {
            setOkButtonState();
        }

        /// <summary>
        /// Re-evaluates OK like the other identifier inputs.
        /// </summary>
        private void textSourceId_IdentifierTextChanged(object sender, EventArgs e)
        {
            setOkButtonState();
        }

        /// <summary>
        /// After updating OK, raises the rank ceiling to the selected rank type's maximum ranking.
        /// Entries without a rank maximum leave numRank.Maximum unchanged.
        /// </summary>
        private void cmbRankType_SelectedValueChanged(object sender, EventArgs e)
        {
            setOkButtonState();
            ImageComboItem imageComboItem = cmbRankType.SelectedItem as ImageComboItem;
            AccountPerformanceDisplayItem displayItem = imageComboItem.Item as AccountPerformanceDisplayItem;
            if (displayItem != null && displayItem.RankMaximum != null)
            {
                this.numRank.Maximum = displayItem.RankMaximum.MaximumRanking;
            }
        }

        /// <summary>
        /// Toggles between reference box and combo, then re-checks OK, since a reference box that
        /// is shown but empty does not enable it.
        /// </summary>
        private void btnReferenceRankType_ModeChanged(object sender, EventArgs e)
        {
            this.txtRankTypeReference.Visible = this.btnReferenceRankType.CellReferenceMode;
            this.cmbRankType.Visible = !this.btnReferenceRankType.CellReferenceMode;
            setOkButtonState();
        }

        /// <summary>
        /// Copies the chosen cell reference into the read-only display box that the RankType
        /// property returns in reference mode.
        /// </summary>
        private void btnReferenceRankType_CellReferenceChanged(object sender, StringEventArgs e)
        {
            this.txtRankTypeReference.Text = e.Value;
            // Need to do this since the above update so Okay must be recalled and the
            // user not need to move within the field for the button state to be updated.
            setOkButtonState();
        }

        /// <summary>
        /// Raised by the source combo's index changes; only the OK state depends on it.
        /// </summary>
        private void cmbSourceId_SelectedValueChanged(object sender, EventArgs e)
        {
            setOkButtonState();
        }

        private void btnReferenceSourceId_CellReferenceChanged(object sender, StringEventArgs e)
        {
            // The chosen cell reference is what the Source property returns while the button is in
            // reference mode.
            this.txtSourceIdReference.Text = e.Value;
            // Need to do this since the above update so Okay must be recalled and the
            // user not need to move within the field for the button state to be updated.
            this.setOkButtonState();
        }

        /// <summary>
        /// Shows the source reference box or the source combo, never both. Re-checking OK matters
        /// because a visible combo enables OK on its own, while the reference box needs text.
        /// </summary>
        private void btnReferenceSourceId_ModeChanged(object sender, EventArgs e)
        {
            this.txtSourceIdReference.Visible = this.btnReferenceSourceId.CellReferenceMode;
            this.cmbSourceId.Visible = !this.btnReferenceSourceId.CellReferenceMode;
            this.setOkButtonState();
        }
        #endregion
    }
}
