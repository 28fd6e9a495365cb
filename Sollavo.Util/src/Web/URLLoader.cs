/*
 * Runs one background thread per request item. Each thread asks its item to build a request and
 * sends it. It gathers the response stream or the exception, with the elapsed time, and hands that
 * state to the item's OnComplete. Load blocks on Join until every thread ends, so by the time it
 * returns each item has had its callback. Callbacks run on worker threads in any order.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Threading;

namespace Sollavo.Util.Web
{
    /// <summary>
    /// Fetches several URLs at once: each item builds its request, the requests run in parallel,
    /// and Load returns once every item has been handed its outcome.
    /// </summary>
    public static class URLLoader
    {
        public interface IWebRequestItem
        {
            WebRequest OnCreate(IWebRequestItem requestItem);
            void OnComplete(WebRequestCallbackState callbackState);
        }

        /// <summary>The outcome of one request: its response and body, or the exception.</summary>
        public class WebRequestCallbackState
        {
            public IWebRequestItem RequestItem { get; set; }
            public WebRequest WebRequest { get; set; }
            public WebResponse WebResponse { get; set; }
            public Stream ResponseStream { get; set; }
            public Exception Exception { get; set; }
            public TimeSpan RequestTimeSpan { get; set; }
        }

        public static void Load<T>(IEnumerable<T> requestItems) where T : IWebRequestItem
        {
            var threads = new List<Thread>();
            // Each thread starts as soon as its item is read, so ten items mean ten concurrent
            // requests with no upper limit.
            foreach (T item in requestItems)
            {
                IWebRequestItem requestItem = item;
                // Background threads do not keep the process alive if it exits while requests are
                // still pending.
                var thread = new Thread(() => run(requestItem)) { IsBackground = true };
                thread.Start();
                threads.Add(thread);
            }
            foreach (Thread thread in threads) thread.Join();
        }

        private static void run(IWebRequestItem requestItem)
        {
            var state = new WebRequestCallbackState { RequestItem = requestItem };
            Stopwatch watch = Stopwatch.StartNew();
            try
            {
                // A failure while creating, sending or opening the body is stored rather than
                // thrown, so OnComplete still runs. The state members set after the failing step
                // stay null.
                state.WebRequest = requestItem.OnCreate(requestItem);
                state.WebResponse = state.WebRequest.GetResponse();
                state.ResponseStream = state.WebResponse.GetResponseStream();
            }
            catch (Exception ex)
            {
                state.Exception = ex;
            }
            // The time covers creating the request through obtaining the response stream, not
            // reading the body, which happens in OnComplete.
            state.RequestTimeSpan = watch.Elapsed;
            try
            {
                requestItem.OnComplete(state);
            }
            finally
            {
                // The response is closed after OnComplete returns or throws, so the item must read
                // ResponseStream inside OnComplete. An exception from OnComplete still propagates
                // out of the thread after the close.
                if (state.WebResponse != null) state.WebResponse.Close();
            }
        }
    }
}
