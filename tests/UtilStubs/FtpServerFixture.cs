/*
 * Runs a local FTP server for tests that share the "FTP server" collection. It serves a fresh
 * temporary folder and accepts one fixed user. It starts in the constructor and is stopped and
 * cleaned up in Dispose.
 */
using System;
using System.IO;
using System.Security.Claims;
using System.Threading;
using System.Threading.Tasks;
using FubarDev.FtpServer;
using FubarDev.FtpServer.AccountManagement;
using FubarDev.FtpServer.FileSystem.DotNet;
using Microsoft.Extensions.DependencyInjection;
using Xunit;
using SollavoTalvelix.Tests.Api;

namespace SollavoTalvelix.Tests.UtilStubs
{
    /// <summary>An FTP server on 127.0.0.1, on a free port, over a temporary folder; one user.</summary>
    public class FtpServerFixture : IDisposable
    {
        public const string User = "tester", Password = "secret";

        readonly ServiceProvider m_services;
        readonly IFtpServerHost m_host;

        public string Root { get; private set; }
        public int Port { get; private set; }

        public FtpServerFixture()
        {
            Root = Path.Combine(Path.GetTempPath(), "util005-ftp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Root);
            // The port is taken from ApiServerFixture.FreePort, so the server does not clash with
            // a fixed port.
            Port = ApiServerFixture.FreePort();

            var services = new ServiceCollection();
            services.Configure<DotNetFileSystemOptions>(o => o.RootPath = Root);
            services.Configure<FtpServerOptions>(o => { o.ServerAddress = "127.0.0.1"; o.Port = Port; });
            services.AddFtpServer(builder => builder.UseDotNetFileSystem());
            services.AddSingleton<IMembershipProvider, OneUser>();
            m_services = services.BuildServiceProvider();
            m_host = m_services.GetRequiredService<IFtpServerHost>();
            // Wait returns false after ten seconds, so a server that never starts fails the
            // fixture at once instead of hanging the tests.
            if (!m_host.StartAsync(CancellationToken.None).Wait(10000))
                throw new TimeoutException("The test FTP server did not start on 127.0.0.1:" + Port);
        }

        public void Dispose()
        {
            // The host is stopped before the service provider is disposed, and both happen before
            // the served folder is deleted.
            m_host.StopAsync(CancellationToken.None).Wait(10000);
            m_services.Dispose();
            Directory.Delete(Root, true);
        }

        class OneUser : IMembershipProvider
        {
            public Task<MemberValidationResult> ValidateUserAsync(string username, string password)
            {
                // Only this exact name and password pair logs in. The principal carries the user
                // name as its only claim.
                if (username == User && password == Password)
                    return Task.FromResult(new MemberValidationResult(MemberValidationStatus.AuthenticatedUser,
                        new ClaimsPrincipal(new ClaimsIdentity(new[] { new Claim(ClaimTypes.Name, username) }, "test"))));
                return Task.FromResult(new MemberValidationResult(MemberValidationStatus.InvalidLogin));
            }
        }
    }

    /// <summary>
    /// xUnit creates one FtpServerFixture for every test in this collection and disposes it after
    /// the last of them.
    /// </summary>
    [CollectionDefinition("FTP server")]
    public class FtpServerCollection : ICollectionFixture<FtpServerFixture> { }
}
