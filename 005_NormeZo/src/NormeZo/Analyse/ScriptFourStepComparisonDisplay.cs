/*
 * Shows a window that compares the statistics of the scripts held in a ComparisonParameters
 * object. The constructor builds a picture box, a disabled print menu and the print objects, and
 * prepares a background thread. OnLoad starts that thread once the window handle exists. The
 * thread computes ScriptStatistics for each script and fills m_chartParameter[row, session] with
 * converted values and norm colours. It then publishes the session names and m_isLoaded, and
 * marshals to the UI thread to enable the menu and repaint. drawComparison paints either a waiting
 * note or the full chart grid. The same drawing serves printing and picture export through
 * createBitMap. Window bounds and the preview size are kept in application settings.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using NormeZo.MelvariaConnector;

namespace NormeZo.Analyse
{
    /// <summary>
    /// Comparison of several four-step scripts ("#MTS#001"): rows fluctuation, velocity and area,
    /// one column per session, one bar per script. Each bar is coloured by the PRS norm band its
    /// value falls in (green up to p50, yellow up to p95, red above), as in the four-step analysis.
    /// Also holds the comparison parameters and the selection dialog shared by all comparisons.
    /// </summary>
    public class ScriptFourStepComparisonDisplay : Form, ScriptComparisonDisplay
    {
        /// <summary>
        /// What is compared: the chosen scripts or games of one client, and the results each
        /// display stores per [parameter, session] for print and export.
        /// </summary>
        public class ComparisonParameters
        {
            public enum InputType { Scripts, Games }
            public enum ComparisonType { Gradient, Change }

            /// <summary>
            /// One chart: one value and colour per compared script or game.
            /// </summary>
            public class ChartParameter
            {
                public List<double> m_resultList = new List<double>();
                public List<Color> m_colorList = new List<Color>();
                public string m_unit = "";
            }

            /// <summary>
            /// Type of the compared scripts: its stored name and the name shown to the user.
            /// </summary>
            public class ScriptType
            {
                public string RealName;
                public string Name;
                public override string ToString() { return Name; }
            }

            public InputType m_inputType;
            public ComparisonType m_comparisonType;
            public ReadingScript[] m_scripts;
            public ReadingSession[] m_games;
            /// <summary>GAMESPECIFICDATA of each game, same index as m_games.</summary>
            public string[] m_sessionsInfo;
            public string m_sessionType;
            public ScriptType m_scriptType;
            /// <summary>The scripts or games group node; its parent is the client node.</summary>
            public TreeNode parentNode;
            /// <summary>[parameter, session]: scripts [3, sessions of the first script], games [1, 1].</summary>
            public ChartParameter[,] m_chartParameter;

            /// <summary>
            /// Stores copies of the lists, so the caller may reuse or change its own lists
            /// afterwards; the lock serialises writers on this object. parameter and session must
            /// lie within m_chartParameter's dimensions, or the array write throws
            /// IndexOutOfRangeException.
            /// </summary>
            public void fillChartParameter(int parameter, int session, List<double> values, List<Color> colors, string unit)
            {
                lock (this)
                {
                    var chartParameter = new ChartParameter();
                    chartParameter.m_resultList = new List<double>(values);
                    chartParameter.m_colorList = new List<Color>(colors);
                    chartParameter.m_unit = unit;
                    m_chartParameter[parameter, session] = chartParameter;
                }
            }
        }

        /// <summary>
        /// Returns textIfPresent when value holds text, else "".
        /// </summary>
        public static string decideIfThere(string value, string textIfPresent)
        {
            // Example: decideIfThere("", "X, ") and decideIfThere(null, "X, ") both give "", while
            // decideIfThere("a", "X, ") gives "X, ". The PrintPage footer is assembled from these
            // parts.
            return string.IsNullOrEmpty(value) ? "" : textIfPresent;
        }

        /// <summary>
        /// Lets the user pick the scripts or games under groupNode and the kind of comparison.
        /// Returns null on cancel.
        /// </summary>
        public static ComparisonParameters ShowComparisonSelectionDialog(TreeNode groupNode, ComparisonParameters.InputType inputType)
        {
            using (var dialog = new ComparisonSelectionDialog(groupNode, inputType))
            {
                // Parameters is read before the using block disposes the dialog. Any result other
                // than OK, including closing with the window's close box, yields null.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return null;
                return dialog.Parameters;
            }
        }

        /// <summary>
        /// The three norm-band colours. normColor falls back to CornflowerBlue for sessions that
        /// have no norm entry.
        /// </summary>
        private static readonly Color ColorLow = Color.FromArgb(0, 224, 0);
        private static readonly Color ColorMiddle = Color.FromArgb(255, 215, 0);
        private static readonly Color ColorHigh = Color.FromArgb(224, 0, 0);
        private static Font fontBold = new Font("Arial", 9F, FontStyle.Bold);
        private static Font fontNormal = new Font("Arial", 9F);

        /// <summary>
        /// Tracks whether the form's Load ran without throwing, not whether the statistics are
        /// ready; m_isLoaded tracks the statistics.
        /// </summary>
        public bool isCompletelyLoaded { get; set; }
        public ComparisonParameters m_scriptComparisonParameters { get; set; }

        private PictureBox m_pictureBox;
        private MenuStrip m_menuStrip;
        private ToolStripMenuItem m_printMenuItem;
        private PrintDocument m_printDocument;
        private PrintPreviewDialog m_printPreviewDialog;
        private Thread m_scriptLoaderThread;
        /// <summary>
        /// Written by the loader thread and read by drawComparison on the UI thread, hence
        /// volatile.
        /// </summary>
        private volatile bool m_isLoaded;
        /// <summary>
        /// Empty until the loader finishes. Its length is the number of session columns that
        /// drawComparison lays out.
        /// </summary>
        private string[] m_sessionNames = new string[0];

        public ScriptFourStepComparisonDisplay(ComparisonParameters _scp)
        {
            m_scriptComparisonParameters = _scp;

            m_pictureBox = new PictureBox();
            m_pictureBox.Dock = DockStyle.Fill;
            m_pictureBox.BackColor = Color.White;
            // Every paint redraws straight into the picture box with no cached image; invalidating
            // on Resize lays the chart out again at the new size.
            m_pictureBox.Paint += (s, e) => drawComparison(e.Graphics, m_pictureBox.ClientRectangle);
            m_pictureBox.Resize += (s, e) => m_pictureBox.Invalidate();

            // Starts disabled with the waiting text. makePrintButtonsUsable enables it only after
            // all chart cells are filled, so print and export never draw empty cells.
            m_printMenuItem = new ToolStripMenuItem(Resource.S_StatsDisplay_WaitForSessions);
            m_printMenuItem.Enabled = false;
            m_printMenuItem.DropDownItems.Add(Resource.S_StatsDisplay_Print_Print, null, printMenuItem_Click);
            m_printMenuItem.DropDownItems.Add(Resource.S_Compare_Session7, null, previewMenuItem_Click);
            m_printMenuItem.DropDownItems.Add(Resource.S_StatsModule_ContextMenu_PrintSettings, null, pageSettingsMenuItem_Click);
            m_printMenuItem.DropDownItems.Add("Bild exportieren", null, exportPictureMenuItem_Click);
            m_menuStrip = new MenuStrip();
            m_menuStrip.Items.Add(m_printMenuItem);

            Controls.Add(m_pictureBox);
            Controls.Add(m_menuStrip);
            MainMenuStrip = m_menuStrip;
            ShowIcon = false;

            m_printDocument = new PrintDocument();
            // Landscape by default, to suit the wide 990x700 picture that PrintPage places on the
            // page.
            m_printDocument.DefaultPageSettings.Landscape = true;
            m_printDocument.PrintPage += PrintPage;
            m_printPreviewDialog = new PrintPreviewDialog();
            m_printPreviewDialog.Document = m_printDocument;
            m_printPreviewDialog.ShowIcon = false;

            var type = "";
            if (_scp.m_comparisonType == ComparisonParameters.ComparisonType.Gradient)
                type = Resource.S_Compare_Script3;
            else if (_scp.m_comparisonType == ComparisonParameters.ComparisonType.Change)
                type = Resource.S_Compare_Script4;
            // The caption reads client name, then comparison kind, then script type, for example
            // "C - <kind>, S". parentNode.Parent must be the client node and must not be null.
            Text = String.Format("{1} - {0}, {2}", type, _scp.parentNode.Parent.Text, _scp.m_scriptType.ToString());

            // StartPosition is Manual so the saved location is used instead of the default
            // placement.
            Bounds = Properties.Settings.Default.CDBounds;
            StartPosition = FormStartPosition.Manual;
            Location = Properties.Settings.Default.CDLocation;
            FormClosing += ScriptFourStepComparisonDisplay_FormClosing;
            // The wait cursor stays until makePrintButtonsUsable resets it on the UI thread.
            Cursor = Cursors.WaitCursor;

            // Statistics load in the background; print and export wait for them.
            m_scriptLoaderThread = new Thread(scriptLoaderWork);
            // As a background thread it does not keep the process alive after the windows close;
            // below-normal priority leaves the UI responsive while the statistics are computed.
            m_scriptLoaderThread.IsBackground = true;
            m_scriptLoaderThread.Priority = ThreadPriority.BelowNormal;
        }

        protected override void OnLoad(EventArgs e)
        {
            // The window handle exists here, so the loader can marshal its calls to the UI thread.
            m_scriptLoaderThread.Start();
            // Set to true only if base.OnLoad, which raises Load, returns normally; an exception
            // from it is swallowed and leaves the flag false.
            isCompletelyLoaded = false;
            try
            {
                base.OnLoad(e);
                isCompletelyLoaded = true;
            }
            catch
            {
                isCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// Computes the statistics of every script and stores the three rows of bars with their
        /// norm colours in the comparison parameters.
        /// </summary>
        protected void scriptLoaderWork()
        {
            // At least one script is required, since ss[0] and scripts[0] are used below.
            var scripts = m_scriptComparisonParameters.m_scripts;
            var ss = new ScriptStatistics[scripts.Length];
            for (int i = 0; i < scripts.Length; i++)
            {
                ss[i] = new ScriptStatistics(scripts[i]);
                // Each script's statistics are polled every 50 ms until ready, one script after
                // another, so the waiting time adds up across scripts.
                while (!ss[i].IsReady)
                    Thread.Sleep(50);
            }

            // Columns follow the first script's session count and session types; every other
            // script is asked for the same session indices through getSession.
            int nbSessions = ss[0].NbSessions;
            var names = new string[nbSessions];
            for (int sess = 0; sess < nbSessions; sess++)
                names[sess] = scripts[0].Sessions[sess].Type;

            for (int sess = 0; sess < nbSessions; sess++)
            {
                var fluct = new List<double>(); var fluctColors = new List<Color>();
                var vel = new List<double>(); var velColors = new List<Color>();
                var area = new List<double>(); var areaColors = new List<Color>();
                for (int script = 0; script < ss.Length; script++)
                {
                    SessionStatistics stats = ss[script].getSession(sess);
                    // The stored bar value is converted with the Program helpers, while the colour
                    // is judged on the unconverted statistics value.
                    fluct.Add(Program.ConvertMillimeter(stats.AvgFluctBoth));
                    fluctColors.Add(normColor(ss[script].PRS_AvgFluctBoth, sess, stats.AvgFluctBoth));
                    vel.Add(Program.ConvertCentimeterPerSec2InchPerSec(stats.AvgVelocity));
                    velColors.Add(normColor(ss[script].PRS_AvgVelocity, sess, stats.AvgVelocity));
                    area.Add(Program.ConvertSquareCentimeter2SquareInch(stats.DataArea));
                    areaColors.Add(normColor(ss[script].PRS_DataArea, sess, stats.DataArea));
                }
                // Rows 0, 1 and 2 are fluctuation, velocity and area, in the same order as
                // rowNames in drawComparison.
                m_scriptComparisonParameters.fillChartParameter(0, sess, fluct, fluctColors, Program.LengthUnit);
                m_scriptComparisonParameters.fillChartParameter(1, sess, vel, velColors, Program.VelocityUnit);
                m_scriptComparisonParameters.fillChartParameter(2, sess, area, areaColors, Program.AreaUnit);
            }
            // The names are assigned before the volatile m_isLoaded write, so a paint that sees
            // the data as loaded also sees the names.
            m_sessionNames = names;
            m_isLoaded = true;
            // Runs on the loader thread; the method marshals itself to the UI thread.
            makePrintButtonsUsable();
        }

        /// <summary>
        /// Norm band of a raw value: green up to the p50 norm, yellow up to p95, red above.
        /// Sessions without a norm value are drawn in the neutral bar colour.
        /// </summary>
        private static Color normColor(PrsValue[] norms, int ixSession, double value)
        {
            // Example: with p50 = 2.0 and p95 = 3.5, a value of 2.0 is green because the bound is
            // inclusive, 3.0 is yellow and 4.0 is red.
            if (ixSession >= norms.Length)
                return Color.CornflowerBlue;
            if (value <= norms[ixSession].getValueOfPercent("p50"))
                return ColorLow;
            if (value <= norms[ixSession].getValueOfPercent("p95"))
                return ColorMiddle;
            return ColorHigh;
        }

        private void makePrintButtonsUsable()
        {
            if (InvokeRequired)
            {
                // Invoke runs the method again synchronously on the UI thread. If the window was
                // already closed or has no handle, the exception is caught and the loader thread
                // simply ends.
                try { Invoke((Action)makePrintButtonsUsable); } catch (ObjectDisposedException) { } catch (InvalidOperationException) { }
                return;
            }
            m_printMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintMenu;
            m_printMenuItem.Enabled = true;
            Cursor = Cursors.Default;
            // Repaints so that the charts replace the waiting note.
            m_pictureBox.Invalidate();
        }

        /// <summary>
        /// Draws the script legend, then the row captions and per session one bar chart per row.
        /// Each row shares one scale across its sessions.
        /// </summary>
        private void drawComparison(Graphics g, Rectangle r)
        {
            // Draws into any Graphics, either the screen or the bitmap from createBitMap, so the
            // screen, print and export all share one layout.
            g.Clear(Color.White);
            var scp = m_scriptComparisonParameters;
            float lineHeight = fontBold.GetHeight(g);

            string legend = Resource.S_Compare_Script2;
            // The legend numbers each script by its position, matching the 1, 2, ... labels drawn
            // under the bars.
            for (int i = 0; i < scp.m_scripts.Length; i++)
                legend += "  (" + (i + 1) + ")=" + scp.m_scripts[i].StartTime.ToString() + (i != scp.m_scripts.Length - 1 ? "  |" : "");
            g.DrawString(legend, fontBold, Brushes.Black, new RectangleF(r.X, r.Y, r.Width, lineHeight * 2));

            // Before loading, the chart cells may still be empty, so only the legend and a waiting
            // note are drawn.
            if (!m_isLoaded)
            {
                g.DrawString(Resource.S_StatsDisplay_WaitForSessions, fontNormal, Brushes.Black, r.X, r.Y + lineHeight * 2);
                return;
            }

            string[] rowNames = { Resource.S_FourStepAnalysis2_Fluct, Resource.S_FourStepAnalysis2_Velocity_Printing, Resource.S_FourStepAnalysis2_Area };
            int nbSessions = m_sessionNames.Length;
            float captionWidth = 0;
            for (int p = 0; p < 3; p++)
            {
                string caption = rowNames[p] + (Program.ShowUnits ? " (" + scp.m_chartParameter[p, 0].m_unit + ")" : "");
                captionWidth = Math.Max(captionWidth, g.MeasureString(caption, fontBold).Width);
            }
            // The caption column is as wide as the widest row caption but at most a quarter of the
            // width; at 990 pixels it is at most 247.5.
            captionWidth = Math.Min(captionWidth, r.Width / 4f);

            float top = r.Y + lineHeight * 2.5f;
            // Example: width 990, caption width 200 and 4 sessions give columns of 197.5 pixels.
            // Math.Max avoids a division by zero when there are no sessions.
            float columnWidth = (r.Width - captionWidth) / Math.Max(1, nbSessions);
            var center = new StringFormat { Alignment = StringAlignment.Center, LineAlignment = StringAlignment.Center };
            for (int sess = 0; sess < nbSessions; sess++)
                g.DrawString(m_sessionNames[sess], fontBold, Brushes.Black, new RectangleF(r.X + captionWidth + sess * columnWidth, top, columnWidth, lineHeight), center);
            top += lineHeight * 1.5f;

            // The height left below the session headers is split into three equal rows.
            float rowHeight = (r.Bottom - top) / 3f;
            for (int p = 0; p < 3; p++)
            {
                float rowTop = top + p * rowHeight;
                string caption = rowNames[p] + (Program.ShowUnits ? " (" + scp.m_chartParameter[p, 0].m_unit + ")" : "");
                g.DrawString(caption, fontBold, Brushes.Black, new RectangleF(r.X, rowTop, captionWidth, rowHeight), center);

                // One maximum across all sessions of the row, so bars in different columns share a
                // scale. It starts at 0, so when every value is zero all bars get height 0.
                double max = 0;
                for (int sess = 0; sess < nbSessions; sess++)
                    foreach (double v in scp.m_chartParameter[p, sess].m_resultList)
                        max = Math.Max(max, v);
                for (int sess = 0; sess < nbSessions; sess++)
                {
                    // Each cell is inset by 4 pixels and keeps one text line free at the bottom
                    // for the bar numbers.
                    var cell = new RectangleF(r.X + captionWidth + sess * columnWidth + 4, rowTop + 4, columnWidth - 8, rowHeight - 8 - lineHeight);
                    g.DrawRectangle(Pens.DarkGray, cell.X, cell.Y, cell.Width, cell.Height);
                    var chart = scp.m_chartParameter[p, sess];
                    int nbBars = chart.m_resultList.Count;
                    float barWidth = cell.Width / Math.Max(1, nbBars);
                    for (int i = 0; i < nbBars; i++)
                    {
                        double value = chart.m_resultList[i];
                        // Scaling reserves one text line above the tallest bar for its value
                        // label. Example: max 8, value 4, cell height 100 and line height 14 give
                        // a bar of (100 - 14) / 2 = 43.
                        float h = max > 0 ? (float)(value / max * (cell.Height - lineHeight)) : 0;
                        // Each bar takes 70% of its slot, with a 15% gap on either side.
                        var bar = new RectangleF(cell.X + i * barWidth + barWidth * 0.15f, cell.Bottom - h, barWidth * 0.7f, h);
                        using (var brush = new SolidBrush(chart.m_colorList[i]))
                            g.FillRectangle(brush, bar);
                        g.DrawRectangle(Pens.Black, bar.X, bar.Y, bar.Width, bar.Height);
                        g.DrawString(string.Format("{0:n2}", value), fontNormal, Brushes.Black, new RectangleF(cell.X + i * barWidth, bar.Y - lineHeight, barWidth, lineHeight), center);
                        g.DrawString((i + 1).ToString(), fontNormal, Brushes.Black, new RectangleF(cell.X + i * barWidth, cell.Bottom, barWidth, lineHeight), center);
                    }
                }
            }
        }

        public Bitmap createBitMap(int width, int height)
        {
            // The caller owns the returned bitmap.
            Bitmap bm = new Bitmap(width, height);
            using (Graphics g = Graphics.FromImage(bm))
                drawComparison(g, new Rectangle(0, 0, width, height));
            return bm;
        }

        /// <summary>
        /// Landscape page: title, the comparison at 990x700 stretched into the margins, and the
        /// copyright or customer footer, as in the general script comparison.
        /// </summary>
        private void PrintPage(object sender, PrintPageEventArgs e)
        {
            Rectangle m = e.MarginBounds;
            Font font1 = new Font("Arial", 11F);
            Brush b = Brushes.Black;
            Pen p = new Pen(b, 1F);
            var height = font1.GetHeight();
            var noBrand = !Program.License.IsServiceSubscriptionLicenseValid || !Properties.Settings.Default.useCustomerData;

            e.Graphics.DrawString(Resource.S_Compare_Script5 + " - " + m_scriptComparisonParameters.m_scriptType + " - " + m_scriptComparisonParameters.parentNode.Parent.Text, font1, b, m.X, m.Y);
            e.Graphics.DrawLine(p, m.Left, m.Top + height + 2, m.Right, m.Top + height + 2);
            // The comparison is drawn at a fixed 990x700 and stretched between a two-line title
            // band and a two-line footer band, whatever the page size.
            e.Graphics.DrawImage(createBitMap(990, 700), new Rectangle(m.X, m.Y + (int)(height * 2), m.Width, m.Height - (int)(height * 4)));
            e.Graphics.DrawLine(p, m.Left, m.Bottom - height - 2, m.Right, m.Bottom - height - 2);

            string bottomText;
            if (noBrand)
            {
                // The footer carries the current year.
                bottomText = "© " + DateTime.Now.Year + " " + Resource.S_Printing_Copyright2 + ", " + Resource.S_Printing_Copyright_Address + ", " + Resource.S_Printing_Copyright_Tel + ", " + Resource.S_Printing_Copyright_EMail;
            }
            else
            {
                string mail = NormeZo.License.Automail.Kundenwert_suchen("Mail");
                string tel = NormeZo.License.Automail.Kundenwert_suchen("Telefon");
                string street = NormeZo.License.Automail.Kundenwert_suchen("Strasse");
                string plz = NormeZo.License.Automail.Kundenwert_suchen("PLZ");
                string city = NormeZo.License.Automail.Kundenwert_suchen("Stadt");
                string org = NormeZo.License.Automail.Kundenwert_suchen("Organisation");
                // Only non-empty customer values contribute. Example: organisation "X" and city
                // "Y" alone give "X, Y, ", which the next step trims to "X, Y".
                bottomText = decideIfThere(org, org + ", ") + decideIfThere(street, street + ", ")
                        + decideIfThere(plz, plz + " ") + decideIfThere(city, city + ", ")
                        + decideIfThere(tel, Resource.S_Printing_Copyright_TelText + " " + tel + ", ")
                        + decideIfThere(mail, Resource.S_Printing_Copyright_EMailText + " " + mail);
                if (bottomText.EndsWith(", "))
                    bottomText = bottomText.Substring(0, bottomText.Length - 2);
            }
            e.Graphics.DrawString(bottomText, font1, b, new PointF(m.Left, m.Bottom - height));
        }

        private void printMenuItem_Click(object sender, EventArgs e)
        {
            PrintDialog pd = new PrintDialog();
            // Settings chosen in the dialog are written back to the document, so the next print
            // starts from them.
            pd.PrinterSettings = m_printDocument.PrinterSettings;
            pd.Document = m_printDocument;
            pd.UseEXDialog = true;
            if (pd.ShowDialog() == DialogResult.OK)
            {
                m_printDocument.PrinterSettings = pd.PrinterSettings;
                // An exception from Print ends the attempt without a message.
                try { m_printDocument.Print(); } catch { }
            }
        }

        private void previewMenuItem_Click(object sender, EventArgs e)
        {
            // The preview window reopens at the size saved last time, and its size is saved again
            // after it closes.
            m_printPreviewDialog.ClientSize = Properties.Settings.Default.ComparisonPrintPreviewSize;
            m_printPreviewDialog.ShowDialog();
            Properties.Settings.Default.ComparisonPrintPreviewSize = m_printPreviewDialog.ClientSize;
            Properties.Settings.Default.Save();
        }

        private void pageSettingsMenuItem_Click(object sender, EventArgs e)
        {
            PageSetupDialog dialog = new PageSetupDialog();
            // The dialog starts from the document's current defaults, including the landscape
            // setting from the constructor.
            dialog.PageSettings = m_printDocument.DefaultPageSettings;
            if (dialog.ShowDialog() == DialogResult.OK)
                m_printDocument.DefaultPageSettings = dialog.PageSettings;
        }

        private void exportPictureMenuItem_Click(object sender, EventArgs e)
        {
            Exporter.exportScriptFourStepComparison(this);
            // This message is shown once the exporter call returns.
            MessageBox.Show(Resource.S_CsvExportSuccess, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }

        private void ScriptFourStepComparisonDisplay_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the window is maximised or minimised, RestoreBounds is saved, so the window
            // reopens at its normal size and place.
            Properties.Settings.Default.CDBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            Properties.Settings.Default.CDStartPosition = StartPosition;
            Properties.Settings.Default.CDLocation = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
            Properties.Settings.Default.Save();
        }
    }
}
