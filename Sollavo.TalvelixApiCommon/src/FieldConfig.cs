/*
 * Loads the field configuration (method, data, property, group, modifier, filter and identifier
 * definitions) and keeps it as one static instance read through getInstance. There are three ways
 * to load it. initConfig reads an XML file through the base Config load. initConfigFromWeb
 * downloads the XML and caches it base64-encoded as field_config.bin under the user's Personal
 * folder. initConfigFromLocal reads that cache back. Each path runs addAutoProperties on the
 * parsed object and then assigns Instance, whose setter runs performPostSerialisationProcessing to
 * wire Parent links and drop method definitions that have no data definitions. While XML is read,
 * the MethodDefinitionsForXml setter hands each data definition the config-wide lists, so those
 * lists must already be set by then.
 */
namespace Sollavo.TalvelixApiCommon
{
    using Sollavo.TalvelixApiCommon.DataModel;
    using Sollavo.Util.Configuration;
    using Sollavo.Util.Properties;
    using Sollavo.Util.Serialization;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.IO;
    using System.Net;
    using System.Security.Permissions;
    using System.Xml.Serialization;

    /// <summary>
    /// Declares the element types the XmlSerializer must know when reading or writing this root.
    /// </summary>
    [XmlInclude(typeof(ApiProperty)), XmlInclude(typeof(ApiDataDefinition)), XmlInclude(typeof(ApiMethodDefinition)), XmlInclude(typeof(PropertyDefinition)), XmlInclude(typeof(PropertyGroup)), XmlInclude(typeof(PropertyModifier)), XmlInclude(typeof(PropertyFilter))]
    [XmlRoot("FieldConfig")]
    public class FieldConfig : Config, IElement
    {
        private ApiMethodDefinitionSet m_methodDefinitions;
        private PropertyGroupList m_propertyGroups;
        private PropertyModifierList m_propertyModifiers;
        private PropertyFilterList m_propertyFilters;
        private PropertyDefinitionList<PropertyDefinition> m_propertyDefinitions;
        private string m_applicationDir;
        private Version m_version;
        private string m_product;

        /// <summary>
        /// Holds the base64 text written by saveConfig and read back by getConfigXmlFromLocalFile.
        /// </summary>
        private const string BINARY_FILENAME = "field_config.bin";

        /// <summary>
        /// Shared by all the static entry points; it is null until one of the init methods has run.
        /// </summary>
        private static FieldConfig s_instance;
        private const string GENERAL_GROUP = "General";

        public FieldConfig()
        {
            this.m_methodDefinitions = new ApiMethodDefinitionSet();
        }

        /// <summary>
        /// Every non-null assignment runs performPostSerialisationProcessing, so each load path
        /// gets its Parent links; assigning null skips it.
        /// </summary>
        private static FieldConfig Instance
        {
            get
            {
                return s_instance;
            }
            set
            {
                s_instance = value;
                if (s_instance != null)
                {
                    s_instance.performPostSerialisationProcessing();
                }
            }
        }

        /// <summary>
        /// Uses the fixed file name "field_config.xml" with merge format enabled, and records
        /// dirName for later loads.
        /// </summary>
        public FieldConfig(string dirName) : base(dirName, "field_config.xml", true, true)
        {
            this.m_methodDefinitions = new ApiMethodDefinitionSet();
            this.m_applicationDir = dirName;
        }

        private FieldConfig(string dirName, string fileName, bool isMergeFileFormat = false) : base(dirName, fileName, isMergeFileFormat, true)
        {
            this.m_methodDefinitions = new ApiMethodDefinitionSet();
            this.m_applicationDir = dirName;
        }

        /// <summary>
        /// The first assignment is a placeholder that carries the directory and file name for
        /// load(); it is then replaced by the loaded object, or by null if load() returns something
        /// that is not a FieldConfig.
        /// </summary>
        public static void initConfig(string dirName)
        {
            Instance = new FieldConfig(dirName);
            Instance = Instance.load() as FieldConfig;
            if (Instance != null)
            {
                Instance.ApplicationDir = dirName;
            }
        }

