using System;

namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// Facts about the installed client, taken from this assembly, which the add-in, the RTD
    /// server and the installer all load from the install folder.
    /// </summary>
    public static class ClientInfo
    {
        public static Version Version
        {
            get { return typeof(ClientInfo).Assembly.GetName().Version; }
        }

        /// <summary>
        /// The app config file shared by the add-in and the RTD server: this assembly's
        /// ".config" file in the install folder (the code base, not a shadow copy).
        /// </summary>
        public static string ConfigName
        {
            get { return new Uri(typeof(ClientInfo).Assembly.CodeBase).LocalPath + ".config"; }
        }
    }
}
