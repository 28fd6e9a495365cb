/*
 * Holds a username and password pair as two mutable strings, filled by the two-argument
 * constructor or by the properties.
 */
using System;

namespace Sollavo.Util.BaseTypes
{
    public class Credentials
    {
        /// <summary>
        /// Leaves both fields null until the properties are set.
        /// </summary>
        public Credentials() { }

        /// <summary>
        /// Constructor
        /// </summary>
        public Credentials(String username, String password)
        {
            m_username = username;
            m_password = password;
        }

        public string Username
        {
            get { return m_username; }
            set { m_username = value; }
        }

        public string Password
        {
            get { return m_password; }
            set { m_password = value; }
        }
        private string m_username;
        private string m_password;

    }
}
