/*
 * Starts the API server executable on a free loopback port and waits until it writes its first
 * line to standard output. After that, Url points at the server and NewClient builds clients with
 * a fixed test header. Under Mono the executable is run through the mono command. Dispose kills
 * the process if it is still running.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using Sollavo.TalvelixApiClient;
using Sollavo.TalvelixApiCommon;

namespace SollavoTalvelix.Tests.Api
{
    /// <summary>Starts the API server stand-in (stubs/ApiServer) on a free 127.0.0.1 port, as the README does.</summary>
    public sealed class ApiServerFixture : IDisposable
    {
        /// <summary>
        /// The server process this fixture owns; Dispose stops it.
        /// </summary>
        readonly Process m_server;

        public string Url { get; private set; }

        public ApiServerFixture() : this(null)
        {
        }

        /// <summary>The stand-in run from serverDir: a copy with data of its own (null for the
        /// built one).</summary>
        internal ApiServerFixture(string serverDir)
        {
            int port = FreePort();

            string exe = Path.Combine(serverDir ?? BuiltServerDirectory, "ApiServer.exe");
            // The type Mono.Runtime exists only when running under Mono, so finding it selects the
            // mono launcher.
            bool mono = Type.GetType("Mono.Runtime") != null;
            // Under Mono, for example: mono "<dir>/ApiServer.exe" --port 5123; otherwise the
            // executable is started with just --port 5123.
            m_server = Process.Start(new ProcessStartInfo(mono ? "mono" : exe, (mono ? "\"" + exe + "\" " : "") + "--port " + port)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
            });
            // The first output line is taken as the ready signal; only its presence counts, not
            // its text. A null result means standard output closed, so the process ended first.
            Task<string> started = m_server.StandardOutput.ReadLineAsync();
            if (!started.Wait(TimeSpan.FromSeconds(60)) || started.Result == null)
                throw new InvalidOperationException("The API server stand-in did not start: " + exe);
            Url = "http://127.0.0.1:" + port;
        }

        /// <summary>A port on 127.0.0.1 that no one listens on.</summary>
        internal static int FreePort()
        {
            // Port 0 makes the system pick a free port; the listener is stopped again so the
            // server can bind to that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        internal static string BuiltServerDirectory
        {
            get
            {
                // The trailing separator is trimmed so that Parent gives the real parent folder.
                // The loop climbs to the folder that holds SollavoTalvelix.slnx; if no ancestor
                // holds it, root becomes null and the loop throws. From bin/Debug/net48 the result
                // is stubs/ApiServer/bin/Debug/net48.
                var binDir = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
                var root = binDir;
                while (!File.Exists(Path.Combine(root.FullName, "SollavoTalvelix.slnx")))
                    root = root.Parent;
                return Path.Combine(root.FullName, "stubs", "ApiServer", "bin", binDir.Parent.Name, "net48");
            }
        }

        /// <summary>
        /// The default 4.2 matches the server's version; tests pass another value to provoke a
        /// version fault.
        /// </summary>
        public ApiClient NewClient(string apiVersion = "4.2")
        {
            return new ApiClient(Url, 30000)
            {
                ApiHeader = new ApiSoapHeader
                {
                    ClientApplicationId = "SollavoTalvelix.Tests",
                    ClientBuildVersion = "1.0.0",
                    ApiVersion = new ApiVersion(apiVersion),
                    ClientCurrencyISO = "USD",
                },
            };
        }

        public void Dispose()
        {
            // Kill on a process that has already exited throws, hence the check first.
            if (!m_server.HasExited)
                m_server.Kill();
            m_server.Dispose();
        }
    }
}
