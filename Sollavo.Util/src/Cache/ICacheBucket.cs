using System;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Cache
{
	#region Interfaces ----------------------------------------------------------------

	#region CacheUpdateCallback delegate

	/// <summary>
	/// Signature of a method that serves as a callback method for a cache.
	/// </summary>
	public delegate void CacheItemUpdateCallback(object key, object value, CacheItemUpdateReason reason);
    #endregion

    #region CacheItemUpdateReason enum.

    /// <summary>
    /// Specifies the reason for a cache update notification.
    /// </summary>
    public enum CacheItemUpdateReason
    {
	    /// <summary>
	    /// Indicates that an item has been removed from a cache.
	    /// </summary>
	    Removed,
	    /// <summary>
	    /// Indicates that an item has been added to a cache.
	    /// </summary>
	    Added
    }
    #endregion

    #region FillBucket delegate
    /// <summary>
    /// Signature of a method that serves to lookup data for a given bucket.
    /// </summary>
    public delegate object FillBucket(object key);
    #endregion

    #region ICacheBucket interface
    /// <summary>
    /// Specifies the interface that must be supported by cache buckets.
    /// </summary>
    public interface ICacheBucket
    {
	    /// <summary>
	    /// Returns the date and time that the bucket was filled on.
	    /// </summary>
	    DateTime FilledOn { get; }

	    /// <summary>
	    /// Gets the valid range of dates for the data inside this bucket
	    /// </summary>
	    DateRange ValueRange	{ get; }
    }
    #endregion

    #region ICacheUpdateManager interface
    /// <summary>
    /// Interface to specify the signature of a cache update manager or provider.
    /// </summary>
    public interface ICacheUpdateManager
    {
	    /// <summary>
	    /// Returns the date and time when data for a given bucket was updated at source.
	    /// </summary>
	    /// <param name="bucket">The cache bucket that is to be examined for a possible
	    /// update.</param>
	    /// <returns></returns>
        DateTime getSourceUpdateDate(ICacheBucket bucket);
    }
    #endregion

    #region ILRUCache interface
    /// <summary>
    /// A base interface for a cache that supports LRU (Least Recently Used)
    /// semantics - any LRU cache object has to support this interface.  A
    /// LRU cache will track the least-recently-used items such that the
    /// shelf-life of the item is directly tied to how frequently it is used.
    /// The longer it goes without being used, the sooner it will
    /// be evicted from the cache, and vice versa.
    /// </summary>
    /// <remarks>
    /// This interface can accommodate any type of object within a cache.
    /// </remarks>
    public interface ILRUCache
    {
	    #region Properties
	    /// <summary>
	    /// Gets or sets the maximum capacity of the cache.
	    /// </summary>
	    /// <value>The maximum capacity of the cache.</value>
	    /// <remarks>'Capacity' describes number of objects the cache can hold while
	    /// <see cref="Count"/> expresses how many objects are contained in the cache
	    /// at this moment. </remarks>
	    int Capacity { get; set; }

	    /// <summary>
	    /// Gets the number of cache entries that are currently stored in the cache.
	    /// </summary>
	    /// <value>The current <see cref="Count"/> number of entries stored in the cache.</value>
	    /// <remarks><see cref="Capacity"/> describes number of objects the cache can hold while
	    /// <see cref="Count"/> expresses how many objects are contained in the cache
	    /// at this moment. </remarks>
	    int Count { get;}

	    /// <summary>
	    /// Gets the high-water number of entries that have ever been stored in the cache.
	    /// </summary>
	    /// <value>The high-water number of entries stored in the cache.</value>
	    int PeakCount	{get;}

	    /// <summary>
	    /// Gets the number of times a value was requested from the cache, and the cache
	    /// was able to supply it.
	    /// </summary>
	    /// <value>The number of cache hits.</value>
	    /// <remarks>
	    /// Used for diagnostic purposes.
	    /// </remarks>
	    int HitCount { get; }
    
	    /// <summary>
	    /// Gets the number of entries that have had to be evicted from the cache
	    /// to make room for a more recently requested item.
	    /// </summary>
	    /// <value>The number of cache flushes due to full.</value>
	    /// <remarks>Used for diagnostic purposes.</remarks>
	    int FlushCount { get; }
	    #endregion

	    #region Methods
	    /// <summary>
	    /// Completely clears out and empties the entire contents of the cache.
	    /// </summary>
	    void Clear();
	    #endregion
    }
    #endregion

    #region ILRUCache<T> interface
    /// <summary>
    /// A base interface for a cache that supports LRU (Least Recently Used)
    /// semantics - any LRU cache object has to support this interface.  A
    /// LRU cache will track the least-recently-used items such that the
    /// shelf-life of the item is directly tied to how frequently it is used.
    /// The longer it goes without being used, the sooner it will
    /// be evicted from the cache, and vice versa.
    /// </summary>
    /// <remarks>
    /// This interface can accommodate any type of object within a cache.
    /// </remarks>
    public interface ILRUCache<TValue> : ILRUCache
    {
        /// <summary>
        /// Removes an item from the cache which satifies the given predicate
        /// </summary>
        /// <param name="predicate"></param>
        void Remove(Predicate<TValue> predicate);
    }
    #endregion

	#endregion
}
