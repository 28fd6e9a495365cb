using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Web;
using System.Xml.Linq;
using System.Xml.Serialization;

namespace Sollavo.TalvelixComAddin.DataModel
{
    /// <summary>
    /// A news feed offered in the News tab (addin_config.xml: FeedItems/FeedItem).
    /// </summary>
    public class FeedItem
    {
        [XmlAttribute("url")]
        public string Url { get; set; }

        [XmlAttribute("displayName")]
        public string DisplayName { get; set; }
    }

    /// <summary>
    /// One news item of a feed.
    /// </summary>
    public struct RssItem
    {
        public string Title { get; set; }
        public string Link { get; set; }
        public string Description { get; set; }
        public DateTime? PubDate { get; set; }

        /// <summary>The day the item was published.</summary>
        public DateTime? ShortPubDate
        {
            get { return PubDate.HasValue ? PubDate.Value.Date : (DateTime?)null; }
        }
    }

    /// <summary>
    /// A feed as read: its items, or the reason it could not be read.
    /// </summary>
    public class RssFeed
    {
        public RssFeed()
        {
            Items = new List<RssItem>();
        }

        public string Title { get; set; }
        public List<RssItem> Items { get; private set; }
        public string ErrorMessage { get; set; }
    }

    public class RssReaderErrorEventArgs : EventArgs
    {
        public RssReaderErrorEventArgs(string message)
        {
            Message = message;
        }

        public string Message { get; private set; }
    }

    /// <summary>
    /// Reads RSS 2.0 feeds (or, in RdfMode, RSS 1.0 RDF feeds) and renders an item as HTML.
    /// </summary>
    public class RssReader
    {
        public event RssReaderErrorEventHandler Error;

        public bool RdfMode { get; set; }

        /// <summary>
        /// Reads the feed at the url. A feed that can't be read comes back with its ErrorMessage
        /// set, and Error is raised with it.
        /// </summary>
        public RssFeed Retrieve(string url)
        {
            RssFeed feed = new RssFeed();
            try
            {
                XDocument doc;
                using (WebClient client = new WebClient())
                using (Stream stream = client.OpenRead(url))
                {
                    doc = XDocument.Load(stream);
                }

                // RSS 2.0 keeps its items in channel; RDF keeps them beside the channel.
                XElement channel = doc.Root.Elements().FirstOrDefault(e => e.Name.LocalName == "channel");
                if (channel == null)
                {
                    throw new FormatException("The feed has no channel.");
                }
                feed.Title = Child(channel, "title");
                foreach (XElement item in (RdfMode ? doc.Root : channel).Elements().Where(e => e.Name.LocalName == "item"))
                {
                    feed.Items.Add(new RssItem
                    {
                        Title = Child(item, "title"),
                        Link = Child(item, "link"),
                        Description = Child(item, "description"),
                        PubDate = ParseDate(Child(item, RdfMode ? "date" : "pubDate")),
                    });
                }
            }
            catch (Exception ex)
            {
                feed.ErrorMessage = string.Format("The feed {0} could not be read: {1}", url, ex.Message);
                if (Error != null)
                {
                    Error(this, new RssReaderErrorEventArgs(feed.ErrorMessage));
                }
            }
            return feed;
        }

        /// <summary>
        /// The item as a page: the template with %ITEM% replaced by the prefix (its %TITLE%,
        /// %DATE% and %LINK% filled in) followed by the item's description.
        /// </summary>
        public static string CreateHtmlItem(RssItem item, string template, string prefix)
        {
            string heading = (prefix ?? string.Empty)
                .Replace("%TITLE%", HttpUtility.HtmlEncode(item.Title ?? string.Empty))
                .Replace("%DATE%", item.PubDate.HasValue ? item.PubDate.Value.ToString("f", CultureInfo.CurrentCulture) : string.Empty)
                .Replace("%LINK%", HttpUtility.HtmlAttributeEncode(item.Link ?? string.Empty));
            string body = heading + (item.Description ?? string.Empty);
            return string.IsNullOrEmpty(template) ? body : template.Replace("%ITEM%", body);
        }

        private static string Child(XElement parent, string localName)
        {
            XElement child = parent.Elements().FirstOrDefault(e => e.Name.LocalName == localName);
            return child == null ? null : child.Value.Trim();
        }

        /// <summary>RFC 822 dates (RSS 2.0) and ISO 8601 dates (RDF); null when absent or unreadable.</summary>
        private static DateTime? ParseDate(string text)
        {
            DateTime date;
            if (string.IsNullOrEmpty(text))
            {
                return null;
            }
            string[] formats = { "ddd, d MMM yyyy HH:mm:ss zzz", "ddd, d MMM yyyy HH:mm:ss 'GMT'", "d MMM yyyy HH:mm:ss zzz", "yyyy-MM-dd'T'HH:mm:ssK", "yyyy-MM-dd" };
            string trimmed = System.Text.RegularExpressions.Regex.Replace(text.Trim(), @"([+-]\d\d)(\d\d)$", "$1:$2");
            if (DateTime.TryParseExact(trimmed, formats, CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out date)
                || DateTime.TryParse(text, CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
            {
                return date;
            }
            return null;
        }
    }
}
