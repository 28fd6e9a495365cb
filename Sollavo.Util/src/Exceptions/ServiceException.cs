using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;

namespace Sollavo.Util.Exceptions
{
	/// <summary>
	/// The exception that will happen when an application error occurs.  
	/// This exception, and associated UI components should be used to provide 
	/// information to the user regarding an application error.
	/// </summary>
	[Serializable]
	public class ServiceException : System.Exception
	{
		/// <summary>
		/// When the exception is home-grown, this start tag will demarcate the
		/// user friendly message
		/// </summary>
		private const string START_TAG = "<ServiceException>";

		/// <summary>
		/// When the exception is home-grown, this end tag will demarcate the
		/// user friendly message
		/// </summary>
		private const string END_TAG = "</ServiceException>";

		/// <summary>
		/// A tag to indicate that the exception is client friendly, for example,
		/// the exception is thrown due to bad format of the service/request
		/// </summary>
		private const string IS_CLIENT_FRIENDLY_TAG = "<isClientFriendly>";

		/// <summary>
		/// The line break html used for exception message details.
		/// </summary>
		protected const string LINE_BREAK_HTML = "<br />";

		/// <summary>
		/// The line break text used for exception message details.
		/// </summary>
		protected const string LINE_BREAK_TEXT = "\n";

		/// <summary>
		/// The modified message which is going to be returned to user 
		/// </summary>
		private string m_message;

		#region Constructors
		/// <summary>
		/// Creates a new ServiceException.
		/// </summary>
		public ServiceException()
		{
		}

		/// <summary>
		/// Creates a new ServiceException.
		/// </summary>
		/// <param name="message">Message.</param>
		public ServiceException(string message)
		{
			// Only this constructor HTML-decodes its input, so an encoded tag such as
			// "&lt;ServiceException&gt;" from a wrapped message is found by the tag checks below.
			// The other constructors use the message as given.
			m_message = "";
			message = HttpUtility.HtmlDecode(message);
			// The client-friendly flag carries over when the incoming text already has the tag,
			// for example the Message of another ServiceException passed back in.
			if (isClientFriendly(message))
			{
				m_message += IS_CLIENT_FRIENDLY_TAG;
			}
			// Stored layout is an optional IS_CLIENT_FRIENDLY_TAG, then START_TAG, text, END_TAG.
			// "Bad id" flagged friendly becomes "<isClientFriendly><ServiceException>Bad
			// id</ServiceException>". IsClientFriendly and FriendlyMessage parse this layout back,
			// so it must stay as built here.
			m_message = m_message + START_TAG + getMessage(message) + END_TAG;
		}

		/// <summary>
		/// Creates a new ServiceException.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="isClientFriendly">whether the exception is client friendly.</param>
		public ServiceException(string message, bool isClientFriendly)
		{
			m_message = "";
			if (isClientFriendly)
			{
				m_message += IS_CLIENT_FRIENDLY_TAG;
			}
			m_message = m_message + START_TAG + getMessage(message) + END_TAG;
		}

		/// <summary>
		/// Creates a new ServiceException.
		/// </summary>
		/// <param name="message">Message.</param>
		/// <param name="innerException">InnerException.</param>
		/// <param name="isClientFriendly">whether the exception is client 
		/// friendly.</param>
		public ServiceException(string message, System.Exception innerException, bool isClientFriendly)
			: base(message, innerException)
		{
			m_message = "";
			if (isClientFriendly)
			{
				m_message += IS_CLIENT_FRIENDLY_TAG;
			}
			m_message = m_message + START_TAG + getMessage(message) + END_TAG;
		}

        #endregion Constructors

        #region message related stuff
        /// <summary>
        /// Getting the message between START_TAG and END_TAG
        /// </summary>
        /// <param name="message"></param>
        /// <returns></returns>
        private string getMessage(string message)
		{
			// Takes the text after the first START_TAG up to the following END_TAG. A missing
			// END_TAG keeps everything after the start tag, and a message with no START_TAG is
			// returned whole. A null message throws from IndexOf.
			string newMessage;
			int index = message.IndexOf(START_TAG);
			if (index >=0)
			{
				newMessage = message.Substring(index+START_TAG.Length);

				index = newMessage.IndexOf(END_TAG);
				if (index >= 0 )
				{
					newMessage = newMessage.Substring(0,index);
				}
			}
			else
			{
				newMessage = message;
			}

			// remove twin dots if there is any
			if(newMessage.EndsWith(".."))
			{
				// Only one dot is dropped: "Failed.." becomes "Failed.", and "Failed..." becomes
				// "Failed..".
				newMessage = newMessage.Substring(0,newMessage.Length-1);
			}

			return newMessage;
		}

		/// <summary>
		/// Checking where the exception is client friendly
		/// </summary>
		/// <param name="message"></param>
		/// <returns></returns>
		private bool isClientFriendly(string message)
		{
			// This is a plain substring test, so the tag counts anywhere in the text, including
			// inside the friendly message.
			return (message.IndexOf(IS_CLIENT_FRIENDLY_TAG) >= 0) ? true: false;
		}
		#endregion message related stuff

