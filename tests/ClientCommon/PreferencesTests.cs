/*
 * Tests preferences persistence, the help URL rewrite and the suppressed-message lookups, all over
 * the single static Preferences instance. UseNewPreferencesFolder is the shared setup that other
 * test classes call. The persistence tests save, call initConfig again and read through
 * getInstance, so the values they check came from the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Sollavo.TalvelixClientCommon.DataModel;
using Xunit;

namespace SollavoTalvelix.Tests.ClientCommon
{
    /// <summary>
    /// Preferences, MessageHelper and the message box share the static Preferences instance,
    /// so every test of this area runs in one collection, one at a time.
    /// </summary>
    [CollectionDefinition("ClientCommon", DisableParallelization = true)]
    public class ClientCommonCollection { }

    [Collection("ClientCommon")]
    public class PreferencesTests
    {
        /// <summary>Points the preferences at a new empty folder and initialises them there.</summary>
        internal static string UseNewPreferencesFolder()
        {
            // A GUID-named folder under the temp path keeps each call's preferences apart from
            // every other test.
            string dir = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            // ApplicationDir is set on a throwaway instance, so the folder must be kept outside
            // that instance for initConfig to read or create the file there.
            new Preferences().ApplicationDir = dir;
            Preferences.initConfig(null);
            return dir;
        }

        [Fact]
        public void Saved_preferences_are_read_back_from_the_file()
        {
            string dir = UseNewPreferencesFolder();
            Assert.True(File.Exists(Path.Combine(dir, "Preferences.xml")));   // missing file written with defaults

            Preferences prefs = Preferences.getInstance();
            prefs.HorizontalOutput = false;
            prefs.QueryBatchSize = 250;
            // Saved under Offline with result 1, yet found below as suppressed under
            // ExcelRtdDisconnected, so the lookup treats those two messages as one.
            prefs.SuppressedMessages.Add(new Message((int)MessageHelper.SuppressableMessages.Offline, 1));
            prefs.saveConfig();

            // The argument of initConfig comes back as AddinConfigMailServer; the other values
            // must come from the saved file.
            Preferences.initConfig("mail.local");
            prefs = Preferences.getInstance();
            Assert.False(prefs.HorizontalOutput);
            Assert.Equal(250, prefs.QueryBatchSize);
            Assert.Equal("mail.local", prefs.AddinConfigMailServer);
            Assert.True(MessageHelper.IsMessageSuppressed(prefs.SuppressedMessages, MessageHelper.SuppressableMessages.ExcelRtdDisconnected));
        }

        [Fact]
        public void A_bad_file_is_replaced_by_defaults()
        {
            string dir = UseNewPreferencesFolder();
            string file = Path.Combine(dir, "Preferences.xml");
            // Truncated XML that cannot be parsed. initConfig must fall back to defaults and
            // rewrite the file, so HorizontalOutput reads true and the file holds complete XML
            // again.
            File.WriteAllText(file, "<Preferences><HorizontalOutput>nonsense");

            Preferences.initConfig(null);

            Assert.True(Preferences.getInstance().HorizontalOutput);
            Assert.Contains("<HorizontalOutput>true</HorizontalOutput>", File.ReadAllText(file));
        }

        [Fact]
        public void Help_url_of_live_chat_gets_origin_email_and_product_once()
        {
            // Leading space, an old buttonOrigin and a fragment go in. The result is trimmed, the
            // old origin is dropped and the three parameters are appended once after the remaining
            // query. The @ becomes %40, and #top stays at the end.
            var prefs = new Preferences { HelpUrl = " https://livechat.example/chat?buttonOrigin=OLD&lang=en#top" };
            Assert.Equal("https://livechat.example/chat?lang=en&buttonOrigin=WELMEDEX&suppliedEmail=a%40b.example&suppliedProduct=SFT#top",
                prefs.GetHelpUrl("a@b.example"));

            // A help address on another host comes back unchanged, with no email added.
            prefs.HelpUrl = "https://help.example/?q=1";
            Assert.Equal("https://help.example/?q=1", prefs.GetHelpUrl("a@b.example"));
        }

        [Fact]
        public void Suppressed_message_rules()
        {
            // Both entries have id 3, and LogoutSuccess yields 6, not 7, so the first match wins.
            // A message with no entry, or a null list, gives false and 0.
            var list = new List<Message> { new Message(3, 6), new Message(3, 7) };
            Assert.False(MessageHelper.IsMessageSuppressed(null, MessageHelper.SuppressableMessages.LogoutSuccess));
            Assert.True(MessageHelper.IsMessageSuppressed(list, MessageHelper.SuppressableMessages.ExcelRtdLogoutSuccess));
            Assert.False(MessageHelper.IsMessageSuppressed(list, MessageHelper.SuppressableMessages.UpgradeAvailable));
            Assert.Equal(6, MessageHelper.GetSuppressedResult(list, MessageHelper.SuppressableMessages.LogoutSuccess));
            Assert.Equal(0, MessageHelper.GetSuppressedResult(list, MessageHelper.SuppressableMessages.Online));
            Assert.Equal(0, MessageHelper.GetSuppressedResult(null, MessageHelper.SuppressableMessages.Online));
        }
    }
}
