/*
 * Computes and shows a coverage area and a path length for a reading session's points. The
 * constructor builds the context menu, then normalizes the session values and scales them into a
 * 500x500 bitmap's pixel space. It then builds a circle mask and an empty coverage map, and runs
 * createImage once. createImage stamps a 30-pixel circle around every point, shading and counting
 * each newly covered pixel, and sums the distances between consecutive points. OnPaint draws that
 * bitmap with the two totals.
 */
using System.Drawing;
using System.Windows.Forms;
using System;

namespace NormeZo {
    class StatScreen_Area : StatScreen {
        /// <summary>
        /// Defines Display Modes via Flags: Each Flag is a Display Mode
        /// </summary>
        private enum DispMode {
            Legend = 0
        }

        /// <summary>
        /// Mirrors the Legend menu item's checked state.
        /// </summary>
        private bool _showLegend;

        /// <summary>
        /// Diameter in pixels of the circle stamped around every point; createImage's 15-pixel
        /// margins are half of it, so each circle is centred on its point.
        /// </summary>
        private const int CircleDiam = 30;

        /// <summary>
        /// Held by both the constructor and createImage while they touch _graphData.
        /// </summary>
        private object _graphDataLocker = new object();

        /// <summary>
        /// Session points in bitmap pixel coordinates, in session order.
        /// </summary>
        private PointF[] _graphData;

        // Image Data
        private Bitmap _bmp;

        /// <summary>
        /// One flag per bitmap pixel, indexed [x, y], set once that pixel lies inside some point's
        /// circle.
        /// </summary>
        private bool[,] _areaMap;

        /// <summary>
        /// One entry per circle row: X is the first filled column and Y the column where the fill
        /// ends; rows without fill keep (-1, -1).
        /// </summary>
        private Point[] _circleBounds;

        /// <summary>
        /// Count of distinct covered pixels, so overlapping circles are counted once.
        /// </summary>
        private int area;

        /// <summary>
        /// Summed straight-line distance between consecutive points, in bitmap pixels.
        /// </summary>
        private double way;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="session"></param>
        public StatScreen_Area(ReadingSession session) {

            _showLegend = true;

            //ContextMenu

            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            // Adds one checkable item per DispMode, labelled from the resource key
            // "S_StatsDisplay_DispMode_" plus the mode name.
            foreach (DispMode dispMode in Enum.GetValues(typeof(DispMode))) {

                string modeString = Program.Resource.GetString(
                    "S_StatsDisplay_DispMode_" + dispMode.ToString(),
                    Program.Culture);

                ToolStripMenuItem tsmi = new ToolStripMenuItem(modeString);
                tsmi.Name = tsmi.Text = modeString;

                // A DispMode member added without a case here throws while the control is being
                // built.
                switch (dispMode) {                    
                    case DispMode.Legend:
                        tsmi.Checked = _showLegend;
                        break;
                    default:
                        throw new Exception("DisplayMode " + dispMode.ToString() + " NotDefined");
                }

                // The handler reads the mode back from Tag, since the visible text is localized.
                tsmi.Tag = dispMode;

                tsmi.CheckOnClick = true;
                tsmi.CheckedChanged += new EventHandler(tsmi_CheckedChanged);

                ContextMenuStrip.Items.Add(tsmi);

            }
            
            Session = session;
            //normalize points to bitmap size: multiply normalized values 
            PointF[] values = Session.Values.ToArray();
            for (int i = 0; i < values.Length; i++) {
                // Normalized with the current Zoom and session calibration; each value is later
                // multiplied by the bitmap size, so 0.5 becomes pixel 250.
                values[i] = Program.MainWnd.BalanceBoard.normalizePoint(values[i], Zoom, Session.Bounds, Session.SysCal);
            }
            

            // CtrlStatScreen Properies
            _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_Area);
            Mode = StatsDisplayMode.Area;
            // For a single-bit flag value 2^n this yields n, e.g. 8 gives 3.
            Position = (int)Math.Log((uint)Mode, 2);

            Dock = DockStyle.Fill;
            BorderStyle = BorderStyle.FixedSingle;
            DoubleBuffered = true;
            ResizeRedraw = true;


            // init img data            
            _bmp = new Bitmap(500, 500);
            // The circle mask and the map must exist before createImage, which reads both.
            _circleBounds = createCircleBounds(CircleDiam);
            _areaMap = createAreaMap(_bmp.Size);


            area = 0;
            way = 0; 
            // calc circle points            
            lock (_graphDataLocker) {
                // Scales every normalized point into the 500x500 bitmap.
                _graphData = new PointF[values.Length];
                for (int i = 0; i < _graphData.Length; i++) {
                    _graphData[i].X = values[i].X * _bmp.Width;
                    _graphData[i].Y = values[i].Y * _bmp.Height;
                }
            }
            // Area and way are filled in once here; nothing in this class computes them again.
            createImage();

        }

        /// <summary>
        /// Stores the toggled Legend state, then starts the worker thread.
        /// </summary>
        private void tsmi_CheckedChanged(object sender, EventArgs e) {

            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            ToolStripMenuItem owner = (ToolStripMenuItem)tsmi.OwnerItem;

            DispMode dispMode = (DispMode)tsmi.Tag;
            switch (dispMode) {
                case DispMode.Legend:
                    _showLegend = tsmi.Checked;
                    break;
                default:
                    throw new Exception("DisplayMode " + dispMode.ToString() + " NotDefined");
            }

            StartWorkerThread();
        }

