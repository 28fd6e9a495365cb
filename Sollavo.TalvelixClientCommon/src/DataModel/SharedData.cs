using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using System.Diagnostics;
using Sollavo.Util.Serialization;

namespace Sollavo.TalvelixClientCommon.DataModel
{
    /// <summary>
    /// Login, permission and user state for one Excel process. Most setters write the whole object
    /// to the temp XML file as soon as a value actually changes. Assigning the current value again
    /// triggers no write.
    /// </summary>
    [Serializable]
    public class SharedData
    {
        private const string CATEGORY_INTERNAL = "Internal";

        static SharedData()
        {
        }
        
        //Instance variables
        private bool m_isLoggedIn = false;
        private bool m_isConnected = false;
        private bool m_isEmulated = false;
        private bool m_hasClientDataVisibility = false;
        private bool m_pendingQueries = false;
        private string m_userName = string.Empty;
        private string m_userEmail = string.Empty;
        private string m_clientType = string.Empty;
        private static string m_storagePath = null;
        private SplashScreenDefinition m_splashScreenDefinition = null;

        //Allocate a Dictionary to hold the Permissions for this user.
        //This allows easy checking for permissions in the ribbon bar.
        private Dictionary<string, bool> m_permissions = new Dictionary<string, bool>();


        #region Public properties
        public SharedData()
        {
        }

        public SplashScreenDefinition SplashScreenDefinition
        {
            set
            {
                // This is a reference comparison, so assigning the same instance again does not
                // rewrite the file.
                if (this.m_splashScreenDefinition != value)
                { 
                    this.m_splashScreenDefinition = value;
                    this.SerializeToXml();
                }

            }
            get
            {
                return this.m_splashScreenDefinition;
            }
        }

        /// <summary>
        /// Set/Get the IsLoggedIn value. If this value is changing then
        /// the permissions list will be wiped out.
        /// </summary>
        public bool IsLoggedIn
        {
            get { return this.m_isLoggedIn; }
            set 
            {
                // The clear has to run before UpdateValue. ClearAllValues does not save, so the
                // emptied fields reach the file only through the write that the flag change
                // triggers. Setting the current value again clears nothing.
                if (value != this.m_isLoggedIn)
                {
                    this.ClearAllValues();
                }

                this.UpdateValue(ref this.m_isLoggedIn, value);                
             } 
        }

        public bool IsConnected
        {
            get { return this.m_isConnected; }
            set { this.UpdateValue(ref this.m_isConnected, value); }
        }

        public bool IsEmulated
        {
            get { return this.m_isEmulated; }
            set { this.UpdateValue(ref this.m_isEmulated, value); }
        }

        public bool HasClientDataVisibility
        {
            get { return m_hasClientDataVisibility; }

            set { this.UpdateValue(ref this.m_hasClientDataVisibility, value); }
        }

        /// <summary>
        /// Derived from the permissions map, so it is kept out of the XML rather than stored twice.
        /// </summary>
        [XmlIgnore()]
        public bool IsInternalUser
        {
            get 
            { 
                return this.hasPermission(CATEGORY_INTERNAL); 
            }            
        }

        /// <summary>
        /// The list of permissions that this user has in order to use specific APIs
        /// </summary>
        public List<string> Permissions
        {
            // Only keys mapped to true are returned, so a permission stored as false disappears
            // after a save and reload.
            get 
            {
                // NOTE! This has to be a list to support XML serialization.
                List<string> retVal = new List<string>();

                //Collect all true values
                foreach (string key in m_permissions.Keys)
                {
                    if (m_permissions[key] == true)
                    {
                        retVal.Add(key);
                    }
                }
                return retVal;
            }

            set
            {
                //We will have the incoming permissions as a string list, the test harness
                //will always return a full set.  Going forward we rely on an Exception from the API
                //to tell us that we don't have certain permissions.  We would also assume that an empty
                //collection tells us that we have no permissions.
                this.m_permissions = new Dictionary<string, bool>();

                // The map is replaced, not merged. A null list throws here, and an empty one
                // leaves no permissions. Duplicate names collapse to one key.
                foreach (string item in value)
                {
                    this.setPermission(item, true);
                }
            }
        }

        /// <summary>
        /// Check if the user has a particular permission.
        /// </summary>
        /// <param name="permissionType"></param>
        /// <returns></returns>
        public bool hasPermission(string permissionType)
        {
            // Unknown keys count as not granted.
            bool retVal = false;

            //See if we can find a key, if we can get the bool value
            //for the corresponding key.
            if (m_permissions.ContainsKey(permissionType))
            {
                retVal = m_permissions[permissionType];
            }
            return retVal;
        }

        /// <summary>
        /// Set the value of a particular permission.
        /// </summary>
        /// <param name="permissionType"></param>
        /// <param name="value"></param>
        public void setPermission(string permissionType, bool value)
        {
            // Remove-then-add overwrites an existing key instead of throwing on a duplicate. This
            // does not save; the change reaches the file only with the next serialize.
            if (m_permissions.ContainsKey(permissionType))
            {
                m_permissions.Remove(permissionType);
            }

            m_permissions.Add(permissionType, value);
        }

