// Stand-in for Add-in Express's Excel application events, command bar and ribbon components
// (AddinExpress.MSO): the events are Excel's, passed on; the command bar and the ribbon tab
// are plain tool strips in the host's window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;

namespace AddinExpress.MSO
{
    public delegate void ADXExcelSheet_EventHandler(object sender, object sheet, object range);
    public delegate void ADXHostBeforeAction_EventHandler(object sender, ADXHostBeforeActionEventArgs e);
    public delegate void ADXHostActiveObject_EventHandler(object sender, object hostObj);
    public delegate void ADXClick_EventHandler(object sender);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public enum ADXMsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2 }
    public enum ADXMsoButtonState { msoButtonUp = 0, msoButtonDown = -1 }
    public enum ADXRibbons { adxOfficeRibbonExcelWorkbook = 1 }
    public enum ADXRibbonXControlSize { adxRibbonXControlSizeRegular, adxRibbonXControlSizeLarge }

    public class ADXHostBeforeActionEventArgs : EventArgs
    {
        public ADXHostBeforeActionEventArgs(object hostObject) { HostObject = hostObject; }
        public object HostObject { get; private set; }
        public bool Cancel { get; set; }
    }

    public class ADXExcelAppEvents : Component
    {
        private _Application m_app;

        public ADXExcelAppEvents(IContainer container) { container.Add(this); }

        public event ADXExcelSheet_EventHandler SheetSelectionChange;
        public event ADXHostBeforeAction_EventHandler WorkbookBeforeClose;
        public event ADXHostActiveObject_EventHandler SheetCalculate;

        internal void Connect(_Application app)
        {
            m_app = app;
            if (app == null) return;
            app.SheetSelectionChange += OnSheetSelectionChange;
            app.WorkbookBeforeClose += OnWorkbookBeforeClose;
            app.SheetCalculate += OnSheetCalculate;
        }

        internal void Disconnect()
        {
            if (m_app == null) return;
            m_app.SheetSelectionChange -= OnSheetSelectionChange;
            m_app.WorkbookBeforeClose -= OnWorkbookBeforeClose;
            m_app.SheetCalculate -= OnSheetCalculate;
            m_app = null;
        }

        private void OnSheetSelectionChange(object sheet, Range target)
        {
            if (SheetSelectionChange != null) SheetSelectionChange(this, sheet, target);
        }

        private void OnWorkbookBeforeClose(Workbook wb, ref bool cancel)
        {
            ADXHostBeforeActionEventArgs e = new ADXHostBeforeActionEventArgs(wb);
            if (WorkbookBeforeClose != null) WorkbookBeforeClose(this, e);
            cancel = e.Cancel;
        }

        private void OnSheetCalculate(object sheet)
        {
            if (SheetCalculate != null) SheetCalculate(this, sheet);
        }
    }

    public class ADXCommandBar : Component
    {
        public ADXCommandBar(IContainer container) { container.Add(this); }

        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public List<ADXCommandBarButton> Controls { get; } = new List<ADXCommandBarButton>();
        public ADXOfficeHostApp SupportedApps { get; set; }
        public int UpdateCounter { get; set; }
        public bool Visible { get; set; }

        /// <summary>
        /// Add-in Express builds this bar inside Excel's own command bar area. This stub builds a
        /// WinForms tool strip instead, docked at the top of the host window, and SupportedApps,
        /// CommandBarTag and UpdateCounter have no effect here.
        /// </summary>
        internal ToolStrip CreateBar()
        {
            ToolStrip bar = new ToolStrip { Dock = DockStyle.Top, Text = CommandBarName };
            foreach (ADXCommandBarButton button in Controls)
            {
                if (button.BeginGroup && bar.Items.Count > 0) bar.Items.Add(new ToolStripSeparator());
                bar.Items.Add(button.CreateItem());
            }
            return bar;
        }
    }

    public class ADXCommandBarButton : Component
    {
        private readonly ToolStripButton Item = new ToolStripButton();
        private ADXMsoButtonState m_state;

        public ADXCommandBarButton(IContainer container)
        {
            container.Add(this);
            Item.Click += (s, e) => { if (Click != null) Click(this); };
        }

        public event ADXClick_EventHandler Click;

        public bool BeginGroup { get; set; }
        public string Caption { get { return Item.Text; } set { Item.Text = value; } }
        public string ControlTag { get; set; }
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public string TooltipText { get { return Item.ToolTipText; } set { Item.ToolTipText = value; } }
        public int UpdateCounter { get; set; }

        public ADXMsoButtonStyle Style
        {
            get { return Item.DisplayStyle == ToolStripItemDisplayStyle.Image ? ADXMsoButtonStyle.msoButtonIcon : ADXMsoButtonStyle.msoButtonCaption; }
            // Automatic and Caption both give image and text in this stub. Reading the style back
            // gives Caption for either, so only Icon survives a round trip.
            set { Item.DisplayStyle = value == ADXMsoButtonStyle.msoButtonIcon ? ToolStripItemDisplayStyle.Image : ToolStripItemDisplayStyle.ImageAndText; }
        }

        /// <summary>Down shows the button pressed.</summary>
        public ADXMsoButtonState State
        {
            get { return m_state; }
            set { m_state = value; Item.Checked = value == ADXMsoButtonState.msoButtonDown; }
        }

        internal ToolStripItem CreateItem()
        {
            // The image is taken from the list only when the bar is built, so a later change to
            // Image or ImageList shows only after the next connection. ImageTransparentColor is
            // ignored.
            if (ImageList != null && Image >= 0 && Image < ImageList.Images.Count) Item.Image = ImageList.Images[Image];
            return Item;
        }
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class ADXRibbonTab : Component
    {
        public ADXRibbonTab(IContainer container) { container.Add(this); }

        public string Caption { get; set; }
        public List<ADXRibbonGroup> Controls { get; } = new List<ADXRibbonGroup>();
        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public bool Visible { get; set; }

        /// <summary>The tab as one strip: its caption, then each group's caption and buttons.</summary>
        internal ToolStrip CreateBar()
        {
            // Add-in Express puts this tab in Excel's ribbon. This stub builds a tool strip in the
            // host window instead, and Ribbons, Id and the group's image settings have no effect.
            ToolStrip bar = new ToolStrip { Dock = DockStyle.Top, Text = Caption };
            bar.Items.Add(new ToolStripLabel(Caption) { Font = new Font(bar.Font, FontStyle.Bold) });
            foreach (ADXRibbonGroup group in Controls)
            {
                bar.Items.Add(new ToolStripSeparator());
                bar.Items.Add(new ToolStripLabel(group.Caption + ":"));
                foreach (ADXRibbonButton button in group.Controls) bar.Items.Add(button.CreateItem());
            }
            return bar;
        }
    }

    public class ADXRibbonGroup : Component
    {
        public ADXRibbonGroup(IContainer container) { container.Add(this); }

        public string Caption { get; set; }
        public List<ADXRibbonButton> Controls { get; } = new List<ADXRibbonButton>();
        public string Id { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonButton : Component, IRibbonControl
    {
        private readonly ToolStripButton m_item = new ToolStripButton();

        public ADXRibbonButton(IContainer container)
        {
            container.Add(this);
            m_item.Click += (s, e) =>
            {
                if (ToggleButton) m_item.Checked = !m_item.Checked;
                // Pressed is read after the toggle, so a toggle button's handler gets the new
                // state. A plain button reports whatever Pressed was last set to.
                if (OnClick != null) OnClick(this, this, m_item.Checked);
            };
        }

        public event ADXRibbonOnAction_EventHandler OnClick;

        public string Caption { get { return m_item.Text; } set { m_item.Text = value; } }
        public string Id { get; set; }
        public int Image { get; set; } = -1;
        public ImageList ImageList { get; set; }
        public Color ImageTransparentColor { get; set; }
        public ADXRibbons Ribbons { get; set; }
        public ADXRibbonXControlSize Size { get; set; }
        public string SuperTip { get { return m_item.ToolTipText; } set { m_item.ToolTipText = value; } }
        public bool ToggleButton { get; set; }
        public bool Pressed { get { return m_item.Checked; } set { m_item.Checked = value; } }

        internal ToolStripItem CreateItem()
        {
            if (ImageList != null && Image >= 0 && Image < ImageList.Images.Count) m_item.Image = ImageList.Images[Image];
            m_item.TextImageRelation = Size == ADXRibbonXControlSize.adxRibbonXControlSizeLarge
                ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            return m_item;
        }
    }
}
