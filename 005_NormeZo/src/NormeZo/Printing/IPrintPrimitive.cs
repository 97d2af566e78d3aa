/*
 * Contract for a printable piece that reports its height for a given engine and graphics context
 * and draws itself at a vertical position within given bounds.
 */
using System.Drawing;
using System.Drawing.Printing;
using System.Resources;

namespace NormeZo.Printing
{
    public interface IPrintPrimitive
    {
        float CalculateHeight(PrintEngine engine, Graphics graphics);
        void Draw(PrintEngine engine, float yPos, Graphics graphics, Rectangle elementBounds);
    }
}
