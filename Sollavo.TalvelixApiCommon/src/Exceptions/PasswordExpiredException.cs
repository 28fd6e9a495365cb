/*
 * Exception tagged EXPIRED_PASSWORD; the SOAP reader has no case for it, so it returns as
 * ApiException.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class PasswordExpiredException : ApiException
	{

		public PasswordExpiredException(string message)
			: base(message, ApiExceptionTypes.EXPIRED_PASSWORD)
		{
		}

	}
}
