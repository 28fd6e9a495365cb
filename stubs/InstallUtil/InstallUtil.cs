// Stand-in for the Windows installer tool (InstallUtil.exe). Mono's installutil.exe runs Install
// instead of Uninstall for /u and gives the installers no context, so an Installer's Uninstall
// never runs there. This host runs an assembly's [RunInstaller(true)] installers the way the
// Windows tool does: Install then Commit (Rollback when Install fails), or with /u Uninstall,
// each with a context whose "assemblypath" parameter is the assembly's full path.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Reflection;

static class InstallUtil
{
    static int Main(string[] args)
    {
        bool uninstall = false;
        string path = null;
        foreach (var arg in args)
        {
            var option = arg.ToLowerInvariant();
            if (option == "/u" || option == "-u" || option == "/uninstall" || option == "-uninstall") uninstall = true;
            else path = arg;
        }
        if (path == null)
        {
            Console.Error.WriteLine("Usage: InstallUtil [/u] <assembly>");
            return 2;
        }

        path = Path.GetFullPath(path);
        foreach (var type in Assembly.LoadFrom(path).GetTypes())
        {
            var run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
            if (!typeof(Installer).IsAssignableFrom(type) || type.IsAbstract || run == null || !run.RunInstaller) continue;

            var installer = (Installer)Activator.CreateInstance(type);
            installer.Context = new InstallContext();
            installer.Context.Parameters["assemblypath"] = path;
            var state = new Hashtable();
            if (uninstall)
            {
                installer.Uninstall(state);
            }
            else
            {
                try { installer.Install(state); }
                catch { installer.Rollback(state); throw; }
                installer.Commit(state);
            }
            Console.WriteLine("{0}: {1} in {2}", uninstall ? "Uninstalled" : "Installed", type.FullName, path);
        }
        return 0;
    }
}
