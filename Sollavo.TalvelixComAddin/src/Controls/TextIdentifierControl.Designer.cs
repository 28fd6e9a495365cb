namespace Sollavo.TalvelixComAddin.Controls
{
    partial class TextIdentifierControl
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
            this.components = new System.ComponentModel.Container();
            this.panel1 = new System.Windows.Forms.Panel();
            this.txtIdentifier = new System.Windows.Forms.TextBox();
            this.panel2 = new System.Windows.Forms.Panel();
            this.btnReference = new System.Windows.Forms.Button();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.txtIdentifier);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(0, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(307, 22);
            this.panel1.TabIndex = 8;
            // 
            // txtIdentifier
            // 
            this.txtIdentifier.Dock = System.Windows.Forms.DockStyle.Fill;
            this.txtIdentifier.Location = new System.Drawing.Point(0, 0);
            this.txtIdentifier.Name = "txtIdentifier";
            this.txtIdentifier.Size = new System.Drawing.Size(307, 20);
            this.txtIdentifier.TabIndex = 0;
            this.txtIdentifier.TextChanged += new System.EventHandler(this.txtIdentifier_TextChanged);
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.btnReference);
            this.panel2.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel2.Location = new System.Drawing.Point(307, 0);
            this.panel2.Name = "panel2";
            this.panel2.Size = new System.Drawing.Size(28, 22);
            this.panel2.TabIndex = 9;
            // 
            // btnReference
            // 
            this.btnReference.Dock = System.Windows.Forms.DockStyle.Fill;
            this.btnReference.Image = Resources.RefEdit0;
            this.btnReference.Location = new System.Drawing.Point(0, 0);
            this.btnReference.Name = "btnReference";
            this.btnReference.Size = new System.Drawing.Size(28, 22);
            this.btnReference.TabIndex = 7;
            this.btnReference.UseVisualStyleBackColor = true;
            this.btnReference.Click += new System.EventHandler(this.btnReference_Click);
            // 
            // TextIdentifierControl
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.panel2);
            this.Name = "TextIdentifierControl";
            this.Size = new System.Drawing.Size(335, 22);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        private System.Windows.Forms.Panel panel1;
        private System.Windows.Forms.Panel panel2;
        private System.Windows.Forms.Button btnReference;
        private System.Windows.Forms.TextBox txtIdentifier;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
