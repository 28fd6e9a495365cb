using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Runtime.Serialization;
using NSpring.Logging;
using System.IO;

namespace Sollavo.Util.Serialization {

    /// <summary>
    /// A cache that allows multiple threads in the same process to share fully initialized serialized objects.
    /// </summary>
    /// <typeparam name="TKey"></typeparam>
    /// <typeparam name="TData"></typeparam>
    public class RemoteSerializationCache<TKey,TData> 
    {
        #region Public Methods
       
        /// <summary>
        /// Gets the singleton for this cache. 
        /// </summary>        
        public static RemoteSerializationCache<TKey,TData> GetInstance()
        {
            return s_instance;
        }

        /// <summary>
        /// A singleton object.
        /// </summary>
        private static RemoteSerializationCache<TKey, TData> s_instance=new RemoteSerializationCache<TKey,TData>();

        /// <summary>
        /// Initialises the singleton object.
        /// </summary>
        /// <param name="enabled">True (default) if the caching is turned on.</param>
        /// <param name="mustUseContext">True (default) if retrievals can only be done from a
        /// remoting context</param>
        /// <param name="logger">Optional logger.</param>
        public void Initialise(bool enabled=true,bool mustUseContext=true,Logger logger=null)
        {
            m_cache.Clear();
            m_enabled = enabled;
            MustUseContext = mustUseContext;
            Logger = logger;
        }

        /// <summary>
        /// Returns true if this cache is enabled for use.
        /// </summary>
        public Boolean Enabled
        {
            get { return (m_enabled && (!MustUseContext || RemoteContextData.GetContext()!=null)); }
        }

        /// <summary>
        /// Gets/sets whether the cache is only enabled when a <see cref="RemoteContextData"/> is available.
        /// </summary>
        public Boolean MustUseContext
        {
            get;
            set;
        }
        
        /// <summary>
        /// Returns true if there is a cache entry for the current context with the
        /// specified key.
        /// </summary>
        /// <param name="dataKey">The key of the cached data object</param>
        /// <returns>True if the object is in the cache.</returns>
        public bool Contains(TKey dataKey)
        {
            bool result = false;

            RemoteContextData context = RemoteContextData.GetContext();
            string contextKey=String.Empty;
            if (context != null)
                contextKey = context.CallContextKey;
            
            Tuple<String, TKey> key = Tuple.Create<string, TKey>(contextKey, dataKey);

            lock (m_cache)
            {                                
                result = m_cache.ContainsKey(key);
            }

            return result;
        }

        /// <summary>
        /// Adds data to the cache or updates it during serialization.
        /// </summary>
        /// <remarks>
        /// The call must be made within a thread for which the <see cref="RemoteContextData"/> object
        /// has been allocate (i.e. on a cross-AppDomain call).  The cache entry is now current
        /// for the current <see cref="RemoteContextData"/> <see cref="RemoteContextData.ClientCallStartTime"/>.
        /// </remarks>
        /// <param name="dataKey">The key of cached data object</param>
        /// <param name="data">The data to add</param>
        /// <param name="info">The serialization context</param>
        /// <returns>True if the object added to the cache.</returns>
        public bool AddOrUpdate(TKey dataKey, TData data, SerializationInfo info = null)
        {
            
            bool result = false;
            if (!Enabled)
                return false;

            const string UPDATE_TIME = "contextUpdateTime";
            
            RemoteContextData context = RemoteContextData.GetContext();
            
            DateTime? updateTime = DateTime.UtcNow;
            
            String contextKey=String.Empty;
            if (context != null)
            {
                updateTime = context.ClientCallStartTime;                
                contextKey = context.CallContextKey;
            }

            Tuple<String, TKey> key = Tuple.Create<string, TKey>(contextKey, dataKey);
            Tuple<TData, DateTime> object2;
            

            lock (m_cache)
            {
                if (!m_cache.TryGetValue(key, out object2))
                {
                    // Need to add element to cache.
                    object2 = Tuple.Create<TData, DateTime>(data, updateTime.Value);
                    result = true;
                }
                else
                {
                    // Update
                    object2 = Tuple.Create<TData, DateTime>(object2.Item1, updateTime.Value);
                    m_cache.Remove(key);
                }
                m_cache.Add(key, object2);
                if (result)
                    Monitor.PulseAll(m_cache);
                if (info != null)
                    info.AddValue(UPDATE_TIME, updateTime.Value);

                if (result)
                    Log(Level.Debug, "RemoteSerializationCache", "Add to Cache - Key = {0}, Time = {1}",
                        key.ToString(), updateTime.Value.ToString("hh:mm:ss.fff"));
            }
            
            
            return result;
        }

