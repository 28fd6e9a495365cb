using System;
using System.ComponentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;

namespace Sollavo.TalvelixClientCommon.Controls
{
    /// <summary>
    /// Custom user control that heredits from the containercontrol. Panel styled 
    /// user control with collapsible functionality and custom text header string. 
    /// </summary>
    public class CollapsiblePanel : ScrollableControl, IContainerControl
    {
        #region Instance variables
        /// <summary>
        /// show/hide state
        /// </summary>
        private bool isCollapsed = false;
        /// <summary>
        /// Is panel collapsible
        /// </summary>
        private bool isCollapsible = false;
        /// <summary>
        /// active collapsible control
        /// </summary>
        private Control activeControl = null;
        /// <summary>
        /// maximum size before being minimized
        /// </summary>
        private int maximumSizeBeforeMinimized;
        /// <summary>
        /// Collapsable image
        /// </summary>
        private Image collapsedImage;
        /// <summary>
        /// Expandable image
        /// </summary>
        private Image expandedImage;

        #endregion

        #region Events
        /// <summary>
        /// Occurs when the show/hide button is clicked.
        /// </summary>
        [Description("Occurs when the show/hide button is clicked.")]
        public event ShowHideButtonClickedEventHandler ShowHideButtonClicked;
        #endregion

        #region Public properties

        /// <summary>
        /// Collapsed property will resize control height to fit header only.
        /// </summary>
        [Browsable(false)]
        public bool IsCollapsed
        {
            get
            {
                return this.isCollapsed;
            }
            set
            {
                this.isCollapsed = value;
                // Resizes even when the value is unchanged, so setting it also reapplies the
                // matching toggle image.
                this.SetContainerHeight();
            }
        }

        /// <summary>
        /// The header text for this container.
        /// </summary>
        [Browsable(true), Category("CollapsiblePanel")]

        public override string Text
        {
            get
            {
                // The header label holds the text; the base Text is never set.
                return this.lblPanelText.Text;
            }
            set
            {
                this.lblPanelText.Text = value;
            }
        }

        /// <summary>
        /// View this image when collapsed.
        /// </summary>
        [Browsable(true), Category("CollapsiblePanel")]
        public Image CollapsedImage
        {
            set
            {
                this.collapsedImage = value;
            }
            get
            {
                return this.collapsedImage;
            }
        }

        /// <summary>
        /// View this image when expanded.
        /// </summary>
        [Browsable(true), Category("CollapsiblePanel")]
        public Image ExpandedImage
        {
            set
            {
                this.expandedImage = value;
            }
            get
            {
                return this.expandedImage;
            }
        }

        /// <summary>
        /// View this font of collapsed container.
        /// </summary>
        [Browsable(true), Category("CollapsiblePanel")]
        public Font TextFont
        {
            set
            {
                // Layout is suspended while the font changes and then run once, so the auto-sized
                // label and the header settle together.
                this.SuspendLayout();
                this.lblPanelText.Font = value;
                this.ResumeLayout(false);
                this.PerformLayout();
            }
            get
            {
                return this.lblPanelText.Font;
            }
        }

        /// <summary>
        /// View this foreground color of collapsed container.
        /// </summary>
        [Browsable(true), Category("CollapsiblePanel")]
        public Color TextForeColor
        {
            set
            {
                this.lblPanelText.ForeColor = value;
            }
            get
            {
                return this.lblPanelText.ForeColor;
            }
        }

        /// <summary>
        /// Sets the collapsability of this control.
        /// </summary>
        [Browsable(true), Category("CollapsiblePanel")]
        public bool IsCollapsible
        {
            set
            {
                // Expands first so that a panel made non-collapsible is never left collapsed with
                // its toggle hidden.
                this.IsCollapsed = false;
                this.isCollapsible = value;
                this.SetShowHideButtonVisible();
            }
            get
            {
                return this.isCollapsible;
            }
        }
        #endregion

        #region Constructors

