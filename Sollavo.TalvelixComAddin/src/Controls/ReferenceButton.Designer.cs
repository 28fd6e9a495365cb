namespace Sollavo.TalvelixComAddin.Controls
{
    partial class ReferenceButton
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

        #region Component Designer generated code

        private void InitializeComponent()
        {
            this.btnReference = new SplitButton();
            this.mnuStrip = new System.Windows.Forms.ContextMenuStrip();
            this.mnuCellReference = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuShowControl = new System.Windows.Forms.ToolStripMenuItem();
            this.toolTip1 = new System.Windows.Forms.ToolTip();
            this.mnuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnReference
            // 
            this.btnReference.AutoSize = true;
            this.btnReference.ContextMenuStrip = this.mnuStrip;
            this.btnReference.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnReference.Image = Resources.RefEdit0;
            this.btnReference.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.btnReference.Location = new System.Drawing.Point(0, 0);
            this.btnReference.Name = "btnReference";
            this.btnReference.Size = new System.Drawing.Size(33, 20);
            this.btnReference.SplitMenuStrip = this.mnuStrip;
            this.btnReference.TabIndex = 16;
            this.btnReference.UseVisualStyleBackColor = true;
            this.btnReference.Click += new System.EventHandler(this.btnReference_Click);
            // 
            // mnuStrip
            // 
            this.mnuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCellReference,
            this.mnuShowControl});
            this.mnuStrip.Name = "contextMenuStrip1";
            this.mnuStrip.Size = new System.Drawing.Size(156, 48);
            this.mnuStrip.ItemClicked += new System.Windows.Forms.ToolStripItemClickedEventHandler(this.menuStrip_ItemClicked);
            // 
            // mnuCellReference
            // 
            this.mnuCellReference.Name = "mnuCellReference";
            this.mnuCellReference.Size = new System.Drawing.Size(155, 22);
            this.mnuCellReference.Text = "Cell Reference";
            // 
            // mnuShowControl
            // 
            this.mnuShowControl.Checked = true;
            this.mnuShowControl.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuShowControl.Name = "mnuShowControl";
            this.mnuShowControl.Size = new System.Drawing.Size(155, 22);
            this.mnuShowControl.Text = "Show Control";
            // 
            // ReferenceButton
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.Controls.Add(this.btnReference);
            this.Name = "ReferenceButton";
            this.Size = new System.Drawing.Size(33, 20);
            this.Load += new System.EventHandler(this.ReferenceButton_Load);
            this.Click += new System.EventHandler(this.btnReference_Click);
            this.mnuStrip.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private SplitButton btnReference;
        private System.Windows.Forms.ContextMenuStrip mnuStrip;
        private System.Windows.Forms.ToolStripMenuItem mnuCellReference;
        private System.Windows.Forms.ToolStripMenuItem mnuShowControl;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
