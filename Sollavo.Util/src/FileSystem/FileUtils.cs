using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

namespace Sollavo.Util.FileSystem
{
    public class FileUtils
    {
        private const long ERROR_SHARING_VIOLATION = 0x20;
        private const long ERROR_LOCK_VIOLATION = 0x21;
        private const long ERROR_HANDLE_DISK_FULL = 0x27;
        private const long ERROR_DISK_FULL = 0x70;

        private static readonly string DEFAULT_ENCODING = "Default";

        /// <summary>
        /// Retry (e.g. for opening a lcoked (in Excel) output file)
        /// </summary>
        /// <param name="expression"></param>
        /// <param name="exceptionRetryFunc"></param>
        public static void Retry(Action expression, Func<Exception, int, bool> exceptionRetryFunc)
        {
            // Runs the expression until it succeeds. After each failure the function gets the
            // exception and the attempt count, starting at 1, and decides whether to try again.
            // There is no built-in limit or delay, so the function must eventually return false.
            for (int retryCount = 0; ; )
            {
                try
                {
                    expression();
                    break;
                }
                catch (Exception ex)
                {
                    // Pass the exception through the strategy function. 
                    // If it returns false, the exception is re-thrown, otherwise it's ignored
                    retryCount++;
                    if (!exceptionRetryFunc(ex, retryCount))
                    {
                        // A bare throw keeps the original stack trace.
                        throw;
                    }
                }
            }
        }

        /// <summary>
        /// Returns a value indicating whether or not a file can be deleted.
        /// </summary>
        /// <param name="filePath"></param>
        /// <param name="removeReadOnlyAttribute"></param>
        /// <returns></returns>
        public static bool CanDeleteFile(string filePath, bool removeReadOnlyAttribute = false)
        {
            return CanDeleteFile(new FileInfo(filePath), removeReadOnlyAttribute);
        }

        /// <summary>
        /// Returns a value indicating whether or not a file can be deleted.
        /// </summary>
        /// <param name="fileInfo"></param>
        /// <param name="removeReadOnlyAttribute"></param>
        /// <returns></returns>
        public static bool CanDeleteFile(FileInfo fileInfo, bool removeReadOnlyAttribute = false)
        {
            // A file counts as deletable only if it can be opened for read/write with no sharing.
            // Any exception, including a missing file, gives false.
            bool canDelete = true;

            FileStream fileStream = null;

            try
            {
                if (fileInfo.IsReadOnly)
                {
                    if (removeReadOnlyAttribute)
                    {
                        // Clearing the attribute changes the file on disk even though nothing is
                        // deleted here, and it stays cleared whatever this method returns.
                        fileInfo.IsReadOnly = false;
                    }
                    else
                    {
                        canDelete = false;
                    }
                }

                if (canDelete)
                {
                    // The handle is opened only to test access and is closed in the finally block.
                    fileStream = File.Open(fileInfo.FullName, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
                }
            }
            catch (Exception)
            {
                canDelete = false;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return canDelete;
        }

        /// <summary>
        /// Returns a value indicating whether or not a file can be exclusively opened.
        /// (i.e. The file is locked by another application.)
        /// </summary>
        /// <param name="filePath"></param>
        /// <returns></returns>
        public static bool IsFileLocked(string filePath)
        {
            bool isFileLocked = false;

            FileStream fileStream = null;

            try
            {
                // Only sharing and lock violations count as locked. Other IO errors, such as a
                // missing file, are rethrown, and exceptions that aren't IO exceptions pass
                // straight through.
                fileStream = File.Open(filePath, FileMode.Open, FileAccess.ReadWrite, FileShare.None);
            }
            catch (IOException ex)
            {
                isFileLocked = IsFileLockedException(ex);

                // Only want to re-throw the exception if the exception that is thrown is unrelated to the fact that the file is locked.
                if (isFileLocked == false)
                {
                    throw;
                }
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }

            return isFileLocked;
        }

        /// <summary>
        /// Returns a value indicating whether or not an exception is related to a file being locked.
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static bool IsFileLockedException(Exception exception)
        {
            // Extract the last 16 bits of the HR value to obtain the error code.
            long errorCode = Marshal.GetHRForException(exception) & 0xFFFF;
            // Masking keeps the Win32 code from the HRESULT, e.g. 0x80070020 becomes 0x20, the
            // sharing violation.
            return ((errorCode == ERROR_SHARING_VIOLATION) || (errorCode == ERROR_LOCK_VIOLATION));
        }

        /// <summary>
        /// Returns a value indicating whether or not an exception is caused by because a disk is out of space.
        /// </summary>
        /// <param name="exception"></param>
        /// <returns></returns>
        public static bool isOutOfDiskSpaceException(Exception exception)
        {
            // Extract the last 16 bits of the HR value to obtain the error code.
            long errorCode = Marshal.GetHRForException(exception) & 0xFFFF;
            // Both disk-full codes are accepted. The facility bits are dropped, so any HRESULT
            // with these low 16 bits matches.
            return ((errorCode == ERROR_HANDLE_DISK_FULL) || (errorCode == ERROR_DISK_FULL));
        }

        /// <summary>
        /// Returns the encoding for the given value, or null if the value is empty.
        /// Set this value either to a .Net encoding strings or "Default" (Encoding.Default) or an EncodingId.
        /// </summary>
        public static Encoding getEncoding(string inputEncodingString)
        {
            Encoding inputEncoding = null;

            // Null or empty input returns null, so callers need their own fallback.
            if (!String.IsNullOrEmpty(inputEncodingString))
            {
                // The match is case-sensitive. Only the exact text Default maps to
                // Encoding.Default, which is the system ANSI code page on the .NET Framework.
                if (inputEncodingString.Equals(DEFAULT_ENCODING))
                {
                    inputEncoding = Encoding.Default;
                }
                else
                {
                    int encodingId;
                    // Numeric text is taken as a code page number, e.g. 1252, and anything else as
                    // an encoding name such as utf-8. Encoding.GetEncoding throws for unknown ids
                    // and names.
                    if (Int32.TryParse(inputEncodingString, out encodingId))
                    {
                        inputEncoding = Encoding.GetEncoding(encodingId);
                    }
                    else
                    {
                        inputEncoding = Encoding.GetEncoding(inputEncodingString);
                    }
                }
            }

            return inputEncoding;
        }
    }
}
