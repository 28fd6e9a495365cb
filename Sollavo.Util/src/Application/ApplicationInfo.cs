/*
 * Holds one application's settings, which are loaded from XML by fromXml and written back by
 * toXml, both through XmlSerializer. Each public read/write property maps to one XML element, and
 * the string setters trim what they receive. fromXml first lets ConfigEnvironment.Instance, when
 * it exists, rewrite the raw text, and then deserializes it. The ApplicationRootUrl getter fills
 * its field from the hosting runtime on first read, so reading that property changes the object's
 * state.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Web;
 

namespace Sollavo.Util.Application
{
    public class ApplicationInfo
    {
        /// <summary>
        /// These are plain int codes for the ApplicationType element. The XML carries the number
        /// itself, for example &lt;ApplicationType&gt;2&lt;/ApplicationType&gt; for the exe type.
        /// </summary>
        public const int APPLICATION_WINDOWS = 0;

        public const int APPLICATION_WEB = 1;

        public const int APPLICATION_EXE = 2;

        private string m_applicationName;
        private string m_applicationVersion;
        private string m_logIdPrefix;
        private string m_applicationRootUrl;
        /// <summary>
        /// This defaults to the web application type when the XML has no ApplicationType element.
        /// </summary>
        private int m_applicationType = APPLICATION_WEB;
        private string m_supportEmail;
        private string m_termsAndConditions1;
        private string m_termsAndConditions2;
       private string m_fileApplicationImage;
        /// <summary>
        /// XmlSerializer assigns only the elements present in the XML, so this default survives
        /// when CompanyLongName is absent. An empty &lt;CompanyLongName/&gt; replaces it with "".
        /// </summary>
        private String m_companyLongName = "Example Holdings Limited";
        private String m_logoName;
        private String m_computerName;
        private String m_linkRowVisible;

        private String m_applicationDisplayName;

        private string m_siteSeal;
        /// <summary>
        /// This stays 0 when the XML has no SessionTimeout element. The property has no XmlElement
        /// attribute, so the element takes the property's own name.
        /// </summary>
        private int m_sessionTimeout;
        /// <summary>
        /// XmlSerializer needs a public parameterless constructor to create the instance before it
        /// assigns elements.
        /// </summary>
        public ApplicationInfo() { }

        [XmlElement("ApplicationName")]
        public string Name
        {
            get
            {
                return m_applicationName;
            }
            set
            {
                // All string setters trim their input, so surrounding whitespace in the XML is
                // dropped. Null is passed through unchanged.
                m_applicationName = (value != null) ? value.Trim() : value;
            }
        }

        [XmlElement("ApplicationDisplayName")]
        public string DisplayName
        {
            get
            {
                return m_applicationDisplayName;
            }
            set
            {
                this.m_applicationDisplayName = (value != null) ? value.Trim() : value;
            }
        }

        [XmlElement("Version")]
        public string Version
        {
            get
            {
                return m_applicationVersion;
            }
            set
            {
                m_applicationVersion = (value != null) ? value.Trim() : value;
            }
        }

        /// <summary>
        /// The log table names are fixed and are not read from the XML.
        /// </summary>
        public string ErrorLogTableName
        {
            get
            {
                return "ErrorLog";
            }
        }
        /// <summary>
        /// Like ErrorLogTableName, these properties have only a getter, so toXml does not write
        /// them and fromXml does not read them.
        /// </summary>
        public string ActionLogTableName
        {
            get
            {
                return "ActionLog";
            }
        }
        public string UsageLogTableName
        {
            get
            {
                return "DailyUsageStats_View";
            }
			}

		public string AdvertisingLogTableName {
			get {
				return "AdvertisingLog";
			}
		}

		[XmlElement("LogIdPrefix")]
        public string LogIdPrefix
        {
            get
            {
                return m_logIdPrefix;
            }
            set
            {
                m_logIdPrefix = (value != null) ? value.Trim() : value;
            }
        }

        [System.Xml.Serialization.XmlElement("ApplicationRootUrl")]
        public string ApplicationRootUrl
        {
            get
            {
                // An empty or whitespace value is replaced with the virtual path ending in a single "/", then
                // cached in the field. Outside a hosted web app the virtual path may be null,
                // which gives just "/".
                if (string.IsNullOrWhiteSpace(this.m_applicationRootUrl))
                {
                    // Example: a virtual path "/app" or "/app/" gives "/app/", and "/" trims to ""
                    // and so gives "/".
                    this.m_applicationRootUrl = (HttpRuntime.AppDomainAppVirtualPath ?? string.Empty).TrimEnd('/') + "/";
                }
                // Serialization calls this getter, so toXml writes the computed URL rather than an
                // empty element, and that URL then stays fixed for this instance.
                return this.m_applicationRootUrl;
            }
            set
            {
                m_applicationRootUrl = (value != null) ? value.Trim() : value;
            }
        }

        [System.Xml.Serialization.XmlElement("ApplicationType")]
        public int ApplicationType
        {
            get
            {
                return m_applicationType;
            }
            set
            {
                // No range check is done here: any int from the XML is stored, not only the three
                // constants.
                this.m_applicationType = value;
            }
        }

        [System.Xml.Serialization.XmlElement("TermsAndConditions1")]
        public string TermsAndConditions1
        {
            get
            {
                return m_termsAndConditions1;
            }
            set
            {
                m_termsAndConditions1 = (value != null) ? value.Trim() : value;
            }
        }

        [System.Xml.Serialization.XmlElement("TermsAndConditions2")]
        public string TermsAndConditions2
        {
            get
            {
                return m_termsAndConditions2;
            }
            set
            {
                m_termsAndConditions2 = (value != null) ? value.Trim() : value;
            }
        }

        [XmlElement("FileApplicationImage")]
        public string FileApplicationImage
        {
            get
            {
                return m_fileApplicationImage;
            }
            set
            {
                m_fileApplicationImage = (value != null) ? value.Trim() : value;
            }
        }

        [XmlElement("CompanyLongName")]
        public String CompanyLongName
        {
            get
            {
                return m_companyLongName;
            }
            set
            {
                m_companyLongName = (value != null) ? value.Trim() : value;
            }
        }

        [XmlElement("LogoName")]
        public String LogoName
        {
            get
            {
                return m_logoName;
            }
            set
            {
                m_logoName = (value != null) ? value.Trim() : value;
            }
        }

        [XmlElement("SupportEmail")]
        public String SupportEmail
        {
            get
            {
                return m_supportEmail;
            }
            set
            {
                m_supportEmail = (value != null) ? value.Trim() : value;
            }
        }

        [XmlElement("LinkRowVisible")]
        public String LinkRowVisible
        {
            get
            {
                return m_linkRowVisible;
            }
            set
            {
                m_linkRowVisible = (value != null) ? value.Trim() : value;
            }
        }
        [XmlElement("SiteSeal")]
        public string SiteSeal
        {
            get
            {
                return this.m_siteSeal;
            }
            set
            {
                m_siteSeal = (value != null) ? value.Trim() : value;
            }
        }

        /// <summary>
        /// This has no XmlElement attribute, but as a public read/write property it is still
        /// serialized under its own name.
        /// </summary>
        public String ComputerName
        {
            get
            {
                return m_computerName;
            }
            set
            {
                m_computerName = (value != null) ? value.Trim() : value;
            }
        }

        /// <summary>
        /// This is an int with no trimming or validation. A non-numeric SessionTimeout element
        /// makes Deserialize throw.
        /// </summary>
        public int SessionTimeout
        {
            get
            {
                return m_sessionTimeout;
            }
            set
            {
                m_sessionTimeout = value;
            }
        }

        public static ApplicationInfo fromXml(String xml)
        {
            // Null or empty input gives null rather than an exception. Malformed XML throws from
            // Deserialize.
            if (xml == null || xml == "")
            {
                return null;
            }

            // When no ConfigEnvironment instance exists, the original text is parsed unchanged.
            String newXml = xml;
            // Environment placeholders are replaced in the raw text before parsing, so the
            // substituted values must themselves be valid XML.
            if (Sollavo.Util.Configuration.ConfigEnvironment.Instance != null)
            {
                newXml = Sollavo.Util.Configuration.ConfigEnvironment.Instance.Replace(xml);
            }

            // The class has no XmlRoot attribute, so the serializer expects a root element named
            // ApplicationInfo.
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(typeof(Sollavo.Util.Application.ApplicationInfo));

            // The cast is needed because Deserialize returns object. Elements that match no
            // property are ignored rather than rejected.
            ApplicationInfo appInfo =
                (ApplicationInfo)serializer.Deserialize(new XmlTextReader(new StringReader(newXml)));
            return appInfo;
        }

        /// <summary>
        /// Serializing to a StringWriter declares the XML encoding as UTF-16.
        /// </summary>
        public String toXml()
        {
            // Using the runtime type means a derived instance is serialized with its own members,
            // and its root element takes that type's name.
            System.Xml.Serialization.XmlSerializer serializer =
                new System.Xml.Serialization.XmlSerializer(this.GetType());

            StringBuilder builder = new StringBuilder();
            // The writer appends into builder, so builder holds the whole document once Serialize
            // returns.
            StringWriter writer = new StringWriter(builder);

            serializer.Serialize(writer, this);
            return builder.ToString();
        }
    }
}
