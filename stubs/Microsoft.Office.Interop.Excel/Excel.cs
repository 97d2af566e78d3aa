// Stand-in for the Excel interop (Microsoft.Office.Interop.Excel): plain classes with only the
// members the program's Excel export calls. Instead of driving the Excel host program they build
// the workbook with EPPlus and write it as a real .xlsx file when the workbook is closed with
// SaveChanges = true.
using System;
using System.Collections.Generic;
using System.IO;
using OfficeOpenXml;
using OfficeOpenXml.Drawing.Chart;
using OfficeOpenXml.Style;

namespace Microsoft.Office.Interop.Excel
{
    /// <summary>
    /// Application owns a Workbooks list, and each Workbook keeps one EPPlus package that every
    /// sheet, range, font, chart and series writes into. Range is a rectangle of row and column
    /// numbers counted from 1 and read through Worksheet.Sheet. A Range.Select followed by
    /// Shapes.AddChart2 places the chart, and Series only becomes an EPPlus series once both
    /// XValues and Values have been set. Nothing reaches disk until Workbook.Close.
    /// </summary>
    public enum XlAxisGroup { xlPrimary = 1, xlSecondary = 2 }
    public enum XlAxisType { xlCategory = 1, xlValue = 2, xlSeriesAxis = 3 }
    public enum XlChartType { xlXYScatterLines = 74 }
    public enum XlHAlign { xlHAlignCenter = -4108, xlHAlignLeft = -4131, xlHAlignRight = -4152 }

    /// <summary>
    /// Gives Application its Application property (a class cannot hold a member named after
    /// itself).
    /// </summary>
    public abstract class ApplicationBase
    {
        public Application Application { get { return (Application)this; } }
    }

    public class Application : ApplicationBase
    {
        private readonly Workbooks _workbooks;

        public Application()
        {
            _workbooks = new Workbooks(this);
        }

        /// <summary>A version of 12 or more makes the export save as .xlsx.</summary>
        public string Version { get { return "16.0"; } }
        /// <summary>
        /// Visible and ScreenUpdating only store the value and have no effect here, unlike Excel,
        /// which shows the window or pauses redrawing.
        /// </summary>
        public bool Visible { get; set; }
        public bool ScreenUpdating { get; set; }
        public Workbooks Workbooks { get { return _workbooks; } }
        /// <summary>Sheets of the active workbook.</summary>
        public Sheets Worksheets { get { return ActiveWorkbook.Worksheets; } }
        /// <summary>The chart whose shape was selected last.</summary>
        public object ActiveChart { get; internal set; }
        internal Workbook ActiveWorkbook { get; set; }

        /// <summary>Drops every workbook still open without saving.</summary>
        public void Quit()
        {
            _workbooks.CloseAll();
        }
    }

    public class Workbooks
    {
        private readonly Application _application;
        private readonly List<Workbook> _workbooks = new List<Workbook>();

        internal Workbooks(Application application)
        {
            _application = application;
        }

        public int Count { get { return _workbooks.Count; } }

        /// <summary>A new workbook with one empty sheet, which becomes the active workbook.</summary>
        public Workbook Add(object Template)
        {
            // Template is ignored, so the workbook always starts with one blank sheet, unlike
            // Excel, which builds the workbook from the template given.
            var workbook = new Workbook(_application, this);
            _workbooks.Add(workbook);
            _application.ActiveWorkbook = workbook;
            return workbook;
        }

        internal void Remove(Workbook workbook)
        {
            _workbooks.Remove(workbook);
        }

        internal void CloseAll()
        {
            foreach (var workbook in _workbooks.ToArray())
                workbook.Close(false, Type.Missing, Type.Missing);
        }
    }

    public class Workbook
    {
        private readonly Workbooks _owner;
        internal readonly ExcelPackage Package = new ExcelPackage();
        internal readonly Application Application;

        internal Workbook(Application application, Workbooks owner)
        {
            Application = application;
            _owner = owner;
            Worksheets = new Sheets(this);
            Worksheets.Add(Type.Missing, Type.Missing, Type.Missing, Type.Missing);
        }

