using System;
using System.Diagnostics;
using System.Windows.Forms;

namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// A window handle as a dialog owner.
    /// </summary>
    public class WindowWrapper : IWin32Window
    {
        private readonly IntPtr m_handle;

        private WindowWrapper(IntPtr handle)
        {
            m_handle = handle;
        }

        public IntPtr Handle
        {
            get { return m_handle; }
        }

        /// <summary>
        /// The main window of this process (the host's, such as Excel's), so that dialogs open
        /// in front of it; null, for a dialog without owner, when the process has no window.
        /// </summary>
        public static WindowWrapper FromCurrentProcess
        {
            get
            {
                IntPtr handle = Process.GetCurrentProcess().MainWindowHandle;
                // Mono reports no main window for a process; there the first open form stands for it.
                if (handle == IntPtr.Zero && Application.OpenForms.Count > 0)
                {
                    handle = Application.OpenForms[0].Handle;
                }
                return handle == IntPtr.Zero ? null : new WindowWrapper(handle);
            }
        }
    }
}
