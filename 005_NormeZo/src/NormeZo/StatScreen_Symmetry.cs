/*
 * Plots a session's samples as two time series, the left-right and the front-back deviation from
 * the plate centre, with optional dashed lines at their mean balance point. The constructor copies
 * the samples into centred arrays, sums them for the balance point and picks the automatic zoom,
 * and the context menu toggles which parts are drawn. Each toggle, zoom change or handle creation
 * calls BeginWork, which resets the progress counter and calls StartWorkerThread; Worker_DoWork
 * then runs createImage, which draws the curves into a fixed 1200×800 bitmap and reports progress
 * through incWorkStep. OnPaint shows that progress until IsReady, then stretches the bitmap into
 * the plot area and draws the grid, the scale labels, the legend and the captions over it. The
 * worker thread and the UI thread share the bitmap and lock it wherever either one uses it.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Drawing.Text;
using System.Windows.Forms;
using NormeZo.Properties;

namespace NormeZo
{
    internal class StatScreen_Symmetry : StatScreen
    {
        /// <summary>
        /// Each value becomes one checkable context-menu item, in declaration order. Its caption
        /// comes from the resource key "S_StatsDisplay_DispMode_" plus the value name. Both switch
        /// statements throw for any value they don't handle, so a new value needs a case in each.
        /// </summary>
        enum DispMode { LeftRight, FrontBack, BalancePoint, Legend };

        /// <summary>
        /// Stroke width in pixels for the curves, the dashed balance pens, the legend's left-right
        /// sample and the zero line.
        /// </summary>
        int lineWidth = 2;

        bool _showLeftRight;
        bool _showFrontBack;
        bool _showBalancePoint;
        /// <summary>
        /// When true at construction, the running-mean arrays are filled, and createImage then
        /// draws one extra outline per series.
        /// </summary>
        bool _showMean;
        bool _showLegend;

        Color ColorLeftRightLine;
        Color ColorFrontBackLine;
        Color ColorLeftRightCenter;
        Color ColorFrontBackCenter;

        /// <summary>
        /// Mean of the centred samples, in sample units before zoom: X is left-right and Y is
        /// front-back, with Y already sign-flipped.
        /// </summary>
        PointF _center;
        /// <summary>
        /// Deviation of each sample from the plate centre, in sample order. createImage spreads
        /// that order evenly across the bitmap width.
        /// </summary>
        float[] _xGraphData;
        float[] _yGraphData;
        float[] _xMeanGraphData;
        float[] _yMeanGraphData;
        /// <summary>
        /// Fixed-size drawing target. OnPaint stretches it into the plot rectangle, so how finely
        /// the curves are drawn does not depend on the control's size.
        /// </summary>
        Bitmap _img;

        /// <summary>
        /// Progress counter and its total, both passed to DrawWorkStatus while IsReady is false.
        /// </summary>
        int _workstep;
        int _maxworkstep;

        /// <summary>
        /// Dashed balance-line pens. Both the worker (createImage) and OnPaint (legend) draw with
        /// them, hence the locks around their use.
        /// </summary>
        Pen penLRC;
        Pen penFBC;
        Brush brLRC;
        Brush brFBC;

        public StatScreen_Symmetry(ReadingSession session)
        {
            ColorLeftRightLine = Color.FromArgb(79, 129, 189);
            ColorFrontBackLine = Color.FromArgb(155, 187, 89);
            ColorLeftRightCenter = Color.FromArgb(37, 64, 97);
            ColorFrontBackCenter = Color.FromArgb(79, 98, 40);

            this.Session = session;
            // Copied once here. Every redraw reads only the arrays built from this copy, so
            // redraws still work after Session.FreeValues.
            PointF[] values = Session.Values.ToArray();
            _img = new Bitmap(1200, 800);

            // initialize balance marker
            float[] dashValues = { 5, 3 };
            penFBC = new Pen(ColorFrontBackCenter, lineWidth);
            penFBC.DashPattern = dashValues;

            float[] dashValues2 = { 2, 3, 3 };
            penLRC = new Pen(ColorLeftRightCenter, lineWidth);
            penLRC.DashPattern = dashValues2;

            // initialize fills
            brLRC = new SolidBrush(ColorLeftRightCenter);
            brFBC = new SolidBrush(ColorFrontBackCenter);

            // initialize graph data
            if (values.Length > 0)
            {
                _xGraphData = new float[values.Length];
                _yGraphData = new float[values.Length];
                _xMeanGraphData = new float[values.Length];
                _yMeanGraphData = new float[values.Length];
            }
            else
            {
                // With no samples every array is empty, so the loop below and the drawing loop in
                // createImage do nothing, and BeginWork budgets only the 30 fixed steps.
                _xGraphData = new float[0];
                _yGraphData = new float[0];
                _xMeanGraphData = new float[0];
                _yMeanGraphData = new float[0];
            }

            // initialize display flags
            _showLeftRight = true;
            _showFrontBack = true;
            _showBalancePoint = true;
            _showMean = false;
            _showLegend = true;

            // add context menu
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            foreach (DispMode mode in Enum.GetValues(typeof(DispMode)))
            {
                // A missing resource for a mode would leave the item's caption to whatever
                // GetString returns.
                string name = Program.Resource.GetString("S_StatsDisplay_DispMode_" + mode.ToString(), Program.Culture);
                ToolStripMenuItem tsmi = new ToolStripMenuItem(name);
                tsmi.Name = tsmi.Text = name;
                switch (mode)
                {
                    case DispMode.BalancePoint:
                        // The initial check marks mirror the flags set just above, so the menu and
                        // the drawing agree from the start.
                        tsmi.Checked = _showBalancePoint;
                        break;
                    case DispMode.FrontBack:
                        tsmi.Checked = _showFrontBack;
                        break;
                    case DispMode.LeftRight:
                        tsmi.Checked = _showLeftRight;
                        break;
                    case DispMode.Legend:
                        tsmi.Checked = _showLegend;
                        break;
                    default:
                        throw new Exception("DisplayMode " + mode.ToString() + " NotDefined");
                }
                // The shared handler reads the mode back from Tag. CheckOnClick makes each click
                // flip Checked, which raises CheckedChanged.
                tsmi.Tag = mode;
                tsmi.CheckOnClick = true;
                tsmi.CheckedChanged += tsmi_CheckedChanged;
                ContextMenuStrip.Items.Add(tsmi);
            }

            // Largest absolute deviation on each axis, used below to fit the auto zoom.
            float maxX = 0;
            float maxY = 0;

            float xSum = 0;
            float ySum = 0;
            // 125-slot ring buffers that hold the window for calcMeanGraph.
            float[] xMeanGraphValues = new float[125];
            float[] yMeanGraphValues = new float[125];
            int xMeanGraphValuesIx = 0;
            int yMeanGraphValuesIx = 0;

            for (int i = 0; i < values.Length; i++)
            {
                _xGraphData[i] = values[i].X;
                // Shifting by half the bounds width makes the plate centre 0. With width 400, a
                // raw X of 250 becomes 50.
                _xGraphData[i] -= Session.Bounds.Width / 2;
                xSum += _xGraphData[i];
                if (Math.Abs(_xGraphData[i]) > maxX) maxX = Math.Abs(_xGraphData[i]);
                // The already centred value is passed in, so the running mean lives in the same
                // units as the curve.
                if (_showMean) calcMeanGraph(i, xMeanGraphValues.Length, ref xMeanGraphValues, ref xMeanGraphValuesIx, ref _xMeanGraphData, _xGraphData[i]);

                _yGraphData[i] = values[i].Y;
                _yGraphData[i] -= Session.Bounds.Height / 2;
                // Shifting by half the height and then negating makes smaller raw Y positive. With
                // height 300, raw 100 becomes -50 and then 50, so it plots above the zero line.
                _yGraphData[i] *= -1;
                ySum += _yGraphData[i];
                if (Math.Abs(_yGraphData[i]) > maxY) maxY = Math.Abs(_yGraphData[i]);
                if (_showMean) calcMeanGraph(i, yMeanGraphValues.Length, ref yMeanGraphValues, ref yMeanGraphValuesIx, ref _yMeanGraphData, _yGraphData[i]);
            }

            // An empty session has no balance point to average; it is put at the centre.
            _center = values.Length == 0 ? PointF.Empty : new PointF(xSum / values.Length, ySum / values.Length);

            // Half the plate width is the full-scale deviation at zoom 1; createImage and OnPaint
            // use the same value for their vertical range.
            float maxWidth = Session.Bounds.Width / 2;
            // Zoom is chosen so the largest deviation on either axis just fills half the plate
            // width; with half-width 200 and a peak of 50, the level is 4. If every sample sits
            // exactly on the centre, there is nothing to fit and the level is 1 (100%).
            this.AutoZoomLevel = maxX == 0 && maxY == 0 ? 1 : (int)(maxWidth / Math.Max(maxX, maxY));

            // set description text
            _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_Symmetry);

            // calculate and set display mode position
            this.Mode = StatsDisplayMode.Symmetry;
            // Takes the base-2 logarithm of Mode's numeric value and truncates it, treating the
            // mode as a single bit flag. A value of 8 gives position 3.
            this.Position = (int)Math.Log((uint)this.Mode, 2);

            // set control properties
            this.Dock = DockStyle.Fill;
            this.BorderStyle = BorderStyle.FixedSingle;
            // Double buffering keeps the multi-step paint from flickering. ResizeRedraw matters
            // because margins and legend placement depend on the control's size.
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        /// <summary>
        /// Stores value in the ring buffer at ixXMean and wraps the index to 0 at the end. It then
        /// averages the first min(i+1, nbMeanValues) slots: before the first wrap these are all
        /// samples so far, afterwards the last nbMeanValues. The mean is written half a window
        /// back, at i - nbMeanValues/2, clamped to the array. With 125 slots, sample 100 averages
        /// samples 0..100 and writes graph[38], while samples 0 to 62 all write graph[0]. The index
        /// is passed by ref so the position carries over between calls.
        /// </summary>
        float calcMeanGraph(int i, int nbMeanValues, ref float[] xMean, ref int ixXMean, ref float[] graph, float value)
        {
            float meanValue;
            int nbValues = Math.Min(i + 1, nbMeanValues);
            xMean[ixXMean] = value;
            ixXMean++;
            if (ixXMean == xMean.Length) ixXMean = 0;

            meanValue = 0f;
            for (int j = 0; j < nbValues; j++)
                meanValue += xMean[j];
            meanValue /= nbValues;

            int val = Math.Max(0, i - nbMeanValues / 2);
            val = Math.Min(val, graph.Length - 1);
            graph[val] = meanValue;

            return meanValue;
        }

        /// <summary>
        /// Maps the item's Tag to its flag and restarts the whole rendering. Even the legend flag
        /// triggers a new worker run, because OnPaint only draws once IsReady is set again.
        /// </summary>
        private void tsmi_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem me = (ToolStripMenuItem)sender;
            ToolStripMenuItem tsmi = (ToolStripMenuItem)me.OwnerItem;
            DispMode mode = (DispMode)me.Tag;

            switch (mode)
            {
                case DispMode.BalancePoint:
                    _showBalancePoint = me.Checked;
                    break;
                case DispMode.LeftRight:
                    _showLeftRight = me.Checked;
                    break;
                case DispMode.FrontBack:
                    _showFrontBack = me.Checked;
                    break;
                case DispMode.Legend:
                    _showLegend = me.Checked;
                    break;
                default:
                    throw new Exception("DisplayMode " + mode.ToString() + " NotDefined");
            }

            BeginWork();
        }

        /// <summary>
        /// The arrays are dropped, and the bitmap is disposed inside its lock, so it cannot be
        /// freed while createImage or OnPaint holds that lock.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _xGraphData = null;
                _yGraphData = null;
                _xMeanGraphData = null;
                _yMeanGraphData = null;
                if (_img != null)
                    lock (_img) { _img.Dispose(); }
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// The first rendering starts only once a window handle exists; incWorkStep invalidates
        /// only after HandleCreated.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
           
            BeginWork();
        }

        /// <summary>
        /// The total of 30 covers the three incWorkStep(10) calls in createImage, plus one step for
        /// each sample in the drawing loop.
        /// </summary>
        private void BeginWork()
        {
            _workstep = 0;
            _maxworkstep = 30 + _xGraphData.Length;
            StartWorkerThread();
        }

        public override void Worker_DoWork()
        {
            createImage();
        }

        /// <summary>
        /// Zoom changes the vertical scale in createImage, so the bitmap has to be redrawn.
        /// </summary>
        protected override void OnZoomChanged()
        {
            BeginWork();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            // Until a worker run completes, only the progress display is painted.
            if (!IsReady)
            {
                DrawWorkStatus(e.Graphics, this.Font, _workstep, _maxworkstep);
                return;
            }

            Rectangle r;

            // When printing, the clip rectangle is the target area; the legend position is offset
            // by its corner further down.
            if (IsPrinting)
                r = e.ClipRectangle;
            else
                r = this.DisplayRectangle;

            e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            e.Graphics.Clear(Color.White); 

            string sXAxis = Resource.S_StatsDisplay_Symmetry_XAxis;
            string sYAxisFB = Resource.S_StatsDisplay_Symmetry_YAxisFB;
            string sYAxisLR = Resource.S_StatsDisplay_Symmetry_YAxisLR;
            string sLeft = Resource.S_StatsDisplay_Symmetry_Left; 
            string sRight = Resource.S_StatsDisplay_Symmetry_Right; 
            string sFront = Resource.S_StatsDisplay_Symmetry_Front;
            string sBack = Resource.S_StatsDisplay_Symmetry_Back;

            // The size of "X" in the control's font is the layout unit for margins, legend rows
            // and label offsets.
            float iCharHeight = e.Graphics.MeasureString("X", this.Font).Height;
            float iCharWidth = e.Graphics.MeasureString("X", this.Font).Width;
            Rectangle rectangle = r;

            RectangleF rflegend = new RectangleF();
            float legendBorder = iCharWidth * 2;
            string sLeftRight = Resource.S_StatsDisplay_Symmetry_Legend_LeftRight;
            string sLeftRight_BalancePoint = Resource.S_StatsDisplay_Symmetry_Legend_LeftRight_BalancePoint;
            string sFrontBack = Resource.S_StatsDisplay_Symmetry_Legend_FrontBack;
            string sFrontBack_BalancePoint = Resource.S_StatsDisplay_Symmetry_Legend_FrontBack_BalancePoint;

            // keep space for negative num's
            int marginHorz = (int)e.Graphics.MeasureString("123.45", this.Font).Width;
            // The right margin holds the left-right labels and is measured one digit shorter than
            // the left margin.
            int marginHorzRaster = (int)e.Graphics.MeasureString("23.45", this.Font).Width;
            int marginVertTop = (int)(iCharHeight * 1.5f);
            // The bottom margin has room for three text rows: the time labels, the time caption
            // and the zoom label.
            int marginVertBottom = (int)(iCharHeight * 3.0f);

            // decrease marginHorz for legend
            float legendMarginHoriz = 0;
            float legendMarginVert = 0;
            if(_showLegend)
            {
                // The legend starts one character in. Each shown series adds a row, plus another
                // row when its balance line is shown.
                rflegend.X = iCharWidth;
                rflegend.Y = iCharHeight;
                if (_showLeftRight)
                {
                    rflegend.Width = System.Math.Max(e.Graphics.MeasureString(sLeftRight, this.Font).Width + legendBorder, rflegend.Width);
                    rflegend.Height += iCharHeight;
                    if (_showBalancePoint)
                    {
                        rflegend.Width = System.Math.Max(e.Graphics.MeasureString(sLeftRight_BalancePoint, this.Font).Width + legendBorder, rflegend.Width);
                        rflegend.Height += iCharHeight;
                    }
                }
                if (_showFrontBack)
                {
                    rflegend.Width = System.Math.Max(e.Graphics.MeasureString(sFrontBack, this.Font).Width + legendBorder, rflegend.Width);
                    rflegend.Height += iCharHeight;
                    if (_showBalancePoint)
                    {
                        rflegend.Width = System.Math.Max(e.Graphics.MeasureString(sFrontBack_BalancePoint, this.Font).Width + legendBorder, rflegend.Width);
                        rflegend.Height += iCharHeight;
                    }
                }
                // One extra row and one character of padding round the box.
                rflegend.Height += iCharHeight;
                rflegend.Width += iCharWidth;

                legendMarginHoriz = rflegend.X + rflegend.Width;
                legendMarginVert = rflegend.Y + rflegend.Height;
                // A control narrower than 1.5 times its height gets the legend above the plot;
                // otherwise the legend goes to its left. A 600×500 control has 600 < 750, so only
                // the vertical margin is reserved.
                if (rectangle.Width < rectangle.Height * 1.5f)
                    legendMarginHoriz = 0;
                else
                    legendMarginVert = 0;
            }

            // The scale labels keep their margins whether or not the legend is shown.
            r.X += (int)(marginHorz + legendMarginHoriz);
            // From here on, r is the plot rectangle into which the bitmap and the grid are drawn.
            r.Width -= (int)(marginHorzRaster + marginHorz + legendMarginHoriz);
            r.Y += (int)(marginVertTop + legendMarginVert);
            r.Height -= (int)(marginVertTop + marginVertBottom + legendMarginVert);

            // draw graph image
            lock (_img) { e.Graphics.DrawImage(_img, r); }

            // draw raster lines
            Font boldFont = new Font(this.Font, FontStyle.Bold);
            float minBalancePointMM = -Session.Bounds.Width / 2f / Zoom;
            float maxBalancePointMM = Session.Bounds.Width / 2f / Zoom;
            // Pixels per sample unit. With bounds width 400 and Zoom 4 the range is -50..50; with
            // r.Height 500 that gives 5 px per unit, so value v plots at r.Bottom - (v + 50) * 5,
            // and 0 plots at the middle.
            float maxBalancePointMMRange = 1 / (maxBalancePointMM - minBalancePointMM) * r.Height;
            float offset_Bottom = r.Bottom;

            // draw legend
            if (_showLegend)
            {
                float x = rflegend.X;
                float y = rflegend.Y;
                // The legend rectangle was measured from the origin, so for printing it moves to
                // the page area.
                if (IsPrinting)
                {
                    x = x + e.ClipRectangle.Left;
                    y = y + e.ClipRectangle.Top;
                }
                if (_showLeftRight)
                {
                    // Each legend row draws a short sample stroke of the series' pen, then its
                    // text 3 pixels to the right of the stroke.
                    e.Graphics.DrawLine(new Pen(ColorLeftRightLine, lineWidth), x, y + iCharHeight / 2, x + legendBorder, y + iCharHeight / 2);
                    e.Graphics.DrawString(sLeftRight, this.Font, Brushes.Black, x + legendBorder + 3, y);
                    y += iCharHeight;
                    if (_showBalancePoint)
                    {
                        lock (penLRC) { e.Graphics.DrawLine(penLRC, x, y + iCharHeight / 2, x + legendBorder, y + iCharHeight / 2); }
                        e.Graphics.DrawString(sLeftRight_BalancePoint, this.Font, Brushes.Black, x + legendBorder + 3, y);
                        y += iCharHeight;
                    }
                }
                if (_showFrontBack)
                {
                    e.Graphics.DrawLine(new Pen(ColorFrontBackLine, 2), x, y + iCharHeight / 2, x + legendBorder, y + iCharHeight / 2);
                    e.Graphics.DrawString(sFrontBack, this.Font, Brushes.Black, x + legendBorder + 3, y);
                    y += iCharHeight;
                    if (_showBalancePoint)
                    {
                        lock (penFBC) { e.Graphics.DrawLine(penFBC, x, y + iCharHeight / 2, x + legendBorder, y + iCharHeight / 2); }
                        e.Graphics.DrawString(sFrontBack_BalancePoint, this.Font, Brushes.Black, x + legendBorder + 3, y);
                        y += iCharHeight;
                    }
                }
            }

            // draw raster
            double[] posBalancePointMM = new double[5];
            // Five grid values at 1/6 to 5/6 of the bounds width, shifted by half the width and
            // divided by Zoom. With Left 0, width 600 and zoom 1 they are -200, -100, 0, 100 and
            // 200; with zoom 2 they are -100 to 100.
            posBalancePointMM[0] = (Session.Bounds.Left + (Session.Bounds.Width / 6.0d) - (Session.Bounds.Width / 2)) * 1.0d / (double)Zoom;
            posBalancePointMM[1] = (Session.Bounds.Left + (Session.Bounds.Width * 2 / 6.0d) - (Session.Bounds.Width / 2)) * 1.0d / (double)Zoom;
            posBalancePointMM[2] = (Session.Bounds.Left + (Session.Bounds.Width * 3 / 6.0d) - (Session.Bounds.Width / 2)) * 1.0d / (double)Zoom;
            posBalancePointMM[3] = (Session.Bounds.Left + (Session.Bounds.Width * 4 / 6.0d) - (Session.Bounds.Width / 2)) * 1.0d / (double)Zoom;
            posBalancePointMM[4] = (Session.Bounds.Left + (Session.Bounds.Width * 5 / 6.0d) - (Session.Bounds.Width / 2)) * 1.0d / (double)Zoom;
            string format = "N0";
            // Labels get one decimal when the top grid value, after ConvertMillimeter, is below
            // 19, so that narrow ranges show 12.5 rather than 13.
            if (Math.Abs(Program.ConvertMillimeter(posBalancePointMM[posBalancePointMM.Length - 1])) < 19) format = "N1";
            for (int i = 0; i < posBalancePointMM.Length; i++)
            {
                // Uses the same value-to-pixel mapping as the curves. Lines within a pixel of the
                // top or bottom edge are skipped, together with their labels.
                float yPosRaster = offset_Bottom - ((float)posBalancePointMM[i] - minBalancePointMM) * maxBalancePointMMRange;
                if (yPosRaster > r.Bottom - 1 || yPosRaster <= r.Top + 1) continue;
                e.Graphics.DrawLine(Pens.LightGray, r.Left - 5, yPosRaster, r.Right, yPosRaster);
                if (_showFrontBack)
                {
                    // Front-back labels sit left of the plot with the value as is. Left-right
                    // labels sit on the right with the sign flipped, because the left-right curve
                    // is plotted negated; a grid line at +100 reads -100 on the right.
                    string textLabel = Program.ConvertMillimeter(posBalancePointMM[i]).ToString(format);
                    lock (brFBC) { e.Graphics.DrawString(textLabel, this.Font, brFBC, new PointF(r.Left - e.Graphics.MeasureString(textLabel, this.Font).Width - 1, yPosRaster - e.Graphics.MeasureString(textLabel, this.Font).Height / 2)); }
                }
                if (_showLeftRight)
                {
                    string textLabel = Program.ConvertMillimeter(-posBalancePointMM[i]).ToString(format);
                    lock (brLRC) { e.Graphics.DrawString(textLabel, this.Font, brLRC, new PointF(r.Right + 1, yPosRaster - e.Graphics.MeasureString(textLabel, this.Font).Height / 2)); }
                }
                // Painting stops here when the worker reports a pending cancel.
                if (this.Worker.CancelPending) return;
            }

            // draw axis label
            if (_showFrontBack) lock (brFBC) { e.Graphics.DrawString(sYAxisFB, this.Font, brFBC, new PointF(r.Left - marginHorz + iCharWidth, r.Top - marginVertTop + iCharHeight * 0.25f)); }
            if (_showLeftRight) lock (brLRC) { e.Graphics.DrawString(sYAxisLR, this.Font, brLRC, new PointF(r.Right + marginHorzRaster - e.Graphics.MeasureString(sYAxisLR, this.Font).Width - 1, r.Top - marginVertTop + iCharHeight * 0.25f)); }

            bool validHoriz = true;
            float xWidth = 12;
            int num = -1;
            // Picks the time divisions: start at 12 and halve until a "30.0" label plus 5 px fits
            // in one division, and draw no vertical grid below 1. At r.Width 300 with a 30 px
            // label, 35 > 25 gives 6 divisions, which fit since 35 ≤ 50.
            while (e.Graphics.MeasureString("30.0", this.Font).Width + 5 > r.Width / xWidth)
            {
                xWidth /= 2.0f;
                if (xWidth < 1)
                {
                    validHoriz = false;
                    break;
                }
            }
            if (validHoriz)
            {
                for (float i = r.Left; i <= r.Right; i += r.Width / xWidth)
                {
                    num += 1;
                    e.Graphics.DrawLine(Pens.LightGray, i, r.Top, i, r.Bottom + 5);
                    // Each label is the division number times Duration / divisions. A 60 s session
                    // with 6 divisions reads 0.0, 10.0 and so on up to 60.0.
                    string textLabel = (num * (Session.Duration.TotalSeconds / xWidth)).ToString("N1");
                    int midOfText = (int)e.Graphics.MeasureString(textLabel, this.Font).Width / 2;
                    e.Graphics.DrawString(textLabel, this.Font, Brushes.Black, new PointF(i - midOfText, r.Bottom + 1));
                    if (this.Worker.CancelPending) return;
                }
            }

            // draw target points for front-back and left-right triangles
            float yPos = offset_Bottom - ((float)-_center.X - minBalancePointMM) * maxBalancePointMMRange;
            float delta = Math.Min((yPos - r.Top) * 0.5f, (r.Bottom - yPos) * 0.5f);
            float yTopPoint = yPos - delta - iCharHeight / 2; ;
            float yBottomPoint = yPos + delta - iCharHeight / 2; ;
            if (_showLeftRight && yTopPoint > r.Top && yBottomPoint < r.Bottom)
            {
                Brush brush = new SolidBrush(Color.FromArgb(127, ColorLeftRightCenter.R, ColorLeftRightCenter.G, ColorLeftRightCenter.B));
                // Drawn at half opacity. Left and Right end at the horizontal centre, while Front
                // and Back further down start one label width right of it, so the two pairs don't
                // overlap.
                e.Graphics.DrawString(sLeft, boldFont, brush, new PointF(r.Left + r.Width / 2 - e.Graphics.MeasureString(sLeft, boldFont).Width, yTopPoint));
                e.Graphics.DrawString(sRight, boldFont, brush, new PointF(r.Left + r.Width / 2 - e.Graphics.MeasureString(sRight, boldFont).Width, yBottomPoint));
            }

            yPos = offset_Bottom - (_center.Y - minBalancePointMM) * maxBalancePointMMRange;
            delta = Math.Min((yPos - r.Top) * 0.5f, (r.Bottom - yPos) * 0.5f);
            yTopPoint = yPos - delta - iCharHeight / 2;
            yBottomPoint = yPos + delta - iCharHeight / 2;
            if (_showFrontBack && yTopPoint > r.Top && yBottomPoint < r.Bottom)
            {
                Brush brush = new SolidBrush(Color.FromArgb(127, ColorFrontBackCenter.R, ColorFrontBackCenter.G, ColorFrontBackCenter.B));
                e.Graphics.DrawString(sFront, boldFont, brush, new PointF(r.Left + r.Width / 2 + e.Graphics.MeasureString(sFront, boldFont).Width, yTopPoint));
                e.Graphics.DrawString(sBack, boldFont, brush, new PointF(r.Left + r.Width / 2 + e.Graphics.MeasureString(sBack, boldFont).Width, yBottomPoint));
            }

            // draw time axis label
            e.Graphics.DrawString(sXAxis, this.Font, Brushes.Black, r.Right - e.Graphics.MeasureString(sXAxis, this.Font).Width - 3, r.Bottom + e.Graphics.MeasureString("Zeit", this.Font).Height);

            // draw border rectangle
            e.Graphics.DrawLine(new Pen(Color.DarkGray, lineWidth), r.Left, offset_Bottom - (0 - minBalancePointMM) * maxBalancePointMMRange, r.Right, offset_Bottom - (0 - minBalancePointMM) * maxBalancePointMMRange);
            // The dark line just above marks value 0, the vertical middle of the plot. The frame
            // uses width-1 and height-1 so its right and bottom edges stay inside r.
            e.Graphics.DrawRectangle(new Pen(Color.Black, 1), r.X, r.Y, r.Width - 1, r.Height - 1);

            // draw zoom factor
            string textLabelZoom = string.Format("{0}: x{1}", "Zoom", Zoom);
            // Right-aligned to the whole control area rather than to r, two text rows below the
            // plot.
            e.Graphics.DrawString(textLabelZoom, this.Font, Brushes.Black, rectangle.Right - e.Graphics.MeasureString(textLabelZoom, this.Font).Width - 3, r.Bottom + 2 * e.Graphics.MeasureString("Zeit", this.Font).Height);
            return;
        }

        /// <summary>
        /// Runs on the worker via Worker_DoWork. It maps samples to the bitmap with the same
        /// vertical formula OnPaint uses for the grid, advancing 1200 / N pixels per sample (2 px
        /// for 600 samples), and checks for cancel after every segment. Returning early skips
        /// IsReady, FreeValues and Invalidate, so OnPaint keeps showing progress until the next run
        /// finishes.
        /// </summary>
        private void createImage()
        {
            Graphics g;
            lock (_img) { g = Graphics.FromImage(_img); }
            using (g)
            {
            lock (_img) g.Clear(Color.Transparent);

            GraphicsPath graphPathL2R = new GraphicsPath();
            GraphicsPath graphPathF2B = new GraphicsPath();
            GraphicsPath graphPathL2RMean = new GraphicsPath();
            GraphicsPath graphPathF2BMean = new GraphicsPath();

            RectangleF rectangle;
            lock (_img)
            {
                rectangle = new RectangleF(0, 0, _img.Width, _img.Height);
            }

            lock (_img) g.Clear(Color.White);

            float minBalancePointMM = -Session.Bounds.Width / 2f / Zoom;
            float maxBalancePointMM = Session.Bounds.Width / 2f / Zoom;
            float maxBalancePointMMRange = 1 / (maxBalancePointMM - minBalancePointMM) * rectangle.Height;
            float offset_Bottom = rectangle.Bottom;

            incWorkStep(10);

            incWorkStep(10);

            // With no samples this divides by zero, but the loop then doesn't run, and every use
            // of the last index is guarded by Length > 0.
            float xWidth = rectangle.Width / _xGraphData.Length;
            PointF pt_s = new PointF();
            PointF pt_e = new PointF();
            for (int i = 1; i < _xGraphData.Length; i++)
            {
                if (_showLeftRight)
                {
                    // The left-right series is plotted negated, so it reads against the flipped
                    // labels on the right edge.
                    pt_s = new PointF(rectangle.Left + xWidth * (i - 1), offset_Bottom - (-_xGraphData[i - 1] - minBalancePointMM) * maxBalancePointMMRange);
                    pt_e = new PointF(rectangle.Left + xWidth * i, offset_Bottom - (-_xGraphData[i] - minBalancePointMM) * maxBalancePointMMRange);
                    if (pt_s != pt_e) graphPathL2R.AddLine(pt_s, pt_e);
                    if (_showMean)
                    {
                        pt_s = new PointF(rectangle.Left + xWidth * (i - 1), offset_Bottom - (-_xMeanGraphData[i - 1] - minBalancePointMM) * maxBalancePointMMRange);
                        pt_e = new PointF(rectangle.Left + xWidth * i, offset_Bottom - (-_xMeanGraphData[i] - minBalancePointMM) * maxBalancePointMMRange);
                        if (pt_s != pt_e) graphPathL2RMean.AddLine(pt_s, pt_e);
                    }
                }
                if (_showFrontBack)
                {
                    pt_s = new PointF(rectangle.Left + xWidth * (i - 1), offset_Bottom - (_yGraphData[i - 1] - minBalancePointMM) * maxBalancePointMMRange);
                    pt_e = new PointF(rectangle.Left + xWidth * i, offset_Bottom - (_yGraphData[i] - minBalancePointMM) * maxBalancePointMMRange);
                    if (pt_s != pt_e) graphPathF2B.AddLine(pt_s, pt_e);
                    if (_showMean)
                    {
                        pt_s = new PointF(rectangle.Left + xWidth * (i - 1), offset_Bottom - (_yMeanGraphData[i - 1] - minBalancePointMM) * maxBalancePointMMRange);
                        pt_e = new PointF(rectangle.Left + xWidth * i, offset_Bottom - (_yMeanGraphData[i] - minBalancePointMM) * maxBalancePointMMRange);
                        if (pt_s != pt_e) graphPathF2BMean.AddLine(pt_s, pt_e);
                    }
                }

                // One progress step per segment, which after the two fixed steps triggers a
                // repaint at every tenth segment.
                incWorkStep(1);

                if (this.Worker.CancelPending) return;
            }

            if (_showLeftRight && _xGraphData.Length > 0)
            {
                // The closing segment runs from the last curve point to the bottom right corner;
                // the figure is then closed back along the bottom edge to the start.
                graphPathL2R.AddLine(rectangle.Left + xWidth * (_xGraphData.Length - 1), offset_Bottom - (-_xGraphData[_xGraphData.Length - 1] - minBalancePointMM) * maxBalancePointMMRange, rectangle.Right, offset_Bottom);
                graphPathL2R.AddLine(rectangle.Right, offset_Bottom, rectangle.Left, offset_Bottom);
                graphPathL2R.CloseFigure();
                // DrawPath only strokes the figure, so besides the curve the outline shows the
                // closing edges down to the bottom and back to the first point.
                lock (_img) g.DrawPath(new Pen(ColorLeftRightLine, lineWidth), graphPathL2R);

                if (_showMean)
                {
                    graphPathL2RMean.AddLine(rectangle.Left + xWidth * (_xMeanGraphData.Length - 1), offset_Bottom - (-_xMeanGraphData[_xMeanGraphData.Length - 1] - minBalancePointMM) * maxBalancePointMMRange, rectangle.Right, offset_Bottom);
                    graphPathL2RMean.AddLine(rectangle.Right, offset_Bottom, rectangle.Left, offset_Bottom);
                    graphPathL2RMean.CloseFigure();
                    lock (_img) g.DrawPath(new Pen(ColorLeftRightCenter, lineWidth), graphPathL2RMean);
                }
            }
            if (_showFrontBack && _yGraphData.Length > 0)
            {
                graphPathF2B.AddLine(rectangle.Left + xWidth * (_yGraphData.Length - 1), offset_Bottom - (_yGraphData[_yGraphData.Length - 1] - minBalancePointMM) * maxBalancePointMMRange, rectangle.Right, rectangle.Bottom);
                graphPathF2B.AddLine(rectangle.Right, rectangle.Bottom, rectangle.Left, rectangle.Bottom);
                graphPathF2B.CloseFigure();
                lock (_img) g.DrawPath(new Pen(ColorFrontBackLine, lineWidth), graphPathF2B);

                if (_showMean)
                {
                    graphPathF2BMean.AddLine(rectangle.Left + xWidth * (_yMeanGraphData.Length - 1), offset_Bottom - (_yMeanGraphData[_yMeanGraphData.Length - 1] - minBalancePointMM) * maxBalancePointMMRange, rectangle.Right, rectangle.Bottom);
                    graphPathF2BMean.AddLine(rectangle.Right, rectangle.Bottom, rectangle.Left, rectangle.Bottom);
                    graphPathF2BMean.CloseFigure();
                    lock (_img) g.DrawPath(new Pen(ColorFrontBackCenter, lineWidth), graphPathF2BMean);
                }
            }

            // The third fixed step, after the curves and before the balance lines.
            incWorkStep(10);

            // draw balance marker
            if (_showBalancePoint)
            {
                // Each balance line is a dashed horizontal at the mean value across the full
                // width. The left-right line again uses -X to stay on its curve's scale.
                if (_showFrontBack) lock (_img) g.DrawLine(penFBC, rectangle.Left, offset_Bottom - ((float)_center.Y - minBalancePointMM) * maxBalancePointMMRange, rectangle.Right, offset_Bottom - ((float)_center.Y - minBalancePointMM) * maxBalancePointMMRange);
                if (_showLeftRight) lock (_img) lock (penLRC) { g.DrawLine(penLRC, rectangle.Left, offset_Bottom - ((float)-_center.X - minBalancePointMM) * maxBalancePointMMRange, rectangle.Right, offset_Bottom - ((float)-_center.X - minBalancePointMM) * maxBalancePointMMRange); }
            }

            }

            // check if the worker was canceled before finishing
            if (!this.Worker.CancelPending)
            {
                // Only a run that was not cancelled marks the view ready and calls FreeValues; the
                // drawing data lives in the arrays copied in the constructor.
                this.IsReady = true;
                Session.FreeValues();
            }

            this.Invalidate();
        }

        /// <summary>
        /// Clears IsReady on every call, so once a run has started OnPaint shows progress until the
        /// run sets it again. No progress is counted while a cancel is pending. A repaint is
        /// requested when the counter lands on a multiple of 10: at 10 and 20, then every tenth
        /// sample segment.
        /// </summary>
        private void incWorkStep(int amount)  
        {
            this.IsReady = false;
            if (this.Worker.CancelPending) return;
            _workstep += amount;
            if (HandleCreated)
                if ((_workstep % 10 == 0) || amount > 10)
                    this.Invalidate();
        }
    }
}
