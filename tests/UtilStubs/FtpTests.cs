/*
 * Tests two FTP clients, FtpWrapper and FTPClient, against a shared local FTP server fixture. Each
 * uploads a 3000-byte file, lists it, reads its size, downloads it and compares the bytes, and
 * each shows that a wrong password fails with a 530 reply. Every instance has its own local temp
 * folder, which is removed on dispose.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Sollavo.Util.FTP;
using Sollavo.Util.FTP.Wrapper;
using Xunit;

namespace SollavoTalvelix.Tests.UtilStubs
{
    [Collection("FTP server")]
    public class FtpTests : IDisposable
    {
        readonly FtpServerFixture m_server;
        readonly string m_local = Path.Combine(Path.GetTempPath(), "util005-ftplocal-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Byte i is 'A' + i % 26; for example, i = 27 gives 'B', so the content repeats the
        /// alphabet.
        /// </summary>
        readonly byte[] m_content = Enumerable.Range(0, 3000).Select(i => (byte)('A' + i % 26)).ToArray();

        public FtpTests(FtpServerFixture server)
        {
            m_server = server;
            Directory.CreateDirectory(m_local);
        }

        public void Dispose() { Directory.Delete(m_local, true); }

        FtpWrapperConnection Connection(string password)
        {
            return new FtpWrapperConnection("127.0.0.1", m_server.Port, FtpServerFixture.User, password, 10000, "/", 1,
                "", "", false, 0, false, 4096, "", "FTP", "");
        }

        [Fact]
        public void WrapperUploadsListsAndDownloads()
        {
            string upload = Path.Combine(m_local, "wrapped.dat");
            File.WriteAllBytes(upload, m_content);
            using (var ftp = new FtpWrapper(Connection(FtpServerFixture.Password)))
            {
                Assert.True(ftp.uploadFile(upload));
                Assert.Contains(ftp.getFileDetails(), f => f.Name == "wrapped.dat" && f.Size == m_content.Length);
                Assert.Equal(m_content.Length, ftp.getFileSize("wrapped.dat"));
                string copy = Path.Combine(m_local, "copy.dat");
                Assert.True(ftp.downloadFile(copy, "wrapped.dat"));
                Assert.Equal(m_content, File.ReadAllBytes(copy));
                ftp.disconnect();                               // the next call connects again
                Assert.True(ftp.deleteFile("wrapped.dat"));
                Assert.False(ftp.fileExists("wrapped.dat"));
            }
        }

        [Fact]
        public void WrapperRefusedLoginFailsUpload()
        {
            string upload = Path.Combine(m_local, "refused.dat");
            File.WriteAllBytes(upload, m_content);
            var notes = new List<string>();
            using (var ftp = new FtpWrapper(Connection("wrong")))
            {
                // Server replies come through this event; the refused login's 530 reply is
                // collected here.
                ftp.OnFtpNotification += (note, error) => notes.Add(note);
                Assert.False(ftp.uploadFile(upload));
                Assert.False(ftp.LoggedIn);
            }
            Assert.Contains(notes, n => n.Contains("530"));
            // The refused upload must leave nothing in the server's root folder.
            Assert.False(File.Exists(Path.Combine(m_server.Root, "refused.dat")));
        }

        [Fact]
        public void ClientUploadsListsAndDownloads()
        {
            File.WriteAllBytes(Path.Combine(m_local, "client.dat"), m_content);
            // Host and port are passed together as one "host:port" string.
            var client = new FTPClient("127.0.0.1:" + m_server.Port, FtpServerFixture.User, FtpServerFixture.Password);
            client.LocalFolder = m_local;
            Assert.True(client.connect());
            Assert.True(client.uploadFile("client.dat", m_content.Length));
            Assert.Contains("client.dat", client.getFileNames().Cast<string>());
            Assert.Equal(m_content.Length, client.getFileSize("client.dat"));
            Assert.True(client.downloadFile("client.dat", "back.dat"));
            Assert.Equal(m_content, File.ReadAllBytes(Path.Combine(m_local, "back.dat")));
            // A missing remote file makes the download return false and sets InError; the
            // connection can still be closed afterwards.
            Assert.False(client.downloadFile("missing.dat"));
            Assert.True(client.InError);
            Assert.True(client.disconnect());
        }

        [Fact]
        public void ClientRefusedLoginFailsConnect()
        {
            var client = new FTPClient("127.0.0.1:" + m_server.Port, FtpServerFixture.User, "wrong");
            Assert.False(client.connect());
            Assert.True(client.InError);
            Assert.Contains("530", client.ErrorMessage);
        }
    }
}
