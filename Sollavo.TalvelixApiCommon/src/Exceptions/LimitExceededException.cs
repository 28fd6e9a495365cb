/*
 * Exception tagged LIMIT_EXCEEDED, so SOAP faults map back to it.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class LimitExceededException : ApiException
	{
		public LimitExceededException(string userMessage) : base(userMessage, ApiExceptionTypes.LIMIT_EXCEEDED)
		{ }
	}
}
