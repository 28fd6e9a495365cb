/*
 * Adds DaysSpan, the number of days per bucket that DateSpanCache uses when grouping dates.
 */
namespace Sollavo.Util.Cache {
    public class DateSpanCacheConfig : CacheConfig {
        private int m_daysSpan;

        public DateSpanCacheConfig() { /* empty constructor */}

        //
		// Properties
		//

		public int DaysSpan
		{
			get { return m_daysSpan; }
			set { m_daysSpan = value; }
		}
    }
}
