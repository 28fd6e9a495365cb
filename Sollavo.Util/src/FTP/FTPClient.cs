/*
 * Turns the event-driven FTPC component into blocking calls that return success flags. Each
 * request first clears a shared signal flag, then starts an FTPC action, then blocks on a monitor
 * until an event handler calls notify or the timeout runs out, which throws FTPException. The
 * error handler sets m_inError and m_errorMessage, and most calls return !m_inError. fileExists,
 * getFileSize and getFileDateTime read FTPC's current directory data without issuing Dir, so they
 * depend on an earlier login, changeDirectory or getFileNames call.
 */
using System;
using System.Collections;
using System.Threading;
using System.IO;
using FTPCom;

namespace Sollavo.Util.FTP
{
	/// <summary>
	/// Summary description for FTPClient.
	/// </summary>
	/// <remarks>
	/// This class does not work in thread mode. Always use the constructor without
	/// using the m_ftpc.Open method. Network, >3, port #, extension, applicationcore
	/// </remarks>
	public class FTPClient
	{
		private object m_monitor = new object();
		/// <summary>
		/// resetSignal clears this before each request, so a signal left by an earlier event cannot
		/// end the next wait early.
		/// </summary>
		private bool m_signalled = false;
		private FTPCom.FTPC m_ftpc;
		private bool m_inError = false;
		private string m_errorMessage = string.Empty;
		private long m_bytesTransferred;
		private long m_transferTime;
		private int m_responseTimeout= 10000;
		/// <summary>
		/// Adds time to transfer timeouts in proportion to size; for example 1,000,000 bytes / 2 =
		/// 500,000 ms on top of the response timeout.
		/// </summary>
		private int m_lowestExpectedTransferRate = 2; //bytes/millisecond

		private const string CRLF = "\r\n";


		/// <summary>
		/// Defaults are 255 directory files, a 10,000 ms timeout and passive mode on.
		/// </summary>
		public FTPClient(string hostName, string userName, string password) : this( hostName, userName, password, 255, 10000, true)
		{
		}


		public FTPClient(string hostName, string userName, string password, int maxDirectoryFiles, int repsonseTimeout, bool supportsPassiveMode)
		{
			m_responseTimeout = repsonseTimeout;
			
			m_ftpc = new FTPC(maxDirectoryFiles, supportsPassiveMode);
			m_ftpc.Hostname = hostName;
			m_ftpc.Username = userName;
			m_ftpc.Password = password;

			// Every handler ends in notify, so any completion, error or termination event wakes
			// the waiting call.
			m_ftpc.Error += new FTPEventHandler(ftpcError);
			m_ftpc.Connected += new FTPEventHandler(ftpcConnected);
			m_ftpc.FileDownloadCompleted += new FTPEventHandler(ftpcFileDownloadCompleted);
			m_ftpc.FileUploadCompleted += new FTPEventHandler(ftpcFileUploadCompleted);
			m_ftpc.Logged += new FTPEventHandler(ftpcLoggedIn);
			m_ftpc.DirCompleted += new FTPEventHandler(ftpcDirCompleted);
			m_ftpc.ConnectionTerminated += new FTPEventHandler(ftpcConnectionTerminated);
		}

		public bool connect()
		{
			return connect(true);
		}

		public bool connect(bool forceLogin)
		{
			// Cleared first so an error from an earlier call does not fail this connect.
			m_inError = false;

			resetSignal();
			m_ftpc.Connect();

			wait(m_responseTimeout);

			// When login runs, its errors also land in m_inError, so the return value reflects
			// both steps.
			if(!m_inError & forceLogin)
				login();

			return !m_inError;
		}

		public bool login(string userName, string password, bool forceDir)
		{
			m_ftpc.Username = userName;
			m_ftpc.Password = password;

			return login(forceDir);
		}

		public bool login()
		{
			return login(true);
		}

		public bool login(bool forceDir)
		{
			resetSignal();
			// The wait runs only when Login accepts the request; if it returns false, nothing here
			// marks an error.
			if(m_ftpc.Login())
				wait(m_responseTimeout);

			if(!m_inError & forceDir)
			{
				// Refreshes the directory listing that fileExists reads without asking the server
				// itself.
				resetSignal();
				m_ftpc.Dir();
				wait(m_responseTimeout);
			}

			return !m_inError;
		}

		public bool disconnect()
		{
			m_inError = false;

			// Does not wait for ConnectionTerminated, so an error raised later is not seen in this
			// return value.
			m_ftpc.Disconnect();

			return !m_inError;
		}

		public void dir()
		{
			// Neither resets nor waits, so a later DirCompleted signal can end the next wait
			// early.
			m_ftpc.Dir();
		}

		public bool changeDirectory(string directoryPath)
		{
			// "a/b\\c" gives "a", "b", "c"; a leading separator yields an empty first segment,
			// which is passed on as is.
			string[] directories = directoryPath.Split(new char[]{Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar});

			bool changed = false;

			for(int i = 0; i < directories.Length; i++)
				if(changeSingleDirectory(directories[i]))
					changed = true;
				else
				{
					// Stops at the first failing segment, and the directories already entered stay
					// entered.
					changed = false;
					break;
				}

			return changed;
		}

		public bool fileExists(string fileName)
		{
			m_inError = false;

			bool found = false;

			// Compares without regard to case, against the listing left by the last Dir.
			string fileNameLower = fileName.ToLower();

			for(int i=0; i<m_ftpc.FileCount && !found; i++)
				if(m_ftpc.GetFileName(i).ToLower() == fileNameLower)
					found = true;

			return found;
		}

