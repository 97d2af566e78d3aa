/*
 * Abstract base panel for a statistics view that computes its content on a background Worker and
 * then paints it over a zoomable ring background with an axis crosshair and scaled tick labels.
 * Subclasses supply Worker_DoWork and their own painting, while the base manages readiness, zoom
 * and the right-click zoom menu. Zoom flows from the menu's CheckedChanged handler or SetZoomLevel
 * into the Zoom property. Once the handle exists, that property calls the OnZoomChanged hook,
 * invalidates and raises ZoomChanged. createBitMap renders synchronously into a bitmap, while
 * Print waits until IsReady and then paints into the given Graphics with IsPrinting set.
 */
using System;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using NormeZo.Printing;

namespace NormeZo
{
    [DebuggerDisplay(@"{GetType().Name,nq}")]
    public abstract partial class StatScreen : Panel, NormeZo.Printing.IPrintable
    {

        #region Properties
        public StatsDisplayMode Mode { get; protected set; }

        public int Position { get; protected set; }

        public bool IsPrinting { get; set; }

        /// <summary>
        /// Setting true while a session is present calls Session.FreeValues before the flag
        /// changes. Setting false never touches the session.
        /// </summary>
        public bool IsReady
        {
            get
            {
                return _isReady;
            }
            protected set
            {
                if (value && Session != null) Session.FreeValues();
                _isReady = value;
            }
        }

        public Worker Worker { get; protected set; }

        /// <summary>
        /// Set true in OnHandleCreated and false in Dispose. The Zoom setter only notifies and
        /// redraws while it is true.
        /// </summary>
        public bool HandleCreated { get; private set; }

        public ReadingSession Session { get; protected set; }

        public ReadingScript Script { get; protected set; }

        /// <summary>
        /// Computed by CalcAutoZoom and may be zero, so callers clamp it with Math.Max(..., 1).
        /// </summary>
        public float AutoZoomLevel { get; protected set; }

        public event EventHandler ZoomChanged;
        /// <summary>
        /// Before the handle exists, only the value is stored, so zoom can be set during setup
        /// without invalidating or raising events.
        /// </summary>
        public float Zoom 
        {
            get
            {
                return _zoom;
            }
            protected set
            {
                _zoom = value;
                if (HandleCreated)
                {
                    this.OnZoomChanged();
                    
                    this.Invalidate();
                    if (ZoomChanged != null) ZoomChanged(this, new EventArgs());
                }
            }
        }

        #endregion
        #region Variables
      
        private readonly Pen _pBG = new Pen(Color.LightCoral, 2f);
        /// <summary>
        /// Index 0 fills the alternate zoom rings and the progress pie. Index 1 fills the whole
        /// background first.
        /// </summary>
        private readonly Brush[] _brBG = new Brush[] { new SolidBrush(Color.FromArgb(220, 230, 241)), new SolidBrush(Color.WhiteSmoke) };
        private bool _isReady; //if true the screen can be drawn, otherwise it must calculate first.
        private float _zoom;
        private Bitmap _bg;

        /// <summary>
        /// Margin subtracted from half the session bounds in CalcAutoZoom, so the outermost reading
        /// sits that far inside the edge.
        /// </summary>
        protected const int InvalidateThreshold = 10;
        #endregion
        #region Constructors
        public StatScreen()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            // Uses the same family and style as the program's standard font, at 90% of its size.
            this.Font = new System.Drawing.Font(Program.StandardFont.FontFamily, Program.StandardFont.Size * 0.90f, Program.StandardFont.Style);

            this._statScreensToolTips = new System.Windows.Forms.ToolTip();
            // A square bitmap whose side is the primary screen's width; it is released in Dispose.
            _bg = new Bitmap(Screen.PrimaryScreen.Bounds.Width, Screen.PrimaryScreen.Bounds.Width);
            Graphics gr = Graphics.FromImage(_bg);

            IsReady = false;
            // The worker is bound to the abstract Worker_DoWork, so the subclass's calculation
            // runs when StartWorkerThread starts it.
            Worker = new Worker(Worker_DoWork);
            HandleCreated = false;


