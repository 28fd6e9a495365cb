using System;
using System.IO;
using System.Xml.Linq;
using System.Xml.Serialization;
using Sollavo.TalvelixApiCommon;
using Sollavo.Util.Serialization;

namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// Settings of this installation, read from rtdlocal_config.xml in the install folder (the
    /// folder of this assembly): the API server's address and version, the client's id and
    /// currency, query timeout and batch size (-1 leaves them to the server's settings), and
    /// the switches for integration mode, HTTP compression and LAN proxy override.
    /// </summary>
    [XmlRoot("RtdLocalConfig")]
    public class RtdLocalConfig
    {
        private const string FILE_NAME = "rtdlocal_config.xml";

        private static RtdLocalConfig s_instance;

        public RtdLocalConfig() { }

        /// <summary>
        /// Reads the file on first use.
        /// </summary>
        public static RtdLocalConfig Instance
        {
            get
            {
                if (s_instance == null)
                {
                    init();
                }
                return s_instance;
            }
        }

        /// <summary>
        /// (Re)reads the file; when it is missing the defaults are used and false is returned.
        /// </summary>
        public static bool init()
        {
            var fileName = GetFileName();
            if (File.Exists(fileName))
            {
                s_instance = ObjectXmlSerializationHelper<RtdLocalConfig>.load(fileName);
                return true;
            }
            s_instance = new RtdLocalConfig();
            return false;
        }

        /// <summary>
        /// The install folder is taken from the code base, which stays the install folder when the
        /// host loads a shadow copy of the assembly.
        /// </summary>
        public static string GetFileName()
        {
            return Path.Combine(Path.GetDirectoryName(new Uri(typeof(RtdLocalConfig).Assembly.CodeBase).LocalPath), FILE_NAME);
        }

        /// <summary>
        /// Writes ApiUrl, the one value the client changes, into the existing file, keeping its
        /// layout and comments. Throws UnauthorizedAccessException when the install folder is
        /// read-only for the user.
        /// </summary>
        public static void saveXmlToFilePreserveFormatting()
        {
            var fileName = GetFileName();
            var xDoc = XDocument.Load(fileName, LoadOptions.PreserveWhitespace);
            var element = xDoc.Root.Element("ApiUrl");
            if (element != null)
                element.SetValue(Instance.ApiUrl);
            else
                xDoc.Root.Add(new XElement("ApiUrl", Instance.ApiUrl));
            xDoc.Save(fileName, SaveOptions.DisableFormatting);
        }

        public string ApiUrl { get; set; }

        public ApiVersion ApiVersion { get; set; }

        public string ClientApplicationId { get; set; }

        public string ClientCurrencyISO { get; set; }

        public int QueryTimeout { get; set; } = -1;

        public int QueryBatchSize { get; set; } = -1;

        public bool IsIntegrationMode { get; set; }

        public bool EnableHttpCompression { get; set; }

        public bool EnableLanOverride { get; set; }

        /// <summary>
        /// Method name selected first in the task pane's function list; empty for none.
        /// </summary>
        public string DefaultMethodSelection { get; set; }
    }
}
