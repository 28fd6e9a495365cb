/*
 * XML-serialisable settings pair: a TimePeriod string, empty by default, and an integer
 * DisplayInterval, 1 by default, with neither checked.
 */
using System;
using System.Xml.Serialization;

namespace Sollavo.Util.Charts
{
	[Serializable]
	[XmlRoot("TooltipDisplayOption")]
	public class TooltipDisplayOption
	{
		private String m_timePeriod = "";
		private int m_displayInterval = 1;

		public TooltipDisplayOption()
		{
		}
		public String TimePeriod
		{
			get { return m_timePeriod; }
			set { m_timePeriod = value; }
		}

		public int DisplayInterval
		{
			get { return m_displayInterval; }
			set { m_displayInterval = value; }
		}
	}
}
