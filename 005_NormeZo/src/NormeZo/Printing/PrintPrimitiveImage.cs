/*
 * Wraps a bitmap as a print primitive. Its height is the bitmap's physical height converted into
 * the page's units, and Draw stretches the bitmap over the given width and height, starting at
 * yPos.
 */
using System.Drawing;
using System.Drawing.Drawing2D;

namespace NormeZo.Printing
{
    public class PrintPrimitiveImage : IPrintPrimitive
    {
        public Bitmap Image
        {
            set { _bitmap = value; }
            get { return _bitmap; }
        }
        private Bitmap _bitmap;

        public PrintPrimitiveImage(Bitmap buf)
        {
            Image = buf;
        }

        public float CalculateHeight(PrintEngine engine, System.Drawing.Graphics graphics) 
        {
            // Pixels become device units through the image resolution and DpiY. For example, 300
            // px at 300 dpi on a 600 dpi device gives 600. Subtracting two transformed points
            // yields a length that does not depend on the origin.
            PointF[] pts = { new PointF(0, 0), new PointF(0, Image.Height / Image.VerticalResolution * graphics.DpiY) };
            graphics.TransformPoints(CoordinateSpace.Page, CoordinateSpace.Device, pts);
            return pts[1].Y - pts[0].Y;
        }

        public void Draw(PrintEngine engine, float yPos, System.Drawing.Graphics graphics, System.Drawing.Rectangle elementBounds) 
        {
			graphics.SmoothingMode = SmoothingMode.HighQuality;
			graphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
			// Stretches to elementBounds without keeping the aspect ratio, and starts at yPos
			// rather than elementBounds.Top.
			graphics.DrawImage(Image, elementBounds.Left, yPos, elementBounds.Width, elementBounds.Height);
        }
    }
}
