/*
 * Thrown when a lock is not acquired in time. It carries a retry message for the user and,
 * separately, an InternalMessage that names the lock object.
 */
using System;

using Sollavo.Util.Exceptions;
using System.Security.Permissions;

namespace Sollavo.Util.Locking
{
	[Serializable()]
	public class LockingException : ServiceException
	{
		private string m_internalMessage;
		public LockingException() : base()
		{
		}

		protected LockingException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
		}

		public LockingException(object lockObject) :
			base("The system was too busy to process your request in a timely fashion. Please try again shortly.",
			true)
		{
			// Calls lockObject.ToString(), so a null lockObject throws here. InternalMessage stays
			// null when the exception is built by either of the other two constructors.
			m_internalMessage = "Failed to acquire lock on object '" + lockObject.ToString() + "' within the specified timeout.";
		}

		public string InternalMessage
		{
			get { return m_internalMessage; }
		}		

	}
}
