// Stand-in for the framework's charting assembly System.Windows.Forms.DataVisualization, whose Mono
// copy does not work (ChartAreas.Add throws NotImplementedException). This file holds the chart's
// elements (areas, axes, series and points, legends, titles, annotations) with only the members
// NormeZo calls; Chart.cs lays them out and paints them with GDI+.
using System.Collections.ObjectModel;
using System.Drawing;

namespace System.Windows.Forms.DataVisualization.Charting
{
    public enum SeriesChartType { Point, Line, FastLine, Column }
    public enum ChartImageWrapMode { Tile, TileFlipX, TileFlipXY, TileFlipY, Unscaled, Scaled }
    public enum ChartDashStyle { NotSet, Dash, DashDot, DashDotDot, Dot, Solid }
    public enum Docking { Top, Right, Bottom, Left }
    public enum AxisType { Primary, Secondary }
    public enum AxisEnabled { Auto, True, False }
    public enum ChartElementType { Nothing, DataPoint }

    [Flags]
    public enum AreaAlignmentStyles { None = 0, Position = 1, PlotPosition = 2, AxesView = 4, Cursor = 8, All = 15 }

    /// <summary>Base of every element the chart's collections hold; changes make the chart repaint.</summary>
    public abstract class ChartNamedElement
    {
        private string _name = "";
        internal Chart Owner;

        public string Name { get { return _name; } set { _name = value ?? ""; Changed(); } }
        public object Tag { get; set; }

        internal virtual void Attach(Chart chart) { Owner = chart; }
        internal void Changed() { Owner?.MarkChanged(); }
    }

    /// <summary>A collection of chart elements, also reachable by name. Unnamed elements get "Prefix1", "Prefix2"...</summary>
    public class ChartNamedElementCollection<T> : Collection<T> where T : ChartNamedElement
    {
        private readonly Chart _chart;
        private readonly string _prefix;

        internal ChartNamedElementCollection(Chart chart, string prefix) { _chart = chart; _prefix = prefix; }

        public T this[string name]
        {
            get
            {
                foreach (T item in this)
                    if (item.Name == name) return item;
                throw new ArgumentException(string.Format("A chart element with the name '{0}' could not be found in the '{1}' collection.", name, GetType().Name));
            }
        }

        internal T Find(string name)
        {
            foreach (T item in this)
                if (item.Name == name) return item;
            return null;
        }

        protected override void InsertItem(int index, T item)
        {
            if (item.Name == "")
                for (int i = 1; item.Name == ""; i++)
                    if (Find(_prefix + i) == null) item.Name = _prefix + i;
            item.Attach(_chart);
            base.InsertItem(index, item);
            _chart.MarkChanged();
        }

        protected override void SetItem(int index, T item) { item.Attach(_chart); base.SetItem(index, item); _chart.MarkChanged(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); _chart.MarkChanged(); }
        protected override void ClearItems() { base.ClearItems(); _chart.MarkChanged(); }
    }

    /// <summary>A position in percent: of the chart for areas and legends, of the area for the inner plot.
    /// While Auto, the chart computes it at each layout.</summary>
    public class ElementPosition
    {
        private float _x, _y, _width, _height;
        internal ChartNamedElement Element;

        public bool Auto { get; private set; } = true;
        public float X { get { return _x; } set { _x = value; Fix(); } }
        public float Y { get { return _y; } set { _y = value; Fix(); } }
        public float Width { get { return _width; } set { _width = value; Fix(); } }
        public float Height { get { return _height; } set { _height = value; Fix(); } }

        public RectangleF ToRectangleF() { return new RectangleF(_x, _y, _width, _height); }

        public override string ToString() { return string.Format("{0}/{1} {2}x{3}", _x, _y, _width, _height); }

        private void Fix() { Auto = false; Element?.Changed(); }

        internal void SetAuto(RectangleF r) { _x = r.X; _y = r.Y; _width = r.Width; _height = r.Height; }
    }

    public class ChartArea : ChartNamedElement
    {
        public ChartArea() : this("") { }

        public ChartArea(string name)
        {
            Name = name;
            AxisX = new Axis(this, false); AxisY = new Axis(this, true);
            AxisX2 = new Axis(this, false); AxisY2 = new Axis(this, true);
            CursorX = new Cursor(this); CursorY = new Cursor(this);
            Position = new ElementPosition { Element = this };
            InnerPlotPosition = new ElementPosition { Element = this };
        }

