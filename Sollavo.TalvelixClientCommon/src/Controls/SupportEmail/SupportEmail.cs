/*
 * Builds a support email form. The address and mail server fields start from the preferences and
 * write every edit back to them. The attachment list is rebuilt from both log folders whenever
 * either folder name is set. Send checks the address and server, joins the message and status into
 * the body, and mails the listed files; success raises MailSent. Every error goes to LogError
 * first, and send problems also go out through RaiseError. When the process has no preferences,
 * the fields start empty and edits are not stored.
 */
using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Web.Mail;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.Util.Web;

namespace Sollavo.TalvelixClientCommon.Controls.SupportEmail
{
    /// <summary>
    /// An email to support: the user's address and mail server (taken from, and kept in, the
    /// preferences), a message, the status text the host supplies, and today's log files from
    /// the toolkit's and the add-in loader's folders in the user's Documents as attachments.
    /// Send mails it to SupportEmailAddress through the mail server and raises MailSent;
    /// problems are raised through RaiseError with a plain message box asked for.
    /// </summary>
    public class SupportEmail : UserControl
    {
        /// <summary>
        /// Set only through Reason, so the label and the subject agree; the default Error matches
        /// the label text set in InitializeComponent.
        /// </summary>
        private EmailReason m_reason;
        private string m_logDirectoryName;
        private string m_loaderLogDirectoryName;

        public event RaiseErrorEventHandler RaiseError;
        public event LogErrorEventHandler LogError;
        public event MailServerTextChangedEventHandler MailServerTextChanged;
        public event EmailAddressChangedEventHandler EmailAddressChanged;
        public event EventHandler MailSent;
        public event EventHandler Cancel;

        public SupportEmail()
        {
            InitializeComponent();
            Preferences preferences = currentPreferences();
            if (preferences != null)
            {
                this.txtEmailAddress.Text = preferences.EmailAddress;
                // An empty stored server falls back to the add-in config's server, so a user who
                // never typed one still starts with a value.
                this.txtMailServer.Text = string.IsNullOrEmpty(preferences.MailServer) ? preferences.AddinConfigMailServer : preferences.MailServer;
            }
            // The handlers are attached only after the fields are filled, so loading the stored
            // values neither writes them back nor raises EmailAddressChanged or
            // MailServerTextChanged.
            this.txtEmailAddress.TextChanged += new EventHandler(this.txtEmailAddress_TextChanged);
            this.txtMailServer.TextChanged += new EventHandler(this.txtMailServer_TextChanged);
        }

        #region Public properties
        public EmailReason Reason
        {
            get { return m_reason; }
            set
            {
                m_reason = value;
                // The enum name is shown as it stands, e.g. Support gives "Reason: Support".
                this.lblReason.Text = "Reason: " + value;
            }
        }

        public bool ShowReasonLabel
        {
            get { return this.lblReason.Visible; }
            set { this.lblReason.Visible = value; }
        }

        public bool ShowCancelButton
        {
            get { return this.btnCancel.Visible; }
            set { this.btnCancel.Visible = value; }
        }

        /// <summary>
        /// Passed unchecked to Email.sendEmail as the recipient, so the host sets it before the
        /// user can send.
        /// </summary>
        public string SupportEmailAddress { get; set; }

        public string InitialText
        {
            get { return this.txtMessage.Text; }
            set { this.txtMessage.Text = value; }
        }

        /// <summary>
        /// Whatever is set here is appended to the email body after a blank line.
        /// </summary>
        public string Status
        {
            get { return this.txtStatus.Text; }
            set { this.txtStatus.Text = value; }
        }

        public Color StatusBoxBackColor
        {
            get { return this.txtStatus.BackColor; }
            set { this.txtStatus.BackColor = value; }
        }

        public Color AttachmentBoxBackColor
        {
            get { return this.lstAttachments.BackColor; }
            set { this.lstAttachments.BackColor = value; }
        }

        /// <summary>
        /// Folder in Documents holding the toolkit's logs.
        /// </summary>
        public string LogDirectoryName
        {
            get { return m_logDirectoryName; }
            set
            {
                // Setting either name rebuilds the whole list from both folders, so the order in
                // which the host sets the two does not matter.
                m_logDirectoryName = value;
                listAttachments();
            }
        }

