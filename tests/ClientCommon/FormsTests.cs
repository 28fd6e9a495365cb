/*
 * Tests for the client dialogs and the collapsible panel, run on a real message loop. Each dialog
 * test subscribes to Shown, types into controls found by name and clicks buttons. It then checks
 * what ShowDialog returned and what reached a recording proxy helper or the saved preferences. The
 * message box tests first point the preferences at a fresh folder, because the suppressed-message
 * list lives in the shared static preferences instance. The panel test reaches the protected
 * OnClick through reflection.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Sollavo.TalvelixApiCommon.Exceptions;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.Controls;
using Sollavo.TalvelixClientCommon.DataModel;
using Sollavo.TalvelixClientCommon.Forms;
using Xunit;

namespace SollavoTalvelix.Tests.ClientCommon
{
    /// <summary>
    /// Dialogs are driven from their Shown event: fields are filled and buttons clicked there,
    /// so ShowDialog returns without anybody at the screen (run under Xvfb).
    /// </summary>
    [Collection("ClientCommon")]
    public class FormsTests
    {
        /// <summary>
        /// Records the credentials it receives as one pipe-joined string, so a test can compare all
        /// three values in a single assert. When Refusal is set, it throws that exception and
        /// leaves Call untouched, so a null Call shows that nothing was accepted.
        /// </summary>
        class RecordingHelper : IProxyHelper
        {
            public string Call;
            public Exception Refusal;

            public bool updateCredentials(string username, string password, bool rememberMe)
            {
                if (Refusal != null) throw Refusal;
                Call = username + "|" + password + "|" + rememberMe;
                return true;
            }

            /// <summary>
            /// Returns the emulated name behind a fixed prefix and records nothing.
            /// </summary>
            public string emulateUserAccount(string authenticatedUsername, string emulatedUsername, bool refresh)
            {
                return "emulated:" + emulatedUsername;
            }
        }

        /// <summary>
        /// Searches all descendants, not only direct children, and takes the first match. An
        /// unknown name gives an empty array and so an IndexOutOfRangeException; a control of
        /// another type gives an InvalidCastException.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control
        {
            return (T)parent.Controls.Find(name, true)[0];
        }

        static void Click(Control parent, string name)
        {
            // PerformClick raises the button's Click, so the dialog's own click handling runs as
            // it would for a real press.
            Find<Button>(parent, name).PerformClick();
        }

        [Fact]
        public void Credentials_hands_over_what_was_typed()
        {
            var helper = new RecordingHelper();
            using (var dialog = new Credentials(helper, false, false))
            {
                dialog.Shown += (s, e) =>
                {
                    // The spaces around the name check trimming: the helper must receive "alice",
                    // not " alice ".
                    Find<TextBox>(dialog, "txtUserName").Text = " alice ";
                    Find<TextBox>(dialog, "txtPassword").Text = "secret";
                    Find<CheckBox>(dialog, "chkRememberMe").Checked = true;
                    Click(dialog, "btnOK");
                };
                // ShowDialog blocks until the OK click inside the Shown handler closes the dialog.
                Assert.Equal(DialogResult.OK, dialog.ShowDialog());
            }
            Assert.Equal("alice|secret|True", helper.Call);
        }

        [Fact]
        public void Credentials_refuses_an_empty_user_name_and_shows_a_refusal()
        {
            var helper = new RecordingHelper();
            string emptyNameError = null, refusalError = null;
            using (var dialog = new Credentials(helper, false, false))
            {
                dialog.Shown += (s, e) =>
                {
                    Find<TextBox>(dialog, "txtPassword").Text = "secret";
                    // With the user name still empty, OK must leave the dialog open and show the
                    // empty-name message, so the same handler can go on to a second attempt.
                    Click(dialog, "btnOK");
                    emptyNameError = Find<Label>(dialog, "lblError").Text;

                    // From here the helper throws, so the second OK reaches updateCredentials but
                    // records nothing, and the exception's message must appear in lblError.
                    helper.Refusal = new AuthenticationException("Invalid user name or password");
                    Find<TextBox>(dialog, "txtUserName").Text = "bob";
                    Click(dialog, "btnOK");
                    refusalError = Find<Label>(dialog, "lblError").Text;
                    // ShowDialog returning Cancel also proves that neither OK press closed the
                    // dialog.
                    Click(dialog, "btnCancel");
                };
                Assert.Equal(DialogResult.Cancel, dialog.ShowDialog());
            }
            Assert.Null(helper.Call);
            Assert.Equal("Please enter your user name.", emptyNameError);
            Assert.Equal("Invalid user name or password", refusalError);
        }

        [Fact]
        public void SuppressableMessageBox_remembers_dont_show_again()
        {
            // A fresh preferences folder means no earlier suppression decides the outcome, and the
            // file saved here belongs to this test alone.
            PreferencesTests.UseNewPreferencesFolder();
            // The last argument is 0 here; the timing-out test below passes 200 and gets Cancel
            // without any click.
            using (var box = new SuppressableMessageBox("Download?", "Toolkit", MessageHelper.SuppressableMessages.UpgradeAvailable,
                SuppressableMessageBoxButtons.YesNo, 0))
            {
                Rectangle[] shown = null;
                box.Shown += (s, e) =>
                {
                    // Each control's client area is mapped to screen coordinates and back into the
                    // box's client coordinates, so nested containers do not skew the comparison.
                    // The order message, checkbox, Yes, No is what the indexes below rely on.
                    shown = new[] { "lblMessage", "chkDontShowAgain", "btnYes", "btnNo" }.Select(name =>
                        box.RectangleToClient(Find<Control>(box, name).RectangleToScreen(Find<Control>(box, name).ClientRectangle))).ToArray();
                    Find<CheckBox>(box, "chkDontShowAgain").Checked = true;
                    Click(box, "btnNo");
                };
                Assert.Equal(DialogResult.No, box.ShowDialog());
                Assert.All(shown, bounds => Assert.True(box.ClientRectangle.Contains(bounds)));        // all in view, none over another
                // Message above checkbox, checkbox above Yes, and Yes left of No. For example, a
                // message ending at y=60 needs the checkbox to start at 60 or lower.
                Assert.True(shown[0].Bottom <= shown[1].Top && shown[1].Bottom <= shown[2].Top && shown[2].Right <= shown[3].Left);
            }

            Preferences.initConfig(null);   // read back from the saved file
            var suppressed = Preferences.getInstance().SuppressedMessages;
            Assert.True(MessageHelper.IsMessageSuppressed(suppressed, MessageHelper.SuppressableMessages.UpgradeAvailable));
            // The stored result is the pressed button cast to int, here DialogResult.No, so a
            // later suppressed showing can answer without asking.
            Assert.Equal((int)DialogResult.No, MessageHelper.GetSuppressedResult(suppressed, MessageHelper.SuppressableMessages.UpgradeAvailable));
        }

        [Fact]
        public void SuppressableMessageBox_timing_out_stores_nothing()
        {
            PreferencesTests.UseNewPreferencesFolder();
            using (var box = new SuppressableMessageBox("Offline", "Toolkit", MessageHelper.SuppressableMessages.ExcelRtdDisconnected,
                SuppressableMessageBoxButtons.OK, 200))
            {
                box.Shown += (s, e) => Find<CheckBox>(box, "chkDontShowAgain").Checked = true;
                // Nobody clicks, so the box closes by itself and returns Cancel. The ticked
                // checkbox must not be saved, because no button confirmed it.
                Assert.Equal(DialogResult.Cancel, box.ShowDialog());
            }
            // Read from the instance in memory; the fresh folder guarantees the list started
            // empty.
            Assert.Empty(Preferences.getInstance().SuppressedMessages);
        }

        [Fact]
        public void CollapsiblePanel_collapses_to_its_header_and_expands_back()
        {
            // IsCollapsible is set so the toggle works; the last steps show that clearing it
            // forces the panel open again.
            using (var panel = new CollapsiblePanel { IsCollapsible = true })
            {
                int clicks = 0;
                panel.ShowHideButtonClicked += (s, e) => clicks++;
                panel.Height = 200;
                PictureBox toggle = Find<PictureBox>(panel, "picTogglePanel");
                // PictureBox has no PerformClick, so the protected Control.OnClick is invoked by
                // reflection to raise Click.
                MethodInfo onClick = typeof(Control).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance);

                onClick.Invoke(toggle, new object[] { EventArgs.Empty });
                Assert.True(panel.IsCollapsed);
                // Collapsing leaves 16 pixels of header, and the 200 set earlier must be
                // remembered for expanding.
                Assert.Equal(16, panel.Height);

                onClick.Invoke(toggle, new object[] { EventArgs.Empty });
                Assert.False(panel.IsCollapsed);
                Assert.Equal(200, panel.Height);
                // The event fires once per toggle, in both directions.
                Assert.Equal(2, clicks);

                panel.IsCollapsed = true;
                panel.IsCollapsible = false;   // a panel that can't collapse is expanded
                // Height returns to the remembered 200 even though IsCollapsed was set to true
                // just before.
                Assert.Equal(200, panel.Height);
            }
        }
    }
}
