using System;

namespace Sollavo.Util.Charts
{
	/// <summary>
	/// The saved zoom settings of one chart area, found by area name in a ChartDefinition and
	/// applied by ChartHelper.applyChartDefinition.
	/// </summary>
	[Serializable]
	public class ChartAreaDefinition
	{
		public ChartAreaDefinition()
		{
		}

		public string Name { get; set; }

		public ChartZoomType ChartZoom { get; set; }

		public double XAxisViewMinSize { get; set; }

		public ChartMinSizeType XAxisViewMinSizeType { get; set; }

		public double YAxisViewMinSize { get; set; }

		public ChartMinSizeType YAxisViewMinSizeType { get; set; }
	}
}
