/*
 * Integer codes shared by the exception classes and the SOAP fault detail attribute; the values
 * travel between both sides and must match.
 */
namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class ApiExceptionTypes
	{

		public const int UNKNOWN = 0;
		public const int LOGIN_EXPIRED = 1;
		public const int GENERAL_USER = 2;
		public const int GENERAL_SYSTEM = 3;
		public const int LIMIT_EXCEEDED= 4;
		public const int NO_PERMISSION = 5;
		public const int CANNOT_AUTHENTICATE = 6;
		public const int INCOMPATIBLE_VERSION = 7;
		public const int RESTRICTED_IP_ACCESS = 8;
		public const int EMULATION = 9;
        public const int EXPIRED_PASSWORD = 10;
	}
}
