using System;
using System.Collections.Generic;
using Sollavo.Util.Locking;

namespace Sollavo.Util.Enums
{
	/// <summary>
	/// Provides enum parsing
	/// </summary>
	/// <typeparam name="T">The enum type to create</typeparam>
	public class EnumParser<T> 
		where T : struct
	{
		/// <summary>
		/// A mapping of string to enum.
		/// </summary>
		static volatile Dictionary<string, T> s_mapping;

		/// <summary>
		/// Checsk that the enum mapping dictionary is created, and ensures that
		/// it is only created once (across all threads)
		/// </summary>
		private static void checkMapping ()
		{
			// Double-checked under a lock keyed by the enum type, so concurrent first callers
			// build the dictionary only once. The finally block releases the lock even when
			// building throws.
			if (s_mapping == null)
			{
				Type type = typeof(T);

				Lock.getLock (type);
				try
				{
					if (s_mapping == null)
					{
						// Keys are member names compared ignoring case, so "red" and "RED" both
						// parse.
						Dictionary<string, T> mapping = new Dictionary<string, T> (StringComparer.OrdinalIgnoreCase);
					   
					    foreach (object ev in Enum.GetValues(type))
						{
					        mapping[ev.ToString()] = (T) ev;
						}
						s_mapping = mapping;
					}
				}
				finally
				{
					Lock.releaseLock (type);
				}
			}

		}

		/// <summary>
		/// Converts a string value into an enum value
		/// </summary>
		/// <param name="value">the string value to convert</param>
        /// <returns>the Enum </returns>
		public static T Parse (string value)
		{
			checkMapping ();
			// An unknown name throws KeyNotFoundException and null throws ArgumentNullException.
			// Numeric strings are not accepted.
			return s_mapping[value];
		}

		/// <summary>
		/// Converts a string value into an enum value, and returns whether the converstion worked
		/// </summary>
		/// <param name="value">the string value to convert</param>
        /// <param name="enumValue">the result to convert</param>
        /// <returns>false if the enum cannot be converted</returns>
        public static bool TryParse (string value, out T enumValue)
		{
			checkMapping ();
			// An unknown name returns false with enumValue set to default(T).
			return s_mapping.TryGetValue (value, out enumValue);
		}
	}
}
