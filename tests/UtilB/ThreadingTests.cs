/*
 * Tests a fixed-size thread pool, a timer-driven monitor base class, and a factory that sizes
 * pools from machine descriptors read from XML. The pool test counts work from delegate items,
 * IWorkItem callbacks and one failing item against a single CountdownEvent; the static
 * UnhandledException event reports the failure. The monitor test relies on a thread abort, so the
 * class shares the collection that keeps such tests from running in parallel.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using Sollavo.Util.Threading;
using Xunit;
using ThreadPool = Sollavo.Util.Threading.ThreadPool;

namespace SollavoTalvelix.Tests.UtilB
{
    [Collection("Aborts, app domains and windows")]
    public class ThreadingTests
    {
        class CountingItem : IWorkItem
        {
            public Action<IWorkItem> Callback { get; set; }
            public int CompareTo(IWorkItem other) { return 0; }
        }

        [Fact]
        public void ThreadPoolRunsEveryItemAndReportsFailures()
        {
            var pool = new ThreadPool(3);
            int done = 0;
            // 21 signals are expected: ten delegates, ten work items and the failure reported
            // through UnhandledException.
            var allDone = new CountdownEvent(21);
            Exception reported = null;
            UnhandledExceptionEventHandler onError = (s, e) => { reported = (Exception)e.ExceptionObject; allDone.Signal(); };
            ThreadPool.UnhandledException += onError;
            try
            {
                for (int i = 0; i < 10; i++)
                    pool.QueueUserWorkItem(state => { Interlocked.Add(ref done, (int)state); allDone.Signal(); }, i);
                var items = new IWorkItem[10];
                for (int i = 0; i < 10; i++)
                    items[i] = new CountingItem { Callback = wi => { Interlocked.Add(ref done, 100); allDone.Signal(); } };
                pool.QueueUserWorkItems(items);
                pool.QueueUserWorkItem(_ => { throw new InvalidOperationException("boom"); });

                Assert.True(allDone.Wait(10000));
                // 0 + 1 + … + 9 = 45 from the delegates, plus 10 × 100 from the items.
                Assert.Equal(45 + 1000, done);
                Assert.Equal("boom", reported.Message);
                Assert.Equal(3, pool.MaxThreads);
            }
            finally
            {
                ThreadPool.UnhandledException -= onError;
                pool.Reset();
            }
        }

        class RecordingMonitor : BaseMonitor
        {
            public readonly List<bool> Seen = new List<bool>();
            public readonly ManualResetEventSlim ThirdCheckRunning = new ManualResetEventSlim();
            public bool ThirdCheckAborted;
            /// <summary>
            /// Supplies the timer for the base class, firing onCheckForChanges.
            /// </summary>
            public RecordingMonitor() { m_refreshTimer = new Timer(onCheckForChanges); }
            /// <summary>
            /// The first check records true and later ones record false. The second check throws to
            /// show the monitor keeps running. The third signals and then sleeps so that stop can
            /// abort it mid-check.
            /// </summary>
            protected override void checkForUpdates(bool firstTime)
            {
                int count;
                lock (Seen) { Seen.Add(firstTime); count = Seen.Count; }
                if (count == 2) throw new IOException("a failing check must not stop the monitor");
                if (count != 3) return;
                ThirdCheckRunning.Set();
                try { Thread.Sleep(10000); }
                catch (ThreadAbortException) { ThirdCheckAborted = true; }
            }
        }

        [Fact]
        public void MonitorChecksAtOnceThenEveryPeriodAndStopAbortsACheck()
        {
            var monitor = new RecordingMonitor { TimerPeriod = TimeSpan.FromMilliseconds(300) };
            monitor.start();
            Assert.True(monitor.ThirdCheckRunning.Wait(5000));
            monitor.stop();
            // A timer callback already waiting for the monitor when stop ran still runs and
            // rearms the timer; disabled, it checks nothing.
            monitor.IsEnabled = false;
            Assert.True(monitor.ThirdCheckAborted);
            // Only the first three checks are compared, since a callback that started before stop
            // may have recorded more.
            lock (monitor.Seen) Assert.Equal(new[] { true, false, false }, monitor.Seen.GetRange(0, 3));
        }

        [Fact]
        public void MachineDescriptorsSizeTheFactoryPools()
        {
            var serializer = new XmlSerializer(typeof(MachineDescriptor[]), new XmlRootAttribute("Machines"));
            var machines = (MachineDescriptor[])serializer.Deserialize(new StringReader(
                "<Machines><MachineDescriptor Name='localhost' CPUCount='2' ThreadsPerCPU='3' ThreadsForFile='1' MemoryAvailable='4096'/>" +
                "<MachineDescriptor Name='batch.example' /></Machines>"));

            Assert.False(machines[0].IsRemote);
            Assert.True(machines[1].IsRemote);
            Assert.False(new MachineDescriptor { Name = "127.0.0.1" }.IsRemote);
            // MemoryAvailable is given in megabytes, so 4096 becomes 4,294,967,296 bytes.
            Assert.Equal(4096L * 1024 * 1024, machines[0].MemoryAvailable);

            // Before initialise, the factory throws instead of returning null.
            Assert.Throws<InvalidOperationException>(() => ThreadPoolFactory.getThreadPool("localhost", false));
            ThreadPoolFactory.initialise(machines);
            // The first machine gets CPUCount × ThreadsPerCPU = 2 × 3 = 6 threads, or
            // ThreadsForFile (1) when the flag is true. The descriptor with no attributes gets 2
            // threads, and an unknown name gives null.
            Assert.Equal(6, ThreadPoolFactory.getThreadPool(machines[0], false).MaxThreads);
            Assert.Equal(1, ThreadPoolFactory.getThreadPool("localhost", true).MaxThreads);
            Assert.Equal(2, ThreadPoolFactory.getThreadPool("batch.example", false).MaxThreads);
            Assert.Null(ThreadPoolFactory.getThreadPool("other", false));
        }
    }
}
