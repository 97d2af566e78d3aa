/*
 * Plots, for one reading session, how far each sample lies from the middle of the session bounds
 * over time. It also plots the step length between consecutive samples and a dashed line at the
 * mean distance. The constructor derives the distance arrays, mean and maximum from Session.Values
 * and adds check items to the context menu. Toggling an item, changing the zoom or creating the
 * handle calls BeginWork, whose worker runs createImage to draw the curves into a fixed 1200×800
 * bitmap while incWorkStep reports progress. OnPaint shows that progress until IsReady, then
 * stretches the bitmap into a layout with legend, axes and labels; the bitmap and penCenter are
 * drawn with under lock from both sides.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NormeZo
{
  class StatScreen_DistanceOverTime : StatScreen
  {
    /// <summary>
    /// Curve flags driven by the context menu; each change re-renders the bitmap through BeginWork.
    /// _showMean has no menu item and the constructor sets it false, so the moving-average curve is
    /// computed and drawn only if that changes.
    /// </summary>
    bool _showSway = true;
    bool _showBalancePoint;
    bool _showMean;
    bool _showDiff;
    bool _showLegend;

    Color ColorMeasureLine = Color.FromArgb(75, 172, 198);
    Color ColorCenter = Color.FromArgb(36, 87, 99);
    Color ColorDiff = Color.FromArgb(228, 109, 10);

    enum DispMode { Sway, Difference, BalancePoint, Legend }

    /// <summary>
    /// Only X is used: it holds the mean distance from the middle, drawn as the horizontal
    /// balance-point line; Y is set to 0.
    /// </summary>
    PointF _center;
    /// <summary>
    /// One value per sample, in sample order: distance from the bounds middle, distance moved since
    /// the previous sample, and the moving average of the first.
    /// </summary>
    float[] _graphData;
    float[] _diffData;
    float[] _meanGraphData;

    Bitmap _img;

    /// <summary>
    /// Progress counters for DrawWorkStatus; BeginWork sets the maximum to 30 plus the sample
    /// count, matching createImage's 10 + 10 + one per sample after the first + 10.
    /// </summary>
    int _workstep;
    int _maxworkstep;

    /// <summary>
    /// Largest distance from the middle over all samples; zero when there are no samples or all sit
    /// at the middle, which the zoom code turns into zoom 1.
    /// </summary>
    float _max;

    int lineWidth = 2;

    /// <summary>
    /// Dashed pen used by both the worker and the paint thread, hence locked around each draw.
    /// </summary>
    Pen penCenter;

    public StatScreen_DistanceOverTime(ReadingSession session)
    {
      Session = session;

      // Session.Values is read only here; createImage calls Session.FreeValues after a finished
      // render, so later drawing works from the arrays filled below.
      PointF[] points = Session.Values.ToArray();
      _img = new Bitmap(1200, 800);

      float[] dash = { 5, 3 };
      penCenter = new Pen(ColorCenter, lineWidth);
      penCenter.DashPattern = dash;

      // Arrays are sized to the sample count so their indexes line up with Values.
      if (points == null || points.Length == 0)      
      {
        _graphData = new float[0];
        _diffData = new float[0];
        _meanGraphData = new float[0];
                
      }
      else
      {
        _graphData = new float[points.Length];
        _diffData = new float[points.Length];
        _meanGraphData = new float[points.Length];
      }


      _showBalancePoint = true;
      _showMean = false;
      _showLegend = true;
      _showDiff = true;
      _showSway = true;

      //
      // Setup contextmenu
      //
      ContextMenuStrip.Items.Add(new ToolStripSeparator());
      // One checkable item per DispMode, tagged with the mode so tsmi_CheckedChanged can map it
      // back to its flag; the label is the localized resource "S_StatsDisplay_DispMode_" plus the
      // mode name. A new DispMode value needs a case in both switches, otherwise the default
      // throws.
      foreach (DispMode mode in Enum.GetValues(typeof(DispMode)))
      {
        string name = Program.Resource.GetString("S_StatsDisplay_DispMode_" + mode.ToString(), Program.Culture);
        var tsmi = new ToolStripMenuItem(name);

        tsmi.Name = tsmi.Text = name;

        switch (mode)
        {
          case DispMode.Sway: tsmi.Checked = _showSway; break;
          case DispMode.Difference: tsmi.Checked = _showDiff; break;
          case DispMode.BalancePoint: tsmi.Checked = _showBalancePoint; break;
          case DispMode.Legend: tsmi.Checked = _showLegend; break;
          default: throw new Exception("DisplayMode " + mode.ToString() + " NotDefined");
        }

        tsmi.Tag = mode;
        tsmi.CheckOnClick = true;
        tsmi.CheckedChanged += new EventHandler(tsmi_CheckedChanged);

        ContextMenuStrip.Items.Add(tsmi);
      }





      //
      // Calc Graphdata, Arithmetic mean and Zoom
      //
      float mean = 0;
      // Ring buffer for calcMeanGraph's moving average.
      float[] xMean = new float[125]; //125 =  5sek wenn 25mal pro sek gemessen wird
      int ixXMean = 0;
      // The previous offset starts at 0,0, the middle, so _diffData[0] equals _graphData[0].
      float prevX = 0;
      float prevY = 0;
      for (int i = 0; i < points.Length; i++)
      {
        // Offset of the sample from the middle of Session.Bounds; bounds 400 wide and 300 high
        // with point (230, 110) give (30, -40) and a distance of 50.
        float x = points[i].X - Session.Bounds.Width / 2;
        float y = points[i].Y - Session.Bounds.Height / 2;
        _graphData[i] = (float)Math.Sqrt(x * x + y * y);
        
        float diffX = x - prevX;
        float diffY = y - prevY;
        // Length of the step from the previous sample, shown as the difference curve.
        _diffData[i] = (float)Math.Sqrt(diffX * diffX + diffY * diffY);

        prevX = x;
        prevY = y;

        mean += _graphData[i];
        if (Math.Abs(_graphData[i]) > _max)
          _max = (float)Math.Abs(_graphData[i]);

        if (_showMean)
          calcMeanGraph(i, 125, ref xMean, ref ixXMean, ref _meanGraphData, _graphData[i]);

      }

      // Mean distance, drawn as the balance-point line.
      _center.X = mean / points.Length;
      _center.Y = 0;

      var chartHeight = Session.Bounds.Width/2;
      // Zoom that makes the largest distance reach the top of the chart, whose value range is half
      // the bounds width: width 400 and _max 50 give 200 / 50 = 4.
      AutoZoomLevel = _max == 0 ? 1 : chartHeight / _max; // no distance from the centre: 100%

      _statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_DistanceOverTime);

      Mode = StatsDisplayMode.DistanceOverTime;
      // Treats the numeric value of Mode as a power of two; a value of 8 gives position 3.
      Position = (int)Math.Log((int)Mode, 2);

      Dock = DockStyle.Fill;
      BorderStyle = BorderStyle.FixedSingle;
      DoubleBuffered = true;
      ResizeRedraw = true;
    }


    /// <summary>
    /// Like the constructor's auto zoom, but with 10 units of headroom and truncated to an integer:
    /// width 400 and _max 50 give 190 / 50 = 3.8, so 3.
    /// </summary>
    public override void CalcAutoZoom()
    {
      var chartHeight = Session.Bounds.Width / 2 - 10;//damit line nicht am rand klebt
      AutoZoomLevel = _max == 0 ? 1 : (int)(chartHeight / _max);
    }

    /// <summary>
    /// Centred moving average over nbMeanValues samples. value goes into the ring buffer xMean at
    /// ixXMean, which wraps to 0 at the end. Until nbMeanValues samples have arrived only slots
    /// 0..i are filled and averaged; afterwards all are. The result is written to graph at i -
    /// nbMeanValues/2, clamped into the array, so with 125 values the average for i = 200 lands at
    /// index 138, and the first 63 calls all write index 0.
    /// </summary>
    private float calcMeanGraph(int i, int nbMeanValues, ref float[] xMean, ref int ixXMean, ref float[] graph, float value)
    {
      int iMax = Math.Min(i + 1, nbMeanValues);

      xMean[ixXMean] = value;
      ixXMean++;
      if (ixXMean == xMean.Length)
        ixXMean = 0;

      float sum = 0;
      for (int j = 0; j < iMax; j++)
      {
        sum += xMean[j];
      }
      sum = sum / iMax;

      int ix = Math.Max(0, i - nbMeanValues / 2);
      ix = Math.Min(ix, graph.Length - 1);

      graph[ix] = sum;

      return sum;
    }

    
    /// <summary>
    /// Maps the item's tag back to its flag and re-renders, since the curves are baked into the
    /// bitmap.
    /// </summary>
    private void tsmi_CheckedChanged(object sender, EventArgs e)
    {
      var tsmi = (ToolStripMenuItem)sender;

      var owner = (ToolStripMenuItem)tsmi.OwnerItem;

      var mode = (DispMode)tsmi.Tag;

      switch (mode)
      {
        case DispMode.BalancePoint: _showBalancePoint = tsmi.Checked; break;
        case DispMode.Difference: _showDiff = tsmi.Checked; break;
        case DispMode.Sway: _showSway = tsmi.Checked; break;
        case DispMode.Legend: _showLegend = tsmi.Checked; break;
        default: throw new Exception("DisplayMode " + mode.ToString() + " NotDefined");
      }
      BeginWork();
    }


    protected override void Dispose(bool disposing)
    {
      // The bitmap is disposed under its lock, so it is not released while OnPaint or createImage
      // is inside a lock on it.
      if (disposing)
      {
        _graphData = null;
        _meanGraphData = null;

        if (_img != null)
          lock (_img)
            _img.Dispose();
      }

      base.Dispose(disposing);
    }

    protected override void OnHandleCreated(EventArgs e)
    {
      base.OnHandleCreated(e);

      BeginWork();
    }

    /// <summary>
    /// Resets progress and starts the background render; reached from handle creation, zoom changes
    /// and menu toggles.
    /// </summary>
    void BeginWork()
    {
      _workstep = 0;
      _maxworkstep = 30 + _graphData.Length;

      StartWorkerThread();
    }

    /// <summary>
    /// Background rendering body; all drawing into _img happens in createImage.
    /// </summary>
    public override void Worker_DoWork()
    {
      createImage();
    }
    
    protected override void OnZoomChanged()
    {
      BeginWork();
    }
    
    /// <summary>
    /// While IsReady is false only progress is drawn, so a half-drawn bitmap is never shown.
    /// Afterwards the bitmap is stretched into graphRect, and the legend, grid, labels and border
    /// are drawn around it on the paint thread.
    /// </summary>
    protected override void OnPaint(PaintEventArgs e)
    {
      base.OnPaint(e);

      // waiting for worker thread to finish
      if (!IsReady)
      {
        DrawWorkStatus(e.Graphics, Font, _workstep, _maxworkstep);
        return;
      }

      //
      // Setup drawing area
      //
      Rectangle Rect;
      // When printing, the clip rectangle is the target area, so the legend is offset by its
      // corner further down.
      if (IsPrinting)
      {
        Rect = e.ClipRectangle;
      }
      else
      {
        Rect = DisplayRectangle;
      }

      e.Graphics.SmoothingMode = SmoothingMode.HighQuality;
      e.Graphics.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
      e.Graphics.Clear(Color.White);


      string XAxisText = Resource.S_StatsDisplay_DistanceOverTime_XAxis;
      string YAxisText = Resource.S_StatsDisplay_DistanceOverTime_YAxis;

      if (Program.ShowUnits)
        YAxisText += " [" + Program.LengthUnit + "]";

      float measureHeight = e.Graphics.MeasureString("X", Font).Height;
      float measureWidth = e.Graphics.MeasureString("X", Font).Width;

      RectangleF legendRect = new RectangleF();
      Rectangle graphRect = Rect;


      float paddingLegendText = measureWidth * 2;

      string strLine = Resource.S_StatsDisplay_DistanceOverTime_Legend_Line;
      string strDiff = Resource.S_StatsDisplay_DistanceOverTime_Legend_Diff;
      if (Program.ShowUnits)
      {
        strLine = strLine + " [" + Program.LengthUnit + "]";
        strDiff = strDiff + " [" + Program.LengthUnit + "]";
      }
      string strBalancePoint = Resource.S_StatsDisplay_DistanceOverTime_Legend_BalancePoint;


      //
      //convert values for axis
      //      
      int measureYWidth = (int)e.Graphics.MeasureString("123.45", Font).Width;
      // Sample number widths reserve room for y labels on the left and for the last x label
      // overhanging the right edge; distY and distX reserve 1.5 and 3 text lines above and below
      // the graph.
      int measureXWidth = (int)e.Graphics.MeasureString("23.45", Font).Width;
      int distY = (int)(measureHeight * 1.5);
      int distX = (int)(measureHeight * 3);

      //
      // Draw the legend box and calculate size for the graph
      //
      float legendW = 0;
      float legendH = 0;
      // Legend height is one text line per visible curve plus one spare; width fits the longest
      // label plus the sample-line length. In portrait (width under 1.5 × height) the legend takes
      // space above the graph, otherwise to its left: 800×600 is portrait, 1000×600 landscape.
      if (_showLegend)
      {
        legendRect.X = measureWidth;
        legendRect.Y = measureHeight;

        if(_showSway)
        {

          legendRect.Width =  Math.Max(e.Graphics.MeasureString(strLine, Font).Width + paddingLegendText, legendRect.Width);
          legendRect.Height += measureHeight;
        }
        if (_showBalancePoint)
        {
          legendRect.Width = Math.Max(e.Graphics.MeasureString(strBalancePoint, Font).Width + paddingLegendText, legendRect.Width);
          legendRect.Height += measureHeight;
        }
        if (_showDiff)
        {
          legendRect.Width = Math.Max(e.Graphics.MeasureString(strDiff , Font).Width + paddingLegendText, legendRect.Width);
          legendRect.Height += measureHeight;
        }

        legendRect.Height += measureHeight;

        
        legendRect.Width += measureWidth;

        legendW = legendRect.X + legendRect.Width;
        legendH = legendRect.Y + legendRect.Height;
        if (Rect.Width < Rect.Height * 1.5)
        {
          //portrait - höhe anpassen
          legendW = 0;
        }
        else
        {
          // landscape - Breiten anpassen
          legendH = 0;
        }
      }

      // Graph area is the drawing area minus the y-label column and legend on the left, the
      // x-label overhang on the right, and 1.5 lines plus legend above and 3 lines below.
      graphRect.X += (int)(measureYWidth + legendW);
      //Maximalwert plus ein wenig Padding
      graphRect.Width -= (int)(measureYWidth + measureXWidth + legendW);
      graphRect.Y += (int)(distY + legendH);
      graphRect.Height -= (int)(distY + distX + legendH);


      // The 1200×800 bitmap is scaled to fit, so its lines thin or thicken with the window size.
      lock (_img) e.Graphics.DrawImage(_img, graphRect);

      var boldFont = new Font(Font, FontStyle.Bold);


      string fmtStr = "N0";
      double[] ryMax = new double[5];

      float rry;
      float rxx = 0;
      // The y axis runs from 0 to half the bounds width divided by Zoom, the same range
      // createImage maps onto the bitmap height, so the scaled image and these grid lines agree.
      float ryy = Session.Bounds.Width / 2f / Zoom;
      float ryValue;
      float ryScale = (1 / (ryy - rxx)) * graphRect.Height;
      float FirstYHgtPos = graphRect.Bottom;

      if (_showLegend)
      {
        float posX = legendRect.X;
        float posY = legendRect.Y;

        if (IsPrinting)
        {
          posX += e.ClipRectangle.Left;
          posY += e.ClipRectangle.Top;
        }

        if(_showSway)
        {
          e.Graphics.DrawLine(new Pen(ColorMeasureLine, lineWidth), posX, posY + measureHeight / 2, posX + paddingLegendText, posY + measureHeight / 2);
          e.Graphics.DrawString(strLine, Font, Brushes.Black, posX + paddingLegendText + 3, posY);
          posY += measureHeight;
        }

        if (_showDiff)
        {
          e.Graphics.DrawLine(new Pen(ColorDiff, lineWidth), posX, posY + measureHeight / 2, posX + paddingLegendText, posY + measureHeight / 2);
          e.Graphics.DrawString(strDiff , Font, Brushes.Black, posX + paddingLegendText + 3, posY);
          posY += measureHeight;
        }

        if (_showBalancePoint)
        {
          lock (penCenter) e.Graphics.DrawLine(penCenter, posX, posY + measureHeight / 2, posX + paddingLegendText, posY + measureHeight / 2);
          e.Graphics.DrawString(strBalancePoint, Font, Brushes.Black, posX + paddingLegendText + 3, posY);
          posY += measureHeight;
        }
      }

      // y-axis
      ryMax[0] = ((double)Session.Bounds.Left + ((double)Session.Bounds.Width / 6) - Session.Bounds.Width / 2) * (1 / (double)Zoom);
      // Grid values are Left plus k/6 of the width minus half the width, divided by Zoom. With
      // Left 0, width 600 and zoom 2 they are -100, -50, 0, 50, 100 against a top value of 150;
      // the first three fall at or below the bottom and are skipped, while 50 and 100 land 1/3 and
      // 2/3 up.
      ryMax[1] = ((double)Session.Bounds.Left + ((double)Session.Bounds.Width * 2 / 6) - Session.Bounds.Width / 2) * (1 / (double)Zoom);
      ryMax[2] = ((double)Session.Bounds.Left + ((double)Session.Bounds.Width * 3 / 6) - Session.Bounds.Width / 2) * (1 / (double)Zoom);
      ryMax[3] = ((double)Session.Bounds.Left + ((double)Session.Bounds.Width * 4 / 6) - Session.Bounds.Width / 2) * (1 / (double)Zoom);
      ryMax[4] = ((double)Session.Bounds.Left + ((double)Session.Bounds.Width * 5 / 6) - Session.Bounds.Width / 2) * (1 / (double)Zoom);

      // One decimal place when the highest grid value, in display units, is under 19.
      if (Math.Abs(Program.ConvertMillimeter(ryMax[4])) < 19)
        fmtStr = "N1";

      for (int i = 0; i < ryMax.Length; i++)
      {
        ryValue = (float)ryMax[i];
        rry = FirstYHgtPos - ((ryValue - rxx) * ryScale);
        // Skips values below the range or above it, and lines within one pixel of the bottom or
        // top edge.
        if (rry > graphRect.Bottom - 1 || rry <= graphRect.Top + 1) continue;
        e.Graphics.DrawLine(Pens.LightGray, graphRect.Left - 5, rry, graphRect.Right, rry);
        var tmp = Program.ConvertMillimeter(ryMax[i]).ToString(fmtStr);
        e.Graphics.DrawString(tmp, Font, Brushes.Black, new PointF(graphRect.Left - e.Graphics.MeasureString(tmp, Font).Width - 1, rry - e.Graphics.MeasureString(tmp, Font).Height / 2));

        // Stops painting once the worker has a cancellation pending.
        if (Worker.CancelPending)
          return;
      }
      e.Graphics.DrawString(YAxisText, Font, Brushes.Black, new PointF(graphRect.Left - measureYWidth + measureWidth, graphRect.Top - distY + measureHeight * 0.25f));

      // x-axis
      int multiplier = -1;
      // Starts with 12 time divisions and halves while a "30.0"-wide label plus 5 pixels does not
      // fit in one division: 12, 6, 3, 1.5; below 1 no x grid is drawn at all.
      float step = 12;
      bool found = true;
      while (e.Graphics.MeasureString("30.0", Font).Width + 5 > graphRect.Width / step)
      {
        step = step / 2;
        if (step < 1)
        {
          found = false;
          break;
        }
      }

      if (found)
      {
        for (float akt = graphRect.Left; akt <= graphRect.Right; akt += graphRect.Width / step)
        {
          multiplier++;
          e.Graphics.DrawLine(Pens.LightGray, akt, graphRect.Top, akt, graphRect.Bottom + 5);
          // Label is the division index times Duration / step seconds; a 30 s session with 6
          // divisions gives 0, 5, 10 … 30.
          string tmpTime = (multiplier * (Session.Duration.TotalSeconds / step)).ToString("N1");
          int center = (int)e.Graphics.MeasureString(tmpTime, Font).Width / 2;
          e.Graphics.DrawString(tmpTime, Font, Brushes.Black, new PointF(akt - center, graphRect.Bottom + 1));
          if (Worker.CancelPending)
            return;
        }
      }

      // "Zeit" is measured only for a line height; the axis title sits one line below the graph,
      // the zoom text two lines.
      e.Graphics.DrawString(XAxisText, Font, Brushes.Black, graphRect.Right - e.Graphics.MeasureString(XAxisText, Font).Width - 3, graphRect.Bottom + e.Graphics.MeasureString("Zeit", Font).Height);

      // 0-Line
      e.Graphics.DrawLine(new Pen(Color.DarkGray, lineWidth), graphRect.Left, FirstYHgtPos - ((0f - rxx) * ryScale), graphRect.Right, FirstYHgtPos - ((0f - rxx) * ryScale));

      // Border
      e.Graphics.DrawRectangle(new Pen(Color.Black, 1), graphRect.X, graphRect.Y, graphRect.Width - 1, graphRect.Height - 1);

      //
      // Draw Zoomstate
      //
      string zoomText = string.Format("{0}: x{1}", "Zoom", Zoom);
      e.Graphics.DrawString(zoomText, Font, Brushes.Black, Rect.Right - e.Graphics.MeasureString(zoomText, Font).Width - 3, graphRect.Bottom + 2 * e.Graphics.MeasureString("Zeit", Font).Height);
    }


    /// <summary>
    /// Runs on the worker thread. Each enabled curve becomes a GraphicsPath of segments between
    /// consecutive samples, which is then closed down to the bottom edge and drawn as an outline;
    /// the balance point is a horizontal dashed line. If a cancel is pending, IsReady stays false
    /// and OnPaint keeps showing progress until a later run completes.
    /// </summary>
    void createImage()
    {
      Graphics g;
      lock (_img) g = Graphics.FromImage(_img);
      using (g)
      {

      GraphicsPath MeasureLine = new GraphicsPath();
      GraphicsPath diffLine = new GraphicsPath();
      GraphicsPath MeanLine = new GraphicsPath();


      RectangleF rect;
      lock (_img) rect = new RectangleF(0, 0, _img.Width, _img.Height);

      lock (_img) g.Clear(Color.Transparent);
      lock (_img) g.Clear(Color.White);

      float yMin = 0;
      // Value at the top of the image, the same range OnPaint uses for its y grid.
      float yMax = Session.Bounds.Width / 2f / Zoom;
      float ryScale = (1 / (yMax - yMin)) * rect.Height;
      float FirstYHgtPos = rect.Bottom;



      incWorkStep(10);

      incWorkStep(10);
      // Horizontal pixels per sample: 1200 pixels for 600 samples gives 2 each. With no samples
      // this is infinite, but the loop and the closing blocks do not run.
      float stepTime = rect.Width / _graphData.Length;
      PointF prevPoint = new PointF();
      PointF curPoint = new PointF();

      // Starts at 1 because each step adds the segment from sample i-1 to sample i; identical
      // endpoints are skipped.
      for (int i = 1; i < _graphData.Length; i++)
      {

        if (_showSway)
        {
          prevPoint = new PointF(rect.Left + (stepTime * (i - 1)), FirstYHgtPos - ((_graphData[i - 1] - yMin) * ryScale));
          curPoint = new PointF(rect.Left + (stepTime * i), FirstYHgtPos - ((_graphData[i] - yMin) * ryScale));
          if (prevPoint != curPoint)
            MeasureLine.AddLine(prevPoint, curPoint);
        }
        if (_showDiff)
        {
          prevPoint = new PointF(rect.Left + (stepTime * (i - 1)), FirstYHgtPos - ((_diffData[i - 1] - yMin) * ryScale));
          curPoint = new PointF(rect.Left + (stepTime * i), FirstYHgtPos - ((_diffData[i] - yMin) * ryScale));
          if (prevPoint != curPoint)
            diffLine.AddLine(prevPoint, curPoint);
        }
        if (_showMean)
        {
          prevPoint = new PointF(rect.Left + (stepTime * (i - 1)), FirstYHgtPos - ((_meanGraphData[i - 1] - yMin) * ryScale));
          curPoint = new PointF(rect.Left + (stepTime * i), FirstYHgtPos - ((_meanGraphData[i] - yMin) * ryScale));
          if (prevPoint != curPoint)
            MeanLine.AddLine(prevPoint, curPoint);
        }
        incWorkStep(1);

        if (Worker.CancelPending)
          return;
      }


      // Closes the curve along the right edge and the bottom so the figure outlines the area under
      // it; values above the top map to negative y and are clipped by the bitmap.
      if (_showSway && _graphData.Length > 0)
      {
        MeasureLine.AddLine(rect.Left + stepTime * (_graphData.Length - 1), FirstYHgtPos - ((_graphData[_graphData.Length - 1] - yMin) * ryScale), rect.Right, FirstYHgtPos);
        MeasureLine.AddLine(rect.Right, FirstYHgtPos, rect.Left, FirstYHgtPos);
        MeasureLine.CloseFigure();
        lock (_img) g.DrawPath(new Pen(ColorMeasureLine, lineWidth), MeasureLine);
      }
      if (_showDiff && _diffData.Length > 0)
      {
        diffLine.AddLine(rect.Left + stepTime * (_diffData.Length - 1), FirstYHgtPos - ((_diffData[_diffData.Length - 1] - yMin) * ryScale),  rect.Right, FirstYHgtPos);
        diffLine.AddLine(rect.Right, FirstYHgtPos, rect.Left, FirstYHgtPos);
        diffLine.CloseFigure();
        lock (_img) g.DrawPath(new Pen(ColorDiff, lineWidth), diffLine);
      }
      if (_showMean && _meanGraphData.Length > 0)
      {
        MeanLine.AddLine(rect.Left + stepTime * (_meanGraphData.Length - 1), FirstYHgtPos - ((_meanGraphData[_meanGraphData.Length - 1] - yMin) * ryScale), rect.Right, FirstYHgtPos);
        MeanLine.AddLine(rect.Right, FirstYHgtPos, rect.Left, FirstYHgtPos);
        MeanLine.CloseFigure();
        lock (_img) g.DrawPath(new Pen(ColorCenter, lineWidth), MeanLine);
      }
      incWorkStep(10);


      // Dashed line at the mean distance across the full width.
      if (_showBalancePoint)
        lock (_img) lock (penCenter)
          g.DrawLine(penCenter, rect.Left, FirstYHgtPos - (((float)_center.X - yMin) * ryScale), rect.Right, FirstYHgtPos - (((float)_center.X - yMin) * ryScale));
      }


      // Only a completed render marks the control ready; after this, drawing needs only the
      // derived arrays, which the constructor already filled.
      if (!Worker.CancelPending)
      {
        IsReady = true;
        Session.FreeValues();
      }
      Invalidate();
    }


    /// <summary>
    /// Advances the progress shown by OnPaint. A repaint is requested only when the count lands on
    /// a multiple of 10, about once per 10 samples, and only once a window handle exists; nothing
    /// is counted while a cancel is pending.
    /// </summary>
    void incWorkStep(int amount)
    {
      IsReady = false; //waehrend des zeichnens keine kollision mit painting errlauben

      if (Worker.CancelPending) return;

      _workstep += amount;

      if (HandleCreated)
      {
        if (_workstep % 10 == 0 || amount > 10)
          Invalidate();
      }
    }

  }
}