        public Sheets Worksheets { get; private set; }
        public object ActiveSheet { get; internal set; }

        /// <summary>Saves to Filename when SaveChanges is true, then closes the workbook.</summary>
        public void Close(object SaveChanges, object Filename, object RouteWorkbook)
        {
            // The file is written only when SaveChanges is true and Filename is a string. A
            // missing SaveChanges drops the workbook silently, whereas Excel would ask the user.
            if (SaveChanges is bool && (bool)SaveChanges && Filename is string)
                Package.SaveAs(new FileInfo((string)Filename));
            Package.Dispose();
            _owner.Remove(this);
        }
    }

    public class Sheets
    {
        private readonly Workbook _workbook;
        private int _nbCreated;

        internal Sheets(Workbook workbook)
        {
            _workbook = workbook;
        }

        /// <summary>Adds a sheet at the end and makes it the active sheet.</summary>
        public object Add(object Before, object After, object Count, object Type)
        {
            // Before, After, Count and Type are ignored and exactly one sheet is appended at the
            // end, unlike Excel, which by default inserts before the active sheet.
            string name;
            do name = "Sheet" + (++_nbCreated);
            while (_workbook.Package.Workbook.Worksheets[name] != null);
            var sheet = new Worksheet(_workbook, _workbook.Package.Workbook.Worksheets.Add(name));
            _workbook.ActiveSheet = sheet;
            return sheet;
        }
    }

    public class Worksheet
    {
        internal readonly Workbook Workbook;
        internal readonly ExcelWorksheet Sheet;
        internal int SelectedRow = 1;
        internal int SelectedColumn = 1;

        internal Worksheet(Workbook workbook, ExcelWorksheet sheet)
        {
            Workbook = workbook;
            Sheet = sheet;
            Shapes = new Shapes(this);
            Range = new RangeAccessor();
        }

        public string Name
        {
            get { return Sheet.Name; }
            set { Sheet.Name = value; }
        }

        /// <summary>All cells of the sheet, indexed [row, column] from 1.</summary>
        public Range Cells { get { return new Range(this, 1, 1, ExcelPackage.MaxRows, ExcelPackage.MaxColumns); } }

        /// <summary>sheet.Range[cell1, cell2]: the rectangle between two cells.</summary>
        public RangeAccessor Range { get; private set; }

        public Shapes Shapes { get; private set; }

        public void Delete()
        {
            Workbook.Package.Workbook.Worksheets.Delete(Sheet);
        }
    }

    public class RangeAccessor
    {
        public Range this[object Cell1, object Cell2]
        {
            get
            {
                var first = (Range)Cell1;
                var last = Cell2 is Range ? (Range)Cell2 : first;
                return new Range(first.Worksheet,
                    Math.Min(first.FromRow, last.FromRow), Math.Min(first.FromColumn, last.FromColumn),
                    Math.Max(first.ToRow, last.ToRow), Math.Max(first.ToColumn, last.ToColumn));
            }
        }
    }

    public class Range
    {
        internal readonly Worksheet Worksheet;
        internal readonly int FromRow, FromColumn, ToRow, ToColumn;

        internal Range(Worksheet worksheet, int fromRow, int fromColumn, int toRow, int toColumn)
        {
            Worksheet = worksheet;
            FromRow = fromRow;
            FromColumn = fromColumn;
            ToRow = toRow;
            ToColumn = toColumn;
            Address = new AddressAccessor(this);
        }

        private ExcelRange Cells
        {
            get { return Worksheet.Sheet.Cells[FromRow, FromColumn, ToRow, ToColumn]; }
        }

        /// <summary>The cell at [row, column], counted from 1 within this range.</summary>
        public object this[object row, object column]
        {
            get
            {
                int r = FromRow + Convert.ToInt32(row) - 1;
                int c = FromColumn + Convert.ToInt32(column) - 1;
                return new Range(Worksheet, r, c, r, c);
            }
        }

