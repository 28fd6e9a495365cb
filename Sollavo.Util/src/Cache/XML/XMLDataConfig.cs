/*
 * XML-serialized settings for the XML data cache, loaded from xml_data_config.xml in an
 * application directory and held in a static instance. initConfig builds a template instance, asks
 * the base Config to load the file and keeps the result. getInstance returns that instance after
 * passing it through checkInstance. The source list is mirrored into a map by name that ignores
 * case, so getXMLConfig resolves source names regardless of case.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Sollavo.Util.Cache.XML
{

    [XmlRoot("XMLDataConfig")]
    [XmlInclude(typeof(XMLDataSourceConfig))]
    public class XMLDataConfig : Configuration.Config
    {
        private static XMLDataConfig s_instance;

        /// <summary>
        /// Not serialized, so it is copied onto every newly loaded instance.
        /// </summary>
        private string m_applicationDir;
        private List<XMLDataSourceConfig> m_xmlSourceConfigList = new List<XMLDataSourceConfig>();

        /// <summary>
        /// Rebuilt whenever XMLSources is set; name lookups ignore case.
        /// </summary>
        private Dictionary<string, XMLDataSourceConfig> m_xmlSourceMap = new Dictionary<string, XMLDataSourceConfig>(StringComparer.OrdinalIgnoreCase);
        

        public XMLDataConfig()
        {
            ProxyAddress = string.Empty;
            UserAgent = string.Empty;
            // Milliseconds, passed on to WebRequest.Timeout.
            RequestTimeout = 60000;
        }


       

        public XMLDataConfig(string dirName)
			: base(dirName, "xml_data_config.xml", false, true)
		{
			m_applicationDir = dirName;
		}
		

		public static void initConfig( string dirName )
		{
			s_instance = new XMLDataConfig( dirName );
			s_instance = (XMLDataConfig)s_instance.load();
			// If load returns null, s_instance stays null and no directory is recorded.
			if ( s_instance != null )
			{
				s_instance.ApplicationDir = dirName;
			}
		}

		public static XMLDataConfig getInstance()
		{
            s_instance = (XMLDataConfig)Configuration.Config.checkInstance(s_instance);
			return s_instance;
		}

        public override Configuration.Config load()
        {
            
            XMLDataConfig config = base.load() as XMLDataConfig;

            if (config != null)
            {
                // ApplicationDir is excluded from serialization, so the loaded copy would
                // otherwise lack it.
                config.ApplicationDir = ApplicationDir;
            }

            return config;
        }

        [XmlIgnore()]
		public string ApplicationDir
		{
			get { return m_applicationDir; }
			set { m_applicationDir = value; }
		}

        [XmlArray("XMLSources")]
        [XmlArrayItem("XMLSource")]
        public XMLDataSourceConfig[] XMLSources
        {
            get
            {
                // Returns a copy, so changing the array does not change the sources; assign
                // XMLSources to update them.
                return m_xmlSourceConfigList.ToArray();
            }
            set
            {
                if (m_xmlSourceConfigList != null)
                {
                    m_xmlSourceConfigList.Clear();
                }

                // Null leaves the list empty and the map cleared. Names that differ only in case
                // collide in the map, and Dictionary.Add throws on the second one.
                if (value != null)
                {
                    m_xmlSourceConfigList = new List<XMLDataSourceConfig>();
                    m_xmlSourceConfigList.AddRange(value);
                }

                m_xmlSourceMap.Clear();
                foreach (XMLDataSourceConfig config in m_xmlSourceConfigList)
                {
                    m_xmlSourceMap.Add(config.Name, config);
                }
            }
        }

        [XmlElement]
        public string ProxyAddress
        {
            get;
            set;
        }

        [XmlElement]
        public string UserAgent
        {
            get;
            set;
        }

        [XmlElement]
        public int RequestTimeout
        {
            get;
            set;
        }
        /// <summary>
        /// Seconds between cache checks; zero or less disables clearing.
        /// </summary>
        [XmlElement("CacheRefreshTimerPeriod")]
        public int CacheRefreshTimerPeriod
        {
            get;
            set;
        }

        public XMLDataSourceConfig getXMLConfig(string name)
        {
            XMLDataSourceConfig xmlConfig = null;
            // Returns null for an unknown name; TryGetValue throws on a null name.
            m_xmlSourceMap.TryGetValue(name, out xmlConfig);
            return xmlConfig;
        }

    }
}
