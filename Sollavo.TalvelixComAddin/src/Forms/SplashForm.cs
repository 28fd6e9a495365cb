/*
 * The constructor sizes the window from the definition and starts the optional close timer.
 * Navigation waits until the form is first shown. After each completed document, the close element
 * is looked up again and hooked.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon.DataModel;

namespace Sollavo.TalvelixComAddin.Forms
{
    /// <summary>
    /// The splash screen the server asks for after login: its page, in the API session (its
    /// cookies), at its size; it closes after its time-out (seconds) or when the page's element
    /// CloseElementId is clicked.
    /// </summary>
    public class SplashForm : Form
    {
        private readonly WebBrowser m_browser = new WebBrowser { Dock = DockStyle.Fill, ScriptErrorsSuppressed = true };
        private readonly SplashScreenDefinition m_definition;

        public SplashForm(SplashScreenDefinition definition)
        {
            m_definition = definition;
            Text = "GARRALIN Caldera Toolkit";
            StartPosition = FormStartPosition.CenterScreen;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            ShowInTaskbar = false;
            // A width or height of zero or less falls back to 600 by 400.
            ClientSize = new Size(definition.Width > 0 ? definition.Width : 600, definition.Height > 0 ? definition.Height : 400);
            Controls.Add(m_browser);
            m_browser.DocumentCompleted += (s, e) => HookCloseElement();
            if (definition.TimeOut > 0)
            {
                // TimeOut is in seconds, so 5 gives 5000 ms; the timer stops on its first tick, so
                // the form is closed only once from here.
                Timer timer = new Timer { Interval = definition.TimeOut * 1000 };
                timer.Tick += (s, e) => { timer.Stop(); Close(); };
                timer.Start();
            }
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);
            // Cookies "a=1" and "b=2" give the header "Cookie: a=1; b=2" with its closing CRLF; an
            // empty list sends no extra header.
            string cookies = string.Join("; ", m_definition.Cookies);
            m_browser.Navigate(m_definition.Url, null, null, string.IsNullOrEmpty(cookies) ? null : "Cookie: " + cookies + "\r\n");
        }

        private void HookCloseElement()
        {
            try
            {
                // With no element id or no document, nothing is hooked, and the form closes only
                // by its timer or by the user.
                HtmlElement close = string.IsNullOrEmpty(m_definition.CloseElementId) || m_browser.Document == null
                    ? null : m_browser.Document.GetElementById(m_definition.CloseElementId);
                if (close != null)
                {
                    close.Click += (s, e) => Close();
                }
            }
            catch (Exception ex)
            {
                // Errors here are only logged, so the form still shows and can close by its timer
                // or by the user.
                AddinHelper.LogError(ex);
            }
        }
    }
}
