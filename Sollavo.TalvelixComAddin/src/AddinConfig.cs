/*
 * Holds the add-in settings read from addin_config.xml in the add-in folder through XmlSerializer,
 * and exposes them as one process-wide instance. init replaces that instance with the loaded file
 * when the file exists; otherwise Instance creates an object that keeps the field defaults.
 * saveXmlToFilePreserveFormatting writes a subset of values back by editing the existing XML tree
 * in place, so hand formatting and unrelated elements survive. addNewElement supplies tab and
 * newline text nodes so that added elements line up with the rest of the file. GetHelpUrl derives
 * the help link and adds query parameters for known chat hosts.
 */
using NSpring.Logging;
using Sollavo.TalvelixComAddin.DataModel;
using Sollavo.Util;
using Sollavo.Util.Serialization;
using Sollavo.Util.Web;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Sollavo.TalvelixComAddin
{
    [XmlRoot("Config")]
    public class AddinConfig
    {

        public AddinConfig() { }
        /// <summary>
        /// Creates a default object on first read when init has not loaded a file. init assigns the
        /// same static field, so after a successful init every read returns the loaded object.
        /// </summary>
        public static AddinConfig Instance
        {
            get
            {
                if (s_instance == null)
                {
                    lock (typeof(AddinConfig))
                    {
                        s_instance = new AddinConfig();
                    }
                }
                return s_instance;
            }
        }

        /// <summary>
        /// Returns false and leaves the instance untouched when the file is absent. Parse errors
        /// from the load are not caught here; AddinModule's initialize handler swallows them.
        /// </summary>
        public static bool init()
        {
            bool fileExists = false;
            var fileName = GetFileName();
            if (File.Exists(fileName))
            {
                s_instance = ObjectXmlSerializationHelper<AddinConfig>.load(fileName);
                fileExists = true;
            }
            return fileExists;
        }

        /// <summary>
        /// Stays null after loading a file that has no FeedItems element, because nothing in this
        /// class creates the list.
        /// </summary>
        private BindingList<FeedItem> m_feedItems;
        [XmlArray("FeedItems")]
        [XmlArrayItem("FeedItem")]
        public BindingList<FeedItem> FeedItems
        {
            get { return m_feedItems; }
            set { m_feedItems = value; }
        }

        private string m_helpUrl;
        public string HelpUrl
        {
            get { return m_helpUrl; }
            set { m_helpUrl = value; }
        }

        private string m_supportEmail;
        public string SupportEmail
        {
            get { return m_supportEmail; }
            set { m_supportEmail = value; }
        }

        /// <summary>
        /// These initializers are the values kept when the file lacks the matching element, since
        /// XmlSerializer only assigns the members it finds.
        /// </summary>
        private string m_logDirectoryName = "GARRALIN Caldera Toolkit";
        public string LogDirectoryName
        {
            get { return m_logDirectoryName; }
            set { m_logDirectoryName = value; }
        }

        private string m_loaderLogDirectoryName = "Add-in Express";
        public string LoaderLogDirectoryName
        {
            get { return m_loaderLogDirectoryName; }
            set { m_loaderLogDirectoryName = value; }
        }

        private bool m_showHiddenSheets = false;
        public bool ShowHiddenSheets
        {
            get { return m_showHiddenSheets; }
            set { m_showHiddenSheets = value; }
        }

        private bool m_autoDeselectFields;
        public bool AutoDeselectFields
        {
            get { return m_autoDeselectFields; }
            set { m_autoDeselectFields = value; }
        }

        private string m_mailServer;
        public string MailServer
        {
            get { return m_mailServer; }
        }

        /// <summary>
        /// Serialized as an xml:space attribute on the Config root element.
        /// </summary>
        [XmlAttribute("xml:space")]
        public string Space = "preserve";

        public static string GetFileName()
        {
            return Path.Combine(AddinHelper.AppPath, "addin_config.xml");
        }

        /// <summary>
        /// Does nothing when the file is missing, so it never creates a config file. It reads
        /// s_instance directly, so an instance must already exist. Only HelpUrl, SupportEmail,
        /// LoaderLogDirectoryName and the feed list are written; every other element keeps its
        /// current text.
        /// </summary>
        public static void saveXmlToFilePreserveFormatting()
        {
            var fileName = GetFileName();
            if (File.Exists(fileName))
            {
                var xDoc = XDocument.Load(fileName);
                updateElement(xDoc.Root, "HelpUrl", s_instance.HelpUrl);
                updateElement(xDoc.Root, "SupportEmail", s_instance.SupportEmail);
                updateElement(xDoc.Root, "LoaderLogDirectoryName", s_instance.LoaderLogDirectoryName);
                updateFeedItems(xDoc.Root);
                xDoc.Save(fileName);
            }
        }

        /// <summary>
        /// An existing element keeps its position and the whitespace around it. A missing one is
        /// appended after the parent's last node with one tab of indent.
        /// </summary>
        protected static void updateElement(XElement parent, string name, string value)
        {
            var ele = parent.Element(name);
            if (ele != null)
                ele.SetValue(value);
            else
                addNewElement(parent, name, value);
        }

        /// <summary>
        /// Example: level 2 adds "\t\t", then the element, then a newline, so the element sits on
        /// its own line indented by two tabs.
        /// </summary>
        protected static XElement addNewElement(XElement parent, string name, string value, int level = 1)
        {
            for (int i = 0; i < level; i++)
            {
                var text = new XText("\t");
                parent.Add(text);
            }
            var ele = new XElement(name, value);
            parent.Add(ele);
            var newlineText = new XText(Environment.NewLine);
            parent.Add(newlineText);
            return ele;
        }

        /// <summary>
        /// Rebuilds the list from scratch. All child nodes, whitespace included, are removed; then
        /// come a newline, one line per item at two tabs, and a final tab, so the closing FeedItems
        /// tag lines up at one tab.
        /// </summary>
        protected static void updateFeedItems(XElement parent)
        {
            var name = "FeedItems";
            var feedItemsEle = parent.Element(name);
            if (feedItemsEle != null)
                feedItemsEle.RemoveNodes();
            else
                feedItemsEle = addNewElement(parent, name, string.Empty);

            var text = new XText(Environment.NewLine);
            feedItemsEle.Add(text);

            // FeedItems is null when the loaded file had no FeedItems element; the list is then
            // written empty.
            if (Instance.FeedItems != null)
            {
                foreach (var fi in Instance.FeedItems)
                {
                    var ele = addNewElement(feedItemsEle, "FeedItem", string.Empty, 2);
                    // XAttribute throws on a null value, so an item with a null Url or DisplayName
                    // stops the method before xDoc.Save runs.
                    ele.Add(new XAttribute("url", fi.Url));
                    ele.Add(new XAttribute("displayName", fi.DisplayName));
                }
            }

            text = new XText("\t");
            feedItemsEle.Add(text);
        }

        /// <summary>
        /// GetHelpUrl matches these as case-sensitive prefixes of the trimmed URL.
        /// </summary>
        private static readonly string[] s_defaultLiveChatLinks = { 
            @"https://caldera.force.com",
            @"https://caldera.secure.force.com",
            @"https://obrenex.force.com",
            @"https://obrenex.secure.force.com" };

        //  Override the URL on sveral conditions:
        //  -  If the URL is the Caldera LiveChat, add email and product parameters.
        public String GetHelpUrl(String email = null)
        {
            var parameters = new Dictionary<String, String>();
            var url = HelpUrl;
            // ************************
            // Add support for adding email and product in the URL
            // ************************
            if (HelpUrl != null)
            {
                url = HelpUrl.Trim();
                if ((s_defaultLiveChatLinks.Any(supportedUrl => url.StartsWith(supportedUrl))))
                {
                    url = URLPath.RemoveParametersFromUrl(url, new List<string> { "buttonOrigin", "suppliedProduct" });
                    parameters.Add("buttonOrigin", "WELMEDEX");
                    parameters.Add("suppliedEmail", email);
                    parameters.Add("suppliedProduct", "SFT");
                }
            }

            // Add the parameters.
            return URLPath.AppendQueryToUrl(url, parameters); ;
        }

        private static AddinConfig s_instance = null;

    }
}
