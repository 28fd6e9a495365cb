using System;

namespace Sollavo.Util.FTP
{
	/// <summary>
	/// Summary description for FTPException.
	/// </summary>
	public class FTPException : Exception
	{
		public FTPException(string message) : base(message)
		{
		}
	}
}
