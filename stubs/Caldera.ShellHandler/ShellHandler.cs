// Stand-in for Caldera.ShellHandler, the shell program's sign-in service used in integration
// mode (RtdLoginFactory, ILoginDetails, ChangedEventArgs, CalderaApplication): only the members
// the RTD server calls, written from its callers. The shell's sign-in is a file,
// %LOCALAPPDATA%/Caldera.ShellHandler/login.xml (a <LoginDetails> element with UserName,
// Password, Server ...); signing in or out of the shell is writing or deleting that file.
using System;
using System.IO;
using System.Xml.Serialization;

namespace Caldera.ShellHandler
{
    /// <summary>The application asking for the sign-in.</summary>
    public enum CalderaApplication
    {
        Excel
    }

    /// <summary>The shell's signed-in user.</summary>
    public interface ILoginDetails
    {
        string UserName { get; }
        string Password { get; }
        string AccountId { get; }
        string Server { get; }
        string Version { get; }
        string Proxy { get; }
        string ProxyDomain { get; }
        string ProxyUserName { get; }
        /// <summary>True when UserName has the form "user[emulated user]".</summary>
        bool? EmulatedSession { get; }
        bool? HttpCompressionEnabled { get; }
    }

    [XmlRoot("LoginDetails")]
    public class LoginDetails : ILoginDetails
    {
        public string UserName { get; set; }
        public string Password { get; set; }
        public string AccountId { get; set; }
        public string Server { get; set; }
        public string Version { get; set; }
        public string Proxy { get; set; }
        public string ProxyDomain { get; set; }
        public string ProxyUserName { get; set; }
        public bool? EmulatedSession { get; set; }
        public bool? HttpCompressionEnabled { get; set; }
    }

    public class ChangedEventArgs : EventArgs
    {
        public ChangedEventArgs(ILoginDetails loginDetails) { LoginDetails = loginDetails; }

        /// <summary>The new sign-in, or null when the shell signed out.</summary>
        public ILoginDetails LoginDetails { get; private set; }
    }

    /// <summary>Hands out the shell's sign-in and reports when it changes.</summary>
    public class RtdLoginFactory
    {
        static readonly string s_folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Caldera.ShellHandler");
        const string FILE_NAME = "login.xml";
        readonly FileSystemWatcher m_watcher;

        public RtdLoginFactory()
        {
            Directory.CreateDirectory(s_folder);
            m_watcher = new FileSystemWatcher(s_folder, FILE_NAME);
            FileSystemEventHandler changed = (s, e) => OnChanged(Read());
            m_watcher.Created += changed;
            m_watcher.Changed += changed;
            m_watcher.Deleted += changed;
            m_watcher.EnableRaisingEvents = true;
        }

        public event EventHandler<ChangedEventArgs> Changed;

        /// <summary>The sign-in last handed out by Login or a change, until ResetLoginState.</summary>
        public ILoginDetails LastKnownLoginDetails { get; private set; }

        /// <summary>The shell's current sign-in, or null when nobody is signed in.</summary>
        public ILoginDetails Login(CalderaApplication application, IntPtr parentWindow)
        {
            LastKnownLoginDetails = Read();
            return LastKnownLoginDetails;
        }

        public void ResetLoginState()
        {
            LastKnownLoginDetails = null;
        }

        void OnChanged(ILoginDetails details)
        {
            LastKnownLoginDetails = details;
            Changed?.Invoke(this, new ChangedEventArgs(details));
        }

        static ILoginDetails Read()
        {
            var path = Path.Combine(s_folder, FILE_NAME);
            if (!File.Exists(path)) return null;
            try
            {
                using (var reader = File.OpenText(path))
                    return (LoginDetails)new XmlSerializer(typeof(LoginDetails)).Deserialize(reader);
            }
            catch (Exception)
            {
                // Half-written or unreadable: treated as signed out.
                return null;
            }
        }
    }
}
