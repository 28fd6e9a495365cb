using System;
using System.Collections.Generic;

namespace Sollavo.TalvelixClientCommon.DataModel
{
    /// <summary>
    /// MessageHelper class for determining if a particular message should be suppressed.
    /// </summary>
    public static class MessageHelper
    {
        #region Public properties

        /// <summary>
        /// Login success message which will be suppressed
        /// </summary>
        public const string MSG_LOGIN_SUCCESS = "You have been successfully logged in.";

        /// <summary>
        /// Currently logged in message which will be suppressed
        /// </summary>
        public const string MSG_CURRENTLY_LOGGED_IN = "You are currently logged in.";

        /// <summary>
        /// Logout success message which will be suppressed
        /// </summary>
        public const string MSG_LOGOUT_SUCCESS = "You have been successfully logged out.";

        /// <summary>
        /// Not currently logged in message which will be suppressed
        /// </summary>
        public const string MSG_NOT_CURRENTLY_LOGGED_IN = "You are not currently logged in.";
        #endregion

        #region Public enums
        /// <summary>
        /// Enum of all the possible Suppressable mesages
        /// </summary>
        public enum SuppressableMessages : int
        {
            /// <summary>
            /// These numbers are what Message.ID holds in saved preferences. Renumbering an entry
            /// makes existing files refer to a different message.
            /// </summary>
            None = 0,
            LoginSuccess = 1,
            CurrentlyLoggedIn = 2,
            LogoutSuccess = 3,
            NewVersionModification = 4,  // Hidden option only available to modify non-public user's config file
            Offline = 5,
            Online = 6,
            UpgradeAvailable = 7,
            // The RTD server's names for the messages above; they share their numbers.
            ExcelRtdLoginSuccess = LoginSuccess,
            ExcelRtdLoggedIntoServer = CurrentlyLoggedIn,
            ExcelRtdLogoutSuccess = LogoutSuccess,
            ExcelRtdDisconnected = Offline,
            ExcelRtdConnected = Online,
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Determines if the message to be displayed should be suppressed, based
        /// on the list of suppressed messages passed in
        /// </summary>
        /// <param name="message">Specific SuppressableMessage to check</param>
        /// <returns>bool</returns>
        public static bool IsMessageSuppressed(List<Message> suppressedMessages, MessageHelper.SuppressableMessages message)
        {
            bool retVal = false;

            if (suppressedMessages != null)
            {
                // Matches on the enum's numeric value; for example, LogoutSuccess matches a
                // Message whose ID is 3. A null list means nothing is suppressed.
                retVal = suppressedMessages.FindAll(delegate (Message messageToFind) { return messageToFind.ID == Convert.ToInt32(message); }).Count > 0;
            }

            return retVal;
        }

        /// <summary>
        /// Returns the DialogResult of the message to be suppressed, based
        /// on the list of suppressed messages passed in
        /// </summary>
        /// <param name="message">Specific SuppressableMessage to check</param>
        /// <returns>int</returns>
        public static int GetSuppressedResult(List<Message> suppressedMessages, MessageHelper.SuppressableMessages message)
        {
            // Returns 0 when the list is null or has no match. When IDs are duplicated, the first
            // entry's result wins.
            int retVal = 0;

            if (suppressedMessages != null)
            {
                List<Message> suppressedMessage = suppressedMessages.FindAll(delegate (Message messageToFind) { return messageToFind.ID == Convert.ToInt32(message); });

                if (suppressedMessage.Count > 0)
                    retVal = suppressedMessage[0].DialogResult;
            }

            return retVal;
        }
        #endregion
    }
}
