// Stand-in for the web engine behind Mono's System.Windows.Forms.WebBrowser (Mono.WebBrowser's
// IWebBrowser, loaded by Mono as Mono.WebKit.WebBrowser from mono-webkit): navigating fetches the
// page over HTTP or from a file, raising the load events the control turns into Navigating,
// Navigated and DocumentCompleted; the document holds the page's address and HTML. It draws
// nothing: the page is not laid out or shown.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;
using Mono.WebBrowser;
using Mono.WebBrowser.DOM;

namespace Mono.WebKit
{
    public class WebBrowser : IWebBrowser, INavigation
    {
        private readonly Dictionary<string, object> m_document = new Dictionary<string, object>();
        private readonly Dictionary<string, object> m_element = new Dictionary<string, object>();

        public WebBrowser()
        {
            m_document["DocumentElement"] = new Members(typeof(IElement), m_element).GetTransparentProxy();
            m_document["Url"] = "about:blank";
            m_element["OuterHTML"] = m_element["InnerHTML"] = "<html><body></body></html>";
        }

        public bool Initialized { get; private set; }
        public IWindow Window { get { return null; } }
        public IDocument Document { get { return (IDocument)new Members(typeof(IDocument), m_document).GetTransparentProxy(); } }
        public bool Offline { get; set; }
        public INavigation Navigation { get { return this; } }

        public bool Load(IntPtr handle, int width, int height) { return Initialized = true; }
        public void Shutdown() { }
        public void FocusIn(FocusOption focus) { }
        public void FocusOut() { }
        public void Activate() { }
        public void Deactivate() { }
        public void Resize(int width, int height) { }
        public void Render(byte[] data) { Render(System.Text.Encoding.UTF8.GetString(data)); }
        public void Render(string html) { Render(html, "about:blank", "text/html"); }
        public void Render(string html, string uri, string contentType) { Show(uri, html); }
        public void ExecuteScript(string script) { throw new NotSupportedException("The engine stand-in runs no scripts."); }

        // Navigation: to a page, or the current one again; the stand-in keeps no history.
        public bool CanGoBack { get { return false; } }
        public bool CanGoForward { get { return false; } }
        public int HistoryCount { get { return 1; } }
        public bool Back() { return false; }
        public bool Forward() { return false; }
        public void Home() { }
        public void Reload() { Reload(ReloadOption.None); }
        public void Reload(ReloadOption option) { Open((string)m_document["Url"], false); }
        public void Stop() { }
        public void Go(int offset) { }
        public void Go(int offset, bool relative) { }
        public void Go(string url) { Open(url, true); }
        public void Go(string url, LoadFlags flags) { Open(url, true); }

        /// <summary>Loads the page; going to a page (not reloading it) first tells Navigating
        /// handlers, and the page is not loaded if one cancels. A page that can't be fetched
        /// shows the error.</summary>
        private void Open(string url, bool go)
        {
            LoadStartedEventArgs started = new LoadStartedEventArgs(url, "");
            if (go && LoadStarted != null) LoadStarted(this, started);
            if (started.Cancel) return;
            string html;
            try
            {
                using (WebClient client = new WebClient())
                    html = client.DownloadString(url);
            }
            catch (System.Exception e)
            {
                html = "<html><body>" + WebUtility.HtmlEncode(e.Message) + "</body></html>";
            }
            Show(url, html);
        }

        private void Show(string url, string html)
        {
            m_document["Url"] = url;
            m_element["OuterHTML"] = m_element["InnerHTML"] = html;
            if (LoadCommited != null) LoadCommited(this, new LoadCommitedEventArgs(url));
            if (LoadFinished != null) LoadFinished(this, new LoadFinishedEventArgs(url));
        }

        public event NodeEventHandler KeyDown, KeyPress, KeyUp, MouseClick, MouseDoubleClick, MouseDown,
            MouseEnter, MouseLeave, MouseMove, MouseUp;
        public event EventHandler Focus;
        public event CreateNewWindowEventHandler CreateNewWindow;
        public event AlertEventHandler Alert;
        public event LoadStartedEventHandler LoadStarted;
        public event LoadCommitedEventHandler LoadCommited;
        public event ProgressChangedEventHandler ProgressChanged;
        public event LoadFinishedEventHandler LoadFinished;
        public event StatusChangedEventHandler StatusChanged;
        public event SecurityChangedEventHandler SecurityChanged;
        public event ContextMenuEventHandler ContextMenuShown;
        public event NavigationRequestedEventHandler NavigationRequested;

        /// <summary>A DOM object reduced to the properties the control reads and writes (the
        /// document's address and element, the element's HTML); any other member is not
        /// supported.</summary>
        private class Members : RealProxy
        {
            private readonly Dictionary<string, object> m_values;

            public Members(Type type, Dictionary<string, object> values) : base(type) { m_values = values; }

            public override IMessage Invoke(IMessage msg)
            {
                IMethodCallMessage call = (IMethodCallMessage)msg;
                string name = call.MethodName.Length > 4 ? call.MethodName.Substring(4) : "";
                object value;
                if (call.MethodName.StartsWith("get_") && m_values.TryGetValue(name, out value))
                    return new ReturnMessage(value, null, 0, call.LogicalCallContext, call);
                if (call.MethodName.StartsWith("set_") && m_values.ContainsKey(name))
                {
                    m_values[name] = call.InArgs[0];
                    return new ReturnMessage(null, null, 0, call.LogicalCallContext, call);
                }
                return new ReturnMessage(new NotSupportedException(call.MethodName), call);
            }
        }
    }
}
