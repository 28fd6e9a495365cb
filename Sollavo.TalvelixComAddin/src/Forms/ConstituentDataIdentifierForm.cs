using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Sollavo.TalvelixComAddin.Controls;
using Sollavo.TalvelixApiCommon.DataModel;

namespace Sollavo.TalvelixComAddin.Forms
{
    /// <summary>
    /// Data Constituents Identifier Form - Responsible for selecting a rank of a constituent
    /// </summary>
    public partial class ConstituentDataIdentifierForm : Form
    {
        private const string TOP_BY = "TopBy";
        private const string BOTTOM_BY = "BottomBy";
        public const string DEFAULT = "<Default>";

        private RankMaximumSet m_rankMaximums;
        private TalvelixFormulaParams m_idParams;

        /// <summary>
        /// Parses the incoming identifier into m_idParams. TextBoxValueIsLiteral decides whether
        /// the whole string is taken as literal text or as a reference.
        /// </summary>
        public ConstituentDataIdentifierForm(RankMaximumSet rankTypes, string currentId)
        {
            InitializeComponent();
            AddinHelper.ScaleControls(this);
            if (!this.DesignMode)
            {
                this.m_rankMaximums = rankTypes;
                m_idParams = new TalvelixFormulaParams();
                bool isLiteral = TalvelixFormulaParams.TextBoxValueIsLiteral(currentId);
                TalvelixFormulaParams.FromIdentifierString(m_idParams, currentId, isLiteral);	// Parse the current identifier
            }
        }

