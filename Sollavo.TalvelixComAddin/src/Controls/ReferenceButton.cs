/*
 * A split button whose menu switches between cell-reference mode and showing the host's own input
 * control. The mode is stored only as the Checked state of the "Cell Reference" menu item.
 * SetReferenceMode keeps the two menu checks opposite and raises ModeChanged. Clicking the button
 * asks AddinHelper.GetCellRangeFromUser for a range, and a non-empty result switches to reference
 * mode before raising CellReferenceChanged with that range in a StringEventArgs.
 */
using System;
using System.Windows.Forms;
using NSpring.Logging;

namespace Sollavo.TalvelixComAddin.Controls
{
    public partial class ReferenceButton : UserControl
    {
        private string m_cellRefBoxTitle;
        private string m_cellRefBoxPrompt;
        private string m_controlsMenuText;

        public event EventHandler<StringEventArgs> CellReferenceChanged;
        public event EventHandler ModeChanged;

        /// <summary>
        /// Used by the designer; title, prompt and menu text stay null until their properties are
        /// set.
        /// </summary>
        public ReferenceButton()
            : this(null, null, null)
        {

        }

        public ReferenceButton(string cellRefBoxTitle, string cellRefBoxPrompt, string controlsMenuText)

        {
            InitializeComponent();

            // Shows the split part of the button so its menu can be opened.
            this.btnReference.ShowSplit = true;

            this.m_cellRefBoxTitle = cellRefBoxTitle;
            this.m_cellRefBoxPrompt = cellRefBoxPrompt;
            this.m_controlsMenuText = controlsMenuText;

            this.toolTip1.SetToolTip(this.btnReference, "Use this button to capture a cell reference");
        }

        public bool CellReferenceMode
        {
            get
            {
                // No separate field is kept; the menu check is the mode.
                return mnuCellReference.Checked;
            }
            set
            {
                // Raises ModeChanged on every assignment, even when the value is unchanged.
                SetReferenceMode(value);
            }
        }

        public string CellRefBoxTitle
        {
            get
            {
                return m_cellRefBoxTitle;
            }
            set
            {
                m_cellRefBoxTitle = value;
            }
        }

        public string ControlsMenuText
        {
            get
            {
                return m_controlsMenuText;
            }
            set
            {
                m_controlsMenuText = value;
            }
        }

        public string CellRefBoxPrompt
        {
            get
            {
                return m_cellRefBoxPrompt;
            }
            set
            {
                m_cellRefBoxPrompt = value;
            }
        }
        
        private void btnReference_Click(object sender, EventArgs e)
        {
            // Handles clicks from both the inner button and this control itself; a null or empty
            // range changes nothing.
            string cellRange = AddinHelper.GetCellRangeFromUser(m_cellRefBoxTitle, m_cellRefBoxPrompt);

            if (!string.IsNullOrEmpty(cellRange))
            {
                // The mode is switched before the range is sent, so handlers of ModeChanged run
                // before CellReferenceChanged handlers.
                SetReferenceMode(true);
                if (this.CellReferenceChanged != null)
                {
                    CellReferenceChanged(this, new StringEventArgs(cellRange));
                }
            }
        }

        #region ContextMenuStrip

        private void menuStrip_ItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {

            // Item 0 is "Cell Reference" and any other item is "Show Control"; choosing the mode
            // already active does nothing, so ModeChanged is not raised.
            if (mnuStrip.Items.IndexOf(e.ClickedItem) == 0)
            {
                if (!CellReferenceMode)
                {
                    SetReferenceMode(true);
                }
            }
            else
            {
                if (CellReferenceMode)
                {
                    SetReferenceMode(false);
                }
            }
        }

        private void SetReferenceMode(bool showCellReferenceMode)
        {

            mnuCellReference.Checked = showCellReferenceMode;
            mnuShowControl.Checked = !showCellReferenceMode;

            // The event arguments are null; handlers read CellReferenceMode to learn the new mode.
            if (this.ModeChanged != null)
            {
                this.ModeChanged(this, null);
            }
        }

        private void ReferenceButton_Load(object sender, EventArgs e)
        {
            if (!this.DesignMode)
            {
                // Applied on Load, so ControlsMenuText set after construction still takes effect;
                // an empty value keeps the designer text, and design mode skips this step.
                if (!string.IsNullOrEmpty(this.m_controlsMenuText))
                {
                    this.mnuShowControl.Text = this.m_controlsMenuText;
                }
            }
        }

        #endregion ContextMenuStrip
    }

    /// <summary>
    /// Carries one string, the picked cell range in this file, and its Value can be replaced after
    /// construction.
    /// </summary>
    public class StringEventArgs : EventArgs
    {
        private string m_value;

        public StringEventArgs(string value)
        {
            this.m_value = value;
        }

        public string Value
        {
            get
            {
                return m_value;
            }
            set
            {
                this.m_value = value;
            }
        }
    }
}