        public Axis AxisX { get; }
        public Axis AxisY { get; }
        public Axis AxisX2 { get; }
        public Axis AxisY2 { get; }
        public Cursor CursorX { get; }
        public Cursor CursorY { get; }
        public ElementPosition Position { get; }
        public ElementPosition InnerPlotPosition { get; }
        /// <summary>Kept for the designer; the stand-in draws no back image.</summary>
        public ChartImageWrapMode BackImageWrapMode { get; set; } = ChartImageWrapMode.Tile;
        public Color BackColor { get; set; } = Color.Empty;
        public Color BorderColor { get; set; } = Color.Black;
        public int BorderWidth { get; set; } = 1;
        public ChartDashStyle BorderDashStyle { get; set; } = ChartDashStyle.NotSet;
        public AreaAlignmentStyles AlignmentStyle { get; set; } = AreaAlignmentStyles.All;
        public string AlignWithChartArea { get; set; } = "NotSet";

        /// <summary>Scales the axes again from the points now held, so Minimum/Maximum read the new values.</summary>
        public void RecalculateAxesScale() { Owner?.EnsureLayout(true); }

        // Pixel rectangles of the last layout.
        internal RectangleF AreaRect, PlotRect;
    }

    public class Grid
    {
        public bool Enabled { get; set; }
        public Color LineColor { get; set; } = Color.Black;
        internal Grid(bool enabled) { Enabled = enabled; }
    }

    public class TickMark : Grid
    {
        internal TickMark(bool enabled) : base(enabled) { }
    }

    public class LabelStyle
    {
        /// <summary>A .NET number format for the axis labels, e.g. "#.#"; empty for the default.</summary>
        public string Format { get; set; } = "";
    }

    /// <summary>The visible part of an axis; Size NaN shows the whole axis.</summary>
    public class AxisScaleView
    {
        private readonly Axis _axis;
        private double _size = double.NaN, _position = double.NaN;
        internal AxisScaleView(Axis axis) { _axis = axis; }

        public bool Zoomable { get; set; } = true;
        public double Size { get { return _size; } set { _size = value; _axis.Area.Changed(); } }
        public double Position { get { return _position; } set { _position = value; _axis.Area.Changed(); } }
    }

    public class Axis
    {
        private double _minimum = double.NaN, _maximum = double.NaN;

        internal Axis(ChartArea area, bool vertical)
        {
            Area = area; Vertical = vertical;
            MajorGrid = new Grid(true); MinorGrid = new Grid(false);
            MajorTickMark = new TickMark(true); MinorTickMark = new TickMark(false);
            LabelStyle = new LabelStyle();
            ScaleView = new AxisScaleView(this);
        }

        internal readonly ChartArea Area;
        internal readonly bool Vertical;
        // Scale of the last layout: the visible range, the label step and the pixel span.
        internal double ViewMin = 0, ViewMax = 1, Step = 0.2, AxisMin = 0, AxisMax = 1;
        internal float PixelStart, PixelEnd;

        /// <summary>NaN: computed from the points. Reading it then gives the value of the last layout.</summary>
        public double Minimum
        {
            get { return double.IsNaN(_minimum) && Area.Owner != null ? AxisMin : _minimum; }
            set { _minimum = value; Area.Changed(); }
        }
        /// <summary>NaN: computed from the points. Reading it then gives the value of the last layout.</summary>
        public double Maximum
        {
            get { return double.IsNaN(_maximum) && Area.Owner != null ? AxisMax : _maximum; }
            set { _maximum = value; Area.Changed(); }
        }
        internal double SetMinimum => _minimum;
        internal double SetMaximum => _maximum;

        public string Title { get; set; } = "";
        public Font TitleFont { get; set; } = new Font("Microsoft Sans Serif", 8F);
        public int LineWidth { get; set; } = 1;
        public Grid MajorGrid { get; }
        public Grid MinorGrid { get; }
        public TickMark MajorTickMark { get; }
        public TickMark MinorTickMark { get; }
        public LabelStyle LabelStyle { get; }
        public AxisScaleView ScaleView { get; }
        public int LabelAutoFitMaxFontSize { get; set; } = 10;
        public bool IsStartedFromZero { get; set; } = true;
        public AxisEnabled Enabled { get; set; } = AxisEnabled.Auto;

