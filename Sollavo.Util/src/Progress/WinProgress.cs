/*
 * Shows progress of a counted job in a small fixed dialog. init sets the title, resets the
 * counters and bar range and shows the form; increment adds to the running count and redraws the
 * "n of total" label and the bar; message replaces the status line. Cancel sets a flag that
 * callers poll through IsCancelled and hides the window, as finish and fatalError also do.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Sollavo.Util.Progress
{
	public class WinProgress : System.Windows.Forms.Form, ISimpleProgressMonitor
	{
		private System.Windows.Forms.Label lblStatus;
		private Label lblCount;
		private ProgressBar prgProgress;
		private Button btnCancel;
		private bool m_isCancelled;
		
		private System.ComponentModel.Container components = null;
		
		private int m_totalCount;
		private int m_currentCount;
		
		public WinProgress()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		
		private void refreshGui() {
			lblCount.Text = m_currentCount.ToString() + " of " + m_totalCount.ToString();
			// The count must stay within 0 and the totalCount given to init, since ProgressBar
			// rejects a Value outside Minimum..Maximum with ArgumentOutOfRangeException.
			prgProgress.Value = m_currentCount;
		}

		#region Area for progress interface
		public void init(string title, int totalCount)
		{
			this.Text = title;
			// Clearing the flag lets one form be reused for another job after a cancelled one.
			m_isCancelled = false;
			m_currentCount = 0;
			m_totalCount = totalCount;
			prgProgress.Maximum = totalCount;
			prgProgress.Minimum = 0;
			lblStatus.Text = "Progress";
			this.Show();
		}
		
		public void message(string msg)
		{
			lblStatus.Text = msg;
			// Refresh repaints at once, so the new text shows even while the caller keeps the UI
			// thread busy.
			this.Refresh();
		}
		
		public void increment(int amount)
		{
			m_currentCount += amount;
			refreshGui();
			this.Refresh();
		}

		public void increment(int amount, string msg)
		{
			increment(amount);
			lblStatus.Text = msg;
			this.Refresh();
		}

		public bool IsCancelled
		{
			get
			{
				return m_isCancelled;
			}
		}
		
		public void finish()
		{
			this.Hide();
		}
		
		public EventHandler Finished {
			// Subscribe-only. The handler runs when the window is hidden, as by finish, not when
			// init shows it.
			set { VisibleChanged += (sender, e) => { if (!Visible) value(sender, e); }; }
		}
		#endregion
		
		
		public void fatalError(string msg){
			MessageBox.Show("Error: " + msg);
			finish();
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblStatus = new System.Windows.Forms.Label();
			this.prgProgress = new System.Windows.Forms.ProgressBar();
			this.btnCancel = new System.Windows.Forms.Button();
			this.lblCount = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// lblStatus
			// 
			this.lblStatus.Location = new System.Drawing.Point(8, 8);
			this.lblStatus.Name = "lblStatus";
			this.lblStatus.Size = new System.Drawing.Size(320, 23);
			this.lblStatus.TabIndex = 0;
			this.lblStatus.Text = "Status";
			// 
			// prgProgress
			// 
			this.prgProgress.Location = new System.Drawing.Point(8, 40);
			this.prgProgress.Name = "prgProgress";
			this.prgProgress.Size = new System.Drawing.Size(320, 23);
			this.prgProgress.TabIndex = 1;
			// 
			// btnCancel
			// 
			this.btnCancel.Location = new System.Drawing.Point(256, 104);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
			// 
			// lblCount
			// 
			this.lblCount.Location = new System.Drawing.Point(8, 72);
			this.lblCount.Name = "lblCount";
			this.lblCount.Size = new System.Drawing.Size(320, 23);
			this.lblCount.TabIndex = 3;
			this.lblCount.Text = "Count";
			// 
			// WinProgress
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(344, 135);
			this.ControlBox = false;
			this.Controls.AddRange(new Control[] {
					this.lblCount,
					this.btnCancel,
					this.prgProgress,
					this.lblStatus});
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "WinProgress";
			this.StartPosition = FormStartPosition.CenterParent;
			this.Text = "Progress";
			this.ResumeLayout(false);

		}
		#endregion


		private void btnCancel_Click(object sender, EventArgs e)
		{
			// The flag is set before finish hides the form, so a Finished handler already sees
			// IsCancelled as true.
			m_isCancelled = true;
			finish();
		}
	}
}
