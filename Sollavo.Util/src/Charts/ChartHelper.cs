/*
 * Configures a Dundas Chart in separate public steps. applyChartDefinition turns on user cursor
 * zoom per chart area, and applyDefaultSettings copies appearance from a template chart through
 * overridable area, series, legend and axis hooks. applyDataDependentFormatting sets X-value
 * indexing and can scale Y-axis labels to thousands or millions, and applyPropertySettings sets
 * legend text and Y-axis titles and formats from property definitions matched by series name. The
 * only state is the two constructor arguments. applyPropertySettings overwrites axis Title and
 * LabelStyle.Format, so calling it after autoscaling drops the (K)/(M) suffix and the scaling
 * commas.
 */
using System;
using System.Collections.Generic;
using Dundas.Charting.WebControl;
using Sollavo.Util.Properties;

namespace Sollavo.Util.Charts
{
	public class ChartHelper
	{
		/// <summary>
		/// Searched by series name in applyPropertySettings; the reference passed to the
		/// constructor is kept, so later changes to that list are seen here.
		/// </summary>
		PropertyDefinitionList<PropertyDefinition> m_propertyDefinitions;
		/// <summary>
		/// Each key is replaced by its value in legend and axis titles, in dictionary enumeration
		/// order, so the text produced by one replacement can be matched by a later key.
		/// </summary>
		Dictionary<string, string> m_substitutions;

		public ChartHelper(PropertyDefinitionList<PropertyDefinition> propertyDefinitions, Dictionary<string, string> substitutions)
		{
			m_propertyDefinitions = propertyDefinitions;
			m_substitutions = substitutions;
		}

		/// <summary>
		/// Short display name plus units in brackets: for example "Flow" with units "l/s" gives
		/// "Flow (l/s)". Null or empty units leave the name unchanged. The property-based titles
		/// below use the long display name instead.
		/// </summary>
		public String buildAxisTitle(PropertyDefinition propertyDef)
		{
			String result = propertyDef.ShortDisplayName;
			if (!String.IsNullOrEmpty(propertyDef.Units))
			{
				result = result + " (" + propertyDef.Units + ")";
			}
			return result;
		}

		public void applyChartDefinition(Chart chart, ChartDefinition chartDefinition)
		{
			ChartAreaDefinition mChartAreaDefinition = null;
			// A null definition, or a chart with no areas, leaves the chart untouched; areas with
			// no matching definition are also skipped.
			if ( null != chartDefinition && chart.ChartAreas.Count > 0 )
			{
				foreach ( ChartArea chartArea in chart.ChartAreas )
				{
					mChartAreaDefinition = chartDefinition.FindChartAreaDefinition( chartArea.Name );
					if ( null != mChartAreaDefinition )
					{
						switch ( mChartAreaDefinition.ChartZoom )
						{
							case ChartZoomType.Both:
								chartArea.CursorX.UserEnabled = true;
								chartArea.AxisX.View.MinSize = mChartAreaDefinition.XAxisViewMinSize;
								// The min-size type is converted by name: the ChartMinSizeType
								// member's name is parsed as a DateTimeIntervalType. Each value
								// used must therefore have a same-named DateTimeIntervalType
								// member, or Enum.Parse throws.
								chartArea.AxisX.View.MinSizeType = (DateTimeIntervalType)Enum.Parse(typeof(DateTimeIntervalType), Enum.GetName(typeof(ChartMinSizeType), mChartAreaDefinition.XAxisViewMinSizeType));
								
                                chartArea.CursorY.UserEnabled = true;
								chartArea.AxisY.View.MinSize = mChartAreaDefinition.YAxisViewMinSize;
								chartArea.AxisY.View.MinSizeType = (DateTimeIntervalType)Enum.Parse(typeof(DateTimeIntervalType), Enum.GetName(typeof(ChartMinSizeType), mChartAreaDefinition.YAxisViewMinSizeType));

								break;
							case ChartZoomType.XAxis:
								chartArea.CursorX.UserEnabled = true;
								chartArea.AxisX.View.MinSize = mChartAreaDefinition.XAxisViewMinSize;
								chartArea.AxisX.View.MinSizeType = (DateTimeIntervalType)Enum.Parse(typeof(DateTimeIntervalType), Enum.GetName(typeof(ChartMinSizeType), mChartAreaDefinition.XAxisViewMinSizeType));
								break;
							case ChartZoomType.YAxis:
								chartArea.CursorY.UserEnabled = true;
								chartArea.AxisY.View.MinSize = mChartAreaDefinition.YAxisViewMinSize;
								chartArea.AxisY.View.MinSizeType = (DateTimeIntervalType)Enum.Parse(typeof(DateTimeIntervalType), Enum.GetName(typeof(ChartMinSizeType), mChartAreaDefinition.YAxisViewMinSizeType));
								break;
							// Disabling both cursors leaves any MinSize values set earlier in
							// place.
							case ChartZoomType.None:
								chartArea.CursorX.UserEnabled = false;
								chartArea.CursorY.UserEnabled = false;
								break;
							default:
								// do nothing
								break;

						}
					}

				}
			}
		}
		/// <summary>
		/// Copies chart-level look first. Every area then takes the template's area named
		/// "Default", every series takes the template's "Default" series, and the legend is copied
		/// last.
		/// </summary>
		public void applyDefaultSettings(Chart template, Chart chart)
		{
			chart.BackColor = template.BackColor;

			chart.TitleFont = template.TitleFont;
			chart.TitleFontColor = template.TitleFontColor;
			chart.TextAntiAliasingQuality = template.TextAntiAliasingQuality;

			ChartArea areaTemplate = template.ChartAreas["Default"];
			foreach (ChartArea area in chart.ChartAreas)
			{
				applyDefaultAreaSettings(areaTemplate, area);
			}

			Series seriesTemplate = template.Series["Default"];
			foreach (Series series in chart.Series)
			{
				applyDefaultSeriesSettings(seriesTemplate, series);
				// The same-named template series is applied after the defaults, so its settings
				// win. With the base hooks, only its Color is copied.
				if (template.Series.Contains(series.Name))
				{
					Series specificSeriesTemplate = template.Series[series.Name];
					applyMatchingSeriesSettings(specificSeriesTemplate, series);
				}
			}

			applyDefaultLegendSettings(template.Legend, chart.Legend);
		}
		/// <summary>
		/// Overridable. Copies shadow, background image, border and background gradient, then
		/// passes each of the four axis pairs to applyDefaultAxisSettings.
		/// </summary>
		protected virtual void applyDefaultAreaSettings(ChartArea template, ChartArea area)
		{
			area.ShadowColor = template.ShadowColor;
			area.ShadowOffset = template.ShadowOffset;

			area.BackImage = template.BackImage;
			area.BackImageAlign = template.BackImageAlign;
			area.BackImageMode = template.BackImageMode;

			area.BorderColor = template.BorderColor;
			area.BorderStyle = template.BorderStyle;
			area.BorderWidth = template.BorderWidth;

			area.BackColor = template.BackColor;
			area.BackGradientEndColor = template.BackGradientEndColor;
			area.BackGradientType = template.BackGradientType;

			applyDefaultAxisSettings(template.AxisX, area.AxisX);
			applyDefaultAxisSettings(template.AxisX2, area.AxisX2);
			applyDefaultAxisSettings(template.AxisY, area.AxisY);
			applyDefaultAxisSettings(template.AxisY2, area.AxisY2);
		}
		/// <summary>
		/// Does nothing in this class, so the "Default" template series has no effect unless a
		/// subclass overrides this.
		/// </summary>
		protected virtual void applyDefaultSeriesSettings(Series template, Series series)
		{
            
        }