        /// <summary>The pixel (x for horizontal axes, y for vertical ones) of a value, from the last layout.</summary>
        public double ValueToPixelPosition(double value)
        {
            Area.Owner?.EnsureLayout();
            return ToPixel(value);
        }

        internal float ToPixel(double value)
        {
            double range = ViewMax - ViewMin;
            return (float)(PixelStart + (value - ViewMin) / range * (PixelEnd - PixelStart));
        }

        internal double ToValue(float pixel)
        {
            return ViewMin + (pixel - PixelStart) / (double)(PixelEnd - PixelStart) * (ViewMax - ViewMin);
        }
    }

    /// <summary>The vertical (CursorX) or horizontal (CursorY) cursor line of an area.</summary>
    public class Cursor
    {
        private readonly ChartArea _area;
        internal Cursor(ChartArea area) { _area = area; }

        internal double Position = double.NaN;

        public bool AutoScroll { get; set; } = true;
        public bool IsUserSelectionEnabled { get; set; }
        public bool IsUserEnabled { get; set; }
        public Color LineColor { get; set; } = Color.Red;
        public int LineWidth { get; set; } = 1;
        public ChartDashStyle LineDashStyle { get; set; } = ChartDashStyle.Solid;
        public double Interval { get; set; } = 1;

        /// <summary>Moves the cursor to a pixel; outside the plot it goes to the nearest edge when
        /// roundToBoundary, else it is hidden.</summary>
        public void SetCursorPixelPosition(PointF point, bool roundToBoundary)
        {
            _area.Owner?.EnsureLayout();
            bool vertical = this == _area.CursorY;
            Axis axis = vertical ? _area.AxisY : _area.AxisX;
            float p = vertical ? point.Y : point.X;
            float lo = Math.Min(axis.PixelStart, axis.PixelEnd), hi = Math.Max(axis.PixelStart, axis.PixelEnd);
            double value = double.NaN;
            if (p >= lo && p <= hi || roundToBoundary)
            {
                value = axis.ToValue(Math.Max(lo, Math.Min(hi, p)));
                if (Interval > 0) value = Math.Round(value / Interval) * Interval;
            }
            if (!value.Equals(Position)) { Position = value; _area.Changed(); }
        }
    }

    public class DataPoint
    {
        internal Series Series;

        public double XValue { get; set; }
        public double[] YValues { get; set; } = new double[1];
        public Color Color { get; set; } = Color.Empty;
        public string AxisLabel { get; set; } = "";
        public string ToolTip { get; set; } = "";
    }

    /// <summary>The points of a series. Points may be added from any thread; the chart repaints on its own.</summary>
    public class DataPointCollection : Collection<DataPoint>
    {
        private readonly Series _series;
        internal DataPointCollection(Series series) { _series = series; }

        public int AddXY(double xValue, double yValue)
        {
            Add(new DataPoint { XValue = xValue, YValues = new[] { yValue } });
            return Count - 1;
        }

        public int AddY(double yValue)
        {
            Add(new DataPoint { YValues = new[] { yValue } });
            return Count - 1;
        }

        public int AddY(params object[] yValue)
        {
            double[] values = new double[yValue.Length];
            for (int i = 0; i < values.Length; i++)
                values[i] = Convert.ToDouble(yValue[i]);
            Add(new DataPoint { YValues = values });
            return Count - 1;
        }

        internal DataPoint[] Snapshot() { lock (this) { DataPoint[] a = new DataPoint[Count]; CopyTo(a, 0); return a; } }

        protected override void InsertItem(int index, DataPoint item)
        {
            item.Series = _series;
            lock (this) base.InsertItem(index, item);
            _series.Changed();
        }

        protected override void SetItem(int index, DataPoint item)
        {
            item.Series = _series;
            lock (this) base.SetItem(index, item);
            _series.Changed();
        }

        protected override void RemoveItem(int index) { lock (this) base.RemoveItem(index); _series.Changed(); }
        protected override void ClearItems() { lock (this) base.ClearItems(); _series.Changed(); }
    }

    public class Series : ChartNamedElement
    {
        public Series() : this("") { }
        public Series(string name) { Name = name; Points = new DataPointCollection(this); }

