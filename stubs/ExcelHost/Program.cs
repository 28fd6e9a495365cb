// Stand-in for starting Excel: opens the host window and loads the COM add-in found among the
// assemblies beside the program (a public ADXAddinModule class with a ProgId), as Excel loads
// the registered ones.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using AddinExpress.MSO;

namespace ExcelHost
{
    public static class Program
    {
        [STAThread]
        public static void Main()
        {
            // Windows' interface font as Excel has it (fonts.conf): Debian's stand-in for it,
            // DejaVu Sans, is wider and taller, so Mono rescales the pane and leaves out the text
            // of its 21-pixel buttons.
            if (Environment.GetEnvironmentVariable("FONTCONFIG_FILE") == null)
                Environment.SetEnvironmentVariable("FONTCONFIG_FILE", Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "fonts.conf"));
            Application.EnableVisualStyles();
            HostWindow window = new HostWindow();
            // The window's thread keeps its WinForms context; a dialog shown on a pool thread (the
            // RTD server's timer) leaves none there, which Mono's HttpWebRequest would wait on.
            WindowsFormsSynchronizationContext.AutoInstall = false;
            Type addin = FindAddin(AppDomain.CurrentDomain.BaseDirectory);
            if (addin != null)
            {
                window.Shown += (s, e) => window.Start((ADXAddinModule)Activator.CreateInstance(addin));
            }
            Application.Run(window);
        }

        public static Type FindAddin(string folder)
        {
            foreach (string file in Directory.GetFiles(folder, "*.dll").OrderBy(f => f))
            {
                Type[] types;
                try { types = Assembly.LoadFrom(file).GetExportedTypes(); }
                catch { continue; }
                Type addin = types.FirstOrDefault(t => t.IsSubclassOf(typeof(ADXAddinModule)) && !t.IsAbstract
                    && Attribute.IsDefined(t, typeof(ProgIdAttribute)));
                if (addin != null) return addin;
            }
            return null;
        }
    }
}
