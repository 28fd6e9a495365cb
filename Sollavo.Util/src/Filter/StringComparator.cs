/*
 * Compares two values as text for the filter classes, using invariant-culture ordering so results
 * do not depend on the current culture. The operator and case sensitivity are fixed at
 * construction; the parameterless form gives case-sensitive Equals.
 */
using System.Globalization;

namespace Sollavo.Util.Filter
{
	[System.Serializable]
	public class StringComparator : IComparator
	{
		public static StringComparator CaseInsensitiveEquals = new StringComparator(Comparison.Equals, true);
		public static StringComparator CaseInsensitiveLike = new StringComparator(Comparison.Like, true);
		public static StringComparator CaseSensitiveEquals = new StringComparator(Comparison.Equals, false);
		public static StringComparator CaseSensitiveLike = new StringComparator(Comparison.Like, false);

		private Comparison m_comparison = Comparison.Equals;
		private CompareOptions m_compareOptions =  CompareOptions.None;
		private CompareInfo m_compareInfo = CultureInfo.InvariantCulture.CompareInfo;
	
		public StringComparator()
		{
		}

		public StringComparator(Comparison comparisonOperator, bool ignoreCase)
		{
			m_comparison = comparisonOperator;
			if (ignoreCase)
				m_compareOptions = CompareOptions.IgnoreCase;
		}

		public bool compare(object value1, object value2)
		{
			// Convert.ToString turns null into an empty string, so null and empty compare equal.
			string string1 = System.Convert.ToString(value1);
			string string2 = System.Convert.ToString(value2);
			int comparisonResult = m_compareInfo.Compare(string1, string2, m_compareOptions);
			switch (m_comparison)
			{
				case Comparison.LessThan:
					return (comparisonResult < 0);
				case Comparison.LessThanOrEquals:
					return (comparisonResult <= 0);
				case Comparison.Equals:
					return (comparisonResult == 0);
				case Comparison.GreaterThan:
					return (comparisonResult > 0);
				case Comparison.GreaterThanOrEquals:
					return (comparisonResult >= 0);
				case Comparison.Like:
					// Like is a substring search that matches when value1 contains value2, e.g.
					// case-insensitive "Hello World" Like "world" finds it at index 6; an empty
					// value2 matches any value.
					return (m_compareInfo.IndexOf(string1, string2, m_compareOptions) >= 0);
				default:
					return false;
			}
		}
	}
}
