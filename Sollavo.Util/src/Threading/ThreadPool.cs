/*
 * A fixed-size pool of background worker threads fed from a shared queue of work items. Callers
 * enqueue either a WaitCallback with its state, wrapped in a DefaultWorkItem, or their own
 * IWorkItem under m_poolLock, then signal m_threadRequestSemaphore once per item. Each worker
 * waits on that semaphore, takes one item from the queue under the lock, and runs its Callback
 * outside the lock. Failures go out through the static UnhandledException event. Reset empties the
 * queue, disposing queued states that are IDisposable, and aborts the workers.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;

using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Threading
{
	public class ThreadPool
	{
        /// <summary>
        /// Static, so one subscription receives failures from every pool instance.
        /// </summary>
        public static event UnhandledExceptionEventHandler UnhandledException;

        class WaitingCallback
		{
            System.Threading.WaitCallback m_callback;
            object m_state;

            public WaitingCallback(System.Threading.WaitCallback callback, object state)
            {
                m_callback = callback;
                m_state = state;
            }

            public System.Threading.WaitCallback Callback
            {
                get { return m_callback; }
            }
            public object State
            {
                get { return m_state; }
            }
        }

        /// <summary>
        /// Adapts a WaitCallback to IWorkItem: Callback ignores the item passed in and calls the
        /// stored callback with the stored state.
        /// </summary>
        class DefaultWorkItem : IWorkItem
        {
            public DefaultWorkItem()
            {
                this.Callback = new Action<IWorkItem>((wi) => doCallback(wi));
            }

            public WaitingCallback WaitingCallback { get; set; }
            public Action<IWorkItem> Callback { get; set; }

            private void doCallback(IWorkItem workItem)
            {
                WaitingCallback.Callback.Invoke(WaitingCallback.State);
            }

            /// <summary>
            /// Returns 1 whatever the other item is.
            /// </summary>
            public int CompareTo(IWorkItem other)
            {
                return 1;
            }
        }

        const int DEFAULT_THREAD_COUNT = 4;
        Sollavo.Util.BaseTypes.PriorityQueue<IWorkItem> m_waitingCallbackQueue =
            new Sollavo.Util.BaseTypes.PriorityQueue<IWorkItem>();
        ArrayList m_workerThreads = new ArrayList();

        object m_poolLock = new object();
        Semaphore m_threadRequestSemaphore;
        /// <summary>
        /// Count of workers currently inside a callback; it is changed only through Interlocked.
        /// </summary>
        int m_activeThreads;

        public ThreadPool() : this(DEFAULT_THREAD_COUNT)
		{
		}

        public ThreadPool(int threadCount)
        {
            Initialize(threadCount);
        }

        private void Initialize(int threadCount)
        {
            m_activeThreads = 0;
            // The semaphore starts at zero, so no worker gets past WaitOne until an item has been
            // signalled.
            m_threadRequestSemaphore = new Semaphore(0);

            m_workerThreads.Clear();

            for (int i = 0; i < threadCount; i++)
            {
                // Each thread runs ProcessQueuedItems in an endless loop; IsBackground lets the
                // process exit without waiting for them.
                Thread thread = new Thread(ProcessQueuedItems);
                m_workerThreads.Add(thread);
                thread.Name = "ThreadPool #" + i;
                thread.IsBackground = true;
                thread.Start();
            }
            
            m_waitingCallbackQueue.Clear();
        }

        public void QueueUserWorkItem(WaitCallback callback)
        {
            QueueUserWorkItem(callback, null);
        }

        public void QueueUserWorkItem(WaitCallback callback, object state)
        {
            // Each call gets its own DefaultWorkItem; a null state is passed on to the callback
            // unchanged.
            IWorkItem workItem = new DefaultWorkItem() { WaitingCallback = new WaitingCallback(callback, state) };
            lock (m_poolLock)
            {
                m_waitingCallbackQueue.Enqueue(workItem);
            }
            // Signalled after the lock is released, one signal per queued item.
            m_threadRequestSemaphore.AddOne();
        }

        public void QueueUserWorkItem(IWorkItem workItem)
        {
            lock (m_poolLock)
            {
                m_waitingCallbackQueue.Enqueue(workItem);
            }
            m_threadRequestSemaphore.AddOne();
        }
        public void QueueUserWorkItems(ICollection<IWorkItem> workItems)
        {
            lock (m_poolLock)
            {
                foreach (IWorkItem workItem in workItems)
                {
                    m_waitingCallbackQueue.Enqueue(workItem);
                }
            }
            // Signals once per item only after all of them are queued, so the collection is
            // enumerated twice and must not change in between.
            foreach (IWorkItem workItem in workItems)
            {
                m_threadRequestSemaphore.AddOne();
            }
        }

       /// <summary>
       /// The number of threads created by the constructor.
       /// </summary>
       public int MaxThreads { get { return m_workerThreads.Count; } }

        public int ActiveThreads
        {
            get
            {
                return m_activeThreads;
            }
        }

        public int WaitingCallbacks
        {
            get 
            {
                lock (m_poolLock)
                {
                    return m_waitingCallbackQueue.Count;
                }
            }
        }
        
        //This is main method thread use to poll on queue
        //to check if any item is avaiable to them to take
        private void ProcessQueuedItems()
        {
            while (true)
            {
                IWorkItem wi = null;
                // Each signal allows one pass. If the queue is already empty, for example after
                // Reset cleared it, the pass does nothing and the worker waits again.
                m_threadRequestSemaphore.WaitOne();
                {
                    lock (m_poolLock)
                    {
                        if (m_waitingCallbackQueue.Count > 0)
                        {
                            try
                            {
                                // An exception from Dequeue is swallowed and leaves wi null, so
                                // nothing runs.
                                wi = m_waitingCallbackQueue.Dequeue();
                            }
                            catch { }
                        }
                    }

                    // The lock is already released here, so other workers can dequeue while this
                    // one runs. Items whose Callback is null are dropped.
                    if (wi != null && wi.Callback != null)
                    {
                        try
                        {
                            Interlocked.Increment(ref m_activeThreads);
                            wi.Callback.Invoke(wi);
                        }
                        catch (ThreadAbortException ex)
                        {
                            // Only an abort raised inside a work item reaches this handler.
                            // Cancelling an abort not raised by Reset returns the thread to the loop.
                            if (!"Reset".Equals(ex.ExceptionState))
                                Thread.ResetAbort();
                        }
                        catch (Exception ex)
                        {
                            try
                            {
                                // Copied to a local so an unsubscribe between the null check and
                                // the call cannot leave a null delegate.
                                UnhandledExceptionEventHandler h = UnhandledException;
                                if (h != null)
                                {
                                    // The false flag marks the exception as not terminating, and
                                    // the worker goes back to its loop. Exceptions thrown by
                                    // handlers are ignored.
                                    h(this, new UnhandledExceptionEventArgs(ex, false));
                                }
                            }
                            catch { }
                        }
                        finally
                        {
                            wi = null;
                            Interlocked.Decrement(ref m_activeThreads);
                        }
                    }
                }
            } 
        }

		/// <summary>
		/// Runs under m_poolLock, so nothing can be queued or dequeued while it works.
		/// </summary>
		public void Reset()
        {
			lock (m_poolLock)
			{
				try
				{
					foreach (IWorkItem workItem in m_waitingCallbackQueue)
					{
						// Only DefaultWorkItem states are disposed; other IWorkItem types are
						// removed without cleanup.
						DefaultWorkItem defaultWorkItem = workItem as DefaultWorkItem;
						if (defaultWorkItem != null && defaultWorkItem.WaitingCallback != null
							&& defaultWorkItem.WaitingCallback.State is IDisposable)
						{
							((IDisposable)defaultWorkItem.WaitingCallback.State).Dispose();
						}
				    }
					m_waitingCallbackQueue.Clear();
				}
				catch
				{
				}
	            try
	            {
	                foreach (Thread thread in m_workerThreads)
	                {
	                    // The worker's abort handler does not cancel an abort with the "Reset"
	                    // state. The worker's finally still decrements m_activeThreads, and then
	                    // the thread ends.
	                    thread.Abort("Reset");
	                }
	            }
	            catch
	            { 
	            }
			}
        }
	}
}
