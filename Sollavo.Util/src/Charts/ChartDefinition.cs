/*
 * Holds an XML-serialisable list of chart-area definitions and finds one by name, ignoring case.
 * The lookup returns null when the list is null or empty, or when no entry matches.
 */
using System;
using System.Collections;
using System.Xml.Serialization;
using Dundas.Charting.WebControl;

namespace Sollavo.Util.Charts
{
	[Serializable]
	[XmlRoot("ChartDefinition")]
	public class ChartDefinition
	{
		ArrayList m_chartAreaDefinitions = new ArrayList();

		public ChartDefinition()
		{
		}

		[XmlArray("ChartAreaDefinitions")]
		[XmlArrayItem(typeof(ChartAreaDefinition))]
		public ArrayList ChartAreaDefinitions
		{
			get{return m_chartAreaDefinitions;}
			set{m_chartAreaDefinitions = value;}
		}

		public ChartAreaDefinition FindChartAreaDefinition( string name )
		{
			ChartAreaDefinition mChartArea = null;
			if ( null != ChartAreaDefinitions && ChartAreaDefinitions.Count > 0 )
			{
				foreach ( ChartAreaDefinition chartArea in ChartAreaDefinitions )
				{
					// Both names must be non-null, because each side is lowercased before
					// comparing; so "Area1" matches a definition named "AREA1".
					if ( chartArea.Name.ToLower() == name.ToLower() )
					{
						mChartArea = chartArea;
						break;
					}
				}
			}
			return mChartArea;
		}
	}
}
