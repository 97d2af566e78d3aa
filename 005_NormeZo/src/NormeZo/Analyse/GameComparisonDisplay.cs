/*
 * Shows a window that compares several recorded game sessions as a chart with one data point per
 * session, each point being that session's points per second. The constructor builds the header
 * labels from the session start times, restores the window geometry from settings and creates a
 * background loader thread, which OnLoad starts. The loader waits for every SessionStatistics to
 * become ready and scales each rate by a difficulty factor read from the session info string. It
 * then hands the values to the comparison parameters and passes the chart filling and the menu
 * enabling back to the UI thread. Printing and export render the layout panel into a bitmap
 * through createBitMap, and printing adds a header and footer around it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using NormeZo.Properties;

namespace NormeZo.Analyse
{
    /// <summary>
    /// Label that splits its text at '=' and draws the part before it in bold, with the rest in the
    /// regular font directly after it. The constructor uses it for the "(n)=start time" session
    /// labels.
    /// </summary>
    class LabelBold : Label
    {
        protected override void OnPaint(PaintEventArgs e)
        {
            Point p = new Point(0, 0);
            // Only text with exactly one '=' gives two parts. For example "(2)=<start time>  |"
            // draws "(2)" in bold and the rest regular. Text with no '=' or with several is drawn
            // plainly in one piece.
            string[] textparts = this.Text.Split('=');
            if (textparts.Length == 2)
            {
                Font oldfont = this.Font;
                Font bold = new Font(oldfont, FontStyle.Bold);
                Size sizefirsttext = TextRenderer.MeasureText(textparts[0], bold);
                Size sizesecondtext = TextRenderer.MeasureText(textparts[1], oldfont);
                Rectangle recfirsttext = new Rectangle(p, sizefirsttext);
                // The second rectangle starts at the right edge of the first and on the same top,
                // so the two parts read as one line of text.
                Rectangle recsecondtext = new Rectangle(recfirsttext.Right, recfirsttext.Top, sizesecondtext.Width, sizesecondtext.Height);
                TextRenderer.DrawText(e.Graphics, textparts[0], bold, recfirsttext, this.ForeColor);
                TextRenderer.DrawText(e.Graphics, textparts[1], oldfont, recsecondtext, this.ForeColor);
            }
            else
            {
                TextRenderer.DrawText(e.Graphics, Text, Font, p, ForeColor);
            }
        }
    }
    /************************************************************************************************/
    /// <summary>
    /// 
    /// </summary>
    public class GameComparisonDisplay : Form
    {
        /// <summary>
        /// Created in the constructor but only started in OnLoad.
        /// </summary>
        private Thread m_gameLoaderThread;
        private ScriptFourStepComparisonDisplay.ComparisonParameters m_gamesComparisonParameters;
        private bool _isCompletelyLoaded = false;

        /// <summary>
        /// Toggled by the Resize handler to alternate between its two maximize layouts.
        /// </summary>
        private bool m_windowMaximized = false;
        /// <summary>
        /// Seeded from the stored bounds and overwritten at each ResizeBegin. The second maximize
        /// restores it.
        /// </summary>
        private Rectangle m_savedBoundsRectangle;

        private System.ComponentModel.IContainer components = null;
        private MenuStrip m_menuStrip1;
        private ToolStripMenuItem m_druckenToolStripMenuItem;
        private ToolStripMenuItem m_druckenToolStripMenuItem1;
        private ToolStripMenuItem m_druckvorschauToolStripMenuItem;
        private ToolStripMenuItem m_seiteneinstellungenToolStripMenuItem;
        private TableLayoutPanel m_tableLayoutPanel;
        private FlowLayoutPanel m_flowLayoutPanel;
        private Chart m_chart;
        private PrintDocument m_printDocument;
        private PrintPreviewDialog m_printPreviewDialog;
        private ToolStripMenuItem m_exportiereBildToolStripMenuItem;

        /// <summary>
        /// Has the same signature as fillChart, so the loader thread can pass fillChart to
        /// Control.Invoke.
        /// </summary>
        private delegate void SafeCallDelegate(Chart chart, List<double> datapoints, List<Color> colors, double maxY);

        /// <summary>
        /// 
        /// </summary>
        public ScriptFourStepComparisonDisplay.ComparisonParameters Parameter { get { return m_gamesComparisonParameters; } }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="_scp"></param>
        /// 
        public GameComparisonDisplay(ScriptFourStepComparisonDisplay.ComparisonParameters _scp)
        {
            // Must run first, because the following lines set texts on the menu items it creates.
            this.InitializeComponent();
            // The top menu stays disabled with a waiting text until makePrintButtonsUsable runs
            // after the chart is filled. This stops printing or exporting an empty chart.
            m_druckenToolStripMenuItem.Text = Resource.S_StatsDisplay_WaitForSessions;
            m_druckenToolStripMenuItem.Enabled = false;

            this.Cursor = Cursors.WaitCursor;

            m_druckenToolStripMenuItem1.Text = Resource.S_StatsDisplay_Print_Print;
            m_druckvorschauToolStripMenuItem.Text = Resource.S_Compare_Session7;
            m_seiteneinstellungenToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintSettings;

            //Laden der Fenstergröße
            Bounds = Settings.Default.CDBounds;
            // Manual start position makes the form use the stored Location instead of a
            // system-chosen one.
            StartPosition = FormStartPosition.Manual;
            Location = Settings.Default.CDLocation;
            m_savedBoundsRectangle = Settings.Default.CDBounds;

            // The header row starts with a bold caption label, followed by one LabelBold per game
            // in the flow panel.
            Label tmplabel = new Label();
            tmplabel.Margin = new Padding(0);
            tmplabel.Font = new Font("Arial", 11F, FontStyle.Bold);
            tmplabel.AutoSize = true;
            tmplabel.Text = Resource.S_Compare_Session + " ";
            m_flowLayoutPanel.Controls.Add(tmplabel);
            Font teilnehmerOptical = new Font("Arial", 9.0F, FontStyle.Regular);
            for (int i = 0; i < _scp.m_games.Length; i++)
            {
                tmplabel = new LabelBold();
                tmplabel.Margin = new Padding(0, 2, 0, 0);
                tmplabel.Font = teilnehmerOptical;
                tmplabel.AutoSize = true;
                // The '=' is the split marker that LabelBold.OnPaint looks for. With three games
                // the labels read "(1)=t1  |", "(2)=t2  |", "(3)=t3", because the separator is
                // left off the last one.
                tmplabel.Text = "(" + (i+1) + ")" + "=" + _scp.m_games[i].StartTime.ToString() ;
                if (i != _scp.m_games.Length - 1)
                    tmplabel.Text += "  |";
                m_flowLayoutPanel.Controls.Add(tmplabel);
            }

            m_chart.ChartAreas[0].AxisX.Title = Resource.S_Compare_Session2;
            m_chart.ChartAreas[0].AxisY.Title = Resource.S_Compare_Session8;
            m_chart.ChartAreas[0].AxisX.TitleFont = m_chart.ChartAreas[0].AxisY.TitleFont = new Font("Arial", 10F, FontStyle.Bold);

            string comparisonName = "";
            // Any comparison type other than Gradient or Change leaves the name empty in the
            // title.
            if (_scp.m_comparisonType == ScriptFourStepComparisonDisplay.ComparisonParameters.ComparisonType.Gradient)
                comparisonName = Resource.S_Compare_Session4;
            else if (_scp.m_comparisonType == ScriptFourStepComparisonDisplay.ComparisonParameters.ComparisonType.Change)
                comparisonName = Resource.S_Compare_Session5;

            // The format arguments are reordered, so the title reads: parent node's parent text,
            // then the comparison name, then the session type.
            this.Text = String.Format("{1} - {0}, {2}", comparisonName, _scp.parentNode.Parent.Text, _scp.m_sessionType);

            //Required, da fehlerhafte Ladedarstellung
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;

            // Stored before the thread is created, because gameLoaderWork reads these parameters.
            m_gamesComparisonParameters = _scp;
            m_gameLoaderThread = new Thread(gameLoaderWork);
            // As a background thread, a load that is still running does not keep the process
            // alive. BelowNormal priority keeps the UI responsive while sessions load.
            m_gameLoaderThread.IsBackground = true;
            m_gameLoaderThread.Priority = ThreadPriority.BelowNormal;

            // Preview and print share one PrintDocument, so the landscape default, page setup and
            // printer choice apply to both, and both render through PrintPage.
            m_printPreviewDialog.Document = m_printDocument;
            m_printDocument.DefaultPageSettings.Landscape = true;
            m_printDocument.PrintPage += new PrintPageEventHandler(this.PrintPage);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            Rectangle bounds = e.MarginBounds;

            Font font = new Font("Arial", 11F);
            Brush brush = Brushes.Black;
            Pen pen = new Pen(brush, 1);
            float lineHeight = font.GetHeight();
            bool printCorporateID = (Program.License.IsServiceSubscriptionLicenseValid && Settings.Default.useCustomerData);
            bool printLogo = printCorporateID && Settings.Default.useLogo && Program.makeLogoAvaiable;

            e.Graphics.DrawString(Resource.S_Compare_Script5 + " - " +
                                  m_gamesComparisonParameters.m_sessionType + " - " +
                                  m_gamesComparisonParameters.parentNode.Parent.Text,
                                  font, brush, bounds.X, bounds.Y);

            if (printCorporateID)
            {
                StringFormat format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                e.Graphics.DrawString("© " + DateTime.Now.Year + " " + Resource.S_Printing_Copyright2, font, brush, bounds.X + bounds.Width, bounds.Y, format);
            }
            // The rule sits 2 pixels below the first text line.
            e.Graphics.DrawLine(pen, bounds.Left, bounds.Top + lineHeight + 2, bounds.Right, bounds.Top + lineHeight + 2);

            // The chart panel is rendered at a fixed 990x700 and then stretched into the page
            // area, so its aspect ratio follows the page rather than the window.
            Bitmap img = createBitMap(990, 700);

            // Four line heights are reserved for the header, the gap and the footer, or five when
            // the logo's two-line footer is used. With a line height of 17 and a bounds height of
            // 700, the image gets 632 pixels, or 615 with the logo.
            int graphicheight = bounds.Height - (int)(lineHeight * 4);
            if (printLogo)
            {
                graphicheight = bounds.Height - (int)(lineHeight * 5);
            }
            e.Graphics.DrawImage(img,
                new Rectangle(bounds.X, bounds.Y + (int)(lineHeight * 2), bounds.Width, graphicheight));


            int lowerTextRowHeight = 1;
            if (printLogo)
                lowerTextRowHeight = 2;
            // The footer rule sits above one text row, or above two rows when the logo is printed.
            e.Graphics.DrawLine(pen, bounds.Left, bounds.Bottom - lineHeight * lowerTextRowHeight - 2, bounds.Right, bounds.Bottom - lineHeight * lowerTextRowHeight - 2);
            string text = "";
            if (!printCorporateID)
            {
                text = "© " + DateTime.Now.Year + " " + Resource.S_Printing_Copyright2 + ", " +
                       Resource.S_Printing_Copyright_Address + ", " +
                       Resource.S_Printing_Copyright_Tel + ", " +
                       Resource.S_Printing_Copyright_EMail;
            }
            else
            {
                string email = NormeZo.License.Automail.Kundenwert_suchen("Mail");
                string tel = NormeZo.License.Automail.Kundenwert_suchen("Telefon");
                string strasse = NormeZo.License.Automail.Kundenwert_suchen("Strasse");
                string PLZ = NormeZo.License.Automail.Kundenwert_suchen("PLZ");
                string Stadt = NormeZo.License.Automail.Kundenwert_suchen("Stadt");
                string organisation = NormeZo.License.Automail.Kundenwert_suchen("Organisation");
                // Each customer field is joined with its trailing separator or label text through
                // decideIfThere, in the order organisation, street, postcode, city, phone, e-mail.
                text = ScriptFourStepComparisonDisplay.decideIfThere(organisation, organisation + ", ") +
                       ScriptFourStepComparisonDisplay.decideIfThere(strasse, strasse + ", ") +
                       ScriptFourStepComparisonDisplay.decideIfThere(PLZ, PLZ + " ") +
                       ScriptFourStepComparisonDisplay.decideIfThere(Stadt, Stadt + ", ") +
                       ScriptFourStepComparisonDisplay.decideIfThere(tel, Resource.S_Printing_Copyright_TelText + " " + tel + ", ") +
                       ScriptFourStepComparisonDisplay.decideIfThere(email, Resource.S_Printing_Copyright_EMailText + " " + email);

                // Cuts a trailing ", " left by the last piece, so "Org, Street, " becomes "Org,
                // Street".
                if (text.EndsWith(", "))
                {
                    text = text.Substring(0, text.Length - 2);
                }
            }

            if (printLogo)
            {
                // Draw the logo
                int logowidth = 100;

                // The text wraps inside a box two lines high that stops logowidth pixels short of
                // the right edge, leaving room for the logo.
                e.Graphics.DrawString(text, font, brush, new RectangleF(bounds.Left, bounds.Bottom - (int)(lineHeight) * 2, bounds.Right - bounds.Left - logowidth, (int)(lineHeight) * 2));

                Rectangle r = new Rectangle(bounds.Right - logowidth, bounds.Bottom - (int)lineHeight * 2, logowidth, (int)(lineHeight) * 2);
                Image logo = DBManager.getLogo();
                // The smaller of the height fit and the width fit is used, so the logo fits the
                // box in both directions. For a 100x34 box and a 200x50 logo the factors are 0.68
                // and 0.5, giving 100x25, which is then moved down by 17-12=5 pixels to center it.
                float ratioX = (float)r.Height / logo.Height;
                float ratioY = (float)r.Width / logo.Width;
                float ratio = Math.Min(ratioX, ratioY);

                int adjustedWidth = (int)(logo.Width * ratio);
                int adjustedHeight = (int)(logo.Height * ratio);

                // Adjust the rectangle so, so the aspect ratio is kept and the logo is centered in the box 
                r.X += r.Width / 2 - adjustedWidth / 2;
                r.Y += r.Height / 2 - adjustedHeight / 2;
                r.Width = adjustedWidth;
                r.Height = adjustedHeight;

                // Draw the logo
                e.Graphics.DrawImage(logo, r);
            }
            else
            {
                // Without a logo, the footer is a single line at the bottom of the margin bounds.
                e.Graphics.DrawString(text, font, brush, bounds.Left, bounds.Bottom - lineHeight);
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="width"></param>
        /// <param name="height"></param>
        /// <returns></returns>
        public Bitmap createBitMap(int width, int height)
        {
            // Temporarily resizes the layout panel to the bitmap size so that its anchored
            // children lay out at that size. ChildPainter.Paint then paints them into the bitmap,
            // and the previous size is put back before returning.
            Bitmap b = new Bitmap(width, height);
            int oldW = m_tableLayoutPanel.Width;
            int oldH = m_tableLayoutPanel.Height;
            m_tableLayoutPanel.Width = b.Width;
            m_tableLayoutPanel.Height = b.Height;
            Rectangle drawArea = new Rectangle(0, 0, b.Width, b.Height);
            using (Graphics gr = Graphics.FromImage(b)) ChildPainter.Paint(gr, m_tableLayoutPanel);
            m_tableLayoutPanel.Width = oldW;
            m_tableLayoutPanel.Height = oldH;
            return b;
        }

        /// <summary>
        /// 
        /// </summary>
        protected void gameLoaderWork()
        {
            //Sessions bereitstellen
            SessionStatistics[] loadedSessions = new SessionStatistics[m_gamesComparisonParameters.m_games.Length];
            // Runs on the loader thread. Each session is created and polled every 50 ms until
            // IsReady, so sessions load one after another in game order.
            for (int i = 0; i < m_gamesComparisonParameters.m_games.Length; ++i)
            {
                loadedSessions[i] = new SessionStatistics(m_gamesComparisonParameters.m_games[i]);
                while (!loadedSessions[i].IsReady)
                {
                    Thread.Sleep(50);
                }
            }

            //Wertebereich bestimmen und Graphen zeichnen
            double normFacY2 = 0;
            List<double> games = new List<double>();
            List<Color> colors = new List<Color>();

            for (int i = 0; i < loadedSessions.Length; ++i)
            {
                SessionStatistics session = loadedSessions[i];

                // Points per second; a zero duration leaves the value at 0 instead of dividing by
                // zero. For example, 300 points over 600 s gives 0.5.
                double valueFacY = 0;
                if (session.Data.Duration.TotalSeconds > 0)
                    valueFacY = session.GamePoints / session.Data.Duration.TotalSeconds;

                // Search for a potential difficulty factor in the session
                Dictionary<string, object> sessionInfo = sessionInfoToDictionary(m_gamesComparisonParameters.m_sessionsInfo[i]);
                // m_sessionsInfo is indexed in parallel with m_games. An empty or null info string
                // gives a null dictionary and no scaling.
                if (sessionInfo != null && sessionInfo.ContainsKey("GameTyp"))
                {
                    string class_name = sessionInfo["GameTyp"] as string;

                    // The first game whose ShortName equals the GameTyp tag supplies the factor.
                    // If none matches, the rate stays unscaled. A factor of 1.2 turns 0.5 into
                    // 0.6.
                    foreach (var game in Program.MainWnd.TrainingsModule.createAndGetGameList())
                    {
                        // Compare the game name
                        if (game.ShortName == class_name)
                        {
                            // Calculate the difficulty factor and multiply this with the score
                            valueFacY *= game.calcDifficultyFactor(sessionInfo);
                            break;
                        }
                    }
                }

                // Tracks the largest rate, which becomes the Y-axis maximum so that the tallest
                // point reaches the top of the chart.
                normFacY2 = Math.Max(normFacY2, valueFacY);

                games.Add(valueFacY);
                // Every session gets the same color.
                colors.Add(Color.Blue);
            }

            m_gamesComparisonParameters.fillChartParameter(0, 0, games, colors, "");

            // Both calls can be made from this thread because each one hands itself over to the UI
            // thread.
            fillChart(m_chart, games, colors, normFacY2);
            makePrintButtonsUsable();
        }
        /// <summary>
        /// 
        /// </summary>
        private void makePrintButtonsUsable()
        {
            // Does nothing once the form is disposed. Off the UI thread it re-invokes itself
            // through Invoke, and an InvalidOperationException, for example when the form closes
            // meanwhile, is swallowed so the loader thread ends quietly.
            if (IsDisposed)
                return;
            if (InvokeRequired)
            {
                Action mtd = () => { makePrintButtonsUsable(); };
                try
                {
                    Invoke(mtd);
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }

            // Replaces the waiting text, enables the menu and clears the wait cursor set in the
            // constructor.
            m_druckenToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintMenu;
            m_druckenToolStripMenuItem.Enabled = true;
            this.Cursor = Cursors.Default;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="chart"></param>
        /// <param name="datapoints"></param>
        /// <param name="colors"></param>
        /// <param name="maxY"></param>
        private void fillChart(Chart chart, List<double> datapoints, List<Color> colors, double maxY)
        {
            // Same marshalling pattern as makePrintButtonsUsable, passing the four arguments
            // through SafeCallDelegate.
            if (chart.IsDisposed)
                return;
            if (chart.InvokeRequired)
            {
                SafeCallDelegate safeCall = new SafeCallDelegate(fillChart);
                try
                {
                    chart.Invoke(safeCall, new object[] {
                         chart,
                         datapoints,
                         colors,
                         maxY
                    });
                }
                catch (InvalidOperationException)
                {
                }
                return;
            }

            // The X-axis line, grids and tick marks are hidden, leaving only the numbered labels
            // under each point.
            chart.ChartAreas[0].AxisY.Maximum = maxY;
            chart.ChartAreas[0].AxisX.LineWidth = 0;
            chart.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
            chart.ChartAreas[0].AxisX.MinorGrid.Enabled = false;
            chart.ChartAreas[0].AxisX.MajorTickMark.Enabled = false;
            chart.ChartAreas[0].AxisX.MinorTickMark.Enabled = false;
            // Removes the designer's Series1 so that only the new series is drawn.
            chart.Series.Clear();

            Series valuesY = new Series();
            foreach (double val in datapoints)
                valuesY.Points.AddY(val);

            //Farben für die jeweiligen X-Achsen Komponenten einstellen
            {
                int i = 0;
                // Multiplies all four channels, including alpha, by t. Blue (255,0,0,255) at 0.8
                // becomes (204,0,0,204), which is partly transparent and slightly darker.
                Func<Color, float, Color> makeColorTransparent = (m, t) => (Color.FromArgb((int)(m.A * t), (int)(m.R * t), (int)(m.G * t), (int)(m.B * t)));

                foreach (DataPoint value in valuesY.Points)
                {
                    value.Color = makeColorTransparent(colors[i], 0.8f);
                    // colors is indexed in parallel with the data points. The labels "1", "2", ...
                    // match the "(1)", "(2)" header labels.
                    value.AxisLabel = "" + (i + 1);
                    ++i;
                }
            }
            
            chart.Series.Add(valuesY);
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void printToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The dialog edits the shared document's printer settings. On OK they are copied back
            // and the document is printed, and any exception from Print is caught and ignored.
            PrintDialog pLoeg = new PrintDialog();
            pLoeg.PrinterSettings = m_printDocument.PrinterSettings;
            pLoeg.Document = m_printDocument;
            pLoeg.UseEXDialog = true;

            if (pLoeg.ShowDialog() == DialogResult.OK)
            {
                m_printDocument.PrinterSettings = pLoeg.PrinterSettings;
                try
                {
                    m_printDocument.Print();
                }
                catch (Exception)
                {

                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void printPreviewToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The preview opens at the size stored in settings, and its size after closing is
            // saved, so the next preview reopens at the same size.
            m_printPreviewDialog.ClientSize = Settings.Default.ComparisonPrintPreviewSize;
            m_printPreviewDialog.ShowDialog();
            Settings.Default.ComparisonPrintPreviewSize = m_printPreviewDialog.ClientSize;
            Settings.Default.Save();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void pageSetupToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Edits the shared document's default page settings, which are applied only when the
            // dialog returns OK.
            PageSetupDialog pLoeg = new PageSetupDialog();
            System.Drawing.Printing.PageSettings pSet = m_printDocument.DefaultPageSettings;

            pLoeg.PageSettings = pSet;
            if (pLoeg.ShowDialog() == DialogResult.OK)
            {
                m_printDocument.DefaultPageSettings = pLoeg.PageSettings;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            // The window handle exists here, so the loader can marshal its calls to the UI thread.
            m_gameLoaderThread.Start();
            // The flag becomes true only if base.OnLoad, which raises Load, returns without
            // throwing. An exception there is swallowed and leaves the flag false.
            _isCompletelyLoaded = false;
            try
            {
                base.OnLoad(e);
                _isCompletelyLoaded = true;
            }
            catch
            {
                _isCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        public bool IsCompletelyLoaded
        {
            get
            {
                // Reports only whether OnLoad completed, not whether the loader thread has
                // finished.
                return _isCompletelyLoaded;
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void GameComparisonDisplay_FormClosing(object sender, FormClosingEventArgs e)
        {
            //Position und Größe des Fensters abspeichern
            Settings.Default.CDBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            // RestoreBounds gives the normal-state geometry when the window is not in Normal
            // state, so the stored bounds and location never hold a minimized or maximized
            // rectangle.
            Settings.Default.CDStartPosition = StartPosition;
            Settings.Default.CDLocation = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
            Settings.Default.Save();
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SessionComaparisonDisplay_Resize(object sender, EventArgs e)
        {
            // A maximize is intercepted and the state is set back to Normal. The first maximize
            // places the window at (0,0) with the maximized client width and the client height
            // minus 42 pixels. The next one restores m_savedBoundsRectangle. Setting Normal raises
            // Resize again, but the state is no longer Maximized then, so the handler does not
            // recurse.
            if (WindowState == FormWindowState.Maximized)
            {
                if (m_windowMaximized == false)
                {
                    Bounds = new System.Drawing.Rectangle(0, 0, this.ClientRectangle.Size.Width, this.ClientRectangle.Size.Height - 42);
                    m_windowMaximized = !m_windowMaximized;
                    WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
                else
                {
                    Bounds = m_savedBoundsRectangle;
                    m_windowMaximized = !m_windowMaximized;
                    WindowState = System.Windows.Forms.FormWindowState.Normal;
                }
            }
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void SessionComaparisonDisplay_ResizeBegin(object sender, EventArgs e)
        {
            // Captures the bounds at the start of each user move or resize; the second maximize in
            // the Resize handler returns to them.
            m_savedBoundsRectangle = Bounds;
        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static Dictionary<String, object> sessionInfoToDictionary(String input)
        {
            // Parses a tag string into a dictionary, returning null for null or empty input and
            // for input with no complete tag.
            if (input == null || input == "")
            {
                return null;
            }

            Dictionary<String, object> ret = null;

            char[] values = input.ToArray();
            int numberOfTags = -1;
            bool stateMachine = true;

            // tmpString collects the current tag name and resString collects the text between
            // tags. resString is cleared after every '>'.
            string tmpString = "";
            string resString = "";
            foreach (char val in values)
            {
                if (stateMachine == true)
                {
                    if (val == '<')
                    {
                        tmpString = "";
                        stateMachine = false;
                    }
                    else
                        resString += val;
                }
                else if (stateMachine == false)
                {
                    if (val == '>')
                    {
                        ++numberOfTags;
                        // The first tag's name becomes GameTyp. After that, tags are counted in
                        // pairs: the opening tag (count 1) is skipped, and at the closing tag
                        // (count 2) the text in between is stored under the closing name without
                        // its first character. For example,
                        // "<Memory><Level>3</Level><Timed>true</Timed>" yields GameTyp="Memory",
                        // Level=3 and Timed=true.
                        if (numberOfTags == 0)
                        {
                            // GameTyp Tag ist für die Spielbibliothek, ...
                            ret = new Dictionary<string, object>();
                            ret.Add("GameTyp", tmpString);
                        }
                        else if (numberOfTags == 2)
                        {
                            // ... die Zahlentags gehören zu den Auswerteparametern
                            // Typumwandlung
                            System.Object castedValue = resString;
                            // Conversion order is exact lowercase "true" or "false" to bool, then
                            // int, then double, and otherwise the text is kept as a string.
                            if (resString == "true")
                                castedValue = true;
                            else if (resString == "false")
                                castedValue = false;
                            else
                            {
                                int intTmp = 0;
                                if (int.TryParse(resString, out intTmp))
                                    castedValue = intTmp;
                                else
                                {
                                    double doubleTmp = 0.0;
                                    if (double.TryParse(resString, out doubleTmp))
                                        castedValue = doubleTmp;
                                }
                            }
                            // Dictionary.Add throws if a key repeats. Resetting the count to 0
                            // makes the next tag pair count 1 and 2 again.
                            ret.Add(tmpString.Substring(1), castedValue);
                            numberOfTags = 0;
                        }
                        resString = "";
                        stateMachine = true;
                    }
                    else
                        tmpString += val;
                }
            }

            return ret;
        }

        /// <summary>
        /// Diagramm als Bilder-Exportfunktion
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void exportPictureToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Hands the whole form to the exporter. The success message is shown once the call
            // returns.
            MelvariaConnector.Exporter.exportGameComparison(this);

            System.Windows.Forms.MessageBox.Show(Resource.S_CsvExportSuccess, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Wired to Load in InitializeComponent. The loader is started from OnLoad instead.
        /// </summary>
        private void GameComparisonDisplay_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// 
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer component container, then the form itself.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the layout. A one-column table holds an auto-sized row 0 for the header flow
        /// panel and a row 1 with the chart filling the rest. The menu has one top item holding
        /// print, preview, page setup and export, and the closing and resize handlers are also
        /// hooked up here.
        /// </summary>
        private void InitializeComponent()
        {
            System.Windows.Forms.DataVisualization.Charting.ChartArea chartArea1 = new System.Windows.Forms.DataVisualization.Charting.ChartArea();
            System.Windows.Forms.DataVisualization.Charting.Series series1 = new System.Windows.Forms.DataVisualization.Charting.Series();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GameComparisonDisplay));
            this.m_menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.m_druckenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_druckenToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.m_druckvorschauToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_seiteneinstellungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_exportiereBildToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_chart = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.m_flowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.m_printDocument = new System.Drawing.Printing.PrintDocument();
            this.m_printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            this.m_menuStrip1.SuspendLayout();
            this.m_tableLayoutPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_chart)).BeginInit();
            this.SuspendLayout();
            // 
            // m_menuStrip1
            // 
            this.m_menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_druckenToolStripMenuItem});
            this.m_menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.m_menuStrip1.Name = "m_menuStrip1";
            this.m_menuStrip1.Size = new System.Drawing.Size(800, 24);
            this.m_menuStrip1.TabIndex = 0;
            this.m_menuStrip1.Text = "menuStrip1";
            // 
            // m_druckenToolStripMenuItem
            // 
            this.m_druckenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.m_druckenToolStripMenuItem1,
            this.m_druckvorschauToolStripMenuItem,
            this.m_seiteneinstellungenToolStripMenuItem,
            this.m_exportiereBildToolStripMenuItem});
            this.m_druckenToolStripMenuItem.Name = "m_druckenToolStripMenuItem";
            this.m_druckenToolStripMenuItem.Size = new System.Drawing.Size(63, 20);
            this.m_druckenToolStripMenuItem.Text = "Drucken";
            // 
            // m_druckenToolStripMenuItem1
            // 
            this.m_druckenToolStripMenuItem1.Name = "m_druckenToolStripMenuItem1";
            this.m_druckenToolStripMenuItem1.Size = new System.Drawing.Size(177, 22);
            this.m_druckenToolStripMenuItem1.Text = "Drucken...";
            this.m_druckenToolStripMenuItem1.Click += new System.EventHandler(this.printToolStripMenuItem1_Click);
            // 
            // m_druckvorschauToolStripMenuItem
            // 
            this.m_druckvorschauToolStripMenuItem.Name = "m_druckvorschauToolStripMenuItem";
            this.m_druckvorschauToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.m_druckvorschauToolStripMenuItem.Text = "Druckvorschau";
            this.m_druckvorschauToolStripMenuItem.Click += new System.EventHandler(this.printPreviewToolStripMenuItem_Click);
            // 
            // m_seiteneinstellungenToolStripMenuItem
            // 
            this.m_seiteneinstellungenToolStripMenuItem.Name = "m_seiteneinstellungenToolStripMenuItem";
            this.m_seiteneinstellungenToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.m_seiteneinstellungenToolStripMenuItem.Text = "Seiteneinstellungen";
            this.m_seiteneinstellungenToolStripMenuItem.Click += new System.EventHandler(this.pageSetupToolStripMenuItem_Click);
            // 
            // m_exportiereBildToolStripMenuItem
            // 
            this.m_exportiereBildToolStripMenuItem.Name = "m_exportiereBildToolStripMenuItem";
            this.m_exportiereBildToolStripMenuItem.Size = new System.Drawing.Size(177, 22);
            this.m_exportiereBildToolStripMenuItem.Text = "Exportiere Bild";
            this.m_exportiereBildToolStripMenuItem.Click += new System.EventHandler(this.exportPictureToolStripMenuItem_Click);
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_tableLayoutPanel.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_chart, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_flowLayoutPanel, 0, 0);
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(13, 28);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 2;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(775, 214);
            this.m_tableLayoutPanel.TabIndex = 1;
            // 
            // m_chart
            // 
            this.m_chart.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_chart.BackColor = System.Drawing.Color.Transparent;
            chartArea1.BackImageWrapMode = System.Windows.Forms.DataVisualization.Charting.ChartImageWrapMode.Scaled;
            chartArea1.Name = "ChartArea1";
            this.m_chart.ChartAreas.Add(chartArea1);
            this.m_chart.Location = new System.Drawing.Point(0, 6);
            this.m_chart.Margin = new System.Windows.Forms.Padding(0);
            this.m_chart.Name = "m_chart";
            series1.ChartArea = "ChartArea1";
            series1.Name = "Series1";
            this.m_chart.Series.Add(series1);
            this.m_chart.Size = new System.Drawing.Size(775, 208);
            this.m_chart.TabIndex = 2;
            this.m_chart.Text = "chart1";
            // 
            // m_flowLayoutPanel
            // 
            this.m_flowLayoutPanel.AutoSize = true;
            this.m_flowLayoutPanel.Location = new System.Drawing.Point(3, 3);
            this.m_flowLayoutPanel.Name = "m_flowLayoutPanel";
            this.m_flowLayoutPanel.Size = new System.Drawing.Size(0, 0);
            this.m_flowLayoutPanel.TabIndex = 0;
            // 
            // m_printPreviewDialog
            // 
            this.m_printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.m_printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.m_printPreviewDialog.ClientSize = new System.Drawing.Size(400, 300);
            this.m_printPreviewDialog.Enabled = true;
            this.m_printPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("m_printPreviewDialog.Icon")));
            this.m_printPreviewDialog.Name = "printPreviewDialog1";
            this.m_printPreviewDialog.Visible = false;
            // 
            // GameComparisonDisplay
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(800, 254);
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Controls.Add(this.m_menuStrip1);
            this.MainMenuStrip = this.m_menuStrip1;
            this.Name = "GameComparisonDisplay";
            this.ShowIcon = false;
            this.Text = "SessionComaparisonDisplay";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.GameComparisonDisplay_FormClosing);
            this.Load += new System.EventHandler(this.GameComparisonDisplay_Load);
            this.ResizeBegin += new System.EventHandler(this.SessionComaparisonDisplay_ResizeBegin);
            this.Resize += new System.EventHandler(this.SessionComaparisonDisplay_Resize);
            this.m_menuStrip1.ResumeLayout(false);
            this.m_menuStrip1.PerformLayout();
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.m_chart)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    }
}
