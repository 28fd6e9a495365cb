/*
 * Carries one feed's settings read from XML plus its runtime read state, which serialization
 * ignores and the consumer updates after each fetch. ReloadDelaySeconds folds the error back-off
 * into the delay it reports.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.RSS
{
    public class RssFeedConfig 
    {
		private string m_feedUrl;
		private string m_feedName = "Unknown";
		private int    m_reloadDelay;
		private int    m_timeout = 30;
		private DateTime m_lastReadTime = DateTime.MinValue;
		private int    m_readErrorDelayMinutes = 20;
		private bool   m_readErrorOccurred;

        [XmlElement("FeedUrl")]
        public string FeedUrl 
		{ 
			get
			{
				return m_feedUrl;
			}
			set
			{
				m_feedUrl = value;
			}
		}

        [XmlElement("FeedName")]
        public string FeedName 
		{ 
			get
			{
				return m_feedName;
			}
			set
			{
				m_feedName = value;
			}
		}

        [XmlElement("ReloadDelaySeconds")]
        public int ReloadDelaySeconds 
		{ 
			// While ReadErrorOccurred is set, the reported delay is lengthened: with 300
			// configured and ReadErrorDelayMinutes 20, it returns 300 + 20 * 60 = 1500.
			get
			{
				if (!m_readErrorOccurred)
				{
					return m_reloadDelay;
				}
				else
				{
					return m_reloadDelay + (m_readErrorDelayMinutes * 60);
				}
			}
			set
			{
				m_reloadDelay = value;
			}
		}

        [XmlElement("TimeoutSeconds")]
        public int TimeoutSeconds 
		{ 
			get
			{
				return m_timeout;
			}
			set
			{
				// Negative values are clamped to 0; the consumer multiplies this by 1000 to get
				// the request timeout in milliseconds.
				m_timeout = Math.Max(0, value);
			}
		}

        [XmlElement("ReadErrorDelayMinutes")]
        public int ReadErrorDelayMinutes 
		{ 
			get
			{
				return m_readErrorDelayMinutes;
			}
			set
			{
				m_readErrorDelayMinutes = Math.Max(0, value);
			}
		}

        [XmlIgnore]
        public DateTime LastReadTime
        {
        	get
			{
				return m_lastReadTime;
			}
			set
			{
				m_lastReadTime = value;
			}
        }

        [XmlIgnore]
        public bool ReadErrorOccurred
        {
        	get
			{
				return m_readErrorOccurred;
			}
			set
			{
				m_readErrorOccurred = value;
			}
        }
    }
}
