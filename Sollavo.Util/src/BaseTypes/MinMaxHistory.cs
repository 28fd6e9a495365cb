using System;

namespace Sollavo.Util.BaseTypes
{
    /// <summary>
    /// Simple value and date history range used to track min and max in a range over time.
    /// </summary>
    public class MinMaxHistory
    {
        public float MinValue
        {
            get { return m_minValue;}
        }

        public float MaxValue
        {
            get { return m_maxValue;}
        }

        public DateTime MinDate
        {
            get { return m_minDate;}
        }

        public DateTime MaxDate
        {
            get { return m_maxDate;}
        }

        /// <summary>
        /// Resets the history to date and value.
        /// </summary>
        /// <param name="date">New min and max date</param>
        /// <param name="value">New min and max value</param>
        public void reset(DateTime date, float value)
        {
            reset(date, value, date, value);
        }

        /// <summary>
        /// Resets the range to max and min and date with their respective values
        /// </summary>
        /// <param name="maxDate"></param>
        /// <param name="maxValue"></param>
        /// <param name="minDate"></param>
        /// <param name="minValue"></param>
        public void reset(DateTime maxDate, float maxValue, DateTime minDate, float minValue)
        {
            m_minDate = minDate;
            m_minValue = minValue;
            m_maxDate = maxDate;
            m_maxValue = maxValue;
        }

        /// <summary>
        /// Adds a value for a date and potentially updates the range.
        /// </summary>
        /// <param name="date"></param>
        /// <param name="value"></param>
        public void track(DateTime date, float value)
        {
            // Ties keep the earlier date, since only strictly smaller or larger values replace.
            if(value < m_minValue)
            {
                m_minValue = value;
                m_minDate = date;
            }

            if(value > m_maxValue)
            {
                m_maxValue = value;
                m_maxDate = date;
            }
        }

        /// <summary>
        /// Aggregates another min max history into this one updating any values and dates if needed.
        /// </summary>
        /// <param name="other"></param>
        public void aggregate(MinMaxHistory other)
        {
            if (other.MinValue < m_minValue)
            {
                m_minValue = other.MinValue;
                m_minDate = other.MinDate;
            }

            if (other.MaxValue > m_maxValue)
            {
                m_maxValue = other.MaxValue;
                m_maxDate = other.MaxDate;
            }
        }

        private float m_minValue = float.MaxValue;
        private float m_maxValue = float.MinValue;
        private DateTime m_minDate = DateTime.MaxValue;
        private DateTime m_maxDate = DateTime.MinValue;
    }
}