        /// <summary>
        /// Folder in Documents holding the add-in loader's logs.
        /// </summary>
        public string LoaderLogDirectoryName
        {
            get { return m_loaderLogDirectoryName; }
            set
            {
                m_loaderLogDirectoryName = value;
                listAttachments();
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Returns null instead of throwing, and every caller here reads null as "no preferences to
        /// read or update".
        /// </summary>
        private static Preferences currentPreferences()
        {
            try
            {
                return Preferences.getInstance();
            }
            catch
            {
                // Preferences not initialised in this process.
                return null;
            }
        }

        /// <summary>
        /// Lists the log files written today in the two log folders.
        /// </summary>
        private void listAttachments()
        {
            this.lstAttachments.Items.Clear();
            string documents = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            // Each folder has its own try, so a failure in the first is logged and the second is
            // still listed.
            foreach (string folderName in new[] { m_logDirectoryName, m_loaderLogDirectoryName })
            {
                try
                {
                    // A null or empty name, or a folder that does not exist, is skipped with no
                    // error.
                    string folder = string.IsNullOrEmpty(folderName) ? null : Path.Combine(documents, folderName);
                    if (folder == null || !Directory.Exists(folder))
                        continue;
                    foreach (string file in Directory.GetFiles(folder))
                    {
                        // Keeps only files last written on today's local date, e.g. a log last
                        // written at 23:59 yesterday is left out and one written at 00:01 today is
                        // listed; subfolders are not searched.
                        if (File.GetLastWriteTime(file).Date == DateTime.Today)
                            this.lstAttachments.Items.Add(file);
                    }
                }
                catch (Exception ex)
                {
                    onLogError(ex);
                }
            }
        }

        private void btnSend_Click(object sender, EventArgs e)
        {
            string from = this.txtEmailAddress.Text.Trim();
            if (!Email.isEmailSyntaxValid(from))
            {
                onRaiseError(new ArgumentException("Please enter a valid email address."));
                return;
            }
            // The server only has to be non-blank; it is trimmed here and again when sending.
            if (this.txtMailServer.Text.Trim().Length == 0)
            {
                onRaiseError(new ArgumentException("Please enter the mail server to send the email through."));
                return;
            }

            // The message, a blank line, then the status: "It failed" with status "v1" gives "It
            // failed", an empty line, "v1".
            string body = string.Format("{0}{1}{1}{2}", this.txtMessage.Text, Environment.NewLine, this.txtStatus.Text);
            var attachments = new ArrayList(this.lstAttachments.Items);
            // The subject carries the reason, e.g. "Toolkit support: Error"; a false result is
            // turned into an error naming the trimmed server.
            if (Email.sendEmail(SupportEmailAddress, from, null, null, "Toolkit support: " + m_reason, body,
                this.txtMailServer.Text.Trim(), MailFormat.Text, false, attachments))
            {
                MailSent?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                onRaiseError(new InvalidOperationException(string.Format("The email could not be sent through the mail server '{0}'.", this.txtMailServer.Text.Trim())));
            }
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Cancel?.Invoke(this, EventArgs.Empty);
        }

        private void txtEmailAddress_TextChanged(object sender, EventArgs e)
        {
            Preferences preferences = currentPreferences();
            // Each keystroke updates the preferences object; nothing here calls saveConfig.
            if (preferences != null)
                preferences.EmailAddress = this.txtEmailAddress.Text;
            EmailAddressChanged?.Invoke(this.txtEmailAddress.Text);
        }

        private void txtMailServer_TextChanged(object sender, EventArgs e)
        {
            Preferences preferences = currentPreferences();
            if (preferences != null)
                preferences.MailServer = this.txtMailServer.Text;
            MailServerTextChanged?.Invoke(this.txtMailServer.Text);
        }

        private void onRaiseError(Exception ex)
        {
            onLogError(ex);
            // Logs before raising and always passes true, so a send problem is shown in a plain
            // box rather than another email form.
            RaiseError?.Invoke(ex, true);
        }

        private void onLogError(Exception ex)
        {
            LogError?.Invoke(ex);
        }
        #endregion

        private Label lblReason;
        private Label lblEmailAddress;
        private TextBox txtEmailAddress;
        private Label lblMailServer;
        private TextBox txtMailServer;
        private TextBox txtMessage;
        private TextBox txtStatus;
        private ListBox lstAttachments;
        private FlowLayoutPanel pnlButtons;
        private Button btnSend;
        private Button btnCancel;

        private void InitializeComponent()
        {
            this.lblReason = new Label { Name = "lblReason", Dock = DockStyle.Top, Height = 24, Text = "Reason: Error" };
            this.lblEmailAddress = new Label { Text = "Your email address:", AutoSize = true, Anchor = AnchorStyles.Left };
            this.txtEmailAddress = new TextBox { Name = "txtEmailAddress", Dock = DockStyle.Fill };
            this.lblMailServer = new Label { Text = "Mail server:", AutoSize = true, Anchor = AnchorStyles.Left };
            this.txtMailServer = new TextBox { Name = "txtMailServer", Dock = DockStyle.Fill };
            this.txtMessage = new TextBox { Name = "txtMessage", Multiline = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Fill };
            this.txtStatus = new TextBox { Name = "txtStatus", Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Dock = DockStyle.Bottom, Height = 110 };
            this.lstAttachments = new ListBox { Name = "lstAttachments", Dock = DockStyle.Bottom, Height = 60, HorizontalScrollbar = true };
            this.pnlButtons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34 };
            this.btnSend = new Button { Name = "btnSend", Text = "Send", Size = new Size(75, 23) };
            this.btnCancel = new Button { Name = "btnCancel", Text = "Cancel", Size = new Size(75, 23) };
            var fields = new TableLayoutPanel { Dock = DockStyle.Top, ColumnCount = 2, RowCount = 2, Height = 56 };
            this.SuspendLayout();

            fields.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
            fields.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            fields.Controls.Add(this.lblEmailAddress, 0, 0);
            fields.Controls.Add(this.txtEmailAddress, 1, 0);
            fields.Controls.Add(this.lblMailServer, 0, 1);
            fields.Controls.Add(this.txtMailServer, 1, 1);
            this.btnSend.Click += new EventHandler(this.btnSend_Click);
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.pnlButtons.Controls.Add(this.btnCancel);
            this.pnlButtons.Controls.Add(this.btnSend);

            // Fill first, then the docked edges from the outside in.
            this.Controls.Add(this.txtMessage);
            this.Controls.Add(fields);
            this.Controls.Add(this.lblReason);
            this.Controls.Add(this.lstAttachments);
            this.Controls.Add(this.txtStatus);
            this.Controls.Add(this.pnlButtons);
            this.Name = "SupportEmail";
            this.Size = new Size(500, 500);
            this.ResumeLayout(false);
        }
    }
}
