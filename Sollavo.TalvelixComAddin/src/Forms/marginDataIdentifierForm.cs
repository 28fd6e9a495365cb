/*
 * Dialog that builds a margin identifier from an entity plus either an instrument or a rank with a
 * rank type. Each of these can be a literal value or a cell reference, and a text field marks a
 * reference with a leading "=". The constructor parses the incoming id into m_idParams. The Load
 * handler then fills the controls, either by splitting an older semicolon-separated identifier or
 * from the separate parameters. The rank type list must be filled before a rank is applied,
 * because selecting a rank type sets the rank maximum. Every input change funnels into
 * SetOkButtonState, and the public properties expose the result.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixComAddin.Controls;

namespace Sollavo.TalvelixComAddin.Forms
{
    public partial class MarginDataIdentifierForm
        : Form
    {
        /// <summary>
        /// Prefixes of RankMaximum.RankType keys, written without a space, that choose the up or
        /// down arrow image. Display names use the spaced forms instead.
        /// </summary>
        private const string TOP_BY = "TopBy";
        private const string BOTTOM_BY = "BottomBy";
        /// <summary>
        /// Returned by RankType when no rank type can be read from the drop-down.
        /// </summary>
        public const string DEFAULT = "<Select...>";

        /// <summary>
        /// Source of the drop-down entries. Hidden entries and entries the client type does not
        /// permit are skipped when listing.
        /// </summary>
        private RankMaximumSet m_rankMaximums;

        /// <summary>
        /// Identifier parts parsed from the constructor's id. They are read only while the form
        /// loads.
        /// </summary>
        private TalvelixFormulaParams m_idParams;

        public MarginDataIdentifierForm(RankMaximumSet rankTypes, string currentId)
        {
            InitializeComponent();
            AddinHelper.ScaleControls(this);

            if (!DesignMode)
            {
                m_rankMaximums = rankTypes;
                m_idParams = new TalvelixFormulaParams();

                // The literal test runs on the raw id, and its result tells FromIdentifierString
                // how to read it.
                bool literal = TalvelixFormulaParams.TextBoxValueIsLiteral(currentId);
                TalvelixFormulaParams.FromIdentifierString(m_idParams, currentId, literal);
            }
        }

        private void MarginDataIdentifierForm_Load(object sender, EventArgs e)
        {
            txtRankTypeReference.ForeColor = AddinHelper.REFERENCE_COLOUR;

            if (!DesignMode)
            {
                // Instrument mode is the default. The code below switches to rank mode only when
                // it finds a rank.
                rbInstrument.Checked = true;
                if (m_idParams != null)
                {
                    //Maintain backward comptabiity by parsing the formula if
                    //there is no instrumentid stored.
                    if (m_idParams.Identifier != null && !string.IsNullOrEmpty(m_idParams.Identifier.Value) && m_idParams.Identifier.IsLiteral && !m_idParams.Identifier.Value.Contains("="))
                    {
                        // Only a non-empty literal without "=" takes this path. Cell references
                        // and formula forms fall through to the separate parameters.
                        GetValuesFromIdentifier();
                    }
                    else
                    {
                        if (m_idParams.Entity != null && m_idParams.Entity.Value != null)
                        {
                            this.txtEntity.Text = m_idParams.Entity.Value;

                            // A cell reference gets its "=" back for display, so reference B2
                            // shows as "=B2". The Entity property strips it again.
                            if (!m_idParams.Entity.IsLiteral) this.txtEntity.Text = "=" + this.txtEntity.Text;
                        }

                        if (m_idParams.InstrumentId != null && (m_idParams.InstrumentId.Value != null))
                        {
                            string txtInstrumentValue = m_idParams.InstrumentId.Value;
                            // A literal instrument with a known id type is shown as type=value, so
                            // type ISIN and value X appear as "ISIN=X". This has no leading "=",
                            // so it still counts as a literal.
                            if (m_idParams.InstrumentId.IsLiteral && m_idParams.InstrumentIdType != null &&
                                (m_idParams.InstrumentIdType.Value != null) &&
                                !m_idParams.InstrumentIdType.Value.Equals("ANY"))
                                txtInstrumentValue = String.Format("{0}={1}", m_idParams.InstrumentIdType.Value, txtInstrumentValue);

                            if (!m_idParams.InstrumentId.IsLiteral) txtInstrumentValue = "=" + txtInstrumentValue;
                            this.txtInstrument.Text = txtInstrumentValue;
                            rbInstrument.Checked = true;
                        }

                        // Only a literal rank type is looked up in the list. A reference leaves
                        // ranktype null, so the first entry is selected and the reference text
                        // goes into the text box below.
                        string ranktype = null;
                        if (m_idParams.RankType != null)
                        {
                            if (m_idParams.RankType.IsLiteral)
                            {
                                ranktype = m_idParams.RankType.Value;
                            }
                        }

                        // The list is filled before the rank is set. Selecting a rank type runs
                        // cmbRankType_SelectedValueChanged, which sets the numRank.Maximum used by
                        // the clamp below.
                        PopulateRankTypesList(ranktype);

                        if (m_idParams.RankType != null && !m_idParams.RankType.IsLiteral)
                        {
                            this.txtRankTypeReference.Text = m_idParams.RankType.Value;
                            this.btnReferenceRankType.CellReferenceMode = true;
                        }

                        if (m_idParams.Rank != null && !String.IsNullOrEmpty(m_idParams.Rank.Value))
                        {
                            if (m_idParams.Rank.IsLiteral)
                            {
                                int num;
                                // A failed parse leaves num at 0, so nothing changes. "25" with a
                                // maximum of 20 sets 20.
                                Int32.TryParse(m_idParams.Rank.Value, out num);
                                if (num > 0)
                                {
                                    if (num > this.numRank.Maximum)
                                        this.numRank.Value = this.numRank.Maximum;
                                    else
                                        this.numRank.Value = num;
                                }
                            }
                            else
                                this.numRank.CellReference = m_idParams.Rank.Value;

                            // Any rank value switches to rank mode, overriding the instrument mode
                            // chosen earlier.
                            rbRank.Checked = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Fills and selects the given rank type in the rank type drop-down.
        /// </summary>
        /// <param name="selectedRankType">The rank type to select, or null for
        /// the first one.</param>
        private void PopulateRankTypesList(string selectedRankType)
        {
            bool selectionMade = false;
            // The "None" entry, when found, is added first, so the fallback to index 0 selects it.
            // MarginDisplayItem shows it as "<Select...>".
            var rankMax = this.m_rankMaximums.findRankMaximum("None");

            ImageComboItem img = null;
            if (rankMax != null)
            {
                img = new ImageComboItem();
                MarginDisplayItem marginItem = new MarginDisplayItem(rankMax);
                img.Item = marginItem;
                this.cmbRankType.Items.Add(img);
            }

            // Without SharedData the client type stays null, and ClientTypePermitted alone decides
            // what that allows.
            string clientType = null;
            if (AddinHelper.SharedData != null)
            {
                clientType = AddinHelper.SharedData.ClientType;
            }
            foreach (RankMaximum value in this.m_rankMaximums.Values)
            {
                // An entry is skipped only when Hidden is explicitly true. A null value counts as
                // visible.
                if (value.Hidden.HasValue && value.Hidden.Value)
                    continue;

                if (value.ClientTypePermitted(clientType))
                {
                    string key = value.RankType;

                    Image image = null;
                    // The image is chosen from the key, not the display name: "TopByMargin" gets
                    // the up arrow, and keys with neither prefix get no image.
                    if (key.StartsWith(TOP_BY, StringComparison.InvariantCultureIgnoreCase))
                        image = global::Sollavo.TalvelixComAddin.Resources.up;
                    else if (key.StartsWith(BOTTOM_BY, StringComparison.InvariantCultureIgnoreCase))
                        image = global::Sollavo.TalvelixComAddin.Resources.down;

                    img = new ImageComboItem();
                    MarginDisplayItem marginItem = new MarginDisplayItem(value);
                    img.Image = image;
                    img.Item = marginItem;
                    int index = this.cmbRankType.Items.Add(img);

                    //Find the selected item.
                    if (!string.IsNullOrEmpty(selectedRankType)
                        && key.Equals(selectedRankType, StringComparison.InvariantCultureIgnoreCase))
                    {
                        this.cmbRankType.SelectedIndex = index;
                        selectionMade = true;
                    }
                }
            }
            // With no match, or no requested type, the first item is selected.
            if (!selectionMade) 
                this.cmbRankType.SelectedIndex = 0;
        }

        /// <summary>
        /// Parse out information in the string into seperate parts.
        /// </summary>
        private void GetValuesFromIdentifier()
        {
            try
            {
                // "F1;AB12" gives entity F1 and instrument AB12. "F1;3;TopByX" gives entity F1,
                // rank "3" and rank type TopByX. Parts after the third are ignored.
                string[] ids = this.m_idParams.Identifier.Value.Split(new char[] { ';' });
                string ranktype = null;
                string rankText = null;

                if (ids.Length > 1)
                {

                    int i = 0;
                    foreach (string id in ids)
                    {
                        switch (i++)
                        {
                            case 0:
                                //Set the entity.
                                this.txtEntity.Text = id;
                                break;
                            case 1:
                                // Exactly two parts make the second part an instrument. Three or
                                // more parts make it a rank.
                                if (ids.Length == 2)
                                {
                                    this.txtInstrument.Text = id;
                                    rbInstrument.Checked = true;
                                }
                                else
                                {
                                    // The rank is applied once the rank type list has set
                                    // Maximum.
                                    rankText = id;
                                    rbRank.Checked = true;
                                }
                                break;
                            case 2:
                                ranktype = id;
                                break;
                            default:
                                break;
                        }
                    }
                }
                else
                {
                    // With a single part, only the entity is filled, taken from the parsed
                    // parameters.
                    this.txtEntity.Text = this.m_idParams.Entity.Value;
                }

                // A null ranktype selects the first entry in the list.
                this.PopulateRankTypesList(ranktype);

                // Non-numeric or too small text keeps the current value. A larger value is
                // clamped to the maximum.
                decimal rank;
                if (rankText != null && Decimal.TryParse(rankText, out rank) && rank >= this.numRank.Minimum)
                    this.numRank.Value = Math.Min(rank, this.numRank.Maximum);
            }
            catch (Exception ex)
            {
                // Any failure is logged and swallowed, so the controls keep whatever was filled
                // before the error.
                AddinHelper.LogError(ex);
            }
        }

        /// <summary>
        /// Enables only the inputs of the checked mode and greys the combo background outside rank
        /// mode. The entity field is never touched. A mode switch raises CheckedChanged on both
        /// radio buttons, so this runs twice per switch.
        /// </summary>
        private void ChangeRadioButtonMode()
        {
            this.txtInstrument.Enabled = rbInstrument.Checked;
            this.txtRankTypeReference.Enabled = rbRank.Checked;
            this.btnReferenceRankType.Enabled = rbRank.Checked;
            this.numRank.Enabled = rbRank.Checked;
            this.cmbRankType.Enabled = rbRank.Checked;
            this.cmbRankType.BackColor = rbRank.Checked ? Color.FromName(KnownColor.Window.ToString()) : Color.FromName(KnownColor.Control.ToString());
            SetOkButtonState();
        }

        #region Self Event Handlers
        /// <summary>
        /// OK needs a non-empty entity. In instrument mode it also needs an instrument. In rank
        /// mode it needs a rank and a rank type other than "None" (any case).
        /// </summary>
        private void SetOkButtonState()
        {
            bool gotIdentifier = false;

            if (rbInstrument.Checked)
            {
                gotIdentifier = !String.IsNullOrEmpty(this.Instrument);
            }
            else
            {
                gotIdentifier = !string.IsNullOrEmpty(this.Rank) && !string.IsNullOrEmpty(this.RankType) && !this.RankType.Equals("None", StringComparison.InvariantCultureIgnoreCase);
            }

            btnOK.Enabled = gotIdentifier && !string.IsNullOrEmpty(this.Entity);
        }
        #endregion

        #region Properties
        /// <summary>
        /// A leading "=" marks a cell reference. The value properties strip it.
        /// </summary>
        public bool EntityIsCellReference
        {
            get
            {
                return this.txtEntity.Text.StartsWith("=");
            }
        }

        public bool InstrumentIsCellReference
        {
            get
            {
                return this.txtInstrument.Text.StartsWith("=");
            }
        }

        /// <summary>
        /// Unlike entity and instrument, reference mode here comes from the button's state, not
        /// from an "=" prefix.
        /// </summary>
        public bool RankTypeIsCellReference
        {
            get { return this.btnReferenceRankType.CellReferenceMode; }
        }
        public bool RankIsCellReference
        {
            get { return this.numRank.CellReferenceMode; }
        }

        public string Entity
        {
            get 
            { 
                if (this.EntityIsCellReference)
                {
                    // "=B2" returns "B2", and a literal is returned unchanged.
                    return this.txtEntity.Text.Remove(0, 1);
                }
                else
                {
                    return this.txtEntity.Text;
                }
            }
        }

        public string Instrument
        {
            get
            {
                if (this.InstrumentIsCellReference)
                {
                    return this.txtInstrument.Text.Remove(0, 1);
                }
                else
                {
                    return this.txtInstrument.Text;
                }
            }
        }

        /// <summary>
        /// In reference mode this returns the reference text as entered. Otherwise it returns the
        /// selected item's RankType key rather than its display name. It falls back to DEFAULT when
        /// nothing usable is selected or reading throws.
        /// </summary>
        public string RankType
        {
            get
            {
                try
                {
                    if (this.RankTypeIsCellReference)
                    {
                        return this.txtRankTypeReference.Text;
                    }

                    ImageComboItem ici = this.cmbRankType.SelectedItem as ImageComboItem;
                    if (ici != null && ici.Item is MarginDisplayItem)
                    {
                        return ((MarginDisplayItem)(ici.Item)).RankMaximum.RankType.ToString();
                    }
                }
                catch
                {
                }

                return DEFAULT;
            }
        }

        public string Rank
        {
            get
            {
                if (this.RankIsCellReference)
                {
                    return this.numRank.CellReference;
                }
                else
                {
                    // "{0:#}" writes a whole number, so 3 gives "3". A zero would give an empty
                    // string, which SetOkButtonState treats as missing.
                    return String.Format("{0:#}", this.numRank.Value);
                }
            }
        }


        /// <summary>
        /// Only rbInstrument is checked, so any other state reports Rank.
        /// </summary>
        public MarginFormMode Mode
        {
            get
            {
                if (rbInstrument.Checked)
                {
                    return MarginFormMode.Instrument;
                }
                else
                {
                    return MarginFormMode.Rank;
                }
            }
        }
        #endregion

        /// <summary>
        /// Each edit in an input field re-evaluates whether OK can be pressed.
        /// </summary>
        private void txtInstrument_TextChanged(object sender, EventArgs e)
        {
            this.SetOkButtonState();
        }

        private void txtEntity_TextChanged(object sender, EventArgs e)
        {
            this.SetOkButtonState();
        }

        private void txtRankTypeReference_TextChanged(object sender, EventArgs e)
        {
            this.SetOkButtonState();
        }

        private void cmbRankType_SelectedValueChanged(object sender, EventArgs e)
        {
            this.SetOkButtonState();
            // The rank limit follows the chosen type, so selecting a type whose MaximumRanking is
            // 10 sets the upper bound to 10.
            MarginDisplayItem mgDispItem = ((ImageComboItem)this.cmbRankType.SelectedItem).Item as MarginDisplayItem;
            if (mgDispItem != null && mgDispItem.RankMaximum != null)
            {
                this.numRank.Maximum = mgDispItem.RankMaximum.MaximumRanking;
            }
        }

        private void SetCellReferenceMode()
        {
            // The reference text box and the combo occupy the same spot, so only one of them is
            // shown at a time.
            this.txtRankTypeReference.Visible = this.btnReferenceRankType.CellReferenceMode;
            this.cmbRankType.Visible = !this.btnReferenceRankType.CellReferenceMode;
            this.SetOkButtonState();
        }

        private void btnReferenceRankType_ModeChanged(object sender, EventArgs e)
        {
            SetCellReferenceMode();
        }

        private void btnReferenceRankType_CellReferenceChanged(object sender, StringEventArgs e)
        {
            // Setting the text raises TextChanged, which refreshes the OK button.
            this.txtRankTypeReference.Text = e.Value;
        }

        private void rbInstrument_CheckedChanged(object sender, EventArgs e)
        {
            ChangeRadioButtonMode();
        }

        private void rbRank_CheckedChanged(object sender, EventArgs e)
        {
            ChangeRadioButtonMode();
        }
    }
}
