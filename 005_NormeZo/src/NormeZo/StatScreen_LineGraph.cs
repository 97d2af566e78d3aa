/*
 * Draws a session's points as a connected line over the coordinate system, with an optional
 * one-row legend. The constructor keeps a copy of the session values in _pts. Each run on the
 * worker thread rebuilds _graphData from that copy for the current zoom, scaled to an 800x800
 * bitmap, and createImage then draws a segment between each pair of consecutive points. The paint
 * thread shows progress until IsReady is set, then stretches the bitmap into the centred
 * coordinate rectangle. _img and PenLine serve as locks because the worker and paint threads both
 * use them.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using NormeZo.Properties;

namespace NormeZo
{
    internal class StatScreen_LineGraph : StatScreen
    {
        /// <summary>
        /// Each value becomes a checkable context-menu item; a new value also needs cases in the
        /// constructor and tsmi_CheckedChanged, which throw otherwise.
        /// </summary>
        enum DispMode
        {
            Legend
        }

        private bool _showLegend;

        private object _graphDataLocker = new object();
        /// <summary>
        /// Points in bitmap pixels for the current zoom; ChangeZoomLevel replaces the array and it
        /// is read under _graphDataLocker.
        /// </summary>
        private PointF[] _graphData;
        // The session's points, kept once the session's values are freed after a drawing.
        private PointF[] _pts;

        private Bitmap _img;

        /// <summary>
        /// Progress counters; BeginWork resets them and incWorkStep advances _workStep.
        /// </summary>
        private int _workStep;
        private int _maxWorkStep;
        private int lineWidth = 1;
        private Pen PenLine;
        Color ColorLine;
        private bool _isLeft;

        public StatScreen_LineGraph(ReadingSession session)
            : base()
        {
            _showLegend = true;

            // Create Context menu
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            foreach (DispMode dm in Enum.GetValues(typeof(DispMode)))
            {
                string itemText = Program.Resource.GetString("S_StatsDisplay_DispMode_" + dm.ToString(), Program.Culture);
                var tsmi = new ToolStripMenuItem(itemText);
                tsmi.Name = tsmi.Text = itemText;
                switch (dm)
                {
                    case DispMode.Legend:
                        tsmi.Checked = _showLegend;
                        break;
                    default:
                        throw new Exception("DisplayMode " + dm.ToString() + " NotDefined");
                }
                tsmi.Tag = dm;
                tsmi.CheckOnClick = true;
                tsmi.CheckedChanged += new EventHandler(tsmi_CheckedChanged);
                ContextMenuStrip.Items.Add(tsmi);
            }

            ColorLine = Color.FromArgb(182, 80, 77);
            PenLine = new Pen(ColorLine, lineWidth);

            Session = session;

            // Both fields start as the same array; ChangeZoomLevel gives _graphData its own array
            // before writing, so _pts is not altered.
            var Values = Session.Values.ToArray();
            lock (_graphDataLocker)
            {
                this._graphData = _pts = Values;
            }

            _img = new Bitmap(800, 800);

            _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_LineGraph);
            Mode = StatsDisplayMode.LineGraph;
            Position = (int)Math.Log((uint)Mode, 2);
            Dock = DockStyle.Fill;
            BorderStyle = BorderStyle.FixedSingle;
            DoubleBuffered = true;
            ResizeRedraw = true;
        }

        /// <summary>
        /// Toggling the legend reruns normalization and drawing, not only a repaint.
        /// </summary>
        void tsmi_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;
            ToolStripMenuItem owner = (ToolStripMenuItem)tsmi.OwnerItem;
            DispMode dispMode = (DispMode)tsmi.Tag;
            switch (dispMode)
            {
                case DispMode.Legend:
                    _showLegend = tsmi.Checked;
                    break;
                default:
                    throw new Exception("DisplayMode " + dispMode.ToString() + " NotDefined");
            }
            BeginWork();
        }

        /// <summary>
        /// The first run starts once the handle exists, so incWorkStep's repaints can reach the
        /// control.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            BeginWork();
        }

        private void BeginWork()
        {
            _workStep = 0;
            // One step per point when normalizing and one per segment when drawing; with n points
            // a finished run reports 2n - 1 of the 2n steps.
            _maxWorkStep = _graphData.Length * 2;
            StartWorkerThread();
        }

        public override void Worker_DoWork()
        {
            ChangeZoomLevel();
        }

        /// <summary>
        /// Holds _graphDataLocker for the whole pass while normalizing each point from _pts,
        /// counting those left of the normalized centre and scaling to image pixels. It returns
        /// early on cancellation and otherwise calls createImage.
        /// </summary>
        private void ChangeZoomLevel()
        {
            lock (_graphDataLocker)
            {
                _graphData = new PointF[_pts.Length];

                int zähler = 0;
                var Center = Program.MainWnd.BalanceBoard.normalizePoint(new PointF(Session.Bounds.Width / 2, Session.Bounds.Height / 2), Zoom, Session.Bounds, Session.SysCal);
                for (int i = 0; i < _graphData.Length; i++)
                {
                    try
                    {
                        _graphData[i] = Program.MainWnd.BalanceBoard.normalizePoint(_pts[i], Zoom, Session.Bounds, Session.SysCal);
                        if (_graphData[i].X < Center.X)
                            zähler++;
                        lock (_img)
                        {
                            // Normalized coordinates are treated as fractions of the image size;
                            // for example, Y 0.5 becomes 400 on the 800-pixel image.
                            _graphData[i].X *= _img.Width;
                            _graphData[i].Y *= _img.Height;
                        }
                    }
                    catch (System.Exception)
                    {
                        // A failed point is retried at the same index after 5 ms; at index 0 the
                        // loop moves on instead.
                        System.Threading.Thread.Sleep(5);
                        if (i > 0)
                            i--;
                    }
                    incWorkStep(1);
                    if (this.Worker.CancelPending)
                        return;
                }   

                // Display on what side of the screen we are (so the key can be displayed an the other side)
                _isLeft = zähler > _pts.Length / 2;
            }

            createImage();
        }

        /// <summary>
        /// Clears IsReady so paints during a run show progress, and repaints only on every tenth
        /// step or on a step above 10.
        /// </summary>
        private void incWorkStep(int amount)
        {
            IsReady = false;
            if (this.Worker.CancelPending)
                return;
            _workStep += amount;
            if (HandleCreated)
                if (_workStep % 10 == 0 || amount > 10)
                    base.Invalidate();
        }

        /// <summary>
        /// The Graphics object is created and used under lock (_img) because OnPaint draws the same
        /// bitmap from the UI thread. PenLine is locked for the same reason, since drawLegend uses
        /// it too.
        /// </summary>
        private void createImage()
        {
            Graphics g;
            lock (_img)
            {
                g = Graphics.FromImage(_img);
            }
            lock (_img) g.Clear(Color.Transparent);

            using (g)
            lock (_graphDataLocker)
            {
                // Each segment joins point i - 1 to point i, so fewer than two points draw
                // nothing.
                for (int i = 1; i < _graphData.Length; i++)
                {
                    lock (_img) lock (PenLine)
                        g.DrawLine(PenLine, _graphData[i - 1].X, _graphData[i - 1].Y, _graphData[i].X, _graphData[i].Y);

                    incWorkStep(1);
                    if (this.Worker.CancelPending)
                        return;
                }
            }
            if (!this.Worker.CancelPending)
            {
                IsReady = true;
                // The session's values are released only after a completed run; a later zoom or
                // legend change recomputes from the copy in _pts.
                Session.FreeValues();
            }
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            // Until IsReady is set, only the progress display is drawn.
            if (!IsReady)
            {
                DrawWorkStatus(e.Graphics, Font, _workStep, _maxWorkStep);
                return;
            }
            Rectangle displayRectangle;
            if (IsPrinting)
                displayRectangle = e.ClipRectangle;
            else
                displayRectangle = DisplayRectangle;

            var coordSystemRect = calcCenterRect(displayRectangle);
            // High-quality smoothing and bicubic interpolation affect the stretched image and the
            // lines drawn after it.
            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.Clear(Color.White);
            drawBG(e.Graphics, coordSystemRect);
            lock (_img)
            {
                e.Graphics.DrawImage(_img, coordSystemRect);
            }
            drawCoordSystem(e.Graphics, coordSystemRect);
            drawLegend(e.Graphics, displayRectangle);
        }

        /// <summary>
        /// Draws a single row: a short sample of the graph's line, 80 % of a row height long,
        /// followed by the legend text on a half-transparent white backing. When most points lie
        /// left of centre, the row moves to the right edge, leaving room for the text, the sample
        /// column and half a row height of margin.
        /// </summary>
        private void drawLegend(Graphics g, Rectangle dispRect)
        {
            if (_showLegend)
            {
                SizeF s = g.MeasureString("X", Font);

                int x = dispRect.Left + (int)s.Height / 2;
                int y = dispRect.Top + (int)s.Height / 2;
                int rectSize = (int)s.Height;

                string[] strs = new string[] { Resource.S_StatsDisplay_LineGraph_Legend };

                float maxWidth = 0;
                foreach (string str in strs)
                    if (g.MeasureString(str, Font).Width > maxWidth)
                        maxWidth = g.MeasureString(str, Font).Width;
                if (_isLeft)
                {
                    x = dispRect.Left + dispRect.Width - (int)(maxWidth + rectSize + (int)s.Height / 2);
                }

                foreach (string str in strs)
                {
                    s = g.MeasureString(str, Font);

                    g.FillRectangle(new SolidBrush(Color.FromArgb(127, Color.White)), x, y, s.Width + rectSize, s.Height);
                    lock (PenLine)
                        g.DrawLine(PenLine, x, y + s.Height / 2f, x + rectSize * 0.8f, y + s.Height / 2f);
                    g.DrawString(str, Font, Brushes.Black, x + rectSize, y);
                    y += (int)s.Height;
                }
            }
        }

        /// <summary>
        /// A zoom change restarts the full run from _pts.
        /// </summary>
        protected override void OnZoomChanged()
        {
            BeginWork();
        }

        /// <summary>
        /// _graphData is cleared under its lock and the image is disposed under its own lock, so
        /// disposal waits for any draw that holds either one.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                lock (_graphDataLocker)
                {
                    _graphData = null;
                }
                if (_img != null)
                    lock (_img)
                        _img.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
