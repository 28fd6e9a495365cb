/*
 * Matches an object when either wrapped filter does; the right filter is evaluated only when the
 * left one fails.
 */
namespace Sollavo.Util.Filter
{
	[System.Serializable]
	public class FilterOr : IFilter
	{
		private IFilter	m_leftFilter;
		private IFilter	m_rightFilter;

		public FilterOr(IFilter leftFilter, IFilter rightFilter)
		{
			m_leftFilter = leftFilter;
			m_rightFilter = rightFilter;
		}

		public bool contains(object o)
		{
			return m_leftFilter.contains(o) || m_rightFilter.contains(o);
		}

	}
}
