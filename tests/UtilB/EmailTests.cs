/*
 * Sends mail through a local SMTP sink that records each connection's transcript. It then checks
 * the copy recipient, subject, the disclaimer appended to plain and HTML bodies, and the
 * attachment part. A missing attachment makes sending return false with no third message reaching
 * the sink. The test ends with address syntax checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Web.Mail;
using Sollavo.Util.Web;
using Xunit;

namespace SollavoTalvelix.Tests.UtilB
{
    /// <summary>
    /// Tests in one xUnit collection run one at a time, so tests sharing this collection never bind
    /// the port together.
    /// </summary>
    [Collection("SMTP port 25")]
    public class EmailTests
    {
        /// <summary>
        /// An SMTP sink on 127.0.0.1:25 (System.Web.Mail always dials port 25): answers every
        /// command and keeps each message's commands and data.
        /// </summary>
        class SmtpSink : IDisposable
        {
            /// <summary>
            /// Listens on loopback only.
            /// </summary>
            readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 25);
            /// <summary>
            /// One entry per connection, holding every command and data line the client sent.
            /// </summary>
            public readonly List<string> Messages = new List<string>();

            public SmtpSink()
            {
                // Another test (or process) may hold the port for a moment: wait for it.
                for (int attempt = 0; ; attempt++)
                {
                    try { m_listener.Start(); break; }
                    catch (SocketException) when (attempt < 100) { Thread.Sleep(200); }
                }
                // The accept loop runs on a background thread, so it cannot keep the process
                // alive. Stop in Dispose makes AcceptTcpClient throw, and the empty catch ends the
                // loop.
                new Thread(() =>
                {
                    try
                    {
                        while (true)
                        {
                            using (var client = m_listener.AcceptTcpClient())
                            {
                                // A read that times out throws out of converse, which ends the
                                // whole accept loop.
                                client.ReceiveTimeout = 10000;
                                Messages.Add(converse(client.GetStream()));
                            }
                        }
                    }
                    catch (Exception) { }
                }) { IsBackground = true }.Start();
            }

            static string converse(Stream stream)
            {
                var reader = new StreamReader(stream);
                var writer = new StreamWriter(stream) { AutoFlush = true, NewLine = "\r\n" };
                var text = new System.Text.StringBuilder();
                // The server greets first, as SMTP requires, before reading any command.
                writer.WriteLine("220 sink");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    text.AppendLine(line);
                    // Verbs compare case-insensitively.
                    string verb = line.Split(' ')[0].ToUpperInvariant();
                    if (verb == "QUIT") { writer.WriteLine("221 bye"); break; }
                    // Every command other than DATA and QUIT gets 250.
                    if (verb != "DATA") { writer.WriteLine("250 ok"); continue; }
                    writer.WriteLine("354 go on");
                    while ((line = reader.ReadLine()) != null && line != ".") text.AppendLine(line);
                    writer.WriteLine("250 queued");
                }
                return text.ToString();
            }

            public void Dispose() { m_listener.Stop(); }
        }

        [Fact]
        public void SendsPlainAndHtmlMailWithDisclaimerAndAttachment()
        {
            string attachment = Path.GetTempFileName();
            File.WriteAllText(attachment, "prices");
            try
            {
                using (var sink = new SmtpSink())
                {
                    // The third argument is a copy recipient and must show up as its own RCPT TO.
                    Assert.True(Email.sendEmail("ops@example.com", "desk@example.com", "cc@example.com", null, "Daily run", "All loaded.", "127.0.0.1"));
                    Assert.True(Email.sendEmail("ops@example.com", "desk@example.com", null, null, "Report", "<b>done</b>", "127.0.0.1",
                        MailFormat.Html, true, new ArrayList { attachment }));
                    // With the attachment file missing, sendEmail returns false. The count check
                    // below shows nothing was delivered.
                    Assert.False(Email.sendEmail("ops@example.com", "desk@example.com", null, null, "Report", "x", "127.0.0.1",
                        MailFormat.Text, false, new ArrayList { attachment + ".missing" }));
                    // Transcripts are added on the sink's thread, so the test polls for up to five
                    // seconds (100 × 50 ms).
                    for (int i = 0; i < 100 && sink.Messages.Count < 2; i++) Thread.Sleep(50);

                    Assert.Equal(2, sink.Messages.Count);
                    string plain = sink.Messages[0], html = sink.Messages[1];
                    Assert.Matches("RCPT TO: ?<cc@example.com>", plain);
                    Assert.Contains("Subject: Daily run", plain);
                    // The plain body is followed by three line breaks and the disclaimer. The HTML
                    // body gets three <br> tags instead.
                    Assert.Matches(@"All loaded\.(\r?\n){3}This message is confidential", plain);
                    Assert.Contains("<b>done</b><br><br><br>This message is confidential", html);
                    // The attachment is sent as a part carrying its file name, with its contents
                    // encoded in the message.
                    Assert.Contains("filename=\"" + Path.GetFileName(attachment) + "\"", html);
                    Assert.Contains("cHJpY2Vz", html);
                }
            }
            finally
            {
                File.Delete(attachment);
            }
            // Syntax checks accept a dotted local part and a bracketed IP domain. They reject a
            // six-letter top-level domain and an address without an at sign.
            Assert.True(Email.isEmailSyntaxValid("first.last@mail.example.com"));
            Assert.True(Email.isEmailSyntaxValid("ops@[10.0.0.1]"));
            Assert.False(Email.isEmailSyntaxValid("ops@example.museum"));
            Assert.False(Email.isEmailSyntaxValid("no-at-sign.example.com"));
        }
    }
}
