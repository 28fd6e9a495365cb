/*
 * Process-wide cache of parsed XML documents fetched from URLs, kept as one LRUCache per
 * configured source name. load maps each XMLDataKey to a source config and a source key (by
 * default the substituted URL). Hits are served from that source's cache, and misses are batched
 * through URLLoader, whose completion callback parses the stream in loadXMLData and stores the
 * result back in the cache. Failures are reported by adding codes to the key's Errors list, and
 * such keys are left out of the returned dictionary. A timer started in the constructor
 * periodically calls clear, which drops or reloads entries older than the source's DataFrequency.
 */
using System;

using System.Collections.Generic;

using System.Threading;
using System.Xml;
using System.Xml.XPath;
using System.Net;
using System.IO;
using Sollavo.Util.Logging;

using Sollavo.Util.BaseTypes;
using Sollavo.Util.Locking;
using Sollavo.Util.Web;

namespace Sollavo.Util.Cache.XML
{
    

    public class XMLDataCache 
	{
		private static XMLDataCache s_instance = null;

        /// <summary>
        /// Equality and hashing use only the Key string, so different XMLDataKey objects that map
        /// to the same source key share one cache entry. DataKey rides along so clear can reload
        /// the entry.
        /// </summary>
        private class CacheKey
        {
            public XMLDataKey DataKey { get; set; }
            public string Key { get; set; }

            public override bool Equals(object obj)
            {
                CacheKey comparedKey = obj as CacheKey;
                return comparedKey != null && Key.Equals(comparedKey.Key);
            }

            public override int GetHashCode()
            {
                return Key.GetHashCode();
            }
        }

        private class CacheItem
        {
            public XMLData Data { get; set; }
            /// <summary>
            /// Set when the document is stored; clear compares it against the source's
            /// DataFrequency.
            /// </summary>
            public DateTime LastRefreshTime { get; set; }
        }

        private class Cache : LRUCache<CacheKey, CacheItem>
        {
            public DateTime LastRefreshTime { get; set; }

            public Cache( int capacity ) : base(capacity)
            {
                LastRefreshTime = DateTime.UtcNow;
            }
        }

        [NonSerialized()]
        private Timer m_refreshTimer;
        /// <summary>
        /// Per-source caches keyed by source config name. The map is guarded by locking itself, and
        /// each Cache is locked on its own for its contents; getCache and clear take the map lock
        /// before a cache lock.
        /// </summary>
        private Dictionary<string, Cache> m_cacheMap = new Dictionary<string, Cache>();
        /// <summary>
        /// Timer period used when CacheRefreshTimerPeriod is zero or negative.
        /// </summary>
        private static readonly TimeSpan DEFAULT_CACHE_CHECK_PERIOD = new TimeSpan(0, 30, 0);


        /// <summary>
        /// One pending fetch. URLLoader calls OnCreate to build the request and OnComplete with the
        /// outcome, and load reads Data afterwards.
        /// </summary>
        private class XMLRequestItem : URLLoader.IWebRequestItem
        {
            public int Id { get; set; }
            public string Url { get; set; }
            public XMLDataKey Key { get; set; }
            public XMLDataSourceConfig Config { get; set; }
            public XMLData Data { get; set; }

            /// <summary>
            /// HTTP and file requests are both marked as XML GET requests. For HTTP, the configured
            /// UserAgent is appended to any existing value or used on its own.
            /// </summary>
            public WebRequest OnCreate(URLLoader.IWebRequestItem requestItem)
            {
                WebRequest request = HttpWebRequest.Create(Url);
                if (request is HttpWebRequest)
                {
                    HttpWebRequest httpWebRequest = request as HttpWebRequest;
                    httpWebRequest.ContentType = "application/xml";
                    httpWebRequest.Method = "GET";

                    if (!string.IsNullOrEmpty(XMLDataConfig.getInstance().UserAgent))
                    {
                        if (!string.IsNullOrEmpty(httpWebRequest.UserAgent))
                        {
                            httpWebRequest.UserAgent = httpWebRequest.UserAgent + XMLDataConfig.getInstance().UserAgent;
                        }
                        else
                        {
                            httpWebRequest.UserAgent = XMLDataConfig.getInstance().UserAgent;
                        }
                    }
                }
                else if (request is FileWebRequest)
                {
                    (request as FileWebRequest).ContentType = "application/xml";
                    (request as FileWebRequest).Method = "GET";
                }

                string proxyAddress = XMLDataConfig.getInstance().ProxyAddress;
                if (!string.IsNullOrEmpty(proxyAddress))
                {
                    // The true argument makes the proxy bypass local addresses.
                    WebProxy proxy = new WebProxy(proxyAddress, true);
                    request.Proxy = proxy;
                }

                // WebRequest.Timeout is in milliseconds, so the config default of 60000 gives 60
                // seconds.
                request.Timeout = XMLDataConfig.getInstance().RequestTimeout;

                return request;
            }

