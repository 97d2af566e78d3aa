/*
 * Turns a reading session's recorded points into a fluctuation plot: the points are normalized
 * through the balance board at the current zoom, their mean center and their average and maximum
 * spread around it are computed, and the results are drawn into a square off-screen bitmap as the
 * path, circles, rectangles and a center dot. A zoom change runs the full ChangeZoomLevel pass on
 * the worker, which ends in createImage, while toggling a context-menu item only reruns
 * createImage. Progress is counted in _workStep against _maxWorkStep, and OnPaint shows that
 * status until IsReady, then scales the bitmap into the draw area and adds the legend. Worker and
 * UI thread share the bitmap and lock on it.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using System.Text;
 
namespace NormeZo
{
    internal class StatScreen_FluctuationAnalysis : StatScreen
    {
        #region fields
 
        private readonly Color ColorLineGraph = Color.FromArgb(127, 127, 127);
        private readonly Color ColorLineCenter = Color.FromArgb(255, 0, 0);
        private readonly Color ColorFillCenter = Color.FromArgb(255, 0, 0); 
 
        private readonly Color ColorLineAvgCircle = Color.FromArgb(228, 109, 10);
        private readonly Color ColorLineMaxCircle = Color.FromArgb(128, 100, 162);
 
        private readonly Color ColorLineAvgRect = Color.FromArgb(33, 88, 103);
        private readonly Color ColorLineMaxRect = Color.FromArgb(157, 186, 60);
 
        /// <summary>
        /// Each value becomes one checkable context-menu item whose text is looked up under
        /// "S_StatsDisplay_DispMode_" plus the value's name.
        /// </summary>
        private enum DispMode { Circle, Rectangle, ShowLineGraph, Legend };
 
        /// <summary>
        /// Square bitmap whose side is the larger primary-screen dimension, e.g. 1920x1080 gives
        /// 1920x1920, so one drawing pass serves any control size and OnPaint scales it down.
        /// </summary>
        private Bitmap _img;
        /// <summary>
        /// Holds the raw session values at first; ChangeZoomLevel overwrites each entry with its
        /// normalized position, which drawing multiplies by the bitmap size.
        /// </summary>
        private PointF[] _pts;
        private PointF _center;
 
        /// <summary>
        /// Per-axis spread in normalized units: the max fields hold the largest absolute X or Y
        /// offset from _center, the avg fields the mean offset.
        /// </summary>
        private float _maxX;
        private float _maxY;
        private float _avgX;
        private float _avgY;
 
        /// <summary>
        /// Radial distances from _center, in the same normalized units, used as the circle radii.
        /// </summary>
        private double _maxDist;
        private double _avgDist;
 
        private bool _showRectangles = false;
        private bool _showCircles = false;
        private bool _showLineGraph = false;
        private bool _showLegend = false;
 
        /// <summary>
        /// Pixel width in the bitmap for the max shapes; the average shapes use two pixels more.
        /// </summary>
        private const int lineWidth = 8;
        /// <summary>
        /// Half of the 30-pixel center dot, used to move its bounding box up and left so the dot
        /// centers on _center.
        /// </summary>
        private const float RadiusCenter = 15;
 
        /// <summary>
        /// Progress counters read by OnPaint; _maxWorkStep has to match the total of all
        /// incWorkStep amounts in a pass.
        /// </summary>
        private int _workStep;
        private int _maxWorkStep;
 
        /// <summary>
        /// True when more than half the points lie left of the board center; drawLegend then moves
        /// the legend to the right edge.
        /// </summary>
        private bool _isLeft;
 
        #endregion
 
        #region con-/destructors
 
        public StatScreen_FluctuationAnalysis(ReadingSession session)
        {
            _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_FluctuationAnalysis);
 
            Mode = StatsDisplayMode.FluctuationAnalysis;
            // Bit index of the mode's flag value: a mode value of 4 gives Math.Log(4)/Math.Log(2)
            // = 2.
            Position = (int)(Math.Log((uint)Mode) / Math.Log(2));
 
            Dock = DockStyle.Fill;
            BorderStyle = BorderStyle.FixedSingle;
            DoubleBuffered = true;
            ResizeRedraw = true;
 
            Session = session;
            if (Screen.PrimaryScreen.Bounds.Width >= Screen.PrimaryScreen.Bounds.Height)
                _img = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Width);
            else
                _img = new Bitmap(Screen.PrimaryScreen.Bounds.Height, Screen.PrimaryScreen.Bounds.Height);
            // Early copy so BeginZoom can size _maxWorkStep from the point count before the first
            // zoom pass runs.
            _pts = Session.Values.ToArray();
 
            // All four layers start visible, so the menu items created below start checked.
            _showLineGraph = true;
            _showRectangles = true;
            _showCircles = true;
            _showLegend = true;
 
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            foreach (DispMode m in Enum.GetValues(typeof(DispMode)))
            {
                String dispName = Program.Resource.GetString("S_StatsDisplay_DispMode_" + m.ToString(), Program.Culture);
                ToolStripMenuItem tsmi = new ToolStripMenuItem(dispName);
                tsmi.Name = tsmi.Text = dispName;
 
                switch (m)
                {
                    case DispMode.Circle: tsmi.Checked = this._showCircles; break;
                    case DispMode.Rectangle: tsmi.Checked = this._showRectangles; break;
                    case DispMode.ShowLineGraph: tsmi.Checked = this._showLineGraph; break;
                    case DispMode.Legend: tsmi.Checked = this._showLegend; break;
                    // Reached only if DispMode gains a value without a case here.
                    default: throw new Exception("DisplayMode " + m.ToString() + " NotDefined");
                }
 
                // The tag carries the mode so tsmi_CheckedChanged knows which flag to flip.
                tsmi.Tag = m;
                tsmi.CheckOnClick = true;
                // The handler is attached after Checked is set, so the initial state does not
                // start a redraw.
                tsmi.CheckedChanged += new EventHandler(tsmi_CheckedChanged);
                ContextMenuStrip.Items.Add(tsmi);
            }
        }
 
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Same lock object as createImage and OnPaint, so disposal never interleaves with
                // a draw call on the bitmap.
                lock (this._img)
                {
                    if(this._img != null)
                        this._img.Dispose();
                }
                this._pts = null;
            }
 
            base.Dispose(disposing);
        }
 
        #endregion
 
        #region Methods
 
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The first pass starts only once a handle exists, since incWorkStep can only
            // invalidate after that.
            BeginZoom();
        }
 
        /// <summary>
        /// Clears IsReady so OnPaint shows progress, skips counting once cancellation is pending,
        /// and repaints on every tenth step or after a jump above 10; adding 4 repaints only if the
        /// sum lands on a multiple of 10.
        /// </summary>
        private void incWorkStep(int amount)
        {
            IsReady = false;
 
            if (Worker.CancelPending)
                return;
 
            _workStep += amount;
            if (this.HandleCreated == true && (_workStep % 10 == 0 || amount > 10))
                Invalidate();
        }
 
        private void ChangeZoomLevel()
        {
            // Re-read the raw values, because the previous pass replaced _pts with normalized
            // ones.
            _pts = Session.Values.ToArray();
 
            int leftCount = 0;
 
            MbpDevice.MbpDeviceManager mbp = Program.MainWnd.BalanceBoard;
            // The board center is normalized with the same zoom, bounds and calibration as the
            // points, so the left/right test compares like with like.
            PointF ptCenter = mbp.normalizePoint(new PointF(Session.Bounds.Width/2, Session.Bounds.Height/2), Zoom, Session.Bounds, Session.SysCal);
            for (int i = 0; i < _pts.Length; i++)
            {
                PointF draw = Program.MainWnd.BalanceBoard.normalizePoint(_pts[i], Zoom, Session.Bounds, Session.SysCal);
                if (draw.X < ptCenter.X)
                    leftCount++;
                _pts[i] = draw;
                incWorkStep(1);
                if (Worker.CancelPending)
                    return;
            }
            // Count / 2 is integer division: with 7 values, 4 points on the left already set
            // _isLeft.
            _isLeft = leftCount > Session.Values.Count / 2;
 
            float avgX = 0, avgY = 0;
            foreach (PointF p in _pts)
            {
                avgX += p.X;
                avgY += p.Y;
                incWorkStep(1);
                if (Worker.CancelPending)
                    return;
            }
            // Mean center of the normalized points; with no points this is 0/0 and gives NaN, but
            // createImage draws nothing then.
            _center = new PointF(avgX / _pts.Length, avgY / _pts.Length);
 
            // Second pass, because every distance needs the finished _center.
            _maxDist = _maxX = _maxY = 0;
            double avgDist = 0; avgX = avgY = 0;
            foreach (PointF p in _pts)
            {
                double distance = new PH_Vector2(p.X - _center.X, p.Y - _center.Y).Length;
                float disX = Math.Abs(p.X - _center.X);
                float disY = Math.Abs(p.Y - _center.Y);
 
                avgDist += distance;
                avgX += disX; avgY += disY;
                if (distance > _maxDist) _maxDist = distance;
                if (disX > _maxX) _maxX = disX;
                if (disY > _maxY) _maxY = disY;
 
                incWorkStep(1);
                if (Worker.CancelPending)
                    return;
            }
 
            // Two points at distances 0.1 and 0.3 give _avgDist 0.2 and _maxDist 0.3.
            _avgDist = avgDist / _pts.Length;
            _avgX = avgX / _pts.Length;
            _avgY = avgY / _pts.Length;
 
            // Drawing runs in the same worker pass, which is why BeginZoom adds the image steps to
            // its total.
            createImage();
        }
 
        private void BeginZoom()
        {
            _workStep = 0;
            // One step per point for each of the three ChangeZoomLevel loops, plus the createImage
            // steps: 100 points with all layers on gives 300 + 100 + 4 + 4 + 3 = 411.
            _maxWorkStep = (3 * _pts.Length) +
                            (_showLineGraph ? _pts.Length : 0) +
                            (_showCircles ? 4 : 0) +
                            (_showRectangles ? 4 : 0) +
                            3;
 
            Worker.WorkerMethod = new Worker.WorkFunc(this.ChangeZoomLevel);
            StartWorkerThread();
        }
 
        /// <summary>
        /// Redraw only: reuses the normalized _pts and the statistics, so the three point loops are
        /// left out of the total.
        /// </summary>
        private void BeginCreateImage()
        {
            _workStep = 0;
            _maxWorkStep = (_showLineGraph ? _pts.Length : 0) +
                            (_showCircles ? 4 : 0) +
                            (_showRectangles ? 4 : 0) +
                            3;
 
            Worker.WorkerMethod = new Worker.WorkFunc(this.createImage);
            StartWorkerThread();
        }
 
        private void tsmi_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem item = (ToolStripMenuItem)sender;
            ToolStripMenuItem owner = (ToolStripMenuItem)item.OwnerItem;
            DispMode m = (DispMode)item.Tag;
 
            switch (m)
            {
                case DispMode.Circle: this._showCircles = (item.Checked); break;
                case DispMode.Rectangle: this._showRectangles = (item.Checked); break;
                case DispMode.Legend: this._showLegend = (item.Checked); break;
                case DispMode.ShowLineGraph: this._showLineGraph = (item.Checked); break;
                default: throw new Exception("DisplayMode " + m.ToString() + " NotDefined");
            }
 
            // A layer toggle only changes what is drawn, so no recomputation is needed.
            BeginCreateImage();
        }
 
        public override void Worker_DoWork()
        {
            ChangeZoomLevel();
        }
 
        protected override void OnZoomChanged()
        {
            BeginZoom();
        }
 
        private void createImage()
        {
            Graphics g;
            // Graphics.FromImage and every drawing call on g take the lock.
            lock (this._img) g = Graphics.FromImage(_img);
            // Transparent clear so the bitmap overlays what drawBG paints beneath it in OnPaint.
            lock (this._img) g.Clear(Color.Transparent);
 
            // The using block also disposes g when a cancellation check returns early.
            using (g)
            if (_pts.Length > 0)
            {
                if (_showLineGraph)
                {
                    for (int i = 1; i < _pts.Length; i++)
                    {
                        // Normalized coordinates times bitmap size give pixels; each segment joins
                        // a point to the one before it.
                        lock (this._img) g.DrawLine(new Pen(ColorLineGraph, 2), _pts[i - 1].X * _img.Width, _pts[i - 1].Y * _img.Height, _pts[i].X * _img.Width, _pts[i].Y * _img.Height);
                        incWorkStep(1);
                        if(Worker.CancelPending)
                            return;
                    }
                }
                if (this._showCircles == true)
                {
                    Rectangle rectMax;
                    // Bounding box of the max circle: center minus radius, width twice the radius,
                    // each axis scaled by its own bitmap side. Center (0.5, 0.5), radius 0.1 on a
                    // 1920-pixel bitmap gives a box at (768, 768) of size 384.
                    lock (this._img) rectMax = new Rectangle((int)((_center.X - _maxDist) * _img.Width), (int)((_center.Y - _maxDist) * _img.Height), (int)(_maxDist * 2 * _img.Width), (int)(_maxDist * 2 * _img.Height));
                    lock (this._img) g.DrawEllipse(new Pen(ColorLineMaxCircle, lineWidth), rectMax);
                    Rectangle rectAvg;
                    lock (this._img) rectAvg = new Rectangle((int)((_center.X - _avgDist) * _img.Width), (int)((_center.Y - _avgDist) * _img.Height), (int)(_avgDist * 2 * _img.Width), (int)(_avgDist * 2 * _img.Height));
                    lock (this._img) g.DrawEllipse(new Pen(ColorLineAvgCircle, lineWidth+2), rectAvg);
                    incWorkStep(4);
                    if (Worker.CancelPending)
                        return;
                }
                if (this._showRectangles == true)
                {
                    Rectangle rectMax;
                    // Uses the per-axis extents, so this box can be wider than tall, unlike the
                    // circles.
                    lock (this._img) rectMax = new Rectangle((int)((_center.X - _maxX) * _img.Width), (int)((_center.Y - _maxY) * _img.Height), (int)(_maxX * 2 * _img.Width), (int)(_maxY * 2 * _img.Height));
                    lock (this._img) g.DrawRectangle(new Pen(ColorLineMaxRect, lineWidth), rectMax);
                    Rectangle rectAvg;
                    lock (this._img) rectAvg = new Rectangle((int)((_center.X - _avgX) * _img.Width), (int)((_center.Y - _avgY) * _img.Height), (int)(_avgX * 2 * _img.Width), (int)(_avgY * 2 * _img.Height));
                    lock (this._img) g.DrawRectangle(new Pen(ColorLineAvgRect, lineWidth+2), rectAvg);
                    incWorkStep(4);
                    if (Worker.CancelPending)
                        return;
                }
                Rectangle rect;
                // Fixed 30-pixel box offset by RadiusCenter on both axes, so the dot is centered
                // on _center.
                lock (this._img) rect = new Rectangle((int)(_center.X * _img.Width - (RadiusCenter)), (int)(_center.Y * _img.Height - RadiusCenter), (int)30, (int)30);
                lock (this._img) g.FillEllipse(new SolidBrush(ColorFillCenter), rect);
                lock (this._img) g.DrawEllipse(new Pen(ColorLineCenter, 2), rect);
                incWorkStep(3);
                if (Worker.CancelPending)
                    return;
            }
 
            // A cancelled pass leaves IsReady false so the progress view stays; the repaint runs
            // either way.
            if (Worker.CancelPending == false)
                IsReady = true;
            Invalidate();
        }
 
        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
 
            Rectangle dispRect;
            // When printing, the clip rectangle is the target area rather than the control's own
            // display rectangle.
            if (IsPrinting == true)
                dispRect = e.ClipRectangle;
            else
                dispRect = this.DisplayRectangle;
            
            Rectangle drawArea = calcCenterRect(dispRect);
 
            // Until a pass completes, only the work status is drawn.
            if (IsReady == false)
            {
                DrawWorkStatus(e.Graphics, this.Font, _workStep, _maxWorkStep);
                return;
            }
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.Clear(Color.White);
 
            drawBG(e.Graphics, drawArea);
            // Locked because the worker thread may be drawing into the bitmap at this moment.
            lock (this._img) e.Graphics.DrawImage(this._img, drawArea);
            drawCoordSystem(e.Graphics, drawArea);
            dispRect = drawLegend(e.Graphics, dispRect);
        }
 
        private Rectangle drawLegend(Graphics g, Rectangle dispRect)
        {
            if (_showLegend == true)
            {
                SizeF tmp = g.MeasureString("X", Font);
                // The border padding, line stub and margins all derive from the font's line
                // height.
                int boardSize = (int)tmp.Height / 4; // board around legend
 
                int x = dispRect.Left + (int)tmp.Height / 2;
                int y = dispRect.Top + (int)tmp.Height / 2;
                int lineLength = (int)tmp.Height; // line before legend
 
                string[] strList = { Resource.S_StatsDisplay_FA_Graph,
                                     Resource.S_StatsDisplay_FA_AvgCircle, Resource.S_StatsDisplay_FA_AvgRect,
                                     Resource.S_StatsDisplay_FA_MaxCircle, Resource.S_StatsDisplay_FA_MaxRect,
                                     Resource.S_StatsDisplay_FA_Center };
                Color[] colorList = { ColorLineGraph,
                                      ColorLineAvgCircle, ColorLineAvgRect,
                                      ColorLineMaxCircle, ColorLineMaxRect,
                                      ColorLineCenter };
 
                float maxWidth = 0;
                foreach (String s in strList)
                    if (g.MeasureString(s, Font).Width > maxWidth)
                        maxWidth = g.MeasureString(s, Font).Width;
 
                // Aligns the legend's right edge with the area's right side when most points lie
                // on the left.
                if (_isLeft)
                    x = dispRect.Left + dispRect.Width - (int)(maxWidth + lineLength + boardSize);
                for (int i = 0; i < strList.Length; i++)
                {
                    string s = strList[i];
                    tmp = g.MeasureString(s, Font);
                    // Half-transparent white backing so entries stay readable over the plot.
                    g.FillRectangle(new SolidBrush(Color.FromArgb(127, Color.White)), x, y, tmp.Width + lineLength, tmp.Height);
                    // Every entry except the last gets a colored line stub; the last, the center,
                    // gets a small dot as on the plot.
                    if (i < strList.Length-1)
                        g.DrawLine(new Pen(colorList[i], 2), x, y + tmp.Height / 2, x + (lineLength * 0.8F), y + tmp.Height / 2);
                    else
                    {
                        int cSize = (int)(tmp.Height / 3);
                        g.FillEllipse(new SolidBrush(ColorLineCenter), x + ((lineLength - cSize) / 2), y + ((tmp.Height - cSize) / 2), cSize, cSize);
                    }
                    g.DrawString(s, Font, Brushes.Black, x + lineLength, y);
                    y += (int)tmp.Height;
                }
            }
            return dispRect;
        }
        #endregion
    }
}
