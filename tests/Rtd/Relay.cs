using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using SollavoTalvelix.Tests.Api;

namespace SollavoTalvelix.Tests.Rtd
{
    /// <summary>
    /// A TCP relay in front of the API stand-in, on a port of its own: Stop makes the server stop
    /// answering (new connections refused, open ones reset), Start brings it back on the same port.
    /// </summary>
    sealed class Relay : IDisposable
    {
        readonly int m_target;
        readonly int m_port;
        readonly List<TcpClient> m_open = new List<TcpClient>();
        TcpListener m_listener;

        public Relay(string url)
        {
            m_target = new Uri(url).Port;
            m_port = ApiServerFixture.FreePort();
            Start();
        }

        public string Url { get { return "http://127.0.0.1:" + m_port; } }

        public void Start()
        {
            var listener = new TcpListener(IPAddress.Loopback, m_port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            m_listener = listener;
            new Thread(() =>
            {
                try
                {
                    while (true)
                        relay(listener.AcceptTcpClient());
                }
                catch (SocketException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        void relay(TcpClient client)
        {
            var server = new TcpClient();
            server.Connect(IPAddress.Loopback, m_target);
            lock (m_open)
                m_open.AddRange(new[] { client, server });
            copy(client, server);
            copy(server, client);
        }

        /// <summary>Copies on a thread of its own until either side closes, then closes both.</summary>
        static void copy(TcpClient from, TcpClient to)
        {
            new Thread(() =>
            {
                try { from.GetStream().CopyTo(to.GetStream()); }
                catch (Exception) { }
                from.Close();
                to.Close();
            }) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            m_listener.Stop();
            lock (m_open)
            {
                foreach (TcpClient open in m_open)
                {
                    try { open.Client.LingerState = new LingerOption(true, 0); }
                    catch (ObjectDisposedException) { }
                    open.Close();
                }
                m_open.Clear();
            }
        }

        public void Dispose()
        {
            Stop();
        }
    }
}
