using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace SollavoTalvelix.Tests.Rtd
{
    /// <summary>
    /// Plays the user at the screen (run under Xvfb): every dialog the code under test opens is
    /// handed once, on its own thread, to the answer, and its message is kept. The default answer
    /// logs in as analyst (remembered) in the login dialog and presses OK or Yes elsewhere.
    /// </summary>
    sealed class Dialogs : IDisposable
    {
        readonly Func<Form, string, string> m_answer;
        readonly HashSet<Form> m_handled = new HashSet<Form>();
        readonly List<string> m_messages = new List<string>();
        readonly Thread m_thread;
        volatile bool m_stop;

        /// <summary>answer gets the dialog and its message and gives the button to press (null to
        /// leave it).</summary>
        public Dialogs(Func<Form, string, string> answer = null)
        {
            m_answer = answer ?? ((form, message) => null);
            m_thread = new Thread(watch) { IsBackground = true };
            m_thread.Start();
        }

        public string[] Messages
        {
            get { lock (m_messages) return m_messages.ToArray(); }
        }

        void watch()
        {
            while (!m_stop)
            {
                Thread.Sleep(50);
                Form[] forms;
                try { forms = Application.OpenForms.Cast<Form>().ToArray(); }
                catch (InvalidOperationException) { continue; }
                foreach (Form form in forms.Where(f => f.Visible && f.IsHandleCreated && m_handled.Add(f)))
                {
                    form.BeginInvoke((Action)(() => answer(form)));
                }
            }
        }

        void answer(Form form)
        {
            string message = messageOf(form);
            lock (m_messages) m_messages.Add(message);
            string button = m_answer(form, message);
            if (button == null && form.Name == "Credentials")
            {
                form.Controls.Find("txtUserName", true)[0].Text = "analyst";
                form.Controls.Find("txtPassword", true)[0].Text = "Harbour-42";
                ((CheckBox)form.Controls.Find("chkRememberMe", true)[0]).Checked = true;
                button = "OK";
            }
            Button press = buttons(form).FirstOrDefault(b => b.Text.Replace("&", "") == (button ?? "OK"))
                ?? buttons(form).FirstOrDefault(b => button == null && b.Text.Replace("&", "") == "Yes");
            if (press != null)
                press.PerformClick();
            // A click that sets the result does not wake a modal loop that has no other message
            // waiting (Mono): closing the dialog does, and keeps the result.
            if (form.DialogResult != DialogResult.None)
                form.Close();
        }

        static IEnumerable<Button> buttons(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                if (control is Button)
                    yield return (Button)control;
                foreach (Button inner in buttons(control))
                    yield return inner;
            }
        }

        /// <summary>The text of a message box (Mono's keeps it in a field), of a dialog's message
        /// label, or the title.</summary>
        static string messageOf(Form form)
        {
            FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
            if (text != null)
                return (string)text.GetValue(form);
            Control[] label = form.Controls.Find("lblMessage", true);
            return label.Length > 0 ? label[0].Text : form.Name + ": " + form.Text;
        }

        public void Dispose()
        {
            m_stop = true;
            m_thread.Join();
        }
    }
}
