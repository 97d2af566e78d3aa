/*
 * Draws a one-page balance report for a reading script, in four stacked parts: a table of
 * per-session values, a bar chart per session, and, for four-step protocols, a tumble-risk scale
 * and two Romberg quotient scales. The statistics are built by Worker_DoWork, which runs once the
 * window handle exists, then sets IsReady and invalidates. OnPaint shows the work status until
 * then. After that it lays out the sections top to bottom: each paint method gets a rectangle and
 * returns the y coordinate where the next section may start. On screen, OnPaint redraws with a
 * smaller font for as long as the sections run past the bottom.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;


namespace NormeZo
{
    /// <summary>
    /// Anzeige einer Balance-Analyse, mit Vier-Stufen-Auswertung
    /// </summary>
    class StatScreen_FourStepAnalysis : StatScreen
    {
        /// <summary>
        /// One entry per script session, filled from each session's Type by Worker_DoWork; it must
        /// match Script.Sessions in count before any paint method indexes it.
        /// </summary>
        string[] _sessionName = null;
        /// <summary>
        /// Built on the worker path and read by every paint method; it holds per-session averages
        /// and the PrsValue distributions behind the scales, so nothing may be painted before
        /// IsReady is set.
        /// </summary>
        ScriptStatistics _scriptStatistics;
        // The font OnPaint sets and draws with, kept apart from the control's Font: each change of
        // that asks for another paint, and the paints would never end.
        private new Font Font;

        /// <summary>
        /// Fills the parent, and repaints in full on every resize because each section's size is
        /// derived from the client area.
        /// </summary>
        public StatScreen_FourStepAnalysis(ReadingScript script)
        {
            this.Dock = DockStyle.Fill;
            this.ResizeRedraw = true;
            // Double buffering avoids flicker, since OnPaint clears the whole area and may redraw
            // it several times in one paint.
            this.DoubleBuffered = true;
            this.ContextMenu = null;

            // Set last, after the control styles, so the screen is fully configured before the
            // script is attached.
            Script = script;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The statistics exist only once the worker has run, so a screen closed before
                // that has nothing to release.
                if (_scriptStatistics != null)
                    _scriptStatistics.Dispose();
                _sessionName = null;
            }

            base.Dispose(disposing);
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            // The worker starts only once the window exists, so the Invalidate it ends with has a
            // window to repaint.
            StartWorkerThread();
        }

        /// <summary>
        /// Builds the statistics and session names that painting reads, then flags the screen ready
        /// and triggers a repaint.
        /// </summary>
        public override void Worker_DoWork()
        {
            // Sized before the statistics are built, so the array length always equals the session
            // count used by the paint loops.
            _sessionName = new string[Script.Sessions.Count];

            _scriptStatistics = new ScriptStatistics(Script);
            // Polls every 50 ms until the statistics report themselves complete; this blocks the
            // calling thread for as long as that takes.
            while (_scriptStatistics.IsReady == false)
            {
                System.Threading.Thread.Sleep(50);
            }

            for (int i=0; i<Script.Sessions.Count; i++)
            {
                _sessionName[i] = Script.Sessions[i].Type;
            }

            // A cancelled run leaves IsReady false, so OnPaint keeps showing the work status
            // instead of partial results.
            if (!Worker.CancelPending)
                IsReady = true;
            // Always called, cancelled or not; here it only invalidates, so the next paint shows
            // either the results or the status.
            OnZoomChanged();
        }

        /// <summary>
        /// Any zoom change simply triggers a full repaint, because the layout is recomputed from
        /// the client size on every paint.
        /// </summary>
        protected override void OnZoomChanged()
        {
            Invalidate();
        }

        /// <summary>
        /// The layout always fills the available area, so there is no zoom level to compute.
        /// </summary>
        public override void CalcAutoZoom()
        {
        }

        /// <summary>
        /// Picks a round tick spacing (1, 2 or 5 times a power of ten) so that ticks are at least
        /// pxTicsMinDiff pixels apart over pxWidth pixels, but never finer than maxPrecision.
        /// Example: range 0..40 over 200 px with 28 px minimum gives 7 ticks and a raw spacing of
        /// 5.71, rounded down to 5, then raised to the floor of 10. nbMaxYTics is returned as well,
        /// but the callers here use only the spacing.
        /// </summary>
        private void calcTics(double vMin, double vMax, double maxPrecision, int pxWidth, int pxTicsMinDiff, out int nbMaxYTics, out double vTicDiff)
        {
            // If pxWidth is smaller than pxTicsMinDiff the count is 0; the double division then
            // gives an infinite spacing, which survives the rounding, so a caller's tick loop
            // draws only the tick at vMin.
            nbMaxYTics = (int)(pxWidth / (double)pxTicsMinDiff);
            vTicDiff = (vMax - vMin) / nbMaxYTics;
            // runde abstand der y-achsen-striche schön.
            double v = Math.Log10(vTicDiff);
            // Truncation goes toward zero, so rest is the decade and rest2 is the position within
            // it. Example: a spacing of 0.03 has log -1.52, giving rest -1 and rest2 -0.52.
            double rest = Math.Truncate(v);
            double rest2 = v - rest;
            double grenze1 = Math.Log10(5d);
            double grenze2 = Math.Log10(2d);
            double grenze3 = Math.Log10(1d);
            // Snaps the position within the decade down to the nearest of log 5, log 2 or log 1. A
            // rest2 below zero, as in the 0.03 example, falls through to log 1, giving 10^-1 =
            // 0.1.
            if (rest2 >= grenze1)
                rest2 = grenze1;
            else if (rest2 >= grenze2)
                rest2 = grenze2;
            else
                rest2 = grenze3;
            // Math.Pow leaves small binary errors, such as 4.9999999; the rounding below trims
            // them to the decade's scale plus two digits.
            vTicDiff = Math.Pow(10.0, rest + rest2);

            // Math.Round throws when asked for more than 15 digits, which happens for spacings
            // below about 1e-13. The catch then yields 0, and the maxPrecision floor below
            // replaces it.
            try
            {
                if (rest >= 0)
                    vTicDiff = Math.Round(vTicDiff, 2);
                else
                    vTicDiff = Math.Round(vTicDiff, (int)Math.Abs(rest) + 2);
            }

            catch (System.Exception)
            { 
                vTicDiff = 0.0;
            }
            // The floor is applied last, so it wins over the rounded spacing. The scale callers
            // pass 10, 1.0, 2.5 and 5.0.
            if (vTicDiff < maxPrecision)
                vTicDiff = maxPrecision;
        }

        /* Analyse ohne Normdatenbank */
        private int paintReferenceAnalysisWithoutNormdata(Graphics gr, Rectangle dispRect)
        {
            int nbSessions = Script.Sessions.Count;
            // Every distance in this section is scaled from the current font height, so the font
            // shrink in OnPaint shrinks the whole layout.
            int margin_height = (int)Font.GetHeight();


            // Caps margins at a twentieth of the section height, so that short sections do not
            // lose most of their space to padding.
            int margin = Math.Min(margin_height, (int)(dispRect.Height / 20f));	//maximal 20 zeilen
            int offsetTextFrame_left = margin;
            int offsetTextFrame_right = margin;
            int offsetTextFrame_top = margin;
            int offsetTextFrame_bottom = (int)(margin * 0.5);
            int textHeight = (int)(margin_height * 1.5);
            int yAxisTextWidth = margin_height * 4;
            int yAxisTextHeight = margin_height;
            Font headerFont = new Font(Font.FontFamily, Font.Size * 1.2f, FontStyle.Bold);
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;

            // The first band, one and a half lines high and spanning the full inner width, holds
            // the bold header.
            Rectangle paintRect = new Rectangle(dispRect.X + offsetTextFrame_left, dispRect.Y + offsetTextFrame_top, dispRect.Width - offsetTextFrame_left - offsetTextFrame_right, textHeight);

            gr.DrawString(Resource.S_FourStepReferenceAnalysis_Header, headerFont, Brushes.Black, paintRect, format);
            paintRect.X = dispRect.X + offsetTextFrame_left + yAxisTextWidth;
            // Splits the width left of the y-axis labels evenly across the sessions. With no
            // sessions this integer division throws, so at least one session is required.
            paintRect.Width = (dispRect.Width - offsetTextFrame_left - offsetTextFrame_right - yAxisTextWidth) / nbSessions;
            /* vertikal */
            paintRect.Height = Math.Max(margin_height * 3, dispRect.Height - textHeight - offsetTextFrame_bottom - yAxisTextHeight - offsetTextFrame_top);
            // Plot boxes start below the header, with half a label line of room so that the top
            // tick label is not clipped.
            paintRect.Y += textHeight + yAxisTextHeight / 2;
            /* Skalenwerte */
            int x_axe = dispRect.X + offsetTextFrame_left;
            int max_y_tics = 0;			//nur aus calcTic zurück
            double tic_ggp_range = 5d;	//nur aus calcTic zurück
            /* Textausrichtung: */
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            for (int ixSession = 0; ixSession < nbSessions; ixSession++)
            {
                /* Skala: Ggp. Abstand überhaupt rechnen */
                double vMin = 0d;
                // The scale is fixed at 0..40 mm for every session, because there is no reference
                // data to derive a range from.
                double vMax = 40d;
                /* Skala zeichnen */
                calcTics(vMin, vMax, 10.0, paintRect.Height, margin_height * 2, out max_y_tics, out tic_ggp_range);
                // The spacing comes from calcTics with a 10 mm floor, so for this range the ticks
                // are at most 0, 10, 20, 30 and 40.
                for (double y = vMin; y <= vMax; y += tic_ggp_range)
                {
                    // Maps a value to pixels with vMin at the box bottom and vMax at its top.
                    // Example: 10 mm in a 200 px box lies 50 px above the bottom.
                    int ypos = paintRect.Y + paintRect.Height - (int)(((y - vMin) / (vMax - vMin)) * paintRect.Height);
                    // Only the first session's grid lines stick out half a line to the left,
                    // toward the axis labels drawn beside them.
                    int border = ((ixSession == 0) ? (margin_height / 2) : 0);
                    gr.DrawLine(Pens.DarkGray, paintRect.X - border, ypos, paintRect.X + paintRect.Width, ypos);
                    if (ixSession == 0)
                    {//skalenbeschriftung am linken rand.
                        gr.DrawString(string.Format("{0:n2}", Program.ConvertMillimeter(y)), Font, Brushes.Black, new RectangleF(x_axe, ypos - margin_height / 2, yAxisTextWidth, margin_height), format);
                    }
                }
                /* Rechteck-Umrandung */
                gr.DrawRectangle(Pens.Black, paintRect);



                // This value stays in millimetres; it is converted once in the label below, and
                // the bar position compares it against the fixed 0..40 range.
                double fluctAvgRaw = _scriptStatistics.getSession(ixSession).AvgFluctBoth;
                /* Das Balkenende bestimmen */
                int barDiffHeight = (int)(((Math.Min(fluctAvgRaw, vMax) - vMin) / (vMax - vMin)) * paintRect.Height);
                /* Balken zeichnen */
                Rectangle rectangularBar = paintRect;
                // Narrows the bar by one font height on each side, leaving gaps between
                // neighbouring session boxes.
                rectangularBar.Inflate(-margin_height, 0);
                rectangularBar.Y += 1;
                rectangularBar.Height -= 1;
                // The whole bar area is filled pale blue. The session's value is shown by the
                // marker box below and not by the fill height.
                gr.FillRectangle(new SolidBrush(Color.FromArgb(220, 230, 241)), rectangularBar);
                gr.DrawString(string.Format("({0}) {1:n2}{2}", ixSession + 1, Program.ConvertMillimeter(fluctAvgRaw), Program.ShowUnits ? Program.LengthUnit : "", _sessionName[ixSession]), Font, Brushes.Black, new Rectangle(paintRect.X, paintRect.Y + paintRect.Height + 2, paintRect.Width, (int)(margin_height * 3)), format);
                /* Ergebniswert etc zeichnen */
                if (_scriptStatistics.getSession(ixSession).NbPoints != 0)
                {/* Punkt rechtecken - smoother box - */
                    int smoothBoxOffset = margin_height / 3;
                    // The marker is a band two thirds of a line high, centred on the value's
                    // height and a little wider than the bar. Values above 40 mm are drawn at the
                    // top edge because barDiffHeight uses the capped value.
                    gr.FillRectangle(Brushes.WhiteSmoke, rectangularBar.X - smoothBoxOffset, paintRect.Y + paintRect.Height - barDiffHeight - smoothBoxOffset, rectangularBar.Width + smoothBoxOffset * 2, smoothBoxOffset * 2);
                    gr.DrawRectangle(Pens.Black, rectangularBar.X - smoothBoxOffset, paintRect.Y + paintRect.Height - barDiffHeight - smoothBoxOffset, rectangularBar.Width + smoothBoxOffset * 2, smoothBoxOffset * 2);
                }
                // Moves to the next session's column. Each column's width is an integer share, so
                // a few pixels may stay unused at the right.
                paintRect.X += paintRect.Width;
            }

            // The new height runs to the plot bottom plus three label lines and margins, matching
            // the three-line label box drawn under each bar.
            dispRect.Height = paintRect.Y + paintRect.Height + offsetTextFrame_bottom + 3 * margin_height + margin - dispRect.Y;

            // Returns the bottom edge, which OnPaint uses as the top of the next section.
            return (dispRect.Y + dispRect.Height);
        }
		/*normalized*/
        private int paintReferenceAnalysisFourStep(Graphics gr, Rectangle dispRect)
        {
            int nbSessions = Script.Sessions.Count;
            // Only scripts whose RealName starts with #MTS# get this chart. Any other script draws
            // nothing here but still gives up the full rectangle it was handed.
            if (Script.RealName.StartsWith("#MTS#") == false)
            {
                return (dispRect.Y + dispRect.Height);
            }

            int margin_height = (int)Font.GetHeight();
            int margin = Math.Min(margin_height, (int)(dispRect.Height / 20f));	//maximal 20 zeilen
            int offsetTextFrame_left = margin;
            int offsetTextFrame_right = margin;
            int offsetTextFrame_top = margin;
            int offsetTextFrame_bottom = (int)(margin * 0.5);
            int textHeight = (int)(margin_height * 1.5);
            int yAxisTextWidth = margin_height * 4;
            int yAxisTextHeight = margin_height;
            Font headerFont = new Font(Font.FontFamily, Font.Size * 1.2f, FontStyle.Bold);
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;

            Rectangle paintRect = new Rectangle(dispRect.X + offsetTextFrame_left, dispRect.Y + offsetTextFrame_top, dispRect.Width - offsetTextFrame_left - offsetTextFrame_right, textHeight);

            gr.DrawString(Resource.S_FourStepReferenceAnalysis_Header, headerFont, Brushes.Black, paintRect, format);
            paintRect.X = dispRect.X + offsetTextFrame_left + yAxisTextWidth;
            paintRect.Width = (dispRect.Width - offsetTextFrame_left - offsetTextFrame_right - yAxisTextWidth) / nbSessions;
            /* vertikal */
            paintRect.Height = Math.Max(margin_height * 3, dispRect.Height - textHeight - offsetTextFrame_bottom - yAxisTextHeight - offsetTextFrame_top);
            paintRect.Y += textHeight + yAxisTextHeight / 2;
            /* Skalenwerte */
            int x_axe = dispRect.X + offsetTextFrame_left;
            int max_y_tics = 0;			//nur aus calcTic zurück
            double tic_ggp_range = 5d;	//nur aus calcTic zurück
            /* Textausrichtung: */
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            for (int ixSession = 0; ixSession < nbSessions; ixSession++)
            {
                // Stops at the number of reference distributions the statistics hold, so sessions
                // beyond that get no column.
                if (ixSession >= _scriptStatistics.PRS_AvgFluctBoth.Length)
                {
                    /* Breche hier die Auswertung ab - da die Statistics nicht allzu viel Werte enthalten können */
                    break;
                }
                // The session's reference distribution of the average fluctuation; its borders set
                // the scale range and its percentiles set the colour bands.
                PrsValue vBothAvg = _scriptStatistics.PRS_AvgFluctBoth[ixSession];

                /* Skala: Ggp. Abstand überhaupt rechnen */
                double vMin = vBothAvg.getLowerBorder();
                double vMax = vBothAvg.getUpperBorder();

                // Percentile points that become the colour stops: green through the median,
                // shading to gold at the 75th and to red from the 95th percentile.
                int[] prsChangeColorValues = { 0, 50, 75, 95, 100 };
                /* Skala zeichnen */
                calcTics(vMin, vMax, 10.0, paintRect.Height, margin_height * 2, out max_y_tics, out tic_ggp_range);
                for (double y = vMin; y <= vMax; y += tic_ggp_range)
                {
                    // The same value-to-pixel mapping as the fixed-range chart, but here vMin and
                    // vMax are the distribution's borders, so each session column has its own
                    // scale.
                    int ypos = paintRect.Y + paintRect.Height - (int)(((y - vMin) / (vMax - vMin)) * paintRect.Height);
                    int border = ((ixSession == 0) ? (margin_height / 2) : 0);
                    gr.DrawLine(Pens.DarkGray, paintRect.X - border, ypos, paintRect.X + paintRect.Width, ypos);
                    if (ixSession == 0)
                    {//skalenbeschriftung am linken rand.
                        gr.DrawString(string.Format("{0:n2}", Program.ConvertMillimeter(y)), Font, Brushes.Black, new RectangleF(x_axe, ypos - margin_height / 2, yAxisTextWidth, margin_height), format);
                    }
                }

                /* Rechteck-Umrandung */
                gr.DrawRectangle(Pens.Black, paintRect);

                /* Das Balkenende bestimmen */
                int barDiffHeight = (int)(((Math.Min(vBothAvg.Value, vMax) - vMin) / (vMax - vMin)) * paintRect.Height);


                /* Balken zeichnen */
                float[] colorValues = new float[prsChangeColorValues.Length];
                // Turns each percentile value into a fraction of the scale range, clamped to 0..1,
                // as the blend positions the gradient expects.
                for (int i = 0; i < prsChangeColorValues.Length; i++)
                {
                    string funcName = "p" + prsChangeColorValues[i].ToString();
                    // Example: with borders 0 and 40 and a median of 12, the p50 stop sits at 0.3
                    // of the bar height.
                    colorValues[i] = (float)(Math.Max(0.0, Math.Min(1.0, ((vBothAvg.getValueOfPercent(funcName) - vMin) / (vMax - vMin)))));
                }
                // The last stop is forced to 1 so that the blend always reaches the far end of the
                // bar, even when p100 lies below the upper border.
                colorValues[colorValues.Length - 1] = 1.0f;

                Rectangle rectangularBar = paintRect;
                rectangularBar.Inflate(-margin_height, 0);
                // The gradient runs from just below the bar bottom to just above its top, so
                // position 0 (green) is at the bottom and position 1 (red) at the top.
                LinearGradientBrush fillBrush = new LinearGradientBrush(new Point(0, rectangularBar.Y + rectangularBar.Height + 2), new Point(0, rectangularBar.Y - 1), Color.White, Color.Black);
                ColorBlend blend = new ColorBlend();
                // Five colours, one for each percentile stop: two greens, gold and two reds. The
                // duplicates keep the colour flat from p0 to p50 and from p95 to p100.
                Color[] blend_colors = new Color[5]
				{
					Color.FromArgb(0, 224, 0),
					Color.FromArgb(0, 224, 0),
					Color.FromArgb(255, 215, 0),
					Color.FromArgb(224, 0, 0),
					Color.FromArgb(224, 0, 0)
				};

                blend.Colors = blend_colors;
                blend.Positions = colorValues;
                fillBrush.InterpolationColors = blend;
                gr.FillRectangle(fillBrush, rectangularBar);

                // The label box is one and a half lines high here, against three in the chart
                // without norm data, and the returned height below allows for one line.
                gr.DrawString(string.Format("({0}) {1:n2}{2}", ixSession + 1, Program.ConvertMillimeter(vBothAvg.Value), Program.ShowUnits ? Program.LengthUnit : "", _sessionName[ixSession]), Font, Brushes.Black, new Rectangle(paintRect.X, paintRect.Y + paintRect.Height + 2, paintRect.Width, (int)(margin_height * 1.5)), format);

                /* Ergebniswert etc zeichnen */
                if (_scriptStatistics.getSession(ixSession).NbPoints != 0)
                {/* Punkt rechtecken - smoother box - */
                    int smoothBoxOffset = margin_height / 3;
                    gr.FillRectangle(Brushes.WhiteSmoke, rectangularBar.X - smoothBoxOffset, paintRect.Y + paintRect.Height - barDiffHeight - smoothBoxOffset, rectangularBar.Width + smoothBoxOffset * 2, smoothBoxOffset * 2);
                    gr.DrawRectangle(Pens.Black, rectangularBar.X - smoothBoxOffset, paintRect.Y + paintRect.Height - barDiffHeight - smoothBoxOffset, rectangularBar.Width + smoothBoxOffset * 2, smoothBoxOffset * 2);
                }
                paintRect.X += paintRect.Width;
            }

            // The height reserves one label line under the plots, unlike the three lines reserved
            // by the chart without norm data.
            dispRect.Height = paintRect.Y + paintRect.Height + offsetTextFrame_bottom + margin_height + margin - dispRect.Y;

            // This section draws its own frame around the recomputed height.
            gr.DrawRectangle(Pens.Black, dispRect);

            return (dispRect.Y + dispRect.Height);
        }

        /* Werte-Tabelle (Zeit;Norm;Index;Wert) */
        private string getParameterTableText(Boolean isHorizontal, int ixColumn, int ixRow, double value)
        {
            // Returns a cell's text: a header label from the resources, or the session value for
            // that cell formatted with its unit.
            string unitText = "";
            string text = "";

            // isHorizontal swaps the roles of rows and columns: measures run down the first column
            // and sessions across the header row, or the other way round.
            if (isHorizontal)
            {
                // In the horizontal layout, column 0 carries the measure names, and row 0 is the
                // title cell above them.
                if (ixColumn == 0)
                {	// Header
                    if (ixRow == 0)
                        text = Resource.S_FourStepAnalysis2_Kennwert;
                    else if (ixRow == 1)
                        text = Resource.S_FourStepAnalysis2_Fluct;
                    else if (ixRow == 2)
                        text = IsPrinting ? Resource.S_FourStepAnalysis2_Velocity_Printing : Resource.S_FourStepAnalysis2_Velocity;
                    else if (ixRow == 3)
                        text = Resource.S_FourStepAnalysis2_Area;
                }
                else
                {	// Header
                    // Header row: columns 1 to 4 get fixed step names; any later column gets a
                    // generic step label followed by its number.
                    if (ixRow == 0)
                    {
                        switch (ixColumn)
                        {
                            case 1:
                                text = Resource.S_FourStepAnalysis2_Step01;
                                break;
                            case 2:
                                text = Resource.S_FourStepAnalysis2_Step02;
                                break;
                            case 3:
                                text = Resource.S_FourStepAnalysis2_Step03;
                                break;
                            case 4:
                                text = Resource.S_FourStepAnalysis2_Step04;
                                break;
                            default:
                                text = String.Format("{0} {1}", Resource.S_FourStepAnalysis2_Step, ixColumn);
                                break;
                        }
                    }

                    else if (ixRow == 1)
                    {
                        // Column n shows session n-1, because column 0 is taken by the labels.
                        value = Program.ConvertMillimeter(_scriptStatistics.getSession(ixColumn - 1).AvgFluctBoth);
                        unitText = (Program.ShowUnits ? Program.LengthUnit : "");
                    }
                    else if (ixRow == 2)
                    {
                        value = Program.ConvertCentimeterPerSec2InchPerSec(_scriptStatistics.getSession(ixColumn - 1).AvgVelocity);
                        unitText = Program.VelocityUnit;
                    }
                    else if (ixRow == 3)
                    {
                        value = Program.ConvertSquareCentimeter2SquareInch(_scriptStatistics.getSession(ixColumn - 1).DataArea);
                        unitText = Program.AreaUnit;
                    }
                }
            }
            else
            {
                // In the vertical layout, row 0 holds the measure names and column 0 holds the
                // step names.
                if (ixRow == 0)
                {
                    switch (ixColumn)
                    {
                        case 0:
                            text = Resource.S_FourStepAnalysis2_Kennwert;
                            break;
                        case 1:
                            text = Resource.S_FourStepAnalysis2_Fluct;
                            break;
                        case 2:
                            text = IsPrinting ? Resource.S_FourStepAnalysis2_Velocity_Printing : Resource.S_FourStepAnalysis2_Velocity;
                            break;
                        case 3:
                            text = Resource.S_FourStepAnalysis2_Area;
                            break;
                    }
                }
                else if (ixColumn == 0)
                {
                    switch (ixRow)
                    {
                        case 1:
                            text = Resource.S_FourStepAnalysis2_Step01;
                            break;
                        case 2:
                            text = Resource.S_FourStepAnalysis2_Step02;
                            break;
                        case 3:
                            text = Resource.S_FourStepAnalysis2_Step03;
                            break;
                        case 4:
                            text = Resource.S_FourStepAnalysis2_Step04;
                            break;
                        default:
                            text = String.Format("{0} {1}", Resource.S_FourStepAnalysis2_Step, ixRow);
                            break;
                    }
                }
                else
                {
                    // Row n maps to session n-1. Columns 1 to 3 are fluctuation, velocity and
                    // area, each converted to the display unit before formatting.
                    if (ixColumn == 1)
                    {
                        value = Program.ConvertMillimeter(_scriptStatistics.getSession(ixRow - 1).AvgFluctBoth);
                        unitText = Program.ShowUnits ? Program.LengthUnit : "";
                    }
                    else if (ixColumn == 2)
                    {
                        value = Program.ConvertCentimeterPerSec2InchPerSec(_scriptStatistics.getSession(ixRow - 1).AvgVelocity);
                        unitText = Program.VelocityUnit;
                    }
                    else if (ixColumn == 3)
                    {
                        value = Program.ConvertSquareCentimeter2SquareInch(_scriptStatistics.getSession(ixRow - 1).DataArea);
                        unitText = Program.AreaUnit;
                    }
                }
            }

            // Empty text means the cell is a value cell. Any cell that matched no branch also ends
            // here and shows the incoming value.
            if (text.Length == 0)
            {
                // Only arguments 2 and 3 are used: the value right-aligned in 7 characters with
                // two decimals, then the unit. Example: 3.4 and mm give "   3.40 mm".
                text = string.Format("{2,7:n2} {3}", ixColumn, ixRow, value, unitText);
            }
            return (text);
        }

        private int paintParameterTable(Graphics gr, Rectangle dispRect)
        {
            // Tracks the lowest cell edge reached, which sets the section height on return.
            int minY = dispRect.Y; // Mindestwert- Arbeitsvariable - Merker für Zeichenflächenenderung

            // One table line per session, plus a header line.
            int numColKD = Script.Sessions.Count;

            int margin_height = (int)Font.GetHeight();
            int margin = Math.Min(margin_height, (int)(dispRect.Height / 20f));	//maximal 20 zeilen
            int offsetTextFrame_left = margin;
            int offsetTextFrame_right = margin;
            int offsetTextFrame_top = margin;
            int offsetTextFrame_bottom = (int)(margin * 0.5);
            int textHeight = (int)(margin_height * 1.5);
            int x_axe = dispRect.X + offsetTextFrame_left;
            int y_axe = dispRect.Y + offsetTextFrame_top;
            Font headerFont = new Font(Font.FontFamily, Font.Size * 1.2f, FontStyle.Bold);
            Font boldFont = new Font(Font, FontStyle.Bold);
            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            /* Titel zeichnen, und Platz freimachen für den Rest */
            Rectangle paintRect = new Rectangle(x_axe, y_axe, dispRect.Width - (offsetTextFrame_left + offsetTextFrame_right), textHeight);
            gr.DrawString(Resource.S_FourStepAnalysis2_Header, headerFont, Brushes.Black, new Rectangle(x_axe, y_axe, paintRect.Width, textHeight), format);
            /* Platz allokieren horizontal */
            paintRect.Height = dispRect.Height - textHeight - offsetTextFrame_bottom - offsetTextFrame_top;
            paintRect.Y += textHeight;

            /* Ausrichtungs-Steuerung */
            Boolean horizontalDirection = false;

            // With the vertical orientation used here there are four columns (label, fluctuation,
            // velocity, area) and sessions + 1 rows. Example: four sessions give a 4 by 5 grid.
            int col1 = horizontalDirection ? (numColKD + 1) : 4;
            int row1 = horizontalDirection ? 4 : (numColKD + 1);

            // Columns share the inner width equally; the remainder of the integer division is left
            // unused at the right.
            int colDim = paintRect.Width / col1;
            // In the vertical orientation the row height is one text line plus a margin, not a
            // share of the section height, so the table may end before or beyond the rectangle it
            // was given.
            int rowDim = (horizontalDirection ? paintRect.Height / row1 : (margin_height) + margin);
            paintRect.Width = colDim;
            paintRect.Height = rowDim;


            // Columns are the outer loop, so every column restarts at the first row's y position.
            for (int ix1 = 0; ix1 < col1; ix1++)
            {
                paintRect.Y = dispRect.Y + offsetTextFrame_top + textHeight;

                for (int ix2 = 0; ix2 < row1; ix2++)
                {


                    /* Zeichne Rechteck */
                    gr.DrawRectangle(Pens.Black, paintRect);

                    // Records the bottom of the lowest cell drawn so far.
                    if ((paintRect.Y + paintRect.Height) > minY)
                        minY = paintRect.Y + paintRect.Height;


                    /* Lege fest, ob Formatierungsparameter (Fett / Alignment) für e der Header- oder Textzeilen */
                    Font currFont = ((ix2 == 0 || ix1 == 0) ? boldFont : Font);
                    // Header row and label column use bold, left-aligned text; value cells are
                    // right-aligned so the decimals line up.
                    if (ix2 == 0 || ix1 == 0)
                        format.Alignment = StringAlignment.Near;
                    else
                        format.Alignment = StringAlignment.Far;

                    /* Textinhalt des Feldes bestimmen */
                    double value = 0;
                    // Passes 0 as the value; getParameterTableText looks up the real value from
                    // the statistics itself.
                    string text = getParameterTableText(horizontalDirection, ix1, ix2, value);
                    gr.DrawString(string.Format("{0}", text), currFont, Brushes.Black, new Rectangle(paintRect.X + 2,
                                                paintRect.Y + 2, paintRect.Width - 4, paintRect.Height - 4), format);


                    // Also records the cell's top edge; the bottom edge recorded above already
                    // lies lower.
                    if (paintRect.Y > minY)
                        minY = paintRect.Y;
                    paintRect.Y += rowDim;
                }/*row end*/

                paintRect.X += colDim;
            }

            /* hier wird die Ausdehnung des Zeichenbereichs verändert / wichtig!!! */

            dispRect.Height = minY - dispRect.Y + (int)(margin * 0.5);
            // The height is now the table's real extent, so the frame and the returned bottom
            // match what was drawn rather than the rectangle passed in.
            gr.DrawRectangle(Pens.Black, dispRect);
            return (dispRect.Y + dispRect.Height);
        }

        /// <summary>
        /// Draws the Romberg header, an explanatory text, and two quotients, each with a
        /// green-to-red scale; the section's height is reset to what was drawn.
        /// </summary>
        private int paintRombergTest(Graphics gr, Rectangle dispRect)
        {
            int margin_height = (int)Font.GetHeight();
            int margin = Math.Min(margin_height, (int)(dispRect.Height / 20f));	//maximal 20 zeilen
            int offsetTextFrame_left = margin;
            int offsetTextFrame_right = margin;
            int offsetTextFrame_top = margin;
            int offsetTextFrame_bottom = (int)(margin * 0.5);
            int textHeight = (int)(margin_height * 1.5);

            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            Font headerFont = new Font(Font.FontFamily, Font.Size * 1.2f, FontStyle.Bold);
            Font boldFont = new Font(Font, FontStyle.Bold);

            Rectangle paintRect = new Rectangle(dispRect.X + offsetTextFrame_left, dispRect.Y + offsetTextFrame_top, dispRect.Width - offsetTextFrame_left - offsetTextFrame_right, textHeight);

            /* Headerzeile zeichnen */
            gr.DrawString(Resource.S_StatScreen_RombergHeader, headerFont, Brushes.Black, paintRect, format);

            /* Platz freimachen für den Inhalt und Aufteilen des Platzes (bündig ausgerichtet) */
            paintRect.Height = dispRect.Height - textHeight - offsetTextFrame_bottom - offsetTextFrame_top;
            paintRect.Y += textHeight;

            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Near;

            gr.DrawString(Resource.S_StatScreen_RombergInfo, Font, Brushes.Black, paintRect, format);
            // Measured at the drawing width so that a wrapped multi-line text pushes the first
            // quotient down by its real height.
            SizeF drawn_string = gr.MeasureString(Resource.S_StatScreen_RombergInfo, Font, paintRect.Width, format);

            // The first quotient line starts below the explanation plus half a margin.
            paintRect.Y = paintRect.Y + (int)drawn_string.Height + (int)(margin / 2f);
            paintRect.Height = margin_height + (int)(margin / 2f);
            gr.DrawString(string.Format("{0} {1:n2}", Resource.S_StatScreen_RombergQuotient01, _scriptStatistics.PRS_RombergQuotient01.Value), boldFont, Brushes.Black, new RectangleF(paintRect.X, paintRect.Y, paintRect.Width, paintRect.Height), format);

            /* paintRect für den Rest */
            Rectangle section = paintRect;
            section.Y = paintRect.Y + paintRect.Height;
            // Splits the space left below the first quotient line into two equal rows, one per
            // scale.
            int row_height = (dispRect.Y + dispRect.Height - section.Y) / 2;
            section.Height = row_height;

            int[] prsChangeColorValues = { 0, 50, 75, 95, 100 };

            // The first quotient uses a 0..5 scale with ticks at least 1.0 apart, and its marker
            // is always shown.
            paintRect = paintGreenYellowRedScale(gr, margin_height, boldFont, section, _scriptStatistics.PRS_RombergQuotient01, 0.0, 5.0, 1.0, prsChangeColorValues, true, false);

            paintRect.Y = paintRect.Y + paintRect.Height + margin;
            paintRect.Height = margin_height + (int)(margin / 2f);
            gr.DrawString(string.Format("{0} {1:n2}", Resource.S_StatScreen_RombergQuotient02, _scriptStatistics.PRS_RombergQuotient02.Value), boldFont, Brushes.Black, new RectangleF(paintRect.X, paintRect.Y, paintRect.Width, paintRect.Height), format);

            /* paintRect für den Rest */
            section = paintRect;
            section.Y = paintRect.Y + paintRect.Height;
            section.Height = row_height;

            // The second quotient uses a 0..10 scale with ticks at least 2.5 apart. It starts
            // below the first scale's returned bottom, not at a fixed row.
            paintRect = paintGreenYellowRedScale(gr, margin_height, boldFont, section, _scriptStatistics.PRS_RombergQuotient02, 0.0, 10.0, 2.5, prsChangeColorValues, true, false);

            // The height ends one margin below the second scale's tick labels.
            dispRect.Height = paintRect.Y + paintRect.Height + margin - dispRect.Y;

            gr.DrawRectangle(Pens.Black, dispRect);
            return (dispRect.Y + dispRect.Height);
        }

        /// <summary>
        /// Draws the tumble-risk header and, for four-step protocols, a 0..10 scale with a marker
        /// and a verdict text. With showDebugInfo set, the upper half of the content area is handed
        /// to the statistics' own debug drawing.
        /// </summary>
        private int paintTumbleRisc(Graphics gr, Rectangle dispRect, bool showDebugInfo)
        {
            int margin_height = (int)Font.GetHeight();
            int margin = Math.Min(margin_height, (int)(dispRect.Height / 20f));	//maximal 20 zeilen
            int offsetTextFrame_left = margin;
            int offsetTextFrame_right = margin;
            int offsetTextFrame_top = margin;
            int offsetTextFrame_bottom = (int)(margin * 0.5);
            int textHeight = (int)(margin_height * 1.5);

            StringFormat format = new StringFormat();
            format.LineAlignment = StringAlignment.Center;
            Font headerFont = new Font(Font.FontFamily, Font.Size * 1.2f, FontStyle.Bold);
            Font boldFont = new Font(Font.FontFamily, Font.Size, FontStyle.Bold);

            Rectangle paintRect = new Rectangle(dispRect.X + offsetTextFrame_left, dispRect.Y + offsetTextFrame_top, Math.Max(0, dispRect.Width - offsetTextFrame_left - offsetTextFrame_right), textHeight);
            // The header is measured with a height limit of four lines; that height is reserved at
            // first for the result text below.
            SizeF headerMeasureSize = new SizeF(paintRect.Width, margin_height * 4);
            /* Headerzeile zeichnen */
            string s = Resource.S_StatScreen_TumbleRiscHeader;
            SizeF sz = gr.MeasureString(s, headerFont, headerMeasureSize);
            gr.DrawString(s, headerFont, Brushes.Black, paintRect, format);

            /* Platz freimachen für den Inhalt und Aufteilen des Platzes (bündig ausgerichtet) */
            int resultTextHeight = (int)sz.Height + 1;
            // In the standard path the scale area gets at least four lines, whatever the section
            // height.
            if (showDebugInfo == false || Script.IsFourStepProtocol == false)
            {/* Standard */
                paintRect.Height = Math.Max(margin_height * 4, dispRect.Height - textHeight - resultTextHeight - offsetTextFrame_bottom - offsetTextFrame_top);
                paintRect.Y += textHeight;
            }
            else
            {
                // In the debug path, half of the space goes to the debug drawing and the scale
                // moves down below it.
                paintRect.Height = (dispRect.Height - textHeight - resultTextHeight - offsetTextFrame_bottom - offsetTextFrame_top) / 2;
                paintRect.Y += textHeight;
                /* Debuginformation --- */
                _scriptStatistics.paintTumbleRiscDebugInfo(gr, paintRect, Font);
                /* EO:: Debuginformation --- */
                /* und die untere Hälfte können wir bereits vergeben */
                paintRect.Y += paintRect.Height;
            }
            // The scale gets half of the reserved height; paintGreenYellowRedScale caps its bar at
            // three lines within that.
            paintRect.Height = (int)(paintRect.Height * 0.5f);

            if (Script.IsFourStepProtocol)
            {
                // Reads sessions 0 to 3, so four-step scripts must have at least four sessions.
                // The marker is shown only when all four have points.
                bool doShowValueInGraphic = _scriptStatistics.getSession(0).NbPoints != 0 && _scriptStatistics.getSession(1).NbPoints != 0 && _scriptStatistics.getSession(2).NbPoints != 0 && _scriptStatistics.getSession(3).NbPoints != 0;
                int[] prsChangeColorValues = { 0, 50, 75, 95, 100 };

                // A 0..10 scale with ticks at least 5 apart, so the ticks are 0, 5 and 10. The
                // replaced rectangle ends below the tick labels.
                paintRect = paintGreenYellowRedScale(gr, margin_height, boldFont, paintRect, _scriptStatistics.TumbleRisk, 0.0, 10.0, 5.0, prsChangeColorValues, doShowValueInGraphic, false);


            }
            paintRect.Y = paintRect.Y + paintRect.Height + margin;
            paintRect.Height = resultTextHeight;
            format.Alignment = StringAlignment.Near;
            format.LineAlignment = StringAlignment.Near;
            /* Ergebnisangezeigt in String ansich schon. */
            if (Script.IsFourStepProtocol)
            {
                string str1 = "";
                string str2 = "";
                // If any of the four sessions has no points, a fixed no-result text replaces the
                // value and the verdict.
                if (_scriptStatistics.getSession(0).NbPoints == 0 || _scriptStatistics.getSession(1).NbPoints == 0 || _scriptStatistics.getSession(2).NbPoints == 0 || _scriptStatistics.getSession(3).NbPoints == 0)
                {
                    str1 = Resource.S_StatScreen_TumbleRiscNoResult;
                }
                else
                {
                    double value = _scriptStatistics.TumbleRisk.Value;
                    str1 = string.Format(Resource.S_StatScreen_TumbleRiscResult, value);
                    // Bands: up to 2.0 is low, over 2.0 up to 7.0 is middle, over 7.0 is high.
                    // Example: 7.0 gives middle, 7.01 gives high.
                    if (value <= 2.0)
                        str2 = Resource.S_StatScreen_TumbleRiscResultLow;
                    else if (value <= 7.0)
                        str2 = Resource.S_StatScreen_TumbleRiscResultMiddle;
                    else
                        str2 = Resource.S_StatScreen_TumbleRiscResultHigh;
                }
                s = string.Format("{0} {1}", str1, str2);
                headerMeasureSize = new SizeF(paintRect.Width, margin_height * 4);
                // The result text is measured again at the current font, with at most four lines,
                // so the section height fits the text as it wraps.
                sz = gr.MeasureString(s, Font, headerMeasureSize);
                resultTextHeight = (int)sz.Height + 1;
                paintRect.Height = resultTextHeight;
                gr.DrawString(s, Font, Brushes.Black, paintRect, format);
            }

            // The height ends one margin below the result text, or below the scale when no result
            // text is drawn.
            dispRect.Height = paintRect.Y + paintRect.Height + margin - dispRect.Y;

            gr.DrawRectangle(Pens.Black, dispRect);
            return (dispRect.Y + dispRect.Height);
        }

        /// <summary>
        /// Draws a horizontal bar from vMin to vMax, with colour stops at the prsValue percentiles,
        /// tick labels underneath and an optional marker at the value. Returns paintRect with its
        /// height extended to the bottom of the tick labels, so the caller knows where to continue.
        /// </summary>
        private Rectangle paintGreenYellowRedScale(Graphics gr, int textHeight, Font valueFont, Rectangle paintRect, PrsValue prsValue, double vMin, double vMax, double diffTics, int[] prsChangeColorValues, bool doShowValueInGraphic, bool doDrawValue)
        {
            StringFormat format = new StringFormat();

            /* Platz freimachen für den Inhalt und Aufteilen des Platzes (bündig ausgerichtet) */
            int paintRectValueTextYPos = doDrawValue ? (int)(textHeight * 1.5) : (int)(textHeight * 0.5);
            // Reserves one and a half text lines below the bar for the tick marks and their
            // labels.
            int bottomYOffset = (int)(textHeight * 1.5);

            // The bar is inset half a line on each side and is between 5 px and three text lines
            // high, whatever rectangle it is given.
            Rectangle rect = new Rectangle(paintRect.X + textHeight / 2, paintRect.Y + paintRectValueTextYPos, Math.Max(0, paintRect.Width - textHeight), Math.Max(5, Math.Min(paintRect.Height - paintRectValueTextYPos - bottomYOffset, 3 * textHeight)));
            float[] colorValues = new float[prsChangeColorValues.Length];
            for (int i = 0; i < prsChangeColorValues.Length; i++)
            {
                string funcName = "p" + prsChangeColorValues[i].ToString();
                // Each percentile value becomes its fraction of vMin..vMax, clamped to 0..1.
                // Example: p50 = 2.5 on 0..10 gives 0.25.
                colorValues[i] = (float)(Math.Max(0.0, Math.Min(1.0, ((prsValue.getValueOfPercent(funcName) - vMin) / (vMax - vMin)))));
            }
            // The last stop is forced to 1, so the red end always reaches the bar's right edge.
            colorValues[colorValues.Length - 1] = 1.0f;

            /* Farbverlauf der Skala einzeichnen */
            LinearGradientBrush fillBrush = new LinearGradientBrush(new Point(rect.X - 1, 0), new Point(rect.X + rect.Width + 2, 0), Color.White, Color.Black);
            ColorBlend blend = new ColorBlend();
            // Two greens, gold and two reds, matching the five percentile stops: flat green up to
            // the median, gold at the 75th percentile, red from the 95th.
            Color[] blend_colors = new Color[5]
			{
				Color.FromArgb(0, 224, 0),
				Color.FromArgb(0, 224, 0),
				Color.FromArgb(255, 215, 0),
				Color.FromArgb(224, 0, 0),
				Color.FromArgb(224, 0, 0)
			};
            blend.Colors = blend_colors;
            blend.Positions = colorValues;
            fillBrush.InterpolationColors = blend;
            gr.FillRectangle(fillBrush, rect);
            /* Markierung */
            int valuePos = rect.X + (int)((rect.Width * (Math.Min(prsValue.Value, vMax) - vMin)) / (vMax - vMin));
            // A position outside the bar falls back to the bar's left edge, so the marker never
            // lands outside the scale.
            if (valuePos < 0 || valuePos > (rect.X + rect.Width))
            {
                valuePos = rect.X;
            }

            // The marker is two thirds of a line wide and sticks out a third of a line above and
            // below the bar.
            int smoothBoxCorner = textHeight / 3;
            gr.DrawRectangle(Pens.Black, rect);

            /* Horizontale Anschrift-Ausrichtung: Horizontal-mittig zentriert */
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            int maxTics;
            double tic_diff;
            // Ticks on this horizontal scale need at least two text heights between them, and are
            // never closer than diffTics.
            calcTics(vMin, vMax, diffTics, rect.Width, textHeight * 2, out maxTics, out tic_diff);
            for (double value = vMin; value <= vMax; value += tic_diff)
            {
                // Places a tick at value / (vMax - vMin) of the width from the left edge. With
                // vMin 0, as every caller here passes, tick 5 on 0..10 sits at half the width.
                int xpos = rect.X + (int)(rect.Width * value / (vMax - vMin));
                int ypos = rect.Bottom;
                gr.DrawLine(Pens.Black, xpos, ypos, xpos, ypos + 5);
                gr.DrawString(string.Format("{0}", value), Font, Brushes.Black, new Rectangle(xpos - 50, ypos + 5, 100, textHeight), format);
            }

            // The new height runs from the rectangle's top to below the tick labels, which the
            // caller uses to place the next item.
            paintRect.Height = rect.Bottom + 5 + textHeight - paintRect.Y;

            /* Horizontale Anschrift-Ausrichtung: Horizontal-mittig zentriert */
            format.Alignment = StringAlignment.Center;
            format.LineAlignment = StringAlignment.Center;

            /* Wert-Markierung */
            if (doShowValueInGraphic)
            {
                // The marker is drawn after the ticks, so it covers the bar and the gradient at
                // the value's position.
                gr.FillRectangle(Brushes.WhiteSmoke, valuePos - smoothBoxCorner, rect.Y - smoothBoxCorner, smoothBoxCorner * 2, rect.Height + smoothBoxCorner * 2);
                gr.DrawRectangle(Pens.Black, valuePos - smoothBoxCorner, rect.Y - smoothBoxCorner, smoothBoxCorner * 2, rect.Height + smoothBoxCorner * 2);
                // Every caller here passes false for doDrawValue, so the number is drawn as text
                // by the caller and not above the marker.
                if (doDrawValue)
                {
                    gr.DrawString(string.Format("{0:n1}", prsValue.Value), valueFont, Brushes.Black, new Rectangle(valuePos - 50, paintRect.Y, 100, textHeight), format);
                }
            }

            return paintRect;
        }

        /* Paint entscheidet.. */
        protected override void OnPaint(PaintEventArgs e)
        {
            // A local flag; as long as it is false, the tumble-risk section takes the standard
            // path and no debug drawing is done.
            Boolean showDebugInfo = false;
            // The working font is rebuilt from the program's standard font on every paint, at 90%
            // of its size, before the status check uses it.
            Font = new Font(Program.StandardFont.FontFamily, Program.StandardFont.Size * 0.9f, Program.StandardFont.Style);
            base.OnPaint(e);

            /* Hole das Zeichenwerkzeug */
            Graphics gr = e.Graphics;


            // When printing there is no later repaint to show the result, so the paint waits for
            // the worker instead of printing the status.
            while (IsPrinting && IsReady == false && Worker.IsBusy)
            {
                System.Threading.Thread.Sleep(50);
            }

            // Until the statistics are complete, the whole area shows only the work status.
            if (!IsReady)
            {
                e.Graphics.Clear(Color.White);
                DrawWorkStatus(e.Graphics, Font, 0, 0);
                return;
            }

            /* Vorraussetzung: Clientbereich liegt fest. */
            Rectangle dispRect;
            // When printing, the clip rectangle is the page area to fill; on screen, the control's
            // display area is used.
            if (IsPrinting)
            {
                dispRect = e.ClipRectangle;
            }
            else
            {
                dispRect = this.DisplayRectangle;
            }
            // Shrinks the rectangle by one pixel, because DrawRectangle covers width + 1 and
            // height + 1 pixels and the frame would otherwise be clipped.
            dispRect.Width -= 1;
            dispRect.Height -= 1;
            if (!IsPrinting)
                gr.Clear(Color.White);
            gr.DrawRectangle(Pens.Black, dispRect);


            /* Montiere Raster: Obere Hälfte wird Zusammenfassung 
			 * */
            Rectangle sectionRect = dispRect;
            // Below 12 px of width or 3 px of height only the frame is drawn.
            if (sectionRect.Width < 12 || sectionRect.Height * 4 < 12)
                /* wird zu klein: navigiere raus */
                return;
            // Each pass starts the parameter table with a quarter of the height. The table sizes
            // itself by its rows and reports its real bottom.
            sectionRect.Height = dispRect.Height / 4;

            // Layout starts at 8 pt. Each pass that overflows shrinks the font by a further 10%:
            // 8, 7.2, 6.48 and so on.
            Font = new Font(Font.FontFamily, 8.0f);
            int ix1 = 0;
            // Each pass lays out all sections from the top; on screen the loop repeats while the
            // last section ends below the display height.
            do
            {
                sectionRect = dispRect;
                sectionRect.Height = dispRect.Height / 4;

                // On the first pass ix1 is 0, so no shrink is done. Later passes come here only
                // after an overflow, and they clear the previous drawing before redrawing smaller.
                if (ix1 > dispRect.Height)
                {
                    /* Auf dieser Seite (der Paper-Seite, oder auch im Display) ist einfach nicht mehr Platz. */
                    if (!IsPrinting)
                        gr.Clear(Color.White);
                    Font = new Font(Font.FontFamily, Font.Size * 0.9F);
                    /* und jetzt wird erst nochmal neu komponiert */
                }
                // The table's bottom edge becomes the top of the space shared by the remaining
                // sections.
                ix1 = paintParameterTable(gr, sectionRect);

                // The remaining height is split into twelfths: 3 for the reference chart, then 4
                // for tumble risk and 5 for Romberg. Example: 400 px left gives 33 px per share,
                // so 99, 132 and 165 px.
                int spaceYRest = (dispRect.Y + dispRect.Height - ix1) / 12;
                sectionRect.Height = spaceYRest * 3;
                sectionRect.Y = ix1;
                // Four-step scripts get the chart with the reference distributions; all others get
                // the fixed 0..40 mm chart.
                if (Script.IsFourStepProtocol)
                {
                    ix1 = paintReferenceAnalysisFourStep(gr, sectionRect);
                }
                else
                {
                    ix1 = paintReferenceAnalysisWithoutNormdata(gr, sectionRect);
                }


                if (Script.IsFourStepProtocol)
                {
                    // Each section starts at the bottom edge returned by the one before, so an
                    // overflow in one pushes all later ones down.
                    sectionRect.Height = spaceYRest * 4;
                    sectionRect.Y = ix1;
                    if (showDebugInfo)
                        sectionRect.Height *= 2;

                    // With debug info the tumble-risk section gets double height, half of which
                    // goes to the debug drawing.
                    ix1 = paintTumbleRisc(gr, sectionRect, showDebugInfo);

                    sectionRect.Y = ix1;
                    sectionRect.Height = spaceYRest * 5;

                    // The Romberg section is the last one, so its bottom edge is the value the
                    // loop condition checks against the display height.
                    ix1 = paintRombergTest(gr, sectionRect);
                }

            }
            while (ix1 > dispRect.Height && !IsPrinting);
        }
    }
}
