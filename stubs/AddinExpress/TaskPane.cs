// Stand-in for Add-in Express's Excel task panes (AddinExpress.XL): the manager creates each
// described pane (a form) and docks it, with its header and close button, in the host's window.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace AddinExpress.XL
{
    public delegate void ADXBeforeTaskPaneShowEventHandler(object sender, ADXBeforeTaskPaneShowEventArgs e);
    public delegate void ADXCloseButtonClickEventHandler(object sender, ADXCloseButtonClickEventArgs e);

    [Flags]
    public enum ADXExcelAllowedDropPositions { adxExcelDockBottom = 2, adxExcelDockRight = 8 }

    public enum ADXExcelTaskPanePosition { adxExcelPositionLeft, adxExcelPositionTop, adxExcelPositionRight, adxExcelPositionBottom }

    public class ADXBeforeTaskPaneShowEventArgs : EventArgs { }

    public class ADXCloseButtonClickEventArgs : EventArgs { }

    public class ADXExcelTaskPanesManager : Component
    {
        public ADXExcelTaskPanesManager(IContainer container) { container.Add(this); }

        public List<ADXExcelTaskPanesCollectionItem> Items { get; } = new List<ADXExcelTaskPanesCollectionItem>();
        public AddinExpress.MSO.ADXAddinModule Owner { get; private set; }

        public void SetOwner(AddinExpress.MSO.ADXAddinModule owner)
        {
            Owner = owner;
        }

        internal void Open(Control host, Assembly assembly)
        {
            foreach (ADXExcelTaskPanesCollectionItem item in Items) item.Open(host, assembly);
        }
    }

    public class ADXExcelTaskPanesCollectionItem : Component
    {
        public ADXExcelTaskPanesCollectionItem(IContainer container) { container.Add(this); }

        public ADXExcelAllowedDropPositions AllowedDropPositions { get; set; }
        public bool AlwaysShowHeader { get; set; }
        public bool CloseButton { get; set; }
        public bool IsDragDropAllowed { get; set; }
        public bool IsHiddenStateAllowed { get; set; }
        public ADXExcelTaskPanePosition Position { get; set; }
        public string TaskPaneClassName { get; set; }
        public List<ADXExcelTaskPane> TaskPaneInstances { get; } = new List<ADXExcelTaskPane>();

        public ADXExcelTaskPane TaskPaneInstance
        {
            get { return TaskPaneInstances.Count > 0 ? TaskPaneInstances[0] : null; }
        }

        internal void Open(Control host, Assembly assembly)
        {
            ADXExcelTaskPane pane = (ADXExcelTaskPane)Activator.CreateInstance(assembly.GetType(TaskPaneClassName, true));
            TaskPaneInstances.Add(pane);
            pane.DockIn(host, this);
        }
    }

    public class ADXExcelTaskPane : Form
    {
        public event ADXBeforeTaskPaneShowEventHandler ADXBeforeTaskPaneShow;
        public event ADXCloseButtonClickEventHandler ADXCloseButtonClick;

        /// <summary>Shows the pane, raising ADXBeforeTaskPaneShow first.</summary>
        public new virtual void Show()
        {
            OnBeforeShow();
            Visible = true;
        }

        /// <summary>Handle of the host window the pane is docked in.</summary>
        protected IntPtr HostHandle
        {
            get { return TopLevelControl != null && TopLevelControl != this ? TopLevelControl.Handle : IntPtr.Zero; }
        }

        /// <summary>Docks the pane at its position (a bottom pane keeps its height up to 3/5 of
        /// the window), with a header holding its caption and close button; it is shown and
        /// ADXBeforeTaskPaneShow decides whether it stays so.</summary>
        internal void DockIn(Control host, ADXExcelTaskPanesCollectionItem item)
        {
            TopLevel = false;
            FormBorderStyle = FormBorderStyle.None;
            Dock = new[] { DockStyle.Left, DockStyle.Top, DockStyle.Right, DockStyle.Bottom }[(int)item.Position];
            if (Dock == DockStyle.Top || Dock == DockStyle.Bottom) Height = Math.Min(Height, host.ClientSize.Height * 3 / 5);
            if (item.AlwaysShowHeader)
            {
                Panel header = new Panel { Dock = DockStyle.Top, Height = 22, BackColor = SystemColors.ControlDark };
                header.Controls.Add(new Label { Text = Text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleLeft, ForeColor = Color.White });
                if (item.CloseButton)
                {
                    Button close = new Button { Text = "X", Dock = DockStyle.Right, Width = 24, FlatStyle = FlatStyle.Flat, ForeColor = Color.White };
                    close.Click += (s, e) =>
                    {
                        if (ADXCloseButtonClick != null) ADXCloseButtonClick(this, new ADXCloseButtonClickEventArgs());
                        Visible = false;
                    };
                    header.Controls.Add(close);
                }
                Controls.Add(header);
            }
            host.Controls.Add(this);
            Visible = true;
            OnBeforeShow();
        }

        private void OnBeforeShow()
        {
            if (ADXBeforeTaskPaneShow != null) ADXBeforeTaskPaneShow(this, new ADXBeforeTaskPaneShowEventArgs());
        }
    }
}
