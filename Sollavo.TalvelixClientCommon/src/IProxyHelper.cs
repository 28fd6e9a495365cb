namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// What the login dialog (Forms.Credentials) asks of the API helper that shows it.
    /// </summary>
    public interface IProxyHelper
    {
        /// <summary>
        /// Checks the user name and password with the server and keeps them (in the registry
        /// too when rememberMe is set). Throws, or returns false, when they are refused.
        /// </summary>
        bool updateCredentials(string username, string password, bool rememberMe);

        /// <summary>
        /// Lets an authenticated user work as another user; returns the credential to log in
        /// with in that user's place.
        /// </summary>
        string emulateUserAccount(string authenticatedUsername, string emulatedUsername, bool refresh);
    }
}
