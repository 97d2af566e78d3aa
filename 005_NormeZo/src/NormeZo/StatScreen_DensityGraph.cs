/*
 * Renders a session's points as a heat map: each point stamps a filled circle onto an 800x800
 * bitmap, and pixels hit more often move further along a blue-to-red hue gradient. The work runs
 * on the base class's worker thread. ChangeZoomLevel normalizes the session values for the current
 * zoom, scales them to bitmap pixels and hands them to createImage, which resets the bitmap and
 * stamps every point through drawSinglePoint. _graphDataLocker and _bmpLocker guard data shared
 * with the paint thread, which shows a progress display until IsReady is set and then draws the
 * bitmap, the axes and an optional legend. A zoom change, handle creation or legend toggle
 * restarts the whole computation.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Collections.Generic;
using Weldezo;
using System.Threading;
using NormeZo.MbpDevice;
using NormeZo.Properties;

namespace NormeZo
{
    internal class StatScreen_DensityGraph : StatScreen
    {
        /// <summary>
        /// Each value becomes a checkable context-menu item; adding a value also needs a case in
        /// the constructor and in tsmi_CheckedChanged, which otherwise throw.
        /// </summary>
        enum DispMode
        {
            Legend
        }
        private bool _showLegend;

        /// <summary>
        /// Diameter in bitmap pixels of the circle stamped for each point; createCircleBounds
        /// rasterizes it once in the constructor.
        /// </summary>
        public const int CircleDiam = 20;
        /// <summary>
        /// Offset added to a pixel's accumulated index before its colour is looked up, in
        /// drawSinglePoint and in the legend alike, so legend swatches match the image; it is also
        /// the number of legend rows after the header.
        /// </summary>
        public const int ColorStep = 5;
        public static readonly Color StartColor = Color.Blue;
        public static readonly Color EndColor = Color.Red;
        /// <summary>
        /// Hue decrement between neighbouring entries of _colorGradient, so it sets how many
        /// colours the gradient holds.
        /// </summary>
        public const double StepWidth = 0.001;

        private object _graphDataLocker = new object();
        private PointF[] _graphData;

        private object _bmpLocker = new object();
        private Bitmap _bmp;

        private Color[] _colorGradient;
        /// <summary>
        /// Per-pixel accumulated gradient index, indexed [x][y]; -1 marks a pixel no circle has
        /// touched yet. ChangeZoomLevel rebuilds it on each run.
        /// </summary>
        private float[][] _colorIndexMap;
        /// <summary>
        /// One entry per circle row: X is the first filled column and Y the column after the last
        /// filled one, both relative to the circle's left edge.
        /// </summary>
        private Point[] _circleBounds;

        /// <summary>
        /// True when most points lie left of the centre, which moves the legend to the right edge.
        /// </summary>
        private bool _isLeft;

        /// <summary>
        /// Progress counters for the status display; OnZoomChanged sets the total and
        /// increaseWorkStep advances the current step.
        /// </summary>
        private int _totalWorkAmount;
        private int _currentWorkStep;

        private Font _statusDisplayFont;

        public StatScreen_DensityGraph(ReadingSession session)
            : base()
        {
            this.Session = session;
            _showLegend = true;
            _statusDisplayFont = new Font(Font, FontStyle.Bold);

            _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_DensityGraph);

            // Create Context menu
            ContextMenuStrip.Items.Add(new ToolStripSeparator());
            foreach (DispMode dm in Enum.GetValues(typeof(DispMode)))
            {
                // Menu text comes from a resource named after the enum value, and the same text is
                // used as the item's Name.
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

            Mode = StatsDisplayMode.DensityGraph;
            // Position is the base-2 logarithm of the mode value, so a single-bit mode value of 8
            // would give 3.
            Position = (int)Math.Log((uint)Mode, 2);
            Dock = DockStyle.Fill;
            BorderStyle = BorderStyle.FixedSingle;
            DoubleBuffered = true;
            ResizeRedraw = true;

            // The bitmap size fixes the pixel space that ChangeZoomLevel scales points into and
            // the size of _colorIndexMap.
            lock (_bmpLocker)
            {
                _bmp = new Bitmap(800, 800);
                _colorGradient = createColorGradient(StartColor, EndColor);
                _circleBounds = createCircleBounds(CircleDiam);
            }
        }

        /// <summary>
        /// Toggling the legend reruns the full computation on the worker thread rather than only
        /// repainting.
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
            StartWorkerThread();
        }

        /// <summary>
        /// Set while OnHandleCreated runs; during that window Dispose returns without doing
        /// anything, base disposal included.
        /// </summary>
        private volatile bool _isCreatingHandle = false;

        protected override void Dispose(bool disposing)
        {
            if (this._isCreatingHandle)
                return;
            if (disposing)
            {
                lock (_graphDataLocker)
                    _graphData = null;
                if (_bmp != null)
                    lock (_bmpLocker)
                        _bmp.Dispose();
                _statusDisplayFont.Dispose();
            }
            base.Dispose(disposing);
        }

        public override void Worker_DoWork()
        {
            ChangeZoomLevel();
        }

        /// <summary>
        /// Works on a copy of the session values, so the session list itself is not changed. Three
        /// phases each report progress and return on cancellation: normalize every point and count
        /// those left of the normalized centre, reset the colour index map, then convert to pixel
        /// coordinates under both locks before calling createImage.
        /// </summary>
        private void ChangeZoomLevel()
        {
            var pts = Session.Values.ToArray();

            int zähler = 0;
            // The centre is the middle of the session bounds passed through the same normalization
            // as the points, so the left/right count compares like with like.
            MbpDeviceManager bb = Program.MainWnd.BalanceBoard; PointF Center = bb.normalizePoint(new PointF(Session.Bounds.Width / 2, Session.Bounds.Height / 2), Zoom, Session.Bounds, Session.SysCal);
            for (int i = 0; i < pts.Length; i++)
            {
                try
                {
                    pts[i] = Program.MainWnd.BalanceBoard.normalizePoint(pts[i], Zoom, Session.Bounds, Session.SysCal);

                    // Display on what side of the screen we are (so the key can be displayed an the other side)
                    if (pts[i].X < Center.X)
                        zähler++;
                }
                catch (System.Exception)
                {
                    // On a failed normalization the loop waits 2 ms and tries the same index
                    // again, because i-- undoes the loop's i++; at index 0 no decrement happens
                    // and the loop moves on.
                    System.Threading.Thread.Sleep(2);
                    if (i > 0)
                        i--;
                }
                increaseWorkStep(1);
                if (this.Worker.CancelPending)
                    return;
            }
            // Example: with 100 values and 51 of them left of centre, 51 > 50 and _isLeft is true.
            _isLeft = zähler > Session.Values.Count / 2;
            lock (_bmpLocker)
            {
                _colorIndexMap = createEmptyColorIndexMap(_bmp.Size);
            }

            increaseWorkStep(1);
            if (this.Worker.CancelPending)
                return;

            // Lock order is _graphDataLocker then _bmpLocker, the same order createImage uses.
            lock (_graphDataLocker)
            {
                lock (_bmpLocker)
                {
                    _graphData = new PointF[pts.Length];

                    for (int i = 0; i < _graphData.Length; i++)
                    {
                        // Normalized coordinates are treated as fractions of the bitmap size; for
                        // example, X 0.25 on the 800-pixel bitmap becomes 200.
                        _graphData[i].X = (float)(pts[i].X) * _bmp.Width;
                        _graphData[i].Y = (float)(pts[i].Y) * _bmp.Height;
                        increaseWorkStep(1);
                        if (this.Worker.CancelPending)
                            return;
                    }
                }
            }
            createImage();
        }

        protected override void OnZoomChanged()
        {
            _currentWorkStep = 0;
            // The total matches the steps reported in one run: one per value when normalizing, one
            // after the map reset, one per value when scaling, one after clearing the bitmap in
            // createImage, and one per value when stamping. With 1000 values that is 3002.
            _totalWorkAmount = Session.Values.Count + 1 + Session.Values.Count + 1 + Session.Values.Count;
            StartWorkerThread();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            if (!IsReady)
            {
                e.Graphics.Clear(Color.White);
                DrawWorkStatus(e.Graphics, _statusDisplayFont, _currentWorkStep, _totalWorkAmount);
                return;
            }

            Rectangle displayRectangle;
            // When printing, the clip rectangle gives the target area instead of the control's own
            // display rectangle.
            if (IsPrinting)
                displayRectangle = e.ClipRectangle;
            else
                displayRectangle = DisplayRectangle;

            var coordSystemRect = calcCenterRect(displayRectangle);
            e.Graphics.Clear(Color.White);
            drawBG(e.Graphics, coordSystemRect);
            // The bitmap is stretched into the centred coordinate-system rectangle; the lock keeps
            // the worker from writing the bitmap while it is drawn.
            lock (_bmpLocker)
            {
                e.Graphics.DrawImage(_bmp, coordSystemRect);
            }
            drawCoordSystem(e.Graphics, coordSystemRect);
            coordSystemRect = drawLegend(e.Graphics, displayRectangle);
        }

        /// <summary>
        /// Builds a header row plus up to ColorStep rows. Each row is labelled with a percentage
        /// range of the session's samples and shows a swatch of the colour a pixel reaches after
        /// that many hits. Row height and margins come from the measured height of "X", and the
        /// returned rectangle is the one passed in.
        /// </summary>
        private Rectangle drawLegend(Graphics g, Rectangle displayRectangle)
        {
            if (_showLegend)
            {
                SizeF s = g.MeasureString("X", Font);

                int x = displayRectangle.Left + (int)s.Height / 2;
                int y = displayRectangle.Top + (int)s.Height / 2;
                int rectSize = (int)s.Height;

                List<string> strs = new List<string>();
                strs.Add(Resource.S_StatsDisplay_DensityGraph_LegendHeader);

                float realSecs = (float)Session.Duration.TotalSeconds;

                // The sample count is taken as 125 per second of session duration, the same factor
                // createImage uses.
                float count = (float)125 * (float)realSecs;

                // Gradient index gained per hit, equal to colorStepAmount in createImage; a
                // DensityColouringSpeed of 200 halves this step, so twice as many hits are needed
                // to reach the end of the gradient.
                float sekPerColor = (float)_colorGradient.Length / (count * (Settings.Default.DensityColouringSpeed / 100f));

                // Each row spans 2.5 % of the sample count.
                float sekInkr = count * 0.025f;

                List<Color> legendColors = new List<Color>();

                // Legende:
                for (int i = 0; i < ColorStep; i++)
                {
                    float sek = sekInkr * (float)i;
                    string strXSekToS1;
                    {
                        // Row bounds are percentages: row i covers 2.5·i to 2.5·(i+1), so i = 2
                        // gives 5.0 to 7.5.
                        double vonSek = Math.Round((double)(sek / count * 100), 1);
                        double bisSek = Math.Round((double)((sek + sekInkr) / count * 100), 1);
                        // When the upper bound would push the index past the gradient's end, the
                        // row uses the open-ended format with only its lower bound.
                        if ((sek + sekInkr) * sekPerColor <= _colorGradient.Length)
                        {
                            strXSekToS1 = string.Format(Resource.S_StatsDisplay_DensityGraph, vonSek, bisSek);
                        }
                        else
                        {
                            strXSekToS1 = string.Format(Resource.S_StatsDisplay_DensityGraph_Legend2, vonSek);
                        };
                    }
                    strs.Add(strXSekToS1);
                    s = g.MeasureString(strXSekToS1, Font);

                    // If even the lower bound lies past the gradient, the loop stops; that row's
                    // text is already in strs but it has no colour.
                    float index = sek * sekPerColor;
                    if (index > _colorGradient.Length)
                        break;
                    Color legendColor;
                    if (index < 0)
                    {
                        legendColor = _colorGradient[0];
                    }
                    else
                    {
                        // Same lookup as drawSinglePoint: the index plus ColorStep, capped at the
                        // last gradient entry.
                        legendColor = _colorGradient[(int)Math.Min(index + ColorStep, _colorGradient.Length - 1)];
                    }

                    legendColors.Add(legendColor);
                }

                float maxWidth = 0;
                // Width of the widest row, counting the swatch column for every row after the
                // header.
                for (int iStr = 0; iStr < strs.Count; iStr++)
                {
                    string str = strs[iStr];
                    int columnSize = 0;
                    if (iStr > 0)
                        columnSize = rectSize;

                    if (g.MeasureString(str, Font).Width > maxWidth)
                        maxWidth = g.MeasureString(str, Font).Width + columnSize;
                }

                if (_isLeft)
                {
                    // The legend moves to the right edge, keeping a margin of half the height of
                    // the last measured string.
                    x = displayRectangle.Left + displayRectangle.Width - (int)(maxWidth + (int)s.Height / 2);
                }

                for (int iStr = 0; iStr < strs.Count; iStr++)
                {
                    string str = strs[iStr];
                    s = g.MeasureString(str, Font);

                    int columnSize = 0;
                    if (iStr > 0)
                        columnSize = rectSize;
                    // The half-transparent white backing keeps the text readable over the image.
                    g.FillRectangle(new SolidBrush(Color.FromArgb(127, Color.White)), x, y, s.Width + columnSize, s.Height);

                    if (iStr > 0)
                    {
                        // Row iStr uses colour iStr - 1 because row 0 is the header; a row left
                        // without a colour by the early break above gets a red swatch from the
                        // catch.
                        try
                        {
                            g.FillRectangle(new SolidBrush(legendColors[iStr - 1]), x + 2, y + 2, rectSize - 4, rectSize - 4);
                        }
                        catch (Exception)
                        {
                            g.FillRectangle(Brushes.Red, x + 2, y + 2, rectSize - 4, rectSize - 4);
                        }
                    }
                    g.DrawString(str, Font, Brushes.Black, x + columnSize, y);

                    y += (int)s.Height;
                }
            }
            return displayRectangle;
        }

        /// <summary>
        /// Stamps one circle centred on pt. For each pixel inside it, the pixel's index in
        /// _colorIndexMap rises by colorStepAmount, capped at the last gradient entry, and the
        /// pixel is painted with the colour of its index before this hit plus ColorStep. Pixels
        /// with a negative index get the first gradient colour. Example with colorStepAmount 0.5:
        /// hits one and two paint entry 0, and the third hit reads index 0 and paints entry 5.
        /// </summary>
        public static void drawSinglePoint(PointF pt, float colorStepAmount, int CircleDiam, Point[] _circleBounds, ref float[][] _colorIndexMap, Color[] _colorGradient,ref Bitmap _bmp)
        {
            // Top-left corner of the circle's bounding square; circle row k lies on bitmap row
            // offset.Y + k.
            Point offset = new Point((int)pt.X - (CircleDiam / 2), (int)pt.Y - (CircleDiam / 2));
            int y = offset.Y - 1;
            foreach (Point pg in _circleBounds)
            {
                y++;
                // Row and column limits use the map's outer and inner lengths in the opposite
                // order to its [x][y] indexing; they agree because the bitmap is square.
                if (y < 0 || y >= _colorIndexMap.Length)
                    continue;
                // The span is from offset.X + X up to but not including offset.X + Y, clipped to
                // the bitmap; rows with bounds (-1, -1) give an empty span.
                for (int x = Math.Max(offset.X + pg.X, 0); x < Math.Min(offset.X + pg.Y, _colorIndexMap[y].Length - 1); x++)
                {
                    float oldFarbindex = _colorIndexMap[x][y];
                    _colorIndexMap[x][y] = Math.Min(_colorGradient.Length - 1, _colorIndexMap[x][y] + colorStepAmount);
                    Color farbe;
                    if (oldFarbindex < 0)
                    {
                        farbe = _colorGradient[0];
                    }
                    else
                    {
                        farbe = _colorGradient[(int)Math.Min(oldFarbindex + ColorStep, _colorGradient.Length - 1)];
                    }
                    _bmp.SetPixel(x, y, farbe);
                }
            }
        }

        /// <summary>
        /// Clears the bitmap to transparent, stamps every converted point under both locks, and on
        /// an uncancelled run sets IsReady and frees the session's values.
        /// </summary>
        private void createImage()
        {
            lock (_bmpLocker)
            {
                using (Graphics g = Graphics.FromImage(_bmp)) g.Clear(Color.Transparent);
            }
            increaseWorkStep(1);
            if (this.Worker.CancelPending)
                return;

            // Example: at 10 s and a speed setting of 100, the step is the gradient length divided
            // by 1250, so a pixel reaches the last colour after about 1250 hits.
            float colorStepAmount = (float)(_colorGradient.Length / (125 * this.Session.Duration.TotalSeconds * (Settings.Default.DensityColouringSpeed / 100f)));

            lock (_graphDataLocker)
            {
                lock (_bmpLocker)
                {
                    foreach (PointF pt in _graphData)
                    {
                        drawSinglePoint(pt, colorStepAmount, CircleDiam, _circleBounds, ref _colorIndexMap, _colorGradient, ref _bmp);
                        increaseWorkStep(1);
                        if(this.Worker.CancelPending)
                            return;
                    }
                }
            }
            // A cancelled run returns before this point and never sets IsReady; a finished run
            // always requests a repaint here.
            if (!this.Worker.CancelPending)
            {
                IsReady = true;
                Session.FreeValues();
            }
            Invalidate();
        }

        /// <summary>
        /// Clears IsReady first, so any paint during a run shows progress. The status display is
        /// refreshed at most once per ten single steps, or at once for a step above 10.
        /// </summary>
        private void increaseWorkStep(int amount)
        {
            IsReady = false;
            if (this.Worker.CancelPending)
                return;
            _currentWorkStep += amount;
            if (HandleCreated)
                if (_currentWorkStep % 10 == 0 || amount > 10)
                    Invalidate();
        }

        /// <summary>
        /// Starting the first run here, once the handle exists, lets increaseWorkStep's Invalidate
        /// calls reach the control.
        /// </summary>
        protected override void OnHandleCreated(EventArgs e)
        {
            this._isCreatingHandle = true;
            base.OnHandleCreated(e);
            this.OnZoomChanged();
            this._isCreatingHandle = false;
        }

        /// <summary>
        /// Steps the hue down from startColor's by StepWidth, wrapping from 0 back to 1, until it
        /// is within StepWidth of endColor's hue; saturation and lightness stay those of
        /// startColor. The array length is therefore about the hue distance divided by StepWidth,
        /// and equal hues give an empty array.
        /// </summary>
        static public Color[] createColorGradient(Color startColor, Color endColor)
        {
            List<Color> colors = new List<Color>();

            HSLColor hsl1 = (HSLColor)startColor;
            HSLColor hsl2 = (HSLColor)endColor;

            HSLColor cur = hsl1;
            while (Math.Abs(cur.Hue - hsl2.Hue) > StepWidth)
            {
                colors.Add((Color)cur);
                if ((cur.Hue = cur.Hue - StepWidth) <= 0)
                    cur.Hue = 1;
            }
            return colors.ToArray();
        }

        /// <summary>
        /// Layout is [x][y]; every entry starts at -1, the untouched value that drawSinglePoint
        /// checks for.
        /// </summary>
        static public float[][] createEmptyColorIndexMap(Size size)
        {
            float[][] colorIndexMap = new float[size.Width][];
            for (int x = 0; x < size.Width; x++)
            {
                colorIndexMap[x] = new float[size.Height];
                for (int y = 0; y < size.Height; y++)
                    colorIndexMap[x][y] = -1;
            }
            return colorIndexMap;
        }

        /// <summary>
        /// Rasterizes a black filled ellipse on a white diameter-by-diameter bitmap and records,
        /// for each row, the first black column as X and the first white column after it as Y. A
        /// row that stays black to the right edge gets Y = diameter - 1, and a row with no black
        /// pixel keeps (-1, -1) from new Point(-1).
        /// </summary>
        static public Point[] createCircleBounds(int diameter)
        {
            Point[] circleBounds = new Point[diameter];
            Bitmap colorGradient = null;

            colorGradient = new Bitmap(diameter, diameter);
            Graphics.FromImage(colorGradient).Clear(Color.White);
            for (int y = 0; y < diameter; y++)
                circleBounds[y] = new Point(-1);

            Graphics.FromImage(colorGradient).FillEllipse(Brushes.Black, 0, 0, diameter, diameter);

            for (int y = 0; y < diameter; y++)
            {
                for (int x = 0; x < diameter; x++)
                {
                    Color c = colorGradient.GetPixel(x, y);
                    if (c.ToArgb() == Color.Black.ToArgb() && circleBounds[y].X == -1)
                        circleBounds[y].X = x;
                    else if (c.ToArgb() == Color.White.ToArgb() && circleBounds[y].X != -1 && circleBounds[y].Y == -1)
                        circleBounds[y].Y = x;
                    else if (x == diameter - 1 && circleBounds[y].X != -1 && circleBounds[y].Y == -1)
                        circleBounds[y].Y = x;
                }
            }
            return circleBounds;
        }
    }
}