        public static void initConfig(string dirName, string fileName, bool isMergeFileFormat = false)
        {
            Instance = new FieldConfig(dirName, fileName, isMergeFileFormat);
            Instance = Instance.load() as FieldConfig;
            if (Instance != null)
            {
                Instance.ApplicationDir = dirName;
            }
        }

        public static void initConfigFromLocal(string productDisplayName)
        {
            // The cache lives in a folder named after productDisplayName inside the user's
            // Personal folder, the same place saveConfig writes to.
            string appDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), productDisplayName);
            string fieldConfigBinPath = Path.Combine(appDir, BINARY_FILENAME);
            // This placeholder is replaced once the cached config has been parsed.
            Instance = new FieldConfig(appDir);
            // Opening the cache file is not guarded, so a missing field_config.bin throws out of
            // this method. addAutoProperties runs before the assignment to Instance so that
            // post-processing also sets Parent on the auto-added properties.
            var config = Sollavo.Util.Serialization.ObjectXmlSerializationHelper<FieldConfig>.loadFromString(getConfigXmlFromLocalFile(fieldConfigBinPath));
            if (config != null)
            {
                config.addAutoProperties();
            }
            Instance = config;
        }

        // Overloaded function for setting up proxy
        public static bool initConfigFromWeb(string apiUrl, string productDisplayName, bool enableHttpCompression, IWebProxy proxy, CookieContainer cookieContainer)
        {
            return initConfigFromWeb(apiUrl, productDisplayName, enableHttpCompression, false, proxy, cookieContainer);
        }

        #region added for lan override

        public static bool initConfigFromWeb(string apiUrl, string productDisplayName, bool enableHttpCompression, bool enableLanOverride, IWebProxy proxy, CookieContainer cookieContainer)
        {
            // The fixed path is appended to apiUrl as-is, so an apiUrl ending in a slash produces
            // a doubled slash.
            string fieldConfigURL = apiUrl + "/TalvelixApi/field_config.aspx";
            // Download errors are not caught here or in the helper, so they reach the caller
            // before Instance is changed.
            string xml = getConfigXmlFromUrl(fieldConfigURL, enableHttpCompression, enableLanOverride, proxy, cookieContainer);
            var config = ObjectXmlSerializationHelper<FieldConfig>.loadFromString(xml);
            if (config != null)
            {
                config.addAutoProperties();
            }
            Instance = config;
            // The result is true whenever the download and parse finish without throwing; the
            // outcome of the cache write does not change it.
            var result = true;
            // Caches the downloaded XML text, not a re-serialized copy of the instance; saveConfig
            // writes nothing if the parse left Instance null.
            saveConfig(xml, productDisplayName);
            return result;
        }

        #endregion added for lan override

        /// <summary>
        /// Creates the folder if needed and overwrites any earlier cache with the base64-encoded
        /// XML. It returns true only when the write completes; every exception is swallowed and
        /// gives false, and a null Instance gives false without writing a file.
        /// </summary>
        public static bool saveConfig(string xml, string productDisplayName)
        {
            var ret = false;
            string appDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), productDisplayName);
            if (!Directory.Exists(appDir))
            {
                Directory.CreateDirectory(appDir);
            }
            string fieldConfigBinPath = Path.Combine(appDir, BINARY_FILENAME);
            if (Instance != null)
            {
                try
                {
                    using (var writer = new StreamWriter(fieldConfigBinPath))
                    {
                        try
                        {
                            xml = ObjectXmlSerializationHelper<FieldConfig>.ToBase64(xml);
                            writer.Write(xml);
                            ret = true;
                        }
                        catch
                        {
                        }
                        finally
                        {
                            writer.Close();
                        }
                    }
                }
                catch
                {
                }
            }
            return ret;
        }

        /// <summary>
        /// With checkReload, the base checkInstance may return a different object, and reassigning
        /// Instance then reruns post-processing on it. Only the path with checkReload false throws
        /// here when no config has been initialised.
        /// </summary>
        public static FieldConfig getInstance(bool checkReload = true)
        {
            if (checkReload)
            {
                FieldConfig newInstance = checkInstance(Instance) as FieldConfig;
                if (newInstance != Instance)
                {
                    Instance = newInstance;
                }
            }
            else
            {
                if (Instance == null)
                {
                    throw new System.Exception("You must call initConfig before accessing any of its members");
                }
            }

            return Instance;
        }

        /// <summary>
        /// For each data definition with AutoAddProperties set, this adds one ApiProperty per pair
        /// of a listed group name and a property definition in that group. Group names are compared
        /// case-sensitively. The break stops at the first match within one definition's groups, but
        /// a definition in several of the data definition's groups is added once per group. For
        /// example, data groups ["A","B"] and definition groups ["B","A"] add two properties, one
        /// for A and one for B. PropertyDefinitions must be set, and PropertyGroups must be set
        /// when any match occurs.
        /// </summary>
        private void addAutoProperties()
        {
            foreach (ApiMethodDefinition apiMethod in MethodDefinitions.Values)
            {
                foreach (ApiDataDefinition apiData in apiMethod.DataDefinitions)
                {
                    if (apiData.AutoAddProperties && apiData.GroupNames != null)
                    {
                        foreach (string dataDefGroupName in apiData.GroupNames)
                        {
                            foreach (PropertyDefinition pd in PropertyDefinitions.Definitions)
                            {
                                if (pd.GroupNames != null)
                                {
                                    foreach (string propertyGroupName in pd.GroupNames)
                                    {
                                        if (dataDefGroupName.Equals(propertyGroupName))
                                        {
                                            ApiProperty prop = new ApiProperty();
                                            prop.Name = pd.Name;
                                            prop.PropertyDefinition = pd;
                                            prop.GroupNames = new string[] { dataDefGroupName };
                                            prop.Groups = new PropertyGroupList();
                                            PropertyGroup group = PropertyGroups.Find(dataDefGroupName);
                                            if (group != null)
                                            {
                                                // A named group is cloned so each property gets its
                                                // own copy, while the fallback default group is
                                                // added as the shared instance.
                                                prop.Groups.Add(group.Clone());
                                            }
                                            else
                                            {
                                                prop.Groups.Add(PropertyGroups.DefaultGroup);
                                            }
                                            apiData.Properties.Add(prop);
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The base load returns a new object, so the directory and merge flag are copied onto it
        /// from this placeholder; ApplicationDir is not part of the XML. Auto properties are then
        /// added to the new object.
        /// </summary>
        public override Config load()
        {
            var config = base.load() as FieldConfig;
            if (config != null)
            {
                config.ApplicationDir = ApplicationDir;
                config.IsMergeFileFormat = IsMergeFileFormat;

                config.addAutoProperties();
            }

            return config;
        }

        /// <summary>
        /// A method counts as valid when its data definition set can be found by name.
        /// </summary>
        public bool isValidMethod(string methodName)
        {
            var retVal = false;

            // look up the method name
            if (m_methodDefinitions.findDataDefinitionSet(methodName) != null)
            {
                retVal = true;
            }

            return retVal;
        }

        /// <summary>
        /// The default group always comes first, as a clone. Each named group is then added as a
        /// clone if PropertyGroups has it; names with no match are skipped. PropertyGroups must
        /// already be set when this runs.
        /// </summary>
        private PropertyGroupList getDataDefPropertyGroups(ApiDataDefinition dataDef)
        {
            var propGroups = new PropertyGroupList();

            // Always add the "Default" group (even if it is not explicitely named)
            propGroups.Add(PropertyGroups.DefaultGroup.Clone());
            propGroups.DefaultGroupName = PropertyGroups.DefaultGroupName;

            if (dataDef != null && dataDef.GroupNames != null)
            {
                // Add each name listed in the data definition group names
                foreach (var groupName in dataDef.GroupNames)
                {
                    var propGroup = PropertyGroups.Find(groupName);
                    if (propGroup != null && !propGroups.Values.Contains(propGroup))
                        propGroups.Add(propGroup.Clone());
                }
            }

            return propGroups;
        }

        /// <summary>
        /// Links filters, modifiers, method definitions, data definitions and their groups,
        /// properties, rank maximums and identifier types to their parents. Each data definition
        /// also gets the config's DateRestrictions. Method definitions with a null or empty
        /// DataDefinitions array are removed afterwards. IdentifierTypes is not null-checked, so
        /// each data definition is expected to have one.
        /// </summary>
        public void performPostSerialisationProcessing()
        {
            if (PropertyFilters != null)
            {
                foreach (var filter in PropertyFilters.Values)
                    filter.Parent = this;
            }

            if (PropertyModifiers != null)
            {
                foreach (var modifier in PropertyModifiers.Values)
                    modifier.Parent = this;
            }

            if (MethodDefinitions != null)
            {
                // Removals are collected and applied after the loop, because removing from
                // MethodDefinitions while enumerating its Values would invalidate the enumerator.
                var definitionsToRemove = new List<ApiMethodDefinition>();

                foreach (ApiMethodDefinition methDef in MethodDefinitions.Values)
                {
                    if (methDef.DataDefinitions == null || methDef.DataDefinitions.Length == 0)
                    {
                        definitionsToRemove.Add(methDef);
                    }
                    else
                    {
                        methDef.Parent = this;

                        foreach (ApiDataDefinition dataDef in methDef.DataDefinitions)
                        {
                            dataDef.Parent = methDef;

                            if (dataDef.PropertyGroups != null)
                            {
                                foreach (var propGroup in dataDef.PropertyGroups.Values)
                                    propGroup.Parent = dataDef;
                            }

                            if (dataDef.Properties != null)
                            {
                                foreach (var prop in dataDef.Properties.Values)
                                    prop.Parent = dataDef;
                            }

                            if (dataDef.RankMaximums != null)
                            {
                                foreach (var rankMax in dataDef.RankMaximums.Values)
                                    rankMax.Parent = dataDef;
                            }

                            foreach (var identifier in dataDef.IdentifierTypes.Values)
                                identifier.Parent = dataDef;

                            // Every data definition receives the same DateRestrictions object, not
                            // a copy.
                            dataDef.DateRestrictions = DateRestrictions;
                        }
                    }
                }

                foreach (var methDef in definitionsToRemove)
                    MethodDefinitions.Remove(methDef.CodeName);
            }
        }

        private static string getConfigXmlFromUrl(string url, bool enableHttpCompression, bool enableLanOverride, IWebProxy proxy, CookieContainer cookieContainer)
        {
            return FieldConfigHelper.getConfigXmlFromUrl(url, enableHttpCompression, enableLanOverride, proxy, cookieContainer);
        }

        /// <summary>
        /// Opening the file is outside the try block, so a missing file throws. A failed read is
        /// swallowed and leaves an empty string, which is returned without base64 decoding.
        /// </summary>
        private static string getConfigXmlFromLocalFile(string fileName)
        {
            string xml = string.Empty;
            using (StreamReader reader = new StreamReader(fileName))
            {
                try
                {
                    xml = reader.ReadToEnd();
                }
                catch
                {
                }
                finally
                {
                    reader.Close();
                }
            }
            if (!string.IsNullOrEmpty(xml))
            {
                xml = ObjectXmlSerializationHelper<FieldConfig>.FromBase64(xml);
            }
            return xml;
        }

        #region IElement Members

        /// <summary>
        /// Most IElement members return fixed values and their setters discard input, so the
        /// matching XML attributes are written as constants and ignored when read; Product is the
        /// only one stored.
        /// </summary>
        [XmlIgnore]
        public Version VersionIntroduced { get { return new Version("4.0"); } set { } }
        [XmlIgnore]
        public Version VersionAltered { get { return null; } set { } }
        [XmlIgnore]
        public Version VersionRequired { get { return null; } set { } }
        [XmlAttribute("product")]
        public string Product
        {
            get { return m_product; }
            set { m_product = value; }
        }
        [XmlAttribute("clientType")]
        public string ClientType { get { return null; } set { } }
        /// <summary>
        /// Every client type is accepted for the config root.
        /// </summary>
        public bool ClientTypePermitted(string clientType)
        {
            return true;
        }
        [XmlIgnore]
        public IElement Parent { get { return null; } set { } }
        [XmlIgnore]
        public bool? Hidden { get { return false; } set { } }
        [XmlAttribute("hidden")]
        public bool HiddenForXml { get { return false; } set { } }
        [XmlAttribute("singleDateOnly")]
        public bool SingleDateOnlyForXml { get { return false; } set { } }
        [XmlIgnore]
        public bool? SingleDateOnly { get { return false; } set { } }
        [XmlAttribute("dateRestriction")]
        public string DateRestrictionName { get { return null; } set { } }
        [XmlAttribute("category")]
        public string Category { get { return null; } set { } }

        #endregion IElement Members

        #region "Properties"

        [XmlIgnore]
        public string ApplicationDir
        {
            get
            {
                return this.m_applicationDir;
            }
            set
            {
                this.m_applicationDir = value;
            }
        }

        /// <summary>
        /// Read-only here; m_version is set only by VersionForXml while the XML is read.
        /// </summary>
        [XmlIgnore]
        public Version Version
        {
            get
            {
                return this.m_version;
            }
        }

        public PropertyDefinitionList<PropertyDefinition> PropertyDefinitions
        {
            get
            {
                return this.m_propertyDefinitions;
            }
            set
            {
                this.m_propertyDefinitions = value;
            }
        }

        public PropertyGroupList PropertyGroups
        {
            get
            {
                return this.m_propertyGroups;
            }
            set
            {
                this.m_propertyGroups = value;
            }
        }

        public PropertyModifierList PropertyModifiers
        {
            get
            {
                return this.m_propertyModifiers;
            }
            set
            {
                this.m_propertyModifiers = value;
            }
        }

        public ApiIdentifierList ApiIdentifiers { get; set; }

        public DateRestrictionSetList DateRestrictions { get; set; }

        public PropertyFilterList PropertyFilters
        {
            get
            {
                return this.m_propertyFilters;
            }
            set
            {
                this.m_propertyFilters = value;
            }
        }

        /// <summary>
        /// Kept out of XML; serialization goes through MethodDefinitionsForXml, which rebuilds this
        /// set.
        /// </summary>
        [XmlIgnore]
        public ApiMethodDefinitionSet MethodDefinitions
        {
            get
            {
                return this.m_methodDefinitions;
            }
            set
            {
                this.m_methodDefinitions = value;
            }
        }

        [XmlArray("MethodDefinitions"), XmlArrayItem("MethodDefinition")]
        public ApiMethodDefinition[] MethodDefinitionsForXml
        {
            get
            {
                // Copies the set into a new array in enumeration order on every read.
                var defs = new ApiMethodDefinition[m_methodDefinitions.Count];
                var count = 0;
                foreach (var def in m_methodDefinitions.Values)
                {
                    defs[count] = def;
                    count++;
                }
                return defs;
            }
            set
            {
                // The set is keyed by MethodName. A data definition with an empty Category
                // inherits the method's Category: with method category "X", an empty one becomes
                // "X" and one already set to "Y" stays "Y". Each data definition then shares the
                // config's definitions, modifiers, filters and identifiers as they stand at this
                // moment, and gets its own group list from getDataDefPropertyGroups.
                m_methodDefinitions = new ApiMethodDefinitionSet(value.Length);
                for (int i = 0; i < value.Length; i++)
                {
                    var methodDef = value[i];
                    this.m_methodDefinitions.Add(methodDef.MethodName, methodDef);
                    var methodCategory = methodDef.Category;
                    foreach (var dataDef in methodDef.DataDefinitions)
                    {
                        if (string.IsNullOrEmpty(dataDef.Category) && !string.IsNullOrEmpty(methodCategory))
                            dataDef.Category = methodCategory;
                        dataDef.updatePropertyCategories();
                        dataDef.PropertyDefinitions = PropertyDefinitions;
                        dataDef.PropertyGroups = getDataDefPropertyGroups(dataDef);
                        dataDef.PropertyModifiers = PropertyModifiers;
                        dataDef.PropertyFilters = PropertyFilters;
                        dataDef.ApiIdentifiers = ApiIdentifiers;
                    }
                }
            }
        }

        /// <summary>
        /// Only major and minor are written, so a version read in as "4.1.2" is written back as
        /// "4.1".
        /// </summary>
        [XmlAttribute("version")]
        public string VersionForXml
        {
            get
            {
                return m_version.ToString(2); // forces us to use the minor_version as well
            }
            set
            {
                m_version = new Version(value);
            }
        }

        #endregion "Properties"
    }
}
