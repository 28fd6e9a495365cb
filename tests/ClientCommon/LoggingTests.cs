/*
 * Checks that RtdLogging writes messages at or above its level to a single ApplicationLog file,
 * and that it writes exceptions with their type and message. It also checks that the static
 * helpers accept a null logger.
 */
using System;
using System.IO;
using NSpring.Logging;
using Sollavo.TalvelixClientCommon;
using Xunit;

namespace SollavoTalvelix.Tests.ClientCommon
{
    [Collection("ClientCommon")]
    public class LoggingTests
    {
        [Fact]
        public void Messages_at_or_above_the_level_go_to_the_application_log()
        {
            // The GUID-based last argument gives each run its own log folder, so exactly one
            // ApplicationLog file is expected.
            var logging = new RtdLogging("Test", true, "Info", false, "Exception", "logtest-" + Guid.NewGuid().ToString("N"));
            try
            {
                Assert.True(logging.LoggingEnabled);
                Assert.False(logging.CanLogLevel(Level.Debug));
                RtdLogging.LogMessage(logging, Level.Info, "Client Type: {0}", "Full");
                RtdLogging.LogMessage(logging, Level.Debug, "not written");
                RtdLogging.LogError(logging, new InvalidOperationException("boom"));
                RtdLogging.LogMessage(null, "no logger, nothing happens");
                // Closing before reading makes sure everything written is in the file.
                logging.Close();

                string[] files = Directory.GetFiles(logging.LogDirectoryPath, "ApplicationLog_*.txt");
                string text = File.ReadAllText(Assert.Single(files));
                Assert.Contains("[INFO] Client Type: Full", text);
                Assert.Contains("InvalidOperationException: boom", text);
                Assert.DoesNotContain("not written", text);
            }
            finally
            {
                // Deleting the whole folder removes the log even when an assert failed.
                Directory.Delete(logging.LogDirectoryPath, true);
            }
        }
    }
}
