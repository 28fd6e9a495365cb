/*
 * Fetches RSS 2.0 and RDF feeds over HTTP and caches their items per configured feed name. The
 * public getRssItems finds the feed in the consumer properties and serves the cached list under a
 * lock. It refetches only once the feed's LastReadTime plus ReloadDelaySeconds has passed. A
 * refetch runs the private overload, which downloads and parses the XML, picks a parser by the
 * root element, and turns each item element into an RssItem through loadRssItem. The cache
 * dictionary and each RssFeedConfig's read state are changed here only while the lock is held.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Xml;

using NSpring.Logging;
using Sollavo.Util.Locking;
using Sollavo.Util.Scheduling;
using System.Net.Security;
using Sollavo.Util;

namespace Sollavo.Util.RSS
{
    public class RssConsumer
    {
        private RssConsumerProperties m_consumerProperties;
        DateTime m_lastReadTime = DateTime.Now;
        /// <summary>
        /// Holds the last successfully parsed items per feed name; an entry holds an empty list
        /// from a feed's first request until a fetch succeeds.
        /// </summary>
        Dictionary<string, List<RssItem>> m_rssItemsMap = new Dictionary<string,List<RssItem>>();

        public RssConsumer(RssConsumerProperties properties)
        {
            m_consumerProperties = properties;

        }

        /// <summary>
        /// Throws ApplicationException for a name that is not configured. A reload stores a new
        /// list, and lists returned earlier are not changed. A failed read is swallowed:
        /// the old items stay, ReadErrorOccurred is set, and the next reload waits longer. A first
        /// read that fails returns an empty list.
        /// </summary>
        public List<RssItem> getRssItems(string rssFeedName)
        {
            // Checked before the lock is taken, so an unknown name never touches the cache.
            if (!m_consumerProperties.RssFeeds.ContainsKey(rssFeedName))
            {
                throw new ApplicationException("Unsupported Rss Feed " + rssFeedName);
            }
            RssFeedConfig rssFeedConfig = m_consumerProperties.RssFeeds[rssFeedName];
            List<RssItem> retItems = null;

            // Released in the finally block, so the map is changed under the lock.
            Lock.getLock(this);
            try
            {
                // The empty list is stored in the map, not just returned, so later calls find an
                // entry even when the first fetch fails.
                if (!m_rssItemsMap.ContainsKey(rssFeedName))
                {
                    retItems = new List<RssItem>();
                    m_rssItemsMap.Add(rssFeedName, retItems);
                }
                else
                {
                    retItems = m_rssItemsMap[rssFeedName];
                }

                // A feed that has never been read has LastReadTime at DateTime.MinValue and is
                // fetched at once. Example: a read at 10:00:00 with a 300 second delay is reused
                // until 10:05:00. After a failure with ReadErrorDelayMinutes 20, the delay becomes
                // 300 + 1200 = 1500 seconds. It is still counted from the last successful read,
                // because LastReadTime is set only on success.
                if (rssFeedConfig.LastReadTime.AddSeconds(rssFeedConfig.ReloadDelaySeconds) < DateTime.Now)
                {
                    // The fetch happens before the swap, so if it throws, the cached items are
                    // left untouched.
                    List<RssItem> rssItemList = getRssItems(rssFeedConfig);
                    //Now that we know it loaded properly, replace the old list with the new
                    retItems = rssItemList;
                    m_rssItemsMap[rssFeedName] = retItems;
                    // Set only after a successful parse; the error flag is cleared in the same
                    // step, so ReloadDelaySeconds drops back to the plain delay.
                    rssFeedConfig.LastReadTime = DateTime.Now;
                    rssFeedConfig.ReadErrorOccurred = false;
                }
            }
            catch (Exception)
            {
                // Catches any failure from the fetch, including XML parse errors and unparseable
                // dates; retItems still holds the cached list chosen above.
                rssFeedConfig.ReadErrorOccurred = true;
            }
            finally
            {
                Lock.releaseLock(this);
            }
            return retItems;
        }

        private List<RssItem> getRssItems(RssFeedConfig rssFeedConfig)
        {
            List<RssItem> rssItems = new List<RssItem>();
            HttpWebRequest request = null;
            try
            {
                rssItems = new List<RssItem>();
                //Create the request object
                request = (HttpWebRequest)WebRequest.Create(rssFeedConfig.FeedUrl);
                request.Method = "GET"; //Only use GET         
                // Example: TimeoutSeconds 30 gives 30000 ms.
                request.Timeout = rssFeedConfig.TimeoutSeconds * 1000; //Units are Milliseconds.

                XmlDocument doc = new XmlDocument();
                // With no resolver, the document does not fetch external DTDs or entities while it
                // loads.
                doc.XmlResolver = null;

                //Load the rss through the request object
                doc.Load(request.GetResponse().GetResponseStream());
                                             
                // RDF roots hold their item elements as direct children, while RSS 2.0 nests them
                // under channel. The root's local name is uppercased, so rdf:RDF matches. Any
                // other root takes the RSS 2.0 path, which yields an empty list when
                // /rss/channel/item matches nothing.
                if (doc.DocumentElement != null && doc.DocumentElement.LocalName.ToUpper().Contains("RDF"))
                {
                    rssItems = this.getItemsFromRTF(doc);
                }
                else
                {
                    rssItems = this.getItemsFromRSS20(doc);
                }
            }
            finally
            {
                // Closing has its own try so that an exception here cannot replace the exception
                // already leaving the try block, or discard the parsed result.
                try
                {
                    if (request != null)
                    {
                        request.GetResponse().Close();
                    }
                }
                catch (Exception) { }
            }
            return rssItems;
        }

        private List<RssItem> getItemsFromRTF(XmlDocument doc)
        {
            return this.getItemsFromNodes(doc.DocumentElement.ChildNodes);
        }

        private List<RssItem> getItemsFromRSS20(XmlDocument doc)
        {
            //Find the list of 'item' tags only
            XmlNodeList nodes = doc.SelectNodes("/rss/channel/item");
            return this.getItemsFromNodes(nodes);
        }

        /// <summary>
        /// Filters by the name "item" because the RDF path passes every child of the root,
        /// including channel. Items without a title come back null and are skipped, so the result
        /// can be shorter than the number of item nodes.
        /// </summary>
        private List<RssItem> getItemsFromNodes(XmlNodeList nodes)
        {
            List<RssItem> items  = new List<RssItem>();
            foreach (XmlNode itemNode in nodes)
            {
                if (itemNode.Name.Equals("item"))
                {
                    RssItem rssItem = this.loadRssItem(itemNode);
                    if (rssItem != null)
                    {
                        items.Add(rssItem);
                    }
                }
            }
            return items;
        }

        /// <summary>
        /// Matches child elements by qualified name; when both author and dc:creator appear, the
        /// later one in document order wins. DateTime.Parse throws on an unreadable date, which
        /// aborts the whole feed read, not just this item.
        /// </summary>
        private RssItem loadRssItem(XmlNode itemNode)
        {
            RssItem item = new RssItem();
            foreach (XmlNode node in itemNode.ChildNodes)
            {
                switch (node.Name)
                {
                    case "title":
                        item.Title = node.InnerText;
                        break;
                    case "description":
                        item.Description = node.InnerText;
                        break;
                    case "link":
                        item.Link = node.InnerText;
                        break;
                    case "author":
                        item.Author = node.InnerText;
                        break;
                    case "published":
                    case "pub-date":
                    case "pubDate":
                    case "dc:date":
                        item.Published = DateTime.Parse(node.InnerText);
                        break;
                    case "dc:creator":
                        item.Author = node.InnerText;
                        break;
                }
            }
            // Items with a missing or empty title are dropped; Published keeps DateTime's default
            // when no date element is present.
            if (item.Title == null || item.Title == "")
            {
                item = null;
            }
            return item;
        }

        public void Exit()
        {

        }
    }

    public class RssItem : IRssItem
    {
        public int ID { get; set; }

        public string Title {get;set;}
        
        public string Link {get;set;}
        
        public string Description {get;set;}
        
        public string Author {get;set;}

        public DateTime Published { get; set; }
    }
}
