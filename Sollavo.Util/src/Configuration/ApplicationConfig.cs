namespace Sollavo.Util.Configuration
{
    /// <summary>This class defines the configuration information for 
    /// the Application.
    /// </summary>
    [System.Serializable]
    public class ApplicationConfig
    {
        /// <summary>Default list of permissions for the desktop app.
        /// </summary>
        private System.Collections.Generic.List<string> m_defaultPermissionList;

        /// <summary>App abbreviation
        /// </summary>
        private string m_abbreviation;

        /// <summary>
        /// Gets or sets  - Default list of permissions for the desktop app.
        /// </summary>
        [System.Xml.Serialization.XmlElement("DefaultPermissions")]
        public System.Collections.Generic.List<string> DefaultPermissionList
        {
            // XmlElement on a list flattens it, so each DefaultPermissions element becomes one
            // item with no wrapping element.
            get { return m_defaultPermissionList; }
            set { m_defaultPermissionList = value; }
        }

        /// <summary>
        /// Gets or sets the application abbreviation
        /// </summary>
        [System.Xml.Serialization.XmlElement("Abbreviation")]
        public string Abbreviation
        {
            get { return m_abbreviation; }
            set { m_abbreviation = value; }
        }
    }
}
