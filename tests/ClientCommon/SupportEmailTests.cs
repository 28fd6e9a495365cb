/*
 * Clicks Send twice on the support email control: first with a malformed address, then with a
 * valid one but no mail server in fresh preferences. Each refusal must arrive through RaiseError
 * with forceStandardMsgBox true, and MailSent must never fire.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Sollavo.TalvelixClientCommon.Controls.SupportEmail;
using Xunit;

namespace SollavoTalvelix.Tests.ClientCommon
{
    [Collection("ClientCommon")]
    public class SupportEmailTests
    {
        [Fact]
        public void Send_refuses_a_bad_address_and_a_missing_mail_server_with_a_plain_message_box()
        {
            // Fresh preferences leave no mail server configured, which is what the second click
            // runs into.
            PreferencesTests.UseNewPreferencesFolder();
            using (var control = new SupportEmail { SupportEmailAddress = "support@example.com" })
            {
                var errors = new List<string>();
                bool sent = false;
                // Each error is recorded as the flag followed by the message, so the expected
                // strings start with True.
                control.RaiseError += (ex, forceStandardMsgBox) => errors.Add(forceStandardMsgBox + " " + ex.Message);
                control.MailSent += (s, e) => sent = true;
                var address = (TextBox)control.Controls.Find("txtEmailAddress", true)[0];
                var send = (Button)control.Controls.Find("btnSend", true)[0];

                address.Text = "not an address";
                send.PerformClick();
                address.Text = "user@example.com";
                send.PerformClick();

                Assert.Equal(new[] { "True Please enter a valid email address.", "True Please enter the mail server to send the email through." }, errors);
                Assert.False(sent);
            }
        }
    }
}
