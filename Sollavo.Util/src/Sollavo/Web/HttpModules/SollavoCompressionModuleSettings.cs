/*
 * Reads the compression module's configuration section. On top of what the base settings parse, it
 * collects lower-cased page patterns that allow or refuse compression, plus a flag for the
 * advanced content-encoding handling. Match decides per page name, and GetInstance fetches the
 * parsed object from the application's configuration.
 */
using System;
using System.Collections;
using System.Xml;
using System.Text.RegularExpressions;
using System.Configuration;

namespace Sollavo.Web.HttpModules
{
	/// <summary>
	/// Settings for Hosting_Services module that enables http compression
    /// 
    /// Extend INt version to allow for turning gzip compression on or off based on path of request
	/// </summary>
	class SollavoCompressionModuleSettings : blowery.Web.HttpModules.HttpCompressionModuleSettings
	{
        /// <summary>
        /// Stays false unless a use_advanced_content_encoding child element is present.
        /// </summary>
        private bool m_useAdvancedContentEncodingLogic = false;
        /// <summary>
        /// Patterns that permit compression; a page must match at least one of them.
        /// </summary>
        private IList m_pageCompressRegularExpressions = new ArrayList();
        /// <summary>
        /// Patterns that veto compression even when a permit pattern matched.
        /// </summary>
        private IList m_pageNoCompressRegularExpressions = new ArrayList();

		public SollavoCompressionModuleSettings(System.Xml.XmlNode node) : base(node)
		{
			// With no section node both lists stay empty, so MatchPage finds nothing in the permit
			// list and Match returns false for every page.
			if( node == null )
				return;
            
            // Only child elements named compress, no_compress or use_advanced_content_encoding are
            // acted on; any other child is skipped.
            foreach (XmlNode attribute in node.ChildNodes)
            {
                if (attribute.Name == "compress")
                {
                    XmlAttribute pageAttr = attribute.Attributes["page"];
                    if (pageAttr != null)
                    {
                        // The pattern is lower-cased here and MatchPage lower-cases the page name,
                        // so matching ignores case. An element without a page attribute adds
                        // nothing.
                        string pagePattern = pageAttr.Value.ToLower();
                        m_pageCompressRegularExpressions.Add(new Regex(pagePattern));
                    }
                }

                if (attribute.Name == "no_compress")
                {
                    XmlAttribute pageAttr = attribute.Attributes["page"];
                    if (pageAttr != null)
                    {
                        string pagePattern = pageAttr.Value.ToLower();
                        m_pageNoCompressRegularExpressions.Add(new Regex(pagePattern));
                    }
                }

                if (attribute.Name == "use_advanced_content_encoding")
                {
                    // Convert.ToBoolean accepts only true or false text, in any case, and throws
                    // FormatException on anything else, which aborts building the settings.
                    m_useAdvancedContentEncodingLogic = Convert.ToBoolean(attribute.InnerText);
                }
            }

            // With no compress entries, everything is allowed. For example, a single no_compress
            // pattern ^admin/ leaves "Admin/Default.aspx" uncompressed, while "Home.aspx" matches
            // the default .* and is compressed.
            if (m_pageCompressRegularExpressions.Count == 0)
            {
                m_pageCompressRegularExpressions.Add(new Regex(@".*"));
            }
		}

        /// <summary>
        /// Returns whether or not to compress this request
        /// </summary>
        /// <param name="pageName"></param>
        /// <returns></returns>
        public bool Match( string pageName )
        {
            // return true if page match one of the in list, and is not one of the out list
            return MatchPage(m_pageCompressRegularExpressions, pageName) && !MatchPage(m_pageNoCompressRegularExpressions, pageName);
        }

        /// <summary>
        /// Returns true on the first pattern that matches. Patterns are not anchored unless written
        /// so, so "report" matches any page name containing it.
        /// </summary>
        private bool MatchPage(ICollection regularExpressions, string pageName)
        {
            foreach (object obj in regularExpressions)
            {
                Match pageMatch = ((Regex)obj).Match(pageName.ToLower());
                if (pageMatch != null && pageMatch.Success)
                {
                    return true;
                }
            }
            return false;
        }

        public bool UseAdvancedContentEncodingLogic
        {
            get
            {
                return m_useAdvancedContentEncodingLogic;
            }
            set
            {
                m_useAdvancedContentEncodingLogic = value;
            }
        }

        public static SollavoCompressionModuleSettings GetInstance()
        {
            // The cast holds only when the section is built by a handler that returns this type; a
            // missing section gives null and the exception below.
            SollavoCompressionModuleSettings settings = (SollavoCompressionModuleSettings)ConfigurationSettings.GetConfig("sollavo.web/httpCompressionModule");
            if (settings == null)
            {
                throw new InvalidOperationException(
                    "No sollavo.web/httpCompressionModule section in web.config");
            }
            return settings;
        }
        
    }
}
