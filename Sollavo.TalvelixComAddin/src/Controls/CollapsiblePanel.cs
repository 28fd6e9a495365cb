/*
 * Shows a clickable header that expands or collapses a body of query options (date, modifier and
 * filter) for the currently selected API properties. Callers assign SelectedProperties and then
 * call HandleSelectionChange. That call keeps only the modifiers and filters every property
 * shares, fills the type combos, and adds or removes the Date, Modifier and Filter entries of
 * cmbOptions, whose selection decides which of the three option panels is shown. An
 * Application.Idle handler recomputes most Enabled states from the current selections on every
 * idle pass. GetSingleDate, GetFilter and GetModifier read those controls back as parameter text,
 * while SetDateOptions, SetModifier and SetFilter load existing parameters into them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using NSpring.Logging;
using Sollavo.Util;
using System.ComponentModel.Design;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Text.RegularExpressions;

namespace Sollavo.TalvelixComAddin.Controls
{
    public partial class CollapsiblePanel : UserControl
    {
        #region Declarations
        /// <summary>
        /// Kept so the getter can return what was set; the setter also paints pnlHeader at once.
        /// </summary>
        private Color m_headerColor = Color.White;
        /// <summary>
        /// Expanded state; the header text, link colours and arrow image are all chosen from it,
        /// and each header text setter only updates the label while this flag matches the state its
        /// text belongs to.
        /// </summary>
        private bool m_showPanel = false;
        private Color m_showPanelLabelColor = Color.FromArgb(0, 153, 62);
        private Color m_hidePanelLabelColor = Color.FromArgb(38, 91, 63);
        private string m_showPanelHeaderText = "Show Panel";
        private string m_hidePanelHeaderText = "Hide Panel";
        /// <summary>
        /// Together with EXCLUDETYPE_CLIENT this forms the title "EXCLUDE: Client" that
        /// btnAddToFilter_Click watches for; on its own it is also the filter name that
        /// HandleSelectionChange drops when client data visibility is off.
        /// </summary>
        private const string TYPE_EXCLUDE = "EXCLUDE";
        private const string EXCLUDETYPE_CLIENT = "Client";
        /// <summary>
        /// Indexes into imageList1, whose entries 3 and 4 are keyed collapse_down.png and
        /// expand_up.png.
        /// </summary>
        private const int IMG_COLLAPSE = 3;
        private const int IMG_EXPAND = 4;
        /// <summary>
        /// Compared case-insensitively with modifier names when HandleSelectionChange works out
        /// m_maxModifierRange.
        /// </summary>
        private const string INDEX_MODIFIER = "INDEX";
        /// <summary>
        /// showOptionPanel compares the selected cmbOptions item's text with these names to choose
        /// a panel, so they must match the names passed to AddOptionToList and
        /// RemoveOptionFromList.
        /// </summary>
        private const string OPTION_DATE = "Date";
        private const string OPTION_MODIFIER = "Modifier";
        private const string OPTION_FILTER = "Filter";
        /// <summary>
        /// The control's own copy of the caller's list; an empty list makes Application_Idle
        /// disable every modifier and filter input.
        /// </summary>
        private List<ApiProperty> m_selectedProperties = new List<ApiProperty>();
        /// <summary>
        /// Null when no INDEX modifier applies to the selection or when the modifier option is
        /// dropped.
        /// </summary>
        private Nullable<int> m_maxModifierRange;
        /// <summary>
        /// DateTime.MinValue marks "not fetched yet"; EarliestDate and LatestDate only query while
        /// it holds, and Reset puts both fields back to it.
        /// </summary>
        private DateTime m_earliestDate = DateTime.MinValue;
        private DateTime m_latestDate = DateTime.MinValue;

        /// <summary>
        /// Raised when the Show/Hide state of this control changes.
        /// </summary>
        public event EventHandler ShowHideStatusChange;
        #endregion

        #region Constructor
        public CollapsiblePanel()
        {
            InitializeComponent();
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns the maximum range of the INDEX modifier for the currently selected
        /// series or null if not applicable or if no valid series is selected
        /// </summary>
        public Nullable<int> MaxModifierRange
        {
            get { return m_maxModifierRange; }
            set { m_maxModifierRange = value; }
        }        

        /// <summary>
        /// Gets or sets the header text shown while the panel is hidden.
        /// </summary>
        public string ShowPanelHeaderText
        {
            set 
            {
                // The label only changes while collapsed, because the expanded state shows
                // HidePanelHeaderText; otherwise the new text appears the next time ShowPanel is
                // set to false.
                m_showPanelHeaderText = value;
                if (!m_showPanel)
                {
                    lnkShowHide.Text = m_showPanelHeaderText;
                }
            }

            get { return m_showPanelHeaderText; }
        }

        /// <summary>
        /// Gets or sets the header text shown while the panel is visible.
        /// </summary>
        public string HidePanelHeaderText
        {
            set 
            {
                // The label only changes while expanded; otherwise the new text appears the next
                // time ShowPanel is set to true.
                m_hidePanelHeaderText = value;
                if (m_showPanel)
                {
                    lnkShowHide.Text = m_hidePanelHeaderText;
                }
            }

            get { return m_hidePanelHeaderText; }
        }

 
        /// <summary>
        /// Sets the color of the Header Panel. The default is White.
        /// </summary>
        public Color HeaderColor
        {
            set { m_headerColor = value; pnlHeader.BackColor = m_headerColor; }
            get { return m_headerColor; }
        }

        /// <summary>
        /// Gets or sets whether or not to display the panel
        /// </summary>
        public bool ShowPanel
        {
            set 
            {
                // The flag is stored even in design mode, but the body, the label and the height
                // only change at run time, so the designer keeps the designed layout.
                m_showPanel = value;

                if (!this.DesignMode)
                {
                    pnlBody.Visible = m_showPanel;
                    if (m_showPanel)
                    {
                        lnkShowHide.Text = m_hidePanelHeaderText;
                        lnkShowHide.LinkColor = m_hidePanelLabelColor;
                        lnkShowHide.ActiveLinkColor = m_hidePanelLabelColor;
                        lnkShowHide.LinkBehavior = LinkBehavior.NeverUnderline;
                        lnkShowHide.ImageIndex = IMG_COLLAPSE;
                        // Expanded height is fixed at 200 pixels rather than the designed 312.
                        // Collapsing shrinks the control to the header's height (20 as designed),
                        // leaving only the link visible.
                        this.Height = 200;
                    }
                    else
                    {
                        lnkShowHide.Text = m_showPanelHeaderText;
                        lnkShowHide.LinkColor = m_showPanelLabelColor;
                        lnkShowHide.ActiveLinkColor = m_showPanelLabelColor;
                        lnkShowHide.LinkBehavior = LinkBehavior.AlwaysUnderline;
                        lnkShowHide.ImageIndex = IMG_EXPAND;
                        this.Height = pnlHeader.Height;
                    }

                    // Inform other controls of the change in visibility state.
                    if (ShowHideStatusChange != null)
                    {
                        // Raised with null event args after the layout has changed, and only
                        // outside design mode, so handlers must read the new state from ShowPanel.
                        ShowHideStatusChange(this, null);
                    }
                }
            }
            get { return m_showPanel; }
        }

        public Color ShowPanelLabelColor
        {
            get { return m_showPanelLabelColor; }
            set { m_showPanelLabelColor = value; }
        }

        public Color HidePanelLabelColor
        {
            get { return m_hidePanelLabelColor; }
            set { m_hidePanelLabelColor = value; }
        }

        /// <summary>
        /// Write-only. The items are copied into m_selectedProperties, so later changes to the
        /// caller's list are not seen. HandleSelectionChange reads the copy, so assign this before
        /// calling it.
        /// </summary>
        public List<ApiProperty> SelectedProperties
        {
            set 
            {
                m_selectedProperties.Clear();
                m_selectedProperties.AddRange(value);
            }
        }

        /// <summary>
        /// Gets the latest date for which the TALVELIX model contains data.
        /// </summary>
        public DateTime LatestDate
        {
            get
            {
                // Queries only when logged in and nothing is cached yet. A null result or an
                // exception leaves MinValue, so the next read tries again.
                if (AddinHelper.IsLoggedIn && m_latestDate == DateTime.MinValue)
                {
                    try
                    {
                        object date = AddinHelper.EvaluateSysInfo("LatestDataDate");
                        if (date != null)
                        {
                            // The returned value is unboxed as a double and read as an OLE
                            // Automation date serial; any other boxed type throws and is logged by
                            // the catch below.
                            m_latestDate = DateTime.FromOADate((double)date);
                            AddinHelper.LogMessage(Level.Debug, "LatestDataDate = {0:dd-MMM-yyyy}", m_latestDate);
                        }
                        else
                        {
                            AddinHelper.LogMessage(Level.Debug, "LatestDataDate is null");
                        }
                    }
                    catch (Exception err)
                    {
                        AddinHelper.LogError(err);
                    }
                }
                // Callers treat MinValue as unknown: SetSingleDate then falls back to the current
                // time, and SetMaxDateRange leaves the range limits unchanged.
                return m_latestDate;
            }
        }

        /// <summary>
        /// Gets the earliest date for which the TALVELIX model contains data. 
        /// </summary>
        public DateTime EarliestDate
        {
            get
            {
                // Same lazy lookup as LatestDate, cached in m_earliestDate and retried while it
                // stays MinValue.
                if (AddinHelper.IsLoggedIn && m_earliestDate == DateTime.MinValue)
                {
                    try
                    {
                        object date =  AddinHelper.EvaluateSysInfo("EarliestDataDate");
                        if (date != null)
                        {
                            m_earliestDate = DateTime.FromOADate((double)date);
                            AddinHelper.LogMessage(Level.Debug, "EarliestDataDate = {0:dd-MMM-yyyy}", m_earliestDate);
                        }
                        else
                        {
                            AddinHelper.LogMessage(Level.Debug, "EarliestDataDate is null");
                        }
                    }
                    catch (Exception err)
                    {
                        AddinHelper.LogError(err);
                    }
                }
                return m_earliestDate;
            }
        }
        #endregion

        #region Events
        public event EventHandler<ModifierSelectionChangedEventArgs> ModifierSelectionChanged;
        
        /// <summary>
        /// Does nothing when no handler is attached.
        /// </summary>
        protected virtual void OnModifierSelectionChanged( ModifierSelectionChangedEventArgs e)
        {
            if (ModifierSelectionChanged != null)
                ModifierSelectionChanged(this, e);
        }
        #endregion

        #region Event handlers

        private void lnkShowHide_MouseClick(object sender, MouseEventArgs e)
        {
            // Goes through the ShowPanel setter so the layout, the label and ShowHideStatusChange
            // all follow. The new state is then stored in the preferences singleton when one
            // exists.
            ShowPanel = !m_showPanel;
            if (Preferences.getInstance() != null)
            {
                Preferences.getInstance().ShowAdvancedOptions = m_showPanel;
            }
        }

        private void lnkShowHide_MouseEnter(object sender, EventArgs e)
        {
            lnkShowHide.Cursor = Cursors.Hand;
        }

        private void lnkShowHide_MouseLeave(object sender, EventArgs e)
        {
            lnkShowHide.Cursor = Cursors.Default;
        }

        private void lnkClearAll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Once the list is empty, Application_Idle disables the list and both links on its
            // next pass.
            lstFilter.Items.Clear();
        }

        private void CollapsiblePanel_Load(object sender, EventArgs e)
        {
            // Replaces the designed blue of the three reference boxes with the helper's reference
            // colour.
            txtReferenceDate.ForeColor = AddinHelper.REFERENCE_COLOUR;
            txtModifierReference.ForeColor = AddinHelper.REFERENCE_COLOUR;
            txtFilterReference .ForeColor = AddinHelper.REFERENCE_COLOUR;
            // No options have been added yet, so this shows the "No options available" label and
            // disables cmbOptions.
            showOptionPanel();
            // Selecting Days raises cmbRangeType_SelectedIndexChanged, which sets numRangeValue's
            // maximum when logged in. SetMaxDateRange also needs a selected item here, since it
            // reads SelectedItem.
            cmbRangeType.SelectedIndex = 0;
            lstFilter.DisplayMember = "Title";
            // From here on Application_Idle runs each time the message loop goes idle, so Enabled
            // states follow the selections without every handler having to manage them.
            Application.Idle += new EventHandler(Application_Idle);
            SetSingleDate();
        }

        private void SetSingleDate()
        {
            // Calls from another thread are re-run on the control's thread through Invoke, because
            // the picker must only be touched there.
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Threading.ThreadStart(SetSingleDate));
                return;
            }
            try
            {
                // Uses the latest data date when logged in and known. Every other case, including
                // an exception, falls through to the current time.
                if (!this.DesignMode && AddinHelper.IsLoggedIn)
                {
                    DateTime latestDate = this.LatestDate;
                    if (latestDate > DateTime.MinValue)
                    {
                        this.dtSingleDate.Value = latestDate;
                        return;
                    }
                }
            }
            catch (Exception err)
            {
                AddinHelper.LogError(err);
            }
            this.dtSingleDate.Value = DateTime.Now;
        }

        private void Application_Idle(object sender, EventArgs e)
        {
            // Both flags need at least one selected property and a filled type combo. The value
            // combos are checked separately below, so a type with no listed values leaves its
            // value combo disabled.
            bool modifierOK = (m_selectedProperties.Count > 0 && cmbModifierType.Items.Count > 0);
            bool filterOK = (m_selectedProperties.Count > 0 && cmbFilterType.Items.Count > 0);

            cmbModifierType.Enabled = modifierOK;
            cmbModifierValue.Enabled = m_selectedProperties.Count > 0 && cmbModifierValue.Items.Count > 0;
            // Index 0 of cmbModifierType is the empty entry added by HandleSelectionChange, so the
            // reference button and its text box only unlock once a real modifier is chosen.
            btnModifierReference.Enabled = modifierOK && cmbModifierType.SelectedIndex > 0;

            cmbFilterType.Enabled = filterOK;
            cmbFilterValue.Enabled = m_selectedProperties.Count > 0 && cmbFilterValue.Items.Count > 0;
            btnFilterReference.Enabled = filterOK && cmbFilterType.SelectedItem != null;
            txtFilterReference.Enabled = filterOK && cmbFilterType.SelectedItem != null;
            
            PropertyFilter filterType = cmbFilterType.SelectedItem as PropertyFilter;
            PropertyModifier modifierType = cmbModifierType.SelectedItem as PropertyModifier;
            
            txtModifierReference.Enabled = modifierOK && cmbModifierType.SelectedIndex > 0;
            // Only ranged modifiers use the numeric box; its limits come from
            // cmbModifierType_SelectedValueChanged.
            numRangedModifierValue.Enabled = modifierType != null && modifierType.IsRanged;
            numFilterValue.Enabled = m_selectedProperties.Count > 0 && filterType != null && filterType.IsNumericValue;
            // Free text is the input for a non-numeric filter that lists no values.
            // btnAddToFilter_Click and SetFilterReferenceMode make the same three-way choice.
            txtFilterValue.Enabled = m_selectedProperties.Count > 0 && filterType != null && !filterType.IsNumericValue && filterType.AvailableValues.Count == 0;
            // Add requires an enabled type combo and at least one enabled value input.
            btnAddToFilter.Enabled = cmbFilterType.Enabled && (cmbFilterValue.Enabled || numFilterValue.Enabled || txtFilterValue.Enabled);
            lnkRemoveFromFilter.Enabled = lstFilter.SelectedIndices.Count > 0;
            lnkClearAll.Enabled = lstFilter.Items.Count > 0;
            lstFilter.Enabled = lstFilter.Items.Count > 0;

            // The radios' Enabled state carries the latest-only and single-date-only rules set by
            // HandleSelectionChange and btnAddToFilter_Click, so the date inputs follow both those
            // rules and which radio is checked.
            bool dateEnabled = radSingleDate.Enabled && radSingleDate.Checked;
            dtSingleDate.Enabled = dateEnabled;
            txtReferenceDate.Enabled = dateEnabled;
            btnDateReference.Enabled = dateEnabled;

            numRangeValue.Enabled = radDateRange.Enabled && radDateRange.Checked;
            cmbRangeType.Enabled = radDateRange.Enabled && radDateRange.Checked;
            chkUseAbsoluteDates.Enabled = radDateRange.Enabled && radDateRange.Checked;
        }

        private void cmbModifierType_SelectedValueChanged(object sender, EventArgs e)
        {
            // Clears the previous type's values and reference text and resets the numeric box
            // before the new type's limits are set. For example, a ranged type with RangeMin 1 and
            // RangeMax 12 leaves the box limited to 1 through 12.
            cmbModifierValue.Items.Clear();
            numRangedModifierValue.Value = numRangedModifierValue.Minimum;
            txtModifierReference.Text = string.Empty;
            PropertyModifier modifierType = cmbModifierType.SelectedItem as PropertyModifier;
            
            if (modifierType != null)
            {
                // Visibility is updated first so that the input matching the new type is shown.
                SetModifierReferenceMode();
                if (modifierType.IsRanged)
                {
                    numRangedModifierValue.Minimum = modifierType.RangeMin;
                    numRangedModifierValue.Maximum = modifierType.RangeMax;
                }
                else if (modifierType.AvailableValues.Count > 0)
                {
                    foreach (string s in modifierType.AvailableValues.Values)
                    {
                        cmbModifierValue.Items.Add(s);
                    }
                    // The first listed value is preselected, so a non-ranged type always has a
                    // value once it has any.
                    cmbModifierValue.SelectedIndex = 0;
                }
            }
            // Raised for every change, including the empty entry and programmatic selections from
            // HandleSelectionChange, SetModifier and ResetModifier. The argument is the displayed
            // text, which is empty for the blank entry.
            ModifierSelectionChangedEventArgs args = new ModifierSelectionChangedEventArgs(this.cmbModifierType.Text);
            OnModifierSelectionChanged(args);
        }

        private void cmbFilterType_SelectedValueChanged(object sender, EventArgs e)
        {
            // Same reset as for modifiers, except numFilterValue keeps its last value. A
            // non-numeric type with no values leaves the combo empty, and SetFilterReferenceMode
            // shows txtFilterValue instead.
            cmbFilterValue.Items.Clear();
            txtFilterReference.Text = string.Empty;
            txtFilterValue.Text = string.Empty;
            PropertyFilter filterType = cmbFilterType.SelectedItem as PropertyFilter;

            if (filterType != null)
            {
                SetFilterReferenceMode();
                if (!filterType.IsNumericValue)
                {
                    foreach (string s in filterType.AvailableValues.Values)
                    {
                        cmbFilterValue.Items.Add(s);
                    }
                    if (cmbFilterValue.Items.Count > 0)
                    {
                        cmbFilterValue.SelectedIndex = 0;
                    }
                }
            }
        }

        private void cmbOptions_SelectedIndexChanged(object sender, EventArgs e)
        {
            showOptionPanel();
        }

        private void showOptionPanel()
        {
            try
            {
                // With options present but none selected, setting SelectedIndex to 0 raises
                // SelectedIndexChanged. That calls this method again, which takes the index >= 0
                // path and shows the first panel.
                if (cmbOptions.Items.Count > 0)
                {
                    int index = cmbOptions.SelectedIndex;
                    if (index >= 0)
                    {
                        cmbOptions.Enabled = true;
                        lblNoOptions.Visible = false;
                        // At most one of the three panels becomes visible; they all fill the same
                        // group box.
                        pnlDateOptions.Visible = cmbOptions.Items[index].ToString() == OPTION_DATE;
                        pnlModifierOptions.Visible = cmbOptions.Items[index].ToString() == OPTION_MODIFIER;
                        pnlFilterOptions.Visible = cmbOptions.Items[index].ToString() == OPTION_FILTER;
                        return;
                    }
                    cmbOptions.SelectedIndex = 0;
                }
                else
                {
                    cmbOptions.SelectedIndex = -1;
                    lblNoOptions.Visible = true;
                    // The chained assignment disables the combo and hides all three panels,
                    // leaving only the "No options available" label.
                    cmbOptions.Enabled = pnlDateOptions.Visible = pnlModifierOptions.Visible = pnlFilterOptions.Visible = false;
                }
            }
            catch (Exception err)
            {
                AddinHelper.LogError(err);
            }
        }

        private void btnAddToFilter_Click(object sender, EventArgs e)
        {
            PropertyFilter filterType = cmbFilterType.SelectedItem as PropertyFilter;
            string value = null;

            if (filterType != null)
            {
                // Each filter name may appear once. Any existing title starting with "Name:"
                // (case-insensitive) blocks the add; for example, for a filter named REGION an
                // item titled "region: North" blocks a second REGION entry.
                foreach (FilterItem item in lstFilter.Items)
                {
                    if (item.Title.StartsWith(string.Format("{0}:", filterType.Name), StringComparison.InvariantCultureIgnoreCase))
                    {
                        MessageBox.Show("This filter has already been added.", OPTION_FILTER, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                        return;
                    }
                }
                // The value comes from the reference text in cell reference mode. Otherwise it
                // comes from the numeric box as a whole number (100 becomes "100"), then from the
                // selected listed value, and finally from the free text.
                if (btnFilterReference.CellReferenceMode)
                {
                    value = txtFilterReference.Text;
                }
                else if (filterType.IsNumericValue)
                {
                    value = Convert.ToInt32(numFilterValue.Value).ToString();
                }
                else if (filterType.AvailableValues.Count > 0)
                {
                    value = cmbFilterValue.SelectedItem as string;
                }
                else
                {
                    value = txtFilterValue.Text;
                }
                // An empty value adds nothing and shows no message.
                if (!string.IsNullOrEmpty(value))
                {
                    FilterItem item = new FilterItem(filterType.Name, value, !btnFilterReference.CellReferenceMode);
                    lstFilter.Items.Add(item);
                    // Adding the client exclusion forces Latest Date and disables the other two
                    // radios. HandleSelectionChange enables them again on the next selection
                    // change.
                    if (item.Title.Equals(string.Format("{0}: {1}", TYPE_EXCLUDE, EXCLUDETYPE_CLIENT), StringComparison.InvariantCultureIgnoreCase))
                    {
                        radLatestDate.Enabled = true;
                        radSingleDate.Enabled = false;
                        radDateRange.Enabled = false;
                        radLatestDate.Checked = true;
                    }
                }
            }
            else
            {
                MessageBox.Show("You must select a filter type and specify a filter value", OPTION_FILTER, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
        }

        private void lnkRemoveFromFilter_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Walks from the end so that each RemoveAt only shifts indices that have already been
            // checked.
            for (int i = lstFilter.Items.Count - 1; i >= 0; i-- )
            {
                if (lstFilter.SelectedIndices.Contains(i))
                {
                    lstFilter.Items.RemoveAt(i);
                }
            }
        }

        private void chkShowFieldNames_CheckedChanged(object sender, EventArgs e)
        {
            if (Preferences.getInstance() != null)
            {
                // Saves the choice in the preferences singleton when it exists.
                Preferences.getInstance().ShowFieldNames = chkShowFieldNames.Checked;
            }
        }

        private void radDateRange_CheckedChanged(object sender, EventArgs e)
        {
            // Runs on both checking and unchecking. SetMaxDateRange does nothing unless both data
            // dates are known.
            SetMaxDateRange();
        }

        private void cmbRangeType_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Skips the date lookups when no session exists, such as when Load selects the first
            // range type.
            if (AddinHelper.IsLoggedIn)
            {
                SetMaxDateRange();
            }
        }

        private void btnDateReference_ModeChanged(object sender, EventArgs e)
        {
            // Swaps between the date picker and the reference text box.
            SetDateReferenceMode();
        }

        private void btnDateReference_CellReferenceChanged(object sender, StringEventArgs e)
        {
            // Shows the cell address chosen through the reference button.
            this.txtReferenceDate.Text = e.Value;
        }

        private void btnFilterReference_ModeChanged(object sender, EventArgs e)
        {
            SetFilterReferenceMode();
        }

        private void btnFilterReference_CellReferenceChanged(object sender, StringEventArgs e)
        {
            txtFilterReference.Text = e.Value;
        }

        private void btnModifierReference_ModeChanged(object sender, EventArgs e)
        {
            SetModifierReferenceMode();
        }

        private void btnModifierReference_CellReferenceChanged(object sender, StringEventArgs e)
        {
            txtModifierReference.Text = e.Value;
        }

        private void lstFilter_DrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            Brush brush = Brushes.Black;
            // The brush marks the kind of value: WindowText for literal items and the helper's
            // reference brush for cell references.
            FilterItem item = lstFilter.Items[e.Index] as FilterItem;

            if (item != null)
            {
                if (item.IsLiteral)
                {
                    brush = SystemBrushes.WindowText;
                }
                else
                {
                    brush = AddinHelper.REFERENCE_BRUSH;
                }
                e.Graphics.DrawString(item.Title, e.Font, brush, e.Bounds, StringFormat.GenericDefault);
            }
        }
        #endregion

        #region Implementation

        /// <summary>
        /// The loop sets addItToList true when an item with this name is already present, and then
        /// nothing is added, so repeated calls are harmless. Otherwise the new item goes before the
        /// first item with a larger PreferredIndex, or at the end. For example, with Date (0) and
        /// Filter (2) present, adding Modifier (1) inserts at index 1, giving Date, Modifier,
        /// Filter.
        /// </summary>
        private void AddOptionToList(string optionName, int imageIndex, int orderIndex)
        {
            bool addItToList = false;
            foreach (ImageComboItem item in cmbOptions.Items)
            {
                if (item.Item.ToString() == optionName)
                {
                    addItToList = true;
                    break;
                }
            }
            if (!addItToList)
            {
                ImageComboItem itemToAdd = new ImageComboItem();
                itemToAdd.Item = optionName;
                itemToAdd.Image = imageList1.Images[imageIndex];
                itemToAdd.PreferredIndex = orderIndex;
                int index = -1;
                bool addAtIndex = false;
                if (cmbOptions.Items.Count > 0 )
                {
                    foreach (ImageComboItem item in cmbOptions.Items)
                    {
                        index = cmbOptions.Items.IndexOf(item);
                        if (item.PreferredIndex > itemToAdd.PreferredIndex)
                        {
                            addAtIndex = true;
                            break;
                        }
                    }
                }
                if (addAtIndex)
                {
                    // index holds the position of the first item with a larger PreferredIndex, so
                    // the new item takes that slot and pushes it down.
                    cmbOptions.Items.Insert(index, itemToAdd);
                }
                else
                {
                    cmbOptions.Items.Add(itemToAdd);
                }
            }
        }

        private void RemoveOptionFromList(string optionName)
        {
            foreach (ImageComboItem item in cmbOptions.Items)
            {
                if (item.Item.ToString() == optionName)
                {
                    // The break ends the enumeration straight after Remove, before the changed
                    // collection is read again.
                    cmbOptions.Items.Remove(item);
                    break;
                }
            }
        }

        /// <summary>
        /// Caps numRangeValue at the data span, counted in the chosen unit by whole-number
        /// division. For a 400-day span, Days gives 400, Weeks 57, Months 13 and Quarters 4. The
        /// current value is lowered first if it is above the new maximum.
        /// </summary>
        private void SetMaxDateRange()
        {
            if (this.EarliestDate > DateTime.MinValue && LatestDate > DateTime.MinValue)
            {
                TimeSpan ts = LatestDate.Subtract(EarliestDate);
                int numRange = 10;
                switch (cmbRangeType.SelectedItem.ToString())
                {
                    case "Days":
                        numRange = ts.Days;
                        break;
                    case "Weeks":
                        numRange = ts.Days / 7;
                        break;
                    case "Months":
                        numRange = ts.Days / 30;
                        break;
                    case "Quarters":
                        numRange = ts.Days / 90;
                        break;
                    default:
                        // Text that matches no unit keeps a maximum of 10.
                        numRange =  10;
                        break;
                }
                if (numRangeValue.Value > numRange)
                {
                    numRangeValue.Value = numRange;
                }
                numRangeValue.Maximum = numRange;
            }
        }

        /// <summary>
        /// In reference mode only txtFilterReference shows. Otherwise a numeric type shows
        /// numFilterValue, a type with listed values shows cmbFilterValue, a type with no values
        /// shows txtFilterValue, and no type shows the empty cmbFilterValue.
        /// </summary>
        private void SetFilterReferenceMode()
        {
            PropertyFilter filterType = cmbFilterType.SelectedItem as PropertyFilter;
            bool referenceMode = btnFilterReference.CellReferenceMode; 
            txtFilterReference.Visible = referenceMode;
            cmbFilterValue.Visible = !referenceMode && (filterType == null || (filterType.AvailableValues.Count > 0 && !filterType.IsNumericValue));
            numFilterValue.Visible = !referenceMode && (filterType != null && filterType.IsNumericValue);
            txtFilterValue.Visible = !referenceMode && (filterType != null && !filterType.IsNumericValue && filterType.AvailableValues.Count == 0);
            if (!referenceMode && filterType == null)
            {
                cmbFilterValue.Visible = true;
            }
        }

        /// <summary>
        /// In reference mode only txtModifierReference shows. Otherwise a ranged type shows the
        /// numeric box and any other type shows cmbModifierValue; the check below also shows the
        /// combo when the empty entry or nothing is selected.
        /// </summary>
        private void SetModifierReferenceMode()
        {
            PropertyModifier modifierType = cmbModifierType.SelectedItem as PropertyModifier;
            bool referenceMode = btnModifierReference.CellReferenceMode;
            txtModifierReference.Visible = referenceMode;
            cmbModifierValue.Visible = !referenceMode && modifierType != null && !modifierType.IsRanged;
            numRangedModifierValue.Visible = !referenceMode && modifierType != null && modifierType.IsRanged;
            if (!referenceMode && modifierType == null)
            {
                cmbModifierValue.Visible = true;
            }
        }

        private void SetDateReferenceMode()
        {
            // A cell reference replaces the picker for the single date.
            bool referenceMode = btnDateReference.CellReferenceMode;
            txtReferenceDate.Visible = referenceMode;
            dtSingleDate.Visible = !referenceMode;
        }

        /// <summary>
        /// Returns "Name: value" for a literal, or a formula that joins the quoted name with the
        /// cell reference. A modifier named INDEX with reference B2 gives "INDEX: " &amp; B2, and a
        /// ranged value of 5 gives INDEX: 5. Returns null when the type combo is disabled, the
        /// empty entry is selected or no value is available.
        /// </summary>
        private string ModifierValue
        {
            get 
            {
                if (cmbModifierType.Enabled)
                {
                    PropertyModifier modifierType = cmbModifierType.SelectedItem as PropertyModifier;
                    if (modifierType != null)
                    {
                        if (btnModifierReference.CellReferenceMode)
                        {
                            return string.Format("\"{0}: \" & {1}", modifierType.Name, txtModifierReference.Text);
                        }
                        // The Enabled flags read here are set by Application_Idle, so the result
                        // depends on its latest pass.
                        if (cmbModifierValue.Enabled || numRangedModifierValue.Enabled)
                        {
                            if (modifierType.IsRanged)
                            {
                                return string.Format("{0}: {1}", modifierType.Name, numRangedModifierValue.Value);
                            }
                            else if (!string.IsNullOrEmpty(cmbModifierValue.SelectedItem as string))
                            {
                                return string.Format("{0}: {1}", modifierType.Name, cmbModifierValue.SelectedItem);
                            }
                        }
                    }
                }
                return null; 
            }
        }

        /// <summary>
        /// This method is called when the property selection changes.
        /// </summary>
        public void HandleSelectionChange()
        {
            // Clearing the type combos also drops their selections, so every modifier and filter
            // choice starts empty.
            cmbModifierType.Items.Clear();
            cmbModifierValue.Items.Clear();
            txtModifierReference.Text = string.Empty;
            cmbFilterType.Items.Clear();
            cmbFilterValue.Items.Clear();
            lstFilter.Items.Clear();
            // Undoes the Date Range lock that an EXCLUDE: Client filter applies, since the filter
            // list was just cleared.
            radDateRange.Enabled = true;

            if (m_selectedProperties.Count > 0)
            {
                PropertyFilterList availableFilters = new PropertyFilterList();
                PropertyFilterList removedFilters = new PropertyFilterList();
                PropertyModifierList availableModifiers = new PropertyModifierList();
                PropertyModifierList removedModifiers = new PropertyModifierList();

                bool latestDataOnly = false;
                bool singleDateOnly = false;
                
                bool hasModifiers = true;
                bool hasFilters = true;
                PropertyModifier defaultModifier = null;
                string defaultModifierValue = null;
                bool hasSameModifier = false;

                foreach (ApiProperty apiProp in m_selectedProperties)
                {
                    // A date restriction on any property applies to the whole selection: one
                    // latest-only property makes all latest-only.
                    latestDataOnly |= apiProp.LatestDataOnly;

                    if (apiProp.SingleDateOnly != null)
                    {
                        singleDateOnly = singleDateOnly || apiProp.SingleDateOnly.Value;
                    }

                    // if any of the properties have a "date restriction", we need to use
                    // single date instead of date range.
                    if (!string.IsNullOrEmpty(apiProp.DateRestrictionName))
                    {
                        singleDateOnly = true;
                    }

                    // hasModifiers stays true only while every property processed so far has
                    // modifiers. After the first property without any, later properties add
                    // nothing, and the Modifier option is removed at the end.
                    hasModifiers = hasModifiers && apiProp.ApplicableModifiers.Values.Count > 0;
                    if (hasModifiers)
                    {
                        // Reset for each property that has modifiers, so the value left is the
                        // largest INDEX RangeMax of the last such property.
                        m_maxModifierRange = null;
                        foreach (PropertyModifier modifier in apiProp.ApplicableModifiers.Values)
                        {
                            if (string.Equals(modifier.Name, INDEX_MODIFIER, StringComparison.InvariantCultureIgnoreCase) && (!m_maxModifierRange.HasValue || m_maxModifierRange < modifier.RangeMax))
                            {
                                m_maxModifierRange = modifier.RangeMax;
                            }
                            // Lookup by name keeps one entry per modifier name, building the union
                            // across properties before the next pass trims it.
                            if (availableModifiers.Find(modifier.Name) == null)
                            {
                                availableModifiers.Add(modifier);
                            }
                        }
                    }
                    hasFilters = hasFilters && apiProp.ApplicableFilters.Values.Count > 0;
                    if (hasFilters)
                    {
                        foreach (PropertyFilter filter in apiProp.ApplicableFilters.Values)
                        {
                            if (availableFilters.Find(filter.Name) == null)
                            {
                                availableFilters.Add(filter);
                            }
                        }
                    }
                }

                if (hasModifiers || hasFilters)
                {
                    // The second pass cuts the unions down to the modifiers and filters that every
                    // selected property has. It also checks whether all properties default to the
                    // same modifier.
                    hasSameModifier = true;
                    foreach (ApiProperty apiProp in m_selectedProperties)
                    {
                        PropertyModifier currentModifier = null;
                        // check if all the properties (selected) have the same modifier (index, sum, excludetype)
                        // set the defaults if yes, leave empty if no and add the modifiers that were not common to 
                        // removed modifiers
                        if (availableModifiers.Values.Count > 0)
                        {
                            foreach (PropertyModifier modifier in availableModifiers.Values)
                            {
                                // Missing modifiers are collected first and removed after the
                                // loop, so availableModifiers is not changed while it is being
                                // enumerated.
                                if (apiProp.ApplicableModifiers.Find(modifier.Name) == null)
                                {
                                    removedModifiers.Add(modifier);
                                }
                                else
                                {
                                    // The default is recognised when DefaultModifier starts with
                                    // the modifier's name; if several names match, the last one
                                    // enumerated wins.
                                    if (!string.IsNullOrEmpty(apiProp.DefaultModifier) && apiProp.DefaultModifier.StartsWith(modifier.Name, StringComparison.InvariantCultureIgnoreCase))
                                    {
                                        currentModifier = modifier;
                                    }
                                }
                            }
                        }
                        // hasSameModifier ends true only when every property has a default among
                        // the available modifiers and all of them share the first property's name.
                        // The default value is taken from the first property only.
                        if (currentModifier != null)
                        {
                            if (defaultModifier == null)
                            {
                                defaultModifier = currentModifier;

                                // Keeps the text after the first colon, untrimmed: a default of
                                // "INDEX:5" gives "5", and a default without a colon leaves the
                                // value null.
                                string[] items = apiProp.DefaultModifier.Split(new char[] {':'});
                                if (items.Length > 1)
                                {
                                    defaultModifierValue = items[1];
                                }
                            }
                            else if (!defaultModifier.Name.Equals(currentModifier.Name, StringComparison.InvariantCultureIgnoreCase))
                            {
                                hasSameModifier = false;
                            }
                        }
                        else
                        {
                            hasSameModifier = false;
                        }

                        foreach (PropertyModifier modifier in removedModifiers.Values)
                        {
                            availableModifiers.Remove(modifier);
                        }
                        removedModifiers.Clear();

                        // check if all the (selected) properties have the same filter; if not, 
                        // add the difference to the removed filters
                        if (availableFilters.Values.Count > 0)
                        {
                            foreach (PropertyFilter filter in availableFilters.Values)
                            {

                                // EXCLUDE is dropped when client data visibility is off, even if
                                // every property allows it.
                                if ((apiProp.ApplicableFilters.Find(filter.Name) == null)
                                        || (((AddinHelper.SharedData.HasClientDataVisibility == false)
                                            && (filter.Name == TYPE_EXCLUDE))))
                                {
                                    removedFilters.Add(filter);
                                }
                            }
                            foreach (PropertyFilter filter in removedFilters.Values)
                            {
                                availableFilters.Remove(filter);
                            }
                            removedFilters.Clear();
                        }
                    }
                }

                // The final flags also require at least one item to survive the intersection.
                hasFilters = hasFilters && availableFilters.Values.Count > 0;
                hasModifiers = hasModifiers && availableModifiers.Values.Count > 0;

                radLatestDate.Enabled = true;
                radSingleDate.Enabled = !latestDataOnly;
                radDateRange.Enabled = !latestDataOnly;

                // Resets the picker to the latest data date for every new selection.
                SetSingleDate();

                // singleDateOnly forces Single Date and disables Date Range. latestDataOnly is
                // applied afterwards and wins, checking Latest Date and removing the Date option.
                if (singleDateOnly)
                {
                    radSingleDate.Checked = true;
                    radDateRange.Enabled = false;
                }
                if (latestDataOnly)
                {
                    radLatestDate.Checked = true;
                    RemoveOptionFromList(OPTION_DATE);
                }
                else
                {
                    AddOptionToList(OPTION_DATE, 0, 0);
                }

                if (hasModifiers)
                {
                    // The empty first entry makes index 0 mean "no modifier"; Application_Idle,
                    // ResetModifier and SetModifier rely on that position.
                    cmbModifierType.Items.Add(string.Empty);
                    cmbModifierType.DisplayMember = "DisplayName";
                    foreach (PropertyModifier modifier in availableModifiers.Values)
                    {
                        cmbModifierType.Items.Add(modifier);
                    }

                    AddOptionToList(OPTION_MODIFIER, 1, 1);
                    if (hasSameModifier)
                    {
                        // Setting SelectedItem raises cmbModifierType_SelectedValueChanged, which
                        // fills cmbModifierValue or sets the numeric range, so the default value
                        // can be applied right after.
                        cmbModifierType.SelectedItem = defaultModifier;

                        if (defaultModifier.IsRanged)
                        {
                            int num = 0;
                            // If the text does not parse, the box keeps the range minimum set by
                            // the change handler.
                            if (int.TryParse(defaultModifierValue, out num))
                            {
                                numRangedModifierValue.Value = num;
                            }
                        }
                        else
                        {
                            for (int i = 0; i < cmbModifierValue.Items.Count; i++)
                            {
                                // Uses an exact, case-sensitive match against the listed values;
                                // with no match, the handler's first-value selection stays.
                                if (cmbModifierValue.Items[i].ToString().Equals(defaultModifierValue))
                                {
                                    cmbModifierValue.SelectedIndex = i;
                                    break;
                                }
                            }
                        }
                    }
                }
                else
                {
                    m_maxModifierRange = null;
                    RemoveOptionFromList(OPTION_MODIFIER);
                }

                if (hasFilters)
                {
                    cmbFilterType.DisplayMember = "DisplayName";
                    foreach (PropertyFilter filter in availableFilters.Values)
                    {
                        cmbFilterType.Items.Add(filter);
                    }
                    AddOptionToList(OPTION_FILTER, 2, 2);
                }
                else
                {
                    RemoveOptionFromList(OPTION_FILTER);
                }

                // Refreshes the visible panel now that the option list may have gained or lost
                // entries.
                showOptionPanel();
            }
            else
            {
                // With nothing selected, every non-label input in the option panels is disabled.
                // Application_Idle keeps the modifier and filter inputs off while the list is
                // empty, and the date radios stay disabled until a later call with a non-empty
                // selection enables them.
                foreach (Control ctrl in grpQueryOptions.Controls)
                {
                    Panel pnl = ctrl as Panel;
                    if (pnl != null)
                    {
                        foreach (Control innerCtrl in pnl.Controls)
                        {
                            if (!(innerCtrl is Label))
                            {
                                innerCtrl.Enabled = false;
                            }
                        }
                    }
                }
            }
        }

        public void SetModifier(TalvelixFormulaParam modifier)
        {
            if (modifier != null)
            {
                // The input mode is switched before the null check, so even a parameter without a
                // value changes the mode.
                btnModifierReference.CellReferenceMode = !modifier.IsLiteral;
                
                if (modifier.Value == null)
                {
                    return;
                }
                string modifierName = null;
                string modifierSetting = null;
                int modifierSettingValue = -1;

                if (!modifier.IsLiteral)
                {
                    // A reference value keeps the text before the first colon as the name. The
                    // setting is what is left after removing a leading name, colon, quote and
                    // ampersand: INDEX: " & B2 gives the name INDEX and the setting B2.
                    modifierName = Regex.Replace(modifier.Value, @":.*", string.Empty, RegexOptions.IgnoreCase);
                    modifierSetting = Regex.Replace(modifier.Value, @"^\w*:[\s]*[""]{1}[\s]*&[\s]*", string.Empty, RegexOptions.IgnoreCase);
                }
                else
                {
                    string[] specs = modifier.Value.Split(new char[] { ':' });
                    // A literal needs exactly one colon: "INDEX: 5" gives INDEX and 5, while text
                    // with none or two colons is ignored.
                    if (specs.Length != 2)
                    {
                        return;
                    }
                    modifierName = specs[0].Trim();
                    modifierSetting = specs[1].Trim();
                }
                if (!string.IsNullOrEmpty(modifierName) && !string.IsNullOrEmpty(modifierSetting))
                {
                    // Selecting the empty entry first clears the earlier choice, so an unknown
                    // name leaves "no modifier" selected.
                    cmbModifierType.SelectedIndex = 0;
                    foreach (object type in cmbModifierType.Items)
                    {
                        PropertyModifier item = type as PropertyModifier;
                        if (item != null && item.Name.Equals(modifierName, StringComparison.InvariantCultureIgnoreCase))
                        {
                            cmbModifierType.SelectedItem = type;
                            // Only literal settings for a ranged modifier are parsed. A non-number
                            // keeps -1 and falls through to the combo search, which finds nothing
                            // because a ranged type lists no values.
                            if (modifier.IsLiteral && item.IsRanged && !int.TryParse(modifierSetting, out modifierSettingValue))
                            {
                                modifierSettingValue = -1;
                            }
                            break;
                        }
                    }
                    if (modifier.IsLiteral)
                    {
                        if (modifierSettingValue > -1)
                        {
                            // The value is kept within the Minimum and Maximum just taken from
                            // the modifier's range.
                            numRangedModifierValue.Value = Math.Max(numRangedModifierValue.Minimum, Math.Min(numRangedModifierValue.Maximum, modifierSettingValue));
                        }
                        else
                        {
                            // Matches the listed values case-insensitively; the first match is
                            // selected.
                            foreach (string value in cmbModifierValue.Items)
                            {
                                if (value.Equals(modifierSetting, StringComparison.InvariantCultureIgnoreCase))
                                {
                                    cmbModifierValue.SelectedItem = value;
                                    break;
                                }
                            }
                        }
                    }
                    else
                    {
                        // Shows the cell reference for display.
                        txtModifierReference.Text = modifierSetting;
                    }
                }
            }
        }

        public void SetFilter(TalvelixFormulaParam filter)
        {
            // Replaces the list with items parsed from semicolon-separated "name: value" pairs,
            // skipping any pair that does not contain exactly one colon. "REGION: North;SIZE: 10"
            // gives two items, with ParamValueDescriptor deciding each value's text and whether it
            // is literal. A null or empty parameter leaves the list unchanged.
            if (filter != null && !string.IsNullOrEmpty(filter.Value))
            {
                lstFilter.Items.Clear();
                string[] filters = filter.Value.Split(new char[] { ';' });

                foreach (string strFilter in filters)
                {
                    string[] parts = strFilter.Split(new char[] { ':' });
                    if (parts.Length == 2)
                    {
                        ParamValueDescriptor valueDescriptor = new ParamValueDescriptor(parts[1].Trim());
                        FilterItem item = new FilterItem(parts[0], valueDescriptor.Value, valueDescriptor.IsLiteral);
                        lstFilter.Items.Add(item);
                    }
                }
            }
        }

        internal void ResetFilter()
        {
            // Re-runs on the control's thread when called from another thread.
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Threading.ThreadStart(ResetFilter));
                return;
            }
            lstFilter.Items.Clear();
            txtFilterReference.Clear();
            txtFilterValue.Clear();
            btnFilterReference.CellReferenceMode = false;
        }

        internal void ResetModifier()
        {
            if (this.InvokeRequired)
            {
                this.Invoke(new System.Threading.ThreadStart(ResetModifier));
                return;
            }
            // Selecting index 0 raises SelectedValueChanged, which clears the values and raises
            // ModifierSelectionChanged. The guard skips this when HandleSelectionChange has not
            // filled the combo yet.
            if (cmbModifierType.Items.Count > 0)
            {
                cmbModifierType.SelectedIndex = 0;
            }
            txtModifierReference.Clear();
            btnModifierReference.CellReferenceMode = false;
        }

        internal void SetDateOptions(TalvelixFormulaParam startDate)
        {
            // A start date is loaded only while Single Date is allowed; otherwise Latest Date is
            // checked. Literal text is parsed with Convert.ToDateTime under the current culture
            // and throws if it is not a date.
            if (startDate != null && !string.IsNullOrEmpty(startDate.Value) && radSingleDate.Enabled)
            {
                radSingleDate.Checked = true;
                btnDateReference.CellReferenceMode = !startDate.IsLiteral;
                if (startDate.IsLiteral)
                {
                    dtSingleDate.Value = Convert.ToDateTime(startDate.Value);
                }
                else
                {
                    txtReferenceDate.Text = startDate.Value;
                }
            }
            else
            {
                radLatestDate.Checked = true;
            }
        }

        internal string GetSingleDate( ref bool isLiteral)
        {
            // In reference mode the cell text is returned as is. Otherwise the picker value is
            // formatted as the month abbreviation, a two-digit day and a four-digit year in the
            // current culture.
            if (btnDateReference.CellReferenceMode)
            {
                isLiteral = false;
                return txtReferenceDate.Text;
            }
            else
            {
                isLiteral = true;
                return string.Format("{0:MMM dd yyyy}", dtSingleDate.Value);
            }
        }

        internal string GetFilter( ref bool isLiteral)
        {
            isLiteral = true;
            // Returns null while the reference button is disabled, which Application_Idle does
            // when nothing is selected or no filter type is chosen; isLiteral stays true then. An
            // empty or disabled list gives an empty string.
            if (!btnFilterReference.Enabled)
            {
                return null;
            }
            StringBuilder sb = new StringBuilder();
            string filter = string.Empty;

            if (lstFilter.Enabled && lstFilter.Items.Count > 0)
            {
                bool addPrefix = false;
                foreach (FilterItem item in lstFilter.Items)
                {
                    if (!item.IsLiteral)
                    {
                        isLiteral = false;
                    }
                    // addPrefix remembers whether the previous item was a reference, so the text
                    // after it reopens a quoted string. For X (literal) then Y (reference), the
                    // builder holds X;Y and only a leading quote is added, giving "X;Y. For Y then
                    // X it holds Y&";X, and both quotes are added, giving "Y&";X". A list of only
                    // literals comes back unquoted, such as X;Y.
                    if (sb.Length > 0)
                    {
                        if (addPrefix)
                        {
                            sb.Append("&\"");
                        }
                        sb.Append(";");
                    }
                    sb.Append(item.Value);
                    addPrefix = !item.IsLiteral;
                }
                filter = sb.ToString();
                if (!isLiteral)
                {
                    if (!addPrefix)
                    {
                        filter += "\"";
                    }
                    filter = "\"" + filter;
                }
            }
            return filter;
        }

        internal string GetModifier( ref bool isLiteral)
        {
            // Returns null while Application_Idle has the reference button disabled, that is, with
            // no selection or only the empty modifier entry.
            if (!btnModifierReference.Enabled)
            {
                isLiteral = true;
                return null;
            }
            // isLiteral reports the input mode; ModifierValue builds the matching literal or
            // formula text.
            if (btnModifierReference.CellReferenceMode)
            {
                isLiteral = false;
            }
            else
            {
                isLiteral = true;
            }
            return ModifierValue;
        }

        public void Reset()
        {
            // Clears the filter list and modifier choice, then clears the cached dates so the next
            // EarliestDate or LatestDate read queries again.
            ResetFilter();
            ResetModifier();
            m_earliestDate = DateTime.MinValue;
            m_latestDate = DateTime.MinValue;
        }

        public void SetFilterItemHeight(float scaleFactor = 1)
        {
            // Scales the base height of 13 and truncates the result: a factor of 1.5 gives 19.5,
            // so the height becomes 19.
            lstFilter.ItemHeight = (int) (13 * scaleFactor);
        }
        #endregion
    }
}
