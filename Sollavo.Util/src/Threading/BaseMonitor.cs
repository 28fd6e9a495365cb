using System;
using System.Threading;

namespace Sollavo.Util.Threading
{
	/// <summary>
	/// Provides capabilities to monitor a directory structure or
	/// text file for changes. This is used by the classes
	/// contained in this assembly to monitor their configuration
	/// files.
	/// </summary>
	[Serializable]
	public abstract class BaseMonitor
	{
		/// <summary>
		/// Thirty seconds between checks unless TimerPeriod is set.
		/// </summary>
		private static readonly TimeSpan DEFAULT_CHECK_PERIOD = new TimeSpan(0,0,30);

		private TimeSpan	m_timerPeriod = DEFAULT_CHECK_PERIOD;
		private bool		m_isEnabled = true;
		private bool		m_firstTime = true;

		[NonSerialized]
		protected Timer	m_refreshTimer;

		[NonSerialized]
		private System.Threading.Thread	m_timerThread;

		private static readonly object s_timerThreadLock = new object();


		/// <summary>
		/// Constructor declaring default values.
		/// </summary>
		public BaseMonitor()
		{
		}


		/// <summary>
		/// Starts the monitor.
		/// </summary>
		public void start()
		{
			// A zero due time runs the first check at once with firstTime true. startTimer does
			// nothing while m_refreshTimer is null, so a derived class must create the timer
			// before start has any effect.
			Sollavo.Util.Locking.Lock.getLock(this);
			try
			{
				m_firstTime = true;
				startTimer(TimeSpan.Zero);
			}
			finally
			{
				Sollavo.Util.Locking.Lock.releaseLock(this);
			}
		}

		/// <summary>
		/// Stops the monitor.
		/// </summary>
		public void stop()
		{
			try
			{
				// A running check holds the lock for its whole duration, so it is aborted before
				// the lock is taken; otherwise stop would wait for the check to finish.
				lock (s_timerThreadLock)
				{
					if (m_timerThread != null)
					{
						m_timerThread.Abort();
						m_timerThread = null;
					}
				}
			}
			catch(Exception)
			{
			}
			Sollavo.Util.Locking.Lock.getLock(this);
			try
			{
				stopTimer();
			}
			finally
			{
				Sollavo.Util.Locking.Lock.releaseLock(this);
			}
		}

		private void startTimer(TimeSpan delayPeriod)
		{
			if (m_refreshTimer != null)
			{
				// The repeat interval is set here, but each callback stops the timer first and
				// rearms it afterwards, so checks never overlap.
				m_refreshTimer.Change(delayPeriod,TimerPeriod);
			}
		}
		
		private void stopTimer()
		{
			if (m_refreshTimer != null)
			{
				m_refreshTimer.Change(Timeout.Infinite,Timeout.Infinite);
			}
		}

		/// <summary>
		/// Sets whether the instance of this class should
		/// operate or not. If disabled, the monitor's timer
		/// will still fire at every interval, but no check
		/// for changes is made.
		/// </summary>
		public bool IsEnabled
		{
			get
			{
				return m_isEnabled;
			}
			set
			{
				m_isEnabled = value;
			}
		}

		/// <summary>
		/// Gets or sets the period this class should wait between checking for updates.
		/// </summary>
		public TimeSpan TimerPeriod
		{
			get
			{
				return m_timerPeriod;
			}
			set
			{
				Sollavo.Util.Locking.Lock.getLock(this);
				try
				{
					m_timerPeriod = value;
					// A zero period turns checking off; setting a non-zero period later does not
					// turn it back on.
					if (m_timerPeriod == TimeSpan.Zero)
					{
						// This means that the user does not want to wait for updates!
						m_isEnabled = false;
					}
				}
				finally
				{
					Sollavo.Util.Locking.Lock.releaseLock(this);
				}
			}
		}

		protected bool m_isInitialised;

		/// <summary>
		/// Timer callback. The timer stays stopped while checkForUpdates runs and is rearmed in
		/// finally, so a failing check still schedules the next one. firstTime is cleared after the
		/// first run even when disabled.
		/// </summary>
		protected void onCheckForChanges(object state)
		{
			Sollavo.Util.Locking.Lock.getLock(this);

			try
			{
				lock (s_timerThreadLock)
				{
					m_timerThread = System.Threading.Thread.CurrentThread;
				}

				try
				{
					stopTimer();

					if(IsEnabled)
						checkForUpdates(m_firstTime);
				}
				catch(Exception ex)
				{
					// Exceptions from checkForUpdates are swallowed so that monitoring continues.
					string dud = ex.ToString();
				}

				lock (s_timerThreadLock)
				{
					m_timerThread = null;
				}
			}
			finally
			{
				m_timerThread = null;
				m_firstTime = false;
				startTimer(TimerPeriod);
				Sollavo.Util.Locking.Lock.releaseLock(this);
			}
		}

		protected abstract void checkForUpdates(bool firstTime);
	}
}
