/*
 * Builds a polar histogram of the session points around the centre of the normalised unit square.
 * Each point's angle falls into one of 360 one-degree bins weighted 1/N, and the bin totals are
 * drawn as radii of a closed outline. The bins are also summed into four 90° quadrants, which form
 * a four-vertex polygon on the diagonals whose area is computed. OnZoomChanged does all the
 * computing and is called from the constructor; Worker_DoWork is empty.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NormeZo.Printing;

namespace NormeZo
{
    class StatScreen_PolarCoords : StatScreen
    {
        /// <summary>
        /// 360 points in unit-square coordinates centred on (0.5, 0.5). Each point's distance from
        /// the centre is the fraction of points in that degree bin.
        /// </summary>
        private PointF[] _polarData;
        /// <summary>
        /// Four vertices at 45°, 135°, 225° and 315°, each placed at its quadrant's total as the
        /// radius.
        /// </summary>
        private PointF[] _polygonPoints;
        /// <summary>
        /// Area of that quadrilateral, expressed as a percentage of the unit square.
        /// </summary>
        private float _polygonArea;

        /// <summary>
        /// Controls whether OnPaint draws the quadrant polygon. The constructor sets it to false.
        /// </summary>
        private bool _doShowPolygon;

        /// <summary>
        /// Расчет массива точек для вывода отношения между углом точки относительно центра и радиусом точки
        /// </summary>
        /// <param name="session">Массив точек для вывода</param>
        public StatScreen_PolarCoords(ReadingSession session)
            : base()
        {
            this.Session = session;
            this._doShowPolygon = false;
            this._statScreensToolTips.SetToolTip(this, Resource.S_StatsScreen_Tooltip_PolarCoords);
            this.Position = (int)Math.Log((double)this.Mode, 2);
            this.Dock = DockStyle.Fill;
            this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            OnZoomChanged();
        }

        protected override void OnZoomChanged()
        {
            // Normalizing points to unit square
            PointF[] points = this.Session.Values.ToArray();
            // Each point is normalised with the current Zoom, the session bounds and SysCal, so
            // the result depends on the zoom.
            for (int i = 0; i < points.Length; i++)
                points[i] = Program.MainWnd.BalanceBoard.normalizePoint(points[i], Zoom, this.Session.Bounds, this.Session.SysCal);
            
            float[] values = new float[360];
            foreach (PointF point in points)
            {
                double x = point.X - 0.5f;
                // Y is negated so that up is positive, because screen Y grows downward.
                double y = (point.Y - 0.5f) * -1f;
                double r = Math.Sqrt(x * x + y * y);
                double alpha;
                
                // Acos returns 0..π. Points below the centre are mirrored to 2π − acos; for
                // example, x = 0, y = −1 gives π/2, which becomes 3π/2 = 270°.
                if(y >= 0)
                    alpha = Math.Acos(x/r);
                else
                    alpha = 2 * Math.PI - Math.Acos(x/r);

                if (alpha < 0)
                    alpha += 2 * Math.PI;

                // A point exactly at the centre has r = 0 and a NaN angle. It is skipped but still
                // counts in points.Length, so the bins then sum to less than 1.
                if(!Double.IsNaN(alpha))
                    values[(int)((alpha * 180 / Math.PI) % 360)] += 1.0f / points.Length; // normalizing values to unit circle
            }
            this._polarData = new PointF[values.Length];

            float[] quadrantValues = new float[4];
            for (int i = 0; i < this._polarData.Length; i++)
            {
                // i / 90 assigns bins 0–89 to quadrant 0, 90–179 to quadrant 1, and so on.
                quadrantValues[i / (this._polarData.Length/4)] += values[i];

                float x = (float)(Math.Cos(i * Math.PI / 180) * values[i]);
                float y = (float)(Math.Sin(i * Math.PI / 180) * values[i]);

                // Converts back from polar form to unit-square coordinates, negating y again for
                // screen orientation.
                this._polarData[i] = new PointF(x + 0.5f, y * -1 + 0.5f);
            }

            this._polygonPoints = new PointF[4];
            for (int i = 0; i < quadrantValues.Length; i++)
            {
                double x = Math.Cos((45 + i * 90) * Math.PI / 180) * quadrantValues[i];
                double y = Math.Sin((45 + i * 90) * Math.PI / 180) * quadrantValues[i];

                this._polygonPoints[i] = new PointF((float)(x + 0.5), (float)(y * -1 + 0.5));
            }
            // Quadrilateral area as half the cross product of its diagonals, multiplied by 100.
            // With every quadrant at 0.25, both diagonals are 0.5 long and perpendicular, giving
            // 0.5 * 0.25 * 100 = 12.5.
            this._polygonArea = 100 * (float)(0.5 * Math.Abs((this._polygonPoints[0].Y - this._polygonPoints[2].Y) * (this._polygonPoints[3].X - this._polygonPoints[1].X) + (this._polygonPoints[1].Y - this._polygonPoints[3].Y) *(this._polygonPoints[0].X - this._polygonPoints[2].X)));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle rect;

            if (IsPrinting)
            {
                // When printing, the target area comes from the clip rectangle instead of the
                // control's display area.
                rect = calcCenterRect(e.ClipRectangle);
            }
            else
            {
                rect = calcCenterRect(DisplayRectangle);
            }

            e.Graphics.Clear(Color.White);

            this.drawBG(e.Graphics, rect);

            System.Drawing.Drawing2D.GraphicsPath path = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
            // The unit-square points are scaled only by the rectangle's width and height.
            for (int i = 1; i < this._polarData.Length; i++)
                path.AddLine(this._polarData[i - 1].X * rect.Width, this._polarData[i - 1].Y * rect.Height, this._polarData[i].X * rect.Width, this._polarData[i].Y * rect.Height);
            // Closing the figure joins the 359° bin back to the 0° bin.
            path.CloseAllFigures();

            e.Graphics.FillPath(Brushes.LightGray, path);
            e.Graphics.DrawPath(Pens.DeepSkyBlue, path);

            if (this._doShowPolygon)
            {
                System.Drawing.Drawing2D.GraphicsPath pPath = new System.Drawing.Drawing2D.GraphicsPath(System.Drawing.Drawing2D.FillMode.Winding);
                for (int i = 1; i < this._polygonPoints.Length; i++)
                    pPath.AddLine(this._polygonPoints[i - 1].X * rect.Width, this._polygonPoints[i - 1].Y * rect.Height, this._polygonPoints[i].X * rect.Width, this._polygonPoints[i].Y * rect.Height);
                pPath.CloseAllFigures();

                e.Graphics.FillPath(new SolidBrush(Color.FromArgb(100, Color.Pink)), pPath);
                e.Graphics.DrawPath(Pens.Red, pPath);
            }

            this.drawCoordSystem(e.Graphics, rect);
            // The area is shown at the top-left corner with the default two-decimal "f" format.
            e.Graphics.DrawString("Eckfläche: " + String.Format("{0:f}", _polygonArea), this.Font, Brushes.Black, PointF.Empty);
        }

        /// <summary>
        /// Nothing happens on the worker; all computation is done in OnZoomChanged on the calling
        /// thread.
        /// </summary>
        public override void Worker_DoWork()
        {
        }
    }
}
