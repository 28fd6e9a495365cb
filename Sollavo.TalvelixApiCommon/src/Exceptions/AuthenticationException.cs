/*
 * Authentication failure tagged CANNOT_AUTHENTICATE, with a default message; the third constructor
 * takes any code, and the SOAP reader maps faults by that code.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class AuthenticationException : ApiException
	{

		public AuthenticationException() : this("Incorrect login details supplied")
		{}

		public AuthenticationException(string message)
            : base(message, ApiExceptionTypes.CANNOT_AUTHENTICATE)
		{
		}

        public AuthenticationException(string message, int exceptionCode)
            : base(message, exceptionCode)
        {
        }

	}
}
