namespace Sollavo.TalvelixComAddin.Forms
{
    partial class ConstituentDataIdentifierForm
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConstituentDataIdentifierForm));
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.label2 = new System.Windows.Forms.Label();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.mnuCellReference = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuRankValue = new System.Windows.Forms.ToolStripMenuItem();
            this.txtRankTypeReference = new System.Windows.Forms.TextBox();
            this.btnReferenceRankType = new Sollavo.TalvelixComAddin.Controls.ReferenceButton();
            this.txtMarketId = new Sollavo.TalvelixComAddin.Controls.TextIdentifierControl();
            this.numRank = new Sollavo.TalvelixComAddin.Controls.NumericUpDownControl();
            this.cmbRankType = new Sollavo.TalvelixComAddin.Controls.ImageCombo();
            this.contextMenuStrip1.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(290, 106);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(61, 23);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(223, 106);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(61, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Market:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(12, 35);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(36, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Rank:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 62);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(63, 13);
            this.label2.TabIndex = 10;
            this.label2.Text = "Rank Type:";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuCellReference,
            this.mnuRankValue});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.Size = new System.Drawing.Size(150, 48);
            // 
            // mnuCellReference
            // 
            this.mnuCellReference.Name = "mnuCellReference";
            this.mnuCellReference.Size = new System.Drawing.Size(149, 22);
            this.mnuCellReference.Text = "Cell Reference";
            // 
            // mnuRankValue
            // 
            this.mnuRankValue.Checked = true;
            this.mnuRankValue.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuRankValue.Name = "mnuRankValue";
            this.mnuRankValue.Size = new System.Drawing.Size(149, 22);
            this.mnuRankValue.Text = "Rank Type";
            // 
            // txtRankTypeReference
            // 
            this.txtRankTypeReference.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtRankTypeReference.Location = new System.Drawing.Point(77, 58);
            this.txtRankTypeReference.Name = "txtRankTypeReference";
            this.txtRankTypeReference.Size = new System.Drawing.Size(227, 20);
            this.txtRankTypeReference.TabIndex = 12;
            this.txtRankTypeReference.Visible = false;
            // 
            // btnReferenceRankType
            // 
            this.btnReferenceRankType.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReferenceRankType.AutoSize = true;
            this.btnReferenceRankType.CellRefBoxPrompt = "Please select a cell which contains a valid rank type";
            this.btnReferenceRankType.CellRefBoxTitle = "Select Rank Type";
            this.btnReferenceRankType.CellReferenceMode = false;
            this.btnReferenceRankType.ControlsMenuText = "Rank Type";
            this.btnReferenceRankType.Location = new System.Drawing.Point(310, 57);
            this.btnReferenceRankType.Name = "btnReferenceRankType";
            this.btnReferenceRankType.Size = new System.Drawing.Size(41, 23);
            this.btnReferenceRankType.TabIndex = 11;
            this.btnReferenceRankType.CellReferenceChanged += new System.EventHandler<Sollavo.TalvelixComAddin.Controls.StringEventArgs>(this.btnReferenceRankType_CellReferenceChanged);
            this.btnReferenceRankType.ModeChanged += new System.EventHandler(this.btnReferenceRankType_ModeChanged);
            // 
            // txtMarketId
            // 
            this.txtMarketId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.txtMarketId.AutoSize = true;
            this.txtMarketId.CellRefBoxPrompt = "Please select a cell which contains a market identifier";
            this.txtMarketId.CellRefBoxTitle = "Select Market";
            this.txtMarketId.Identifier = "";
            this.txtMarketId.Location = new System.Drawing.Point(77, 4);
            this.txtMarketId.Name = "txtMarketId";
            this.txtMarketId.Size = new System.Drawing.Size(274, 22);
            this.txtMarketId.TabIndex = 0;
            this.txtMarketId.IdentifierTextChanged += new System.EventHandler(this.txtMarketId_TextChanged);
            // 
            // numRank
            // 
            this.numRank.AutoSize = true;
            this.numRank.CellReference = "";
            this.numRank.Location = new System.Drawing.Point(77, 31);
            this.numRank.Maximum = new decimal(new int[] {
            20,
            0,
            0,
            0});
            this.numRank.Minimum = new decimal(new int[] {
            1,
            0,
            0,
            0});
            this.numRank.Name = "numRank";
            this.numRank.Size = new System.Drawing.Size(121, 21);
            this.numRank.TabIndex = 1;
            this.numRank.Value = new decimal(new int[] {
            1,
            0,
            0,
            0});
            // 
            // cmbRankType
            // 
            this.cmbRankType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbRankType.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.cmbRankType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cmbRankType.FormattingEnabled = true;
            this.cmbRankType.Location = new System.Drawing.Point(77, 58);
            this.cmbRankType.Name = "cmbRankType";
            this.cmbRankType.Size = new System.Drawing.Size(227, 21);
            this.cmbRankType.TabIndex = 2;
            this.cmbRankType.SelectedValueChanged += new System.EventHandler(this.cmbRankType_SelectedValueChanged);
            // 
            // ConstituentDataIdentifierForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(363, 141);
            this.Controls.Add(this.txtRankTypeReference);
            this.Controls.Add(this.btnReferenceRankType);
            this.Controls.Add(this.txtMarketId);
            this.Controls.Add(this.numRank);
            this.Controls.Add(this.cmbRankType);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(54)))), ((int)(((byte)(59)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ConstituentDataIdentifierForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Constituent Identifier";
            this.Load += new System.EventHandler(this.ConstituentDataIdentifierForm_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private Controls.ImageCombo cmbRankType;
        private Controls.NumericUpDownControl numRank;
        private Controls.TextIdentifierControl txtMarketId;
        private Controls.ReferenceButton btnReferenceRankType;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuCellReference;
        private System.Windows.Forms.ToolStripMenuItem mnuRankValue;
        private System.Windows.Forms.TextBox txtRankTypeReference;
    }
}
