using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Drawing;

namespace Sollavo.TalvelixClientCommon.Controls
{
    public class BaseDesignModeUserControl : UserControl
    {
        /// <summary>
        /// just static member so that it's not checked everytime
        /// </summary>
        private static readonly bool isDesignMode;

        /// <summary>
        /// static constructor for Design Mode
        /// </summary>
        static BaseDesignModeUserControl()
        {
            // Evaluated once per AppDomain. It is true only when the process name contains
            // "devenv", with a case-sensitive match.
            isDesignMode = (Process.GetCurrentProcess().ProcessName.IndexOf("devenv") == -1) ? false : true;
        }

        /// <summary>
        /// This flag tells whether the control is in design mode of addin control gallery.
        /// This is useful to know that whether below code should be executed by this control or not.
        /// </summary>
        protected bool IsDesignMode
        {
            // Keeps the debugger from stepping into this getter.
            [DebuggerStepThrough()]
            get { return isDesignMode; }
        }

        private void InitializeComponent()
        {
            this.SuspendLayout();
            this.ForeColor = Color.FromArgb(50, 54, 59);
            this.Name = "BaseDesignModeUserControl";
            this.ResumeLayout(false);
        }
    }
}