		#region properties

		/// <summary>
		/// Returns whether this exception is client friendly.
		/// </summary>
		public bool IsClientFriendly
		{
			get
			{
				// The flag is read back from the stored message, not from a separate field, so it
				// survives serialization of m_message alone. No message, as after the parameterless
				// constructor, is not client friendly.
				return m_message != null && isClientFriendly(m_message);
			}
		}

		/// <summary>
		/// Solely returns the user friendly message
		/// </summary>
		public string FriendlyMessage
		{
			// Null when there is no message, as after the parameterless constructor.
			get { return m_message != null ? getMessage(m_message) : null;}
		}

		/// <summary>
		/// Returns the message includes all the details for the exception.
		/// </summary>
		public override string Message
		{
			get
			{
				// Returns the tagged form, not display text; use FriendlyMessage to show the user.
				// After the parameterless constructor this is null.
				return m_message;
			}
		}
		#endregion properties

		/// <summary>
		/// Return back the whole message to be displayed as the exception text.
		/// This includes, the user message and the debugging details
		/// </summary>
		/// <returns></returns>
		public override string ToString( )
		{
			// Gives only the tagged message, with no type name or stack trace; use getInfoText or
			// getInfoHTML for details.
			return m_message;
		}

		/// <summary>
		/// Get exception info in text format. Includes client friendly message,
		/// as well as source, stack trace and message of any inner exceptions.
		/// </summary>
		/// <returns>String containing exception information.</returns>
		public string getInfoText()
		{
			return getInfo(false);
		}	
	
		/// <summary>
		/// Get exception info in HTML format. Includes client friendly message,
		/// as well as source, stack trace and message of any inner exceptions.
		/// </summary>
		/// <returns>String containing exception information.</returns>
		public string getInfoHTML()
		{
			return getInfo(true);
		}

		/// <summary>
		/// Get exception info for any type of exception. Includes client friendly 
		/// message, as well as source, stack trace and message of any inner exceptions.
		/// </summary>
		/// <param name="html">When true text is formatted in HTML otherwise formatted
		/// in text.</param>
		/// <returns>String containing exception information.</returns>
		private string getInfo(bool html)
		{
			string lineBreak = html ? LINE_BREAK_HTML : LINE_BREAK_TEXT;
			// In HTML the names, messages and stack traces are encoded, so markup in them shows as text.
			Func<string, string> asText = text => html ? HttpUtility.HtmlEncode(text) : text;

			System.Type t = this.GetType();
			System.Text.StringBuilder builder = new StringBuilder();
			builder.Append("Exception Details: " + asText(t.FullName) + ":" + asText(this.Message));
			builder.Append(lineBreak);
			builder.Append("Source Namespace: ");
			// TargetSite is null for an exception that was constructed but never thrown, hence the
			// empty fallback.
			builder.Append(this.TargetSite != null ? asText(this.TargetSite.DeclaringType.FullName) : "");
			builder.Append(lineBreak);
			builder.Append(lineBreak);
			builder.Append(lineBreak);
			builder.Append("Stack Trace:");
			builder.Append(lineBreak);
			// Walks the whole InnerException chain, outermost first. Only inner exceptions' stack
			// traces appear under the header. Each entry starts with Environment.NewLine even in
			// HTML mode.
			for(System.Exception inner = this.InnerException; inner != null; inner = inner.InnerException)
			{
				builder.Append(System.Environment.NewLine);

				t = inner.GetType();
				builder.Append("[" + asText(t.FullName) + "]");
				builder.Append(lineBreak);
				builder.Append("Source Namespace: ");
				builder.Append(inner.TargetSite != null ? asText(inner.TargetSite.DeclaringType.FullName) : "");
				builder.Append(lineBreak);
				builder.Append("Message: " + asText(inner.Message));
				builder.Append(lineBreak);
				builder.Append("Stack trace: " + asText(inner.StackTrace));
				builder.Append(lineBreak);
				builder.Append(lineBreak);
			}
			return builder.ToString();
		}

		#region Serialization

		/// <summary>
		/// Get the data for this entity instance.
		/// </summary>
		/// <param name="info">The serialization information. This will contain the
		/// property names and value types to pass to the constructor.</param>
		/// <param name="context">The streaming context. <seealso cref="System.Runtime.Serialization.StreamingContext"/></param>
		protected ServiceException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
			: base(info, context)
		{
			// The base restores the inner exception and stack trace. The key must match the one
			// written in GetObjectData. It restores the tagged message so FriendlyMessage and
			// IsClientFriendly work after deserialization.
			m_message = info.GetString("m_message");
		}

		/// <summary>
		/// Get the data for this entity instance.
		/// </summary>
		/// <param name="info">The serialization information. This will contain the
		/// property names and value types to pass to the constructor.</param>
		/// <param name="context">The streaming context. <seealso cref="System.Runtime.Serialization.StreamingContext"/></param>
		public override void GetObjectData(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
		{
			// Written under the same key the serialization constructor reads.
			info.AddValue("m_message", m_message);
			base.GetObjectData(info,context);
		}
		#endregion Serialization
	}
}
