/*
 * Permission failure tagged NO_PERMISSION, whose parameterless constructor supplies a fixed
 * default message.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class NoApiPermissionException : ApiException
	{
		public NoApiPermissionException() : this("You do not have permission to access the Contoso Toolkit")
		{
		}

		public NoApiPermissionException(string message)
			: base(message, ApiExceptionTypes.NO_PERMISSION)
		{
		}
	}
}
