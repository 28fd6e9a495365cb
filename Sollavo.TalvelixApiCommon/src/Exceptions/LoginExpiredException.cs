/*
 * Exception tagged LOGIN_EXPIRED, so SOAP faults map back to it.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class LoginExpiredException : ApiException
	{
		public LoginExpiredException(string message) : base(message, ApiExceptionTypes.LOGIN_EXPIRED)
		{ }
	}
}
