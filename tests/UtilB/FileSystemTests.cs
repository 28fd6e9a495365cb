/*
 * Checks file helpers against a real temporary file. It covers a retry wrapper driven by a
 * predicate, lock and deletability probes while another handle holds the file exclusively, the
 * read-only override on the delete check, classification of IOException HResult codes, and
 * encoding lookup by name or code page. The temporary file is deleted in finally whatever the
 * assertions do.
 */
using System;
using System.IO;
using System.Text;
using Sollavo.Util.FileSystem;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    public class FileSystemTests
    {
        [Fact]
        public void RetryLockAndDeleteChecks()
        {
            string path = Path.GetTempFileName();
            try
            {
                int attempts = 0;
                // The predicate receives the exception and a count. Here the action fails twice
                // and succeeds on the third call, so exactly three calls are expected.
                FileUtils.Retry(() => { if (++attempts < 3) throw new IOException("busy"); }, (ex, n) => n < 5);
                Assert.Equal(3, attempts);
                // When the predicate refuses another try, Retry lets the action's own exception
                // out, with its message unchanged.
                var thrown = Assert.Throws<IOException>(() => FileUtils.Retry(() => { throw new IOException("still busy"); }, (ex, n) => n < 2));
                Assert.Equal("still busy", thrown.Message);

                using (File.Open(path, FileMode.Open, FileAccess.ReadWrite, FileShare.None))
                {
                    Assert.True(FileUtils.IsFileLocked(path));
                    Assert.False(FileUtils.CanDeleteFile(path));
                }
                Assert.False(FileUtils.IsFileLocked(path));
                Assert.True(FileUtils.CanDeleteFile(path));
                // A missing file is not reported as unlocked: IsFileLocked lets the IOException
                // escape, while CanDeleteFile answers false.
                Assert.ThrowsAny<IOException>(() => FileUtils.IsFileLocked(path + ".missing"));
                Assert.False(FileUtils.CanDeleteFile(path + ".missing"));

                new FileInfo(path).IsReadOnly = true;
                Assert.False(FileUtils.CanDeleteFile(path));
                // Passing true lets the check clear the read-only flag, and the flag stays cleared
                // afterwards.
                Assert.True(FileUtils.CanDeleteFile(path, true));
                Assert.False(new FileInfo(path).IsReadOnly);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void ErrorCodesAndEncodings()
        {
            Assert.True(FileUtils.isOutOfDiskSpaceException(new IOException("full", unchecked((int)0x80070070))));
            Assert.False(FileUtils.isOutOfDiskSpaceException(new IOException("locked", unchecked((int)0x80070020))));
            Assert.True(FileUtils.IsFileLockedException(new IOException("locked", unchecked((int)0x80070021))));

            // An empty name gives null and "Default" gives the very Encoding.Default instance. A
            // numeric string is taken as a code page, and an unknown name throws an
            // ArgumentException.
            Assert.Null(FileUtils.getEncoding(""));
            Assert.Same(Encoding.Default, FileUtils.getEncoding("Default"));
            Assert.Equal(Encoding.UTF8.WebName, FileUtils.getEncoding("utf-8").WebName);
            Assert.Equal(1252, FileUtils.getEncoding("1252").CodePage);
            Assert.ThrowsAny<ArgumentException>(() => FileUtils.getEncoding("no-such-encoding"));
        }
    }
}
