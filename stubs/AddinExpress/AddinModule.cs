// Stand-in for Add-in Express's COM add-in module (AddinExpress.MSO.ADXAddinModule): it takes
// the calls Excel makes on a COM add-in, raises the module's lifecycle events, wires its
// components (application events, command bars, ribbon, task panes) to the host and loads its
// XLL modules when Excel registers the XLL.
using System;
using System.ComponentModel;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Excel;
using Microsoft.Win32;

namespace AddinExpress.MSO
{
    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);

    public enum ADXOfficeHostApp { ohaExcel = 1 }
    public enum ADXHostBitness { ohb32bits, ohb64bits }

    /// <summary>The events interface a module sources to COM.</summary>
    [ComVisible(true)]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface IAddInModuleEvents { }

    public class ADXAddinModule : Component
    {
        private const string ADDINS_KEY = @"Software\Microsoft\Office\Excel\Addins\";
        private ToolStrip[] m_bars = new ToolStrip[0];

        public ADXAddinModule()
        {
            CurrentInstance = this;
        }

        public static ADXAddinModule CurrentInstance { get; private set; }

        public string AddinName { get; set; }
        public bool RegisterForAllUsers { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public object HostApplication { get; private set; }

        public int HostMajorVersion
        {
            get
            {
                _Application app = HostApplication as _Application;
                return app == null ? 0 : int.Parse(app.Version.Split('.')[0]);
            }
        }

        public ADXHostBitness HostBitness
        {
            get { return Environment.Is64BitProcess ? ADXHostBitness.ohb64bits : ADXHostBitness.ohb32bits; }
        }

        public event ADXEvents_EventHandler AddinInitialize;
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinFinalize;

        public virtual IContainer GetContainer()
        {
            return null;
        }

        /// <summary>Takes the module's command bars and ribbon out of the host window.</summary>
        public virtual void UninstallControls()
        {
            foreach (ToolStrip bar in m_bars)
            {
                if (bar.Parent != null) bar.Parent.Controls.Remove(bar);
                bar.Dispose();
            }
            m_bars = new ToolStrip[0];
        }

        /// <summary>Records the add-in under Excel's add-ins key so that Excel loads it at start.</summary>
        public static void ADXRegister(Type t)
        {
            using (RegistryKey key = Registry.CurrentUser.CreateSubKey(ADDINS_KEY + ProgId(t)))
            {
                key.SetValue("FriendlyName", t.Name);
                key.SetValue("LoadBehavior", 3);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(ADDINS_KEY + ProgId(t), false);
        }

        private static string ProgId(Type t)
        {
            ProgIdAttribute attr = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return attr != null ? attr.Value : t.FullName;
        }

        // The calls Excel makes on a COM add-in (IDTExtensibility2).

        /// <summary>Excel loads the add-in: components are wired, AddinInitialize is raised and
        /// the command bars and ribbon are put in the host's window.</summary>
        public void OnConnection(object application)
        {
            HostApplication = application;
            _Application.XllLoader = ADXXLLModule.Load;
            foreach (ADXExcelAppEvents events in Components<ADXExcelAppEvents>())
            {
                events.Connect(application as _Application);
            }
            if (AddinInitialize != null) AddinInitialize(this, EventArgs.Empty);

            Control host = HostWindow;
            if (host != null)
            {
                m_bars = Components<ADXCommandBar>().Where(b => b.Visible).Select(b => b.CreateBar())
                    .Concat(Components<ADXRibbonTab>().Where(t => t.Visible).Select(t => t.CreateBar())).ToArray();
                foreach (ToolStrip bar in m_bars) host.Controls.Add(bar);
            }
        }

        /// <summary>Excel has started: AddinStartupComplete is raised, then the task panes are
        /// shown in the host's window.</summary>
        public void OnStartupComplete()
        {
            if (AddinStartupComplete != null) AddinStartupComplete(this, EventArgs.Empty);
            Control host = HostWindow;
            if (host != null)
            {
                foreach (AddinExpress.XL.ADXExcelTaskPanesManager manager in Components<AddinExpress.XL.ADXExcelTaskPanesManager>())
                {
                    manager.Open(host, GetType().Assembly);
                }
            }
        }

        /// <summary>Excel unloads the add-in: AddinFinalize is raised and the components let go
        /// of the host.</summary>
        public void OnDisconnection()
        {
            if (AddinFinalize != null) AddinFinalize(this, EventArgs.Empty);
            foreach (ADXExcelAppEvents events in Components<ADXExcelAppEvents>())
            {
                events.Disconnect();
            }
            HostApplication = null;
        }

        private Control HostWindow
        {
            get
            {
                _Application app = HostApplication as _Application;
                return app == null || app.Hwnd == 0 ? null : Control.FromHandle(new IntPtr(app.Hwnd));
            }
        }

        private T[] Components<T>()
        {
            IContainer container = GetContainer();
            return container == null ? new T[0] : container.Components.OfType<T>().ToArray();
        }
    }
}
