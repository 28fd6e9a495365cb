/*
 * Inverts a wrapped filter, matching exactly the objects it rejects.
 */
namespace Sollavo.Util.Filter
{
	[System.Serializable]
	public class FilterNot : IFilter
	{
		private IFilter	m_filter;

		public FilterNot(IFilter filter)
		{
			m_filter = filter;
		}

		public bool contains(object o)
		{
			return !m_filter.contains(o);
		}

	}
}
