/*
 * Keeps one process-wide set of thread pools keyed by machine name: for each machine a general
 * pool and a separate pool for file work. initialise must run before getThreadPool, and calling it
 * again replaces the whole set.
 */
using System;
using System.Collections;
using System.Collections.Specialized;
namespace Sollavo.Util.Threading
{
	public class ThreadPoolFactory
	{
		private ThreadPoolFactory()
		{
		}

		public static void initialise(MachineDescriptor[] machines)
		{
			s_instance=new ThreadPoolFactory();
			s_instance.createThreadPools(machines);
		}

		public static ThreadPool getThreadPool(string machineName, bool isFile)
		{
			if (s_instance == null)
			{
				throw new InvalidOperationException("Call initialise on the ThreadPoolFactory first!");
			}
			// ListDictionary returns null for a name it does not hold, so an unknown machine
			// yields a null pool.
			if(isFile==false)
				return (ThreadPool) s_instance.ThreadPools[machineName];
			else
				return (ThreadPool) s_instance.ThreadPoolsFiles[machineName];
		}

        public static ThreadPool getThreadPool(MachineDescriptor machine, bool isFile)
		{
			return getThreadPool(machine.Name, isFile);
		}

		private IDictionary ThreadPools
		{
			get
			{
				return m_threadPools;
			}
		}

		private IDictionary ThreadPoolsFiles
		{
			get
			{
				return m_threadPoolsFiles;
			}
		}

		private void createThreadPools(MachineDescriptor[] machines)
		{
			foreach (MachineDescriptor machine in machines)
			{
				if (!m_threadPools.Contains(machine.Name))
				{
					// Sized from the descriptor, e.g. 4 CPUs at 2 threads each gives 8 workers. A
					// repeated machine name keeps the pools made for its first entry.
					m_threadPools.Add(machine.Name,
						new ThreadPool(machine.CPUCount * machine.ThreadsPerCPU));
				}
				if(!m_threadPoolsFiles.Contains(machine.Name))
				{
					m_threadPoolsFiles.Add(machine.Name, new ThreadPool(machine.ThreadsForFile));
				}
			}

		}

		static ThreadPoolFactory()
		{
		}
		
		private static ThreadPoolFactory s_instance;
		private IDictionary m_threadPools = new ListDictionary();
		private IDictionary m_threadPoolsFiles = new ListDictionary();
	}
}
