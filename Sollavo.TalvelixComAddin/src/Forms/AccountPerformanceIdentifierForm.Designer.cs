namespace Sollavo.TalvelixComAddin.Forms
{
    partial class AccountPerformanceIdentifierForm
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

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AccountPerformanceIdentifierForm));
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
            this.textMarketId = new Sollavo.TalvelixComAddin.Controls.TextIdentifierControl();
            this.numRank = new Sollavo.TalvelixComAddin.Controls.NumericUpDownControl();
            this.cmbRankType = new Sollavo.TalvelixComAddin.Controls.ImageCombo();
            this.pnlAccountId = new System.Windows.Forms.Panel();
            this.textAccountId = new Sollavo.TalvelixComAddin.Controls.TextIdentifierControl();
            this.label3 = new System.Windows.Forms.Label();
            this.pnlInstrumentId = new System.Windows.Forms.Panel();
            this.textInstrumentId = new Sollavo.TalvelixComAddin.Controls.TextIdentifierControl();
            this.label5 = new System.Windows.Forms.Label();
            this.pnlCounterpartId = new System.Windows.Forms.Panel();
            this.textCounterpartId = new Sollavo.TalvelixComAddin.Controls.TextIdentifierControl();
            this.label6 = new System.Windows.Forms.Label();
            this.pnlMarketId = new System.Windows.Forms.Panel();
            this.pnlRank = new System.Windows.Forms.Panel();
            this.pnlRankType = new System.Windows.Forms.Panel();
            this.pnlSourceId = new System.Windows.Forms.Panel();
            this.cmbSourceId = new System.Windows.Forms.ComboBox();
            this.txtSourceIdReference = new System.Windows.Forms.TextBox();
            this.btnReferenceSourceId = new Sollavo.TalvelixComAddin.Controls.ReferenceButton();
            this.label7 = new System.Windows.Forms.Label();
            this.contextMenuStrip1.SuspendLayout();
            this.pnlAccountId.SuspendLayout();
            this.pnlInstrumentId.SuspendLayout();
            this.pnlCounterpartId.SuspendLayout();
            this.pnlMarketId.SuspendLayout();
            this.pnlRank.SuspendLayout();
            this.pnlRankType.SuspendLayout();
            this.pnlSourceId.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(290, 203);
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
            this.btnOK.Location = new System.Drawing.Point(223, 203);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(61, 23);
            this.btnOK.TabIndex = 3;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(6, 8);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(43, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Market:";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new System.Drawing.Point(6, 8);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(36, 13);
            this.label4.TabIndex = 8;
            this.label4.Text = "Rank:";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(6, 7);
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
            this.txtRankTypeReference.Location = new System.Drawing.Point(76, 4);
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
            this.btnReferenceRankType.Location = new System.Drawing.Point(311, 3);
            this.btnReferenceRankType.Name = "btnReferenceRankType";
            this.btnReferenceRankType.Size = new System.Drawing.Size(41, 23);
            this.btnReferenceRankType.TabIndex = 11;
            this.btnReferenceRankType.CellReferenceChanged += new System.EventHandler<Sollavo.TalvelixComAddin.Controls.StringEventArgs>(this.btnReferenceRankType_CellReferenceChanged);
            this.btnReferenceRankType.ModeChanged += new System.EventHandler(this.btnReferenceRankType_ModeChanged);
            // 
            // textMarketId
            // 
            this.textMarketId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textMarketId.AutoSize = true;
            this.textMarketId.CellRefBoxPrompt = "Please select a cell which contains a market identifier";
            this.textMarketId.CellRefBoxTitle = "Select Market";
            this.textMarketId.Identifier = "";
            this.textMarketId.Location = new System.Drawing.Point(76, 4);
            this.textMarketId.Name = "textMarketId";
            this.textMarketId.Size = new System.Drawing.Size(276, 22);
            this.textMarketId.TabIndex = 0;
            this.textMarketId.IdentifierTextChanged += new System.EventHandler(this.txtMarketId_TextChanged);
            // 
            // numRank
            // 
            this.numRank.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.numRank.AutoSize = true;
            this.numRank.CellReference = "";
            this.numRank.Location = new System.Drawing.Point(76, 4);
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
            this.cmbRankType.Location = new System.Drawing.Point(76, 4);
            this.cmbRankType.Name = "cmbRankType";
            this.cmbRankType.Size = new System.Drawing.Size(229, 21);
            this.cmbRankType.TabIndex = 2;
            this.cmbRankType.SelectedValueChanged += new System.EventHandler(this.cmbRankType_SelectedValueChanged);
            // 
            // pnlAccountId
            // 
            this.pnlAccountId.Controls.Add(this.textAccountId);
            this.pnlAccountId.Controls.Add(this.label3);
            this.pnlAccountId.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlAccountId.Location = new System.Drawing.Point(0, 0);
            this.pnlAccountId.Name = "pnlAccountId";
            this.pnlAccountId.Size = new System.Drawing.Size(363, 28);
            this.pnlAccountId.TabIndex = 13;
            // 
            // textAccountId
            // 
            this.textAccountId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textAccountId.AutoSize = true;
            this.textAccountId.CellRefBoxPrompt = "Please select a cell which contains a market identifier";
            this.textAccountId.CellRefBoxTitle = "Select Market";
            this.textAccountId.Identifier = "";
            this.textAccountId.Location = new System.Drawing.Point(76, 4);
            this.textAccountId.Name = "textAccountId";
            this.textAccountId.Size = new System.Drawing.Size(276, 22);
            this.textAccountId.TabIndex = 3;
            this.textAccountId.IdentifierTextChanged += new System.EventHandler(this.textAccountId_IdentifierTextChanged);
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(6, 8);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(50, 13);
            this.label3.TabIndex = 4;
            this.label3.Text = "Account:";
            // 
            // pnlInstrumentId
            // 
            this.pnlInstrumentId.Controls.Add(this.textInstrumentId);
            this.pnlInstrumentId.Controls.Add(this.label5);
            this.pnlInstrumentId.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlInstrumentId.Location = new System.Drawing.Point(0, 28);
            this.pnlInstrumentId.Name = "pnlInstrumentId";
            this.pnlInstrumentId.Size = new System.Drawing.Size(363, 28);
            this.pnlInstrumentId.TabIndex = 14;
            // 
            // textInstrumentId
            // 
            this.textInstrumentId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textInstrumentId.AutoSize = true;
            this.textInstrumentId.CellRefBoxPrompt = "Please select a cell which contains a market identifier";
            this.textInstrumentId.CellRefBoxTitle = "Select Market";
            this.textInstrumentId.Identifier = "";
            this.textInstrumentId.Location = new System.Drawing.Point(76, 4);
            this.textInstrumentId.Name = "textInstrumentId";
            this.textInstrumentId.Size = new System.Drawing.Size(276, 22);
            this.textInstrumentId.TabIndex = 3;
            this.textInstrumentId.IdentifierTextChanged += new System.EventHandler(this.textInstrumentId_IdentifierTextChanged);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(6, 8);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(59, 13);
            this.label5.TabIndex = 4;
            this.label5.Text = "Instrument:";
            // 
            // pnlCounterpartId
            // 
            this.pnlCounterpartId.Controls.Add(this.textCounterpartId);
            this.pnlCounterpartId.Controls.Add(this.label6);
            this.pnlCounterpartId.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlCounterpartId.Location = new System.Drawing.Point(0, 56);
            this.pnlCounterpartId.Name = "pnlCounterpartId";
            this.pnlCounterpartId.Size = new System.Drawing.Size(363, 28);
            this.pnlCounterpartId.TabIndex = 15;
            // 
            // textCounterpartId
            // 
            this.textCounterpartId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textCounterpartId.AutoSize = true;
            this.textCounterpartId.CellRefBoxPrompt = "Please select a cell which contains a market identifier";
            this.textCounterpartId.CellRefBoxTitle = "Select Market";
            this.textCounterpartId.Identifier = "";
            this.textCounterpartId.Location = new System.Drawing.Point(76, 4);
            this.textCounterpartId.Name = "textCounterpartId";
            this.textCounterpartId.Size = new System.Drawing.Size(276, 22);
            this.textCounterpartId.TabIndex = 3;
            this.textCounterpartId.IdentifierTextChanged += new System.EventHandler(this.textCounterpartId_IdentifierTextChanged);
            // 
            // label6
            // 
            this.label6.AutoSize = true;
            this.label6.Location = new System.Drawing.Point(6, 8);
            this.label6.Name = "label6";
            this.label6.Size = new System.Drawing.Size(65, 13);
            this.label6.TabIndex = 4;
            this.label6.Text = "Counterpart:";
            // 
            // pnlMarketId
            // 
            this.pnlMarketId.Controls.Add(this.label1);
            this.pnlMarketId.Controls.Add(this.textMarketId);
            this.pnlMarketId.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlMarketId.Location = new System.Drawing.Point(0, 84);
            this.pnlMarketId.Name = "pnlMarketId";
            this.pnlMarketId.Size = new System.Drawing.Size(363, 28);
            this.pnlMarketId.TabIndex = 16;
            // 
            // pnlRank
            // 
            this.pnlRank.Controls.Add(this.label4);
            this.pnlRank.Controls.Add(this.numRank);
            this.pnlRank.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRank.Location = new System.Drawing.Point(0, 112);
            this.pnlRank.Name = "pnlRank";
            this.pnlRank.Size = new System.Drawing.Size(363, 28);
            this.pnlRank.TabIndex = 17;
            // 
            // pnlRankType
            // 
            this.pnlRankType.Controls.Add(this.label2);
            this.pnlRankType.Controls.Add(this.cmbRankType);
            this.pnlRankType.Controls.Add(this.btnReferenceRankType);
            this.pnlRankType.Controls.Add(this.txtRankTypeReference);
            this.pnlRankType.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlRankType.Location = new System.Drawing.Point(0, 140);
            this.pnlRankType.Name = "pnlRankType";
            this.pnlRankType.Size = new System.Drawing.Size(363, 28);
            this.pnlRankType.TabIndex = 18;
            // 
            // pnlSourceId
            // 
            this.pnlSourceId.Controls.Add(this.cmbSourceId);
            this.pnlSourceId.Controls.Add(this.txtSourceIdReference);
            this.pnlSourceId.Controls.Add(this.btnReferenceSourceId);
            this.pnlSourceId.Controls.Add(this.label7);
            this.pnlSourceId.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlSourceId.Location = new System.Drawing.Point(0, 168);
            this.pnlSourceId.Name = "pnlSourceId";
            this.pnlSourceId.Size = new System.Drawing.Size(363, 28);
            this.pnlSourceId.TabIndex = 19;
            // 
            // cmbSourceId
            // 
            this.cmbSourceId.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.cmbSourceId.FormattingEnabled = true;
            this.cmbSourceId.Location = new System.Drawing.Point(76, 3);
            this.cmbSourceId.Name = "cmbSourceId";
            this.cmbSourceId.Size = new System.Drawing.Size(229, 21);
            this.cmbSourceId.TabIndex = 15;
            this.cmbSourceId.SelectedIndexChanged += new System.EventHandler(this.cmbSourceId_SelectedValueChanged);
            // 
            // txtSourceIdReference
            // 
            this.txtSourceIdReference.Location = new System.Drawing.Point(76, 4);
            this.txtSourceIdReference.Name = "txtSourceIdReference";
            this.txtSourceIdReference.Size = new System.Drawing.Size(229, 20);
            this.txtSourceIdReference.TabIndex = 14;
            this.txtSourceIdReference.Visible = false;
            // 
            // btnReferenceSourceId
            // 
            this.btnReferenceSourceId.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnReferenceSourceId.AutoSize = true;
            this.btnReferenceSourceId.CellRefBoxPrompt = "Please select a cell which contains a valid source";
            this.btnReferenceSourceId.CellRefBoxTitle = "Select Source";
            this.btnReferenceSourceId.CellReferenceMode = false;
            this.btnReferenceSourceId.ControlsMenuText = "Source";
            this.btnReferenceSourceId.Location = new System.Drawing.Point(311, 3);
            this.btnReferenceSourceId.Name = "btnReferenceSourceId";
            this.btnReferenceSourceId.Size = new System.Drawing.Size(41, 23);
            this.btnReferenceSourceId.TabIndex = 13;
            this.btnReferenceSourceId.CellReferenceChanged += new System.EventHandler<Sollavo.TalvelixComAddin.Controls.StringEventArgs>(this.btnReferenceSourceId_CellReferenceChanged);
            this.btnReferenceSourceId.ModeChanged += new System.EventHandler(this.btnReferenceSourceId_ModeChanged);
            // 
            // label7
            // 
            this.label7.AutoSize = true;
            this.label7.Location = new System.Drawing.Point(11, 8);
            this.label7.Name = "label7";
            this.label7.Size = new System.Drawing.Size(44, 13);
            this.label7.TabIndex = 4;
            this.label7.Text = "Source:";
            // 
            // AccountPerformanceIdentifierForm
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.White;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(363, 238);
            this.Controls.Add(this.pnlSourceId);
            this.Controls.Add(this.pnlRankType);
            this.Controls.Add(this.pnlRank);
            this.Controls.Add(this.pnlMarketId);
            this.Controls.Add(this.pnlCounterpartId);
            this.Controls.Add(this.pnlInstrumentId);
            this.Controls.Add(this.pnlAccountId);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(50)))), ((int)(((byte)(54)))), ((int)(((byte)(59)))));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AccountPerformanceIdentifierForm";
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Account Performance Identifier";
            this.Load += new System.EventHandler(this.accountPerformanceIdentifierForm_Load);
            this.contextMenuStrip1.ResumeLayout(false);
            this.pnlAccountId.ResumeLayout(false);
            this.pnlAccountId.PerformLayout();
            this.pnlInstrumentId.ResumeLayout(false);
            this.pnlInstrumentId.PerformLayout();
            this.pnlCounterpartId.ResumeLayout(false);
            this.pnlCounterpartId.PerformLayout();
            this.pnlMarketId.ResumeLayout(false);
            this.pnlMarketId.PerformLayout();
            this.pnlRank.ResumeLayout(false);
            this.pnlRank.PerformLayout();
            this.pnlRankType.ResumeLayout(false);
            this.pnlRankType.PerformLayout();
            this.pnlSourceId.ResumeLayout(false);
            this.pnlSourceId.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label4;
        private System.Windows.Forms.Label label2;
        private Sollavo.TalvelixComAddin.Controls.ImageCombo cmbRankType;
        private Sollavo.TalvelixComAddin.Controls.NumericUpDownControl numRank;
        private Sollavo.TalvelixComAddin.Controls.TextIdentifierControl textMarketId;
        private Sollavo.TalvelixComAddin.Controls.ReferenceButton btnReferenceRankType;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem mnuCellReference;
        private System.Windows.Forms.ToolStripMenuItem mnuRankValue;
        private System.Windows.Forms.TextBox txtRankTypeReference;
        private System.Windows.Forms.Panel pnlAccountId;
        private Sollavo.TalvelixComAddin.Controls.TextIdentifierControl textAccountId;
        private System.Windows.Forms.Label label3;
        private System.Windows.Forms.Panel pnlInstrumentId;
        private Sollavo.TalvelixComAddin.Controls.TextIdentifierControl textInstrumentId;
        private System.Windows.Forms.Label label5;
        private System.Windows.Forms.Panel pnlCounterpartId;
        private Sollavo.TalvelixComAddin.Controls.TextIdentifierControl textCounterpartId;
        private System.Windows.Forms.Label label6;
        private System.Windows.Forms.Panel pnlMarketId;
        private System.Windows.Forms.Panel pnlRank;
        private System.Windows.Forms.Panel pnlRankType;
        private System.Windows.Forms.Panel pnlSourceId;
        private System.Windows.Forms.Label label7;
        private Sollavo.TalvelixComAddin.Controls.ReferenceButton btnReferenceSourceId;
        private System.Windows.Forms.TextBox txtSourceIdReference;
        private System.Windows.Forms.ComboBox cmbSourceId;
    }
}
