/*
 * A primitive for one line of text, one font line high at the engine's current PrintFont. Its
 * tokens are replaced at draw time, so the same text shows page-specific values.
 */
using System.Drawing;

namespace NormeZo.Printing
{
    public class PrintPrimitiveText : IPrintPrimitive
    {
        public string Text {
            set { _string = value; }
            get { return _string ; }
        }
        private string _string;

        public PrintPrimitiveText(string buf)
        {
            Text = buf;
        }

        public float CalculateHeight(PrintEngine engine, System.Drawing.Graphics graphics) 
        {
            // The height comes from the font alone, not from the text, so it counts as one line
            // whatever its length.
            return engine.PrintFont.GetHeight(graphics);
        }

        public void Draw(PrintEngine engine, float yPos, System.Drawing.Graphics graphics, System.Drawing.Rectangle elementBounds) 
        {
            graphics.DrawString(engine.ReplaceTokens(Text), engine.PrintFont, engine.PrintBrush, elementBounds.Left, yPos, new StringFormat());
        }
    }
}
