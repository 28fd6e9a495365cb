/*
 * Static Monitor helpers. getLock throws LockingException when the lock is not taken within 30
 * seconds or the given timeout. The thread that took the lock must call releaseLock.
 */
using System.Threading;

namespace Sollavo.Util.Locking
{
	public class Lock
	{
		private Lock()
		{
		}
		public static void getLock(object x)
		{
			if (!Monitor.TryEnter(x, 30000))
				throw new LockingException(x); 
		}
		public static void getLock(object x, int millisecondsTimeout)
		{
			if (!Monitor.TryEnter(x, millisecondsTimeout))
				throw new LockingException(x); 
		}
		public static void releaseLock(object x)
		{
			Monitor.Exit(x);
		}
	}
}