        public bool PendingQueries
        {
            get
            {
                return m_pendingQueries;
            }
            set
            {
                UpdateValue(ref m_pendingQueries, value);
            }
        }

        public bool IsApiPermissionsOnly
        {
            get
            {
                // This counts entries, not granted ones. After setPermission("x", false) it
                // returns false even though nothing is granted.
                return this.m_permissions.Count == 0;
            }
        }

        public string UserName
        {
            get { return this.m_userName; }
            set
            {
                if (this.m_userName != value)
                {
                    this.m_userName = value;
                    this.SerializeToXml();
                }
            }
        }

        public string LoggedInUserEmail
        {
            get { return this.m_userEmail; }
            set
            {
                if (this.m_userEmail != value)
                {
                    this.m_userEmail = value;
                    this.SerializeToXml();
                }
            }
        }
        public string ClientType
        {
            get { return this.m_clientType; }
            set
            {
                if (this.m_clientType != value)
                {
                    this.m_clientType = value;
                    this.SerializeToXml();
                }
            }
        }

        /// <summary>
        /// Get/Set the storage path for the serialized data file. Once set the storage path
        /// can't be changed.
        /// </summary>
        public static string StoragePath
        {
            get { 
                // Computed once per process and cached in the static field. For example, process
                // 4242 gives "DXLAPI4242.tmp" in the user's temp folder.
                if (string.IsNullOrEmpty(m_storagePath))
                {
                    // each Excel document has its own process (and we don't have static client objects), so
                    // name the SharedData xml file using the process ID to make it unique to the current document.
                    m_storagePath = string.Format("DXLAPI{0}.tmp", Process.GetCurrentProcess().Id);
                    m_storagePath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), m_storagePath);
                }

                return m_storagePath;
            }
        }
        #endregion

        #region Public methods
        /// <summary>
        /// Load and create a SharedData object from an XML file.
        /// </summary>
        /// <returns></returns>
        public static SharedData DeserializeFromXml()
        {
            try
            {
                string filePath = StoragePath;
                // Returns null when the file is missing or cannot be read or parsed, so callers
                // must handle null rather than an exception.
                if (!string.IsNullOrEmpty(filePath) && System.IO.File.Exists(filePath))
                {
                    return ObjectXmlSerializationHelper<SharedData>.load(filePath, default(SerializedFormat));
                }
            }
            catch
            {
                // For now simply eat the exception, it most likely means that the file hasn't yet been created and saved to.
            }
            return null;
        }

        /// <summary>
        /// Serialize the data to XML if needed.
        /// </summary>
        /// <returns></returns>
        public bool SerializeToXml()
        {
            try
            {

                // A failure shows up only as the false return; nothing is thrown.
                ObjectXmlSerializationHelper<SharedData>.save(this, StoragePath, default(SerializedFormat));
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Delete the serialized data file.
        /// </summary>
        public static void DeleteFile()
        {
            try
            {
                // This uses the cached field rather than StoragePath, so nothing is deleted if the
                // path was never computed in this process.
                if (!string.IsNullOrEmpty(m_storagePath) && File.Exists(m_storagePath))
                {
                    File.Delete(m_storagePath);
                }
            }
            catch
            {
                // For now simply eat the exception.
            }
        }

        /// <summary>
        /// Provide method that will clean up temp files. 
        /// </summary>
        public static void HouseKeep()
        {
            try
            {
                string userTempPath = Path.GetTempPath();
                if (Directory.Exists(userTempPath))
                {
                    // The pattern matches the names StoragePath produces, so files left by other
                    // processes are swept too.
                    string[] tempFiles = Directory.GetFiles(userTempPath, "DXLAPI*.tmp");
                    foreach (string tempFile in tempFiles)
                    {
                        // Each file has its own try, so a locked or vanished file does not stop
                        // the rest of the sweep.
                        try
                        {
                            FileInfo tempFileInfo = new FileInfo(tempFile);
                            // if the temp file is older than 1 month delete it
                            if (tempFileInfo.CreationTime < DateTime.Now.AddMonths(-1))
                            {
                                File.Delete(tempFile);
                            }
                        }
                        catch
                        {
                            // eat it for now
                        }
                    }
                }
            }
            catch
            {
            }
        }
        #endregion

        #region Private methods
        /// <summary>
        /// Only a real change triggers a write, which stops repeated assignments from rewriting the
        /// file.
        /// </summary>
        private void UpdateValue(ref bool oldValue, bool newValue)
        {
            if (oldValue != newValue)
            { 
                oldValue = newValue;
                //Attempt to serialize any changes
                this.SerializeToXml();
            }
        }

        /// <summary>
        /// Resets user-specific state only. IsConnected, IsEmulated and IsLoggedIn itself are left
        /// as they are.
        /// </summary>
        private void ClearAllValues()
        {
            //And wipe out any old permissions
            this.m_permissions.Clear();

            m_hasClientDataVisibility = false;
            m_pendingQueries = false;
            m_userName = string.Empty;
            m_clientType = string.Empty;
            m_userEmail = string.Empty;
            m_splashScreenDefinition = null;
        }
        #endregion    
    }
}
