/*
 * Counts permits under one lock. AddOne increments the count and wakes one waiter. WaitOne blocks
 * while the count is zero, then takes one permit.
 */
using System.Threading;

namespace Sollavo.Util.Threading
{
    /// <summary>A counting semaphore with no upper bound: AddOne releases one WaitOne.</summary>
    public class Semaphore
    {
        private int m_count;
        private readonly object m_lock = new object();

        public Semaphore(int initialCount) { m_count = initialCount; }

        public void AddOne()
        {
            lock (m_lock)
            {
                m_count++;
                Monitor.Pulse(m_lock);
            }
        }

        public void WaitOne()
        {
            lock (m_lock)
            {
                while (m_count == 0) Monitor.Wait(m_lock);
                // The wait loop checks the count again after each wake, because another thread may
                // have taken the permit first.
                m_count--;
            }
        }
    }
}
