// Stand-in for the FTPCom component (FTPC, FTPEventHandler, FTPEventArgs): only the members that
// Sollavo.Util's FTPClient calls, written from that caller. The FTP work is done for real through
// System.Net.FtpWebRequest (see FtpSite.cs). As with the component, Connect, Login, Dir and the
// transfers return at once and tell their end by an event from another thread; FTPClient waits
// for that event after each call, so the event is held until the calling thread waits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using FtpStandIn;

namespace FTPCom
{
    public delegate void FTPEventHandler(object sender, FTPEventArgs e);

    public class FTPEventArgs : EventArgs
    {
        public string Message { get; internal set; }
        public long TotalBytes { get; internal set; }
        /// <summary>Milliseconds.</summary>
        public long TimeElapsed { get; internal set; }
    }

    public class FTPC
    {
        /// <summary>Longest time an event is held for the calling thread to wait for it.</summary>
        const int EventHoldMilliseconds = 10000;

        readonly FtpSite m_site = new FtpSite();
        readonly int m_maxDirectoryFiles;
        List<FtpEntry> m_listing = new List<FtpEntry>();

        public FTPC(int maxDirectoryFiles, bool supportsPassiveMode)
        {
            m_maxDirectoryFiles = maxDirectoryFiles;
            m_site.Passive = supportsPassiveMode;
            LocalFolder = "";
        }

        public event FTPEventHandler Error;
        public event FTPEventHandler Connected;
        public event FTPEventHandler Logged;
        public event FTPEventHandler DirCompleted;
        public event FTPEventHandler FileDownloadCompleted;
        public event FTPEventHandler FileUploadCompleted;
        public event FTPEventHandler ConnectionTerminated;

        /// <summary>The server's name or address; a port may follow after a colon, else 21.</summary>
        public string Hostname
        {
            get { return m_site.Port == 21 ? m_site.Host : m_site.Host + ":" + m_site.Port; }
            set
            {
                string[] parts = value.Split(':');
                m_site.Host = parts[0];
                m_site.Port = parts.Length > 1 ? int.Parse(parts[1]) : 21;
            }
        }
        public string Username { get { return m_site.UserName; } set { m_site.UserName = value; } }
        public string Password { get { return m_site.Password; } set { m_site.Password = value; } }
        /// <summary>Folder of the local files named in transfers.</summary>
        public string LocalFolder { get; set; }

        /// <summary>Entries of the last listing, at most maxDirectoryFiles.</summary>
        public int FileCount { get { return m_listing.Count; } }

        public string GetFileName(int index) { return m_listing[index].Name; }

        public void Connect()
        {
            Start(Connected, args => m_site.CheckServer());
        }

        /// <summary>True when the login was started.</summary>
        public bool Login()
        {
            Start(Logged, args => m_site.Login());
            return true;
        }

        /// <summary>Lists the current server folder.</summary>
        public void Dir()
        {
            Start(DirCompleted, args => m_listing = m_site.List(".").Take(m_maxDirectoryFiles).ToList());
        }

        /// <summary>Changes the server folder at once; false when the server has no such folder.</summary>
        public bool DirChange(string directory)
        {
            string path = m_site.Resolve(directory);
            try
            {
                m_site.List(path);
            }
            catch (Exception e)
            {
                Raise(Error, new FTPEventArgs { Message = e.Message });
                return false;
            }
            m_site.Directory = path;
            return true;
        }

        public void Disconnect()
        {
            m_listing = new List<FtpEntry>();
            Raise(ConnectionTerminated, new FTPEventArgs());
        }

        /// <summary>The size from the last listing, else from the server; 0 for a file the server
        /// does not have (a transfer of it fails through Error).</summary>
        public int GetFileSize(string fileName)
        {
            FtpEntry entry = Listed(fileName);
            if (entry != null)
                return (int)entry.Size;
            try
            {
                return (int)m_site.Size(fileName);
            }
            catch (System.Net.WebException)
            {
                return 0;
            }
        }

        /// <summary>The date from the last listing, else from the server.</summary>
        public DateTime GetFileDate(string fileName)
        {
            FtpEntry entry = Listed(fileName);
            return entry != null ? entry.Modified : m_site.Modified(fileName);
        }

        public bool FileDownload(string fileName)
        {
            return FileDownload(fileName, fileName);
        }

        /// <summary>Downloads fileName into LocalFolder under localName.</summary>
        public bool FileDownload(string fileName, string localName)
        {
            string localFile = Path.Combine(LocalFolder, localName);
            Start(FileDownloadCompleted, args => args.TotalBytes = m_site.Download(fileName, localFile));
            return true;
        }

        /// <summary>Uploads fileName, taken from LocalFolder, into the current server folder.</summary>
        public void FileUpload(string fileName, int fileSize)
        {
            string localFile = Path.Combine(LocalFolder, fileName);
            Start(FileUploadCompleted, args => args.TotalBytes = m_site.Upload(localFile, Path.GetFileName(fileName)));
        }

        FtpEntry Listed(string fileName)
        {
            return m_listing.FirstOrDefault(entry => string.Equals(entry.Name, fileName, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>
        /// Does the work on another thread, then raises done, or Error with the failure's message,
        /// once the calling thread waits (or after EventHoldMilliseconds).
        /// </summary>
        void Start(FTPEventHandler done, Action<FTPEventArgs> work)
        {
            Thread caller = Thread.CurrentThread;
            var worker = new Thread(() =>
            {
                var args = new FTPEventArgs();
                var clock = Stopwatch.StartNew();
                FTPEventHandler handler = done;
                try
                {
                    work(args);
                }
                catch (Exception e)
                {
                    args.Message = e.Message;
                    handler = Error;
                }
                args.TimeElapsed = clock.ElapsedMilliseconds;
                clock.Restart();
                while ((caller.ThreadState & System.Threading.ThreadState.WaitSleepJoin) == 0 && clock.ElapsedMilliseconds < EventHoldMilliseconds)
                    Thread.Sleep(1);
                Raise(handler, args);
            });
            worker.IsBackground = true;
            worker.Start();
        }

        void Raise(FTPEventHandler handler, FTPEventArgs args)
        {
            if (handler != null)
                handler(this, args);
        }
    }
}