        /// <summary>Takes a two-dimensional array and writes it from the top left cell.</summary>
        public object Value
        {
            // Gives only the top left cell even for a larger range, unlike Excel, which returns a
            // two-dimensional array.
            get { return Worksheet.Sheet.Cells[FromRow, FromColumn].Value; }
            set
            {
                // A single value fills only the top left cell, where Excel fills the whole range.
                // An array is written at full size whatever the range's own size.
                var values = value as Array;
                if (values == null || values.Rank != 2)
                {
                    setCell(FromRow, FromColumn, value);
                    return;
                }
                for (int r = 0; r < values.GetLength(0); r++)
                    for (int c = 0; c < values.GetLength(1); c++)
                        setCell(FromRow + r, FromColumn + c, values.GetValue(r, c));
            }
        }

        /// <summary>Value of the top left cell; numbers come back as double.</summary>
        public dynamic Value2
        {
            get
            {
                object value = Worksheet.Sheet.Cells[FromRow, FromColumn].Value;
                // A DateTime comes back as a DateTime, unlike Excel's Value2, which gives dates as
                // double serial numbers.
                if (value is IConvertible && !(value is string) && !(value is bool) && !(value is DateTime))
                    return Convert.ToDouble(value);
                return value;
            }
            set { setCell(FromRow, FromColumn, (object)value); }
        }

        private void setCell(int row, int column, object value)
        {
            // A null or empty string leaves the cell as it was, unlike Excel, which clears it.
            if (value == null || (value is string && (string)value == ""))
                return;
            var cell = Worksheet.Sheet.Cells[row, column];
            cell.Value = value;
            if (value is DateTime)
                cell.Style.Numberformat.Format = "yyyy-mm-dd hh:mm:ss";
        }

        public object Formula
        {
            get { return Cells.Formula; }
            set { Cells.Formula = value.ToString().TrimStart('='); }
        }

        public Font Font { get { return new Font(this); } }

        public object HorizontalAlignment
        {
            set
            {
                // Codes other than the three listed leave the alignment unchanged.
                switch ((XlHAlign)Convert.ToInt32(value))
                {
                    case XlHAlign.xlHAlignCenter: Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Center; break;
                    case XlHAlign.xlHAlignLeft: Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Left; break;
                    case XlHAlign.xlHAlignRight: Cells.Style.HorizontalAlignment = ExcelHorizontalAlignment.Right; break;
                }
            }
        }

        public Range Columns { get { return this; } }

        public object AutoFit()
        {
            Cells.AutoFitColumns();
            return true;
        }

        /// <summary>Remembers the top left cell: the next chart added is placed there.</summary>
        public object Select()
        {
            Worksheet.SelectedRow = FromRow;
            Worksheet.SelectedColumn = FromColumn;
            return true;
        }

        /// <summary>range.Address[rowAbsolute, columnAbsolute, style, external, relativeTo].</summary>
        public AddressAccessor Address { get; private set; }

        internal string FullAddress
        {
            get { return "'" + Worksheet.Name + "'!" + ExcelCellBase.GetAddress(FromRow, FromColumn, ToRow, ToColumn, true); }
        }

        public class AddressAccessor
        {
            private readonly Range _range;
            internal AddressAccessor(Range range) { _range = range; }

            /// <summary>A1 address; absolute ($A$1) unless RowAbsolute/ColumnAbsolute are false.</summary>
            public string this[object RowAbsolute, object ColumnAbsolute, object ReferenceStyle, object External, object RelativeTo]
            {
                get
                {
                    // ReferenceStyle and RelativeTo are ignored, so the result is always in A1
                    // style.
                    bool absolute = !(RowAbsolute is bool && !(bool)RowAbsolute) && !(ColumnAbsolute is bool && !(bool)ColumnAbsolute);
                    string address = ExcelCellBase.GetAddress(_range.FromRow, _range.FromColumn, _range.ToRow, _range.ToColumn, absolute);
                    return External is bool && (bool)External ? "'" + _range.Worksheet.Name + "'!" + address : address;
                }
            }
        }
    }

