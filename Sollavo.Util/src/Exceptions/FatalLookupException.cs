/*
 * A serializable exception with the standard set of constructors, including the protected one used
 * for deserialization. It adds no state or behaviour of its own.
 */
using System;

namespace Sollavo.Util.Exceptions
{
	[Serializable]
	public class FatalLookupException : Exception
	{
		public FatalLookupException()
		{
		}

		public FatalLookupException(string message) : base(message)
		{
		}

		public FatalLookupException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected FatalLookupException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
		{
		}
	}
}
