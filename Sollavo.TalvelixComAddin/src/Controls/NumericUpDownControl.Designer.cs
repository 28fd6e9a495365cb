namespace Sollavo.TalvelixComAddin.Controls
{
    partial class NumericUpDownControl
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
            this.panel1 = new System.Windows.Forms.Panel();
            this.numUpDown = new System.Windows.Forms.NumericUpDown();
            this.txtRankReference = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnReference = new ReferenceButton();
            this.toolTip1 = new System.Windows.Forms.ToolTip();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDown)).BeginInit();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.numUpDown);
            this.panel1.Controls.Add(this.txtRankReference);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(92, 24);
            this.panel1.TabIndex = 8;
            // 
            // numUpDown
            // 
            this.numUpDown.Dock = System.Windows.Forms.DockStyle.Fill;
            this.numUpDown.Location = new System.Drawing.Point(0, 0);
            this.numUpDown.Name = "numUpDown";
            this.numUpDown.Size = new System.Drawing.Size(92, 20);
            this.numUpDown.TabIndex = 0;
            this.numUpDown.LostFocus += new System.EventHandler(this.numUpDown_LostFocus);
            // 
            // txtRankReference
            // 
            this.txtRankReference.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtRankReference.Location = new System.Drawing.Point(0, 0);
            this.txtRankReference.Name = "txtRankReference";
            this.txtRankReference.Size = new System.Drawing.Size(92, 20);
            this.txtRankReference.TabIndex = 1;
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnReference);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(92, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(38, 24);
            this.panel2.TabIndex = 9;
            // 
            // btnReference
            // 
            this.btnReference.AutoSize = true;
            this.btnReference.CellRefBoxPrompt = "Please select a cell which contains the rank position";
            this.btnReference.CellRefBoxTitle = "Select Rank";
            this.btnReference.CellReferenceMode = false;
            this.btnReference.ControlsMenuText = "Rank Value";
            this.btnReference.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnReference.Location = new System.Drawing.Point(0, 0);
            this.btnReference.Name = "btnReference";
            this.btnReference.Size = new System.Drawing.Size(38, 24);
            this.btnReference.TabIndex = 0;
            this.btnReference.CellReferenceChanged += new System.EventHandler<StringEventArgs>(this.btnReference_CellReferenceChanged);
            this.btnReference.ModeChanged += new System.EventHandler(this.btnReference_ModeChanged);
            // 
            // NumericUpDownControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "NumericUpDownControl";
            this.Size = new System.Drawing.Size(130, 24);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.numUpDown)).EndInit();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.NumericUpDown numUpDown;
        private ReferenceButton btnReference;
        private System.Windows.Forms.TextBox txtRankReference;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
