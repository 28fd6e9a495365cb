using System;
using System.Drawing;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.Controls.SupportEmail;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixComAddin.Forms;

namespace Sollavo.TalvelixComAddin
{
    /// <summary>
    /// The pane's status line: whether the user is logged in (as read from the shared data the
    /// RTD server keeps), with the actions to log in or out, refresh the data and write to
    /// support. StatusChanged is raised whenever the login or connection state changes (from
    /// logged out, which is where it starts).
    /// </summary>
    public class StatusBar : UserControl
    {
        private readonly PictureBox m_icon = new PictureBox { Dock = DockStyle.Left, Width = 22, SizeMode = PictureBoxSizeMode.CenterImage };
        private readonly Label m_text = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, AutoEllipsis = true };
        private readonly Button m_login = LinkButton(60, null);
        private readonly Button m_refresh = LinkButton(60, "Refresh");
        private readonly Button m_email = LinkButton(90, "Email support");
        private readonly Timer m_timer = new Timer { Interval = 2000 };
        private Action m_actionOnLogin;
        private bool m_loggedIn;
        private bool m_connected;

        public event EventHandler StatusChanged;

        public StatusBar()
        {
            Controls.Add(m_text);
            Controls.Add(m_icon);
            Controls.Add(m_email);
            Controls.Add(m_refresh);
            Controls.Add(m_login);
            m_login.Click += (s, e) => OnLoginClicked();
            m_refresh.Click += (s, e) => AddinHelper.Refresh();
            m_email.Click += (s, e) =>
            {
                using (EmailForm form = new EmailForm(EmailReason.Support, DataModel.UserStatus.CurrentStatus()))
                {
                    form.ShowDialog(WindowWrapper.FromCurrentProcess);
                }
            };
            m_timer.Tick += (s, e) => CheckStatus();
        }

        private static Button LinkButton(int width, string text)
        {
            Button button = new Button { Dock = DockStyle.Right, Width = width, Text = text, FlatStyle = FlatStyle.Flat, ForeColor = Color.Blue, Cursor = Cursors.Hand };
            button.FlatAppearance.BorderSize = 0;
            return button;
        }

        /// <summary>What to do after the user has logged in from here.</summary>
        public void SetActionOnLogin(Action action)
        {
            m_actionOnLogin = action;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (!DesignMode)
            {
                CheckStatus();
                m_timer.Start();
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                m_timer.Dispose();
            }
            base.Dispose(disposing);
        }

        private void OnLoginClicked()
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                if (AddinHelper.IsLoggedIn)
                {
                    AddinHelper.Logout();
                    CheckStatus();
                }
                else
                {
                    AddinHelper.Login();
                    CheckStatus();
                    if (AddinHelper.IsLoggedIn && m_actionOnLogin != null)
                    {
                        m_actionOnLogin();
                    }
                }
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Reads the shared data again; shows the state and raises StatusChanged when the login
        /// or connection state differs from the last seen.
        /// </summary>
        private void CheckStatus()
        {
            SharedData shared = SharedData.DeserializeFromXml();
            if (shared != null || AddinHelper.SharedData == null)
            {
                AddinHelper.SharedData = shared;
            }
            bool loggedIn = AddinHelper.IsLoggedIn, connected = AddinHelper.IsConnected;
            bool changed = m_loggedIn != loggedIn || m_connected != connected;
            m_loggedIn = loggedIn;
            m_connected = connected;
            m_text.Text = !loggedIn ? "Not logged in"
                : string.Format("Logged in as {0}{1}", AddinHelper.SharedData.UserName, connected ? string.Empty : " (offline)");
            m_icon.Image = loggedIn && connected ? Resources.Connected : Resources.Disconnected;
            m_login.Text = loggedIn ? "Log out" : "Log in";
            m_refresh.Enabled = loggedIn;
            if (changed && StatusChanged != null)
            {
                StatusChanged(this, EventArgs.Empty);
            }
        }
    }
}
