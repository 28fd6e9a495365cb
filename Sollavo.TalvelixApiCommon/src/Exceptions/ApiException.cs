/*
 * Base API exception that carries an integer type code alongside its message. The public
 * constructor leaves the code at 0, which is UNKNOWN, while subclasses pass their own code through
 * the protected constructor.
 */
using System;
using System.Web.Services.Protocols;


namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class ApiException : Exception
	{
		private int m_exceptionType;

		public ApiException(string message): base(message)
		{
		}

        protected ApiException(string userMessage, int exceptionType) : base(userMessage)
        {
            m_exceptionType = exceptionType;
        }

		public int ExceptionType
		{
			get { return this.m_exceptionType; }
		}
	}	
}