    public class Font
    {
        private readonly Range _range;
        internal Font(Range range) { _range = range; }

        public object Bold
        {
            set { _range.Worksheet.Sheet.Cells[_range.FromRow, _range.FromColumn, _range.ToRow, _range.ToColumn].Style.Font.Bold = Convert.ToBoolean(value); }
        }
    }

    public class Shapes
    {
        private readonly Worksheet _worksheet;
        private readonly List<Shape> _shapes = new List<Shape>();

        internal Shapes(Worksheet worksheet) { _worksheet = worksheet; }

        public int Count { get { return _shapes.Count; } }

        /// <summary>Shape number Index, counted from 1.</summary>
        public Shape Item(object Index)
        {
            return _shapes[Convert.ToInt32(Index) - 1];
        }

        /// <summary>
        /// Adds an XY scatter chart with lines at the selected cell, 480 x 288 pixels (5 x 3 in)
        /// unless Width and Height (points) are given.
        /// </summary>
        public Shape AddChart2(object Style, XlChartType XlChartType, object Left, object Top, object Width, object Height, object NewLayout)
        {
            // Style, XlChartType and NewLayout are ignored, and the chart is always an XY scatter
            // with lines.
            var chart = (ExcelScatterChart)_worksheet.Sheet.Drawings.AddChart("Chart " + (_shapes.Count + 1), eChartType.XYScatterLines);
            int width = Width is IConvertible ? (int)(Convert.ToDouble(Width) * 96 / 72) : 480;
            int height = Height is IConvertible ? (int)(Convert.ToDouble(Height) * 96 / 72) : 288;
            chart.SetSize(width, height);
            int top = Top is IConvertible ? (int)(Convert.ToDouble(Top) * 96 / 72) : rowTop(_worksheet.SelectedRow);
            int left = Left is IConvertible ? (int)(Convert.ToDouble(Left) * 96 / 72) : columnLeft(_worksheet.SelectedColumn);
            var shape = new Shape(_worksheet, chart, top, left);
            _shapes.Add(shape);
            return shape;
        }

        /// <summary>Pixel top of a row at the default height of 20 pixels (15 points).</summary>
        private int rowTop(int row)
        {
            double top = 0;
            for (int r = 1; r < row; r++)
                top += (_worksheet.Sheet.Row(r).CustomHeight ? _worksheet.Sheet.Row(r).Height : 15) * 96 / 72;
            return (int)top;
        }

        /// <summary>Pixel left of a column: character widths times 7 pixels plus padding.</summary>
        private int columnLeft(int column)
        {
            double left = 0;
            for (int c = 1; c < column; c++)
                left += _worksheet.Sheet.Column(c).Width * 7 + 5;
            return (int)left;
        }
    }

    public class Shape
    {
        private readonly Worksheet _worksheet;
        private readonly Chart _chart;
        private int _top, _left;

        internal Shape(Worksheet worksheet, ExcelScatterChart chart, int top, int left)
        {
            _worksheet = worksheet;
            _chart = new Chart(chart);
            _top = top;
            _left = left;
            chart.SetPosition(_top, _left);
        }

        /// <summary>Makes the chart the application's active chart.</summary>
        public object Select(object Replace)
        {
            _worksheet.Workbook.Application.ActiveChart = _chart;
            return true;
        }

        /// <summary>Moves the shape by the given points (not past the sheet's left edge).</summary>
        public void IncrementLeft(float Increment)
        {
            _left = Math.Max(0, _left + (int)(Increment * 96 / 72));
            _chart.Drawing.SetPosition(_top, _left);
        }

        public void IncrementTop(float Increment)
        {
            _top = Math.Max(0, _top + (int)(Increment * 96 / 72));
            _chart.Drawing.SetPosition(_top, _left);
        }
    }

    public class Chart
    {
        internal readonly ExcelScatterChart Drawing;
        internal Chart(ExcelScatterChart drawing) { Drawing = drawing; }

