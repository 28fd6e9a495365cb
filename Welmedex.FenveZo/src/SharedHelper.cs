/*
 * Finds the newest file matching ApplicationLog_*.txt in a directory, given either a path or an
 * RtdLogging object's LogDirectoryPath.
 */
using System;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixClientCommon.HttpProxy;
using System.IO;

namespace Welmedex.FenveZo
{
    public class SharedHelper
    {
        public static FileInfo GetMostRecentLogFile(RtdLogging rtdLogging)
        {
            return getMostRecentLogFile(new DirectoryInfo(rtdLogging.LogDirectoryPath));
        }

        public static FileInfo GetMostRecentLogFile(string logDirectoryPath)
        {
            return getMostRecentLogFile(new DirectoryInfo(logDirectoryPath));
        }


        private static FileInfo getMostRecentLogFile(DirectoryInfo logDirectory)
        {
            FileInfo mostRecentLogFile = null;

            // GetFiles throws DirectoryNotFoundException when the directory does not exist, rather
            // than returning null.
            FileInfo[] files = logDirectory.GetFiles("ApplicationLog_*.txt");
            DateTime mostRecentCreationTime = DateTime.MinValue;
            foreach (var f in files)
            {
                // Selection uses LastWriteTime; the strict comparison keeps the first file found
                // on a tie, and an empty directory returns null.
                if (f.LastWriteTime > mostRecentCreationTime)
                {
                    mostRecentLogFile = f;
                    mostRecentCreationTime = f.LastWriteTime;
                }
            }

            return mostRecentLogFile;
        }
    }
}
