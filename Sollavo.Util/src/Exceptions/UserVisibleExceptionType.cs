using System;

namespace Sollavo.Util.Exceptions
{
	/// <summary>
	/// Represents the type of a user-visible exception.
	/// </summary>
	[Serializable]
	public enum UserVisibleExceptionType
	{
		/// <summary>
		/// Indicates that the exception message should be wrapped 
		/// in a JavaScript alert call.
		/// </summary>
		javaScriptCall,
		/// <summary>
		/// Indicates that the exception message should be wrapped
		/// in a Page.Redirect(*).
		/// </summary>
		pageRedirectCall,
		/// <summary>
		/// This exception will not be visible to the user.  It is unlikely that
		/// you will need to specify this type explicitly.
		/// </summary>
		none
	}
}
