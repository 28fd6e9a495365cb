using System;
using System.IO;

namespace Sollavo.TalvelixClientCommon
{
    /// <summary>
    /// Removes the folders the toolkit and its Add-in Express loader leave in the user's
    /// Documents, reporting each step through CleanUpHelperEvent.
    /// </summary>
    public static class CleanUpHelper
    {
        private const string ADDIN_EXPRESS_FOLDER_NAME = "Add-in Express";
        private const string TOOLKIT_FOLDER_NAME = "GARRALIN Caldera Toolkit";

        public static event EventHandler<CleanUpHelperEventArgs> CleanUpHelperEvent;

        /// <summary>
        /// Deletes Documents\Add-in Express with everything in it.
        /// </summary>
        public static void deleteMyDocumentsAddinExpressFolder(bool throwOnError)
        {
            deleteMyDocumentsFolder(ADDIN_EXPRESS_FOLDER_NAME, throwOnError, true);
        }

        /// <summary>
        /// Deletes Documents\GARRALIN Caldera Toolkit (preferences and logs); without recursive
        /// only an empty folder can go.
        /// </summary>
        public static void deleteMyDocumentsToolkitFolder(bool throwOnError, bool recursive)
        {
            deleteMyDocumentsFolder(TOOLKIT_FOLDER_NAME, throwOnError, recursive);
        }

        private static void deleteMyDocumentsFolder(string folderName, bool throwOnError, bool recursive)
        {
            string path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), folderName);
            try
            {
                if (Directory.Exists(path))
                {
                    Directory.Delete(path, recursive);
                    raiseEvent(string.Format("Removed folder: '{0}'", path));
                }
                else
                {
                    raiseEvent(string.Format("Folder not found: '{0}'", path));
                }
            }
            catch (Exception ex)
            {
                raiseEvent(string.Format("Unable to remove folder '{0}': {1}", path, ex.Message));
                if (throwOnError)
                {
                    throw;
                }
            }
        }

        private static void raiseEvent(string message)
        {
            var handler = CleanUpHelperEvent;
            if (handler != null)
            {
                handler(null, new CleanUpHelperEventArgs(message));
            }
        }
    }
}
