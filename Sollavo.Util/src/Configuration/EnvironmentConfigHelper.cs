/*
 * Finds EnvironmentIdentificationConfig.xml by walking up from an application directory, loads it
 * and installs it as the shared ConfigEnvironment.Instance. The public overloads only choose the
 * start directory, the directory where the walk stops and an optional namespace. The private
 * recursive method checks one directory per call and logs the loaded settings through
 * LogConfigurationInfo before replacing the shared instance. If the walk reaches the stop
 * directory or the file system root without finding the file, it throws
 * EnvironmentConfigException.
 */
using System;
using System.IO;
using System.Reflection;
using Sollavo.Util.Configuration.DataModel;
using Sollavo.Util.Serialization;
using System.Security;
using Sollavo.Util.Configuration;

namespace Sollavo.Util.Configuration
{
    public class EnvironmentConfigHelper
    {

        /// <summary>
        /// applicationRootDir passes through the recursion unchanged, so the error names the
        /// starting directory rather than the last one checked. For example, starting at
        /// C:\apps\x\bin with topDir C:\apps checks bin, then x, then apps, and throws if none of
        /// them has the file.
        /// </summary>
        private static void initialiseEnvironmentConfig(string environmentIdentificationConfigDirectory, string topDir,
            string applicationRootDir, string environmentNamespace = null)
        {
            var environmentConfigPath = Path.Combine(environmentIdentificationConfigDirectory, "EnvironmentIdentificationConfig.xml");
            if (File.Exists(environmentConfigPath))
            {
                var environmentConfig = ObjectXmlSerializationHelper<EnvironmentIdentificationConfig>.load(environmentConfigPath);
                var configInfo = string.Format(
                    "*** EnvironmentIdentificationConfig Information Start ***" +
                    "\nPath: {0}" +
                    "\nSystemVariable: {1}" +
                    "\nNamespace: {2}" +
                    "\n*** EnvironmentIdentificationConfig Information End ***",
                    environmentConfigPath, environmentConfig.EnvironmentConfigPathSystemVariable, environmentConfig.EnvironmentNamespace);
                EnvironmentConfigHelper.LogConfigurationInfo(configInfo);

                ConfigEnvironment.Instance = new ConfigEnvironment(environmentConfig, environmentNamespace);
            }
            else if (!environmentIdentificationConfigDirectory.Equals(topDir, StringComparison.InvariantCultureIgnoreCase)
                && new DirectoryInfo(environmentIdentificationConfigDirectory).Parent != null)
            {
                // The stop test compares path text without regard to case. A topDir spelled
                // differently from DirectoryInfo.FullName, such as with a trailing separator, may
                // not match, and then the walk goes on to the root.
                var parentDir = new DirectoryInfo(environmentIdentificationConfigDirectory);
                initialiseEnvironmentConfig(parentDir.Parent.FullName, topDir, applicationRootDir, environmentNamespace);
            }
            else
            {
                throw new EnvironmentConfigException(string.Format(
                    "Missing environment identification file for application: '{0}'.", applicationRootDir));
            }

        }

        public static void LogConfigurationInfo(string info)
        {
            Sollavo.Util.Logging.LogHelper.log(info, Sollavo.Util.Logging.LogLevel.INFO);
        }

        /// <summary>
        /// This method searches for the environment identification file in the 
        /// application directory and its parent directories up to topDir.
        /// </summary>
        public static void InitialiseEnvironmentConfig(string topDir, string applicationRootDir)
        {
            initialiseEnvironmentConfig(applicationRootDir, topDir, applicationRootDir);
        }

        public static void InitialiseEnvironmentConfig(string applicationRootDir)
        {
            // Uses the application directory as topDir, so only that one directory is checked.
            initialiseEnvironmentConfig(applicationRootDir, applicationRootDir, applicationRootDir);
        }

        public static void InitialiseEnvironmentConfig(string topDir, string applicationRootDir, string environmentNamespace)
        {
            initialiseEnvironmentConfig(applicationRootDir, topDir, applicationRootDir, environmentNamespace);
        }
    }
}
