/*
 * A horizontal rule primitive that takes a fixed 5 units of height and draws a 1-wide line inside
 * that band with the engine's brush.
 */
using System.Drawing;

namespace NormeZo.Printing
{
    public class PrintPrimitiveRule : IPrintPrimitive
    {
        public PrintPrimitiveRule()
        {
        }

        public float CalculateHeight(PrintEngine engine, System.Drawing.Graphics graphics) 
        {
            return 5;
        }

        public void Draw(PrintEngine engine, float yPos, System.Drawing.Graphics graphics, System.Drawing.Rectangle elementBounds) 
        {
            Pen pen = new Pen(engine.PrintBrush, 1);
            // The line is drawn 2 units below yPos, about the middle of the 5-unit band, across
            // the full width of elementBounds.
            graphics.DrawLine(pen, elementBounds.Left, yPos + 2, elementBounds.Right, yPos + 2);
        }
    }
}
