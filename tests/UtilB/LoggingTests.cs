/*
 * Tests the static LogHelper and SystemDebugLogger through in-memory sinks. ListLog records every
 * IBaseLog call it receives, and a TextWriterTraceListener on a StringWriter captures Debug
 * output. Each test removes its listener in finally, and the first test also resets the static
 * LogHelper.Log there. The class has its own collection because that static is shared.
 */
using System;
using System.Diagnostics;
using System.IO;
using NSpring.Logging;
using Sollavo.Util.Logging;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    /// <summary>An IBaseLog that keeps what it is given.</summary>
    class ListLog : IBaseLog
    {
        public readonly StringWriter Text = new StringWriter();
        public void open() { }
        public void close() { }
        public void log(string message, string category, LogLevel level) { Text.WriteLine(level + " " + category + " " + message); }
        public void log(string message, LogLevel level) { Text.WriteLine(level + " " + message); }
        public void log(Exception e) { Text.WriteLine(e.Message); }
    }

    [Collection("LogHelper")]
    public class LoggingTests
    {
        [Fact]
        public void LogHelperForwardsToItsLogAndDebugLogger()
        {
            var listener = new TextWriterTraceListener(new StringWriter());
            Debug.Listeners.Add(listener);
            var log = new ListLog();
            try
            {
                // This is logged while Log is still null, so it must not throw, and the message
                // reaches no log.
                LogHelper.log("before any log is set", LogLevel.INFO);
                LogHelper.Log = log;
                LogHelper.log("loaded", "import", LogLevel.WARNING);
                LogHelper.log(new InvalidDataException("bad row"));
                // debug goes to the Debug listeners instead of Log. It is written as the category,
                // a timestamp, [DEBUG] and the message.
                LogHelper.debug("tracing", "import");
            }
            finally
            {
                LogHelper.Log = null;
                Debug.Listeners.Remove(listener);
            }
            string logged = log.Text.ToString();
            Assert.Contains("WARNING import loaded", logged);
            Assert.Contains("bad row", logged);
            Assert.DoesNotContain("before any log is set", logged);
            Assert.Matches(@"(?m)^import: \d{4}-\d\d-\d\d [\d:.]+ \[DEBUG\] tracing\r?$", listener.Writer.ToString());
        }

        [Fact]
        public void SystemDebugLoggerBuffersUntilFlushedAndFillsTheCategory()
        {
            var writer = new StringWriter();
            // The default category is trimmed, so " trades " prints as "trades".
            var logger = new SystemDebugLogger(new TextWriterTraceListener(writer)) { DefaultCategory = " trades " };
            // The test treats the last Debug listener as the one the constructor just registered,
            // and keeps it so finally can remove it.
            var listener = Debug.Listeners[Debug.Listeners.Count - 1];
            try
            {
                logger.Level = Level.Info;
                logger.Open();
                logger.Log(Level.Info, "booked");
                logger.Log(Level.Warning, "late", "settlement");
                logger.Log(Level.Debug, "below the level");
                // While buffering is on, nothing reaches the writer until Close. Close flushes the
                // two messages at Info or above, and the Debug message is dropped by the level.
                Assert.Equal("", writer.ToString());
                logger.Close();
                Assert.Equal("trades: booked\nsettlement: late\n", writer.ToString().Replace("\r", ""));

                logger.IsBufferingEnabled = false;
                // With a blank default category and buffering off, the message is written at once
                // with no category prefix.
                logger.DefaultCategory = "  ";
                logger.Log(Level.Exception, "unbuffered");
                Assert.EndsWith("late\nunbuffered\n", writer.ToString().Replace("\r", ""));
            }
            finally
            {
                Debug.Listeners.Remove(listener);
            }
        }
    }
}
