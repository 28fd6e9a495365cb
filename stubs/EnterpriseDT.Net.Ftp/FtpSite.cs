// Shared by the stand-ins for edtFTPnet (EnterpriseDT.Net.Ftp) and FTPCom: the FTP work itself,
// done through System.Net.FtpWebRequest. Each call is one request that logs in again; server
// paths are taken from the login folder, "/" being that folder.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace FtpStandIn
{
    internal class FtpEntry
    {
        public string Name;
        public long Size;
        public DateTime Modified;
        public bool IsDirectory;
    }

    internal class FtpSite
    {
        public string Host;
        public int Port = 21;
        public string UserName;
        public string Password;
        public bool Passive = true;
        public bool Binary = true;
        /// <summary>Milliseconds; 0 or less keeps FtpWebRequest's default.</summary>
        public int Timeout;
        /// <summary>The current server folder, always starting with "/".</summary>
        public string Directory = "/";

        /// <summary>Opens the control connection and reads the server's greeting, without logging in.</summary>
        public void CheckServer()
        {
            using (var client = new TcpClient())
            {
                var connecting = client.BeginConnect(Host, Port, null, null);
                if (!connecting.AsyncWaitHandle.WaitOne(Timeout > 0 ? Timeout : 10000))
                    throw new IOException("No answer from " + Host + ":" + Port);
                client.EndConnect(connecting);
                client.ReceiveTimeout = Timeout > 0 ? Timeout : 10000;
                var reader = new StreamReader(client.GetStream());
                string greeting = reader.ReadLine() ?? "";
                if (!greeting.StartsWith("220"))
                    throw new IOException("Not an FTP server at " + Host + ":" + Port + ": " + greeting);
            }
        }

        /// <summary>Logs in and asks for the folder; a refused login throws WebException.</summary>
        public void Login()
        {
            using (Send(Directory, WebRequestMethods.Ftp.PrintWorkingDirectory)) { }
        }

        /// <summary>The path of name taken from the current folder, with "." and ".." worked out.</summary>
        public string Resolve(string name)
        {
            var parts = new List<string>();
            string path = name.StartsWith("/") ? name : Directory + "/" + name;
            foreach (string part in path.Split(new[] { '/', '\\' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (part == "..") { if (parts.Count > 0) parts.RemoveAt(parts.Count - 1); }
                else if (part != ".") parts.Add(part);
            }
            return "/" + string.Join("/", parts);
        }

        /// <summary>The entries of a folder, from a Unix-style LIST reply; "." and ".." are left out.</summary>
        public List<FtpEntry> List(string folder)
        {
            var entries = new List<FtpEntry>();
            using (var response = Send(Resolve(folder).TrimEnd('/') + "/", WebRequestMethods.Ftp.ListDirectoryDetails))
            using (var reader = new StreamReader(response.GetResponseStream()))
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    FtpEntry entry = ParseListLine(line);
                    if (entry != null && entry.Name != "." && entry.Name != "..")
                        entries.Add(entry);
                }
            }
            return entries;
        }

        public long Size(string name)
        {
            using (var response = Send(Resolve(name), WebRequestMethods.Ftp.GetFileSize))
                return response.ContentLength;
        }

        public DateTime Modified(string name)
        {
            using (var response = Send(Resolve(name), WebRequestMethods.Ftp.GetDateTimestamp))
                return response.LastModified;
        }

        /// <summary>False when the server has no file of that name.</summary>
        public bool Exists(string name)
        {
            try
            {
                Size(name);
                return true;
            }
            catch (WebException e)
            {
                if (ReplyCode(e) == "550")
                    return false;
                throw;
            }
        }

        public void Delete(string name)
        {
            using (Send(Resolve(name), WebRequestMethods.Ftp.DeleteFile)) { }
        }

        /// <summary>Returns the number of bytes sent.</summary>
        public long Upload(string localFile, string remoteName)
        {
            var request = Create(Resolve(remoteName), WebRequestMethods.Ftp.UploadFile);
            long total;
            using (var source = File.OpenRead(localFile))
            {
                using (var target = request.GetRequestStream())
                    source.CopyTo(target);
                total = source.Length;
            }
            using (request.GetResponse()) { }
            return total;
        }

        /// <summary>Returns the number of bytes received.</summary>
        public long Download(string remoteName, string localFile)
        {
            using (var response = Send(Resolve(remoteName), WebRequestMethods.Ftp.DownloadFile))
            using (var source = response.GetResponseStream())
            using (var target = File.Create(localFile))
            {
                source.CopyTo(target);
                return target.Length;
            }
        }

        /// <summary>The three-digit reply of a refused request, or "" when the server gave none.</summary>
        public static string ReplyCode(WebException e)
        {
            var response = e.Response as FtpWebResponse;
            return response == null ? "" : ((int)response.StatusCode).ToString();
        }

        FtpWebResponse Send(string path, string method)
        {
            return (FtpWebResponse)Create(path, method).GetResponse();
        }

        FtpWebRequest Create(string path, string method)
        {
            string escaped = string.Join("/", path.Split('/').Select(Uri.EscapeDataString));
            var request = (FtpWebRequest)WebRequest.Create(new Uri("ftp://" + Host + ":" + Port + escaped));
            request.Method = method;
            request.Credentials = new NetworkCredential(UserName, Password);
            request.UsePassive = Passive;
            request.UseBinary = Binary;
            request.KeepAlive = false;
            if (Timeout > 0)
                request.Timeout = Timeout;
            return request;
        }

        /// <summary>
        /// Reads "perms links owner group size month day time-or-year name"; a date without a year
        /// is taken in the last twelve months. Other lines give null.
        /// </summary>
        static FtpEntry ParseListLine(string line)
        {
            string[] fields = line.Split(new[] { ' ' }, 9, StringSplitOptions.RemoveEmptyEntries);
            long size;
            if (fields.Length < 9 || !long.TryParse(fields[4], out size))
                return null;
            string stamp = fields[5] + " " + fields[6] + " " + fields[7];
            DateTime modified;
            if (fields[7].Contains(":"))
            {
                DateTime.TryParseExact(stamp, "MMM d HH:mm", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out modified);
                if (modified > DateTime.Now.AddDays(1))
                    modified = modified.AddYears(-1);
            }
            else
                DateTime.TryParseExact(stamp, "MMM d yyyy", CultureInfo.InvariantCulture, DateTimeStyles.AllowWhiteSpaces, out modified);
            return new FtpEntry { Name = fields[8], Size = size, Modified = modified, IsDirectory = fields[0].StartsWith("d") };
        }
    }
}
