/*
 * Shows a window that compares several scripts session by session, with one bar chart per session
 * for each of three rows: fluctuation, velocity and area. The constructor builds the fixed parts
 * (rotated row labels, a heading with each script's start time, and session-type labels) and
 * creates a background thread that OnLoad starts. That thread waits for a ScriptStatistics per
 * script, has the UI thread lay out one chart column per session, then fills every chart through
 * Invoke and finally enables the print menu. Printing and picture export render the table panel
 * into a bitmap, and window bounds are kept in the application settings between sessions.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Linq;
using NormeZo.Analyse;
using DorleRio;
using NormeZo.MelvariaConnector;
using Helper;
using System.Windows.Forms.DataVisualization.Charting;

namespace NormeZo.Analyse {
    public partial class ScriptGeneralComparisonDisplay: Form, ScriptComparisonDisplay {
        /// <summary>
        /// Toggle used by ComparisonDisplay_Resize: false means the next maximize enlarges the
        /// window, true means the next maximize restores m_savedBoundsRectangle.
        /// </summary>
        private bool m_windowMaximized;
        /// <summary>
        /// Bounds to return to when the maximize toggle is pressed a second time; taken from
        /// settings at construction and refreshed at the start of every user resize.
        /// </summary>
        private Rectangle m_savedBoundsRectangle;
        private Thread m_scriptLoaderThread;

        /// <summary>
        /// The three chart arrays are indexed by session and created on the UI thread in
        /// prepareChartsLayout; the worker reads them only after that Invoke has returned.
        /// </summary>
        private Chart[] m_chartsFluctuation;
        private Chart[] m_chartsVelocity;
        private Chart[] m_chartsArea;

        /// <summary>
        /// Set by OnLoad: true only when base.OnLoad completed without throwing.
        /// </summary>
        public bool isCompletelyLoaded { get; set; }
        public ScriptFourStepComparisonDisplay.ComparisonParameters m_scriptComparisonParameters { get; set; }
        private static Font fontBold = new Font("Arial", 9F, FontStyle.Bold);
        private static Color barColor = Color.FromArgb(255, 220, 230, 241);

        /// <summary>
        /// The explicit interface members forward to the Form's own MdiParent, Show and Close, so
        /// code holding only a ScriptComparisonDisplay can drive this window.
        /// </summary>
        System.Windows.Forms.Form ScriptComparisonDisplay.MdiParent {
            set { MdiParent = value; }
        }
        void ScriptComparisonDisplay.Show() { Show(); }
        void ScriptComparisonDisplay.Close() { Close(); }

        public ScriptGeneralComparisonDisplay(ScriptFourStepComparisonDisplay.ComparisonParameters _scp) {
            // Measures the text on a throwaway 1x1 bitmap, draws it black on white into a bitmap
            // of exactly that size, then rotates it 270 degrees so the label reads from bottom to
            // top beside its chart row.
            Bitmap getVerticalTextBitmap(string txt, Font txtFont) {
                    SizeF size = new SizeF();
                    using (Graphics g2 = Graphics.FromImage((Image)new Bitmap(1, 1)))
                    {
                        size = g2.MeasureString(txt, txtFont);
                    }

                    Bitmap bm = new Bitmap((int)size.Width, (int)size.Height);
                    Graphics g = Graphics.FromImage(bm);
                    g.FillRectangle(Brushes.White, new Rectangle(0, 0, (int)size.Width, (int)size.Height));
                    g.DrawString(txt, txtFont, Brushes.Black, 0, 0);
                    bm.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    return bm;           
            }

            InitializeComponent();

            // The table stays hidden until prepareChartsLayout has added the charts, and the menu
            // stays disabled with a wait cursor until makePrintButtonsUsable runs at the end of
            // loading.
            tableLayoutPanel1.Visible = false;
            this.m_testToolStripMenuItem.Text = Resource.S_StatsDisplay_WaitForSessions;
            this.m_testToolStripMenuItem.Enabled = false;
            this.Cursor = Cursors.WaitCursor;
            this.toolStripMenuItem1.Text = Resource.S_StatsDisplay_Print_Print;
            this.toolStripMenuItem2.Text = Resource.S_Compare_Session7;
            this.toolStripMenuItem3.Text = Resource.S_StatsModule_ContextMenu_PrintSettings;

            // Restores the size and position saved by the FormClosing handler; StartPosition must
            // be Manual or the Location set next would not be used for the first show.
            this.Bounds = Properties.Settings.Default.CDBounds;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = Properties.Settings.Default.CDLocation;
            m_savedBoundsRectangle = Properties.Settings.Default.CDBounds;


            // The unit in parentheses is appended only when units are switched on, e.g. the
            // fluctuation label followed by " (" + LengthUnit + ")".
            if (Program.ShowUnits) {
                pictureBox1.Image = getVerticalTextBitmap(Resource.S_FourStepAnalysis2_Fluct + " (" + Program.LengthUnit + ")", fontBold);
                pictureBox2.Image = getVerticalTextBitmap(Resource.S_FourStepAnalysis2_Velocity_Printing + " (" + Program.VelocityUnit + ")", fontBold);
                pictureBox3.Image = getVerticalTextBitmap(Resource.S_FourStepAnalysis2_Area + " (" + Program.AreaUnit + ")", fontBold);
            } else {
                pictureBox1.Image = getVerticalTextBitmap(Resource.S_FourStepAnalysis2_Fluct, fontBold);
                pictureBox2.Image = getVerticalTextBitmap(Resource.S_FourStepAnalysis2_Velocity_Printing, fontBold);
                pictureBox3.Image = getVerticalTextBitmap(Resource.S_FourStepAnalysis2_Area, fontBold);
            }
            // Column 0 of the table is auto-sized, so giving each picture box the rotated image's
            // width makes that column just wide enough for the vertical labels.
            pictureBox1.Width = pictureBox1.Image.Width;
            pictureBox2.Width = pictureBox2.Image.Width;
            pictureBox3.Width = pictureBox3.Image.Width;

            Label lbl = new Label();
            lbl.Margin = new Padding(0);
            lbl.Font = new System.Drawing.Font("Arial", 11F, System.Drawing.FontStyle.Bold);
            lbl.AutoSize = true;
            lbl.Text = Resource.S_Compare_Script2;
            this.flowLayoutPanel1.Controls.Add(lbl);

            var font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular);
            // One label per script, numbered from 1, with "  |" after every label but the last;
            // with three scripts this gives "(1)=...  |", "(2)=...  |", "(3)=...". These numbers
            // match the X-axis labels fillChart puts on the bars.
            for (int i = 0; i < _scp.m_scripts.Length; i++)
            {
                lbl = new LabelBold();
                lbl.Margin = new Padding(0, 2, 0, 0);
                lbl.Font = font;
                lbl.AutoSize = true;
                lbl.Text += "(" + (i + 1) + ")=" + _scp.m_scripts[i].StartTime.ToString();
                if (i != _scp.m_scripts.Length - 1) {
                    lbl.Text += "  |"; 
                }
                this.flowLayoutPanel1.Controls.Add(lbl);
            }

            // Session-type headings go into row 1, one per column starting at column 1, and come
            // from the first script only; the same session count later decides how many chart
            // columns exist.
            for (int i = 0; i < _scp.m_scripts[0].Sessions.Count; i++)
            {
                Label ll = new Label();
                ll.Text = _scp.m_scripts[0].Sessions[i].Type;
                ll.Font = fontBold;
                ll.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
                ll.TextAlign = ContentAlignment.MiddleCenter;
                tableLayoutPanel1.Controls.Add(ll, 1 + i, 1);
            }
            // Any comparison type other than Gradient or Change leaves this empty, so the title
            // then shows nothing before the comma.
            var type = "";
            if (_scp.m_comparisonType == ScriptFourStepComparisonDisplay.ComparisonParameters.ComparisonType.Gradient) {
                type = Resource.S_Compare_Script3;
            } else if (_scp.m_comparisonType == ScriptFourStepComparisonDisplay.ComparisonParameters.ComparisonType.Change) {
                type = Resource.S_Compare_Script4;
            }

            // Arguments are reordered by the format string: the parent node's parent text comes
            // first, then the comparison type text, then the script type.
            this.Text = String.Format("{1} - {0}, {2}", type,                      _scp.parentNode.Parent.Text,                      _scp.m_scriptType.ToString());

            this.m_scriptComparisonParameters = _scp;
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;

            // Only created here; OnLoad starts it. As a background thread it does not keep the
            // process alive once the window and application close.
            this.m_scriptLoaderThread = new Thread(this.scriptLoaderWork);
            this.m_scriptLoaderThread.IsBackground = true;
            this.m_scriptLoaderThread.Priority = ThreadPriority.BelowNormal;

            // The preview dialog and the print command share this one PrintDocument, so page
            // settings chosen in the page setup dialog apply to both.
            m_printPreviewDialog.Document = m_printDocument;
            m_printDocument.DefaultPageSettings.Landscape = true;
            m_printDocument.PrintPage += new PrintPageEventHandler(this.PrintPage);
            
        }

        /// <summary>
        /// Lays out one landscape page inside the margins: a header line, a separator rule, the
        /// rendered table bitmap, a footer rule and footer text with an optional customer logo at
        /// the right.
        /// </summary>
        private void PrintPage(Object sender, PrintPageEventArgs e)
        {
            Rectangle m = e.MarginBounds;
            Font font1 = new Font("Arial", 11F);
            Brush b = Brushes.Black;
            Pen p = new Pen(b, 1F);
            var height = font1.GetHeight();

            // noBrand is true when the subscription licence is invalid or customer data is
            // switched off; a logo is only possible when branding is active and both logo settings
            // allow it.
            var noBrand = !Program.License.IsServiceSubscriptionLicenseValid || !Properties.Settings.Default.useCustomerData;
            var customerLogoIncluded = (!noBrand && Properties.Settings.Default.useLogo && Program.makeLogoAvaiable);
            
            e.Graphics.DrawString(Resource.S_Compare_Script5 + " - " + m_scriptComparisonParameters.m_scriptType + " - " + m_scriptComparisonParameters.parentNode.Parent.Text, font1, b, m.X, m.Y);
            // With branding active the header also carries a right-aligned line with the © sign
            // and the current year, anchored at the right margin by StringAlignment.Far.
            if (!noBrand) {
                var format = new StringFormat();
                format.Alignment = StringAlignment.Far;
                e.Graphics.DrawString("© " + DateTime.Now.Year + " " + Resource.S_Printing_Copyright2, font1, b, m.X + m.Width, m.Y, format);
            }

            e.Graphics.DrawLine(p, m.Left, m.Top + height + 2, m.Right, m.Top + height + 2);

            // The table is always rendered at 990x700 pixels and then stretched into the page
            // area, so its proportions follow the page rather than the window.
            var contentWidth = 990;
            var contentHeight = 700;
            var bmp = createBitMap(contentWidth, contentHeight);
            // The content area leaves four text lines of space (header, gaps and one footer line),
            // five when the logo footer needs two lines; with a line height of 17 and a margin
            // height of 650 this is 650 - 68 = 582.
            int contentHeightAdjusted = m.Height - (int)(height * 4);
            if (customerLogoIncluded) {
                contentHeightAdjusted = m.Height - (int)(height * 5);
            }
            e.Graphics.DrawImage(bmp, new Rectangle(m.X, m.Y + (int)(height * 2), m.Width, contentHeightAdjusted));

            int lines = 1;
            if (customerLogoIncluded) {
                lines = 2;
            }
            // The footer rule sits just above the one or two footer lines, 2 units higher than
            // their top edge.
            e.Graphics.DrawLine(p, m.Left, m.Bottom - height * lines - 2, m.Right, m.Bottom - height * lines - 2);

            string bottomText="";
            if (noBrand) {
                bottomText = "© " + DateTime.Now.Year + " " + Resource.S_Printing_Copyright2 + ", " + Resource.S_Printing_Copyright_Address + ", " + Resource.S_Printing_Copyright_Tel + ", " + Resource.S_Printing_Copyright_EMail;
            } else {
                // Each customer value is looked up by key and passed with its formatted text to
                // decideIfThere; the pieces are concatenated in the order organisation, street,
                // postcode, city, phone, mail.
                string CustomerEM = License.Automail.Kundenwert_suchen("Mail");
                string CustomerTelefon = License.Automail.Kundenwert_suchen("Telefon");
                string CustomerStrasse = License.Automail.Kundenwert_suchen("Strasse");
                string CustomerPLZ = License.Automail.Kundenwert_suchen("PLZ");
                string CustomerStadt = License.Automail.Kundenwert_suchen("Stadt");
                string CustomerOrg = License.Automail.Kundenwert_suchen("Organisation");
                bottomText = ScriptFourStepComparisonDisplay.decideIfThere(CustomerOrg, CustomerOrg + ", ")
                        + ScriptFourStepComparisonDisplay.decideIfThere(CustomerStrasse, CustomerStrasse + ", ")
                        + ScriptFourStepComparisonDisplay.decideIfThere(CustomerPLZ, CustomerPLZ + " ") + ScriptFourStepComparisonDisplay.decideIfThere(CustomerStadt, CustomerStadt + ", ")
                        + ScriptFourStepComparisonDisplay.decideIfThere(CustomerTelefon, Resource.S_Printing_Copyright_TelText + " " + CustomerTelefon + ", ")
                        + ScriptFourStepComparisonDisplay.decideIfThere(CustomerEM, Resource.S_Printing_Copyright_EMailText + " " + CustomerEM);
                // Removes a trailing ", " left behind when the last pieces contribute no text, so
                // the footer does not end in a comma.
                if (bottomText.EndsWith(", ")) {
                    bottomText = bottomText.Substring(0, bottomText.Length - 2);
                }
            }

            // The logo takes a 100-unit-wide box at the right end of the two footer lines, and the
            // text wraps inside the rectangle to its left.
            if (customerLogoIncluded) {
                var lineAdjustment = 100;
                e.Graphics.DrawString(bottomText, font1, b, new RectangleF(m.Left, m.Bottom - (int)height * 2, m.Right - m.Left - lineAdjustment, (int)height * 2));
                Rectangle r = new Rectangle(m.Right - lineAdjustment, m.Bottom - (int)height * 2, lineAdjustment, (int)height * 2);
                Image image = DBManager.getLogo();

                // Scales the logo to fit the box while keeping its aspect ratio, then centres it;
                // for a 200x50 logo in a 100x34 box, scale = min(34/50, 100/200) = 0.5, giving
                // 100x25 placed 0 units right and 5 units down.
                float scale = Math.Min((float)r.Height / image.Height, (float)r.Width / image.Width);
                var newWidth = (int)(image.Width * scale);
                var newHeight = (int)(image.Height * scale);

                r.X += r.Width / 2 - newWidth / 2;
                r.Y += r.Height / 2 - newHeight / 2;
                r.Width = newWidth;
                r.Height = newHeight;
                e.Graphics.DrawImage(image, r);
            } else {
                e.Graphics.DrawString(bottomText, font1, b, new PointF(m.Left, m.Bottom - height * lines));
            }
        }

        /// <summary>
        /// Temporarily resizes the live table panel to the requested size so its layout fits the
        /// bitmap, hands it to ChildPainter.Paint, then restores the old size; this runs on
        /// whatever thread raises the print or export event.
        /// </summary>
        public Bitmap createBitMap(int width, int height) {
            Bitmap bm = new Bitmap(width, height);
            var oldWidth = tableLayoutPanel1.Width;
            var oldHeight = tableLayoutPanel1.Height;
            tableLayoutPanel1.Width = bm.Width;
            tableLayoutPanel1.Height = bm.Height;
            using (Graphics gr = Graphics.FromImage(bm)) ChildPainter.Paint(gr, tableLayoutPanel1);
            tableLayoutPanel1.Width = oldWidth;
            tableLayoutPanel1.Height = oldHeight;
            return bm;
        }

        /// <summary>
        /// The dialog starts from the document's current printer settings and writes its choice
        /// back before printing; exceptions thrown by Print are caught so the menu command returns
        /// normally.
        /// </summary>
        private void toolStripMenuItem1_Click(object sender, EventArgs e) {
            PrintDialog pd = new PrintDialog();
            pd.PrinterSettings = this.m_printDocument.PrinterSettings;
            pd.Document = this.m_printDocument;
            pd.UseEXDialog = true;
            if (pd.ShowDialog() == DialogResult.OK) {
                this.m_printDocument.PrinterSettings = pd.PrinterSettings;
                try {
                    this.m_printDocument.Print();
                } catch { }
            }
        }

        /// <summary>
        /// The preview window's size is read from settings before showing and saved again after it
        /// closes, so the user's resizing carries over to the next preview.
        /// </summary>
        private void toolStripMenuItem2_Click(object sender, EventArgs e) {
            this.m_printPreviewDialog.ClientSize = Properties.Settings.Default.ComparisonPrintPreviewSize;
            this.m_printPreviewDialog.ShowDialog();
            Properties.Settings.Default.ComparisonPrintPreviewSize = this.m_printPreviewDialog.ClientSize;
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// On OK the dialog's page settings replace the document's defaults, which then apply to
        /// later previews and prints.
        /// </summary>
        private void toolStripMenuItem3_Click(object sender, EventArgs e) {
            PageSetupDialog dialog = new PageSetupDialog();
            PageSettings curPageSettings = this.m_printDocument.DefaultPageSettings;
            dialog.PageSettings = curPageSettings;
            if (dialog.ShowDialog() == DialogResult.OK) {
                this.m_printDocument.DefaultPageSettings = dialog.PageSettings;
            }
        }
        private delegate void SafeCallDelegate(Chart chart, List<double> datapoints, double maxY);
        /// <summary>
        /// Callable from the worker thread: when the chart belongs to the UI thread it re-enters
        /// itself through Invoke with the same arguments, and Invoke blocks until the UI thread has
        /// filled the chart.
        /// </summary>
        private void fillChart(Chart chart, List<double> datapoints, double maxY) {
            try {
                if (chart.InvokeRequired) {
                    // It's on a different thread, so use Invoke
                    SafeCallDelegate d = fillChart;
                    chart.Invoke(d, new object[] { chart, datapoints, maxY });
                } else {
                    // Every chart in a row receives the same maxY, so bars in different session
                    // columns are drawn on one scale and can be compared directly.
                    chart.ChartAreas[0].AxisY.Maximum = maxY;

                    chart.ChartAreas[0].AxisX.LineWidth = 0;
                    chart.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
                    chart.ChartAreas[0].AxisX.MinorGrid.Enabled = false;
                    chart.ChartAreas[0].AxisX.MajorTickMark.Enabled = false;
                    chart.ChartAreas[0].AxisX.MinorTickMark.Enabled = false;

                    // Clearing first means a repeated call replaces the bars rather than adding a
                    // second series.
                    chart.Series.Clear();
                    Series series = new Series();
                    foreach (var d in datapoints)
                        series.Points.AddY(d);
                    // X-axis labels run from 1 in data-point order, which is script order,
                    // matching the "(n)=" numbering in the heading.
                    int counter = 0;
                    foreach (DataPoint point in series.Points) {
                        point.Color = Color.CornflowerBlue;
                        point.AxisLabel = (counter + 1).ToString();
                        counter++;
                    }
                    chart.Series.Add(series);
                }
            } catch {}
        }

        /// <summary>
        /// Runs on the background thread started by OnLoad. The first loop polls every 50 ms until
        /// each ScriptStatistics reports IsReady, handling the scripts one after another.
        /// </summary>
        protected void scriptLoaderWork() {
            var ss = new ScriptStatistics[this.m_scriptComparisonParameters.m_scripts.Length];
            for (int i = 0; i < this.m_scriptComparisonParameters.m_scripts.Length; i++)
            {
                ss[i] = new ScriptStatistics(this.m_scriptComparisonParameters.m_scripts[i]);
                while (!ss[i].IsReady) {
                    Thread.Sleep(50);
                }
            }

            // prepareChartsLayout marshals to the UI thread; if the form was closed or disposed
            // during loading, Invoke throws one of these and the worker ends without filling
            // anything.
            try {
                prepareChartsLayout(ss);
            } catch (ObjectDisposedException) {
                return;
            } catch (InvalidOperationException) {
                return;
            }

            //fluctuation
            var num_scripts = ss.Length;
            // Session count comes from the first script, so m_scripts must hold at least one
            // script and each script must have at least that many sessions for getSession to
            // succeed.
            var num_sess = ss[0].NbSessions;
            // The first pass finds the largest converted value across all sessions and scripts,
            // which becomes the shared Y maximum; with fluctuations {2.0, 3.5} in session 0 and
            // {1.0, 5.0} in session 1, every fluctuation chart gets a maximum of 5.0.
            double maxvalue = 0;
            for (int sess = 0; sess < num_sess; sess++) {
                for (int script = 0; script < num_scripts; script++) {
                    double value = ss[script].getSession(sess).AvgFluctBoth;
                    value = Program.ConvertMillimeter(value);
                    maxvalue = Math.Max(maxvalue, value);
                }
            }
            for (int sess = 0; sess < num_sess; sess++) {
                List<double> values = new List<double>();
                List<Color> colors = new List<Color>();
                for (int script = 0; script < num_scripts; script++) {
                    double value = ss[script].getSession(sess).AvgFluctBoth;
                    value = Program.ConvertMillimeter(value);
                    values.Add(value);
                    colors.Add(Color.CornflowerBlue);
                }
                // The same values, with one colour per script, are also handed to the parameters
                // object under row index 0 together with the length unit; velocity and area use
                // indices 1 and 2.
                this.m_scriptComparisonParameters.fillChartParameter(0, sess, values, colors, Program.LengthUnit);
                this.fillChart(m_chartsFluctuation[sess], values, maxvalue);
            }

            //velocity
            maxvalue = 0;
            for (int sess = 0; sess < num_sess; sess++) {
                for (int script = 0; script < num_scripts; script++) {
                    double value = ss[script].getSession(sess).AvgVelocity;
                    value = Program.ConvertCentimeterPerSec2InchPerSec(value);
                    maxvalue = Math.Max(maxvalue, value);
                }
            }
            for (int sess = 0; sess < num_sess; sess++) {
                var values = new List<double>();
                var colors = new List<Color>();
                for (int script = 0; script < num_scripts; script++) {
                    double value = ss[script].getSession(sess).AvgVelocity;
                    value = Program.ConvertCentimeterPerSec2InchPerSec(value);
                    values.Add(value);
                    colors.Add(Color.CornflowerBlue);
                }
                this.m_scriptComparisonParameters.fillChartParameter(1, sess, values, colors, Program.VelocityUnit);
                this.fillChart(m_chartsVelocity[sess], values, maxvalue);
            }

            //area size
            maxvalue = 0;
            for (int sess = 0; sess < num_sess; sess++) {
                for (int script = 0; script < num_scripts; script++) {
                    double value = ss[script].getSession(sess).DataArea;
                    value = Program.ConvertSquareCentimeter2SquareInch(value);
                    maxvalue = Math.Max(maxvalue, value);
                }
            }
            for (int sess = 0; sess < num_sess; sess++) {
                var values = new List<double>();
                var colors = new List<Color>();
                for (int script = 0; script < num_scripts; script++) {
                    double value = ss[script].getSession(sess).DataArea;
                    value = Program.ConvertSquareCentimeter2SquareInch(value);
                    values.Add(value);
                    colors.Add(Color.CornflowerBlue);
                }
                this.m_scriptComparisonParameters.fillChartParameter(2, sess, values, colors, Program.AreaUnit);
                this.fillChart(m_chartsArea[sess], values, maxvalue);
            }
            // Reached only after all three rows have been filled, so the print menu becomes usable
            // once every chart holds its data.
            makePrintButtonsUsable();
        }

        private void prepareChartsLayout(ScriptStatistics[] scriptStatistics) {
            // When called from the worker this re-runs itself on the UI thread through a blocking
            // Invoke, so the chart arrays exist before the worker continues.
            if (this.InvokeRequired) {
                Action safeWrite = delegate { prepareChartsLayout(scriptStatistics); };
                this.Invoke(safeWrite);
            } else {
                Chart getChart() {
                    return new Chart() {
                        ChartAreas = {
                            new ChartArea()
                        },
                    };
                }

                // The designer table has two columns; adding num_sess - 1 percent columns gives
                // num_sess + 1, column 0 for the rotated labels and columns 1 to num_sess for the
                // sessions. With 4 sessions, 3 columns are added for a total of 5.
                var num_sess = scriptStatistics[0].NbSessions;

                for (int sess = 0; sess < num_sess - 1; sess++) {
                    tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    tableLayoutPanel1.ColumnCount++;
                }
                // The heading panel in row 0 spans the label column plus every session column.
                tableLayoutPanel1.SetColumnSpan(flowLayoutPanel1, num_sess + 1);
                m_chartsFluctuation = new Chart[num_sess];
                m_chartsVelocity = new Chart[num_sess];
                m_chartsArea = new Chart[num_sess];
                // Rows 2, 3 and 4 receive the fluctuation, velocity and area charts, matching the
                // rows of pictureBox1 to pictureBox3.
                for (int sess = 0; sess < num_sess; sess++) {
                    var chart=getChart();
                    m_chartsFluctuation[sess] = chart;
                    tableLayoutPanel1.Controls.Add(chart, 1 + sess, 2);
                    chart=getChart();
                    m_chartsVelocity[sess] = chart;
                    tableLayoutPanel1.Controls.Add(chart, 1 + sess, 3);
                    chart=getChart();
                    m_chartsArea[sess] = chart;
                    tableLayoutPanel1.Controls.Add(chart, 1 + sess, 4);
                }

                for (int sess = 0; sess < num_sess; sess++) {
                    m_chartsFluctuation[sess].ChartAreas[0].AxisX.Title=
                    m_chartsVelocity[sess].ChartAreas[0].AxisX.Title=
                    m_chartsArea[sess].ChartAreas[0].AxisX.Title=
                    Resource.S_Compare_Script;

                    m_chartsFluctuation[sess].ChartAreas[0].AxisX.TitleFont=
                    m_chartsVelocity[sess].ChartAreas[0].AxisX.TitleFont = 
                    m_chartsArea[sess].ChartAreas[0].AxisX.TitleFont = fontBold;

                    m_chartsArea[sess].ChartAreas[0].AxisY.TitleFont =
                    m_chartsFluctuation[sess].ChartAreas[0].AxisY.TitleFont =
                    m_chartsVelocity[sess].ChartAreas[0].AxisY.TitleFont =fontBold;
                    }
                // Reveals the table that the constructor hid, now that every chart cell is
                // present.
                tableLayoutPanel1.Visible = true;
            }
        }

        /// <summary>
        /// Marshals to the UI thread when needed; if the form has already been disposed the Invoke
        /// exception is caught and nothing changes.
        /// </summary>
        private void makePrintButtonsUsable() {
            if (this.InvokeRequired) {
                Action safeWrite = delegate { makePrintButtonsUsable(); };
                try {
                    this.Invoke(safeWrite);
                } catch (ObjectDisposedException) {
                } catch (InvalidOperationException) {
                }
            } else {
                this.m_testToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintMenu;
                this.m_testToolStripMenuItem.Enabled = true;
                this.Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Turns the maximize button into a toggle: the first maximize gives a normal window 42
        /// pixels shorter than the client area, the next returns to the saved bounds. Setting
        /// WindowState back to Normal raises Resize again, but that call sees Normal and does
        /// nothing.
        /// </summary>
        private void ComparisonDisplay_Resize(object sender, EventArgs e) {
            if (this.WindowState == FormWindowState.Maximized) {
                if (this.m_windowMaximized == false) {

                    this.Bounds = new Rectangle(0, 0, this.ClientRectangle.Size.Width, this.ClientRectangle.Size.Height - 42);
                    this.m_windowMaximized = !this.m_windowMaximized;
                    this.WindowState = FormWindowState.Normal;

                } else {

                    this.Bounds = this.m_savedBoundsRectangle;
                    this.m_windowMaximized = !this.m_windowMaximized;
                    this.WindowState = FormWindowState.Normal;

                }
            }

        }

        /// <summary>
        /// Stores the bounds in effect when a drag-resize begins; these are the bounds the maximize
        /// toggle returns to.
        /// </summary>
        private void ComparisonDisplay_ResizeBegin(object sender, EventArgs e) {

            this.m_savedBoundsRectangle = this.Bounds;
        }

        protected override void OnLoad(EventArgs e) {
            // The window handle exists here, so the worker can marshal its calls to the UI thread.
            this.m_scriptLoaderThread.Start();
            // isCompletelyLoaded stays false if base.OnLoad throws; the exception is caught and
            // the worker thread keeps running.
            isCompletelyLoaded = false;
            try {
                base.OnLoad(e);
                isCompletelyLoaded = true;
            } catch {
                isCompletelyLoaded = false;
            }
        }

        /// <summary>
        /// The success message box is shown after the export call returns without throwing.
        /// </summary>
        private void exportPictureToolStripMenuItem_Click(object sender, EventArgs e) {
            Exporter.exportScriptFourStepComparison(this);
            MessageBox.Show(Resource.S_CsvExportSuccess, Resource.S_CSV_Export, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
        }


        private void ScriptGeneralComparisonDisplay_FormClosing(object sender, FormClosingEventArgs e)
        {
            // When the window is minimized or maximized, RestoreBounds supplies the normal-state
            // size and position, so the saved values are the ones the constructor can reuse.
            Properties.Settings.Default.CDBounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            Properties.Settings.Default.CDStartPosition = this.StartPosition;
            Properties.Settings.Default.CDLocation = this.WindowState == FormWindowState.Normal ? this.Location : this.RestoreBounds.Location;

            Properties.Settings.Default.Save();
        }
    }
}