            public void OnComplete(URLLoader.WebRequestCallbackState callbackState)
            {
                WebResponse response = callbackState.WebResponse;
                WebExceptionStatus status = WebExceptionStatus.Success;

                if (callbackState.Exception != null)
                {
                    // A WebException carries the failure status and, for HTTP errors, the error
                    // response whose status code is classified below.
                    WebException webException = callbackState.Exception as WebException;
                    if (webException != null)
                    {
                        response = webException.Response;
                        status = webException.Status;
                    }
                }

                if (status != WebExceptionStatus.Success)
                {
                    HttpStatusCode statusCode = HttpStatusCode.OK;
                    // Only protocol errors with an HTTP response are sorted by status code: 404
                    // gives NOT_FOUND, 401 and 403 give NO_PERMISSION, and any other code gives
                    // SERVER_ERROR. Timeouts and other transport failures also give SERVER_ERROR.
                    if (status == WebExceptionStatus.ProtocolError && response is HttpWebResponse)
                    {
                        statusCode = ((HttpWebResponse)response).StatusCode;
                        switch (statusCode)
                        {
                            case HttpStatusCode.NotFound:
                                Key.Errors.Add( XMLDataKey.Error.NOT_FOUND );
                                break;

                            case HttpStatusCode.Unauthorized:
                            case HttpStatusCode.Forbidden:
                                Key.Errors.Add( XMLDataKey.Error.NO_PERMISSION);
                                break;

                            default:
                                Key.Errors.Add( XMLDataKey.Error.SERVER_ERROR);
                                break;
                        }
                    }
                    else
                    {
                        Key.Errors.Add( XMLDataKey.Error.SERVER_ERROR);
                    }

                    // The warning is logged only when a response exists; failures without one just
                    // add their error code.
                    if (response != null)
                    {
                        LogHelper.log(string.Format("Error loading URL: Id {0}, Status {1}, StatusCode {2}, Type {3}, Length {4}, Duration {5}", Id, status, statusCode, response.ContentType, response.ContentLength, callbackState.RequestTimeSpan.TotalMilliseconds), LogLevel.WARNING);
                    }
                }
                else
                {
                    using (Stream responseStream = callbackState.ResponseStream )
                    {
                        // Parsing also stores the document in the cache. If parsing fails, Data
                        // stays null and the key gets DATA_ERROR.
                        Data = XMLDataCache.getInstance().loadXMLData(Key, Config, responseStream);
                    }
                }
            }
        }

        public XMLDataCache()
        {
            // Created stopped and then started with no delay, so the first cache check runs
            // straight away on a thread-pool thread.
            m_refreshTimer = new Timer(onCheckForChanges, null, Timeout.Infinite, Timeout.Infinite);
           
            startTimer(TimeSpan.Zero);
        }

		static int s_uniqueId = 0;

        /// <summary>
        /// Returns the value from before the increment, so ids start at 0.
        /// </summary>
        private static int GetUniqueId()
        {
			int tmp = s_uniqueId;
			Interlocked.Increment( ref s_uniqueId );
			return tmp;
		}

        /// <summary>
        /// Double-checked locking on the type object creates the single shared instance on first
        /// use.
        /// </summary>
        public static XMLDataCache getInstance( )
		{
			if ( s_instance == null )
			{
				lock( typeof(XMLDataCache) )
				{
					if ( s_instance == null )
					{
						s_instance = new XMLDataCache();						
					}
				}
			}

			return s_instance;
		}

