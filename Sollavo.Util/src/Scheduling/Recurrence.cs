/*
 * Pairs a schedule unit with the matching FrequencyPattern subclass; XmlInclude lets the
 * serializer write and read whichever subclass is held. Changing FrequencyType replaces the
 * pattern with a new one of the matching type, keeping only its Period.
 */
using System.Xml.Serialization;

namespace Sollavo.Util.Scheduling
{
    [XmlInclude(typeof(DailyFrequencyPattern))]
    [XmlInclude(typeof(WeeklyFrequencyPattern))]
    [XmlInclude(typeof(MonthlyFrequencyPattern))]
    [XmlInclude(typeof(YearlyFrequencyPattern))]
    public class Recurrence
    {
        private ScheduleUnit m_frequencyType;
        /// <summary>
        /// Starts as a daily pattern whatever the initial FrequencyType is.
        /// </summary>
        private FrequencyPattern m_frequencyPattern = new DailyFrequencyPattern();
        
        public Recurrence()
        {
        }
        
        public ScheduleUnit FrequencyType
        {
            get
            {
                return m_frequencyType;
            }
            set
            {
                // Setting the same unit again keeps the current pattern and all its settings. Any
                // other value discards settings such as weekdays or day of month. Example:
                // switching from Weeks to Months with Period 2 yields a fresh monthly pattern with
                // Period 2.
                bool changed = (value != m_frequencyType);
                m_frequencyType = value;
                if (changed)
                {
                    m_frequencyPattern = makeFrequencyPattern(m_frequencyPattern.Period);
                }
            }
        }

        private FrequencyPattern makeFrequencyPattern(int period)
        {
            FrequencyPattern pattern = null;

            switch (m_frequencyType)
            {
                case ScheduleUnit.Days:
                    pattern = new DailyFrequencyPattern();
                    break;
                case ScheduleUnit.Weeks:
                    pattern = new WeeklyFrequencyPattern();
                    break;
                case ScheduleUnit.Months:
                    pattern = new MonthlyFrequencyPattern();
                    break;
                case ScheduleUnit.Years:
                    pattern = new YearlyFrequencyPattern();
                    break;
            }
            pattern.Period = period;
            return pattern;
        }

        public FrequencyPattern FrequencyPattern
        {   
            get { return m_frequencyPattern; }
            set { m_frequencyPattern = value; }
        }
    }
}
