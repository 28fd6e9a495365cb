/*
 * Lets the user give a number either through a NumericUpDown or as a cell reference shown in a
 * text box, both docked into the same space. The ReferenceButton's CellReferenceMode decides which
 * one is visible. Setting Value switches to numeric mode and setting CellReference switches to
 * reference mode, and each change reaches SetCellReferenceMode through the button's ModeChanged
 * event. A range picked with the button is copied into the text box through CellReferenceChanged.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NSpring.Logging;

namespace Sollavo.TalvelixComAddin.Controls
{
    [Designer(typeof(System.Windows.Forms.Design.ParentControlDesigner))]
    public partial class NumericUpDownControl : UserControl
    {

        public NumericUpDownControl()
        {
            InitializeComponent();
            this.toolTip1.SetToolTip(this.btnReference, "Use this button to capture a cell reference");
            // Reference text is always shown in the reference colour, with no check for a leading
            // "=".
            this.txtRankReference.ForeColor = AddinHelper.REFERENCE_COLOUR;
        }

        public decimal Value
        {
            get
            {
                return numUpDown.Value;
            }
            set
            {
                numUpDown.Value = value;
                // Turning reference mode off makes the ReferenceButton raise ModeChanged, which
                // shows the NumericUpDown again.
                this.btnReference.CellReferenceMode = false;
            }
        }

        public decimal Maximum
        {
            get
            {
                return numUpDown.Maximum;
            }
            set
            {
                numUpDown.Maximum = value;
            }
        }

        public decimal Minimum
        {
            get
            {
                return numUpDown.Minimum;
            }
            set
            {
                numUpDown.Minimum = value;
            }
        }

        public string CellReference
        {
            get
            {
                return txtRankReference.Text;
            }
            set
            {
                txtRankReference.Text = value;
                // Assigning the text first and then switching mode means the text box already
                // holds the reference when it becomes visible.
                this.btnReference.CellReferenceMode = true;
            }
        }
        
        public bool CellReferenceMode
        {
            get
            {
                return this.btnReference.CellReferenceMode;
            }
        }

        /// <summary>
        /// Returns the same flag as CellReferenceMode.
        /// </summary>
        public bool UseCellReference
        {
            get
            {
                return this.btnReference.CellReferenceMode;
            }
        }

        public void SetFocus()
        {
            this.numUpDown.Focus();
        }
        
        private void SetCellReferenceMode()
        {
            // Exactly one of the two inputs is visible at a time.
            this.txtRankReference.Visible = this.btnReference.CellReferenceMode;
            this.numUpDown.Visible = !this.btnReference.CellReferenceMode;
        }
        
        private void btnReference_ModeChanged(object sender, EventArgs e)
        {
            SetCellReferenceMode();
        }

        private void btnReference_CellReferenceChanged(object sender, StringEventArgs e)
        {
            this.txtRankReference.Text = e.Value;
        }

        private void numUpDown_LostFocus(object sender, EventArgs e)
        {
            if (!this.CellReferenceMode)
            {
                // In numeric mode only, leaving the field with its text cleared resets the value
                // to 1.
                if (string.IsNullOrEmpty(((UpDownBase)sender).Text))
                {
                    this.numUpDown.Value = 1;
                }
            }
        }
    }
}