        private void ConstituentDataIdentifierForm_Load(object sender, EventArgs e)
        {
            txtRankTypeReference.ForeColor = AddinHelper.REFERENCE_COLOUR;
            if (!this.DesignMode && m_idParams != null)
            {
                // A literal identifier with no "=" is the older combined form. It is split by
                // GetValuesFromIdentifier instead of being read from the separate market, rank and
                // rank type parameters.
                if (m_idParams.Identifier != null && !string.IsNullOrEmpty(m_idParams.Identifier.Value) && m_idParams.Identifier.IsLiteral && !m_idParams.Identifier.Value.Contains("="))
                {
                    // Enter legacy mode (use identifier text box)
                    GetValuesFromIdentifier();
                }
                else
                {
                    // Split up identifier into 3 parts - market, rank and rankType
                    if (m_idParams.Market != null && m_idParams.Market.Value != null)
                    {
                        // A market given by cell reference is shown with a leading "=".
                        // MarketIsCellReference and Market rely on that prefix, so a reference of
                        // A1 shows as "=A1" and Market returns "A1".
                        this.txtMarketId.Text = m_idParams.Market.Value;
                        if (!m_idParams.Market.IsLiteral)
                        {
                            this.txtMarketId.Text = "=" + this.txtMarketId.Text;
                        }
                    }

                    // Only a literal rank type can preselect a combo entry. A referenced one
                    // leaves the default entry selected behind the reference box.
                    string selectedRankType = null;
                    if (m_idParams.RankType != null && m_idParams.RankType.IsLiteral)
                    {
                        selectedRankType = m_idParams.RankType.Value;
                    }
                    // The list is filled before the rank is set. Selecting a rank type sets
                    // numRank.Maximum, so the clamp below uses that type's maximum rather than the
                    // designer's 20.
                    PopulateRankTypesList(selectedRankType);

                    if (m_idParams.RankType != null && !m_idParams.RankType.IsLiteral)
                    {
                        this.txtRankTypeReference.Text = m_idParams.RankType.Value;
                        this.btnReferenceRankType.CellReferenceMode = true;
                    }

                    if (m_idParams.Rank != null && !string.IsNullOrEmpty(m_idParams.Rank.Value))
                    {
                        if (m_idParams.Rank.IsLiteral)
                        {
                            // A rank that is not a whole number above zero leaves the rank
                            // unchanged, and values above the maximum are clamped, so 50 with a
                            // maximum of 10 gives 10.
                            int val;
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
                            this.numRank.CellReference = m_idParams.Rank.Value;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Populate the rank types list
        /// </summary>
        /// <param name="selectedRankType">Rank Type which should be selected</param>
        private void PopulateRankTypesList(string selectedRankType)
        {
            // The "None" entry, when present, is added first so that index 0 is the default used
            // by the fallback at the end.
            bool found = false;

            // Add Default - None
            RankMaximum rankMaximum = m_rankMaximums.findRankMaximum("None");
            ImageComboItem item;
            if (rankMaximum != null)
            {
                item = new ImageComboItem();
                item.Item = new ConstituentDisplayItem(rankMaximum);
                this.cmbRankType.Items.Add(item);
            }

            // With no shared data the client type stays null, and ClientTypePermitted decides what
            // null allows.
            string clientType = null;
            if (AddinHelper.SharedData != null)
            {
                clientType = AddinHelper.SharedData.ClientType;
            }

            // Populate the combo box with a collection of rank types (excluding None as we are adding that already)
            foreach (RankMaximum rankMax in m_rankMaximums.Values)
            {
                // Exclude Hidden
                if (rankMax.Hidden.HasValue)
                {
                    // A null Hidden counts as visible; only an explicit true skips the entry.
                    if (rankMax.Hidden.Value)
                    {
                        continue;
                    }
                }

                // Exclude unpermitted client types
                if (rankMax.ClientTypePermitted(clientType))
                {
                    string rankTypeName = rankMax.RankType;

                    // Image
                    Image image = null;
                    // Rank type names carry the prefix without a space ("TopBy", "BottomBy"),
                    // compared ignoring case. Other names get no icon.
                    if (rankTypeName.StartsWith(TOP_BY, StringComparison.InvariantCultureIgnoreCase))
                    {
                        image = Resources.up;
                    }
                    else if (rankTypeName.StartsWith(BOTTOM_BY, StringComparison.InvariantCultureIgnoreCase))
                    {
                        image = Resources.down;
                    }

                    item = new ImageComboItem();
                    ConstituentDisplayItem displayItem = new ConstituentDisplayItem(rankMax);
                    item.Image = image;
                    item.Item = displayItem;

                    int index = this.cmbRankType.Items.Add(item);

                    // Select the item if defined
                    if (!string.IsNullOrEmpty(selectedRankType)
                    && rankTypeName.Equals(selectedRankType, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.cmbRankType.SelectedIndex = index;
                        found = true;
                    }
                }
            }

            // If not found set to default
            if (!found)
            {
                // Falls back to the first entry, which is <Default> when a "None" maximum exists.
                this.cmbRankType.SelectedIndex = 0;
            }
        }

        /// <summary>
        /// Legacy mode - populate the identifier text boxes values from current identifier value
        /// </summary>
        private void GetValuesFromIdentifier()
        {
            try
            {
                // The legacy form is "market;rank;rankType". For example, "MKT;5;TopByVolume"
                // gives market MKT, rank 5 and rank type TopByVolume. Parts after the third are
                // ignored, and a string with no ";" is taken as the market alone.
                string[] idParts = this.m_idParams.Identifier.Value.Split(new char[] { ';' });
                string selectedRankType = null;
                string rankText = null;
                if (idParts.Length > 1)
                {
                    int i = 0;
                    foreach (string idPart in idParts)
                    {
                        switch (i)
                        {
                            case 0:
                                this.txtMarketId.Text = idPart;
                                break;
                            case 1:
                                // The rank is applied once the rank type list has set Maximum.
                                rankText = idPart;
                                break;
                            case 2:
                                selectedRankType = idPart;
                                break;
                        }
                        i++;
                    }
                }
                else
                {
                    this.txtMarketId.Text = this.m_idParams.Identifier.Value;
                }

                PopulateRankTypesList(selectedRankType);

                // A value that is not a number is ignored, and one outside the range is clamped.
                decimal rank;
                if (rankText != null && decimal.TryParse(rankText, out rank))
                {
                    this.numRank.Value = Math.Max(this.numRank.Minimum, Math.Min(rank, this.numRank.Maximum));
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Sets the "OK" button state
        /// </summary>
        private void SetOkButtonState()
        {
            // Only the market is required, because rank and rank type always hold some value.
            btnOK.Enabled = !string.IsNullOrEmpty(txtMarketId.Text);
        }

        /// <summary>
        /// Returns whether or not the market identifier is a cell reference
        /// </summary>
        public bool MarketIsCellReference
        {
            get
            {
                return this.txtMarketId.Text.StartsWith("=");
            }
        }

        /// <summary>
        /// Returns whether or not the rank type identifier is a cell reference
        /// </summary>
        public bool RankTypeIsCellReference
        {
            get
            {
                return this.btnReferenceRankType.CellReferenceMode;
            }
        }

        /// <summary>
        /// Returns whether or not the rank is a cell reference
        /// </summary>
        public bool RankIsCellReference
        {
            get
            {
                return this.numRank.CellReferenceMode;
            }
        }

        /// <summary>
        /// Returns the value of the market control
        /// </summary>
        public string Market
        {
            get
            {
                if (MarketIsCellReference)
                {
                    return this.txtMarketId.Text.Remove(0, 1);
                }
                
                return this.txtMarketId.Text;
            }
        }

        /// <summary>
        /// Returns the value of the rank type control
        /// </summary>
        public string RankType
        {
            get
            {
                // Any failure, or no usable selection, yields DEFAULT.
                try
                {
                    if (RankTypeIsCellReference)
                    {
                        return this.txtRankTypeReference.Text;
                    }
                    else
                    {
                        ImageComboItem item = this.cmbRankType.SelectedItem as ImageComboItem;
                        if (item != null && item.Item is ConstituentDisplayItem)
                        {
                            // Returns the raw rank type name, not the display text with the Top By
                            // or Bottom By prefix removed.
                            return ((ConstituentDisplayItem)item.Item).RankMaximum.RankType.ToString();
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
        /// Returns the value of the rank control
        /// </summary>
        public string Rank
        {
            get
            {
                if (RankIsCellReference)
                {
                    return numRank.CellReference;
                }
                else
                {
                    // "{0:#}" drops decimals, so 5 becomes "5". It would render zero as an empty
                    // string, but the designer sets Minimum to 1.
                    return string.Format("{0:#}", numRank.Value);
                }
            }
        }

        private void txtMarketId_TextChanged(object sender, EventArgs e)
        {
            SetOkButtonState();
        }

        /// <summary>
        /// Combo box rank type value has changed
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void cmbRankType_SelectedValueChanged(object sender, EventArgs e)
        {
            SetOkButtonState();
            // Every combo entry is an ImageComboItem, so the cast holds. The rank's upper limit
            // follows the selected type's MaximumRanking.
            ConstituentDisplayItem item = ((ImageComboItem) cmbRankType.SelectedItem).Item as ConstituentDisplayItem;
            if (item != null && item.RankMaximum != null)
            {
                numRank.Maximum = item.RankMaximum.MaximumRanking;
            }
        }

        /// <summary>
        /// Display the combo box or cell reference text box based on the button state
        /// </summary>
        private void SetCellReferenceMode()
        {
            // The combo and the reference text box sit at the same position, so exactly one of
            // them is shown.
            this.txtRankTypeReference.Visible = this.btnReferenceRankType.CellReferenceMode;
            this.cmbRankType.Visible = !this.btnReferenceRankType.CellReferenceMode;
        }

        private void btnReferenceRankType_ModeChanged(object sender, EventArgs e)
        {
            SetCellReferenceMode();
        }

        private void btnReferenceRankType_CellReferenceChanged(object sender, StringEventArgs e)
        {
            this.txtRankTypeReference.Text = e.Value;
        }
    }
}
