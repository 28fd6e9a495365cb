/*
 * Implements the progress-monitor interface with methods that do nothing and a cancel flag that is
 * always false, so work can report to nobody.
 */
using System;

namespace Sollavo.Util.Progress{
	
	public class NullSimpleProgressMonitor : ISimpleProgressMonitor {
		
		public NullSimpleProgressMonitor() {
		}
		
		public void init(string title, int totalCount){}
		public void message(string msg){}
		public void increment(int amount){}
		public void increment(int amount, string msg){}
		public bool IsCancelled { get { return false; } }
		public void finish(){}
		public void fatalError(string msg){}
							
	}

}
