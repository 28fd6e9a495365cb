using System;
using System.Xml;

namespace blowery.Web.HttpModules
{
    /// <summary>
    /// The compression module's section: attributes preferredAlgorithm (gzip or deflate) and
    /// compressionLevel (normal, high or low); gzip at normal level where they are missing.
    /// </summary>
    public class HttpCompressionModuleSettings
    {
        public HttpCompressionModuleSettings(XmlNode node)
        {
            PreferredAlgorithm = CompressionTypes.GZip;
            CompressionLevel = CompressionLevels.Normal;
            if (node == null || node.Attributes == null) return;
            XmlAttribute algorithm = node.Attributes["preferredAlgorithm"];
            if (algorithm != null)
                PreferredAlgorithm = (CompressionTypes)Enum.Parse(typeof(CompressionTypes), algorithm.Value, true);
            XmlAttribute level = node.Attributes["compressionLevel"];
            if (level != null)
                CompressionLevel = (CompressionLevels)Enum.Parse(typeof(CompressionLevels), level.Value, true);
        }

        public CompressionTypes PreferredAlgorithm { get; set; }

        public CompressionLevels CompressionLevel { get; set; }
    }
}
