using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.ComponentModel.Composition.Primitives;
using System.IO;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Sollavo.Util.Logging;

namespace Sollavo.TalvelixApiCommon.Plugin
{
    /// <summary>
    /// Singleton that composes data-provider factories through MEF. It keeps one factory per plugin
    /// name: the one with the highest version.
    /// </summary>
    public class PluginDataProviderConfig
    {
        /// <summary>
        /// RegisterProviders replaces this instance. Until then, GetInstance returns an instance
        /// whose provider map is empty.
        /// </summary>
        private static PluginDataProviderConfig s_instance = new PluginDataProviderConfig(); 

        private static CompositionContainer s_container;

        /// <summary>
        /// Declare the field to hold all imported data providers.
        /// The field is imported as a list of the delegate Lazy&lt;IPluginDataProviderFactory,IPluginDataProviderFactoryMeta&gt;
        /// Lazy is used so that the creator delegate is not instantiated until needed. Lazy&lt;T&gt;.Value will call the delegate if that object instance is not already pointed to in the Value Property.
        /// The IEnumerable gets a reference to all of the found implementations of the delegate. Each implementation's creation is delayed as defined by the Lazy construction.
        /// </summary>
        [ImportMany(AllowRecomposition = true)]
        private IEnumerable<Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta>> m_dataProviders;

        /// <summary>
        /// Keyed by plugin Name. RefreshProviders swaps in a whole new map rather than editing this
        /// one, so readers see either the old map or the new one.
        /// </summary>
        private Dictionary<string, Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta>> m_providerMap = new Dictionary<string, Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta>>();

        private PluginDataProviderConfig() { }


        public static PluginDataProviderConfig GetInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// Reading Value creates each factory on first access. Later calls return the same
        /// instances.
        /// </summary>
        public IPluginDataProviderFactory[] GetAllDataProviders()
        {
            List<IPluginDataProviderFactory> list = new List<IPluginDataProviderFactory>();
            foreach(Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta> providerData in m_providerMap.Values)
            {
                list.Add(providerData.Value);
            }
            return list.ToArray();
        }

        /// <summary>
        /// Returns null when no plugin has that name. It locks the same object that
        /// RefreshProviders locks while publishing a new map.
        /// </summary>
        public IPluginDataProviderFactory GetDataProviderFactory(string providerName)
        {
            lock (this)
            {
                Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta> dataProvider;
                if (m_providerMap.TryGetValue(providerName, out dataProvider))
                {
                    return dataProvider.Value;
                }
            }
            return null;
        }

        /// <summary>
        /// Gives one permission per provider, in map order. Whatever a factory returns, including
        /// null, goes straight into the array.
        /// </summary>
        public IPluginDataPermission[] GetAllDataPermissions(PluginContext context)
        {
            List<IPluginDataPermission> permissions = new List<IPluginDataPermission>();
            foreach(Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta> providerData in m_providerMap.Values)
            {
                IPluginDataPermission permission = providerData.Value.GetDataPermission(context);
                permissions.Add(permission);
            }
            return permissions.ToArray();
        }
        
        private IEnumerable<Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta>> DataProviders
        {
            get
            {
                return m_dataProviders;
            }
        }
        
