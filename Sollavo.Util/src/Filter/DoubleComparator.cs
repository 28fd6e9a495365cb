/*
 * Compares two values numerically for the filter classes: both are converted to double and tested
 * with the operator chosen at construction, Equals if none is given. The static fields are
 * ready-made instances for each numeric operator.
 */
namespace Sollavo.Util.Filter
{
	[System.Serializable]
	public class DoubleComparator : IComparator
	{
		public static DoubleComparator DoubleLessThan = new DoubleComparator(Comparison.LessThan);
		public static DoubleComparator DoubleLessThanOrEquals = new DoubleComparator(Comparison.LessThanOrEquals);
		public static DoubleComparator DoubleEquals = new DoubleComparator(Comparison.Equals);
		public static DoubleComparator DoubleGreaterThan = new DoubleComparator(Comparison.GreaterThan);
		public static DoubleComparator DoubleGreaterThanOrEquals = new DoubleComparator(Comparison.GreaterThanOrEquals);

		private Comparison m_comparisonOperator = Comparison.Equals;
	
		public DoubleComparator()
		{
		}

		public DoubleComparator(Comparison comparisonOperator)
		{
			m_comparisonOperator = comparisonOperator;
		}

		public bool compare(object value1, object value2)
		{
			double doubleValue1 = System.Convert.ToDouble(value1);
			double doubleValue2 = System.Convert.ToDouble(value2);

			switch (m_comparisonOperator)
			{
				case Comparison.LessThan:
					return (doubleValue1 < doubleValue2);
				case Comparison.LessThanOrEquals:
					return (doubleValue1 <= doubleValue2);
				case Comparison.Equals:
					return (doubleValue1 == doubleValue2);
				case Comparison.GreaterThan:
					return (doubleValue1 > doubleValue2);
				case Comparison.GreaterThanOrEquals:
					return (doubleValue1 >= doubleValue2);
				default:
					// Operators with no numeric meaning, such as Like, match nothing.
					return false;
			}
		}
	}
}