        protected override void OnZoomChanged() {
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            // Display-Rectangle for image data (screen or printer)
            Rectangle dispRect;
            // On a printer the clip rectangle is the page area to fill.
            if (IsPrinting) {
                dispRect = e.ClipRectangle;
            } else {
                dispRect = DisplayRectangle;
            }

            Rectangle imgRect = calcCenterRect(dispRect);
            // draw background            
            e.Graphics.Clear(Color.White);
            // draw chart
            drawBG(e.Graphics, imgRect);

            // The bitmap is stretched into imgRect, between the background and the coordinate
            // system.
            e.Graphics.DrawImage(_bmp, imgRect);

            drawCoordSystem(e.Graphics, imgRect);

            // The second line sits one font height below the first.
            e.Graphics.DrawString(string.Format("Fläche: {0}", area), Font, Brushes.Black, new PointF(imgRect.Left, imgRect.Top));
            e.Graphics.DrawString(string.Format("Weg: {0}", way), Font, Brushes.Black, new PointF(imgRect.Left, imgRect.Top + Font.GetHeight(e.Graphics)));

        }

        /// <summary>
        /// Shared with the constructor's setup: _graphData, _areaMap and _circleBounds must already
        /// be built. Accumulates into area and way without resetting them.
        /// </summary>
        private void createImage() {
            const int xMargin = 15;
            const int yMargin = 15;
            
            PointF prevPoint = new PointF(float.NaN, float.NaN);
            lock (_graphDataLocker) {
                foreach (PointF p in _graphData) {
                    // Shifting by half the diameter puts the circle's top-left corner so that its
                    // centre falls on p.
                    Point topLeft = new Point((int)p.X - xMargin, (int)p.Y - yMargin);

                    int y = topLeft.Y - 1;
                    // Walks the circle rows top to bottom; y advances one pixel per row.
                    foreach (Point circleXBounds in _circleBounds) {
                        y += 1;
                        // Rows above or below the map are skipped, but y still advances for them.
                        if (y < 0 || y >= _areaMap.GetLength(1)) continue;
                        for (int x = Math.Max(topLeft.X + circleXBounds.X, 0); x < Math.Min(topLeft.X + circleXBounds.Y, _areaMap.GetLength(0) - 1); x++) {
                            // Only uncovered pixels are counted and painted, so area grows once
                            // per pixel, however many circles cover it.
                            if (_areaMap[x, y] == false) {
                                _areaMap[x, y] = true;
                                area += 1;
                                _bmp.SetPixel(x, y, Color.Gray);
                            }
                        }
                    }

                    // The first point has no predecessor, so NaN marks "no previous point yet".
                    if (!float.IsNaN(prevPoint.X) && !float.IsNaN(prevPoint.Y)) {
                        PointF delta = new PointF(p.X - prevPoint.X, p.Y - prevPoint.Y);
                        way += Math.Sqrt(delta.X * delta.X + delta.Y * delta.Y);
                    }

                    prevPoint = p;
                }
            }
        }

        /// <summary>
        /// Builds a Width x Height map with every pixel marked uncovered.
        /// </summary>
        private bool[,] createAreaMap(Size size) {
            // createEmptyAreaMap
            bool[,] areaMap = new bool[size.Width, size.Height];
            for (int x = 0; x < size.Width; x++) {
                for (int y = 0; y < size.Height; y++) {
                    areaMap[x, y] = false;
                }
            }
            return areaMap;
        }

        /// <summary>
        /// Draws a filled ellipse on a white square bitmap and reads back each row's horizontal
        /// fill span.
        /// </summary>
        private Point[] createCircleBounds(int diameter) {

            Point[] circleBounds = new Point[diameter];
            // createCircle with left and right bounds
            Bitmap cir = null;
            cir = new Bitmap(diameter, diameter);
            // White background first, so unfilled pixels compare equal to White below.
            Graphics.FromImage(cir).Clear(Color.White);

            for (int i = 0; i < diameter; i++)
                circleBounds[i] = new Point(-1);

            // The ellipse is drawn after the -1 markers are set; rows it never touches keep (-1,
            // -1).
            Graphics.FromImage(cir).FillEllipse(Brushes.Black, 0, 0, diameter, diameter);
            for (int y = 0; y < diameter; y++) {
                for (int x = 0; x < diameter; x++) {
                    Color current = cir.GetPixel(x, y);
                    // Per row: the first black pixel sets the start; the first white pixel after
                    // it sets the end; a row still black at the last column ends there. Pixels
                    // matching neither colour exactly are skipped.
                    if (current.ToArgb() == Color.Black.ToArgb() && circleBounds[y].X == -1) {
                        circleBounds[y].X = x;
                    } else if (current.ToArgb() == Color.White.ToArgb() && circleBounds[y].X != -1 && circleBounds[y].Y == -1) {
                        circleBounds[y].Y = x;
                    } else if (x == diameter - 1 && circleBounds[y].X != -1 && circleBounds[y].Y == -1) {
                        circleBounds[y].Y = x;
                    }
                }
            }
            return circleBounds;
        }

        public override void Worker_DoWork() {
        }
    }
}
