using System;

namespace Sollavo.TalvelixClientCommon.Controls.SupportEmail
{
    /// <summary>
    /// Why the user writes to support; shown above the message and in the subject.
    /// </summary>
    public enum EmailReason
    {
        Error,
        Support
    }

    /// <summary>
    /// A problem to show the user; forceStandardMsgBox asks for a plain message box rather than
    /// another email form.
    /// </summary>
    public delegate void RaiseErrorEventHandler(Exception ex, bool forceStandardMsgBox);

    public delegate void LogErrorEventHandler(Exception ex);

    public delegate void MailServerTextChangedEventHandler(string mailServer);

    public delegate void EmailAddressChangedEventHandler(string emailAddress);
}
