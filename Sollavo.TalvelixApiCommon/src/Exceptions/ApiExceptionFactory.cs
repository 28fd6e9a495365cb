/*
 * Converts exceptions to and from SOAP faults. The throwing side packs the message and the integer
 * type code into attributes of the SOAP detail element. throwExceptionFromSoap reads those
 * attributes back and throws the matching typed exception, falling back to a plain ApiException.
 * Both sides must use the same attribute names and codes for the type to survive the round trip.
 */
using System;
using System.Xml;
using System.Web.Services.Protocols;

namespace Sollavo.TalvelixApiCommon.Exceptions
{
	public class ApiExceptionFactory
	{
		/// <summary>
		/// Required for web service.
		/// </summary>
		public ApiExceptionFactory()
		{ }

		private const string URI = "http://www.contoso.example";
		private const string USER_MESSAGE = "UserMessage";
		private const string EXCEPTION_TYPE = "ExceptionType";

		private static XmlNode buildNode(string userMessage, int exceptionType)
		{
			XmlDocument document = new XmlDocument();
			// Creates the element with the SOAP detail name and namespace; the two attributes
			// added below have no namespace.
			XmlNode detail = document.CreateNode(XmlNodeType.Element, SoapException.DetailElementName.Name, SoapException.DetailElementName.Namespace);

			XmlAttribute  attribute = document.CreateAttribute(USER_MESSAGE);
			attribute.Value = userMessage;
			detail.Attributes.Append(attribute);

			attribute = document.CreateAttribute(EXCEPTION_TYPE);
			attribute.Value = exceptionType.ToString();
			detail.Attributes.Append(attribute);

			return detail;
		}


		public static void throwExceptionToSoap(Exception ex)
		{
            // Exceptions that are not ApiException go out with the UNKNOWN code.
            int exceptionType = ApiExceptionTypes.UNKNOWN;
            ApiException apiException = ex as ApiException;
            if (apiException != null)
            {
                exceptionType = apiException.ExceptionType;
            }
			// The message is sent twice, as the fault string and as the UserMessage attribute.
			throw new System.Web.Services.Protocols.SoapException(ex.Message, SoapException.ServerFaultCode, URI, buildNode(ex.Message, exceptionType));
		}

		public static void throwExceptionToSoap(string userMessage)
		{
			throw new System.Web.Services.Protocols.SoapException(userMessage, SoapException.ServerFaultCode, URI, buildNode(userMessage, ApiExceptionTypes.UNKNOWN));
		}

		/// <summary>
		/// Expects a fault with a detail element; with none, detail is null and reading its
		/// attributes throws.
		/// </summary>
		public static void throwExceptionFromSoap(SoapException soapException)
		{
			XmlNode detail = soapException.Detail;
			string message = soapException.Message;
			// A missing or non-numeric type attribute leaves 0, which selects the default case.
			int exceptionType = 0;
			XmlAttribute attribute = detail.Attributes[USER_MESSAGE];
			if (attribute != null)
			{
				message = attribute.Value;
			}
			attribute = detail.Attributes[EXCEPTION_TYPE];
			if (attribute != null)
			{
				int.TryParse(attribute.Value, out exceptionType);
			}
			Exception typedException = null;
			// Codes without a case, such as GENERAL_USER or EXPIRED_PASSWORD, become a plain
			// ApiException, whose code is then 0. For example, type 10 arrives as ApiException
			// with ExceptionType 0.
			switch (exceptionType)
			{
				case ApiExceptionTypes.LOGIN_EXPIRED:
					typedException = new LoginExpiredException(message);
					break;
				case ApiExceptionTypes.LIMIT_EXCEEDED:
					typedException = new LimitExceededException(message);
					break;
				case ApiExceptionTypes.NO_PERMISSION:
					typedException = new NoApiPermissionException(message);
					break;
				case ApiExceptionTypes.CANNOT_AUTHENTICATE:
					typedException = new AuthenticationException(message);
					break;
				case ApiExceptionTypes.INCOMPATIBLE_VERSION:
					typedException = new IncompatibleVersionException(message);
					break;
				case ApiExceptionTypes.RESTRICTED_IP_ACCESS:
					typedException = new RestrictedIpAccessException(message);
					break;
				case ApiExceptionTypes.EMULATION:
					typedException = new EmulationException(message);
					break;
				default:
					typedException = new ApiException(message);
					break;
			}
			// Both directions always throw, so these void methods never return normally.
			throw typedException;
		}
	}

}
