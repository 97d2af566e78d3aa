/*
 * Prints a ReadingScript as exactly two pages. Page one shows an info block with the client, start
 * time and script name, followed by a two-column grid of the per-session elements with numbered
 * captions. Page two draws the last element, the chart, scaled to the remaining area. The
 * constructor loads the client by ClientID or builds a placeholder, then fills the header and
 * footer with token text. OnPrintPage relies on the element order from OnBeginPrint: every element
 * except the last pairs by index with _script.Sessions. _ixPage selects the layout, feeds
 * [PageNum], and is reset after page two.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace NormeZo.Printing
{
    public class PrintEngineFourScript : PrintEngine
    {
        public ReadingScript _script;
        private Client _client;
        /// <summary>
        /// 0 while page one is printed and 1 for page two. [PageNum] shows _ixPage + 1, and the
        /// header is drawn before the increment, so the pages read 1 and 2.
        /// </summary>
        private int _ixPage;

        public PrintEngineFourScript(ReadingScript script) 
		{
            init();
            _script = script;
            DBManager manager = new DBManager();
            manager.fillData("select * from CLIENTS where CLIENTID=" + _script.ClientID);
			// wenn kein Klient gefunden dann zeige einen "Unknown"-Eintrag
			if (manager.Data.Rows.Count == 0) 
			{
				_client = new Client(0);
				_client.BirthDayAsString = System.DateTime.Today.ToShortDateString();
				_client.FirstName = Resource.S_PrintEngine_UnknownName;
				_client.LastName = Resource.S_PrintEngine_UnknownName;
				_client.GenderAsString = Resource.S_PrintEngine_UnknownGender;
			}
			else
			{
				_client = new Client(manager.Data.Rows[0]);
			}

            // These tokens stay literal here and are resolved by ReplaceTokens each time the
            // header or footer is drawn.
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

            // Rebuilt on every job from PrintObjects in the same order, so the last element is
            // always the chart that page two draws. Each IPrintable fills its own element through
            // Print.
            PrintElements = new System.Collections.ArrayList();

            int counter = 0;
            foreach (IPrintable printObject in PrintObjects)
            {
                PrintElement element = new PrintElement(printObject);
                PrintElements.Add(element);
                printObject.Print(element);
                counter++;
            }
            base.OnBeginPrint(e);
        }

        protected override void OnPrintPage(PrintPageEventArgs e)
        {
            base.OnPrintPage(e);

            Rectangle marginBounds = e.MarginBounds;
            float headerHeight = Header.CalculateHeight(this, e.Graphics);
            Header.Draw(this, marginBounds.Top, e.Graphics, marginBounds);
            float footerHeight = Footer.CalculateHeight(this, e.Graphics);
            Footer.Draw(this, marginBounds.Bottom - footerHeight, e.Graphics, marginBounds);

            // The area between header and footer. For example, margin top 100 and height 900 with
            // a header of 40 and a footer of 60 give top 140 and height 800.
            Rectangle bounds = new Rectangle(marginBounds.Left, (int)(marginBounds.Top + headerHeight), marginBounds.Width, (int)(marginBounds.Height - footerHeight - headerHeight));
            float yPos = bounds.Top;

            PrintElement elem = new PrintElement(null);
            elem.AddData(Resource.S_StatsModule_Client, "[FullClientName], " + Resource.S_StatsModule_Geb + " [ClientBirthday]");
            elem.AddData(Resource.S_StatsModule_MZP, _script.StartTime.ToString("G"));
            elem.AddText(_script.Name);
            elem.AddBlankLine();
            elem.Draw(this, yPos, e.Graphics, bounds);
            yPos += elem.CalculateHeight(this, e.Graphics);

            // Auf der ersten Seite gibt es eine Übersicht der Einzelscans
            if (_ixPage == 0)
            {
                int hGap = 3;
                // The space under the info block is split by the number of rows, Sessions.Count /
                // 2.0 + 0.5. With 4 sessions that is 2.5, so 750 units left gives cells 300 high.
                int imageHeight = (int)((bounds.Height - elem.CalculateHeight(this, e.Graphics)) / (_script.Sessions.Count / 2.0 + 0.5));
                // isLeft alternates, and yPos advances only after a right-hand cell, so each pair
                // shares one row.
                bool isLeft = true;
                for (int i = 0; i < PrintElements.Count - 1; i++)
                {
                    PrintElement printElement = (PrintElement)PrintElements[i];
                    // The right column starts half the width plus hGap in. The cell top leaves 1.3
                    // font lines for the caption drawn at yPos.
                    Rectangle rect = new Rectangle(bounds.Left + (isLeft ? 0 : bounds.Width / 2 + hGap), (int)(yPos + PrintFont.GetHeight(e.Graphics) * 1.3), bounds.Width / 2 - 2 * hGap, imageHeight);
                    printElement.DrawScaled(this, rect.Top, e.Graphics, rect);
                    e.Graphics.DrawString("(" + (i + 1).ToString() + ") " + _script.Sessions[i].Type, PrintFont, PrintBrush, rect.Left, yPos);
                    if (!isLeft) yPos += rect.Height + 2 * PrintFont.GetHeight(e.Graphics) + 2 * hGap;
                    isLeft = !isLeft;
                }
                // es folgt eine zweite Seite, deshalb =true
                e.HasMorePages = true;
                _ixPage++;
                base.OnPrintPage(e);
                return;
            }

            // Auf der 2. Seite der Chart
            if (_ixPage == 1)
            {
                PrintElement chartElement = (PrintElement)PrintElements[PrintElements.Count - 1];
                int gap = (int)elem.CalculateHeight(this, e.Graphics);
                // The target rectangle is moved down by the info block height and shortened by the
                // same amount.
                chartElement.DrawScaled(this, yPos, e.Graphics, new Rectangle(bounds.X, bounds.Y + gap, bounds.Width, bounds.Height - gap));
                yPos += chartElement.CalculateHeight(this, e.Graphics);
                e.HasMorePages = false;
                // The reset lets a later print or preview of the same document start again at page
                // one.
                _ixPage = 0;
                base.OnPrintPage(e);
                return;
            }

            base.OnPrintPage(e);
        }
 
        public override string ReplaceTokens(string buf) 
		{
            buf = base.ReplaceTokens(buf);
            buf = buf.Replace("[FullClientName]", _client.FirstName + " " + _client.LastName);
            buf = buf.Replace("[ClientBirthday]", _client.BirthDayAsString);
            buf = buf.Replace("[PageNum]", (_ixPage + 1).ToString());
            return buf;
        }

    }
}
