/*
 * Version mismatch exception tagged INCOMPATIBLE_VERSION, whose parameterless constructor supplies
 * a fixed message.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class IncompatibleVersionException : ApiException
	{

		public IncompatibleVersionException() : this("Contoso Toolkit version is out of date")
		{
		}

		public IncompatibleVersionException(string message): base(message, ApiExceptionTypes.INCOMPATIBLE_VERSION)
		{
		}
	}
}
