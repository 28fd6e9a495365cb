using System;

namespace Sollavo.TalvelixUninstaller
{
    public class Uninstall
    {
        [STAThread]
        private static void Main(string[] args)
        {
            // Each matching /u=value argument, from the full list including the program path,
            // starts its own msiexec process.
            foreach (var arg in Environment.GetCommandLineArgs())
            {
                var parts = arg.Split('=');
                if (parts[0].ToLower() == "/u")
                {
                    // A bare /u with no value is skipped.
                    if (parts.Length < 2)
                    {
                        continue;
                    }
                    // Quotes are stripped so the value is wrapped exactly once, e.g. /u="{X}"
                    // becomes "{X}".
                    var guid = parts[1].Replace("\"", string.Empty);
                    var exe = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\msiexec.exe";
                    // The runas verb requests elevation and needs UseShellExecute set to true.
                    System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
                    {
                        FileName = exe,
                        Verb = "runas",
                        Arguments = $"/uninstall \"{guid}\"",
                        UseShellExecute = true
                    });
                }
            }
        }
    }
}
