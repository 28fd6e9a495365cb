/*
 * Runs the add-in's installer class and the uninstaller program as mono child processes inside a
 * throwaway tree of app, home and tmp folders, then checks their effects on disk. Run quotes every
 * argument, points HOME and TMPDIR into the tree and waits up to a minute. It fails with the
 * combined output when the exit code is not zero. The second test reads the log written by the
 * copied msiexec.exe to see which starts the uninstaller made.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using Xunit;

namespace SollavoTalvelix.Tests.Installer
{
    /// <summary>
    /// The installer class and the uninstaller run in their hosts as child processes, with HOME
    /// (the Documents folder under Mono) and TMPDIR pointing into a folder made by the test.
    /// </summary>
    public class InstallerTests
    {
        /// <summary>
        /// CodeBase is a URI, so it goes through Uri.LocalPath to become a file path before its
        /// folder is taken.
        /// </summary>
        static readonly string s_bin = Path.GetDirectoryName(new Uri(typeof(InstallerTests).Assembly.CodeBase).LocalPath);

        static string Run(string workDir, string root, params string[] args)
        {
            // Each argument is wrapped in double quotes, with inner quotes backslash-escaped, so
            // paths with spaces and values like /U="{C3}" reach the host intact.
            var start = new ProcessStartInfo("mono", string.Join(" ", args.Select(a => "\"" + a.Replace("\"", "\\\"") + "\"")))
            {
                WorkingDirectory = workDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            start.EnvironmentVariables["HOME"] = Path.Combine(root, "home");
            start.EnvironmentVariables["TMPDIR"] = Path.Combine(root, "tmp");
            using (var process = Process.Start(start))
            {
                // Stdout and stderr are joined, so a failing exit code shows both in the assert
                // message.
                string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
                // 60000 ms: a host that hangs fails the test after one minute.
                Assert.True(process.WaitForExit(60000), "host did not finish");
                Assert.True(process.ExitCode == 0, output);
                return output;
            }
        }

        static string NewRoot()
        {
            // The GUID-named root keeps runs from sharing folders. app holds the assemblies, home
            // becomes HOME and tmp becomes TMPDIR.
            string root = Path.Combine(Path.GetTempPath(), "install-" + Guid.NewGuid().ToString("N"));
            foreach (var dir in new[] { "app", "home", "tmp" })
                Directory.CreateDirectory(Path.Combine(root, dir));
            return root;
        }

        [Fact]
        public void Commit_creates_the_documents_folder_and_Uninstall_removes_folders_and_temp_files()
        {
            string root = NewRoot(), app = Path.Combine(root, "app"), home = Path.Combine(root, "home");
            // Copies every Sollavo assembly plus the logging library, so the installer can load
            // its dependencies from the app folder.
            foreach (var file in Directory.GetFiles(s_bin, "Sollavo.*.dll").Concat(new[] { Path.Combine(s_bin, "NSpring.Logging.dll") }))
                File.Copy(file, Path.Combine(app, Path.GetFileName(file)));
            string toolkit = Path.Combine(home, "GARRALIN Caldera Toolkit"), addinExpress = Path.Combine(home, "Add-in Express");
            // The installer writes its log into the temp folder, which TMPDIR points at tmp.
            string log = Path.Combine(root, "tmp", "TalvelixInstall.log");

            // Mono's installutil takes the assembly relative to the working folder.
            Run(app, root, "/usr/lib/mono/4.5/installutil.exe", "Sollavo.TalvelixAddin.dll");
            // Install must create the toolkit folder under HOME, which serves as the Documents
            // folder here.
            Assert.True(Directory.Exists(toolkit));
            Assert.Contains("Installing client version: 1,0,0", File.ReadAllText(log));

            // Leftovers planted before uninstalling: a loader log folder and a .TMP file in app.
            // Uninstall must remove both and leave the DLL in place.
            Directory.CreateDirectory(addinExpress);
            File.WriteAllText(Path.Combine(addinExpress, "adxloader.log"), "x");
            File.WriteAllText(Path.Combine(app, "left.TMP"), "x");
            // Uninstall runs the InstallUtil.exe from the test output folder with /u, not the
            // system installutil used for installing.
            Run(app, root, Path.Combine(s_bin, "InstallUtil.exe"), "/u", "Sollavo.TalvelixAddin.dll");

            Assert.False(Directory.Exists(toolkit));
            Assert.False(Directory.Exists(addinExpress));
            Assert.False(File.Exists(Path.Combine(app, "left.TMP")));
            Assert.True(File.Exists(Path.Combine(app, "Sollavo.TalvelixAddin.dll")));
            Assert.Contains("Uninstallation completed", File.ReadAllText(log));
            Directory.Delete(root, true);
        }

        [Fact]
        public void Uninstaller_starts_msiexec_once_per_id_and_skips_a_bare_u()
        {
            // The uninstaller starts <system folder>\msiexec.exe; Mono's system folder is empty,
            // so the stand-in has to be /msiexec.exe.
            const string msiexec = "/msiexec.exe";
            // Overwriting is allowed, so a copy left by an earlier run does not fail the test.
            File.Copy(Path.Combine(s_bin, "msiexec.exe"), msiexec, true);
            string root = NewRoot();
            try
            {
                // Only /u={A1 B2} and /U="{C3}" carry ids; the bare /u and "other" must start
                // nothing, and the quotes around {C3} must be stripped.
                Run(root, root, Path.Combine(s_bin, "Sollavo.TalvelixUninstaller.exe"), "/u={A1 B2}", "/u", "other", "/U=\"{C3}\"");

                string log = Path.Combine(root, "tmp", "msiexec.log");
                var lines = new List<string>();
                // Polls every 100 ms, for up to 20 seconds, until two lines exist, because the
                // msiexec processes may write after the uninstaller has exited.
                for (int i = 0; i < 200 && lines.Count < 2; i++)
                {
                    Thread.Sleep(100);
                    if (File.Exists(log)) lines = File.ReadAllLines(log).ToList();
                }
                Thread.Sleep(500);   // a third start, if any, would show now
                // Sorted because the two starts may log in either order.
                lines = File.ReadAllLines(log).OrderBy(l => l).ToList();
                Assert.Equal(new[] { "uninstall {A1 B2}", "uninstall {C3}" }, lines);
            }
            finally
            {
                File.Delete(msiexec);
                Directory.Delete(root, true);
            }
        }
    }
}