        public Axis Axes(object Type, XlAxisGroup AxisGroup)
        {
            // AxisGroup is ignored, and any type other than xlCategory gives the value axis.
            return new Axis((XlAxisType)Convert.ToInt32(Type) == XlAxisType.xlCategory ? Drawing.XAxis : Drawing.YAxis);
        }

        public SeriesCollection SeriesCollection(object Index)
        {
            // Index is ignored. Only NewSeries can be used on the result, unlike Excel, which
            // returns the series at that index.
            return new SeriesCollection(this);
        }

        public SeriesCollection FullSeriesCollection(object Index)
        {
            return new SeriesCollection(this);
        }
    }

    public class Axis
    {
        private readonly ExcelChartAxis _axis;
        internal Axis(ExcelChartAxis axis) { _axis = axis; }

        public double MinimumScale
        {
            // An unset bound reads as 0, unlike Excel, which reports the automatic value.
            get { return _axis.MinValue ?? 0; }
            set { _axis.MinValue = value; }
        }

        public double MaximumScale
        {
            get { return _axis.MaxValue ?? 0; }
            set { _axis.MaxValue = value; }
        }
    }

    public class SeriesCollection
    {
        private readonly Chart _chart;
        internal SeriesCollection(Chart chart) { _chart = chart; }

        public Series NewSeries()
        {
            return new Series(_chart);
        }
    }

    /// <summary>
    /// A chart series. It is added to the chart once both XValues and Values are set, since the
    /// workbook needs both ranges together.
    /// </summary>
    public class Series
    {
        private readonly Chart _chart;
        private string _name;
        private Range _xValues, _values;
        internal ExcelScatterChartSerie Serie;

        internal Series(Chart chart) { _chart = chart; }

        public string Name
        {
            get { return _name; }
            set { _name = value; if (Serie != null) Serie.Header = value; }
        }

        public object XValues
        {
            get { return _xValues; }
            set { _xValues = (Range)value; create(); }
        }

        public object Values
        {
            get { return _values; }
            set { _values = (Range)value; create(); }
        }

        private void create()
        {
            // Once the series exists, later XValues or Values assignments no longer reach the
            // chart.
            if (_xValues == null || _values == null || Serie != null)
                return;
            Serie = (ExcelScatterChartSerie)_chart.Drawing.Series.Add(_values.FullAddress, _xValues.FullAddress);
            if (_name != null)
                Serie.Header = _name;
        }

        public Trendlines Trendlines(object Index)
        {
            return new Trendlines(this);
        }
    }

    public class Trendlines
    {
        private readonly Series _series;
        internal Trendlines(Series series) { _series = series; }

        public Trendline Add(object Type, object Order, object Period, object Forward, object Backward, object Intercept, object DisplayEquation, object DisplayRSquared, object Name)
        {
            eTrendLine type;
            // Only Type is used. Order, Period, Forward, Backward and the other arguments are
            // ignored, and unlisted codes give a linear trendline.
            switch (Convert.ToInt32(Type))
            {
                case 5: type = eTrendLine.Exponential; break;
                case -4133: type = eTrendLine.Logarithmic; break;
                case 6: type = eTrendLine.MovingAvgerage; break;
                case 3: type = eTrendLine.Polynomial; break;
                case 4: type = eTrendLine.Power; break;
                default: type = eTrendLine.Linear; break;
            }
            return new Trendline(_series.Serie.TrendLines.Add(type));
        }
    }

    public class Trendline
    {
        private readonly ExcelChartTrendline _trendline;
        private double _intercept;
        internal Trendline(ExcelChartTrendline trendline) { _trendline = trendline; }

        public double Intercept
        {
            get { return _intercept; }
            set { _intercept = value; _trendline.Intercept = (decimal)value; }
        }

        public bool DisplayEquation
        {
            get { return _trendline.DisplayEquation; }
            set { _trendline.DisplayEquation = value; }
        }

        public bool DisplayRSquared
        {
            get { return _trendline.DisplayRSquaredValue; }
            set { _trendline.DisplayRSquaredValue = value; }
        }
    }
}
