/*
 * Tests an object against a fixed reference value; the object is passed first, so DoubleLessThan
 * with reference 10 matches values below 10.
 */
namespace Sollavo.Util.Filter
{
	[System.Serializable]
	public class FilterCondition : IFilter
	{
		private object	m_referenceValue;
		private IComparator	m_comparator;

		public FilterCondition(object referenceValue, IComparator comparator)
		{
			m_referenceValue = referenceValue;
			m_comparator = comparator;
		}

		public bool contains(object o)
		{
			return m_comparator.compare(o, m_referenceValue );
		}
	}
}
