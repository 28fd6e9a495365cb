/*
 * The form lists one name and value row per fact about an ApiProperty, with an OK button below
 * that closes it. A null property gives an empty list with only the button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sollavo.TalvelixApiCommon;

namespace Sollavo.TalvelixComAddin.Forms
{
    /// <summary>
    /// The properties of a field: its names, description, units, kind of value, and the
    /// modifiers and filters it takes.
    /// </summary>
    public class FieldPropertiesForm : Form
    {
        public FieldPropertiesForm(ApiProperty property)
        {
            Text = "Field Properties";
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 320);
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;

            ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
            list.Columns.Add("Property", 130);
            list.Columns.Add("Value", 270);
            if (property != null)
            {
                // The first true flag wins, in the order date, currency, number, text; a property
                // that is both currency and numeric shows "Currency value", and one with no flag
                // set shows an empty value.
                string kind = property.IsDateValue ? "Date" : property.IsCurrencyValue ? "Currency value"
                    : property.IsNumericValue ? "Number" : property.IsStringValue ? "Text" : string.Empty;
                Add(list, "Name", AddinHelper.GetPropertyDisplayName(property));
                Add(list, "Field name", AddinHelper.GetPropertyName(property));
                Add(list, "Description", property.Description);
                Add(list, "Units", property.Units);
                Add(list, "Value", kind);
                Add(list, "Date dependent", property.IsDateDependent ? "Yes" : "No");
                Add(list, "Latest data only", property.LatestDataOnly ? "Yes" : "No");
                // A null modifier array gives an empty cell; otherwise the modifiers' Name values
                // are joined with ", ".
                Add(list, "Modifiers", property.ApplicableModifierNames == null ? string.Empty
                    : string.Join(", ", Array.ConvertAll(property.ApplicableModifierNames, m => m.Name)));
                // A null filter array is treated as an empty one and gives an empty cell.
                Add(list, "Filters", string.Join(", ", property.ApplicableFilterNames ?? new string[0]));
                Add(list, "Deprecated", property.Deprecated ? "Yes" : "No");
            }
            Button ok = new Button { Text = "OK", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // WinForms docks controls from the last in the collection back to the first, so the
            // button added after the list takes its bottom strip first and the list fills the
            // rest.
            Controls.Add(list);
            Controls.Add(ok);
            // OK serves as both accept and cancel button, so Enter and Esc both close the form
            // with DialogResult.OK.
            AcceptButton = CancelButton = ok;
        }

        private static void Add(ListView list, string name, string value)
        {
            // The first string becomes the item's text and the second its sub-item; a null value
            // shows as an empty cell.
            list.Items.Add(new ListViewItem(new[] { name, value ?? string.Empty }));
        }
    }
}
