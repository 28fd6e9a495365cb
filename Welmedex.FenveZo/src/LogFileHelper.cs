/*
 * Collects the paths of the add-in's log files for the current user. The add-in configuration
 * supplies the loader log and application log folder names, both resolved under the Personal
 * folder. On success the list holds exactly three paths in order: adxregistrator.log and
 * adxloader.log from the loader folder, which are not checked for existence, then the newest
 * ApplicationLog file. Each failed precondition throws a plain Exception describing it, instead of
 * returning a partial list.
 */
using Sollavo.TalvelixComAddin;
using System;
using System.Collections.Generic;

namespace Welmedex.FenveZo
{
    public class LogFileHelper
    {
        public static List<string> GetLogFileList()
        {
            var logFilePathList = new List<string>();
            string folderPath= Environment.GetFolderPath(Environment.SpecialFolder.Personal);
            if (!string.IsNullOrEmpty(folderPath))
            {
                if (AddinConfig.init())
                {
                    var loaderLogFolder = AddinConfig.Instance.LoaderLogDirectoryName;
                    var logFolder = AddinConfig.Instance.LogDirectoryName;
                    if (!string.IsNullOrEmpty(loaderLogFolder) && !string.IsNullOrEmpty(logFolder))
                    {
                        var loaderLogPath = System.IO.Path.Combine(folderPath, loaderLogFolder);
                        var applicationLogFileInfo = SharedHelper.GetMostRecentLogFile(System.IO.Path.Combine(folderPath, logFolder));
                        if (applicationLogFileInfo != null)
                        {
                            logFilePathList.Add(System.IO.Path.Combine(loaderLogPath, "adxregistrator.log"));
                            logFilePathList.Add(System.IO.Path.Combine(loaderLogPath, "adxloader.log"));
                            logFilePathList.Add(applicationLogFileInfo.FullName);
                        }
                        else
                        {
                            // When no application log is found, no list is returned at all, even
                            // though the two loader paths could still be built.
                            throw new Exception("Unable to find ApplicationLog file");
                        }
                    }
                    else
                    {
                        throw new Exception("Missing LoaderLogDirectoryName/LogDirectoryName properties in AddinConfig.");
                    }
                }
                else
                {
                    throw new Exception("Failed to initialise AddinConfig.");
                }
            }
            else
            {
                throw new Exception("Could not find folder path for 'Environment.SpecialFolder.Personal'.");
            }

            return logFilePathList;
        }
    }
}
