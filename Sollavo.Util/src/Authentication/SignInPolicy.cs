using System;

namespace Sollavo.Util.Authentication
{
    /// <summary>
    /// Stores information about the sign-in attempt policy, for work out whether someone should be permitted to log-in
    /// </summary>
    public class SignInPolicy
    {
        /// <summary>
        /// The constructor assigns nothing, so all three limits start at zero until set; no
        /// property rejects zero or negative values.
        /// </summary>
        private Int32 m_invalidSignInThreshold;     // maximum number of permitted invalid sign-in attempts before an account becomes locked-out
        private Int32 m_lockOutDuration;            // the time that an account will be locked-out for (in minutes) must physically wait out the time before trying again
        private Int32 m_lockOutResetDuration;       // the time that an account can be locked-out for (in minutes) and not physically wait out the time - must wait a specified duration before resetting and attempting to log-in. A Zero Value means a manual process is required
        /// <summary>
        /// These are constants, so their text is compiled into every assembly that uses them;
        /// changing one means rebuilding those callers.
        /// </summary>
        public const String MSG_FAILED_TO_SIGN_IN = "You have supplied incorrect details. Please try again.";
        public const String MSG_ACCOUNT_LOCKED = "You have failed to sign in because your account has been locked.";
        public const string MSG_FAILED_SIGN_IN_IP_RESTRICTED = "You are not entitled to access this site from your current location.";
        public const string MSG_FAILED_SIGN_IN_PASSWORD_NOT_CHANGED = "Your new password is the same as your old password.";


        /// <summary>
        /// Constructor, creates an instance of SignInPolicy
        /// </summary>
        public SignInPolicy()
        {
        }


        // public properties

        public Int32 InvalidSignInThreshold
        {
            get
            {
                return m_invalidSignInThreshold;
            }

            set
            {
                m_invalidSignInThreshold = value;
            }
        }

        public Int32 LockOutDuration
        {
            get
            {
                return m_lockOutDuration;
            }

            set
            {
                m_lockOutDuration = value;
            }
        }

        /// <summary>
        /// Minutes; a zero value means the account needs a manual reset rather than a timed one.
        /// </summary>
        public Int32 LockOutResetDuration
        {
            get
            {
                return m_lockOutResetDuration;
            }

            set
            {
                m_lockOutResetDuration = value;
            }
        }
    }
}