        /// <summary>
        /// Passing useCache false skips the lookup, but fetched data is still stored in the cache;
        /// clear uses this to refresh entries.
        /// </summary>
        public IDictionary<XMLDataKey, XMLData> load(IEnumerable<XMLDataKey> keys, bool useCache = true)
        {

            Dictionary<XMLDataKey, XMLData> rtnValue = new Dictionary<XMLDataKey, XMLData>();
            List<XMLRequestItem> requestItemList = new List<XMLRequestItem>();

            foreach (XMLDataKey key in keys)
            {              
               
                XMLDataSourceConfig config = XMLDataConfig.getInstance().getXMLConfig(key.Namespace);

                if (config == null)
                {
                    LogHelper.log(string.Format("XML Source {0} not found.", key.Namespace), LogLevel.WARNING);
                    key.Errors.Add(XMLDataKey.Error.MISSING_SOURCE_CONFIG_ERROR);
                }
                else
                {
                    string sourceKey = getSourceKey(config, key);
                    XMLData data = null;

                    if (useCache)
                    {
                        CacheKey cacheKey = new CacheKey()
                        {
                            Key = sourceKey,
                            DataKey = key,
                        };

                        // Passing true empties this source's existing cache when MaxCacheSize is
                        // zero or less, so such sources always miss here and are fetched again.
                        Cache cache = getCache(config, true);

                        if (cache != null)
                        {
                            lock (cache)
                            {
                                CacheItem cacheItem = null;

                                if (cache.TryGetValue(cacheKey, out cacheItem))
                                {
                                    data = cacheItem.Data;
                                }
                            }
                        }
                    }

                    if (data == null)
                    {
                        string dataUrl = getDataUrl(config, key);    

                        requestItemList.Add(new XMLRequestItem() { Id = GetUniqueId(), Url = dataUrl, Key = key, Config = config });
                    }
                    else
                    {
                        rtnValue.Add(key, data);
                    }
                }
            }

            if ( requestItemList.Count > 0 )
            {
                // All misses are fetched in one batch. Results are read as soon as Load returns,
                // so an item counts only if its OnComplete has set Data by then.
                URLLoader.Load(requestItemList);

                foreach(XMLRequestItem requestItem in requestItemList)
                {
                    if ( requestItem.Data != null )
                    {
                        rtnValue.Add( requestItem.Key, requestItem.Data);
                    }
                }
            }  

            return rtnValue;
        }


        

        public XMLData getCachedData(XMLDataKey dataKey)
        {
            XMLData data = null;

            XMLDataSourceConfig config = XMLDataConfig.getInstance().getXMLConfig(dataKey.Namespace);
            if (config == null)
            {
                return null;
            }
            string sourceKey = getSourceKey(config, dataKey);
            Cache cache = getCache(config);

            if (cache != null)
            {
                CacheItem cacheItem = null;
                CacheKey cacheKey = new CacheKey()
                {
                    Key = sourceKey,
                    DataKey = dataKey
                };
                lock (cache)
                {
                    if (cache.TryGetValue(cacheKey, out cacheItem))
                    {
                        data = cacheItem.Data;
                    }
                }
            }
            
            return data;
        }

        /// <summary>
        /// Each entry of the key's dictionary replaces a {name} placeholder, matched ignoring case;
        /// entries with null values are skipped, so their placeholders stay. Example: Url
        /// "data/{Id}.xml" with Id = 7 gives "data/7.xml".
        /// </summary>
        public virtual string getDataUrl(XMLDataSourceConfig config, XMLDataKey dataKey)
        {
            string url = config.Url;
            // Substitute any parameters for the url
            foreach (string key in dataKey.Dictionary.Keys)
            {
                Object value = dataKey.Dictionary[key];
                if (value != null)
                {
                    url = StringUtils.replace(url, "{" + key + "}", value.ToString(), StringComparison.OrdinalIgnoreCase);
                }
            }

            return url;
        }

