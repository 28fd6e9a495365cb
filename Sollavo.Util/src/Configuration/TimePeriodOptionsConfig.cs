using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using Sollavo.Util.BaseTypes;

namespace Sollavo.Util.Configuration
{
	/// <summary>
	/// One selectable reporting period, deserialised from XML, whose date range is either a fixed
	/// start date, a calendar-aligned block of months, or a parsed period counted back from the end
	/// date.
	/// </summary>
	public class TimePeriodOption
	{
		private string m_id;
		private string m_displayName;
		private DateRangePeriod m_period;
		private bool m_isDefault;
		private bool m_isCalendarRange;
		/// <summary>
		/// MaxValue means no fixed start date was given; getDateRange tests for exactly this value.
		/// </summary>
		private DateTime m_fixedStartDate = DateTime.MaxValue;
		private string m_periodString = string.Empty;
		/// <summary>
		/// -1 means not set; getMonthRange then falls back to an estimate from the date range.
		/// </summary>
		private int m_periodInMonths = -1;

		public TimePeriodOption()
		{
		}

		[XmlElement(ElementName = "ID")]
		public string ID
		{
			// ID and DisplayName fall back on each other, so an option with only one of them still
			// has a dictionary key.
			get { return m_id ?? m_displayName; }
			set { m_id = value; }
		}

		[XmlElement(ElementName = "DisplayName")]
		public string DisplayName
		{
			get { return m_displayName ?? m_id; }
			set { m_displayName = value; }
		}

		[XmlElement("IsDefault")]
		public bool IsDefault
		{
			get { return m_isDefault; }
			set { m_isDefault = value; }
		}

		[XmlElement("IsCalendarRange")]
		public bool IsCalendarRange
		{
			get { return m_isCalendarRange; }
			set { m_isCalendarRange = value; }
		}

		[XmlElement(ElementName = "PeriodInMonths")]
		public int PeriodInMonths
		{
			get { return m_periodInMonths; }
			set
			{
				m_periodInMonths = value;
				// Setting PeriodInMonths replaces any Period parsed from PeriodString, and the
				// reverse also holds, so whichever element the deserialiser sets last wins.
				m_period = DateRangePeriod.Parse(new DateRangePeriod.TimeSpan(m_periodInMonths, DateRangePeriod.Quantum.Months));
			}
		}

		[XmlElement(ElementName = "FixedStartDate")]
		public DateTime FixedStartDate
		{
			get { return m_fixedStartDate; }
			set { m_fixedStartDate = value; }
		}

		[XmlElement(ElementName = "PeriodString")]
		public string PeriodString
		{
			get { return m_periodString; }
			set
			{
				m_periodString = value;
				m_period = DateRangePeriod.Parse(value);
			}
		}

		[XmlIgnore]
		public DateRangePeriod Period
		{
			get { return m_period; }
		}

		// This function returns the start month of the current period based on ths current month input
		private int findLastPeriodMonthStart(int currentMonth)
		{
			// Aligns months to blocks counted from January; with PeriodInMonths 3 and month 8,
			// index is 7 / 3 = 2 and the start month is 1 + 3 * 2 = 7. PeriodInMonths must be
			// above zero, or this divides by zero.
			int index = (currentMonth - 1) / PeriodInMonths;
			return 1 + PeriodInMonths * index;
		}

		// This function returns the start date of a period based on the endDate passed into it and 
		// the PeriodInMonths. E.g. start of current period, start of last quarter or start of 
		// last 12 months depending on what the PeriodInMonths is currently set to. Note that the months
		// always increment from the start of the calendar year to the end of the year using
		// the specifed PeriodInMonths. 
		private DateTime getCalendarStartDate(DateTime endDate)
		{
			DateTime startDate = new DateTime(endDate.Year, findLastPeriodMonthStart(endDate.Month), 1);
			return new BusinessDateHelper(false).getValidBusinessDate(startDate, 0, true);
		}

		public DateRange getDateRange(DateTime endDate)
		{
			// NullRange is returned when there is no fixed start, no calendar range and no Period.
			var range = DateRange.NullRange;
			DateTime startDate = m_fixedStartDate;

			// A calendar range takes precedence over FixedStartDate.
			if (IsCalendarRange)
			{
				startDate = getCalendarStartDate(endDate);
			}

			if (startDate != DateTime.MaxValue)
			{
				range = new DateRange(startDate, endDate);
			}
			else if (m_period != null)
			{
				range = m_period.getToDateRange(endDate);
			}
			return range;
		}

		public int getMonthRange(DateTime endDate)
		{
			if (m_periodInMonths > 0)
			{
				return m_periodInMonths;
			}
			else
			{
				//get approximate months
				return getDateRange(endDate).Days / 28;
			}
		}
	}

	/// <summary>
	/// Holds the time period options keyed by ID.
	/// </summary>
	public class TimePeriodOptionsConfig
	{
		private Dictionary<string, TimePeriodOption> m_timePeriodOptions = new Dictionary<string, TimePeriodOption>();

		public TimePeriodOptionsConfig()
		{
		}

		// needed for de-serialisation process
		[XmlElement(ElementName = "TimePeriodOption")]
		public TimePeriodOption[] TimePeriodOptionsArray
		{
			get
			{
				// Built from the dictionary so the serialiser writes every option; output order
				// follows the dictionary's enumeration.
				TimePeriodOption[] timePeriodOptionsArray = new TimePeriodOption[m_timePeriodOptions.Count];
				int count = 0;
				foreach (var timePeriodOption in m_timePeriodOptions.Values)
				{
					timePeriodOptionsArray[count++] = timePeriodOption;
				}
				return timePeriodOptionsArray;
			}

			set
			{
				// Replaces every existing option. A repeated ID makes Add throw, so IDs must be
				// unique in the XML.
				m_timePeriodOptions = new Dictionary<string, TimePeriodOption>();

				if (value != null)
				{
					for (int i = 0; i < value.Length; ++i)
					{
						m_timePeriodOptions.Add(value[i].ID, value[i]);
					}
				}
			}
		}

		[XmlIgnore]
		public Dictionary<string, TimePeriodOption> TimePeriodOptions
		{
			get { return m_timePeriodOptions; }
		}

		public DateRange getTotalDateRange(DateTime endDate)
		{
			// Starts from the empty end-date range so the total always includes the end date, even
			// with no options.
			DateRange range = new DateRange(endDate, endDate);

			foreach (var timePeriodOption in TimePeriodOptions.Values)
			{
				range += timePeriodOption.getDateRange(endDate);
			}

			return range;
		}

		public TimePeriodOption findTimePeriodOption(string optionID)
		{
			// The indexer throws KeyNotFoundException for an unknown ID.
			return m_timePeriodOptions[optionID];
		}
	}
}
