// Stand-in for the Dundas Chart web control (Chart, ChartArea, Axis, Series, DataPoint, Legend):
// only the members that Sollavo.Util's ChartHelper and ChartExporter use, written from those
// callers, plus Add methods to fill a chart. It is no chart renderer: it holds what is set on it,
// and Save draws a plain picture of it (areas, axes, grid, lines of the series, legend) with
// System.Drawing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;

namespace Dundas.Charting.WebControl
{
    /// <summary>Must hold every name of Sollavo.Util.Charts.ChartMinSizeType.</summary>
    public enum DateTimeIntervalType { Auto, Number, Years, Months, Weeks, Days, Hours, Minutes, Seconds, Milliseconds, NotSet }

    public enum ChartValueTypes { Double, DateTime, Date }

    public enum AxisType { Primary, Secondary }

    public enum ChartImageType { Png }

    // Kinds that are only copied from a template chart; the plain picture does not use them.
    public enum TextAntiAliasingQuality { }
    public enum ChartImageAlign { }
    public enum ChartImageWrapMode { }
    public enum ChartDashStyle { }
    public enum GradientType { }
    public enum LegendStyle { }

    public class Chart
    {
        /// <summary>
        /// This stub always draws at 400 by 300 pixels and has no Width or Height, whereas the
        /// library's web chart renders at the chart's own Width and Height.
        /// </summary>
        const int ImageWidth = 400, ImageHeight = 300, LegendLineHeight = 16;

        public Chart()
        {
            ChartAreas = new NamedCollection<ChartArea>(name => new ChartArea { Name = name }, area => area.Name);
            Series = new NamedCollection<Series>(name => new Series { Name = name }, series => series.Name);
            Legend = new Legend();
            ImageType = ChartImageType.Png;
            TitleFont = SystemFonts.DefaultFont;
        }

        public string ID { get; set; }
        public ChartImageType ImageType { get; set; }
        public Color BackColor { get; set; }
        public Font TitleFont { get; set; }
        public Color TitleFontColor { get; set; }
        public TextAntiAliasingQuality TextAntiAliasingQuality { get; set; }
        public NamedCollection<ChartArea> ChartAreas { get; private set; }
        public NamedCollection<Series> Series { get; private set; }
        public Legend Legend { get; private set; }

        /// <summary>
        /// Draws the chart as a PNG: the areas one above the other, each series as a line in its
        /// area (a series with no area name goes to the first), and a legend line per series.
        /// </summary>
        public void Save(Stream stream)
        {
            using (var image = new Bitmap(ImageWidth, ImageHeight))
            using (var g = Graphics.FromImage(image))
            {
                g.Clear(Paint(BackColor, Color.White));
                int legendTop = ImageHeight - LegendLineHeight * Series.Count - 4;
                int areaCount = Math.Max(ChartAreas.Count, 1);
                int areaHeight = legendTop / areaCount;
                int i = 0;
                foreach (ChartArea area in ChartAreas)
                {
                    var bounds = new Rectangle(4, 4 + i * areaHeight, ImageWidth - 8, areaHeight - 8);
                    var inArea = Series.Where(s => s.ChartArea == area.Name || (string.IsNullOrEmpty(s.ChartArea) && i == 0));
                    area.Draw(g, bounds, inArea.ToList());
                    i++;
                }
                int line = 0;
                foreach (Series series in Series)
                {
                    int y = legendTop + line++ * LegendLineHeight;
                    using (var brush = new SolidBrush(series.PaintColor))
                        g.FillRectangle(brush, 8, y + 3, 10, 10);
                    using (var text = new SolidBrush(Paint(Legend.FontColor, Color.Black)))
                        g.DrawString(string.IsNullOrEmpty(series.LegendText) ? series.Name : series.LegendText,
                            Legend.Font ?? SystemFonts.DefaultFont, text, 22, y);
                }
                image.Save(stream, ImageFormat.Png);
            }
        }

        internal static Color Paint(Color colour, Color fallback)
        {
            return colour.IsEmpty ? fallback : colour;
        }
    }

    /// <summary>Items by position or by name; an unknown name gives null.</summary>
    public class NamedCollection<T> : IEnumerable<T> where T : class
    {
        readonly List<T> m_items = new List<T>();
        readonly Func<string, T> m_create;
        readonly Func<T, string> m_nameOf;

        internal NamedCollection(Func<string, T> create, Func<T, string> nameOf)
        {
            m_create = create;
            m_nameOf = nameOf;
        }

        public int Count { get { return m_items.Count; } }
        public T this[int index] { get { return m_items[index]; } }
        public T this[string name] { get { return m_items.FirstOrDefault(item => m_nameOf(item) == name); } }
        public bool Contains(string name) { return this[name] != null; }