        /// <summary>
        /// With no sourceName every source is checked; otherwise only the source whose name matches
        /// ignoring case. forceClear treats every item as stale.
        /// </summary>
        public void clear(string sourceName = null, bool forceClear = false)
        {
            // Save item keys than need refreshing so we can get them outside of
            // the lock as that could take a while and we don't want to block other threads
            List<XMLDataKey> cacheItemsToRefreshList = new List<XMLDataKey>();
            
            lock (m_cacheMap)
            {
                foreach (string key in m_cacheMap.Keys)
                {
                    if (string.IsNullOrEmpty(sourceName) ||
                         sourceName.Equals(key, StringComparison.OrdinalIgnoreCase)
                       )
                    {
                        // Caches whose source is no longer in the config are left untouched.
                        XMLDataSourceConfig sourceConfig = XMLDataConfig.getInstance().getXMLConfig(key);
                        if (sourceConfig != null)
                        {
                            Cache sourceCache = m_cacheMap[key];
                            DateTime currentTime = DateTime.UtcNow;

                            // Get a list of keys to expire so we don't modify the cache while iterating
                            IList<CacheKey> keysToExpire = new List<CacheKey>();

                            lock (sourceCache)
                            {
                                foreach (CacheKey cacheKey in sourceCache.Keys)
                                {
                                    CacheItem cacheItem = sourceCache[cacheKey];

                                    // An item is stale once LastRefreshTime plus DataFrequency
                                    // seconds is at or before now. With DataFrequency 300, an item
                                    // refreshed 300 seconds ago qualifies and one refreshed 299
                                    // seconds ago does not.
                                    if (forceClear || ( cacheItem != null && cacheItem.LastRefreshTime + TimeSpan.FromSeconds(sourceConfig.DataFrequency) <= currentTime ) )
                                    {
                                        // Auto-refreshing sources keep the stale entry until the
                                        // reload overwrites it; other sources lose it here.
                                        if (sourceConfig.AutoRefreshCache)
                                        {
                                            cacheItemsToRefreshList.Add(cacheKey.DataKey);
                                        }
                                        else
                                        {
                                            keysToExpire.Add( cacheKey );
                                        }
                                    }
                                }

                                // Remove the expired items if data is never refreshed.. otherwise it will eventually grow
                                if ( keysToExpire.Count > 0 )
                                {
                                    LogHelper.log( string.Format("Removing {0} {1} items from cache", keysToExpire.Count, key), LogLevel.INFO );
                                }

                                foreach( CacheKey keyToExpire in keysToExpire )
                                {
                                    sourceCache.Remove(keyToExpire);
                                }
                            }
                           
                        }
                    }                    
                }
            }

            // Once all Items have been removed from the cache reload all of the out of date keys so that
            // the cache is up to date with the newest data
            if (cacheItemsToRefreshList.Count > 0)
            {
                LogHelper.log(string.Format("Refreshing {0} items in cache", cacheItemsToRefreshList.Count), LogLevel.INFO);
                
                // Reloading with useCache false bypasses the stale entries, and loadXMLData
                // replaces them. This runs after all locks have been released.
                load(cacheItemsToRefreshList, false);                
            }
        }

        /// <summary>
        /// The cache identity defaults to the substituted URL; an override can make different URLs
        /// share or split entries.
        /// </summary>
        protected virtual string getSourceKey(XMLDataSourceConfig config, XMLDataKey dataKey)
        {
            return getDataUrl(config, dataKey);
        }

