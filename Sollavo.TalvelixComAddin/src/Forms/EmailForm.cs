/*
 * Hosts the support-email control in a dialog. Every constructor funnels into the three-argument
 * one, which stores the reason, user status and initial text, swaps in an error icon for error
 * reports, configures the control, then scales the form. setupEmailControl fills in the log
 * folders, the recipient and a status summary, and wires up the control's events. Those handlers
 * either log, forward errors to AddinHelper, or close the dialog by setting DialogResult.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon.Controls.SupportEmail;

namespace Sollavo.TalvelixComAddin.Forms
{
    public partial class EmailForm : Form
    {
        private EmailReason m_reason;
        private string m_initialText;
        private DataModel.UserStatus m_userStatus;

        /// <summary>
        /// ex must not be null: its ToString text, which includes the stack trace, becomes the
        /// initial text. The status is read from UserStatus.CurrentStatus at construction.
        /// </summary>
        public EmailForm(Exception ex)
            : this(EmailReason.Error, Sollavo.TalvelixComAddin.DataModel.UserStatus.CurrentStatus(), ex.ToString())
        {
        }

        public EmailForm(EmailReason reason, DataModel.UserStatus status)
            : this(reason, status, (string)null)
        {
        }

        public EmailForm(EmailReason reason, DataModel.UserStatus status, string initialText)
        {
            // Must run first, because setupEmailControl uses supportEmailCtrl and that control is
            // created here.
            InitializeComponent();

            this.m_reason = reason;

            this.m_userStatus = status;
            this.m_initialText = initialText;

            if (this.m_reason == EmailReason.Error)
            {
                // A failure to load the icon resource is only logged, so the form keeps its
                // designer icon and still opens.
                try
                {
                    this.Icon = Resources.error;
                }
                catch (Exception ex)
                {
                    AddinHelper.LogError(ex);
                }
            }

            this.setupEmailControl();

            AddinHelper.ScaleControls(this);
        }

        private void setupEmailControl()
        {
            supportEmailCtrl.Reason = this.m_reason;
            supportEmailCtrl.LogDirectoryName = AddinConfig.Instance.LogDirectoryName;
            supportEmailCtrl.LoaderLogDirectoryName = AddinConfig.Instance.LoaderLogDirectoryName;
            // The recipient is the Preferences SupportEmail when a Preferences instance exists and
            // its address is non-empty. Otherwise it is AddinConfig's SupportEmail.
            supportEmailCtrl.SupportEmailAddress = (Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance() != null ?
                                        (!string.IsNullOrEmpty(Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance().SupportEmail) ?
                                                Sollavo.TalvelixClientCommon.DataModel.Preferences.getInstance().SupportEmail :
                                                    AddinConfig.Instance.SupportEmail) :
                                                        AddinConfig.Instance.SupportEmail);
            StringBuilder sb = new StringBuilder();
            // Status collection is best-effort: any exception, such as a null m_userStatus, is
            // logged. The lines appended before the failure are still handed to the control.
            try
            {
                int excelVersion = AddinHelper.AddinModule.HostMajorVersion;
                sb.AppendFormat("Excel Version: {0}{1}", excelVersion, Environment.NewLine);
                // Offline users get only the version and status lines; the account details are
                // added only when the user is online.
                if (!this.m_userStatus.OnLine)
                {
                    sb.AppendLine("Toolkit Status: [OFFLINE]");
                }
                else
                {
                    sb.AppendLine("Toolkit Status: [LOGGED IN]");
                    sb.AppendFormat("Toolkit Username: {0}{1}", m_userStatus.UserName, Environment.NewLine);
                    sb.AppendFormat("Session Start: {0}{1}", m_userStatus.SessionStart, Environment.NewLine);
                    sb.AppendFormat("Toolkit Server URL: {0}{1}", m_userStatus.Server, Environment.NewLine);
                    sb.AppendFormat("Toolkit Version: {0}{1}", m_userStatus.ClientVersion, Environment.NewLine);
                    sb.AppendFormat("Toolkit Currency: {0}{1}", m_userStatus.ClientCurrency, Environment.NewLine);

                    // Permissions are listed one per line with a "- " prefix, and null or empty
                    // entries are skipped. ClientDataVisibility is appended as an extra entry when
                    // its flag is set.
                    if (AddinHelper.SharedData != null)
                    {
                        sb.AppendLine("Permissions:");
                        foreach (string s in AddinHelper.SharedData.Permissions)
                        {
                            if (!string.IsNullOrEmpty(s))
                            {
                                sb.Append("- ");
                                sb.AppendLine(s);
                            }
                        }

                        if (AddinHelper.SharedData.HasClientDataVisibility)
                            sb.AppendLine("- ClientDataVisibility");
                    }
                }
            }
            catch (Exception ex)
            {
                AddinHelper.LogError(ex);
            }
            supportEmailCtrl.Status = sb.ToString();
            // The constructor calls this method once, so each event gets a single subscriber.
            supportEmailCtrl.RaiseError +=new Sollavo.TalvelixClientCommon.Controls.SupportEmail.RaiseErrorEventHandler(supportEmailCtrl_RaiseError);
            supportEmailCtrl.LogError +=new LogErrorEventHandler(supportEmailCtrl_LogError);
            supportEmailCtrl.MailServerTextChanged +=new MailServerTextChangedEventHandler(supportEmailCtrl_MailServerTextChanged);
            supportEmailCtrl.MailSent +=new EventHandler(supportEmailCtrl_MailSent);
            supportEmailCtrl.EmailAddressChanged +=new EmailAddressChangedEventHandler(supportEmailCtrl_EmailAddressChanged);
            supportEmailCtrl.Cancel +=new EventHandler(supportEmailCtrl_Cancel);
        }


        void supportEmailCtrl_Cancel(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it, so Cancel and MailSent end
            // ShowDialog with Cancel or OK respectively.
            this.DialogResult = DialogResult.Cancel;
        }

        void supportEmailCtrl_MailSent(object sender, EventArgs e)
        {
            AddinHelper.LogMessage(NSpring.Logging.Level.Info, "Support email sent!");
            this.DialogResult = DialogResult.OK;
        }

        void supportEmailCtrl_EmailAddressChanged(string emailAddress)
        {
            AddinHelper.LogMessage(NSpring.Logging.Level.Info, "Email address changed to: {0}", emailAddress);
        }

        void supportEmailCtrl_MailServerTextChanged(string mailServer)
        {
            AddinHelper.LogMessage(NSpring.Logging.Level.Info, "Mail server changed to: {0}", mailServer);
        }

        void supportEmailCtrl_RaiseError(Exception ex, bool forceStandardMsgBox)
        {
            // Passes the control's flag through, which asks for a standard message box instead of
            // the add-in's usual error display.
            AddinHelper.RaiseError(ex, forceStandardMsgBox);
        }

        void supportEmailCtrl_LogError(Exception ex)
        {
            AddinHelper.LogError(ex);
        }

    }
}
