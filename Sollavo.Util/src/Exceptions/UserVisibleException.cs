/*
 * A ServiceException that every public constructor marks client friendly, optionally carrying a
 * call type and a callback string. Overloads that take a callback but no type set the type to
 * javaScriptCall. Overloads with neither leave Type at none.
 */
using System;

namespace Sollavo.Util.Exceptions
{
    [Serializable]
    public class UserVisibleException : ServiceException
    {
        private string m_string;
        private UserVisibleExceptionType m_type = UserVisibleExceptionType.none;

        /// <summary>
        /// ServiceException serializes only its tagged message, so StringType and Type are not
        /// restored and come back as null and none.
        /// </summary>
        protected UserVisibleException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }

        public UserVisibleException(string message)
            : base(message, true)
        {
        }

        public UserVisibleException(string message, Exception innerException)
            : base(message, innerException, true)
        {
        }

        public UserVisibleException(string message, Exception innerException, string jsCallBack)
            : this(message, innerException, UserVisibleExceptionType.javaScriptCall, jsCallBack)
        {
        }

        public UserVisibleException(string message, string jsCallBack)
            : this(message, UserVisibleExceptionType.javaScriptCall, jsCallBack)
        {
        }

        /// <summary>
        /// Chains to the message-only constructor, so there is no inner exception, and the
        /// client-friendly tag comes from that constructor.
        /// </summary>
        public UserVisibleException(string message, UserVisibleExceptionType typeOfCall, string jsCallBack)
            : this(message)
        {
            m_type = typeOfCall;
            m_string = jsCallBack;
        }

        public UserVisibleException(string message, Exception innerException, UserVisibleExceptionType typeOfCall, string jsCallBack)
            : base(message, innerException, true)
        {
            m_type = typeOfCall;
            m_string = jsCallBack;
        }

        public string StringType
        {
            get { return m_string; }
            set { m_string = value; }
        }

        public UserVisibleExceptionType Type
        {
            get { return m_type; }
        }
    }
}
