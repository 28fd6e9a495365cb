// Stand-in for Excel's InputBox dialog: a prompt, a text box and OK/Cancel.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.Office.Interop.Excel
{
    internal class InputBoxForm : Form
    {
        private readonly TextBox m_answer = new TextBox { Left = 12, Top = 40, Width = 300 };

        internal InputBoxForm(string prompt, string title, string start)
        {
            Text = title;
            ClientSize = new Size(324, 110);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            MinimizeBox = MaximizeBox = false;
            m_answer.Text = start;
            Button ok = new Button { Text = "OK", Left = 156, Top = 74, DialogResult = DialogResult.OK };
            Button cancel = new Button { Text = "Cancel", Left = 237, Top = 74, DialogResult = DialogResult.Cancel };
            Controls.AddRange(new Control[] { new Label { Text = prompt, Left = 12, Top = 12, Width = 300 }, m_answer, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        /// <summary>
        /// Gives the text even after Cancel, where Excel's Application.InputBox returns False.
        /// </summary>
        internal string Answer { get { return m_answer.Text; } }
    }
}
