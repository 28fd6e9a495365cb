/*
 * Plain holder pairing an Expression string with its Message, unvalidated.
 */
using System;

namespace Sollavo.Util.Authentication
{
	public class DisallowedPattern
	{
		public DisallowedPattern() { }
		public String Expression
		{
			get;
			set;
		}
		public String Message
		{
			get;
			set;
		}
	}
}
