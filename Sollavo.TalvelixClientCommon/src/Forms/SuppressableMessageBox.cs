/*
 * Shows a message with OK or Yes/No buttons and a "do not show again" box, and stores the answer
 * only when the form closes. A time-out or a close from the title bar leaves Cancel or None, so it
 * stores nothing. A stored entry pairs the message's number with the numeric answer and is saved
 * to the configuration at once.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon.DataModel;
using Message = Sollavo.TalvelixClientCommon.DataModel.Message;

namespace Sollavo.TalvelixClientCommon.Forms
{
    /// <summary>
    /// A message box with a "Do not show this message again" box. When it is ticked, the answer
    /// is stored in the preferences' suppressed messages, where MessageHelper finds it, so the
    /// message is not shown again and the stored answer is used instead. A time-out (in
    /// milliseconds, 0 for none) closes the box unanswered, which stores nothing.
    /// </summary>
    public class SuppressableMessageBox : Form
    {
        /// <summary>
        /// The number stored with the answer, by which MessageHelper finds the message again.
        /// </summary>
        private readonly MessageHelper.SuppressableMessages m_message;

        public SuppressableMessageBox(string message, string caption, MessageHelper.SuppressableMessages suppressableMessage,
            SuppressableMessageBoxButtons buttons, int timeOut)
        {
            m_message = suppressableMessage;
            InitializeComponent();

            this.Text = caption;
            this.lblMessage.Text = message;
            // The flow is right to left, so No, added first, sits rightmost and Yes, added later,
            // sits to its left.
            if (buttons == SuppressableMessageBoxButtons.YesNo)
            {
                this.pnlButtons.Controls.Add(createButton("&No", DialogResult.No));
                // The default button is also the AcceptButton, so Enter chooses Yes or OK.
                this.AcceptButton = createButton("&Yes", DialogResult.Yes);
            }
            else
            {
                this.AcceptButton = createButton("OK", DialogResult.OK);
            }
            this.pnlButtons.Controls.Add((Button)this.AcceptButton);

            // Zero or less means no time-out; 5000 closes the box after five seconds.
            if (timeOut > 0)
            {
                this.tmrTimeOut.Interval = timeOut;
                this.tmrTimeOut.Start();
            }
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            // Stops the timer so it cannot tick again after the form has closed.
            this.tmrTimeOut.Stop();
            // Only a real answer is stored, e.g. ticking the box and pressing Yes stores 6, the
            // value of DialogResult.Yes.
            if (this.chkDontShowAgain.Checked && this.DialogResult != DialogResult.Cancel && this.DialogResult != DialogResult.None)
            {
                Preferences preferences = Preferences.getInstance();
                if (preferences.SuppressedMessages == null)
                {
                    preferences.SuppressedMessages = new List<Message>();
                }
                preferences.SuppressedMessages.Add(new Message((int)m_message, (int)this.DialogResult));
                // Saved at once, so the suppression holds even if the host never saves the
                // preferences itself.
                preferences.saveConfig();
            }
            base.OnFormClosed(e);
        }

        private Button createButton(string text, DialogResult result)
        {
            // The name follows the result, e.g. "btnYes" or "btnOK".
            return new Button { Text = text, DialogResult = result, Name = "btn" + result, Size = new Size(75, 23) };
        }

        private void tmrTimeOut_Tick(object sender, EventArgs e)
        {
            // Stops first so that the box is closed only once.
            this.tmrTimeOut.Stop();
            this.Close();
        }

        private Label lblMessage;
        private CheckBox chkDontShowAgain;
        private FlowLayoutPanel pnlButtons;
        private FlowLayoutPanel pnlContent;
        private Timer tmrTimeOut;

        /// <summary>
        /// The message, the box and the buttons one under the other in a panel that sizes the
        /// form; the buttons keep to the right.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblMessage = new Label();
            this.chkDontShowAgain = new CheckBox();
            this.pnlButtons = new FlowLayoutPanel();
            this.pnlContent = new FlowLayoutPanel();
            this.tmrTimeOut = new Timer();
            this.pnlContent.SuspendLayout();
            this.SuspendLayout();

            this.lblMessage.AutoSize = true;
            this.lblMessage.Margin = new Padding(12);
            this.lblMessage.MaximumSize = new Size(400, 0);
            this.lblMessage.MinimumSize = new Size(300, 40);
            this.lblMessage.Name = "lblMessage";

            this.chkDontShowAgain.AutoSize = true;
            this.chkDontShowAgain.Margin = new Padding(12, 0, 12, 0);
            this.chkDontShowAgain.Name = "chkDontShowAgain";
            this.chkDontShowAgain.Text = "Do not show this message again";

            this.pnlButtons.Anchor = AnchorStyles.Right;
            this.pnlButtons.AutoSize = true;
            this.pnlButtons.FlowDirection = FlowDirection.RightToLeft;
            this.pnlButtons.Name = "pnlButtons";
            this.pnlButtons.Padding = new Padding(6);

            this.pnlContent.AutoSize = true;
            this.pnlContent.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.pnlContent.FlowDirection = FlowDirection.TopDown;
            this.pnlContent.WrapContents = false;
            this.pnlContent.Name = "pnlContent";
            this.pnlContent.Controls.Add(this.lblMessage);
            this.pnlContent.Controls.Add(this.chkDontShowAgain);
            this.pnlContent.Controls.Add(this.pnlButtons);

            this.tmrTimeOut.Tick += new EventHandler(this.tmrTimeOut_Tick);

            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.pnlContent);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "SuppressableMessageBox";
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.pnlContent.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
