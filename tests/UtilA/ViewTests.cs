/*
 * Tests two view components. A heat map definition takes its size, colour and period defaults from
 * an XML config and falls back to them for unknown names. A grid panel layout on a two-by-two grid
 * places, lays out, moves, saves, reloads and removes panels, with positions checked in pixels.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Sollavo.Util.BaseTypes;
using Sollavo.Util.HeatMap;
using Sollavo.Util.Layout;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class ViewTests
    {
        /// <summary>
        /// Two periods, one marked default. Cap and Vol may size cells, with Cap as default, and
        /// Perf colours them. Min colours and metric ranges are plain lists.
        /// </summary>
        const string HEATMAP =
            "<HeatMapConfig><ChangePeriod name='1M' period='One Month'/><ChangePeriod name='3M' period='3 months' default='true'/>" +
            "<PropertyDefinition Name='Cap'/><PropertyDefinition Name='Perf'/><PropertyDefinition Name='Vol'/>" +
            "<HeatMapProperty name='Cap' sizeMetric='true' default='true'/><HeatMapProperty name='Vol' sizeMetric='true'/>" +
            "<HeatMapProperty name='Perf' colourMetric='true' default='true'/>" +
            "<HeatMapMinColor>Red</HeatMapMinColor><HeatMapMinColor>Orange</HeatMapMinColor>" +
            "<HeatMapColourMetricRanges>5, 15</HeatMapColourMetricRanges></HeatMapConfig>";

        [Fact]
        public void HeatMapDefinitionPicksDefaultsFromItsConfig()
        {
            var config = (HeatMapConfig)new XmlSerializer(typeof(HeatMapConfig)).Deserialize(new StringReader(HEATMAP));
            Assert.Equal(new[] { Color.Red, Color.Orange }, config.HeatMapMinColors);
            // The comma-separated text is parsed into integers.
            Assert.Equal(new[] { 5, 15 }, config.HeatMapColourMetricRanges);
            // Each HeatMapProperty is linked to the PropertyDefinition of the same name.
            Assert.Equal("Cap", config.HeatMapProperties[0].PropertyDefinition.Name);

            var definition = new HeatMapDefinition { HeatMapConfig = config };
            Assert.Equal("Cap", definition.SizeProperty.Name);
            Assert.Equal("Perf", definition.ColorProperty.Name);
            // Key is the period marked default, mapped to a shared DateRangePeriod instance. Its
            // name differs from the config's period text.
            Assert.Same(DateRangePeriod.ThreeMonths, definition.Key);
            Assert.Equal("Three Months", definition.KeyName);

            definition.SizePropertyName = "Vol";
            Assert.Equal("Vol", definition.SizeProperty.Name);
            definition.SizePropertyName = "Gone";                    // unknown: back to the default
            Assert.Equal("Cap", definition.SizeProperty.Name);
            // The clone keeps the names in use: Cap, after the unknown name fell back, and Perf.
            var copy = (HeatMapDefinition)definition.Clone();
            Assert.Equal(new[] { "Cap", "Perf" }, new[] { copy.SizePropertyName, copy.ColorPropertyName });
        }

        [Fact]
        public void GridLayoutPlacesMovesAndSavesPanels()
        {
            var config = new GridPanelLayoutConfig { Name = "main", Width = 800, Height = 400, Rows = 2, Cols = 2 };
            GridPanelLayout grid = config.PanelLayout;
            PanelConfig a = new PanelConfig("A", 390, 100), b = new PanelConfig("B", 390, 150),
                wide = new PanelConfig("Wide", 800, 100), d = new PanelConfig("D", 390, 100);
            // Panels given no position take the next free cell. GridPosition is row then column,
            // so A takes 0,0 and B takes 0,1.
            grid.addLayoutable(a);
            grid.addLayoutable(b);
            // It was asked for a cell in row 0, which is taken.
            Assert.Equal(new GridPosition(1, 0), grid.addLayoutable(wide, new GridPosition(0, 1)));   // needs both columns
            // With the grid full, adding D returns null, and canAddLayoutable agrees.
            Assert.Null(grid.addLayoutable(d, new GridPosition(0, 0)));
            Assert.False(grid.canAddLayoutable(d));

            grid.layout();
            // Gaps are 20 pixels. B starts at x 410 (A's 390 plus 20), and Wide at y 170 (row 0's
            // tallest panel, B at 150, plus 20).
            Assert.Equal(new[] { new Point(0, 0), new Point(410, 0), new Point(0, 170) },
                new[] { a.getPosition(), b.getPosition(), wide.getPosition() });
            // A cell's preferred size is (800 − 20) / 2 = 390 wide and (400 − 20) / 2 = 190 high.
            Assert.Equal(new Size(390, 190), grid.getPreferredLayoutableSize(new PanelConfig("E", 0, 0)));

            Assert.True(grid.canMoveLayoutableTo(a, new Point(420, 10)));
            grid.moveLayoutableTo(a, new Point(420, 10));            // dropped on B: they swap
            Assert.Equal(new GridPosition(0, 1), grid.getCurrentGridPosition(a));
            Assert.Equal(new GridPosition(0, 0), grid.getCurrentGridPosition(b));
            // Wide may not be moved to that point.
            Assert.False(grid.canMoveLayoutableTo(wide, new Point(420, 10)));

            GridPanelLayoutConfig saved = GridPanelLayoutConfig.fromXml(config.toXml());
            // Reloaded panels come back in grid order, so B is first after the swap.
            Assert.Equal(new[] { "B", "A", "Wide" }, saved.GridPanels.Select(p => p.Config.Name));
            Assert.Equal(new GridPosition(0, 1), saved.PanelLayout.getCurrentGridPosition(a));
            var other = new GridPanelLayoutConfig();
            // initialiseFromXml fills an existing config in place.
            other.initialiseFromXml(config.toXml());
            Assert.Equal(new[] { 2, 2, 800 }, new[] { other.Rows, other.Cols, other.Width });

            Assert.True(grid.removeLayoutable(wide));
            // Removing Wide frees row 1, so D fits again.
            Assert.True(grid.canAddLayoutable(d));

            var cells = new GridPanelLayoutConfig { Name = "cells", Width = 800, Height = 400, Rows = 2, Cols = 2 }.PanelLayout;
            cells.addLayoutable(new PanelConfig("Z1", 0, 0));                 // width 0: one cell each
            // Asked for the occupied cell, Z2 goes to the next free cell in the same row.
            Assert.Equal(new GridPosition(0, 1), cells.addLayoutable(new PanelConfig("Z2", 0, 0), new GridPosition(0, 0)));
        }
    }
}
