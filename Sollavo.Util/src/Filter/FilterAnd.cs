/*
 * Matches an object only when both wrapped filters do; the right filter is not evaluated when the
 * left one fails.
 */
namespace Sollavo.Util.Filter
{
	[System.Serializable]
	public class FilterAnd : IFilter
	{
		private IFilter	m_leftFilter;
		private IFilter	m_rightFilter;

		public FilterAnd(IFilter leftFilter, IFilter rightFilter)
		{
			m_leftFilter = leftFilter;
			m_rightFilter = rightFilter;
		}

		public bool contains(object o)
		{
			return m_leftFilter.contains(o) && m_rightFilter.contains(o);
		}

	}
}
