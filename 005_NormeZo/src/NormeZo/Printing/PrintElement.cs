using System.Collections;
using System.Drawing;

namespace NormeZo.Printing
{
    /// <summary>
    /// Container of print primitives that the engines and forms fill: text, rules, blank lines,
    /// label/value lines and stat screens. The primitives are stacked from top to bottom.
    /// </summary>
    public class PrintElement : IPrintPrimitive
    {
        private IPrintable _printObject;
        private ArrayList _printPrimitives = new ArrayList();

        /// <summary>
        /// Sub-heading of the element: the caption of the box that holds its stat screen, or ""
        /// when it has none.
        /// </summary>
        public string Name
        {
            get { return _name; }
        }
        private string _name = "";

        /// <summary>
        /// printObject is null for header, footer and info blocks.
        /// </summary>
        public PrintElement(IPrintable printObject)
        {
            _printObject = printObject;
        }

        public void AddText(string buf)
        {
            _printPrimitives.Add(new PrintPrimitiveText(buf));
        }

        public void AddHorizontalRule()
        {
            _printPrimitives.Add(new PrintPrimitiveRule());
        }

        public void AddBlankLine()
        {
            AddText("");
        }

        public void AddData(string label, string value)
        {
            AddText(label + ": " + value);
        }

        public void AddStatScreen(StatScreen screen)
        {
            if (screen.Parent != null && !string.IsNullOrEmpty(screen.Parent.Text))
                _name = screen.Parent.Text;
            _printPrimitives.Add(new PrintPrimitiveStatScreen(screen));
        }

        /// <summary>
        /// Sum of the primitives' heights. An element holding only a stat screen returns the
        /// screen's own value, where 0 or less means "no height of its own".
        /// </summary>
        public float CalculateHeight(PrintEngine engine, Graphics graphics)
        {
            float height = 0;
            foreach (IPrintPrimitive primitive in _printPrimitives)
                height += primitive.CalculateHeight(engine, graphics);
            return height;
        }

        /// <summary>
        /// Draws the primitives one below the other, starting at yPos.
        /// </summary>
        public void Draw(PrintEngine engine, float yPos, Graphics graphics, Rectangle elementBounds)
        {
            foreach (IPrintPrimitive primitive in _printPrimitives)
            {
                primitive.Draw(engine, yPos, graphics, elementBounds);
                yPos += primitive.CalculateHeight(engine, graphics);
            }
        }

        /// <summary>
        /// Fits the primitives into elementBounds: those with a height of their own get it, the
        /// others share the rest of the rectangle. yPos is where the caller drew the sub-heading.
        /// </summary>
        public void DrawScaled(PrintEngine engine, float yPos, Graphics graphics, Rectangle elementBounds)
        {
            float fixedHeight = 0;
            int nbFree = 0;
            foreach (IPrintPrimitive primitive in _printPrimitives)
            {
                float h = primitive.CalculateHeight(engine, graphics);
                if (h > 0) fixedHeight += h; else nbFree++;
            }
            float freeHeight = nbFree == 0 ? 0 : System.Math.Max(0, elementBounds.Height - fixedHeight) / nbFree;

            float y = elementBounds.Top;
            foreach (IPrintPrimitive primitive in _printPrimitives)
            {
                float h = primitive.CalculateHeight(engine, graphics);
                if (h <= 0) h = freeHeight;
                Rectangle bounds = new Rectangle(elementBounds.Left, (int)y, elementBounds.Width, (int)h);
                // Clipped to its own rectangle: a stat screen's OnPaint clears what it may draw on.
                System.Drawing.Drawing2D.GraphicsState state = graphics.Save();
                graphics.SetClip(bounds);
                primitive.Draw(engine, y, graphics, bounds);
                graphics.Restore(state);
                y += h;
            }
        }
    }
}
