/*
 * Displays a column chart with one point per compared session: the session's game points per
 * second, scaled by a difficulty factor. A headline above the chart lists each session's start
 * time. The constructor builds the headline and window title, then starts a background thread in
 * sessionLoaderWork. That thread waits for every session's statistics, computes the values and
 * hands them to fillChart, which marshals onto the UI thread once the chart's handle exists.
 * sessionInfoToDictionary turns each session's info string into the settings used for the
 * difficulty factor. A print handler lays the chart panel onto a landscape page with a title, a
 * footer text and an optional logo.
 */
namespace NormeZo.Analyse
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Threading;
    using System.Windows.Forms;
    using System.Linq;
    using System.Drawing.Printing;
    using System.Windows.Forms.DataVisualization.Charting;
    using NormeZo.Properties;

    public class SessionComaparisonDisplay : Form
    {
        /// <summary>
        /// Background worker that computes the chart values; it is started at the end of
        /// construction, before the window handle exists.
        /// </summary>
        private Thread m_scriptLoaderThread;
        /// <summary>
        /// Kept so that the worker thread and the print handler can read the sessions, their info
        /// strings, the session type and the parent node after the constructor returns.
        /// </summary>
        private ComparisonDisplay.ScriptSessionComparisonParameters m_sessionComparisonParameters;
        /// <summary>
        /// Set to true only once base.OnLoad has returned without an exception.
        /// </summary>
        private bool _isCompletelyLoaded;
        /// <summary>
        /// Flips on each maximize, so maximizing alternates between the enlarged bounds and the
        /// saved bounds.
        /// </summary>
        private bool _windowMaximized;
        /// <summary>
        /// Bounds captured when the user starts a drag resize or move; they are restored on every
        /// second maximize.
        /// </summary>
        private Rectangle _savedBoundsRectangle;
        private IContainer components = null;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem druckenToolStripMenuItem;
        private ToolStripMenuItem druckenToolStripMenuItem1;
        private ToolStripMenuItem druckvorschauToolStripMenuItem;
        private ToolStripMenuItem seiteneinstellungenToolStripMenuItem;
        private TableLayoutPanel tableLayoutPanel1;
        private FlowLayoutPanel flowLayoutPanel1;
        private System.Windows.Forms.DataVisualization.Charting.Chart chart1;
        private PrintDocument printDocument1;
        private PrintPreviewDialog printPreviewDialog1;

        /// <summary>
        /// Matches fillChart's signature so that fillChart can re-invoke itself on the UI thread
        /// through Control.Invoke.
        /// </summary>
        private delegate void SafeCallDelegate(System.Windows.Forms.DataVisualization.Charting.Chart _chart, List<double> _datapoints, List<Color> _colors, double _maxY);

        public SessionComaparisonDisplay(NormeZo.Analyse.ComparisonDisplay.ScriptSessionComparisonParameters _scp)
        {
            this.InitializeComponent();
            this.druckenToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintMenu;
            this.druckenToolStripMenuItem1.Text = Resource.S_StatsDisplay_Print_Print;
            this.druckvorschauToolStripMenuItem.Text = Resource.S_Compare_Session7;
            this.seiteneinstellungenToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintSettings;
            //flowLayoutPanel1
            Label label = new Label(); //first headline
            label.Margin = new Padding(0);
            label.Font = new Font("Arial", 11, FontStyle.Bold);
            label.AutoSize = true;
            label.Text = (Resource.S_Compare_Session + " ");
            this.flowLayoutPanel1.Controls.Add(label);
            Font boldFontsess = new Font("Arial", 9.0f, FontStyle.Regular);
            // One label per session, numbered from 1 to match the axis labels that fillChart
            // assigns to the chart points. For example, with three sessions the labels read "(1)=…
            // |", "(2)=…  |", "(3)=…".
            for (int index = 0; index < _scp.m_sessions.Length; ++index)
            { //session comparison
                label = new LabelBold();
                label.Margin = new Padding(0, 2, 0, 0);
                label.Font = boldFontsess;
                label.AutoSize = true;

                label.Text += "(" + (index + 1) + ")=" + _scp.m_sessions[index].StartTime.ToString();
                // The separator is appended to every label except the last, so the row does not
                // end in "|".
                if (index != _scp.m_sessions.Length - 1)
                    label.Text += "  |";

                this.flowLayoutPanel1.Controls.Add(label);
            }
            this.chart1.ChartAreas[0].AxisX.Title = Resource.S_Compare_Session2;
            this.chart1.ChartAreas[0].AxisY.Title = Resource.S_Compare_Session8;
            this.chart1.ChartAreas[0].AxisX.TitleFont = this.chart1.ChartAreas[0].AxisY.TitleFont = new Font("Arial", 10, FontStyle.Bold);
            string str = "";
            // For any comparison type other than Gradient or Parameters, str stays empty and the
            // title shows an empty part.
            if (_scp.m_ComparisonType == ComparisonDisplay.ScriptSessionComparisonParameters.ComparisonType.Gradient)
                str = Resource.S_Compare_Session4;
            else if (_scp.m_ComparisonType == ComparisonDisplay.ScriptSessionComparisonParameters.ComparisonType.Parameters)
                str = Resource.S_Compare_Session5;
            // The format places the grandparent node's text first, then the comparison label, then
            // the session type.
            this.Text = string.Format("{1} - {0}, {2}", (object)str, (object)_scp.parentNode.Parent.Text, (object)_scp.m_sessionType);
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
            m_sessionComparisonParameters = _scp;
            // The constructor does not block while statistics load. fillChart waits for the
            // handle, so starting the thread before the form is shown is allowed.
            m_scriptLoaderThread = new Thread(sessionLoaderWork);
            // As a background thread, it does not keep the process alive if the form or the
            // application closes while statistics are still loading.
            m_scriptLoaderThread.IsBackground = true;
            m_scriptLoaderThread.Priority = ThreadPriority.BelowNormal;
            m_scriptLoaderThread.Start();
            //mach Druckvorschau-Event Dokument zuweisen
            this.printPreviewDialog1.Document = this.printDocument1;
            //Liegendes Format
            this.printDocument1.DefaultPageSettings.Landscape = true;
            //Diagramm wird zeichenbereich zugewiesen
            this.printDocument1.PrintPage += (PrintPageEventHandler)((s, e) =>
            {

                // Every element on the page is positioned relative to the printer's margin
                // rectangle and the font's line height.
                Rectangle marginBounds = e.MarginBounds;
                Font font = new Font("Arial", 11f);
                Brush brush = Brushes.Black, copyrightBrush = Brushes.Black;
                Pen p = new Pen(brush, 1);
                float lineHeight = font.GetHeight();
                bool printKontaktInfo = !(Program.License.IsServiceSubscriptionLicenseValid && Settings.Default.useCustomerData);
                // A logo can only appear when customer data replaces the default contact info.
                bool printLogo = !printKontaktInfo && Settings.Default.useLogo && Program.makeLogoAvaiable;
                //Titel
                e.Graphics.DrawString(Resource.S_Compare_Script5 + " - " + m_sessionComparisonParameters.m_sessionType + " - " + m_sessionComparisonParameters.parentNode.Parent.Text, font, brush, marginBounds.X, (float)marginBounds.Y);

                //Copyright if customer contact data is printed
                if (!printKontaktInfo)
                {
                    StringFormat copyStringFormat = new StringFormat();
                    copyStringFormat.Alignment = StringAlignment.Far;
                    // Far alignment at the right margin's x-coordinate makes the text end at the
                    // right edge.
                    e.Graphics.DrawString("© " + DateTime.Now.Year + " " + Resource.S_Printing_Copyright2, font, copyrightBrush,
                        marginBounds.X + marginBounds.Width, (float)marginBounds.Y, copyStringFormat);
                }
                //Linie
                e.Graphics.DrawLine(p, marginBounds.Left, marginBounds.Top + lineHeight + 2f, marginBounds.Right, marginBounds.Top + lineHeight + 2f);

                //Liegendes Diagramm
                Bitmap b = new Bitmap(990, 700);
                // The panel is resized to the bitmap before rendering, so the printed chart keeps
                // a fixed layout whatever the window size. The original size is restored right
                // after.
                int w = tableLayoutPanel1.Width, h = tableLayoutPanel1.Height;
                tableLayoutPanel1.Width = b.Width; tableLayoutPanel1.Height = b.Height;
                tableLayoutPanel1.DrawToBitmap(b, new Rectangle(0, 0, b.Width, b.Height));
                tableLayoutPanel1.Width = w; tableLayoutPanel1.Height = h;

                // The chart starts two line heights below the top and leaves room for the title,
                // the footer line and the footer text; a logo takes one extra line height.
                int diagHeight = marginBounds.Height - (int)(lineHeight * 4);
                if (printLogo)
                {
                    diagHeight = marginBounds.Height - (int)(lineHeight * 5);
                }
                e.Graphics.DrawImage(b, new Rectangle(marginBounds.X, marginBounds.Y + (int)(lineHeight * 2), marginBounds.Width, diagHeight));

                // The footer line sits above one text line, or above two with a logo, because the
                // logo footer text box is two lines tall.
                int heightFactor = 1;
                if (printLogo)
                {
                    heightFactor = 2;
                }
                //Linie
                e.Graphics.DrawLine(p, marginBounds.Left, marginBounds.Bottom - lineHeight * heightFactor - 2, marginBounds.Right, marginBounds.Bottom - lineHeight * heightFactor - 2);

                //Umsetzungsrechte
                string copyText = "";
                if (printKontaktInfo)
                {
                    copyText = "© " + DateTime.Now.Year + " " + Resource.S_Printing_Copyright2 + ", " +
                   Resource.S_Printing_Copyright_Address + ", " + Resource.S_Printing_Copyright_Tel +
                   ", " + Resource.S_Printing_Copyright_EMail;
                }
                else
                {
                    // Each customer value is fetched by key; an empty value drops its part,
                    // including the separator after it.
                    string mail = License.Automail.Kundenwert_suchen("Mail");
                    string tel = License.Automail.Kundenwert_suchen("Telefon");
                    string street = License.Automail.Kundenwert_suchen("Strasse");
                    string postalcode = License.Automail.Kundenwert_suchen("PLZ");
                    string city = License.Automail.Kundenwert_suchen("Stadt");
                    string organisation = License.Automail.Kundenwert_suchen("Organisation");
                    //Kontaktinformationen generieren. Werte ohne Inhalt werden ausgelassen
                    copyText += ComparisonDisplay.decideIfThere(organisation, organisation + ", ") + ComparisonDisplay.decideIfThere(street, street + ", ") +
                       ComparisonDisplay.decideIfThere(postalcode, postalcode + " ") + ComparisonDisplay.decideIfThere(city, city + ", ") + ComparisonDisplay.decideIfThere(tel, Resource.S_Printing_Copyright_TelText + " " + tel + ", ") +
                       ComparisonDisplay.decideIfThere(mail, Resource.S_Printing_Copyright_EMailText + " " + mail);

                    //Kontaktinformationen abschneiden, wenn am Ende = ","
                    if (copyText.EndsWith(", "))
                    {
                        copyText = copyText.Substring(0, copyText.Length - 2);
                    }

                }

                //Ausrichtung mit Logo
                if (printLogo)
                {
                    int logoW = 100; //width reserved by logo
                    // The text is wrapped into a box two lines high that stops logoW pixels short
                    // of the right margin, leaving the logo area free.
                    e.Graphics.DrawString(copyText, font, copyrightBrush, new RectangleF((float)marginBounds.Left, (float)(marginBounds.Bottom - (int)lineHeight * 2), (float)(marginBounds.Right - marginBounds.Left - logoW), (float)((int)lineHeight * 2)));
                    Rectangle logoRec = new Rectangle(marginBounds.Right - logoW, marginBounds.Bottom - (int)lineHeight * 2, logoW, (int)lineHeight * 2);
                    Image logoImg = DBManager.getLogo();
                    // The scale is the smaller of the two fits, so the logo keeps its aspect ratio
                    // inside the box. Example: with a 100x36 box and a 400x100 logo, the scale is
                    // min(0.36, 0.25) = 0.25, giving 100x25, shifted down by 18 − 12 = 6 pixels to
                    // centre it.
                    float scale = Math.Min(logoRec.Height / (float)logoImg.Height, logoRec.Width / (float)logoImg.Width);
                    int scaleH = (int)(logoImg.Width * scale);
                    int scaleV = (int)(logoImg.Height * scale);
                    logoRec.X += logoRec.Width / 2 - scaleH / 2;
                    logoRec.Y += logoRec.Height / 2 - scaleV / 2;
                    logoRec.Width = scaleH;
                    logoRec.Height = scaleV;
                    e.Graphics.DrawImage((Image)logoImg, logoRec);
                }//Ausrichtung ohne Logo
                else
                {
                    e.Graphics.DrawString(copyText, font, copyrightBrush, marginBounds.Left, marginBounds.Bottom - lineHeight * heightFactor);
                }
            });
            //Diagramm endet
        }

        /// <summary>
        /// Runs on the worker thread. Each session's statistics are built one after another, polled
        /// every 50 ms until ready, and only then are the values computed.
        /// </summary>
        protected void sessionLoaderWork()
        {
            SessionStatistics[] sessionStatisticsArray = new SessionStatistics[m_sessionComparisonParameters.m_sessions.Length];
            for (int index = 0; index < m_sessionComparisonParameters.m_sessions.Length; ++index)
            {
                sessionStatisticsArray[index] = new SessionStatistics(m_sessionComparisonParameters.m_sessions[index]);
                while (!sessionStatisticsArray[index].IsReady)
                    Thread.Sleep(50);
            }
            double _maxY = 0.0;
            List<double> _datapoints = new List<Double>();
            List<Color> _colors = new List<Color>();

            //Daten holen und in Diagramm verpacken
            for (int i = 0; i < sessionStatisticsArray.Length; i++)
            {
                SessionStatistics ss = sessionStatisticsArray[i];
                double gamePoints = 0.0;
                // A session with zero duration gets 0 instead of a division by zero. Otherwise,
                // for example, 120 game points over 60 s gives 2.0.
                if (ss.Data.Duration.TotalSeconds > 0.0)
                    gamePoints = ss.GamePoints / ss.Data.Duration.TotalSeconds;
                // m_sessionsInfo is indexed in parallel with m_sessions, so both arrays must have
                // the same order and at least the same length.
                Dictionary<string, object> dictionary = sessionInfoToDictionary(m_sessionComparisonParameters.m_sessionsInfo[i]);
                if (dictionary != null && dictionary.ContainsKey("GameTyp"))
                {
                    string name1 = dictionary["GameTyp"] as string;
                    // The game whose ShortName equals the GameTyp tag supplies the factor.
                    // Example: 2.0 with factor 1.5 becomes 3.0. Without a match, or with no info
                    // string, the rate stays unscaled.
                    foreach (BBGame bbGame in Program.MainWnd.TrainingsModule.createAndgetGameList())
                    {
                        if (bbGame.ShortName == name1)
                        {
                            gamePoints *= bbGame.calcDifficultyFactor(dictionary);
                            break;
                        }
                    }
                }
                // The largest value becomes the y-axis maximum in fillChart.
                _maxY = Math.Max(_maxY, gamePoints);
                _datapoints.Add(gamePoints);
                _colors.Add(Color.Blue);
            }
            // Called from the worker thread; fillChart handles the switch to the UI thread.
            fillChart(this.chart1, _datapoints, _colors, _maxY);
        }

        private void fillChart(System.Windows.Forms.DataVisualization.Charting.Chart _chart, List<double> _datapoints, List<Color> _colors, double _maxY)
        {
            // Multiplies every ARGB channel, alpha included, by t. For example, Color.Blue (255,
            // 0, 0, 255) at 0.8 becomes (204, 0, 0, 204).
            Func<Color, float, Color> makteColorTranspa = (m, t) => { return Color.FromArgb((int)(m.A * t), (int)(m.R * t), (int)(m.G * t), (int)(m.B * t)); };
            // The worker's call enters this branch. After the handle exists, Invoke re-enters
            // fillChart on the UI thread, where both conditions are false and the else branch
            // draws.
            if (_chart.InvokeRequired || !_chart.IsHandleCreated)
            {
                // Waits until the window exists. Nothing is drawn once it has been closed.
                while (!_chart.IsHandleCreated && !_chart.IsDisposed)
                    Thread.Sleep(50);
                // If the form was closed before its handle was ever created, the worker simply
                // ends.
                if (_chart.IsDisposed)
                    return;
                SafeCallDelegate method = new SafeCallDelegate(fillChart);
                try
                {
                    // ObjectDisposedException means the form closed during the call and is
                    // ignored. InvalidOperationException is rethrown only if the chart is still
                    // alive with a handle, so only a closed chart's failure is ignored.
                    _chart.Invoke((Delegate)method, (object)_chart, (object)_datapoints, (object)_colors, (object)_maxY);
                }
                catch (ObjectDisposedException)
                {
                }
                catch (InvalidOperationException)
                {
                    if (_chart.IsHandleCreated && !_chart.IsDisposed)
                        throw;
                }
            }
            else
            {
                _chart.ChartAreas[0].AxisY.Maximum = _maxY;
                _chart.ChartAreas[0].AxisX.LineWidth = 0;
                _chart.ChartAreas[0].AxisX.MajorGrid.Enabled = false;
                _chart.ChartAreas[0].AxisX.MinorGrid.Enabled = false;
                _chart.ChartAreas[0].AxisX.MajorTickMark.Enabled = false;
                _chart.ChartAreas[0].AxisX.MinorTickMark.Enabled = false;
                // This removes the designer's empty Series1 along with any earlier series, so
                // repeated calls do not stack series.
                _chart.Series.Clear();

                Series series = new Series();
                foreach (double _datapoint in _datapoints)
                    series.Points.AddY((object)_datapoint);
                int index = 0;
                foreach (DataPoint point in series.Points)
                {
                    point.Color = makteColorTranspa(_colors[index], 0.8f);
                    // Points are labelled 1, 2, 3, …, which matches the "(n)=" numbering in the
                    // headline.
                    point.AxisLabel = index + 1 + "";
                    ++index;
                }
                _chart.Series.Add(series);
            }
        }

        //all buttons functioning here
        private void druckenToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            //Druckereinstellungen ändern
            PrintDialog printDialog = new PrintDialog();
            printDialog.PrinterSettings = this.printDocument1.PrinterSettings;
            printDialog.Document = this.printDocument1;
            printDialog.UseEXDialog = true;
            // On cancel, the document's printer settings are left untouched.
            if (printDialog.ShowDialog() != DialogResult.OK)
                return;
            this.printDocument1.PrinterSettings = printDialog.PrinterSettings;
            try
            {
                // Exceptions thrown while printing are caught here and not passed on.
                this.printDocument1.Print();
            }
            catch (Exception)
            {
            }
        }

        private void druckvorschauToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Preview uses the same document and PrintPage handler as real printing, so it matches
            // the printed page.
            this.printPreviewDialog1.ShowDialog();
        }

        private void seiteneinstellungenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            //Seiteneinstellungen öffnen
            PageSetupDialog pageSetupDialog = new PageSetupDialog();
            PageSettings pageSettings = this.printDocument1.DefaultPageSettings;
            pageSetupDialog.PageSettings = pageSettings;

            if (pageSetupDialog.ShowDialog() != DialogResult.OK)
                return;
            // The dialog's settings are written back to the document only when OK is chosen.
            this.printDocument1.DefaultPageSettings = pageSetupDialog.PageSettings;
        }

        protected override void OnLoad(EventArgs e)
        {
            // Exceptions from the Load handlers are caught here, leaving IsCompletelyLoaded false
            // instead of passing them on.
            this._isCompletelyLoaded = false;
            try
            {
                base.OnLoad(e);
                this._isCompletelyLoaded = true;
            }
            catch
            {
                this._isCompletelyLoaded = false;
            }
        }

        public bool IsCompletelyLoaded
        {
            get
            {
                return this._isCompletelyLoaded;
            }
        }

        private void SessionComaparisonDisplay_Resize(object sender, EventArgs e)
        {
            // Setting WindowState back to Normal below raises Resize again. This check makes that
            // second call return at once.
            if (this.WindowState != FormWindowState.Maximized)
                return;
            if (!_windowMaximized)
            {
                // On the first maximize, the window takes the maximized client size at the screen
                // origin, minus 42 pixels in height, while staying in the Normal state.
                this.Bounds = new Rectangle(0, 0, this.ClientRectangle.Size.Width, this.ClientRectangle.Size.Height - 42);
                _windowMaximized = !_windowMaximized;
                this.WindowState = FormWindowState.Normal;
            }
            else
            {
                // On the next maximize, the bounds saved at the last ResizeBegin are restored.
                this.Bounds = this._savedBoundsRectangle;
                _windowMaximized = !_windowMaximized;
                this.WindowState = FormWindowState.Normal;
            }
        }

        private void SessionComaparisonDisplay_ResizeBegin(object sender, EventArgs e)
        {
            this._savedBoundsRectangle = this.Bounds;
        }

        /// <summary>
        /// Parses an info string in which a first tag gives the game type and later open/close tag
        /// pairs give named values. Text outside the brackets collects in str2 and tag text in
        /// str1, and num1 counts the '&gt;' characters. Example:
        /// "&lt;X&gt;&lt;Level&gt;3&lt;/Level&gt;" gives GameTyp "X", then Level = int 3. Null or
        /// empty input, or input without any '&gt;', returns null.
        /// </summary>
        public static Dictionary<string, object> sessionInfoToDictionary(string input)
        {
            if (input == null || input == "")
                return (Dictionary<string, object>)null;
            Dictionary<string, object> dictionary = (Dictionary<string, object>)null;
            char[] array = Enumerable.ToArray<char>((IEnumerable<char>)input);
            int num1 = -1;
            bool flag = true;
            string str1 = "";
            string str2 = "";
            foreach (char ch in array)
            {
                if (flag)
                {
                    if (ch == '<')
                    {
                        str1 = "";
                        flag = false;
                    }
                    else
                        str2 += ch.ToString();
                }
                else if (!flag)
                {
                    if (ch == '>')
                    {
                        ++num1;
                        // The first tag's text is stored under the key "GameTyp".
                        if (num1 == 0)
                        {
                            dictionary = new Dictionary<string, object>();
                            dictionary.Add("GameTyp", (object)str1);
                        }
                        else if (num1 == 2)
                        {
                            object obj = (object)str2;
                            // Values convert as follows: "true"/"false" become bool, then an int
                            // is tried before a double, and anything else stays a string.
                            // double.TryParse uses the current culture.
                            if (str2 == "true")
                                obj = (object)true;
                            else if (str2 == "false")
                                obj = (object)false;
                            else
                            {
                                int result;
                                if (int.TryParse(str2, out result))
                                {
                                    obj = (object)result;
                                }
                                else
                                {
                                    double result2;
                                    if (double.TryParse(str2, out result2))
                                    {
                                        obj = (object)result2;
                                    }
                                }
                            }
                            // Substring(1) drops the first character of the closing tag, such as
                            // '/'. Dictionary.Add throws if the same key appears twice.
                            dictionary.Add(str1.Substring(1), obj);
                            // Resetting to 0 makes the next '>' count as an opening tag (1) and
                            // the one after it as a closing tag (2).
                            num1 = 0;
                        }
                        // str2 is cleared at every '>', so only text between an opening and a
                        // closing tag becomes a value.
                        str2 = "";
                        flag = true;
                    }
                    else
                        str1 += ch.ToString();
                }
            }
            return dictionary;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
                this.components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout: the headline flow panel auto-sizes in row 0, and the chart fills the
        /// 100% row 1. The menu texts set here are replaced from resources in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            ChartArea chartArea = new ChartArea();
            Series series = new Series();
            ComponentResourceManager CompareSessionResources = new ComponentResourceManager(typeof(SessionComaparisonDisplay));
            this.menuStrip1 = new MenuStrip();
            this.druckenToolStripMenuItem = new ToolStripMenuItem();
            this.druckenToolStripMenuItem1 = new ToolStripMenuItem();
            this.druckvorschauToolStripMenuItem = new ToolStripMenuItem();
            this.seiteneinstellungenToolStripMenuItem = new ToolStripMenuItem();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.chart1 = new System.Windows.Forms.DataVisualization.Charting.Chart();
            this.flowLayoutPanel1 = new FlowLayoutPanel();
            this.printDocument1 = new PrintDocument();
            this.printPreviewDialog1 = new PrintPreviewDialog();
            this.menuStrip1.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            ((ISupportInitialize)this.chart1).BeginInit();
            this.SuspendLayout();
            this.menuStrip1.Items.AddRange(new ToolStripItem[1]
            {
                (ToolStripItem) this.druckenToolStripMenuItem
            });
            this.menuStrip1.Location = new Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new Size(800, 24);
            this.menuStrip1.TabIndex = 0;
            this.menuStrip1.Text = "menuStrip1";
            this.druckenToolStripMenuItem.DropDownItems.AddRange(new ToolStripItem[3]
            {
                (ToolStripItem) this.druckenToolStripMenuItem1,
                (ToolStripItem) this.druckvorschauToolStripMenuItem,
                (ToolStripItem) this.seiteneinstellungenToolStripMenuItem
            });
            this.druckenToolStripMenuItem.Name = "druckenToolStripMenuItem";
            this.druckenToolStripMenuItem.Size = new Size(63, 20);
            this.druckenToolStripMenuItem.Text = "Drucken";
            this.druckenToolStripMenuItem1.Name = "druckenToolStripMenuItem1";
            this.druckenToolStripMenuItem1.Size = new Size(180, 22);
            this.druckenToolStripMenuItem1.Text = "Drucken...";
            this.druckenToolStripMenuItem1.Click += new EventHandler(this.druckenToolStripMenuItem1_Click);
            this.druckvorschauToolStripMenuItem.Name = "druckvorschauToolStripMenuItem";
            this.druckvorschauToolStripMenuItem.Size = new Size(180, 22);
            this.druckvorschauToolStripMenuItem.Text = "Druckvorschau";
            this.druckvorschauToolStripMenuItem.Click += new EventHandler(this.druckvorschauToolStripMenuItem_Click);
            this.seiteneinstellungenToolStripMenuItem.Name = "seiteneinstellungenToolStripMenuItem";
            this.seiteneinstellungenToolStripMenuItem.Size = new Size(180, 22);
            this.seiteneinstellungenToolStripMenuItem.Text = "Seiteneinstellungen";
            this.seiteneinstellungenToolStripMenuItem.Click += new EventHandler(this.seiteneinstellungenToolStripMenuItem_Click);
            this.tableLayoutPanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel1.BackColor = SystemColors.ControlLightLight;
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.Controls.Add((Control)this.chart1, 0, 1);
            this.tableLayoutPanel1.Controls.Add((Control)this.flowLayoutPanel1, 0, 0);
            this.tableLayoutPanel1.Location = new Point(13, 28);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100f));
            this.tableLayoutPanel1.Size = new Size(775, 214);
            this.tableLayoutPanel1.TabIndex = 1;
            chartArea.BackImageWrapMode = System.Windows.Forms.DataVisualization.Charting.ChartImageWrapMode.Scaled;
            chartArea.Name = "ChartArea1";
            this.chart1.ChartAreas.Add(chartArea);
            this.chart1.Location = new Point(0, 6);
            this.chart1.Margin = new Padding(0, 0, 0, 0);
            this.chart1.Name = "chart1";
            this.chart1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.chart1.BackColor = Color.Transparent;
            series.ChartArea = "ChartArea1";
            series.Name = "Series1";
            this.chart1.Series.Add(series);
            this.chart1.Size = new Size(775, 208);
            this.chart1.TabIndex = 2;
            this.chart1.Text = "chart1";
            this.flowLayoutPanel1.AutoSize = true;
            this.flowLayoutPanel1.Location = new Point(3, 3);
            this.flowLayoutPanel1.Name = "flowLayoutPanel1";
            this.flowLayoutPanel1.Size = new Size(0, 0);
            this.flowLayoutPanel1.TabIndex = 0;
            this.printPreviewDialog1.AutoScrollMargin = new Size(0, 0);
            this.printPreviewDialog1.AutoScrollMinSize = new Size(0, 0);
            this.printPreviewDialog1.ClientSize = new Size(400, 300);
            this.printPreviewDialog1.Enabled = true;
            this.printPreviewDialog1.Icon = (Icon)CompareSessionResources.GetObject("printPreviewDialog1.Icon");
            this.printPreviewDialog1.Name = "printPreviewDialog1";
            this.printPreviewDialog1.Visible = false;
            this.AutoScaleDimensions = new SizeF(6f, 13f);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(800, 254);
            this.Controls.Add((Control)this.tableLayoutPanel1);
            this.Controls.Add((Control)this.menuStrip1);
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "SessionComaparisonDisplay";
            this.ShowIcon = false;
            this.Text = "SessionComaparisonDisplay";
            this.ResizeBegin += new EventHandler(this.SessionComaparisonDisplay_ResizeBegin);
            this.Resize += new EventHandler(this.SessionComaparisonDisplay_Resize);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            ((ISupportInitialize)this.chart1).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
