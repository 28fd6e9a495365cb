/*
 * Location-based access refusal tagged RESTRICTED_IP_ACCESS, whose parameterless constructor
 * supplies a fixed message.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class RestrictedIpAccessException : ApiException
	{

		public RestrictedIpAccessException() : this("You are not entitled to access the system from your current location")
		{}

		public RestrictedIpAccessException(string message)
			: base(message, ApiExceptionTypes.RESTRICTED_IP_ACCESS)
		{
		}

	}
}
