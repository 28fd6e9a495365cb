using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Mail;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon.DataModel;

namespace Sollavo.TalvelixClientCommon.Controls.SupportEmail
{
    /// <summary>
    /// Why the user writes to support.
    /// </summary>
    public enum EmailReason
    {
        Error,
        Support
    }

    public delegate void RaiseErrorEventHandler(Exception ex, bool forceStandardMsgBox);
    public delegate void LogErrorEventHandler(Exception ex);
    public delegate void MailServerTextChangedEventHandler(string mailServer);
    public delegate void EmailAddressChangedEventHandler(string emailAddress);

    /// <summary>
    /// A message to support: the user's address, the mail server, the message, the status lines
    /// and the newest log files as attachments. Send mails it to SupportEmailAddress through the
    /// mail server (host or host:port); Cancel gives up.
    /// </summary>
    public class SupportEmail : UserControl
    {
        private readonly Label m_reasonLabel = new Label { Dock = DockStyle.Top, Height = 36 };
        private readonly TextBox m_address = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox m_mailServer = new TextBox { Dock = DockStyle.Top };
        private readonly TextBox m_message = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };
        private readonly TextBox m_status = new TextBox { Dock = DockStyle.Bottom, Height = 110, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };
        private readonly ListBox m_attachments = new ListBox { Dock = DockStyle.Bottom, Height = 48 };
        private readonly Button m_send = new Button { Text = "Send", Dock = DockStyle.Right };
        private readonly Button m_cancel = new Button { Text = "Cancel", Dock = DockStyle.Right };
        private EmailReason m_reason;
        private string m_logDirectoryName;
        private string m_loaderLogDirectoryName;

        public event RaiseErrorEventHandler RaiseError;
        public event LogErrorEventHandler LogError;
        public event MailServerTextChangedEventHandler MailServerTextChanged;
        public event EventHandler MailSent;
        public event EmailAddressChangedEventHandler EmailAddressChanged;
        public event EventHandler Cancel;

        public SupportEmail()
        {
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 30, Padding = new Padding(0, 4, 0, 0) };
            buttons.Controls.Add(m_send);
            buttons.Controls.Add(m_cancel);
            Controls.Add(m_message);
            Controls.Add(new Label { Text = "Message:", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(m_mailServer);
            Controls.Add(new Label { Text = "Mail server:", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(m_address);
            Controls.Add(new Label { Text = "Your email address:", Dock = DockStyle.Top, Height = 18 });
            Controls.Add(m_reasonLabel);
            Controls.Add(new Label { Text = "Status:", Dock = DockStyle.Bottom, Height = 18 });
            Controls.Add(m_status);
            Controls.Add(new Label { Text = "Attachments:", Dock = DockStyle.Bottom, Height = 18 });
            Controls.Add(m_attachments);
            Controls.Add(buttons);

            Preferences prefs = Preferences.getInstance();
            SharedData shared = SharedData.DeserializeFromXml();
            m_address.Text = shared != null && shared.IsLoggedIn ? shared.LoggedInUserEmail : null;
            m_mailServer.Text = prefs != null ? prefs.AddinConfigMailServer : null;
            m_address.Leave += (s, e) => { if (EmailAddressChanged != null) EmailAddressChanged(m_address.Text); };
            m_mailServer.Leave += (s, e) => { if (MailServerTextChanged != null) MailServerTextChanged(m_mailServer.Text); };
            m_send.Click += (s, e) => Send();
            m_cancel.Click += (s, e) => { if (Cancel != null) Cancel(this, EventArgs.Empty); };
            Reason = EmailReason.Error;
        }

        public EmailReason Reason
        {
            get { return m_reason; }
            set
            {
                m_reason = value;
                m_reasonLabel.Text = value == EmailReason.Error
                    ? "An error has occurred. Please tell us what you were doing when it happened."
                    : "Please tell us how we can help.";
            }
        }

        public bool ShowReasonLabel { get { return m_reasonLabel.Visible; } set { m_reasonLabel.Visible = value; } }
        public bool ShowCancelButton { get { return m_cancel.Visible; } set { m_cancel.Visible = value; } }
        public string SupportEmailAddress { get; set; }
        public string InitialText { get { return m_message.Text; } set { m_message.Text = value; } }
        public string Status { get { return m_status.Text; } set { m_status.Text = value; } }
        public Color StatusBoxBackColor { get { return m_status.BackColor; } set { m_status.BackColor = value; } }
        public Color AttachmentBoxBackColor { get { return m_attachments.BackColor; } set { m_attachments.BackColor = value; } }

        /// <summary>The folder (under the user's documents) of the toolkit's logs.</summary>
        public string LogDirectoryName
        {
            get { return m_logDirectoryName; }
            set { m_logDirectoryName = value; ListAttachments(); }
        }

        /// <summary>The folder (under the user's documents) of the add-in loader's logs.</summary>
        public string LoaderLogDirectoryName
        {
            get { return m_loaderLogDirectoryName; }
            set { m_loaderLogDirectoryName = value; ListAttachments(); }
        }

        /// <summary>The newest log file of each log folder.</summary>
        private void ListAttachments()
        {
            m_attachments.Items.Clear();
            foreach (string name in new[] { m_logDirectoryName, m_loaderLogDirectoryName }.Where(n => !string.IsNullOrEmpty(n)))
            {
                DirectoryInfo dir = new DirectoryInfo(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), name));
                FileInfo newest = dir.Exists ? dir.GetFiles("*.log").OrderByDescending(f => f.LastWriteTime).FirstOrDefault() : null;
                if (newest != null)
                {
                    m_attachments.Items.Add(newest.FullName);
                }
            }
        }

        /// <summary>
        /// Mails the message, status and attachments from the user's address to support. Without
        /// a valid address of the user nothing is sent.
        /// </summary>
        private void Send()
        {
            try
            {
                MailAddress from;
                try
                {
                    from = new MailAddress(m_address.Text.Trim());
                }
                catch (FormatException)
                {
                    throw new ArgumentException("Please enter your email address.");
                }
                string[] server = m_mailServer.Text.Trim().Split(':');
                using (MailMessage mail = new MailMessage(from, new MailAddress(SupportEmailAddress)))
                using (SmtpClient client = server.Length > 1 ? new SmtpClient(server[0], int.Parse(server[1])) : new SmtpClient(server[0]))
                {
                    mail.Subject = string.Format("{0}: {1}", m_reason == EmailReason.Error ? "Error report" : "Support request", from.Address);
                    mail.Body = m_message.Text + Environment.NewLine + Environment.NewLine + m_status.Text;
                    foreach (string file in m_attachments.Items)
                    {
                        mail.Attachments.Add(new Attachment(new MemoryStream(File.ReadAllBytes(file)), Path.GetFileName(file)));
                    }
                    client.Send(mail);
                }
                if (MailSent != null) MailSent(this, EventArgs.Empty);
            }
            catch (Exception ex)
            {
                if (LogError != null) LogError(ex);
                if (RaiseError != null) RaiseError(ex, true);
            }
        }
    }
}