        private XMLData loadXMLData( XMLDataKey dataKey, XMLDataSourceConfig config, Stream xmlStream)
        {
            XMLData data = null;

            try
            {
                XPathDocument document;
                // DTDs are ignored and no resolver is set, so the reader loads no external
                // entities.
                XmlReaderSettings readerSettings = new XmlReaderSettings() { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
                using (XmlReader reader = XmlReader.Create(xmlStream, readerSettings))
                {
                    document = new XPathDocument(reader);
                }
                XPathNavigator documentNavigator = document.CreateNavigator();
                // Namespaces are read from the first element, where the document's top-level
                // declarations are in scope.
                documentNavigator.MoveToFollowing(XPathNodeType.Element);

                IDictionary<String, String> namespaceDictionary = documentNavigator.GetNamespacesInScope(System.Xml.XmlNamespaceScope.All);

                XmlNamespaceManager nsmgr = new XmlNamespaceManager(documentNavigator.NameTable);
                foreach (string key in namespaceDictionary.Keys)
                {
                    // XPath 1.0 cannot match unprefixed names in a default namespace. The default
                    // namespace is therefore registered under the source's DefaultNamespace prefix
                    // for configured paths to use.
                    string nsKey = string.IsNullOrEmpty(key) ? config.DefaultNamespace : key;
                    nsmgr.AddNamespace(nsKey, namespaceDictionary[key]);
                }

                XSLDynamicContext context = new XSLDynamicContext( nsmgr );

                // XMLData expects the navigator at the document root, so it is moved back from the
                // first element.
                documentNavigator.MoveToRoot();

                
                if (documentNavigator != null)
                {
                    try
                    {
                        
                        data = new XMLData(documentNavigator, config, context);

                        Cache cache = getCache(config);
                        if (cache != null)
                        {
                            CacheItem cacheItem = new CacheItem() { Data = data, LastRefreshTime = DateTime.UtcNow };
                            lock (cache)
                            {
                                string key = getSourceKey(config, dataKey);

                                CacheKey cacheKey = new CacheKey()
                                {
                                    Key = key,
                                    DataKey = dataKey
                                };

                                // An existing entry is replaced rather than added, which is how a
                                // reload overwrites stale data.
                                if (cache.ContainsKey(cacheKey))
                                {
                                    cache[cacheKey] = cacheItem;
                                }
                                else
                                {
                                    cache.Add(cacheKey, cacheItem);
                                }
                            }
                            
                        }
                        
                    }
                    catch (Exception e)
                    {
                        LogHelper.log(e);
                        LogHelper.log(string.Format("Failed to get initialise XML Data from xml {0}", config.Name), LogLevel.WARNING);
                        dataKey.Errors.Add(XMLDataKey.Error.DATA_ERROR);
                        
                    }
                }

            }
            catch (Exception e)
            {
                // Any read or parse error leaves data null and records DATA_ERROR on the key.
                LogHelper.log(e);
                dataKey.Errors.Add(XMLDataKey.Error.DATA_ERROR);
            }

            return data;

        }



        /// <summary>
        /// Creates the source's cache on first request with a capacity of at least 1, so
        /// MaxCacheSize 50 gives 50 while 0 or -5 give 1. With clearIfDisabled, an existing cache
        /// for a source whose MaxCacheSize is zero or less is emptied.
        /// </summary>
        private Cache getCache(XMLDataSourceConfig sourceConfig,  bool clearIfDisabled = false)
        {
            Cache cache = null;

            lock (m_cacheMap)
            {
                bool cacheExists = m_cacheMap.TryGetValue(sourceConfig.Name, out cache);

                if ( cacheExists && clearIfDisabled && sourceConfig.MaxCacheSize <= 0)
                {
                    lock (cache)
                    {
                        cache.Clear();
                    }
                }
                if (!cacheExists)
                {
                    int capacity = Math.Max(1, sourceConfig.MaxCacheSize);
                    if (capacity > 0)
                    {
                        cache = new Cache(capacity);
                        m_cacheMap.Add(sourceConfig.Name, cache);
                    }
                }

            }

            return cache;


        }



        /// <summary>
        /// The timer is stopped while the check runs and restarted in finally with a full-period
        /// delay. A slow clear therefore never overlaps the next run, and a thrown exception still
        /// reschedules the timer.
        /// </summary>
        private void onCheckForChanges(Object state)
        {
            Lock.getLock(this);

            try
            {
                stopTimer();

                if (IsEnabled)
                {

                    clear();

                }

            }
            catch (Exception e)
            {
                LogHelper.log(e);
            }
            finally
            {
                startTimer(TimerPeriod);
                Lock.releaseLock(this);
            }

        }

        /// <summary>
        /// CacheRefreshTimerPeriod is in seconds: 60 gives one minute, and 0 or less gives the
        /// 30-minute default.
        /// </summary>
        private TimeSpan TimerPeriod
        {
            get
            {
                int period = XMLDataConfig.getInstance().CacheRefreshTimerPeriod;

                if (period <= 0)
                {
                    return DEFAULT_CACHE_CHECK_PERIOD;
                }
                else
                {
                    return new TimeSpan(0, 0, period);
                }
            }
        }

        private void startTimer(TimeSpan delayPeriod)
        {
            if (m_refreshTimer != null)
            {

                // Sets both the due time and the repeat interval; each callback stops and restarts
                // the timer anyway.
                m_refreshTimer.Change(delayPeriod, TimerPeriod);

            }
        }

        private void stopTimer()
        {
            if (m_refreshTimer != null)
            {
                m_refreshTimer.Change(Timeout.Infinite, Timeout.Infinite);
            }
        }

        private bool IsEnabled
        {
            get
            {
                // A zero or negative period keeps the timer running but makes each tick skip
                // clear.
                return XMLDataConfig.getInstance().CacheRefreshTimerPeriod > 0;
            }
        }


    }
}
