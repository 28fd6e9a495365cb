// Stand-in for Excel's real-time data (RTD) support: the IRtdServer and IRTDUpdateEvent
// interfaces, and the host side that creates a server by its ProgId, connects topics for the
// cells that read them, and on UpdateNotify fetches RefreshData and recalculates those cells.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;

namespace Microsoft.Office.Interop.Excel
{
    public interface IRtdServer
    {
        int ServerStart(IRTDUpdateEvent CallbackObject);
        object ConnectData(int TopicID, ref Array Strings, ref bool GetNewValues);
        Array RefreshData(ref int TopicCount);
        void DisconnectData(int TopicID);
        int Heartbeat();
        void ServerTerminate();
    }

    public interface IRTDUpdateEvent
    {
        void UpdateNotify();
    }

    public class WorksheetFunction
    {
        private readonly _Application m_app;
        internal WorksheetFunction(_Application app) { m_app = app; }

        /// <summary>The value of a topic of the RTD server with this ProgId (the server comes
        /// first, then the topics), connected on first use for the cell being calculated. Omitted
        /// topics are empty strings. (One array after the ProgId, so that a late-bound call may
        /// leave any of them out, as it may with Excel.)</summary>
        public object RTD(object ProgID, params object[] ServerAndTopics)
        {
            lock (m_app.Sync)
            {
                return m_app.Rtd.Read(Convert.ToString(ProgID), ServerAndTopics.Skip(1).ToArray());
            }
        }

        /// <summary>How many of the given cells (or values) are not empty.</summary>
        public double CountA(params object[] Args)
        {
            double count = 0;
            foreach (object arg in Args)
            {
                if (arg is Range)
                {
                    foreach (Range cell in (Range)arg) if (cell.Value2 != null) count++;
                }
                else if (arg != null && arg != Type.Missing) count++;
            }
            return count;
        }
    }

    internal class RtdHost : IRTDUpdateEvent
    {
        private class Topic
        {
            public int Id;
            public string Key;
            public IRtdServer Server;
            public object Value;
            public readonly HashSet<Cell> Holders = new HashSet<Cell>();
        }

        private readonly _Application m_app;
        private readonly Dictionary<string, IRtdServer> m_servers = new Dictionary<string, IRtdServer>(StringComparer.OrdinalIgnoreCase);
        private readonly Dictionary<string, Topic> m_topics = new Dictionary<string, Topic>();
        private readonly Dictionary<int, Topic> m_byId = new Dictionary<int, Topic>();
        private int m_lastId;
        private Cell m_caller;
        private List<Topic> m_read;

        internal RtdHost(_Application app) { m_app = app; }

        /// <summary>Runs a calculation for a cell (or none, for Evaluate): the topics it reads
        /// become the cell's, and topics no cell reads any more are disconnected.</summary>
        internal object Track(Cell cell, Func<object> calculate)
        {
            Cell outerCaller = m_caller;
            List<Topic> outerRead = m_read;
            List<Topic> read = m_read = m_topics.Values.Where(t => t.Holders.Remove(cell)).ToList();
            m_caller = cell;
            try
            {
                return calculate();
            }
            finally
            {
                m_caller = outerCaller;
                m_read = outerRead;
                Drop(read);
            }
        }

        internal object Read(string progId, object[] topicArgs)
        {
            object[] strings = topicArgs.Select(t => (object)(t == null || t == Type.Missing ? "" : Convert.ToString(t, CultureInfo.InvariantCulture))).ToArray();
            string key = progId.ToUpperInvariant() + "\n" + string.Join("\n", strings);
            Topic topic;
            if (!m_topics.TryGetValue(key, out topic))
            {
                topic = new Topic { Id = ++m_lastId, Key = key, Server = Server(progId) };
                m_topics[key] = topic;
                m_byId[topic.Id] = topic;
                Array array = strings;
                bool getNewValues = true;
                topic.Value = topic.Server.ConnectData(topic.Id, ref array, ref getNewValues);
            }
            if (m_caller != null) topic.Holders.Add(m_caller);
            if (m_read != null) m_read.Add(topic);
            return topic.Value;
        }

