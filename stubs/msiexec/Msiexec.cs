// Stand-in for Windows Installer's msiexec.exe, which can't be had off Windows: it removes
// nothing and records each "/uninstall <product id>" it is asked for as one line,
// "uninstall <product id>", in msiexec.log in the temp folder (TMPDIR). Other commands are
// refused with exit code 1639 (invalid command line), as the real tool does.
// The uninstaller starts "<system folder>\msiexec.exe"; under Mono the system folder is empty,
// so that path is /msiexec.exe: copy the built msiexec.exe there.
using System;
using System.IO;
using System.Threading;

static class Msiexec
{
    static int Main(string[] args)
    {
        if (args.Length != 2 || !args[0].Equals("/uninstall", StringComparison.OrdinalIgnoreCase) && !args[0].Equals("/x", StringComparison.OrdinalIgnoreCase))
        {
            Console.Error.WriteLine("msiexec stand-in: only /uninstall <product id> is known");
            return 1639;
        }

        string log = Path.Combine(Path.GetTempPath(), "msiexec.log");
        for (int attempt = 0; ; attempt++)
        {
            try
            {
                // Several uninstalls may be started at once; each appends its line alone.
                using (var stream = new FileStream(log, FileMode.Append, FileAccess.Write, FileShare.None))
                using (var writer = new StreamWriter(stream))
                    writer.WriteLine("uninstall " + args[1]);
                return 0;
            }
            catch (IOException) when (attempt < 50)
            {
                Thread.Sleep(20);
            }
        }
    }
}
