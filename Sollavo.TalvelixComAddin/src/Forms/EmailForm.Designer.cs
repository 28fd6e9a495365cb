namespace Sollavo.TalvelixComAddin.Forms
{
    partial class EmailForm
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EmailForm));
            this.supportEmailCtrl = new Sollavo.TalvelixClientCommon.Controls.SupportEmail.SupportEmail();
            this.SuspendLayout();
            // 
            // supportEmailCtrl
            // 
            this.supportEmailCtrl.AttachmentBoxBackColor = System.Drawing.SystemColors.Control;
            this.supportEmailCtrl.BackColor = System.Drawing.Color.White;
            this.supportEmailCtrl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.supportEmailCtrl.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(32)))), ((int)(((byte)(31)))), ((int)(((byte)(53)))));
            this.supportEmailCtrl.InitialText = null;
            this.supportEmailCtrl.LoaderLogDirectoryName = null;
            this.supportEmailCtrl.Location = new System.Drawing.Point(0, 0);
            this.supportEmailCtrl.LogDirectoryName = null;
            this.supportEmailCtrl.Name = "supportEmailCtrl";
            this.supportEmailCtrl.Padding = new System.Windows.Forms.Padding(10);
            this.supportEmailCtrl.Reason = Sollavo.TalvelixClientCommon.Controls.SupportEmail.EmailReason.Error;
            this.supportEmailCtrl.ShowCancelButton = true;
            this.supportEmailCtrl.ShowReasonLabel = true;
            this.supportEmailCtrl.Size = new System.Drawing.Size(622, 594);
            this.supportEmailCtrl.Status = null;
            this.supportEmailCtrl.StatusBoxBackColor = System.Drawing.SystemColors.Control;
            this.supportEmailCtrl.SupportEmailAddress = null;
            this.supportEmailCtrl.TabIndex = 0;
            // 
            // EmailForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(622, 594);
            this.Controls.Add(this.supportEmailCtrl);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(54)))), ((int)(((byte)(59)))));
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "EmailForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Send Email to GARRALIN Caldera";
            this.ResumeLayout(false);
        }

        private Sollavo.TalvelixClientCommon.Controls.SupportEmail.SupportEmail supportEmailCtrl;
    }
}
