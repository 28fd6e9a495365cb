/*
 * The text-box counterpart of the combo identifier control: Identifier and Text map straight to
 * the inner text box. Any non-empty text beginning with "=" is drawn in
 * AddinHelper.REFERENCE_COLOUR and other text in the normal window text colour. The button fetches
 * a range from AddinHelper.GetCellRangeFromUser and writes "=" plus that range into the box, which
 * goes through the same TextChanged handler as typing.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NSpring.Logging;

namespace Sollavo.TalvelixComAddin.Controls
{
    [Designer(typeof(System.Windows.Forms.Design.ParentControlDesigner))]
    public partial class TextIdentifierControl : UserControl
    {
        /// <summary>
        /// Passed unchanged to the range picker; both stay null unless the host sets them.
        /// </summary>
        private string m_cellRefBoxTitle;
        private string m_cellRefBoxPrompt;

        public event EventHandler IdentifierTextChanged;

        public TextIdentifierControl()
        {
            InitializeComponent();

            this.toolTip1.SetToolTip(this.btnReference, "Use this button to capture a cell reference");
        }

        /// <summary>
        /// Overridden so that Text reads and writes the inner text box rather than the
        /// UserControl's own text.
        /// </summary>
        public override string Text
        {
            get
            {
                return Identifier;
            }
            set
            {
                Identifier = value;
            }
        }

        public string Identifier
        {
            get
            {
                return txtIdentifier.Text;
            }
            set
            {
                txtIdentifier.Text = value;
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
                this.m_cellRefBoxPrompt = value;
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
                this.m_cellRefBoxTitle = value;
            }
        }

        public void SetFocus()
        {
            this.txtIdentifier.Focus();
        }

        private void txtIdentifier_TextChanged(object sender, EventArgs e)
        {
            // Empty text keeps whatever colour was last set, so a cleared reference stays in the
            // reference colour.
            if (!string.IsNullOrEmpty(txtIdentifier.Text))
            {
                if (txtIdentifier.Text.StartsWith("="))
                {
                    txtIdentifier.ForeColor = AddinHelper.REFERENCE_COLOUR;
                }
                else
                {
                    txtIdentifier.ForeColor = SystemColors.WindowText;
                }
            }
            // Raised for every change, including empty text and text written by the button, with
            // null arguments.
            if (this.IdentifierTextChanged != null)
            {
                IdentifierTextChanged(this, null);
            }
        }

        private void btnReference_Click(object sender, EventArgs e)
        {
            string cellRange = AddinHelper.GetCellRangeFromUser(m_cellRefBoxTitle, m_cellRefBoxPrompt);

            // A null or empty result leaves the text untouched.
            if (!string.IsNullOrEmpty(cellRange))
            {
                // Example: range "B3" becomes "=B3", which the TextChanged handler then colours as
                // a reference.
                txtIdentifier.Text = "=" + cellRange;
            }
        }
    }
}
