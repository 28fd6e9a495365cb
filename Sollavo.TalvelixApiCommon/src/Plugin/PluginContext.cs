/*
 * Carries a user name and password for a plugin; only the constructor can set them.
 */
namespace Sollavo.TalvelixApiCommon.Plugin
{
    public class PluginContext
    {
        public string Username { get; private set; }
        public string Password { get; private set; }

        public PluginContext(string userName, string password)
        {
            Username = userName;
            Password = password;
        }
    }
}
