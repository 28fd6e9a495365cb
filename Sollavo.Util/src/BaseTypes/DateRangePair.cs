/*
 * Holds the results of DateRange.Split: Left is the part before the subtracted range and Right is
 * the part after it. A piece that does not exist is DateRange.NullRange, and the shared Null
 * instance, with both pieces NullRange, means nothing remains.
 */
namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// Summary description for DateRangePair.
    /// </summary>
    public sealed class DateRangePair
    {
        #region Fields

        private DateRange m_left = DateRange.NullRange;
        private DateRange m_right = DateRange.NullRange;

        /// <summary>
        /// Callers test for this instance by reference.
        /// </summary>
        public static readonly DateRangePair Null = new DateRangePair();

        #endregion Fields

        #region Constructors

        private DateRangePair()
        {
        }

        public DateRangePair(DateRange left, DateRange right)
        {
            m_left = left;
            m_right = right;
        }

        #endregion Constructors

        #region Members

        public DateRange Left
        {
            get
            {
                return m_left;
            }
        }

        public DateRange Right
        {
            get
            {
                return m_right;
            }
        }

        #endregion Members
    }
}
