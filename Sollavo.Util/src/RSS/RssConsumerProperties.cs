/*
 * Holds the configured RSS feeds keyed by FeedName. They are exposed to XML serialization as
 * repeated RssFeed elements through an array property that rebuilds the dictionary when set.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

namespace Sollavo.Util.RSS
{
    public class RssConsumerProperties
    {
	    private Dictionary<string, RssFeedConfig> m_rssFeeds = new Dictionary<string, RssFeedConfig>();

        [XmlElement(ElementName="RssFeed")]
        public RssFeedConfig[] RssFeedsArray 
		{
			get
			{
				RssFeedConfig[] feeds = new RssFeedConfig[m_rssFeeds.Count];
				int i = 0;
				foreach (RssFeedConfig feed in m_rssFeeds.Values)
				{
					feeds[i++] = feed;
				}
				return feeds;
			}
			set
			{
				// Each set replaces the whole map. A duplicate FeedName makes Dictionary.Add
				// throw, and a null array leaves the map empty.
				m_rssFeeds = new Dictionary<string,RssFeedConfig>();
				if (value != null)
				{
					for (int i =0;i<value.Length;i++)
					{
						m_rssFeeds.Add(value[i].FeedName, value[i]);
					}
				}
			}
        }

		[XmlIgnore]
        public Dictionary<string, RssFeedConfig> RssFeeds
        {
			get
			{
				return m_rssFeeds;
			}
    	}
    }
}