		public ArrayList getFileNames()
		{
			ArrayList fileNames = new ArrayList();
			// Re-lists the current directory so the names read below are fresh; its result is
			// ignored.
			changeSingleDirectory(".");

			for(int i=0; i<m_ftpc.FileCount; i++)
			{
				fileNames.Add(m_ftpc.GetFileName(i).ToLower());
			}

			return fileNames;
		}

		public int getFileSize(string fileName)
		{
			return m_ftpc.GetFileSize(fileName);
		}

		public DateTime getFileDateTime(string fileName)
		{
			return m_ftpc.GetFileDate(fileName);
		}

		public bool downloadFile(string fileName)
		{
			return downloadFile(fileName, null);
		}

		public bool downloadFile(string fileName, string tempFileName)
		{
			m_inError = false;
			bool downloaded = false;
			bool xferStarted = false;
			string localFileName = null;

			resetSignal();
			// With a temp name, the file is saved locally under tempFileName in LocalFolder, and
			// that is the path whose time is set.
			if(tempFileName!=null && tempFileName.Length>0)
			{
				localFileName = Path.Combine(LocalFolder, tempFileName);
				xferStarted = m_ftpc.FileDownload(fileName, tempFileName);
			}
			else
			{
				localFileName = Path.Combine(LocalFolder, fileName);
				xferStarted = m_ftpc.FileDownload(fileName);
			}

			if(xferStarted)
			{
				// Integer division: a 40,000-byte file gives 10,000 + 40,000 / 2 = 30,000 ms.
				int waitPeriod = m_responseTimeout + (getFileSize(fileName) / m_lowestExpectedTransferRate);    // abcd/(ab/ms)=cd;
				wait(waitPeriod);

				if(!m_inError)
				{
					DateTime fileDateTime = getFileDateTime(fileName);

					// Copies the server's file date onto the local copy.
					File.SetLastWriteTime(localFileName, fileDateTime);

					downloaded = true;
				}
			}

			return downloaded;
		}

		public bool uploadFile(string fileName, int fileSize)
		{
			m_inError = false;

			resetSignal();
			// The return value of FileUpload is ignored, so this always waits the full scaled
			// period unless an event arrives first.
			m_ftpc.FileUpload(fileName, fileSize);

			int waitPeriod = m_responseTimeout + fileSize / m_lowestExpectedTransferRate;
			wait(waitPeriod);

			return !m_inError;
		}

		public string LocalFolder
		{
			get{ return m_ftpc.LocalFolder; }
			set{ m_ftpc.LocalFolder = value; }
		}

		public int ResponseTimeout
		{
			get{ return m_responseTimeout; }
			set{ m_responseTimeout = value; }
		}

		public bool InError
		{
			get{ return m_inError; }
		}

		public string ErrorMessage
		{
			get{ return m_errorMessage; }
		}

		public long BytesTransferred
		{
			get{ return m_bytesTransferred; }
		}

		public long TransferTime
		{
			get{ return m_transferTime; }
		}

		private bool changeSingleDirectory(string directory)
		{
			m_inError = false;

			bool dirChanged = false;

			if(m_ftpc.DirChange(directory))
			{	
				resetSignal();
				m_ftpc.Dir();
				wait(m_responseTimeout);

				dirChanged = !m_inError;
			}

			return dirChanged;
		}

		#region FTPC event handlers

		private void ftpcConnected(object sender, FTPEventArgs e)
		{
			notify();
		}

		private void ftpcLoggedIn(object sender, FTPEventArgs e)
		{
			notify();
		}

		private void ftpcFileDownloadCompleted(object sender, FTPEventArgs e)
		{
			m_bytesTransferred = e.TotalBytes;
			m_transferTime = e.TimeElapsed;

			notify();
		}

		private void ftpcFileUploadCompleted(object sender, FTPEventArgs e)
		{
			m_bytesTransferred = e.TotalBytes;
			m_transferTime = e.TimeElapsed;

			notify();
		}

		private void ftpcDirCompleted(object sender, FTPEventArgs e)
		{
			notify();
		}

		/// <summary>
		/// Still notifies, so the waiting call returns at once with the error rather than timing
		/// out.
		/// </summary>
		private void ftpcError(object sender, FTPEventArgs e)
		{
			m_inError = true;
			m_errorMessage = e.Message;

			notify();
		}

		private void ftpcConnectionTerminated(object sender, FTPEventArgs e)
		{
			notify();
		}

		#endregion

		private void wait()
		{
			wait(0);
		}

		private void notify()
		{
			lock(this.m_monitor)
			{
				m_signalled = true;
				Monitor.PulseAll(this.m_monitor);
			}
		}

		private void resetSignal()
		{
			lock(this.m_monitor)
			{
				m_signalled = false;
			}
		}

		/// <summary>
		/// A positive wait times out with FTPException; zero or less waits with no limit. A pulse
		/// sent before this lock is taken is remembered and ends the wait at once.
		/// </summary>
		private void wait(int milliSecondsToWait)
		{
			lock(this.m_monitor)
			{
				if(milliSecondsToWait > 0)
				{
					bool waitFinished = m_signalled || Monitor.Wait(this.m_monitor, milliSecondsToWait);

					// Seconds come from integer division, so a 30,500 ms wait is reported as 30
					// seconds.
					if(!waitFinished)
						throw new FTPException("Time Out: No response from FTP server in " + (milliSecondsToWait/1000) + " seconds.");
				}
				else if(!m_signalled)
					Monitor.Wait(this.m_monitor);

				// Consumes the signal so that the next wait needs a fresh event.
				m_signalled = false;
			}
		}

	}
}
