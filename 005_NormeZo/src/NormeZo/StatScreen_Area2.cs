/*
 * Shows the area enclosed by a reading session's path as filled triangles over the path line,
 * computed on a worker thread. Creating the handle, changing zoom or toggling the legend calls
 * BeginWork, which resets the progress and starts Worker_DoWork. If no result is stored yet,
 * Worker_DoWork starts an AreaCalculator and polls until areaCalcCallback stores the area and
 * triangles. It then runs createImage to draw the path and triangles into an 800x800 bitmap. Until
 * IsReady is set, OnPaint shows progress; after that it draws the bitmap, coordinate system and
 * legend. _img, penLine and brushArea are locked because the worker thread and the UI thread both
 * use them.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace NormeZo {
    class StatScreen_Area2 : StatScreen {
        /// <summary>
        /// Defines Display Modes via Flags: Each Flag is a Display Mode
        /// </summary>
        private enum DispMode {
            Legend = 0
        }

        private bool _showLegend;

        /// <summary>
        /// Half-transparent gray, so the path line stays visible under the filled triangles.
        /// </summary>
        private readonly Color ColorArea = Color.FromArgb(127, 127, 127, 127);
        private readonly Color ColorLineGraph = Color.FromArgb(255, 0, 0);

        private object createImageLocker = new object();

        // Image Data
        private Bitmap _img;
        /// <summary>
        /// Raw session values, copied once in the constructor and normalized again on every drawing
        /// run, so zoom changes use the current Zoom.
        /// </summary>
        private PointF[] _pts;
        private List<Triangle> _triangles;
        /// <summary>
        /// Negative means no result yet; the constructor sets -1 and areaCalcCallback stores the
        /// real area.
        /// </summary>
        private double _area;
        private AreaByPath.SurroundedArea _surArea;
        private AreaCalculator _areaCalc;

        private Font _statusFont;

        private Brush brushArea;
        private Pen penLine;

        /// <summary>
        /// True when most path points lie left of the session centre; drawLegend then moves the
        /// legend to the right.
        /// </summary>
        private bool _isLeft;


        public StatScreen_Area2(ReadingSession session) {

            brushArea = new SolidBrush(ColorArea);
            penLine = new Pen(ColorLineGraph);

            _showLegend = true;

            //ContextMenu

            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            // Same menu setup as the other stat screens: one checkable item per DispMode, with the
            // enum stored in Tag.
            foreach (DispMode dispMode in Enum.GetValues(typeof(DispMode))) {

                string modeString = Program.Resource.GetString(
                    "S_StatsDisplay_DispMode_" + dispMode.ToString(),
                    Program.Culture);

                ToolStripMenuItem tsmi = new ToolStripMenuItem(modeString);
                tsmi.Name = tsmi.Text = modeString;

                switch (dispMode) {                    
                    case DispMode.Legend:
                        tsmi.Checked = _showLegend;
                        break;
                    default:
                        throw new Exception("DisplayMode " + dispMode.ToString() + " NotDefined");
                }

                tsmi.Tag = dispMode;

                tsmi.CheckOnClick = true;
                tsmi.CheckedChanged += new EventHandler(tsmi_CheckedChanged);

                ContextMenuStrip.Items.Add(tsmi);

            }

            // CtrlStatScreen Properies
            _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_Area2);
            Mode = StatsDisplayMode.Area;
            // For a single-bit flag value 2^n this yields n.
            Position = (int)Math.Log((uint)Mode, 2);

            Dock = DockStyle.Fill;
            BorderStyle = BorderStyle.FixedSingle;
            DoubleBuffered = true;
            ResizeRedraw = true;


            Session = session;

            // The fixed drawing surface; normalized points are multiplied by its 800-pixel width
            // and height.
            _img = new Bitmap(800, 800);
            _pts = Session.Values.ToArray();

            // Bold font for the progress display that OnPaint shows until the image is ready.
            _statusFont = new Font(Font, FontStyle.Bold);

            // Sonder Status Area
            _area = -1;
            _surArea = new AreaByPath.SurroundedArea();

        }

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

            BeginWork();
        }

        /// <summary>
        /// Locks _img, so it is not disposed while createImage holds it.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing) {
                Session = null;
                lock(_img) {
                _img.Dispose();
                }
                _pts = null;
                _statusFont.Dispose();
                _surArea = null;
            }
            base.Dispose(disposing);            
        }

     

        /// <summary>
        /// Called by the AreaCalculator's worker. It copies that worker's progress into this
        /// control's Worker and passes a cancel request on. When the calculator finishes, it stores
        /// the area and triangles, which ends Worker_DoWork's wait.
        /// </summary>
        private void areaCalcCallback(Worker worker, int amount) {
            Worker.WorkStep = worker.WorkStep;
            Worker.TotalWork = worker.TotalWork;
            if (Worker.CancelPending) {                
                worker.Cancel();
                return;
            } else if (worker.IsFinished) {
                _area = _areaCalc.Area;
                _triangles = _areaCalc.Triangles;
                Session.FreeValues();
            }
            if (HandleCreated) {
                // Repaints only at every tenth step or after a jump of more than 10, so a long run
                // does not repaint on every step.
                if (worker.WorkStep % 10 == 0 || amount > 10) {
                    Invalidate();                
                }
            }
        }

        /// <summary>
        /// Clearing IsReady makes OnPaint show progress instead of a half-drawn image.
        /// </summary>
        private void incWorkStep(int amount) {
            IsReady = false;
            if (Worker.CancelPending) {                
                return;
            }
            Worker.WorkStep += amount;
            if (HandleCreated) {
                if (Worker.WorkStep % 10 == 0 || amount > 10) {
                    Invalidate();                
                }
            }
        }

        /// <summary>
        /// TotalWork starts at 1 for the single step Worker_DoWork counts before anything else.
        /// </summary>
        public void BeginWork() {
            Worker.WorkStep = 0;            
            Worker.TotalWork = 1;
            StartWorkerThread();
        }

        /// <summary>
        /// Runs on the worker thread.
        /// </summary>
        public override void Worker_DoWork() {

            incWorkStep(1);
            // Runs the calculation only when no usable result is stored; later runs, such as a
            // zoom change, reuse the stored triangles and only redraw.
            if (_area < 0 || _triangles == null || _triangles.Count == 0) {
                Worker.TotalWork += _surArea.Worker.TotalWork;
                startCalculateAreaWithOuterPointsEstimated(ref _areaCalc, _pts, areaCalcCallback);
                // Polls every 50 ms until the callback fills both values; a cancel request ends
                // the run before drawing.
                while (_area < 0 || (_triangles == null || _triangles.Count == 0)) {
                    if (Worker.CancelPending) {                        
                        return;
                    }
                    Thread.Sleep(50);
                }
            }
            // Budgets one step per triangle and per point for createImage.
            Worker.TotalWork += _triangles.Count + _pts.Length;
            createImage();
        }
        
        /// <summary>
        /// Fans triangles from the mean of all points to each consecutive pair and sums their
        /// areas; 3 points give 2 triangles, and the last point is not joined back to the first. An
        /// empty array returns 0 with an empty list; a single point gives 0 and no triangles.
        /// </summary>
        public static double calculateAreaWithAllPoints(PointF[] points, out List<Triangle> triangles) {
            triangles = new List<Triangle>();
            double area = 0;
            if (points.Length == 0) 
                return area;
            
            float sumX = 0, sumY = 0;
            foreach (PointF point in points) {
                sumX += point.X;
                sumY += point.Y;
            }
            PointF center = new PointF(sumX / points.Length, sumY / points.Length);

             PointF lastPoint = points[0];            
             for (int i = 1; i < points.Length; i++) {
                Triangle triangle = new Triangle(center, lastPoint, points[i]);
                triangles.Add(triangle);
                area += triangle.Area;
                lastPoint = points[i];                
             }
             return area;
        }
        
        /// <summary>
        /// The calculator is assigned through ref before it starts, so the caller's field already
        /// holds it when the callback reads Area and Triangles.
        /// </summary>
        public static void startCalculateAreaWithOuterPointsEstimated(ref AreaCalculator area, PointF[] points, Worker.CallbackFunc updateCallBack) {
            area = new AreaCalculator(points);
            area.Worker.UpdateCallback = updateCallBack;
            // Returns at once; progress and the result arrive through updateCallBack.
            area.calcAreaAsync();

            return;
        }
   
        private void _timer_Tick(object sender, EventArgs e) {
            BeginWork();
        }

        protected override void OnZoomChanged() {
            BeginWork();
        }

        /// <summary>
        /// Holds the _img lock for the whole run, so OnPaint and Dispose wait until drawing ends or
        /// is cancelled.
        /// </summary>
        private void createImage() {            
            lock (_img) {
            // Draw on Img "Graph-Content"                        
            using (Graphics g = Graphics.FromImage(_img)) g.Clear(Color.Transparent);
            // Counts segment start points left of the session centre; the last point is not
            // counted.
            int left = 0;

            // determine if area is left or right of graph
            MbpDevice.MbpDeviceManager board = Program.MainWnd.BalanceBoard;
            // The centre of the session bounds, normalized the same way as the points, so it can
            // be compared with them.
            PointF center = board.normalizePoint(new PointF(Session.Bounds.Width / 2, Session.Bounds.Height / 2), Zoom, Session.Bounds, Session.SysCal);
            for (int i = 1; i < _pts.Length; i++) {
                if (Worker.CancelPending) {
                    return;
                }
                // draw line segment
                PointF pt1 = Program.MainWnd.BalanceBoard.normalizePoint(_pts[i - 1], Zoom, Session.Bounds, Session.SysCal);
                if (pt1.X < center.X) left++;
                pt1.X *= _img.Width;
                pt1.Y *= _img.Height;

                PointF pt2 = Program.MainWnd.BalanceBoard.normalizePoint(_pts[i], Zoom, Session.Bounds, Session.SysCal);
                pt2.X *= _img.Width;
                pt2.Y *= _img.Height;

                // penLine is also used by drawLegend on the UI thread.
                lock (penLine) {
                    using (Graphics g = Graphics.FromImage(_img)) g.DrawLine(penLine, pt1, pt2);
                }

                incWorkStep(1);
                if (Worker.CancelPending) {                    
                    return;
                }
            }
                      
            // e.g. with 100 points, 51 start points left of centre makes _isLeft true.
            _isLeft = left > _pts.Length / 2;

            // Draw Triangles
            foreach (Triangle triangle in _triangles) {
                if (Worker.CancelPending) {                    
                    return;
                }
                // Converts each triangle vertex the same way as the path points.
                PointF[] pts = new PointF[triangle.Points.Length];
                for (int i = 0; i < triangle.Points.Length; i++) {
                    pts[i] = Program.MainWnd.BalanceBoard.normalizePoint(triangle.Points[i], Zoom, Session.Bounds, Session.SysCal);                    
                    pts[i].X *= _img.Width;
                    pts[i].Y *= _img.Height;
                }

                // Triangles are filled after all lines, so the half-transparent fill lies over the
                // path.
                lock (brushArea) {
                    using (Graphics g = Graphics.FromImage(_img)) g.FillPolygon(brushArea, pts);
                }

                incWorkStep(1);
                if (Worker.CancelPending) {                    
                    return;
                }

            }
            // A cancelled run leaves IsReady false, so OnPaint keeps showing progress.
            if (!Worker.CancelPending) IsReady = true;
            Invalidate();
            }
            return;
        }

        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);

            // When printing, paint blocks while a run is drawing the image, so the printed page is
            // never just a progress display; a cancelled run ends the wait.
            while (IsPrinting && !IsReady && Worker.IsBusy) {
                Thread.Sleep(100);
            }

            // Before the image is complete, only the progress status is drawn.
            if (!IsReady) {
                DrawWorkStatus(e.Graphics, _statusFont, Worker.WorkStep, Worker.TotalWork);
                return;
            }

            // Display-Rectangle for image data (screen or printer)
            Rectangle dispRect;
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

            // Waits for a running createImage to release the bitmap.
            lock (_img) {
                e.Graphics.DrawImage(_img, imgRect);
            }

            drawCoordSystem(e.Graphics, imgRect);

            dispRect = drawLegend(e.Graphics, dispRect);            
        }

        /// <summary>
        /// draws a legend if showLegend is true;
        /// </summary>
        /// <param name="g">Graphics context</param>
        /// <param name="dispRect">Display Rectangle</param>
        /// <returns>displayRectangle which can be taken for the reminder of the chart</returns>
        private Rectangle drawLegend(Graphics g, Rectangle dispRect) {
            // Sizes are derived from the height of "X": a half-height inset, and a sample line one
            // height long.
            if (_showLegend) {
                SizeF textSize = g.MeasureString("X", Font);
                int left = dispRect.Left + (int)textSize.Height / 2;
                int top = dispRect.Top + (int)textSize.Height / 2;
                int lineLength = (int)textSize.Height;
                
                // get max text wdith
                string[] texts = new string[] {
                    Resource.S_StatsDisplay_Area2_Graph,
                    Resource.S_StatsDisplay_Area2_Area,
                    
                };
                float max = 0;
                foreach (string s in texts) {
                    if (g.MeasureString(s, Font).Width > max) {
                        max = g.MeasureString(s, Font).Width;
                    }
                }

                // correct left if area is left of graph
                if (_isLeft) {
                    left = dispRect.Left + dispRect.Width - ((int)max + lineLength + (int)textSize.Height / 2);
                }

                                
                // Row 0 describes the path line and row 1 the area; each row is one text height
                // tall.
                for (int i = 0; i < texts.Length; i++) {                    
                    string text = texts[i];
                    textSize = g.MeasureString(text, Font);

                    // draw background
                    g.FillRectangle(new SolidBrush(Color.FromArgb(127, Color.White)), left, top, lineLength + textSize.Width, textSize.Height);
                    
                    // draw line &  text
                    if (i==0) {
                        lock (penLine) {
                            // The line sample covers 80% of the sample slot, vertically centred on
                            // the row.
                            g.DrawLine(penLine, left, top + textSize.Height / 2, left + lineLength * 0.8f, top + textSize.Height / 2);
                        }
                    }
                    if (i == 1) {
                        lock (brushArea) {
                            // The area sample is a small gray box inset within the slot.
                            g.FillRectangle(brushArea, left + lineLength * 0.25f, top + textSize.Height * 0.1f, lineLength * 0.6f, textSize.Height * 0.6f);
                        }
                    }

                    g.DrawString(text, Font, Brushes.Black, left + lineLength, top);

                    // update top position
                    top += (int)textSize.Height;
                }
            }
            return dispRect;
        }

        /// <summary>
        /// Starts the calculation only once a handle exists, so the worker's Invalidate calls can
        /// reach the window.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e) {
            base.OnHandleCreated(e);
            BeginWork();
        }
    }
}
