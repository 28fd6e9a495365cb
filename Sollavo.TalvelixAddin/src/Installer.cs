/*
 * Installer class that installer tooling picks up because of RunInstaller(true), and which keeps a
 * per-user folder and install-time files in order. Commit logs the client version, runs the base
 * commit and then makes sure a folder named by PRODUCT_NAME exists under the user's Documents
 * folder. Uninstall sends CleanUpHelper's messages into the same log, runs the base uninstall, has
 * CleanUpHelper delete the data folders and then removes .TMP files beside the installed assembly.
 * Every step writes through logMessage to one append-only file in the temp folder.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using Sollavo.TalvelixClientCommon;
using System.Runtime.InteropServices;
using System.Threading;

namespace Sollavo.TalvelixAddin
{
    [RunInstaller(true)]
    public class Installer : System.Configuration.Install.Installer
    {
        [DllImport("user32", EntryPoint = "EndTask")]
        static extern int EndTask(IntPtr hWnd,  bool fShutDown, bool fForce);
        private const string PRODUCT_NAME = "GARRALIN Caldera Toolkit";

        private System.ComponentModel.IContainer components;

        /// <summary>
        /// public constructor
        /// </summary>
		public Installer()
		{
			InitializeComponent();
		}

        /// <summary>
        /// On uninstall delete the add-in's data folders and the temporary files
        /// left in the installation folder.
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            // The event is reached through the type name, so it is static. Subscribing before any
            // cleanup call lets the messages that CleanUpHelper raises appear in the install log.
            CleanUpHelper.CleanUpHelperEvent += new EventHandler<CleanUpHelperEventArgs>(CleanUpHelper_CleanUpHelperEvent);
            logMessage("Uninstallation started");
            Thread.Sleep(100);
            base.Uninstall(savedState);

            string strAssemblyPath = string.Empty;
            string strDir = string.Empty;
            try
            {
                // remove all Sollavo data folders
                CleanUpHelper.deleteMyDocumentsAddinExpressFolder(false);
                CleanUpHelper.deleteMyDocumentsToolkitFolder(false, true);

                // The installer context fills "assemblypath" with the installed assembly's path.
                // If the key is absent, the value is null and the check below skips the TMP
                // cleanup.
                strAssemblyPath = Context.Parameters["assemblypath"];
                logMessage(string.Format("Toolkit assembly path: '{0}'", strAssemblyPath));

                strDir = Path.GetDirectoryName(strAssemblyPath);
                logMessage(string.Format("Installation folder path: '{0}'", strDir));

                // Any exception in this try block goes to the empty catch, so Uninstall still logs
                // completion. A file that cannot be deleted stops the deletion of the TMP files
                // that follow it.
                if (!String.IsNullOrEmpty(strAssemblyPath) && Directory.Exists(strDir))
                {
                    // Only the top level of the installation folder is searched, not its
                    // subfolders.
                    string[] tmpFiles = Directory.GetFiles(strDir, "*.TMP");
                    foreach (string file in tmpFiles)
                    {
                        File.Delete(file);
                        logMessage(string.Format("Removed file: '{0}'", file));
                    }
                }
            }
            catch { }
            logMessage("Uninstallation completed");
        }

        public override void Commit(IDictionary savedState)
        {
            logMessage("Installation started");
            logMessage(string.Format("Installing client version: {0}", ClientVersion()));
            
            Thread.Sleep(100);
            base.Commit(savedState);
            // SpecialFolder.Personal resolves to the current user's Documents folder. Unlike in
            // Uninstall, an I/O failure here is not caught and reaches the installer.
            string personalToolkitFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), PRODUCT_NAME);
            logMessage(string.Format("Personal Toolkit folder: '{0}'", personalToolkitFolder));
            if (!Directory.Exists(personalToolkitFolder))
            {
                logMessage("Personal Toolkit folder not found");
                Directory.CreateDirectory(personalToolkitFolder);
                logMessage("Personal Toolkit folder created");
            }

            logMessage("Installation completed");
        }

        /// <summary>
        /// Joins Major, Minor and Build with commas, so version 3.2.15 gives "3,2,15". When reading
        /// ClientInfo.Version throws, the reason is logged and fixed text is returned, so Commit
        /// can continue.
        /// </summary>
        private string ClientVersion()
        {
            try
            {
                Version version = ClientInfo.Version;
                return String.Format("{0},{1},{2}", version.Major, version.Minor, version.Build);
            }
            catch (Exception ex)
            {
                string msg = String.Format("Unable to determine client version: {0}", ex.Message);
                logMessage(msg);
                return "Unable to determine client version";
            }
        }

        /// <summary>
        /// Appends one timestamped line to TalvelixInstall.log in the user's temp folder and ignores
        /// every I/O error, so logging can never fail an install step.
        /// </summary>
        private void logMessage(string message)
        {
            try
            {
                string logDir = Path.GetTempPath();
                if (Directory.Exists(logDir))
                {
                    using (StreamWriter sw = File.AppendText(Path.Combine(logDir, "TalvelixInstall.log")))
                    {
                        // Each line starts with the local time in 24-hour format, followed by " :
                        // " and the message.
                        sw.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " : " + message);
                        sw.Close();
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Forwards each CleanUpHelper message to logMessage unchanged.
        /// </summary>
        void CleanUpHelper_CleanUpHelperEvent(object sender, CleanUpHelperEventArgs e)
        {
            logMessage(e.Message);
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // The components container is created in InitializeComponent, and it is released only
            // on an explicit dispose, not on finalization.
            if( disposing )
            {
                if( components != null )
                    components.Dispose();
            }
            base.Dispose( disposing );
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            components = new System.ComponentModel.Container();
        }
		#endregion
	}
}