        public T Add(string name)
        {
            T item = m_create(name);
            m_items.Add(item);
            return item;
        }

        public IEnumerator<T> GetEnumerator() { return m_items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class ChartArea
    {
        public ChartArea()
        {
            CursorX = new Cursor();
            CursorY = new Cursor();
            AxisX = new Axis();
            AxisY = new Axis();
            AxisX2 = new Axis();
            AxisY2 = new Axis();
        }

        public string Name { get; set; }
        public Cursor CursorX { get; private set; }
        public Cursor CursorY { get; private set; }
        public Axis AxisX { get; private set; }
        public Axis AxisY { get; private set; }
        public Axis AxisX2 { get; private set; }
        public Axis AxisY2 { get; private set; }
        /// <summary>
        /// The shadow, back image, border style and gradient settings are only held in this stub
        /// and never reach the picture, while the library draws them on the chart area.
        /// </summary>
        public Color ShadowColor { get; set; }
        public int ShadowOffset { get; set; }
        public string BackImage { get; set; }
        public ChartImageAlign BackImageAlign { get; set; }
        public ChartImageWrapMode BackImageMode { get; set; }
        public Color BorderColor { get; set; }
        public ChartDashStyle BorderStyle { get; set; }
        public int BorderWidth { get; set; }
        public Color BackColor { get; set; }
        public Color BackGradientEndColor { get; set; }
        public GradientType BackGradientType { get; set; }

        internal void Draw(Graphics g, Rectangle bounds, List<Series> series)
        {
            using (var back = new SolidBrush(Chart.Paint(BackColor, Color.White)))
                g.FillRectangle(back, bounds);
            using (var border = new Pen(Chart.Paint(BorderColor, Color.Gray), Math.Max(BorderWidth, 1)))
                g.DrawRectangle(border, bounds);

            // Room on the left for the value labels and below for the axis title.
            var plot = Rectangle.FromLTRB(bounds.Left + 50, bounds.Top + 8, bounds.Right - 8, bounds.Bottom - 20);
            if (plot.Width <= 0 || plot.Height <= 0)
                return;
            double yMin, yMax;
            AxisY.DrawGridAndLabels(g, plot, series.Where(s => s.YAxisType == AxisType.Primary), out yMin, out yMax);
            using (var axisPen = new Pen(Chart.Paint(AxisX.LineColor, Color.Black)))
                g.DrawLine(axisPen, plot.Left, plot.Bottom, plot.Right, plot.Bottom);
            using (var axisPen = new Pen(Chart.Paint(AxisY.LineColor, Color.Black)))
                g.DrawLine(axisPen, plot.Left, plot.Top, plot.Left, plot.Bottom);
            using (var title = new SolidBrush(Chart.Paint(AxisX.TitleColor, Color.Black)))
                g.DrawString(AxisX.Title, AxisX.TitleFont ?? SystemFonts.DefaultFont, title, plot.Left, plot.Bottom + 4);

            double y2Min = yMin, y2Max = yMax;
            var secondary = series.Where(s => s.YAxisType == AxisType.Secondary).ToList();
            if (secondary.Count > 0)
                Axis.ValueRange(secondary, out y2Min, out y2Max);

            foreach (Series s in series)
            {
                if (s.Points.Count == 0)
                    continue;
                var xs = s.Points.Select((p, index) => s.XValueIndexed ? index : p.XValue).ToList();
                double xMin = xs.Min(), xMax = xs.Max();
                double low = s.YAxisType == AxisType.Secondary ? y2Min : yMin;
                double high = s.YAxisType == AxisType.Secondary ? y2Max : yMax;
                var points = s.Points.Select((p, index) => new PointF(
                    plot.Left + (float)(xMax > xMin ? (xs[index] - xMin) / (xMax - xMin) : 0.5) * plot.Width,
                    plot.Bottom - (float)(high > low ? (p.YValues[0] - low) / (high - low) : 0.5) * plot.Height)).ToArray();
                using (var pen = new Pen(s.PaintColor, 2))
                {
                    if (points.Length > 1)
                        g.DrawLines(pen, points);
                    else
                        g.DrawEllipse(pen, points[0].X - 2, points[0].Y - 2, 4, 4);
                }
            }
        }
    }

    public class Cursor
    {
        /// <summary>
        /// Held only: this stub's picture has no cursor, unlike the library, where this lets the
        /// user move a cursor along the axis.
        /// </summary>
        public bool UserEnabled { get; set; }
    }

    public class Axis
    {
        public Axis()
        {
            View = new AxisScaleView();
            LabelStyle = new LabelStyle();
            MajorGrid = new Grid { Enabled = true };
            MinorGrid = new Grid();
            Title = "";
        }

        public AxisScaleView View { get; private set; }
        public Color LineColor { get; set; }
        public string Title { get; set; }
        public Font TitleFont { get; set; }
        public Color TitleColor { get; set; }
        public LabelStyle LabelStyle { get; private set; }
        public Grid MajorGrid { get; private set; }
        public Grid MinorGrid { get; private set; }

        internal static void ValueRange(IEnumerable<Series> series, out double min, out double max)
        {
            var values = series.SelectMany(s => s.Points).Select(p => p.YValues[0]).DefaultIfEmpty(0).ToList();
            min = Math.Min(0, values.Min());
            max = values.Max();
        }

        /// <summary>
        /// Draws the major grid lines (four steps from the lowest value to the highest) and the
        /// value at each step in LabelStyle.Format; gives the range drawn.
        /// </summary>
        internal void DrawGridAndLabels(Graphics g, Rectangle plot, IEnumerable<Series> series, out double min, out double max)
        {
            ValueRange(series, out min, out max);
            const int steps = 4;
            for (int i = 0; i <= steps; i++)
            {
                float y = plot.Bottom - plot.Height * i / (float)steps;
                if (MajorGrid.Enabled && i > 0)
                    using (var pen = new Pen(Chart.Paint(MajorGrid.LineColor, Color.LightGray), Math.Max(MajorGrid.LineWidth, 1)))
                        g.DrawLine(pen, plot.Left, y, plot.Right, y);
                double value = min + (max - min) * i / steps;
                using (var brush = new SolidBrush(Chart.Paint(LabelStyle.FontColor, Color.Black)))
                    g.DrawString(value.ToString(LabelStyle.Format), LabelStyle.Font ?? SystemFonts.DefaultFont, brush, plot.Left - 48, y - 6);
            }
        }
    }

    public class AxisScaleView
    {
        /// <summary>
        /// Held only: this stub's picture has no zooming, so MinSize and MinSizeType change
        /// nothing, whereas the library uses them to limit how far the axis view can be zoomed.
        /// </summary>
        public double MinSize { get; set; }
        public DateTimeIntervalType MinSizeType { get; set; }
    }

    public class LabelStyle
    {
        public LabelStyle() { Format = ""; }

        public Font Font { get; set; }
        public Color FontColor { get; set; }
        /// <summary>A .NET number format for the value labels, e.g. "0,.0" shows thousands.</summary>
        public string Format { get; set; }
    }

    public class Grid
    {
        public bool Enabled { get; set; }
        /// <summary>
        /// Interval and LineStyle are held only in this stub, which always draws the major grid at
        /// four even steps as a solid line; the library spaces grid lines by Interval and draws the
        /// dash style.
        /// </summary>
        public double Interval { get; set; }
        public Color LineColor { get; set; }
        public ChartDashStyle LineStyle { get; set; }
        public int LineWidth { get; set; }
    }

    public class Series
    {
        public Series()
        {
            Points = new DataPointCollection();
            XValueType = ChartValueTypes.Double;
        }

        public string Name { get; set; }
        public Color Color { get; set; }
        public DataPointCollection Points { get; private set; }
        public ChartValueTypes XValueType { get; set; }
        /// <summary>When set, points are drawn at their index rather than at their X value.</summary>
        public bool XValueIndexed { get; set; }
        public AxisType YAxisType { get; set; }
        public string LegendText { get; set; }
        /// <summary>Name of the chart area the series is drawn in.</summary>
        public string ChartArea { get; set; }

        internal Color PaintColor { get { return Chart.Paint(Color, Color.SteelBlue); } }
    }

    public class DataPointCollection : IEnumerable<DataPoint>
    {
        readonly List<DataPoint> m_points = new List<DataPoint>();

        public int Count { get { return m_points.Count; } }

        /// <summary>A DateTime X value is kept as its OLE Automation date.</summary>
        public void AddXY(object xValue, double yValue)
        {
            double x = xValue is DateTime ? ((DateTime)xValue).ToOADate() : Convert.ToDouble(xValue);
            m_points.Add(new DataPoint { XValue = x, YValues = new[] { yValue } });
        }

        public IEnumerator<DataPoint> GetEnumerator() { return m_points.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public class DataPoint
    {
        public double XValue { get; set; }
        public double[] YValues { get; set; }
    }

    public class Legend
    {
        public Font Font { get; set; }
        public LegendStyle LegendStyle { get; set; }
        public Color FontColor { get; set; }
    }
}