            // Add zoom buttons
            ContextMenuStrip c = new ContextMenuStrip();
            string Zoom = Resource.S_StatsDisplay_Zoom;
            ToolStripMenuItem tsmiZoom = new ToolStripMenuItem(Zoom);
            // The menu item's Name equals the resource text, which is the key
            // SetZoomLevel(ZoomLevels) uses to find it again.
            tsmiZoom.Name = tsmiZoom.Text = Zoom;
            foreach (ZoomLevels l in Enum.GetValues(typeof(ZoomLevels)))
            {
                float zoom = ((int)(l));

                ToolStripMenuItem tsmi = new ToolStripMenuItem(l.ToString());
                // Name stays the enum name even when Text is localized, because SetZoomLevel looks
                // items up by that name.
                tsmi.Name = l.ToString();
                tsmi.Text = Program.Resource.GetString("S_StatsDisplay_Zoom_" + l.ToString(), Program.Culture) ?? l.ToString();
                tsmi.Tag = zoom;    // if i.e. l is ZoomLevels.x2 then zoom == (float)((int)l) means zoom == 2 then.
                tsmi.CheckOnClick = true;
                // CheckOnClick, together with the handler that unchecks siblings, makes the
                // submenu behave like a radio group.
                tsmi.CheckedChanged += new EventHandler(tsmi_CheckedChanged);
                tsmiZoom.DropDownItems.Add(tsmi);
            }
            c.Items.Add(tsmiZoom);
            ContextMenuStrip = c;

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Reset first so that IsReady reads false on a disposed screen.
                IsReady = false;
                if (_statScreensToolTips != null) _statScreensToolTips.Dispose();
                if (_bg != null) _bg.Dispose();
                HandleCreated = false;
                if (ContextMenuStrip != null) ContextMenuStrip.Dispose();
                if (Worker != null) Worker.Dispose();

                for (int i = 0; i < Controls.Count; i++)
                {
                    Control cont = Controls[i];
                    // Each child is disposed in its own try block, so an exception from one does
                    // not stop the rest or the base Dispose.
                    try
                    {
                        cont.Dispose();
                    }
                    catch
                    {
                    }
                }
            }
            try
            {
                base.Dispose(disposing);
            }
            catch { }