        /// <summary>
        /// Create map of data provider names to data provider objects. If the new provider's version is greater than the old provider's version, then keep the new provider.
        /// </summary>
        private static void RefreshProviders()
        {
            // A fresh map is built on every run, so a rebuild after recomposition reflects only
            // the current imports. Version compares components numerically, so "1.10" beats "1.2".
            // On equal versions the first one seen is kept, because replacement happens only when
            // the new version is strictly greater.
            Dictionary<string, Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta>> newProviderMap = new Dictionary<string, Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta>>();
            lock (PluginDataProviderConfig.s_instance)
            {
                foreach (Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta> providerFactory in PluginDataProviderConfig.s_instance.m_dataProviders)
                {
                    // Version check.
                    Lazy<IPluginDataProviderFactory, IPluginDataProviderFactoryMeta> existingProviderFactory = null;
                    if (newProviderMap.TryGetValue(providerFactory.Metadata.Name, out existingProviderFactory))
                    {
                        // New data provider has the same name as an existing data provider.
                        // If the new data provider has a greater version number than the existing data provider,
                        // then replace the existing data provider with the new data provider.

                        Version existingVersion = new Version("0.1");
                        // A null or empty version counts as "0.1", the same default
                        // PluginAttribute gives.
                        if (!String.IsNullOrEmpty(existingProviderFactory.Metadata.Version))
                        {
                            if (!Version.TryParse(existingProviderFactory.Metadata.Version, out existingVersion))
                            {
                                existingVersion = new Version("0.1");
                            }
                        }

                        Version newVersion = new Version("0.1");
                        if (!String.IsNullOrEmpty(providerFactory.Metadata.Version))
                        {
                            if (!Version.TryParse(providerFactory.Metadata.Version, out newVersion))
                            {
                                newVersion = new Version("0.1");
                            }
                        }

                        if (newVersion > existingVersion)
                        {
                            LogHelper.log(String.Format("Removing Plugin {0} Version={1}", existingProviderFactory.Metadata.Name, existingProviderFactory.Metadata.Version), LogLevel.INFO);
                            newProviderMap.Remove(providerFactory.Metadata.Name);

                            LogHelper.log(String.Format("Adding Plugin {0} Version={1}", providerFactory.Metadata.Name, providerFactory.Metadata.Version), LogLevel.INFO);
                            newProviderMap.Add(providerFactory.Metadata.Name, providerFactory);
                        }
                    }
                    else
                    {
                        // Add new data provider.
                        LogHelper.log(String.Format("Adding Plugin {0} Version={1}", providerFactory.Metadata.Name, providerFactory.Metadata.Version), LogLevel.INFO);
                        newProviderMap.Add(providerFactory.Metadata.Name, providerFactory);
                    }
                }
                // Published under the lock that GetDataProviderFactory also takes.
                PluginDataProviderConfig.s_instance.m_providerMap = newProviderMap;
            }
        }

        /// <summary>
        /// This assembly's own exports are always included. The plugin folder is added only if it
        /// exists. Errors during composition are logged, not rethrown.
        /// </summary>
        public static void RegisterProviders(string path)
        {
            AggregateCatalog catalog = new AggregateCatalog();
            catalog.Catalogs.Add(new AssemblyCatalog(typeof(PluginDataProviderConfig).Assembly));

            DirectoryCatalog pluginDir = null;
            if (Directory.Exists(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, path)))
            {
                pluginDir = new DirectoryCatalog(path);
                catalog.Catalogs.Add(pluginDir);
            }

            s_container = new CompositionContainer(catalog);
            try
            {
                // Each call composes a new instance, so references obtained earlier from
                // GetInstance keep their old map.
                s_instance = new PluginDataProviderConfig();
                s_container.ComposeParts(s_instance);
                // Attached before the first refresh, so that recomposition (AllowRecomposition on
                // the import) rebuilds the map.
                s_container.ExportsChanged += (s, e) => { RefreshProviders(); };
                RefreshProviders();

                // Without a plugin folder there is nothing to watch.
                if (pluginDir == null)
                    return;

                // setup a watcher to detect changes to the plugin directory
                FileSystemWatcher watcher = new FileSystemWatcher(pluginDir.FullPath);
                watcher.EnableRaisingEvents = true;
                watcher.IncludeSubdirectories = true;
                watcher.NotifyFilter = NotifyFilters.FileName | NotifyFilters.DirectoryName | NotifyFilters.LastWrite;
                // Refreshing the DirectoryCatalog raises ExportsChanged on the container, which
                // rebuilds the map.
                watcher.Changed += (s, e) => { pluginDir.Refresh(); };
                watcher.Created += (s, e) => { pluginDir.Refresh(); };
                watcher.Deleted += (s, e) => { pluginDir.Refresh(); };
            }
            catch(Exception ex)
            {
                LogHelper.log(String.Format("Exception registering data providers - {0}", ex.ToString()), LogLevel.EXCEPTION);
            }
        }
    }

    /// <summary>
    /// Export attribute whose Name and Version become the IPluginDataProviderFactoryMeta metadata
    /// read by RefreshProviders.
    /// </summary>
    [AttributeUsageAttribute(AttributeTargets.Class, AllowMultiple = false), MetadataAttribute]
    public class PluginAttribute : ExportAttribute
    {
        private string m_name = "";
        private string m_version = "0.1";

        public PluginAttribute()
            : base(typeof (IPluginDataProviderFactory))
        { }

        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        public string Version
        {
            get { return m_version; }
            set { m_version = value; }
        }
    }
}