		/// <summary>
		/// Only the colour is taken from the same-named template series.
		/// </summary>
		protected virtual void applyMatchingSeriesSettings(Series template, Series series)
		{
			series.Color = template.Color;
		}
		protected virtual void applyDefaultLegendSettings(Legend template, Legend legend)
		{
			legend.Font = template.Font;
			legend.LegendStyle = template.LegendStyle;
			legend.FontColor = template.FontColor;
		}
		/// <summary>
		/// Null on either side skips the axis. Only appearance is copied (line, title font and
		/// colour, label font, both grids); titles, label formats and scale stay as they were.
		/// </summary>
		protected virtual void applyDefaultAxisSettings(Axis template, Axis axis)
		{
			if (template == null || axis == null)
				return;			// nothing to do

			axis.LineColor = template.LineColor;

			axis.TitleFont = template.TitleFont;
			axis.TitleColor = template.TitleColor;

			axis.LabelStyle.Font = template.LabelStyle.Font;
			axis.LabelStyle.FontColor = template.LabelStyle.FontColor;

			axis.MajorGrid.Enabled = template.MajorGrid.Enabled;
			axis.MajorGrid.Interval = template.MajorGrid.Interval;
			axis.MajorGrid.LineColor = template.MajorGrid.LineColor;
			axis.MajorGrid.LineStyle = template.MajorGrid.LineStyle;
			axis.MajorGrid.LineWidth = template.MajorGrid.LineWidth;

			axis.MinorGrid.Enabled = template.MinorGrid.Enabled;
			axis.MinorGrid.Interval = template.MinorGrid.Interval;
			axis.MinorGrid.LineColor = template.MinorGrid.LineColor;
			axis.MinorGrid.LineStyle = template.MinorGrid.LineStyle;
			axis.MinorGrid.LineWidth = template.MinorGrid.LineWidth;
		}

		/// <summary>
		/// Appends labelModifier to the title and puts styleModifier before every '.' in the .NET
		/// custom numeric format, or at its end. Commas just left of the decimal point each divide
		/// by 1000. So "#,##0.0" with ",," becomes "#,##0,,.0", and 3500000 shows as "3.5". Format
		/// must be non-null.
		/// </summary>
		private void scaleAxis(Axis axis, string styleModifier, string labelModifier)
		{
			// modify the text of the axis label
			axis.Title += labelModifier;

			// modify the number formatting of the axis labels
			string format = axis.LabelStyle.Format;
			if (format.Contains("."))
			{
				format = format.Replace(".", styleModifier + ".");
			}
			else
			{
				format = format + styleModifier;
			}
			axis.LabelStyle.Format = format;
		}