        /// <summary>
        /// Adds an object instance to the cache from a deserializing operation,
        /// keeping any existing object from the original caching operation.
        /// </summary>
        /// <remarks>
        /// The call must be made within a thread for which the <see cref="RemoteContextData"/> object
        /// has been allocate (i.e. on a cross-AppDomain call) otherwise the context key will be empty.
        /// </remarks>
        /// <param name="dataKey">The cached data object key.</param>
        /// <param name="data">The data item to be cached.</param>
        /// <param name="info">The serialization context.</param>        
        public void Add(TKey dataKey,TData data, SerializationInfo info=null)
        {
            if (!Enabled)
                return;

            const string UPDATE_TIME="contextUpdateTime";           
            
            RemoteContextData context=RemoteContextData.GetContext();
                                    
            DateTime? updateTime = DateTime.UtcNow;
            
            string contextKey=String.Empty;

            // Look for updateTime
            if (context != null)
            {
                updateTime = context.ClientCallStartTime;
                contextKey = context.CallContextKey;
            }
            else if (info != null)
            {
                SerializationInfoEnumerator e = info.GetEnumerator();
                while(e.MoveNext())
                {
                    SerializationEntry entry = e.Current;
                    if (entry.Name.Equals(UPDATE_TIME, StringComparison.OrdinalIgnoreCase))
                    {
                        updateTime = (DateTime)entry.Value;
                        break;
                    }
                }
            }
            
            Tuple<string,TKey> key =Tuple.Create<string,TKey>(contextKey,dataKey);
            
            Tuple<TData,DateTime> object2=null;

            lock (m_cache)
            {
                if (m_cache.TryGetValue(key,out object2))
                {
                    // Update the time of the cache entry, keeping the existing object.
                    object2 = Tuple.Create<TData,DateTime>(object2.Item1, updateTime.Value);
                    m_cache.Remove(key);
                    m_cache.Add(key, object2);
                    return;
                }

                // First instance of data named in the cache.
                object2 = Tuple.Create<TData, DateTime>(data, updateTime.Value);
                m_cache.Add(key, object2);

                Monitor.PulseAll(m_cache);

                Log(Level.Debug, "RemoteSerializationCache", "Add to Cache - Key = {0}, Cache Item = {1}, Time = {2}",
                        key.ToString(), object2.Item1.ToString(), updateTime.Value.ToString("hh:mm:ss.fff"));
            }                        
        }

        /// <summary>
        /// Retrieves an object from the cache blocking until it is potentially available.
        /// </summary>
        /// <param name="dataKey">The key of the cache object.</param>
        /// <param name="info">The serialization context.</param>
        /// <returns></returns>        
        public TData Get(TKey dataKey, SerializationInfo info = null)
        {                        
            TData result = default(TData);

            if (!Enabled)
                return result;

            const string UPDATE_TIME = "contextUpdateTime";

            RemoteContextData context = RemoteContextData.GetContext();
            
            DateTime? updateTime = DateTime.UtcNow;

            string contextKey=String.Empty;

            if (context != null)
            {
                updateTime = context.ClientCallStartTime;
                contextKey = context.CallContextKey;
            }
            else if (info != null)
            {
                SerializationInfoEnumerator e = info.GetEnumerator();
                while(e.MoveNext())
                {
                    SerializationEntry entry = e.Current;
                    if (entry.Name.Equals(UPDATE_TIME, StringComparison.OrdinalIgnoreCase))
                    {
                        updateTime = (DateTime)entry.Value;
                        break;
                    }
                }
            }

            Tuple<string,TKey> key=Tuple.Create<string,TKey>(contextKey,dataKey);
            
            Tuple<TData, DateTime> object2 =null;

            lock (m_cache)
            {
                while (!m_cache.TryGetValue(key,out object2))
                {
                    Monitor.Wait(m_cache);
                }

                if (updateTime.Value > object2.Item2)
                {
                    object2 = Tuple.Create<TData,DateTime>(object2.Item1,updateTime.Value);
                    m_cache.Remove(key);
                    m_cache.Add(key,object2);   
                }
                Log(Level.Debug, "RemoteSerializationCache", "Retrieved from Cache - Key = {0}, Cache Item = {1}, Update Time = {2}",
                        key.ToString(), object2.Item1.ToString(), updateTime.Value.ToString("hh:mm:ss.fff"));
            }
            
            if (object2 != null)
                result = object2.Item1;

            return result;
        }

        /// <summary>
        /// Dumps cache entries to the debug trace output.
        /// </summary>
        public void Dump()
        {
            lock (m_cache)
            {
                StringBuilder buf = new StringBuilder();
                foreach (KeyValuePair<Tuple<string, TKey>, Tuple<TData, DateTime>> item in m_cache)
                {
                    buf.AppendFormat("Cache Entry: Key {0}, Value {1}\n",
                        item.Key.ToString(), item.Value.ToString());
                }

                Log(Level.Debug, "RemoteSerializationCache", "Count {0} Enabled {1} State {2}",
                   m_cache.Count,Enabled.ToString(), buf.ToString());
            }
        }

        protected Logger Logger
        {
            get;
            set;
        }

        #endregion

        #region Private methods
        private RemoteSerializationCache()
        {
        }

        private void Log(Level logLevel, string category, string format, params object[] args)
        {
            if (Logger == null)
                return;
            string message=null;
            if (Logger.Level.Priority<=logLevel.Priority)
            {
                // Ensure logging never causes a failure
                try
                {
                    message=String.Format(format, args);
                    Logger.Log(logLevel, message, category);
                }
                catch
                {
                }
            }
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// A dictionary of cache entries, where the keys are call context keys + the objects
        /// cached in that context.
        /// </summary>
        private Dictionary<Tuple<string,TKey>, Tuple<TData, DateTime>> m_cache = new Dictionary<Tuple<string,TKey>, Tuple<TData, DateTime>>();
        private bool m_enabled=false;
        #endregion      
    }
}
