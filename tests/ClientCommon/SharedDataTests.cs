/*
 * Tests SharedData through the file it keeps at StoragePath, which both tests share. The first
 * test sets values on one instance and reads them back through DeserializeFromXml, checks that
 * logging out clears them, and checks that a missing or foreign file reads as null. The second
 * test ages one temp copy and expects HouseKeep to remove only that one.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixClientCommon.DataModel;
using Xunit;

namespace SollavoTalvelix.Tests.ClientCommon
{
    /// <summary>
    /// Tests in this collection run one after another, not in parallel, since they share the
    /// storage file and the temp folder.
    /// </summary>
    [Collection("ClientCommon")]
    public class SharedDataTests
    {
        [Fact]
        public void Changes_are_written_to_the_file_and_read_back()
        {
            // Starting without a file keeps values from earlier runs out of the result.
            SharedData.DeleteFile();
            var data = new SharedData();
            data.IsLoggedIn = true;
            data.UserName = "alice";
            data.Permissions = new List<string> { "Internal", "Rates" };
            data.SplashScreenDefinition = new SplashScreenDefinition(
                new SplashScreenConfig { Url = "http://127.0.0.1/splash", Width = 300 }, new Dictionary<string, string> { { "session", "s1" } });

            // Nothing is saved explicitly, so reading a fresh copy shows that each setter already
            // wrote the file.
            SharedData read = SharedData.DeserializeFromXml();
            Assert.True(read.IsLoggedIn);
            Assert.Equal("alice", read.UserName);
            Assert.True(read.IsInternalUser);
            Assert.Equal("http://127.0.0.1/splash", read.SplashScreenDefinition.Url);
            // The cookie entry session → s1 comes back as the single string "session=s1".
            Assert.Equal(new List<string> { "session=s1" }, read.SplashScreenDefinition.Cookies);

            data.IsLoggedIn = false;   // logging out clears the user's values
            read = SharedData.DeserializeFromXml();
            Assert.Equal(string.Empty, read.UserName);
            Assert.Empty(read.Permissions);
            Assert.Null(read.SplashScreenDefinition);

            SharedData.DeleteFile();
            // When there is no file, reading gives null rather than an empty SharedData.
            Assert.Null(SharedData.DeserializeFromXml());

            // a file naming a type that is no part of SharedData is refused before that type is made
            using (var stream = File.Create(SharedData.StoragePath))
                new BinaryFormatter().Serialize(stream, new Foreign());
            Assert.Null(SharedData.DeserializeFromXml());
            // OnDeserialized would set Made if the formatter had built the object, so false shows
            // the type was refused.
            Assert.False(Foreign.Made);
            SharedData.DeleteFile();
        }

        [Serializable]
        public class Foreign
        {
            public static bool Made;
            [OnDeserialized]
            void made(StreamingContext context) { Made = true; }
        }

        [Fact]
        public void HouseKeep_removes_only_copies_older_than_a_month()
        {
            // These names follow the pattern HouseKeep is expected to clean up in the temp folder.
            string old = Path.Combine(Path.GetTempPath(), "DXLAPI999999901.tmp");
            string recent = Path.Combine(Path.GetTempPath(), "DXLAPI999999902.tmp");
            File.WriteAllText(old, "x");
            File.WriteAllText(recent, "x");
            // Mono reports the earlier of change and write time as creation time, so an old write
            // time ages the file; on Windows the creation time is set directly.
            File.SetCreationTime(old, DateTime.Now.AddMonths(-2));
            File.SetLastWriteTime(old, DateTime.Now.AddMonths(-2));

            SharedData.HouseKeep();

            Assert.False(File.Exists(old));
            // The copy written just now is younger than a month, so it stays.
            Assert.True(File.Exists(recent));
            File.Delete(recent);
        }
    }
}
