/*
 * Wraps a combo box and a cell-reference button into one identifier input, plus small helper types
 * used with it. The combo's text is exposed as both Identifier and Text. Any non-empty text
 * beginning with "=" is drawn in AddinHelper.REFERENCE_COLOUR. The button asks
 * AddinHelper.GetCellRangeFromUser for a range and writes "=" plus that range into the combo,
 * which goes through the same TextChanged path as typing. Return, text and selection changes are
 * re-raised as this control's own events with this control as sender and null arguments.
 * FilterItem builds display strings from a type/value pair, and on Load the combo's DisplayMember
 * is set to "Value".
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using NSpring.Logging;

namespace Sollavo.TalvelixComAddin.Controls
{
    public class ModifierSelectionChangedEventArgs : EventArgs
    {

        public ModifierSelectionChangedEventArgs(string selectedModifier)
        {
            this.SelectedModifier = selectedModifier;
        }

        public string SelectedModifier { get; set; }
    }

    /// <summary>
    /// Holds a filter type and value; Title and Value format them, and IsLiteral picks which format
    /// Value uses.
    /// </summary>
    public class FilterItem
    {
        private bool m_isLiteral;
        private string m_filterType;
        private string m_filterValue;

        public FilterItem(string filterType, string filterValue, bool itemIsLiteral)
        {
            m_filterType = filterType;
            m_filterValue = filterValue;
            m_isLiteral = itemIsLiteral;
        }

        public string Title
        {
            get
            {
                // Example: type "Name" and value "Smith" give "Name: Smith".
                return string.Format("{0}: {1}", m_filterType, m_filterValue);
            }
        }

        public bool IsLiteral
        {
            get
            {
                return m_isLiteral;
            }
        }

        public string Value
        {
            get
            {
                // Literal items return exactly the Title text.
                if (m_isLiteral)
                {
                    return this.Title;
                }
                else
                {
                    // Non-literal items put a quote and ampersand between the colon and the value:
                    // type "Name", value "A1" gives Name: " & A1.
                    return string.Format("{0}: \" & {1}", m_filterType, m_filterValue);
                }
            }
        }
    }

    public class ComboBoxItem
    {
        /// <summary>
        /// Starts at -1 with empty text until the two-argument constructor or the setters supply
        /// values.
        /// </summary>
        private int m_selectedIndex = -1;
        private string m_text = string.Empty;

        public ComboBoxItem()
        {
        }

        public ComboBoxItem(int selectedIndex, string text)
        {
            this.m_selectedIndex = selectedIndex;
            this.m_text = text;
        }

        public int SelectedIndex
        {
            get
            {
                return m_selectedIndex;
            }
            set
            {
                this.m_selectedIndex = value;
            }
        }

        public string Text
        {
            get
            {
                return m_text;
            }
            set
            {
                this.m_text = value;
            }
        }
    }

    [Designer(typeof(System.Windows.Forms.Design.ParentControlDesigner))]
    public partial class ComboIdentifierControl : UserControl
    {
        /// <summary>
        /// Passed unchanged to AddinHelper.GetCellRangeFromUser; both stay null unless the host
        /// sets the properties.
        /// </summary>
        private string m_cellRefBoxTitle;
        private string m_cellRefBoxPrompt;

        public event EventHandler IdentifierSubmitted;

        public event EventHandler IdentifierTextChanged;

        public event EventHandler SelectedValueChanged;

        public ComboIdentifierControl()
        {
            InitializeComponent();

            toolTip1.SetToolTip(btnReference, "Use this button to capture a cell reference");
        }

        /// <summary>
        /// Overridden so that reading or writing Text goes to the inner combo rather than to the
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
                return cmbIdentifier.Text;
            }
            set
            {
                cmbIdentifier.Text = value;
            }
        }

        public int SelectedIndex
        {
            get
            {
                return cmbIdentifier.SelectedIndex;
            }
            set
            {
                cmbIdentifier.SelectedIndex = value;
            }
        }

        public object SelectedItem
        {
            get
            {
                return cmbIdentifier.SelectedItem;
            }
            set
            {
                cmbIdentifier.SelectedItem = value;
            }
        }

        public string DisplayMember
        {
            get
            {
                return cmbIdentifier.DisplayMember;
            }
            set
            {
                cmbIdentifier.DisplayMember = value;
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

        public ComboBox.ObjectCollection Items
        {
            get
            {
                return cmbIdentifier.Items;
            }
        }

        public void SetFocus()
        {
            this.cmbIdentifier.Focus();
        }

        /// <summary>
        /// Only Return raises the event, and only when a handler is attached; the event arguments
        /// are null.
        /// </summary>
        private void cmbIdentifier_KeyDown(object sender, KeyEventArgs e)
        {
            if (IdentifierSubmitted != null)
            {
                if (e.KeyCode == Keys.Return)
                {
                    IdentifierSubmitted(this, null);
                }
            }
        }

        private void cmbIdentifier_TextChanged(object sender, EventArgs e)
        {
            // Empty text leaves ForeColor as it was, so clearing a reference keeps the reference
            // colour until non-empty text arrives.
            if (!string.IsNullOrEmpty(cmbIdentifier.Text))
            {
                if (cmbIdentifier.Text.StartsWith("="))
                {
                    cmbIdentifier.ForeColor = AddinHelper.REFERENCE_COLOUR;
                }
                else
                {
                    cmbIdentifier.ForeColor = SystemColors.WindowText;
                }
            }
            // Raised on every change, including empty text and text written by btnReference_Click.
            if (this.IdentifierTextChanged != null)
            {
                IdentifierTextChanged(this, null);
            }
        }

        private void btnReference_Click(object sender, EventArgs e)
        {
            // A null or empty result leaves the current text untouched.
            string cellRange = AddinHelper.GetCellRangeFromUser(m_cellRefBoxTitle, m_cellRefBoxPrompt);

            if (!string.IsNullOrEmpty(cellRange))
            {
                // Example: range "A1:B2" becomes "=A1:B2", and TextChanged then colours it as a
                // reference.
                cmbIdentifier.Text = "=" + cellRange;
            }
        }

        private void cmbIdentifier_SelectedValueChanged(object sender, EventArgs e)
        {
            if (this.SelectedValueChanged != null)
            {
                this.SelectedValueChanged(this, null);
            }
        }

        private void ComboIdentifierControl_Load(object sender, EventArgs e)
        {
            // Set on Load, so any DisplayMember the host assigns before the control loads is
            // overwritten here.
            this.DisplayMember = "Value";
        }
    }
}
