/*
 * Builds a dated two-point chart, a styling template, a zoom definition read from XML and a
 * property list with a currency placeholder, then runs the four ChartHelper steps over that chart
 * in turn. The combined result is checked on the chart area, series and axis. The chart is then
 * exported, and the resulting zip is reopened to find and decode its image.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using Dundas.Charting.WebControl;
using ICSharpCode.SharpZipLib.Zip;
using Sollavo.Util.Charts;
using Sollavo.Util.Export;
using Sollavo.Util.Properties;
using Xunit;

namespace SollavoTalvelix.Tests.UtilStubs
{
    public class ChartTests
    {
        [Fact]
        public void HelperStylesChartAndExporterZipsItsImage()
        {
            // The assertion at the end expects the zip entry to be named from this ID, as
            // "prices.Png".
            var chart = new Chart { ID = "prices" };
            chart.ChartAreas.Add("Main");
            Series series = chart.Series.Add("close");
            series.ChartArea = "Main";
            series.XValueType = ChartValueTypes.Date;
            series.Points.AddXY(new DateTime(2024, 1, 1), 1200);
            // Under the format "0,.0" expected below, a comma just before the decimal point
            // divides by 1000, so these show as 1.2 and 25.3, which matches the "(K)" expected in
            // the axis title.
            series.Points.AddXY(new DateTime(2024, 1, 2), 25300);

            var template = new Chart { BackColor = Color.Beige };
            template.ChartAreas.Add("Default").BackColor = Color.Ivory;
            template.ChartAreas["Default"].AxisY.MajorGrid.LineColor = Color.Silver;
            template.Series.Add("Default");
            // The template's "close" series matches the chart's series by name and should pass on
            // DarkRed, while its "Default" area should pass Ivory to the area "Main".
            template.Series.Add("close").Color = Color.DarkRed;

            // The definition names its area "main" in lower case, yet the assertions expect its
            // X-axis zoom and seven-day minimum view on the area "Main".
            var definition = (ChartDefinition)new XmlSerializer(typeof(ChartDefinition)).Deserialize(new StringReader(
                "<ChartDefinition><ChartAreaDefinitions><ChartAreaDefinition><Name>main</Name><ChartZoom>XAxis</ChartZoom>" +
                "<XAxisViewMinSize>7</XAxisViewMinSize><XAxisViewMinSizeType>Days</XAxisViewMinSizeType>" +
                "</ChartAreaDefinition></ChartAreaDefinitions></ChartDefinition>"));

            var properties = new PropertyDefinitionList<PropertyDefinition>();
            // The "{ccy}" placeholder in both the name and the units becomes "EUR" through the
            // dictionary handed to the helper.
            properties.Add(new PropertyDefinition("close", "Close {ccy}", 0) { Units = "{ccy}", FormatString = "0.0" });
            var helper = new ChartHelper(properties, new Dictionary<string, string> { { "{ccy}", "EUR" } });

            // The four steps all act on the same chart, and only their joint outcome is asserted.
            helper.applyChartDefinition(chart, definition);
            helper.applyDefaultSettings(template, chart);
            helper.applyPropertySettings(chart);
            helper.applyDataDependentFormatting(chart, true, true);

            ChartArea area = chart.ChartAreas["Main"];
            Assert.True(area.CursorX.UserEnabled);
            Assert.False(area.CursorY.UserEnabled);
            Assert.Equal(7, area.AxisX.View.MinSize);
            Assert.Equal(DateTimeIntervalType.Days, area.AxisX.View.MinSizeType);
            Assert.Equal(Color.Ivory, area.BackColor);
            Assert.Equal(Color.DarkRed, series.Color);
            Assert.Equal("Close EUR", series.LegendText);
            Assert.Equal("Close EUR (EUR) (K)", area.AxisY.Title);
            Assert.Equal("0,.0", area.AxisY.LabelStyle.Format);
            Assert.True(series.XValueIndexed);

            var zipped = new MemoryStream();
            new ChartExporter().export(zipped, new object[] { chart });

            using (var zip = new ZipFile(new MemoryStream(zipped.ToArray())))
            {
                ZipEntry entry = zip.GetEntry("prices.Png");
                Assert.NotNull(entry);
                using (var image = Image.FromStream(zip.GetInputStream(entry)))
                    Assert.True(image.Width > 0 && image.Height > 0);
            }
        }
    }
}