		private void autoScale(Sollavo.Util.BaseTypes.MinMaxHistory minmax, Axis axis)
		{
			// Thresholds: a maximum of 2000000 or more gives millions, above 2000 gives thousands,
			// and anything else leaves the axis as is. For example, a maximum of 1500000 gets ",",
			// so 1500000 shows as 1500 with " (K)".
			if (minmax.MaxValue >= 2000000f)
			{
				scaleAxis(axis, ",,", " (M)");
				return;
			}

			if (minmax.MaxValue > 2000f)
			{
				scaleAxis(axis, ",", " (K)");
				return;
			}
		}

		/// <summary>
		/// X-value indexing is turned on only when requested, all series have the same point count,
		/// and every X value type is Date or DateTime. Otherwise every series is explicitly set to
		/// not indexed.
		/// </summary>
		public void applyDataDependentFormatting(Chart chart, bool useXValIndexing, bool autoScaleAxes)
		{
			// check for equal number of data points for all series
			int count = -1;
			bool oktoIndexXaxis = useXValIndexing;
			if (oktoIndexXaxis)
			{
				foreach (Series series in chart.Series)
				{
					// The first series supplies the reference point count that every later series
					// must match.
					if (count == -1)
					{
						count = series.Points.Count;
					}
					if (count != series.Points.Count || (series.XValueType != ChartValueTypes.DateTime && series.XValueType != ChartValueTypes.Date))
					{
						oktoIndexXaxis = false;
						break;
					}
				}
			}

			// Applied to every series in both cases, replacing whatever XValueIndexed was before.
			foreach (Series series in chart.Series)
			{
				series.XValueIndexed = oktoIndexXaxis;
			}

			if (autoScaleAxes)
			{
				Sollavo.Util.BaseTypes.MinMaxHistory mmLeft = new Sollavo.Util.BaseTypes.MinMaxHistory();
				Sollavo.Util.BaseTypes.MinMaxHistory mmRight = new Sollavo.Util.BaseTypes.MinMaxHistory();
				// Primary-axis series feed the left tracker and secondary-axis series the right
				// one; only the first Y value of each point is tracked.
				foreach (Series current in chart.Series)
				{
					var mmCurrent = mmLeft;
					if (current.YAxisType == AxisType.Secondary)
					{
						mmCurrent = mmRight;
					}
					foreach (DataPoint pt in current.Points)
					{
						mmCurrent.track(DateTime.Today, Convert.ToSingle(pt.YValues[0]));
					}
				}
				// Scaling acts on the first chart area's axes only, whichever area the series
				// belong to.
				autoScale(mmLeft, chart.ChartAreas[0].AxisY);
				autoScale(mmRight, chart.ChartAreas[0].AxisY2);
			}

		}

		/// <summary>
		/// Series whose name has no property definition keep their legend text and axis settings.
		/// </summary>
		public void applyPropertySettings(Chart chart)
		{
			foreach (Series series in chart.Series)
			{
				PropertyDefinition propertyDef = m_propertyDefinitions.Find(series.Name);
				applyPropertySettings(chart, series, propertyDef);
			}
		}
		protected void applyPropertySettings(Chart chart, Series series, PropertyDefinition property)
		{
			if (property != null)
			{
				series.LegendText = makeSubstitutions(property.ShortDisplayName);

				// Uses the series' own chart area, unlike autoscaling, which always uses the first
				// area.
				ChartArea chartArea = chart.ChartAreas[series.ChartArea];
				Axis axis;
				if (series.YAxisType == AxisType.Primary)
				{
					axis = chartArea.AxisY;
				}
				else
				{
					axis = chartArea.AxisY2;
				}

				// When several series share an axis, the last one processed sets that axis's title
				// and format.
				applyPropertySettings(axis, property);
			}
		}

		protected void applyPropertySettings(Axis axis, PropertyDefinition property)
		{
			if (property != null)
			{
				string title = property.LongDisplayName;
				// Units are added only to a non-empty long name, so an empty name gives an empty
				// title rather than " (kg)". Both LongDisplayName and Units must be non-null.
				if (title.Length > 0 && property.Units.Length > 0)
				{
					title += " (" + property.Units + ")";
				}
				title = makeSubstitutions(title);
				axis.Title = title;

				axis.LabelStyle.Format = property.FormatString;
			}
		}
		
		/// <summary>
		/// Replaces every key in turn with case-sensitive String.Replace. For example, the pair
		/// "[site]" → "North" turns "Flow at [site]" into "Flow at North".
		/// </summary>
		private string makeSubstitutions(string source)
		{
			string result = source;
			foreach (var key in m_substitutions.Keys)
			{
				result = result.Replace(key, m_substitutions[key]);
			}
			return result;
		}
	}
}
