/*
 * Collects a login, checks locally only that a user name is present, and leaves the real check to
 * the IProxyHelper passed in. DialogResult.OK, which closes the dialog, is set only after every
 * server call in btnOK_Click succeeds. A refusal or thrown exception keeps the dialog open, with
 * the reason in lblError. An emulated user, when allowed and entered, is logged in as a second
 * step after the user's own login.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sollavo.TalvelixClientCommon.Forms
{
    /// <summary>
    /// The login dialog: user name, password and "remember me". OK hands them to the helper,
    /// which checks them with the server; the dialog closes with DialogResult.OK only when they
    /// are accepted. A refusal is shown in the dialog, which stays open for another try. When
    /// the user may emulate, a further box takes the user to work as.
    /// </summary>
    public class Credentials : Form
    {
        private const string MSG_NO_USER_NAME = "Please enter your user name.";
        private const string MSG_LOGIN_FAILED = "Login failed. Please check your user name and password.";

        private readonly IProxyHelper m_helper;
        private readonly bool m_canEmulate;

        public Credentials(IProxyHelper helper, bool loginFailure, bool canEmulate)
        {
            m_helper = helper;
            m_canEmulate = canEmulate;
            InitializeComponent();

            this.lblEmulateUser.Visible = canEmulate;
            this.txtEmulateUser.Visible = canEmulate;
            // Lets the caller reopen the dialog after a failed login with the reason already
            // shown.
            if (loginFailure)
            {
                this.lblError.Text = MSG_LOGIN_FAILED;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The user name is trimmed, the password is passed exactly as typed.
            string userName = this.txtUserName.Text.Trim();
            if (userName.Length == 0)
            {
                this.lblError.Text = MSG_NO_USER_NAME;
                this.txtUserName.Focus();
                return;
            }

            try
            {
                // A refusal returns without setting DialogResult, so the dialog stays open for
                // another try.
                if (!m_helper.updateCredentials(userName, this.txtPassword.Text, this.chkRememberMe.Checked))
                {
                    this.lblError.Text = MSG_LOGIN_FAILED;
                    return;
                }

                string emulatedUser = this.txtEmulateUser.Text.Trim();
                // m_canEmulate is checked again, so any text in the hidden box is ignored when
                // emulation is not allowed.
                if (m_canEmulate && emulatedUser.Length > 0)
                {
                    // The server gives a credential for the emulated session, which then replaces
                    // the user's own.
                    string emulatedCredential = m_helper.emulateUserAccount(userName, emulatedUser, true);
                    // Logs in with the emulated credential and the same password, with rememberMe
                    // false, whatever the box says.
                    if (!m_helper.updateCredentials(emulatedCredential, this.txtPassword.Text, false))
                    {
                        this.lblError.Text = MSG_LOGIN_FAILED;
                        return;
                    }
                }

                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // Also catches errors from emulateUserAccount; the message is shown and the dialog
                // stays open.
                this.lblError.Text = ex.Message;
            }
        }

        private Label lblUserName;
        private TextBox txtUserName;
        private Label lblPassword;
        private TextBox txtPassword;
        private Label lblEmulateUser;
        private TextBox txtEmulateUser;
        private CheckBox chkRememberMe;
        private Label lblError;
        private Button btnOK;
        private Button btnCancel;

        /// <summary>
        /// AcceptButton makes Enter run btnOK_Click; Cancel and Esc close the dialog with
        /// DialogResult.Cancel and call no server.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblUserName = new Label();
            this.txtUserName = new TextBox();
            this.lblPassword = new Label();
            this.txtPassword = new TextBox();
            this.lblEmulateUser = new Label();
            this.txtEmulateUser = new TextBox();
            this.chkRememberMe = new CheckBox();
            this.lblError = new Label();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();

            this.lblUserName.Location = new Point(12, 15);
            this.lblUserName.Size = new Size(90, 20);
            this.lblUserName.Text = "User name:";
            this.txtUserName.Location = new Point(110, 12);
            this.txtUserName.Name = "txtUserName";
            this.txtUserName.Size = new Size(200, 20);
            this.txtUserName.TabIndex = 0;

            this.lblPassword.Location = new Point(12, 43);
            this.lblPassword.Size = new Size(90, 20);
            this.lblPassword.Text = "Password:";
            this.txtPassword.Location = new Point(110, 40);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.Size = new Size(200, 20);
            this.txtPassword.TabIndex = 1;

            this.lblEmulateUser.Location = new Point(12, 71);
            this.lblEmulateUser.Size = new Size(90, 20);
            this.lblEmulateUser.Text = "Emulate user:";
            this.txtEmulateUser.Location = new Point(110, 68);
            this.txtEmulateUser.Name = "txtEmulateUser";
            this.txtEmulateUser.Size = new Size(200, 20);
            this.txtEmulateUser.TabIndex = 2;

            this.chkRememberMe.Location = new Point(110, 96);
            this.chkRememberMe.Name = "chkRememberMe";
            this.chkRememberMe.Size = new Size(200, 20);
            this.chkRememberMe.TabIndex = 3;
            this.chkRememberMe.Text = "Remember me";

            this.lblError.ForeColor = Color.Firebrick;
            this.lblError.Location = new Point(12, 122);
            this.lblError.Name = "lblError";
            this.lblError.Size = new Size(298, 32);

            this.btnOK.Location = new Point(154, 160);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new Size(75, 23);
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);

            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new Point(235, 160);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(75, 23);
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new Size(322, 195);
            this.Controls.AddRange(new Control[] { this.lblUserName, this.txtUserName, this.lblPassword, this.txtPassword,
                this.lblEmulateUser, this.txtEmulateUser, this.chkRememberMe, this.lblError, this.btnOK, this.btnCancel });
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Credentials";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Login";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
