/*
 * Prints one ReadingSession over as many pages as its elements need. Each page draws the header,
 * footer and an info block (client, start time, type). The elements follow in square half-width
 * cells two to a row, but an element with a positive CalculateHeight takes the full width at that
 * height. _printIndex survives between OnPrintPage calls, so each page resumes where the last one
 * stopped. _pageNum counts pages for [PageNum], and OnBeginPrint resets both counters. PrintFont
 * is switched during layout, so each primitive draws with the font set at that moment.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace NormeZo.Printing
{
    public class PrintEngineSingle : PrintEngine
    {
        public ReadingSession _session;
        private Client _client;
        /// <summary>
        /// Index of the next element to print; it carries over from one page to the next.
        /// </summary>
        public int _printIndex;
        private int _pageNum;
        /// <summary>
        /// These fonts are assigned to PrintFont in turn: headline for the info block, subheadline
        /// for element names, text for element contents.
        /// </summary>
        public Font _textFont = new Font("Arial", 9);
        public Font _headlineFont = new Font("Verdana", 12, FontStyle.Bold);
        public Font _subHeadlineFont = new Font("Verdana", 11, FontStyle.Italic);

        public PrintEngineSingle(ReadingSession session)
        {
            init();
            _session = session;
            DBManager manager = new DBManager();
            manager.fillData("select * from CLIENTS where CLIENTID=" + _session.ClientID);
			// wenn kein Klient gefunden dann zeige einen "Unknown"-Eintrag
			if (manager.Data.Rows.Count == 0)
			{
				_client = new Client(0);
				_client.BirthDayAsString = System.DateTime.Today.ToShortDateString();
				_client.FirstName = Resource.S_PrintEngine_UnknownName;
				_client.LastName = Resource.S_PrintEngine_UnknownName;
				_client.GenderAsString = Resource.S_PrintEngine_UnknownGender;
				_client.Weight = 0;
				_client.Height = 0;
			}
			else
			{
				_client = new Client(manager.Data.Rows[0]);
			}

            Header.AddText(Resource.S_StatsModule_PrintHeader + " [PageNum]");
            Header.AddHorizontalRule();
            Header.AddBlankLine();

            Footer.AddBlankLine();
            Footer.AddHorizontalRule();
            Footer.AddText("[Copyright], [CopyrightAddress]");
            Footer.AddText("[CopyrightTel], [CopyrightEmail]");
        }

        protected override void OnBeginPrint(PrintEventArgs e) 
        {
            base.OnBeginPrint(e);
            PrintElements = new System.Collections.ArrayList();

            _pageNum = 0;
            _printIndex = 0;

            foreach (IPrintable printObject in PrintObjects) {
                PrintElement element = new PrintElement(printObject);
                PrintElements.Add(element);
                printObject.Print(element);
            }
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e) 
        {
            base.OnPrintPage(e);
            // Incremented before the header is drawn, so the first page shows 1.
            _pageNum++;

            Rectangle marginBounds = e.MarginBounds;
            float headerHeight = Header.CalculateHeight(this, e.Graphics);
            Header.Draw(this, marginBounds.Top, e.Graphics, marginBounds);
            float footerHeight = Footer.CalculateHeight(this, e.Graphics);
            Footer.Draw(this, marginBounds.Bottom - footerHeight, e.Graphics, marginBounds);

            Rectangle bounds = new Rectangle(marginBounds.Left, (int) (marginBounds.Top + headerHeight), marginBounds.Width, (int) (marginBounds.Height - footerHeight - headerHeight));
            float yPos = bounds.Top;

            // On later pages PrintFont is still _textFont from the previous page until this line
            // sets the headline font again.
            PrintFont = _headlineFont;
            PrintElement elem = new PrintElement(null);
            elem.AddData(Resource.S_StatsModule_Client, "[FullClientName], " + Resource.S_StatsModule_Geb + " [ClientBirthday]");
            elem.AddData(Resource.S_StatsModule_MZP, _session.StartTime.ToString("G"));
            elem.AddData(Resource.S_StatsModule_Type, _session.Type);
            elem.AddHorizontalRule();
            elem.AddBlankLine();
            elem.Draw(this, yPos, e.Graphics, bounds);
            yPos += elem.CalculateHeight(this, e.Graphics);

            bool morePages = false;
            int printCount = 0;
            int horizontalGap = 10;
            // For example, a width of 700 with a gap of 10 gives cells 345 wide and 345 high.
            int halfWidth = (bounds.Width - horizontalGap) / 2;
            int halfHeight = halfWidth;
            bool isLeft = true;

            while (_printIndex < PrintElements.Count) {
                PrintElement printElement = (PrintElement) PrintElements[_printIndex];
                // Measured with the PrintFont current at this point, which changes after the first
                // element.
                SizeF nameBounds = e.Graphics.MeasureString(printElement.Name, PrintFont);

                Rectangle rect = new Rectangle(bounds.Left, (int) (yPos + nameBounds.Height + horizontalGap / 3.0), halfWidth, halfHeight);
                if (!isLeft) rect.X += halfWidth + horizontalGap;

                float h = printElement.CalculateHeight(this, e.Graphics);
                // For a full-width element: if the cursor is on the right side, yPos first moves
                // to a new row below the left cell. Setting isLeft to false makes the advance
                // further down move past this element, and the toggle then puts the next element
                // back on the left.
                if (h > 0) 
                {
                    if (!isLeft)
                    {
                        yPos += nameBounds.Height + horizontalGap / 3 + halfHeight + horizontalGap;
                        rect.Y = (int) (yPos + nameBounds.Height + horizontalGap / 3.0);
                    }
                    isLeft = false;
                    rect.X = bounds.Left;
                    rect.Width = bounds.Width;
                    rect.Height = (int) h;
                }

                // When the cell would cross the bottom, the loop stops without advancing
                // _printIndex, so this element starts the next page. printCount != 0 makes each
                // page take at least one element, even one taller than the page.
                if (yPos + nameBounds.Height + horizontalGap / 3 + rect.Height + horizontalGap > bounds.Bottom && printCount != 0) 
                {
                    morePages = true;
                    break;
                }

                // Print Title
                PrintFont = _subHeadlineFont;
                // The name is drawn at yPos, and the cell begins below it by the name height plus
                // a third of the gap.
                e.Graphics.DrawString(printElement.Name, PrintFont, PrintBrush, rect.Left, yPos);

                PrintFont = _textFont;

                printElement.DrawScaled(this, yPos, e.Graphics, rect);
                if (!isLeft) yPos += nameBounds.Height + horizontalGap / 3 + rect.Height + horizontalGap;
                _printIndex++;
                printCount++;
                isLeft = !isLeft;
            }

            // Stays false only when the loop ran out of elements.
            e.HasMorePages = morePages;

            base.OnPrintPage(e);
        }

        public override string ReplaceTokens(string buf)
        {
            buf = base.ReplaceTokens(buf);
            buf = buf.Replace("[FullClientName]", _client.FirstName + " " + _client.LastName);
            buf = buf.Replace("[ClientBirthday]", _client.BirthDayAsString);
            // Uses the running page count, unlike the two-page engine.
            buf = buf.Replace("[PageNum]", _pageNum.ToString());
            return buf;
        }
    }
}
