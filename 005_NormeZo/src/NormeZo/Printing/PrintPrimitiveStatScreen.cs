/*
 * Adapter that hands height calculation and drawing to a StatScreen, passing the engine along.
 * Draw ignores yPos; the screen receives only elementBounds.
 */
using System.Drawing;

namespace NormeZo.Printing
{
    public class PrintPrimitiveStatScreen : IPrintPrimitive
    {
        private StatScreen _screen;

        public PrintPrimitiveStatScreen(StatScreen screen)
        {
            _screen = screen;
        }

        public float CalculateHeight(PrintEngine engine, System.Drawing.Graphics graphics) 
        {
            return _screen.CalculatePrintHeight(engine, graphics);
        }

        public void Draw(PrintEngine engine, float yPos, System.Drawing.Graphics graphics, System.Drawing.Rectangle elementBounds) 
        {
            _screen.Print(graphics, elementBounds, engine);
        }
    }
}
