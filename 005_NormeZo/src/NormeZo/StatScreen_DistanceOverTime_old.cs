/*
 * Draws a distance-over-time chart for a reading session. The constructor turns consecutive
 * session points into a list of step distances and sets an auto zoom level from them. Once the
 * control has a handle, and again on every zoom change, a worker rebuilds an 800×800 bitmap with
 * grid, axis labels and the distance curve, reporting progress through incWorkStep. OnPaint shows
 * a progress status until IsReady is set, then scales the finished bitmap into the control and
 * adds a legend. The bitmap and the pen are locked whenever they are touched, because the worker
 * thread and the UI thread share them.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Printing;
using System.Windows.Forms;

namespace NormeZo
{
    internal partial class StatScreen_DistanceOverTime_old : StatScreen
    {
        /// <summary>
        /// Euclidean distance between each pair of consecutive session points, so it holds one
        /// entry fewer than there are points; the points (0,0) then (3,4) give 5.
        /// </summary>
        private float[] _diffGraphData;
        /// <summary>
        /// Fixed-size canvas built by the worker and stretched by OnPaint, so its 800×800 pixels
        /// are independent of the control size.
        /// </summary>
        private Bitmap _img;
        /// <summary>
        /// Progress counter, compared against _maxworkstep by DrawWorkStatus.
        /// </summary>
        private int _workstep;
        private int _maxworkstep;
        private Pen PenDoTLine;
        private Color ColorDoTLine;
        private int lineWidth = 2;
        public StatScreen_DistanceOverTime_old(ReadingSession session)
        {
            ColorDoTLine = Color.FromArgb(75, 172, 198);
            PenDoTLine = new Pen(ColorDoTLine, lineWidth);

            this.Session = session;
            var vals = Session.Values.ToArray();
            _img = new Bitmap(800, 800);
            // Guards an empty session, where vals.Length - 1 would be negative.
            var graphData = new float[vals.Length == 0 ? 0 : vals.Length - 1];
            float maxdiff = 0;
            for (int i = 1; i < vals.Length; i++)
            {
                float xdiff = Math.Abs(vals[i - 1].X - vals[i].X);
                float ydiff = Math.Abs(vals[i - 1].Y - vals[i].Y);
                graphData[i - 1] = (float)Math.Sqrt(xdiff * xdiff + ydiff * ydiff);
                if (graphData[i - 1] > maxdiff)
                    maxdiff = graphData[i - 1];
            }
            var pxDiag = (float)Math.Sqrt(Session.Bounds.Width * Session.Bounds.Width + Session.Bounds.Height * Session.Bounds.Height);
            // Scales the largest step to the bounds diagonal: if the diagonal is 500 and the
            // largest step is 50, the level is 10, and createImage then divides 500 by that zoom
            // to get a y range of 50.
            AutoZoomLevel = pxDiag / maxdiff;
            _diffGraphData = graphData;
            _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_DistanceOverTime);
            this.Mode = StatsDisplayMode.DistanceOverTime;
            // Base-2 logarithm of the mode's numeric value, so a flag value of 8 gives position 3.
            this.Position = (int)Math.Log((int)this.Mode, 2);
            this.Dock = DockStyle.Fill;
            this.BorderStyle = BorderStyle.FixedSingle;
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _diffGraphData = null;
                // The lock waits for any worker drawing on the bitmap before it is disposed.
                if (_img != null)
                    lock (_img) { _img.Dispose(); }
            }
            base.Dispose(disposing);
        }

        public override void CalcAutoZoom()
        {
            //nothing to do here!
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            this.BeginWork();
        }

        private void BeginWork()
        {
            _workstep = 0;
            // Matches the work done in createImage: three steps of 10 for the axes and the finish,
            // plus one step per drawn segment.
            _maxworkstep = 30 + _diffGraphData.Length;
            this.StartWorkerThread();
        }

        public override void Worker_DoWork()
        {
            createImage();
        }

        protected override void OnZoomChanged()
        {
            this.BeginWork();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            if (!IsReady)
            {
                this.DrawWorkStatus(e.Graphics, this.Font, _workstep, _maxworkstep);
                return;
            }

            Rectangle displayRectangle;
            // When printing, the page area arrives as the clip rectangle rather than the control's
            // own display area.
            if (IsPrinting)
                displayRectangle = e.ClipRectangle;
            else
                displayRectangle = this.DisplayRectangle;

            e.Graphics.SmoothingMode = System.Drawing.Drawing2D.SmoothingMode.HighQuality;
            e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
            e.Graphics.Clear(System.Drawing.Color.White);
            // Write Axis Legend
            string Legend = Resource.S_StatsDisplay_DoT_Legend;
            var letter = (float)e.Graphics.MeasureString("X", this.Font).Height;
            var letterW = (float)e.Graphics.MeasureString("X", this.Font).Width;
            var lb = new RectangleF();
            lb.X = letterW;
            lb.Y = letter;
            var lineEndX = letterW * 2;
            var mlen = e.Graphics.MeasureString(Legend, this.Font);
            lb.Width = Math.Max(mlen.Width + lineEndX, lb.Width);
            lb.Height += letter;
            float space4YAxis = lb.X + lb.Width;
            float space4XAxis = lb.Y + lb.Height;
            // The y-axis offset is cleared unless the width is over 10000 times the height, so
            // with, for example, 800×600 only the vertical offset is kept.
            if (displayRectangle.Width < displayRectangle.Height * 10000)
                space4YAxis = 0;
            else
                space4XAxis = 0;

            var drSpaceFixedFont = displayRectangle;
            var msize = e.Graphics.MeasureString("123.45", this.Font);
            int w_val = (int)msize.Width;
            int w_unit = (int)e.Graphics.MeasureString("23.45", this.Font).Width;
            var h = (int)(letter * 1.5);
            var h2 = (int)(letter * 3);
            // Insets the image left by a sample value width and right by an extra unit width, so
            // the stretched chart leaves room around it.
            drSpaceFixedFont.X += (int)(w_val + space4YAxis);
            drSpaceFixedFont.Width -= (int)(w_val + w_unit + space4YAxis);
            drSpaceFixedFont.Y += (int)(h + space4XAxis);
            drSpaceFixedFont.Height -= (int)(h + h2 + space4XAxis);
            // Shares the bitmap with the worker, which may be redrawing it after a zoom change.
            lock (_img)
            {
                e.Graphics.DrawImage(_img, drSpaceFixedFont);
            }
            float x, y;
            x = lb.X;// = letterW;
            y = lb.Y; // = letter;
            // Moves the legend onto the printed page's origin, matching the clip-rectangle layout
            // above.
            if (IsPrinting)
            {
                x += e.ClipRectangle.Left;
                y += e.ClipRectangle.Top;
            }

            lock (PenDoTLine)
            {
                e.Graphics.DrawLine(PenDoTLine, x, y + letter / 2, x + lineEndX, y + letter / 2);
            }
            e.Graphics.DrawString(Legend, this.Font, Brushes.Black, x + lineEndX + 3, y);
            y += letter;
        }

        /// <summary>
        /// Marks the chart as not ready on every call. It stops counting once cancellation is
        /// pending and repaints only when the counter lands on a multiple of 10 or a step is larger
        /// than 10.
        /// </summary>
        private void incWorkStep(int amount)
        {
            this.IsReady = false;
            if (this.Worker.CancelPending)
                return;
            this._workstep += amount;
            if (this.HandleCreated)
            {
                if (_workstep % 10 == 0 || amount > 10)
                    this.Invalidate();
            }
        }

        /// <summary>
        /// Runs on the worker thread. It draws the grid and labels, then the curve, then the axes,
        /// and checks for cancellation after each part so a newer zoom request can abandon an old
        /// build.
        /// </summary>
        private void createImage()
        {
            Graphics imgG;
            lock (_img)
            {
                imgG = Graphics.FromImage(_img);
            }
            imgG.Clear(Color.Transparent);

            // Calc Image Scalings
            string Xlegend = Resource.S_StatsDisplay_DoT_XAxis;

            string Ylegend = Resource.S_StatsDisplay_DoT_YAxis;
            int YlegendWidth = (int)imgG.MeasureString(Ylegend, this.Font).Width;

            var scalingPath = new GraphicsPath();

            RectangleF scaledRelativeToImage;
            lock (_img)
            {
                // The plot area leaves the y-axis title width plus 5 pixels on the left and room
                // for two x-axis title lines below.
                scaledRelativeToImage = new RectangleF(YlegendWidth + 5, 5,
                _img.Width - 5 - YlegendWidth,
                _img.Height - 5 - imgG.MeasureString(Xlegend, this.Font).Height * 2);
            }


            // Top of the y range: the bounds diagonal divided by the zoom. A step equal to this
            // value reaches the plot top.
            var maxRangeQuater = (float)Math.Sqrt(Session.Bounds.Width * Session.Bounds.Width + Session.Bounds.Height * Session.Bounds.Height) / Zoom;

            imgG.Clear(Color.White);

            // Draw Y-Axis
            int valLabelY = -1;
            // Ten horizontal bands from bottom to top. The first and last tick skip their line and
            // label, but the index still advances, so the labels keep their value of index times
            // one tenth of the range.
            for (float yt = scaledRelativeToImage.Bottom; yt > scaledRelativeToImage.Top; yt -= scaledRelativeToImage.Height / 10f)
            {
                valLabelY++;
                var valY = valLabelY * (maxRangeQuater / 10f);
                string label = valY.ToString("N1");
                if (yt > scaledRelativeToImage.Bottom - 1 || yt <= scaledRelativeToImage.Top + 1)
                    continue;
                imgG.DrawLine(Pens.LightGray, scaledRelativeToImage.Left, yt, scaledRelativeToImage.Right, yt);
                imgG.DrawString(label, this.Font, Brushes.Black, new PointF(scaledRelativeToImage.Left - imgG.MeasureString(label, this.Font).Width - 1, yt));
                if (this.Worker.CancelPending)
                    return;
            }
            incWorkStep(10);

            // Draw X-Axis
            imgG.DrawString(Ylegend, this.Font, Brushes.Black, new PointF(scaledRelativeToImage.Left - YlegendWidth, scaledRelativeToImage.Top));
            valLabelY = -1;
            // Twelve vertical grid lines, each labelled with the session seconds at that point; a
            // 60-second session gives 0.0, 5.0, 10.0 and so on.
            for (float xt = scaledRelativeToImage.Left; xt < scaledRelativeToImage.Right; xt += scaledRelativeToImage.Width / 12f)
            {
                valLabelY++;
                imgG.DrawLine(Pens.LightGray, xt, scaledRelativeToImage.Top, xt, scaledRelativeToImage.Bottom);
                imgG.DrawString((valLabelY * (this.Session.Duration.TotalSeconds / 12d)).ToString("N1"), this.Font, Brushes.Black, new PointF(xt, scaledRelativeToImage.Bottom + 1));
                if (this.Worker.CancelPending)
                    return;
            }

            // The label is lifted by the height of a sample word so it sits one text line below
            // the tick values.
            imgG.DrawString(Xlegend, this.Font, Brushes.Black, new PointF((scaledRelativeToImage.Right - imgG.MeasureString(Xlegend, this.Font).Width) - 3, scaledRelativeToImage.Bottom + imgG.MeasureString("Zeit", this.Font).Height));
            incWorkStep(10);

            // Every distance gets an equal horizontal slot, independent of the time actually
            // between points.
            var scalingX = (scaledRelativeToImage.Width) / (_diffGraphData.Length);
            for (var i = 1; i < _diffGraphData.Length; i++)
            {
                PointF p1, p2;
                p1 = new PointF(scaledRelativeToImage.Left + (scalingX * (i - 1)),
                    scaledRelativeToImage.Bottom - (_diffGraphData[i - 1] / maxRangeQuater) * scaledRelativeToImage.Height);
                p2 = new PointF(scaledRelativeToImage.Left + (scalingX * (i + 0)),
                    scaledRelativeToImage.Bottom - (_diffGraphData[i + 0] / maxRangeQuater) * scaledRelativeToImage.Height);
                // Identical consecutive points add no segment to the path.
                if (p1 != p2)
                    scalingPath.AddLine(p1, p2);
                incWorkStep(1);
                if (this.Worker.CancelPending)
                    return;
            }
            // Extends the curve from its last point down to the bottom-right corner, and the next
            // line runs back along the baseline, so the path becomes a closed outline.
            if (_diffGraphData.Length > 0)
                scalingPath.AddLine(
                    scaledRelativeToImage.Left + (scalingX * (_diffGraphData.Length - 1)),
                    scaledRelativeToImage.Bottom - (_diffGraphData[_diffGraphData.Length - 1] / maxRangeQuater * scaledRelativeToImage.Height),
                    scaledRelativeToImage.Right, scaledRelativeToImage.Bottom
                    );
            scalingPath.AddLine(scaledRelativeToImage.Right, scaledRelativeToImage.Bottom, scaledRelativeToImage.Left, scaledRelativeToImage.Bottom);
            scalingPath.CloseFigure();



            lock (PenDoTLine)
            { imgG.DrawPath(PenDoTLine, scalingPath); }
            imgG.DrawLine(Pens.Black, scaledRelativeToImage.Left, scaledRelativeToImage.Top - 10, scaledRelativeToImage.Left, scaledRelativeToImage.Bottom + 10);
            imgG.DrawLine(Pens.Black, scaledRelativeToImage.Left - 10, scaledRelativeToImage.Bottom, scaledRelativeToImage.Right + 10, scaledRelativeToImage.Bottom);
            incWorkStep(10);

            // Values are freed only after a full build. Rebuilds on later zoom changes read
            // _diffGraphData, Session.Bounds and Session.Duration, not the raw values.
            if (!this.Worker.CancelPending)
            {
                this.IsReady = true;
                this.Session.FreeValues();
            }
            // Repaints either way, showing the chart or the current progress.
            this.Invalidate();
        }
    }
}