        public DataPointCollection Points { get; }
        /// <summary>The area's name; empty or unknown draws in the first area.</summary>
        public string ChartArea { get; set; } = "";
        public SeriesChartType ChartType { get; set; } = SeriesChartType.Column;
        public Color Color { get; set; } = Color.Empty;
        public int BorderWidth { get; set; } = 1;
        public bool IsVisibleInLegend { get; set; } = true;
        /// <summary>The legend's name; empty shows it in the first legend.</summary>
        public string Legend { get; set; } = "";
        public AxisType YAxisType { get; set; } = AxisType.Primary;
    }

    public class Legend : ChartNamedElement
    {
        public Legend() : this("") { }
        public Legend(string name) { Name = name; Position = new ElementPosition { Element = this }; }

        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 8F);
        public Font TitleFont { get; set; } = new Font("Microsoft Sans Serif", 8F, FontStyle.Bold);
        public string Title { get; set; } = "";
        /// <summary>"NotSet" docks the legend to the chart's edge, outside the areas.</summary>
        public string DockedToChartArea { get; set; } = "NotSet";
        public Docking Docking { get; set; } = Docking.Right;
        public StringAlignment Alignment { get; set; } = StringAlignment.Near;
        public Color BackColor { get; set; } = Color.Empty;
        public ElementPosition Position { get; }

        internal RectangleF Rect;
    }

    public class Title : ChartNamedElement
    {
        public Title() : this("") { }
        public Title(string text) { Text = text; }

        public string Text { get; set; }
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 8F);
        /// <summary>"NotSet" puts the title at the chart's top, else at the top of that area.</summary>
        public string DockedToChartArea { get; set; } = "NotSet";

        internal RectangleF Rect;
    }

    /// <summary>An annotation drawn over the chart: at X/Y (percent of the chart), or with its bottom centre
    /// at an anchor: a data point, or AnchorX/AnchorY (axis values when AxisX/AxisY are set, else percent).</summary>
    public abstract class Annotation : ChartNamedElement
    {
        public double X { get; set; } = double.NaN;
        public double Y { get; set; } = double.NaN;
        public double AnchorX { get; set; } = double.NaN;
        public double AnchorY { get; set; } = double.NaN;
        /// <summary>Moves the annotation up from its anchor, in percent of the chart's height.</summary>
        public double AnchorOffsetY { get; set; }
        public DataPoint AnchorDataPoint { get; set; }
        public Axis AxisX { get; set; }
        public Axis AxisY { get; set; }
        /// <summary>An area's name: the annotation is clipped to its plot. "NotSet": not clipped.</summary>
        public string ClipToChartArea { get; set; } = "NotSet";
        public Font Font { get; set; } = new Font("Microsoft Sans Serif", 8F);
        public Color ForeColor { get; set; } = Color.Black;
        public Color LineColor { get; set; } = Color.Black;
        public bool IsSizeAlwaysRelative { get; set; } = true;

        /// <summary>The stand-in always sizes an annotation to its content, so this only repaints.</summary>
        public void ResizeToContent() { Changed(); }

        internal abstract void Draw(Graphics g, PointF at, bool anchored);
    }

    public class TextAnnotation : Annotation
    {
        public string Text { get; set; } = "";

        internal override void Draw(Graphics g, PointF at, bool anchored)
        {
            SizeF size = g.MeasureString(Text, Font);
            RectangleF r = anchored ? new RectangleF(at.X - size.Width / 2, at.Y - size.Height, size.Width, size.Height)
                                    : new RectangleF(at, size);
            DrawFrame(g, r);
            using (Brush b = new SolidBrush(ForeColor))
                g.DrawString(Text, Font, b, r.Location);
        }

        internal virtual void DrawFrame(Graphics g, RectangleF r) { }
    }

    public class RectangleAnnotation : TextAnnotation
    {
        internal override void DrawFrame(Graphics g, RectangleF r)
        {
            r.Inflate(2, 1);
            Color back = Owner != null && Owner.BackColor.A > 0 ? Owner.BackColor : Color.White;
            using (Brush b = new SolidBrush(back)) g.FillRectangle(b, r);
            using (Pen p = new Pen(LineColor)) g.DrawRectangle(p, r.X, r.Y, r.Width, r.Height);
        }
    }

    public class ViewEventArgs : EventArgs
    {
        internal ViewEventArgs(Axis axis) { Axis = axis; }
        public Axis Axis { get; }
    }

    public class HitTestResult
    {
        public ChartElementType ChartElementType { get; internal set; }
        public object Object { get; internal set; }
        public ChartArea ChartArea { get; internal set; }
    }
}
