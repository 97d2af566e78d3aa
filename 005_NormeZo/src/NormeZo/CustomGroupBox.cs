/*
 * A GroupBox that draws its caption centered along the top edge. The base caption is kept empty so
 * the base class draws none, and OnPaint fills a rectangle in the background color behind the text
 * to cover the frame line there.
 */
using System.Drawing;
using System.Windows.Forms;

namespace NormeZo
{
    class CustomGroupBox : GroupBox
    {
        private string _Text = "";

        public CustomGroupBox()
            : base()
        {
            base.Text = "";
        }        

        public string Text
        {
            get
            {
                return _Text;
            }
            set
            {
                _Text = value;
                this.Invalidate();
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {

            base.OnPaint(e);

            SolidBrush brush = new SolidBrush(this.ForeColor);
            SolidBrush background = new SolidBrush(this.BackColor);

            Size textSize = TextRenderer.MeasureText(this.Text, this.Font);
            // Left edge of the centered text: a width of 200 and a text 80 wide give x = 60.
            int middle = (this.Width - textSize.Width) / 2;

            e.Graphics.FillRectangle(background, new Rectangle(middle, 0, textSize.Width, textSize.Height));
            e.Graphics.DrawString(this.Text, this.Font, brush, new PointF(middle, 0));
        }
    }
}
