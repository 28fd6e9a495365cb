/*
 * Holds splash screen settings: whether to show it, a URL, the id of a closing element, size and
 * timeout. The settings come either from a local file into a static instance or from a server as a
 * fresh object. s_instance stays null until initConfig runs, and the remote overload of GetConfig
 * never touches it.
 */
using System;
using System.Xml.Serialization;

using Sollavo.Util;
using Sollavo.Util.Configuration;

using Sollavo.Util.Communications;
using Sollavo.Util.Serialization;
using System.Net;

namespace Sollavo.TalvelixApiCommon
{
    [XmlRoot("SplashScreenConfig")]
    public class SplashScreenConfig  : Config
    {
        private static SplashScreenConfig s_instance;

        private bool m_displaySplashScreen = false;
        private int m_width = 0;
        private int m_height = 0;
        private int m_timeOut = 0;
        private string m_closeElementId = String.Empty;
        private string m_url = String.Empty;

        /// <summary>
        /// Parameterless constructor for XmlSerializer, which needs one to create instances when
        /// loading.
        /// </summary>
        public SplashScreenConfig() { }

        private SplashScreenConfig(string dirName)
            : base( dirName, "splash_screen_config.xml", false, true)
        { 
        }

        [XmlElement("DisplaySplashScreen")]
        public bool DisplaySplashScreen
        {
            get { return m_displaySplashScreen; }
            set { m_displaySplashScreen = value; }
        }
        
        [XmlElement("Url")]
        public string Url
        {
            get { return m_url; }
            set { m_url = value; }
        }

        [XmlElement("CloseElementId")]
        public string CloseElementId
        {
            get { return m_closeElementId; }
            set { m_closeElementId = value; }
        }

        [XmlElement("Width")]
        public int Width
        {
            get { return m_width; }
            set { m_width = value; }
        }

        [XmlElement("Height")]
        public int Height
        {
            get { return m_height; }
            set { m_height = value; }
        }
  
        [XmlElement("TimeOut")]
        public int TimeOut
        {
            get { return m_timeOut; }
            set { m_timeOut = value; }
        }

        /// <summary>
        /// Builds an instance bound to splash_screen_config.xml in dirName, then replaces it with
        /// the object load() returns; calling again replaces the shared instance.
        /// </summary>
        public static void initConfig(string dirName)
        {
            s_instance = new SplashScreenConfig(dirName);
            s_instance = (SplashScreenConfig)s_instance.load();
        }

        public static SplashScreenConfig GetConfig()
        {
            return (SplashScreenConfig)Config.checkInstance(s_instance);
        }

        /// <summary>
        /// Fetches XML from baseUrl plus /TalvelixApi/splash_screen_config.aspx and deserializes
        /// it. Any exception during fetch or parsing is swallowed and null is returned, so callers
        /// must handle null. The result is not stored in the static instance.
        /// </summary>
        public static SplashScreenConfig GetConfig(string baseUrl, bool enableHttpCompression, bool enableLanOverride, IWebProxy proxy, CookieContainer cookieContainer)
        {
            try
            {
                return (ObjectXmlSerializationHelper<SplashScreenConfig>.loadFromString(
                    GetConfigXmlFromUrl(baseUrl + "/TalvelixApi/splash_screen_config.aspx", 
                                        enableHttpCompression, enableLanOverride, proxy, cookieContainer)));
            }
            catch
            {
            }
            return null;
        }

        private static string GetConfigXmlFromUrl(string configUrl, bool enableHttpCompression, bool enableLanOverride, IWebProxy proxy, CookieContainer cookieContainer)
        {
            return FieldConfigHelper.getConfigXmlFromUrl(configUrl, enableHttpCompression, enableLanOverride, proxy, cookieContainer);
        }
    }
}
