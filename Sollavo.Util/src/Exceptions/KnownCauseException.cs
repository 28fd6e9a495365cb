/*
 * Exception type with the four standard constructors, each passing straight to the base Exception;
 * the protected constructor and the GetObjectData override let it be serialized, and since it adds
 * no fields only the base state is stored.
 */
using System;
using System.Runtime.Serialization;

namespace Sollavo.Util.Exceptions
{
    [Serializable]
    public class KnownCauseException : Exception
    {
        public KnownCauseException()
        {
        }

        protected KnownCauseException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
        }

        public KnownCauseException(string message)
            : base(message)
        {
        }

        public KnownCauseException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            base.GetObjectData(info, context);
        }
    }

}
