/*
 * Exception tagged EMULATION, so SOAP faults map back to it.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class EmulationException : ApiException
	{
		public EmulationException(string message)
			: base(message, ApiExceptionTypes.EMULATION)
		{
		}
	}
}