        /// <summary>Cells that are cleared or closed give up their topics.</summary>
        internal void Release(ICollection<Cell> cells)
        {
            Drop(m_topics.Values.Where(t => t.Holders.RemoveWhere(cells.Contains) > 0).ToList());
        }

        private void Drop(IEnumerable<Topic> topics)
        {
            foreach (Topic topic in topics.Distinct().Where(t => t.Holders.Count == 0 && m_byId.ContainsKey(t.Id)).ToList())
            {
                m_topics.Remove(topic.Key);
                m_byId.Remove(topic.Id);
                topic.Server.DisconnectData(topic.Id);
            }
        }

        /// <summary>The running server with this ProgId, or a new one started: a class marked
        /// [ProgId] among the loaded assemblies, then among those beside the program.</summary>
        private IRtdServer Server(string progId)
        {
            IRtdServer server;
            if (m_servers.TryGetValue(progId, out server)) return server;
            Type type = ProgIds.GetTypeFromProgID(progId);
            if (type == null || !typeof(IRtdServer).IsAssignableFrom(type)) throw new COMException("Cannot start RTD server " + progId);
            server = (IRtdServer)Activator.CreateInstance(type);
            m_servers[progId] = server;
            server.ServerStart(this);
            return server;
        }

        /// <summary>New data is waiting: fetched and shown when Excel is next free, on its own
        /// thread where it has one.</summary>
        public void UpdateNotify()
        {
            if (m_app.Context != null) m_app.Context.Post(state => Refresh(), null);
            else ThreadPool.QueueUserWorkItem(state => Refresh());
        }

        private void Refresh()
        {
            HashSet<Worksheet> calculated = new HashSet<Worksheet>();
            lock (m_app.Sync)
            {
                foreach (IRtdServer server in m_servers.Values.ToList())
                {
                    int count = 0;
                    Array data = server.RefreshData(ref count);
                    for (int i = 0; data != null && i < count; i++)
                    {
                        Topic topic;
                        if (!m_byId.TryGetValue(Convert.ToInt32(data.GetValue(0, data.GetLowerBound(1) + i)), out topic)) continue;
                        topic.Value = data.GetValue(1, data.GetLowerBound(1) + i);
                        foreach (Cell cell in topic.Holders.ToList())
                        {
                            object old = cell.Value;
                            cell.Calculate(calculated);
                            if (!Equals(old, cell.Value)) cell.Dependents(calculated, 0);
                        }
                    }
                }
            }
            foreach (Worksheet sheet in calculated) m_app.OnCalculate(sheet);
        }

        internal void Terminate()
        {
            foreach (IRtdServer server in m_servers.Values) server.ServerTerminate();
            m_servers.Clear();
            m_topics.Clear();
            m_byId.Clear();
        }
    }

    /// <summary>Stand-in for the registry of COM classes: the class of a ProgId, from the COM
    /// registry where the runtime has one, else a class marked [ProgId] among the loaded
    /// assemblies, then among those beside the program.</summary>
    public static class ProgIds
    {
        public static Type GetTypeFromProgID(string progId)
        {
            try
            {
                Type registered = Type.GetTypeFromProgID(progId);
                if (registered != null) return registered;
            }
            catch (NotImplementedException) { }   // Mono: no unmanaged activation
            Type type = FindProgId(AppDomain.CurrentDomain.GetAssemblies(), progId);
            if (type == null)
            {
                List<Assembly> beside = new List<Assembly>();
                foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.dll"))
                {
                    try { beside.Add(Assembly.LoadFrom(file)); } catch { }
                }
                type = FindProgId(beside, progId);
            }
            return type;
        }

        private static Type FindProgId(IEnumerable<Assembly> assemblies, string progId)
        {
            foreach (Assembly assembly in assemblies)
            {
                Type[] types;
                try { types = assembly.GetTypes(); }
                catch (ReflectionTypeLoadException e) { types = e.Types.Where(t => t != null).ToArray(); }
                catch { continue; }
                foreach (Type type in types)
                {
                    ProgIdAttribute attr = (ProgIdAttribute)Attribute.GetCustomAttribute(type, typeof(ProgIdAttribute));
                    if (attr != null && string.Equals(attr.Value, progId, StringComparison.OrdinalIgnoreCase))
                        return type;
                }
            }
            return null;
        }
    }
}