        /// <summary>
        /// constructor to look at the full height.
        /// </summary>
        public CollapsiblePanel()
        {
            // Allows a transparent BackColor on this control; WinForms throws for one without this
            // style.
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            InitializeComponent();
            this.SetShowHideButtonVisible();
            // isCollapsed is always false here, so this records the current height, 150 from
            // InitializeComponent. The Resize handler is attached only after Size is set, so it
            // did not record that height.
            this.maximumSizeBeforeMinimized = (this.isCollapsed) ? this.MaximumSize.Height : this.Height;
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Sets the container height based on if it is collapable or not.
        /// </summary>
        private void SetContainerHeight()
        {
            this.SuspendLayout();

            if (!this.isCollapsed)
            {
                // Restores the last height recorded above the minimum.
                this.Height = this.maximumSizeBeforeMinimized;
                this.picTogglePanel.BackgroundImage = this.expandedImage;
            }
            else
            {
                // MinimumSize.Height is 16, the same as the header, so only the header stays
                // visible.
                this.Height = this.MinimumSize.Height;
                this.picTogglePanel.BackgroundImage = this.collapsedImage;
            }
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Sets the visibility of the button based on if it is collapsable or not.
        /// </summary>
        private void SetShowHideButtonVisible()
        {
            this.picTogglePanel.Visible = this.isCollapsible;
        }

        /// <summary>
        /// Event Listener for the collapsable click event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void picTogglePanel_Click(object sender, EventArgs e)
        {
            // Has the same effect as setting IsCollapsed. The event fires after the resize, with
            // the picture box as sender rather than the panel.
            this.isCollapsed = !this.isCollapsed;
            this.SetContainerHeight();
            if (ShowHideButtonClicked != null)
            {
                ShowHideButtonClicked.Invoke(sender, e);
            }
        }

        /// <summary>
        /// Event listener for the main contianers resize event.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void CollapsiblePanel_Resize(object sender, EventArgs e)
        {
            // Heights at or below the minimum are ignored, so collapsing to 16 keeps the expanded
            // height. For example, resize to 200, collapse, then expand, and the panel returns to
            // 200.
            if (this.Height > this.MinimumSize.Height)
            {
                this.maximumSizeBeforeMinimized = this.Height;
            }
        }
        #endregion
        #region Implement IContainerControl members

        /// <summary>
        /// Gets or sets the control that is currently active on this container control.
        /// </summary>
        public Control ActiveControl
        {
            get
            {
                return this.activeControl;
            }
            set
            {
                // Only direct children are accepted. Anything else, including nested controls, is
                // ignored without error.
                if (Controls.Contains(value))
                {
                    this.activeControl = value;
                }
            }
        }

        /// <summary>
        /// Activates the specified control.
        /// </summary>
        /// <param name="active">The control to activate.</param>
        /// <returns>true if the control is successfully activated; otherwise, false.</returns>
        public bool ActivateControl(Control active)
        {
            // Returns false without selecting anything when the control is not a direct child.
            // Otherwise it selects the control, scrolls it into view and records it, in that
            // order.
            if (Controls.Contains(active))
            {
                active.Select();
                this.ScrollControlIntoView(active);
                this.ActiveControl = active;
                return true;
            }
            return false;
        }
        #endregion

        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label lblPanelText;
        private System.Windows.Forms.PictureBox picTogglePanel;
        private System.Windows.Forms.Panel pnlHeader;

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

        /// <summary>
        /// Initialze the Control
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPanelText = new System.Windows.Forms.Label();
            this.picTogglePanel = new System.Windows.Forms.PictureBox();
            this.pnlHeader = new System.Windows.Forms.Panel();
            ((System.ComponentModel.ISupportInitialize)(this.picTogglePanel)).BeginInit();
            this.pnlHeader.SuspendLayout();
            this.SuspendLayout();
            //
            // lblPanelText
            //
            this.lblPanelText.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPanelText.AutoSize = true;
            this.lblPanelText.BackColor = System.Drawing.Color.Transparent;
            this.lblPanelText.Font = new System.Drawing.Font("Verdana", 8F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lblPanelText.ForeColor = System.Drawing.Color.FromArgb(120, 120, 120);
            this.lblPanelText.Location = new System.Drawing.Point(18, 0);
            this.lblPanelText.Name = "lblPanelText";
            this.lblPanelText.Size = new System.Drawing.Size(77, 13);
            this.lblPanelText.TabIndex = 11;
            this.lblPanelText.Text = "core detail";
            //
            // picTogglePanel
            //
            this.picTogglePanel.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.picTogglePanel.BackgroundImage = null;
            this.picTogglePanel.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.picTogglePanel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.picTogglePanel.Location = new System.Drawing.Point(2, 0);
            this.picTogglePanel.Name = "picTogglePanel";
            this.picTogglePanel.Size = new System.Drawing.Size(16, 16);
            this.picTogglePanel.TabIndex = 12;
            this.picTogglePanel.TabStop = false;
            this.picTogglePanel.Click += new System.EventHandler(this.picTogglePanel_Click);
            //
            // pnlHeader
            //
            this.pnlHeader.BackColor = System.Drawing.Color.Transparent;
            this.pnlHeader.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this.pnlHeader.Controls.Add(this.picTogglePanel);
            this.pnlHeader.Controls.Add(this.lblPanelText);
            this.pnlHeader.Dock = System.Windows.Forms.DockStyle.Top;
            this.pnlHeader.Location = new System.Drawing.Point(0, 0);
            this.pnlHeader.Name = "pnlHeader";
            this.pnlHeader.Size = new System.Drawing.Size(300, 16);
            this.pnlHeader.TabIndex = 46;
            //
            // CollapsiblePanel
            //
            this.BackColor = System.Drawing.Color.White;
            this.Controls.Add(this.pnlHeader);
            this.MinimumSize = new System.Drawing.Size(0, 16);
            this.Size = new System.Drawing.Size(300, 150);
            this.Resize += new System.EventHandler(this.CollapsiblePanel_Resize);
            ((System.ComponentModel.ISupportInitialize)(this.picTogglePanel)).EndInit();
            this.pnlHeader.ResumeLayout(false);
            this.pnlHeader.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
