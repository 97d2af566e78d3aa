using System.Drawing;
using System.Windows.Forms;

namespace NormeZo.Analyse
{
    /// <summary>
    /// Paints a control and its children into a graphics, as the comparisons' picture export and
    /// print need it: Mono's Control.DrawToBitmap paints no child controls.
    /// </summary>
    internal class ChildPainter : Control
    {
        private static readonly ChildPainter Painter = new ChildPainter();

        internal static void Paint(Graphics g, Control c)
        {
            var r = new Rectangle(Point.Empty, c.Size);
            g.IntersectClip(r);
            Painter.InvokePaintBackground(c, new PaintEventArgs(g, r));
            Painter.InvokePaint(c, new PaintEventArgs(g, r));
            for (int i = c.Controls.Count - 1; i >= 0; i--)
            {
                var state = g.Save();
                g.TranslateTransform(c.Controls[i].Left, c.Controls[i].Top);
                Paint(g, c.Controls[i]);
                g.Restore(state);
            }
        }
    }
}
