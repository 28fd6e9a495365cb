/*
 * Drives the status bar's Email support through EmailForm with a Dialogs answer that first presses
 * send with no address, then fills in the address, mail server and message and sends. SmtpSink, a
 * minimal SMTP server on loopback port 25, records each conversation. The test then checks the
 * validation message that Dialogs kept and the one mail the sink took.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using SollavoTalvelix.Tests.ClientCommon;
using SollavoTalvelix.Tests.Rtd;
using Xunit;

namespace SollavoTalvelix.Tests.Pane
{
    [Collection("Rtd")]
    public class SupportEmailTests
    {
        /// <summary>
        /// The status bar's Email support opens EmailForm: its SupportEmail control refuses an
        /// empty sender address, then mails the message with the toolkit's status lines to the
        /// support address through the mail server (an SMTP sink on 127.0.0.1:25).
        /// </summary>
        [Fact]
        public void Email_support_refuses_an_empty_address_then_sends_the_status_to_support()
        {
            PreferencesTests.UseNewPreferencesFolder();
            // The sink is listening before the pane exists, so the mail sent from the dialog finds
            // it.
            using (var sink = new SmtpSink())
            using (var host = new PaneHost())
            using (var dialogs = new Dialogs((form, message) =>
            {
                // Returning null leaves any other form to Dialogs' default answer.
                if (form.Name != "EmailForm")
                    return null;
                // Find with true also searches nested controls; indexing [0] throws if the control
                // is absent.
                Button send = (Button)form.Controls.Find("btnSend", true)[0];
                // The warning box this click opens is a dialog too, so Dialogs handles it and
                // keeps its text in Messages.
                send.PerformClick();   // no address yet
                form.Controls.Find("txtEmailAddress", true)[0].Text = "analyst@example.com";
                form.Controls.Find("txtMailServer", true)[0].Text = "127.0.0.1";
                form.Controls.Find("txtMessage", true)[0].Text = "The pane is empty.";
                send.PerformClick();
                form.Close();   // already closed once the mail is sent
                // With an empty string neither of Dialogs' button lookups matches a button that
                // has text, so nothing more is pressed.
                return "";
            }))
            {
                host.StatusButton("Email support");

                Assert.Contains("Please enter a valid email address.", dialogs.Messages);
                // Single fails unless exactly one conversation was recorded; the conversation
                // holds the SMTP commands as well as the body, hence the RCPT TO check.
                string mail = sink.Mails.Single();
                Assert.Contains("RCPT TO: <support@localhost>", mail);
                Assert.Contains("The pane is empty.", mail);
                Assert.Contains("Excel Version: 16", mail);
                Assert.Contains("Toolkit Status: [OFFLINE]", mail);
            }
        }

        /// <summary>Takes mails over SMTP on 127.0.0.1:25 (the port Email sends to) and keeps
        /// each conversation.</summary>
        sealed class SmtpSink : IDisposable
        {
            readonly TcpListener m_listener = new TcpListener(IPAddress.Loopback, 25);
            /// <summary>
            /// Filled on the serve thread and read on the test thread, so both sides lock it.
            /// </summary>
            readonly List<string> m_mails = new List<string>();

            public SmtpSink()
            {
                m_listener.Start();
                // AcceptTcpClient needs a started listener, so Start comes before the thread;
                // being a background thread, it does not keep the process alive.
                new Thread(serve) { IsBackground = true }.Start();
            }

            public string[] Mails { get { lock (m_mails) return m_mails.ToArray(); } }

            /// <summary>
            /// Serves one client at a time; after Dispose stops the listener, AcceptTcpClient
            /// throws and the catch ends the thread.
            /// </summary>
            void serve()
            {
                try
                {
                    while (true)
                        using (TcpClient client = m_listener.AcceptTcpClient())
                        using (var reader = new StreamReader(client.GetStream(), Encoding.ASCII))
                        using (var writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" })
                        {
                            var mail = new StringBuilder();
                            writer.WriteLine("220 sink");
                            // True between DATA and the lone dot line, where lines are body and
                            // get no reply; otherwise each command gets one reply line: EHLO, MAIL
                            // FROM and RCPT TO get 250 ok, DATA gets 354, the dot 250 queued and
                            // QUIT 221.
                            bool data = false;
                            for (string line; (line = reader.ReadLine()) != null; )
                            {
                                mail.AppendLine(line);
                                if (data)
                                {
                                    if (line == ".") { data = false; writer.WriteLine("250 queued"); }
                                }
                                else if (line.StartsWith("DATA")) { data = true; writer.WriteLine("354 go on"); }
                                else if (line.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
                                else writer.WriteLine("250 ok");
                            }
                            // The conversation is kept after QUIT or when the client closes
                            // without sending it.
                            lock (m_mails) m_mails.Add(mail.ToString());
                        }
                }
                catch (Exception) { }
            }

            public void Dispose()
            {
                m_listener.Stop();
            }
        }
    }
}