            // Forces a full collection on every Dispose call, whether or not disposing is true,
            // and then waits for it where the runtime supports that.
            GC.Collect();
            try { GC.WaitForFullGCComplete(); } catch (NotImplementedException) { } // Mono has no full-GC notification
        }
        // For creating image out of the page so that it can be printed
        internal Bitmap createBitMap(int width, int height)
        {
            // Resizing the panel first makes the paint below cover the requested size.
            Width = width;
            Height = height;
            CalcAutoZoom();
            // Sets Zoom directly at the auto level, but never below 1, bypassing the menu.
            SetZoomLevel(Math.Max(AutoZoomLevel, 1));
            // Runs the calculation synchronously on the calling thread instead of through the
            // Worker, so it has returned before painting starts.
            Worker_DoWork();
            Bitmap image = new Bitmap(Width, Height);
            Graphics gr = Graphics.FromImage(image);
            OnPaint(gr, new Rectangle(0, 0, Width, Height));
            // The caller owns the returned bitmap.
            return image;
        }

        #endregion

        #region Methods
        public abstract void Worker_DoWork();

        /// <summary>
        /// Finds the largest horizontal and vertical offset of any session value from the centre of
        /// Session.Bounds. It then picks the zoom that fits the larger offset inside half the
        /// bounds less InvalidateThreshold, truncated to an integer. Example: width 600 and a
        /// largest X offset of 70 (not smaller than the Y offset) give (300 - 10) / 70 = 4.14, so
        /// AutoZoomLevel is 4. An offset beyond 290 gives 0.
        /// </summary>
        public virtual void CalcAutoZoom()
        {
            PointF center = new PointF(Session.Bounds.Left + Session.Bounds.Width / 2, Session.Bounds.Top + Session.Bounds.Height / 2);
            float maxRadiusX = 0;
            float maxRadiusY = 0;

            foreach (PointF pt in Session.Values)
            {
                if (Math.Abs(pt.X - center.X) > maxRadiusX)
                    maxRadiusX = Math.Abs(pt.X - center.X);
                if (Math.Abs(pt.Y - center.Y) > maxRadiusY)
                    maxRadiusY = Math.Abs(pt.Y - center.Y);
            }
            // No reading off the centre (or none at all) leaves nothing to fit: 100%.
            if (maxRadiusX == 0 && maxRadiusY == 0)
                AutoZoomLevel = 1;
            else if (maxRadiusX >= maxRadiusY)
                AutoZoomLevel = (int)((Session.Bounds.Width / 2 - InvalidateThreshold) / maxRadiusX);
            else
                AutoZoomLevel = (int)((Session.Bounds.Height / 2 - InvalidateThreshold) / maxRadiusY);
        }

        protected virtual void DrawWorkStatus(Graphics gr, Font font, int workStep, int maxWorkStep)
        {
            // Inflating by minus a sixth on each side shrinks the centred square to two thirds of
            // its size, e.g. from 300 to 200 pixels.
            Rectangle r = calcCenterRect(DisplayRectangle);
            r.Inflate(-r.Width / 6, -r.Height / 6);
            // The pie grows clockwise from the top (270 degrees in GDI+). Dividing by maxWorkStep
            // + 1 keeps it below a full circle: step 3 of 5 gives 3 / 6 × 360 = 180 degrees.
            float angle = (((float)workStep) / ((float)maxWorkStep + 1)) * 360;
            gr.FillPie(_brBG[0], r, 270, angle);
            // When both counters are zero, the generic working text is shown instead of a step
            // count.
            string text = (workStep == 0 && maxWorkStep == 0 ? Resource.S_StatScreen_Working : String.Format("{0}/{1}", workStep, maxWorkStep));
            SizeF sizeText = gr.MeasureString(text, font);
            gr.DrawString(text, Font, Brushes.Black, DisplayRectangle.Width / 2 - sizeText.Width / 2, (r.Bottom + 5) + sizeText.Height);
        }

        protected virtual void StartWorkerThread()
        {
            // Without a worker, the call does nothing and IsReady keeps its value.
            if (Worker == null) return;
            IsReady = false;
            // Blocks the calling thread, polling every 25 ms, until a previous run has finished.
            while (Worker.IsBusy)
                Thread.Sleep(25);
            Worker.Start();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            // Stops any running calculation before the window handle goes away.
            Worker.Cancel();
            base.OnHandleDestroyed(e);
        }

        private void tsmi_CheckedChanged(object sender, EventArgs e)
        {
            ToolStripMenuItem clickedItem = (ToolStripMenuItem)sender;
            // Unchecking an item, including the sibling unchecks done below, re-enters this
            // handler and returns here.
            if (!clickedItem.Checked) return;
            ToolStripMenuItem dropDownParent = (ToolStripMenuItem)clickedItem.OwnerItem;

            // The tag holds the level's integer value as a float. A tag of zero or less falls back
            // to the auto level, clamped to at least 1.
            if ((float)clickedItem.Tag > 0)
                Zoom = (float)clickedItem.Tag;
            else
                Zoom = Math.Max(AutoZoomLevel, 1);
            for (int i = 0; i < dropDownParent.DropDownItems.Count; i++)
            {
                ToolStripMenuItem item = (ToolStripMenuItem)dropDownParent.DropDownItems[i];
                if (clickedItem == item) continue;
                item.Checked = false;
            }

             // Zoom's setter already calls OnZoomChanged once the handle exists, so the hook runs
             // a second time here.
             this.OnZoomChanged();
        }

        /// <summary>
        /// Checking the item raises CheckedChanged, which sets Zoom. If the item is already
        /// checked, nothing is raised and Zoom stays as it is.
        /// </summary>
        public void SetZoomLevel(ZoomLevels zl)
        {
            if (ContextMenuStrip == null) return;
            ((ToolStripMenuItem)((ToolStripMenuItem)ContextMenuStrip.Items.Find(Resource.S_StatsDisplay_Zoom, false)[0]).DropDownItems.Find(zl.ToString(), false)[0]).Checked = true;
        }
        /// <summary>
        /// Sets Zoom without updating the menu's check marks.
        /// </summary>
        public void SetZoomLevel(float zl)
        {
            Zoom = zl;
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The flag is set before zooming so the Zoom setter notifies and redraws. Auto zoom is
            // computed before the Auto item is selected so that item applies the new level.
            HandleCreated = true;
            CalcAutoZoom();
            SetZoomLevel(ZoomLevels.Auto);
        }

        protected virtual void OnZoomChanged()
        { }

        /// <summary>
        /// Fills dispRect, then draws one filled circle per zoom level and alternates the two band
        /// brushes. Each radius is half the width, divided by the level's value and multiplied by
        /// Zoom, and later circles cover earlier ones where they overlap. Example: width 600, level
        /// 2 and Zoom 1 give radius 150; at Zoom 2 it becomes 300 and reaches the edge.
        /// </summary>
        protected virtual void drawBG(Graphics gr, Rectangle dispRect)
        {
            Point center = new Point(dispRect.Left + dispRect.Width / 2, dispRect.Top + dispRect.Height / 2);

            //Draw zero pointer
            gr.DrawEllipse(Pens.Red, center.X - 2, center.Y - 2, 3, 3);

            ZoomLevels[] zl = (ZoomLevels[])(Enum.GetValues(typeof(ZoomLevels)));
            int colorCounter = 0;
            gr.FillRectangle(_brBG[1], dispRect);
            Brush bgZoomColor = _brBG[0];
            for (int i = 0; i < zl.Length; ++i)
            {
                float range = (int)(zl[i]);
                int radius = (int)((dispRect.Width / 2d / range) * Zoom);

                // Only the pass whose level equals Zoom picks a band brush, and every other pass
                // resets to white. The margin colour therefore comes from the last level alone.
                if (range == Zoom)
                {
                    bgZoomColor = _brBG[(colorCounter + 1) % 2];
                }
                else
                {
                    bgZoomColor = Brushes.White;
                }
                gr.FillEllipse(_brBG[colorCounter % 2], center.X - radius, center.Y - radius, 2 * radius, 2 * radius);
                colorCounter++;
            }

            RectangleF fillRect;
            // While printing, the margins are measured against dispRect itself. On screen they are
            // measured against the panel's DisplayRectangle, whose parts outside dispRect get
            // filled.
            if (IsPrinting)
            {
                fillRect = dispRect;
            }
            else
            {
                fillRect = DisplayRectangle;
            }
            if (fillRect.Width > dispRect.Width)
            {
                gr.FillRectangle(bgZoomColor, fillRect.Left, fillRect.Top, dispRect.Left - fillRect.Left, fillRect.Height);
                gr.FillRectangle(bgZoomColor, dispRect.Right, fillRect.Top, fillRect.Right - dispRect.Right, fillRect.Height);
            }
            if (fillRect.Height > dispRect.Height)
            {
                gr.FillRectangle(bgZoomColor, fillRect.Left, fillRect.Top, fillRect.Width, dispRect.Top - fillRect.Top);
                gr.FillRectangle(bgZoomColor, fillRect.Left, dispRect.Bottom, fillRect.Width, fillRect.Bottom - dispRect.Bottom);
            }


            // The zoom label sits half a line in from the right and one and a half lines above the
            // bottom of fillRect.
            string text = String.Format("{0}: x{1}", "Zoom", Zoom);
            gr.DrawString(text, Font, Brushes.Black, fillRect.Right - gr.MeasureString(text, Font).Width - Font.Height / 2, fillRect.Bottom - 3 * Font.Height / 2);
        }

        /// <summary>
        /// Returns the largest square centred in displayRect; for example, 800 × 600 at the origin
        /// gives a 600 square at X 100.
        /// </summary>
        protected virtual Rectangle calcCenterRect(Rectangle displayRect)
        {
            Rectangle ret = new Rectangle();
            if (displayRect.Width >= displayRect.Height)
            {
                ret.Width = ret.Height = displayRect.Height;
                ret.X = displayRect.Left + displayRect.Width / 2 - ret.Width / 2;
                ret.Y = displayRect.Top;
            }
            else
            {
                ret.Width = ret.Height = displayRect.Width;
                ret.Y = displayRect.Top + displayRect.Height / 2 - ret.Height / 2;
                ret.X = displayRect.Left;
            }
            return ret;
        }

        protected virtual void drawCoordSystem(Graphics gr, Rectangle dispRect)
        {
            Pen rulerColor = Pens.DarkSlateGray;
            Brush fontColor = Brushes.DarkSlateGray;
            //draw axis (crosshair)
            gr.DrawLine(rulerColor, dispRect.Left, dispRect.Top + dispRect.Height / 2, dispRect.Left + dispRect.Width, dispRect.Top + dispRect.Height / 2);
            gr.DrawLine(rulerColor, dispRect.Left + dispRect.Width / 2, dispRect.Top, dispRect.Left + dispRect.Width / 2, dispRect.Top + dispRect.Height);
            //draw axis labels
            Rectangle bounds = Session.Bounds;
            // Each tick value is the bounds offset at k/6 of the width from the centre, divided by
            // Zoom. The k = 5 value decides the number format for all labels.
            double tmpText=(bounds.Left + bounds.Width * 5/6d - bounds.Width / 2) * 1d /Zoom;
            double tmpConvert = Program.ConvertMillimeter(tmpText);

            string formatString = "N0";
            if (tmpConvert < 19)
            {
                // Values under 19 in the display unit get one decimal; larger ones get none.
                formatString = "N1";
            }

            // Example: Left 0, Width 600 and Zoom 2 give (0 + 100 - 300) / 2 = -100 before
            // conversion. Note that bounds.Width / 2 is integer division.
            string sxm1 = (Program.ConvertMillimeter((bounds.Left + bounds.Width  * 1 / 6d - bounds.Width / 2) * 1d / Zoom)).ToString(formatString);
            int xm1 = (int)(dispRect.Left + dispRect.Width  * 1 / 6d);

            
            string sxm2 = (Program.ConvertMillimeter((bounds.Left + bounds.Width  * 2 / 6d - bounds.Width / 2) * 1d / Zoom)).ToString(formatString);
            int xm2 = (int)(dispRect.Left + dispRect.Width  * 2 / 6d);


            string sxm3 = (Program.ConvertMillimeter((bounds.Left + bounds.Width  * 3 / 6d - bounds.Width / 2) * 1d / Zoom)).ToString(formatString);


            string sxm4 = (Program.ConvertMillimeter((bounds.Left + bounds.Width  * 4 / 6d - bounds.Width / 2) * 1d / Zoom)).ToString(formatString);
            int xm4 = (int)(dispRect.Left + dispRect.Width  * 4 / 6d);


            string sxm5 = (Program.ConvertMillimeter((bounds.Left + bounds.Width  * 5 / 6d - bounds.Width / 2) * 1d / Zoom)).ToString(formatString);//Conversion is Here.
            int xm5 = (int)(dispRect.Left + dispRect.Width  * 5 / 6d);

            // Y values are negated so that labels above the centre are positive, since screen Y
            // grows downwards.
            string sym1 = (Program.ConvertMillimeter((bounds.Top + bounds.Height * 1 / 6d - bounds.Height / 2) * -1d / Zoom)).ToString(formatString);
            int ym1 = (int)(dispRect.Top + dispRect.Height * 1 / 6d);

            string sym2 = (Program.ConvertMillimeter((bounds.Top + bounds.Height * 2 / 6d - bounds.Height / 2) * -1d / Zoom)).ToString(formatString);
            int ym2 = (int)(dispRect.Top + dispRect.Height * 2 / 6d);

            string sym4 = (Program.ConvertMillimeter((bounds.Top + bounds.Height * 4 / 6d - bounds.Height / 2) * -1d / Zoom)).ToString(formatString);
            int ym4 = (int)(dispRect.Top + dispRect.Height * 4 / 6d);

            string sym5 = (Program.ConvertMillimeter((bounds.Top + bounds.Height * 5 / 6d - bounds.Height / 2) * -1d / Zoom)).ToString(formatString);
            int ym5 = (int)(dispRect.Top + dispRect.Height * 5 / 6d);

            // Half-length in pixels of each tick, also used as the offset of labels from the axes.
            int dcm = 5;
            if (Program.ShowUnits)
            {
                gr.DrawString("[" + Program.LengthUnit + "]", Font, fontColor, dispRect.Left + dispRect.Width / 2 + dcm, dispRect.Top);
                gr.DrawString("[" + Program.LengthUnit + "]", Font, fontColor, dispRect.Left + dispRect.Width - (5 * dcm), dispRect.Top + dispRect.Height / 2 + dcm);
            }

            //Draw ticks for X axis
            gr.DrawLine(rulerColor, xm1, dispRect.Top + dispRect.Height / 2 - dcm, xm1, dispRect.Top + dispRect.Height / 2 + dcm);
            gr.DrawString(sxm1, Font, fontColor, xm1, dispRect.Top + dispRect.Height / 2 + dcm);
            gr.DrawLine(rulerColor, xm2, dispRect.Top + dispRect.Height / 2 - dcm, xm2, dispRect.Top + dispRect.Height / 2 + dcm);
            gr.DrawString(sxm2, Font, fontColor, xm2, dispRect.Top + dispRect.Height / 2 + dcm);

            //Draw ticks for additional X axis
            gr.DrawLine(rulerColor, xm4, dispRect.Top + dispRect.Height / 2 - dcm, xm4, dispRect.Top + dispRect.Height / 2 + dcm);
            gr.DrawString(sxm4, Font, fontColor, xm4, dispRect.Top + dispRect.Height / 2 + dcm);
            gr.DrawLine(rulerColor, xm5, dispRect.Top + dispRect.Height / 2 - dcm, xm5, dispRect.Top + dispRect.Height / 2 + dcm);
            gr.DrawString(sxm5, Font, fontColor, xm5, dispRect.Top + dispRect.Height / 2 + dcm);

            //Draw ticks for Y axis
            gr.DrawLine(rulerColor, dispRect.Left + dispRect.Width / 2 - dcm, ym1, dispRect.Left + dispRect.Width / 2 + dcm, ym1);
            gr.DrawString(sym1, Font, fontColor, dispRect.Left + dispRect.Width / 2 + dcm, ym1);
            gr.DrawLine(rulerColor, dispRect.Left + dispRect.Width / 2 - dcm, ym2, dispRect.Left + dispRect.Width / 2 + dcm, ym2);
            gr.DrawString(sym2, Font, fontColor, dispRect.Left + dispRect.Width / 2 + dcm, ym2);
            //Draw ticks for additional Y axis

            gr.DrawLine(rulerColor, dispRect.Left + dispRect.Width / 2 - dcm, ym4, dispRect.Left + dispRect.Width / 2 + dcm, ym4);
            gr.DrawString(sym4, Font, fontColor, dispRect.Left + dispRect.Width / 2 + dcm, ym4);


            gr.DrawLine(rulerColor, dispRect.Left + dispRect.Width / 2 - dcm, ym5, dispRect.Left + dispRect.Width / 2 + dcm, ym5);
            gr.DrawString(sym5, Font, fontColor, dispRect.Left + dispRect.Width / 2 + dcm, ym5);


            // The centre value is written at the crosshair without a tick mark.
            gr.DrawString(sxm3, Font, fontColor, dispRect.Left + dispRect.Width / 2, dispRect.Top + dispRect.Height / 2);
        }

        #region Print Support

        /// <summary>
        /// Wraps a Graphics and rectangle in PaintEventArgs so the print and bitmap paths reuse the
        /// normal OnPaint.
        /// </summary>
        public void OnPaint(Graphics gr, Rectangle r)
        {
            PaintEventArgs e = new PaintEventArgs(gr, r);
            OnPaint(e);
        }

        public virtual void Print(PrintElement element)
        {
            // IsPrinting is true only while AddStatScreen runs, so drawBG uses dispRect for
            // margins during that call.
            IsPrinting = true;
            element.AddStatScreen(this);
            IsPrinting = false;
        }

        /// <summary>
        /// Starts the calculation if needed, then blocks the calling thread, polling every 100 ms,
        /// until the screen is ready; data and notes handle the thread's messages meanwhile.
        /// </summary>
        public virtual void Print(Graphics gr, Rectangle displayRectangle, PrintEngine engine)
        {
            // Wait until the StatScreen is ready (not yet printing, so that the paints handled meanwhile
            // do not wait for it)
            if (!IsReady && !Worker.IsBusy) StartWorkerThread();
            while (!IsReady)
            {
                // Data and notes become ready through Invoke onto this thread, so its messages are
                // handled meanwhile.
                if (this is StatScreen_Data || this is StatScreen_Notes) Application.DoEvents();
                Thread.Sleep(100);
            }
            IsPrinting = true;


            // The base DoPrint paints through OnPaint into displayRectangle, and subclasses can
            // override it.
            DoPrint(gr, displayRectangle, engine);


            IsPrinting = false;
        }

        public virtual void DoPrint(Graphics gr, Rectangle displayRectangle, PrintEngine engine)
        {
            OnPaint(new PaintEventArgs(gr, displayRectangle));
        }

        public virtual float CalculatePrintHeight(PrintEngine engine, Graphics gr)
        {
            // The base returns -1 instead of a measured height; subclasses override it when they
            // have one.
            return -1;
        }

        #endregion
        #endregion
    }
}
