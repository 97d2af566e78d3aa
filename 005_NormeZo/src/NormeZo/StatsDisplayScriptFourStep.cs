/*
 * Shows one reading script in a window: a chart per session, each with a notes strip, in a grid on
 * the left, and one combined analysis screen on the right. The constructor fills the menus and
 * window position, and OnLoad builds the screens. OnLoad registers each session chart and then the
 * analysis screen with the print engine, in that order. PrintPage depends on that order and on the
 * _ixPage counter to lay out two pages: the session charts first, then the analysis. Window bounds
 * and the splitter distance are written back to the application settings when the form closes.
 */
namespace NormeZo {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Text;
    using System.Windows.Forms;
    using PdfFileWriter;
    using NormeZo.Printing;

    /// <summary>
    /// Contains display objects and methods of a four step script
    /// at the Stats-Module.
    /// </summary>
    public class StatsDisplayScriptFourStep : Form {

        /// <summary>
        /// Script start time as DateTime.ToBinary, so it is a plain long that keeps the date's
        /// Kind.
        /// </summary>
        public long StartTime { get; protected set; }
        /// <summary>
        /// Bit mask of display modes, with bit i standing for the i-th StatsDisplayMode value; the
        /// closing handler reads it bit by bit.
        /// </summary>
        public uint IsModeDisplayed { get; protected set; }
        public PrintEngine PrintEngine { get; protected set; }
        public ReadingScript Script { get; protected set; }

        /// <summary>
        /// Set to true only at the end of a load that threw nothing; any exception while loading
        /// leaves it false.
        /// </summary>
        private bool _isCompletelyLoaded = false;
        public bool IsCompletelyLoaded { get { return this._isCompletelyLoaded; } }

        /// <summary>
        /// Toggles on each intercepted maximize, so the Resize handler can switch between the
        /// enlarged bounds and the saved ones.
        /// </summary>
        private bool _windowMaximized = false;
        /// <summary>
        /// Bounds restored on the second maximize; refreshed whenever the user starts resizing, and
        /// empty until then.
        /// </summary>
        private Rectangle _savedBoundsRectangle;

        /// <summary>
        /// Index of the page PrintPage draws next: 0 for the session charts, 1 for the analysis. It
        /// keeps its value between calls and is set back to 0 after page 1.
        /// </summary>
        private int _ixPage;

        private IContainer components;
        private SplitContainer splitContainer1;
        private TableLayoutPanel _tableLayoutRight;
        public TableLayoutPanel _tableLayoutLeft;
        private ToolTip StatsDisplayToolTips;
        private MenuStrip _menuStrip;
        private ToolStripMenuItem _tsmiZoom;
        private ToolStripMenuItem druckenToolStripMenuItem;
        private ToolStripMenuItem druckenToolStripMenuItem1;
        private ToolStripMenuItem vorschauToolStripMenuItem;
        private ToolStripMenuItem seiteneinstellungenToolStripMenuItem;
        private ToolStripMenuItem pdfErstellenToolStripMenuItem;
        private ToolStripMenuItem einstellungenToolStripMenuItem;

        #region constructor/destructors

        /// <summary>
        /// Initializes a new instance of this class.
        /// </summary>
        /// <param name="script">Script to display.</param>
        public StatsDisplayScriptFourStep(ReadingScript script)
            : this(script, Properties.Settings.Default.SM_SD4Bounds) {

        }

        /// <summary>
        /// Kind of chart that OnLoad creates for each session; changed through the screen menu
        /// before the screens are rebuilt.
        /// </summary>
        private StatsDisplayMode ScreenDisplayMode = StatsDisplayMode.LineGraph;

        /// <summary>
        /// Builds the form for the given script at the given bounds; the one-argument constructor
        /// passes the bounds last saved in the settings.
        /// </summary>
        public StatsDisplayScriptFourStep(ReadingScript script, Rectangle displayBounds) {

            // Designer setup has to run first, because every menu item used below is created
            // there.
            this.InitializeComponent();

            // Title reads client name, script name, then start time, because the format puts
            // argument 2 first.
            this.Text = string.Format("{2} - {0} - {1}", script.Name, script.StartTime.ToString(), script.ClientName);

            this._tsmiZoom.Text = Resource.S_StatsDisplay_Zoom;
            this._tsmiZoom.Font = Program.StandardFont;
            this.druckenToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintMenu;
            this.druckenToolStripMenuItem.Font = Program.StandardFont;
            this.druckenToolStripMenuItem1.Text = Resource.S_StatsModule_ContextMenu_PrintDialog;
            this.druckenToolStripMenuItem1.Font = Program.StandardFont;
            this.vorschauToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintPreview;
            this.vorschauToolStripMenuItem.Font = Program.StandardFont;
            this.seiteneinstellungenToolStripMenuItem.Text = Resource.S_StatsModule_ContextMenu_PrintSettings;
            this.seiteneinstellungenToolStripMenuItem.Font = Program.StandardFont;
            this.pdfErstellenToolStripMenuItem.Text = Resource.S_StatsModule_CreatePdf;
            // PDF export can be used only with a full license; the next item also needs a valid
            // service subscription license.
            this.pdfErstellenToolStripMenuItem.Enabled = Program.License.IsFullLicense;
            this.pdfErstellenToolStripMenuItem.Font = Program.StandardFont;
            // The screen-selection menu starts hidden even though its entries are filled in below.
            this.einstellungenToolStripMenuItem.Visible = false;
            this.einstellungenToolStripMenuItem.Text = Resource.S_StatsModule_Graphic;
            this.einstellungenToolStripMenuItem.Enabled = Program.License.IsServiceSubscriptionLicenseValid;
            this.einstellungenToolStripMenuItem.Font = Program.StandardFont;

            // Fills the screen menu with one entry per display mode; screenItemClick reads the
            // mode back from each entry's Tag.
            StatsDisplay.addScreenItems(einstellungenToolStripMenuItem, screenItemClick);

            // Bounds are set before StartPosition becomes Manual and Location is set, so the form
            // opens at the saved place instead of one chosen by the system.
            this.Bounds = displayBounds;
            this.StartPosition = FormStartPosition.Manual;
            this.Location = new Point(displayBounds.X, displayBounds.Y);

            this.Script = script;
            this.StartTime = this.Script.StartTime.ToBinary();

            // The print engine gets its print objects later, in OnLoad, once the screens exist.
            this.PrintEngine = new PrintEngineFourScript(this.Script);

            this.splitContainer1.Panel2Collapsed = false;
            this.splitContainer1.Panel1Collapsed = false;

            this.DoubleBuffered = true;
            this.ResizeRedraw = true;

            // Zoom entries are wired through the parent's DropDownItemClicked event instead of one
            // Click handler per entry, so a single handler reads the level from the clicked item's
            // Tag.
            this._tsmiZoom.DropDownItemClicked += this._tsmiZoom_DropDownItemClicked;

            foreach (ZoomLevels level in Enum.GetValues(typeof(ZoomLevels))) {
                var item = new ToolStripMenuItem(level.ToString());
                // Name is the enum name, so OnLoad can find the Auto entry by
                // ZoomLevels.Auto.ToString().
                item.Name = level.ToString();
                // Looks up a localized caption under the key "S_StatsDisplay_Zoom_" plus the level
                // name; when the resource returns null, the enum name is shown instead.
                item.Text = Program.Resource.GetString("S_StatsDisplay_Zoom_" + level.ToString(), Program.Culture) ?? level.ToString();
                item.Tag = level;

                this._tsmiZoom.DropDownItems.Add(item);
            }

            this.Font = Program.StandardFont;
            // Only the direct children of the form get the standard font here; their nested
            // controls keep whatever font they inherit or already have.
            foreach (Control item in this.Controls) {
                item.Font = Program.StandardFont;
            }

        }

        /// <summary>
        /// Makes the clicked screen entry the only checked one, then rebuilds every screen in that
        /// entry's display mode.
        /// </summary>
        private void screenItemClick(object sender, EventArgs e) {
            // uncheck all other screens.
            var tsmiItem = (ToolStripMenuItem)sender;

            foreach (ToolStripMenuItem item in einstellungenToolStripMenuItem.DropDownItems) {
                item.Checked = false;
            }

            tsmiItem.Checked = true;

            // The Tag holds the StatsDisplayMode put there by StatsDisplay.addScreenItems.
            this.repaintStatsDisplaysWithScreen((StatsDisplayMode)tsmiItem.Tag);
        } 

        private void repaintStatsDisplaysWithScreen(StatsDisplayMode mode) {
            // The mode has to be stored before the rebuild, because OnLoad reads it when creating
            // each session chart.
            this.ScreenDisplayMode = mode;

            // Passing null makes OnLoad skip base.OnLoad, so the screens are rebuilt without
            // raising the form's Load event again.
            this.OnLoad(null);
        }

        /// <summary>
        /// Applies the chosen zoom to every session chart on the left. Auto picks one common level
        /// so that all charts use the same scale.
        /// </summary>
        private void _tsmiZoom_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e) {
            var dropdownItem = (ToolStripMenuItem)e.ClickedItem;

            if ((ZoomLevels)dropdownItem.Tag == ZoomLevels.Auto) {
                // Each left cell is a group box whose first child is the chart, because
                // addToTableLayoutLeft adds the chart before the notes strip.
                var screens = new StatScreen[this._tableLayoutLeft.Controls.Count];
                // Starts far above any real level, so the first screen's value always replaces it.
                var minZoom = 100000000f;

                // iterate through all controls and get the smallest auto zoom level
                for (int i = 0; i < this._tableLayoutLeft.Controls.Count; i++) {
                    screens[i] = (StatScreen)this._tableLayoutLeft.Controls[i].Controls[0];
                    // An AutoZoomLevel of 0 means it has not been calculated yet, so it is
                    // calculated before it is compared.
                    if (screens[i].AutoZoomLevel == 0)
                        screens[i].CalcAutoZoom();

                    if (screens[i].AutoZoomLevel < minZoom)
                        minZoom = screens[i].AutoZoomLevel;
                }

                // make minimum 100%
                minZoom = Math.Max(1.0f, minZoom);

                // set all to the smalles autozoom level
                for (int i = 0; i < this._tableLayoutLeft.Controls.Count; i++) {
                    screens[i].SetZoomLevel(minZoom);
                }

            } // end if( level == Auto )
            else {
                // Fixed levels are passed on as the enum value, not as a factor.
                foreach (var control in this._tableLayoutLeft.Controls) {
                    ((StatScreen)((GroupBox)control).Controls[0]).SetZoomLevel((ZoomLevels)dropdownItem.Tag);
                }
            }
        }
        #endregion // constructor/destructors


        /// <summary>
        /// Public way to build the screens, for example before printing without showing the form;
        /// it raises the Load event through OnLoad.
        /// </summary>
        public void Load() {
            this.OnLoad(new EventArgs());
        }

        /// <summary>
        /// Method is triggered on form load. Creates appropriate child-objects.
        /// </summary>
        protected override void OnLoad(EventArgs e) {

            // Cleared first, so callers see false until the rebuild below has finished without an
            // exception.
            this._isCompletelyLoaded = false;

            try {
                Trace.WriteLine(string.Format("{0}: StatsDisplayScriptFourStep.OnLoad", DateTime.Now));

                // A null argument comes from repaintStatsDisplaysWithScreen; in that case only the
                // screens are rebuilt and Load is not raised.
                if (e != null) base.OnLoad(e);

                // Old print objects are removed first, so a rebuild does not print charts twice.
                this.PrintEngine.clearPrintObjects();
                // This call mainly clears the grid. The argument has to lie between 0 and 16, or
                // the call throws, so scripts with more than 14 sessions end up in the catch
                // below. Each later add recalculates the grid from the real number of boxes.
                this.changeLayoutLeft(this.Script.Sessions.Count + 2);
                this.changeLayoutRight(1);

                // One-based session number, shown in each box title and matched by the captions
                // PrintPage draws.
                var i =1;
                StatScreen singleScreen, notesScreen;
                foreach (ReadingSession item in this.Script.Sessions) {

                    singleScreen = StatsDisplay.createScreen(this.ScreenDisplayMode, item);
                    // Notes screens are shown next to the charts but are not added to the print
                    // engine.
                    notesScreen = new StatScreen_Notes(item);

                    this.PrintEngine.AddPrintObject(singleScreen);

                    // Any zoom change made on a chart itself updates the check marks in the zoom
                    // menu.
                    singleScreen.ZoomChanged += new EventHandler(screen_ZoomChanged);

                    this.addToTableLayoutLeft(singleScreen, string.Format("({0}) {1}", i, item.Type), notesScreen );

                    i++;
                }

                // add analysis
                singleScreen = new StatScreen_FourStepAnalysis(this.Script);

                this.PrintEngine.AddPrintObject(singleScreen);

                this.addToTableLayoutRight(singleScreen, Resource.S_StatsDisplayScriptFourStep_RightLayout);

                // Simulates choosing the Auto zoom entry, so every chart starts at the common auto
                // level.
                this._tsmiZoom.DropDownItems.Find(ZoomLevels.Auto.ToString(), false)[0].PerformClick();

                this._isCompletelyLoaded = true;

            } catch {
                // Any failure above is swallowed here; the form stays open in whatever partly
                // built state it reached, and IsCompletelyLoaded stays false.
                this._isCompletelyLoaded = false;
            }

        } // end protected override void OnLoad( EventArgs e )

        /// <summary>
        /// Checks only the zoom entry named "tsmiCustomZoom" and unchecks all others. If no entry
        /// has that name, none stays checked.
        /// </summary>
        private void screen_ZoomChanged(object sender, EventArgs e) {

            foreach (ToolStripMenuItem item in this._tsmiZoom.DropDownItems) {
                if (item.Name == "tsmiCustomZoom") {
                    item.Checked = true;
                } else {
                    item.Checked = false;
                }

            }

        }

        /// <summary>
        /// Collapses whichever side of the split has no boxes. When both sides are empty it closes
        /// the form.
        /// </summary>
        private void setPanelsCollapsedStatus() {

            if (this._tableLayoutLeft.Controls.Count == 0 && this._tableLayoutRight.Controls.Count == 0) {

                this.splitContainer1.Panel1Collapsed = true;
                this.splitContainer1.Panel2Collapsed = true;

                // Reached when the last box has been removed from both grids.
                this.Close();

            } else if (this._tableLayoutLeft.Controls.Count == 0 && this._tableLayoutRight.Controls.Count != 0) {

                this.splitContainer1.Panel1Collapsed = true;
                this.splitContainer1.Panel2Collapsed = false;

            } else if (this._tableLayoutLeft.Controls.Count != 0 && this._tableLayoutRight.Controls.Count == 0) {

                this.splitContainer1.Panel1Collapsed = false;
                this.splitContainer1.Panel2Collapsed = true;

            } else if (this._tableLayoutLeft.Controls.Count != 0 && this._tableLayoutRight.Controls.Count != 0) {

                this.splitContainer1.Panel1Collapsed = false;
                this.splitContainer1.Panel2Collapsed = false;

                // Largest preferred width of the right-hand screens minus 15, but at least 500.
                var widthMax = 500;
                int width;
                foreach (Control c in this._tableLayoutRight.Controls) {
                    width = c.Controls[0].PreferredSize.Width - 15;
                    if (width > widthMax)
                        widthMax = width;
                }

                // A saved splitter distance of 0 counts as none saved; the default is then 60
                // percent of the container width, for example 600 for a width of 1000.
                this.splitContainer1.SplitterDistance = Properties.Settings.Default.SM_SD4SplitterDistance != 0 ? Properties.Settings.Default.SM_SD4SplitterDistance : (int)(this.splitContainer1.Width * 0.6);

            }
        }

        /// <summary>
        /// Clears the left grid and sets rows and columns for the given number of screens. Counts
        /// without an exact grid get the next larger one: 5 uses 2 by 3 and leaves one cell empty,
        /// 11 uses 3 by 4. Counts above 16, and negative counts, throw ArgumentOutOfRangeException.
        /// </summary>
        private void changeLayoutLeft(int nbScreens) {

            // Clearing removes the boxes without disposing them, so callers that want to keep them
            // must copy them out before calling this.
            this._tableLayoutLeft.Controls.Clear();
            this._tableLayoutLeft.ColumnStyles.Clear();
            this._tableLayoutLeft.RowStyles.Clear();

            switch (nbScreens) {
                case 0:
                    this._tableLayoutLeft.ColumnCount = 0;
                    this._tableLayoutLeft.RowCount = 0;
                    break;

                case 1:
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                    this._tableLayoutLeft.ColumnCount = 1;

                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                    this._tableLayoutLeft.RowCount = 1;
                    break;

                case 2:
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                    this._tableLayoutLeft.ColumnCount = 1;

                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowCount = 2;
                    break;

                case 3:
                    // should look like this
                    // 1   2   3

                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                    this._tableLayoutLeft.RowCount = 1;

                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333F));
                    this._tableLayoutLeft.ColumnCount = 3;
                    break;

                case 4:
                    // should look like this
                    // 1  2
                    // 3  4
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.ColumnCount = 2;

                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowCount = 2;
                    break;

                case 5:
                case 6:
                    // should look like this
                    // 1  2  3
                    // 4  5  6
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowCount = 2;

                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.33333F));
                    this._tableLayoutLeft.ColumnCount = 3;
                    break;

                case 7:
                case 8:
                    // should look like this
                    // 1  2  3  4
                    // 5  6  7  8
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowCount = 2;

                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnCount = 4;
                    break;

                case 9:
                    // should look like this
                    // 1  2  3
                    // 4	 5	 6
                    //	7  8  9
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.RowCount = 3;

                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.ColumnCount = 3;
                    break;

                case 10:
                    // 1  2  3  4  5
                    // 6  7  8  9  10
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutLeft.RowCount = 2;

                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 20F));
                    this._tableLayoutLeft.ColumnCount = 5;
                    break;

                case 11:
                case 12:
                    // 1  2  3  4
                    // 5  6  7  8
                    //  9 10 11 12
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100F / 3F));
                    this._tableLayoutLeft.RowCount = 3;

                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnCount = 4;
                    break;

                case 13:
                case 14:
                case 15:
                case 16:
                    // 1  2  3  4
                    // 5  6  7  8
                    // 9 10 11 12
                    //13 14 15 16
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.RowCount = 4;
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25F));
                    this._tableLayoutLeft.ColumnCount = 4;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("nbScreens", "There is no layout defined for this number of screens.");

            } // end switch( nbScreens )

            // With FixedSize, adding more controls than there are cells throws instead of adding
            // rows or columns. That is why each add rebuilds the grid for the new count before
            // adding the boxes back.
            this._tableLayoutLeft.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;

        }

        /// <summary>
        /// Right-hand version of the grid setup; it supports only 0, 1 or 2 screens, stacked in one
        /// column, and throws for any other count.
        /// </summary>
        private void changeLayoutRight(int nbScreens) {

            this._tableLayoutRight.Controls.Clear();
            this._tableLayoutRight.ColumnStyles.Clear();
            this._tableLayoutRight.RowStyles.Clear();


            switch (nbScreens) {
                case 0:
                    this._tableLayoutRight.ColumnCount = 0;
                    this._tableLayoutRight.RowCount = 0;
                    break;

                case 1:
                    this._tableLayoutRight.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                    this._tableLayoutRight.ColumnCount = 1;

                    this._tableLayoutRight.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
                    this._tableLayoutRight.RowCount = 1;
                    break;

                case 2:
                    this._tableLayoutRight.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
                    this._tableLayoutRight.ColumnCount = 1;

                    this._tableLayoutRight.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutRight.RowStyles.Add(new RowStyle(SizeType.Percent, 50F));
                    this._tableLayoutRight.RowCount = 2;
                    break;

                default:
                    throw new ArgumentOutOfRangeException("nbScreens", "There is no layout defined for this number of screens.");

            } // end switch( nbScreens )

            this._tableLayoutRight.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;

        }

        #region layout properties
        /// <summary>
        /// Orders screens by ascending Position, in the form of a Comparison delegate for
        /// List.Sort.
        /// </summary>
        private int compareStatScreensByPosition(StatScreen left, StatScreen right) {
            if (left.Position < right.Position) {
                return -1;
            } else if (left.Position > right.Position) {
                return +1;
            } else {
                return 0;
            }
        }

        /// <summary>
        /// Same ordering for group boxes, using the chart stored as each box's first child.
        /// </summary>
        private int compareStatScreenBoxByPosition(GroupBox left, GroupBox right) {
            if (((StatScreen)left.Controls[0]).Position < ((StatScreen)right.Controls[0]).Position) {
                return -1;
            } else if (((StatScreen)left.Controls[0]).Position > ((StatScreen)right.Controls[0]).Position) {
                return +1;
            } else {
                return 0;
            }

        }

        #endregion // layout properties

        #region manipulate display layout

        /// <summary>
        /// Adds one screen in a titled box to the right grid. It copies the existing boxes, resizes
        /// the grid for the new count, then adds the old boxes back in order, followed by the new
        /// one.
        /// </summary>
        private void addToTableLayoutRight(StatScreen screen, string title) {
            try {
                // The copy is needed because changeLayoutRight clears the panel's control
                // collection.
                var oldControls = new List<GroupBox>(this._tableLayoutRight.Controls.Count);
                foreach (var control in this._tableLayoutRight.Controls) {
                    oldControls.Add((GroupBox)control);
                }

                CustomGroupBox groupBox = new CustomGroupBox();
                groupBox.Text = title;
                groupBox.Font = Program.StandardFont;
                groupBox.Dock = DockStyle.Fill;
                groupBox.Controls.Add(screen);

                oldControls.Add(groupBox);


                // A third box would throw here, because the right grid supports at most two; the
                // catch below then shows the message and the panel stays cleared.
                changeLayoutRight(oldControls.Count);

                foreach (var o in oldControls) {
                    this._tableLayoutRight.Controls.Add(o);
                }

            } catch (Exception x) {
                NotifyForm.Show(x.Message + "\r\nUuuhhh... you're not supposed to see this. Look away! Now!");
            }

            // Runs even after a failure, so the split panels always match what the grids actually
            // contain.
            this.setPanelsCollapsedStatus();

        }

        /// <summary>
        /// Adds a session chart and its notes strip to the left grid in one box titled with the
        /// session number and type. The existing boxes are kept in their order and the new one goes
        /// last.
        /// </summary>
        private void addToTableLayoutLeft(StatScreen screen, string title, StatScreen notes) {
            try {
                var oldControls = new List<GroupBox>(this._tableLayoutLeft.Controls.Count);
                foreach (var control in this._tableLayoutLeft.Controls) {
                    oldControls.Add((GroupBox)control);
                }

                var groupBox = new CustomGroupBox();
                groupBox.Text = title;
                groupBox.Dock = DockStyle.Fill;

                // The chart fills the box, and the notes strip sits along the bottom edge.
                screen.Dock = DockStyle.Fill;
                notes.Dock = DockStyle.Bottom;

                // Adding the chart before the notes strip keeps it at Controls[0], which the zoom
                // handler, the Auto zoom loop and the position comparer all read.
                groupBox.Controls.Add(screen);
                groupBox.Controls.Add(notes);

                oldControls.Add(groupBox);

                // Sizes the grid for the new total, for example 3 boxes give one row of three
                // columns.
                changeLayoutLeft(oldControls.Count);

                foreach (var o in oldControls) {
                    this._tableLayoutLeft.Controls.Add(o);
                }

            } catch (Exception x) {
                NotifyForm.Show(x.Message + "\r\nUuuhhh... you're not supposed to see this. Look away! Now!");
            }

            this.setPanelsCollapsedStatus();

        } // end private void addToTableLayoutLeft( StatScreen screen, string title, StatScreen notes )


        /// <summary>
        /// Removes at most one left box: the first one whose chart is a line graph, and only when
        /// the mode is LineGraph. The grid is rebuilt for the remaining count in every case, even
        /// when nothing was removed.
        /// </summary>
        private void removeFromTableLayoutLeft(StatsDisplayMode mode) {

            var oldControls = new List<Control>(this._tableLayoutLeft.Controls.Count);
            foreach (Control control in this._tableLayoutLeft.Controls) {
                oldControls.Add(control);
            }

            foreach (var control in oldControls) {
                if (mode == StatsDisplayMode.LineGraph && control.Controls[0] as StatScreen_LineGraph != null) {
                    // Disposing the box also removes it from the panel.
                    control.Dispose();
                    oldControls.Remove(control);
                    // Leaving the loop right away avoids going on through the list after it was
                    // changed.
                    break;
                }
            }

            changeLayoutLeft(oldControls.Count);

            foreach (var o in oldControls) {
                this._tableLayoutLeft.Controls.Add(o);
            }


            this.setPanelsCollapsedStatus();

        } // end private void removeFromTableLayoutLeft( StatsDisplayMode mode )

        /// <summary>
        /// Public entry point for removing a chart of the given mode from the left grid.
        /// </summary>
        public void removeDisplay(StatsDisplayMode mode) {
            this.removeFromTableLayoutLeft(mode);
        } // end public void removeDisplay( StatsDisplayMode mode )

        #endregion // manipulate display layout

        #region PRINTING

        /// <summary>
        /// Lets callers open the preview without a menu click.
        /// </summary>
        public void ShowPrintPreview() {
            this.vorschauToolStripMenuItem_Click(this, new EventArgs());
        }

        private void vorschauToolStripMenuItem_Click(object sender, EventArgs e) {
            this.PrintEngine.ShowPreview();
        } // end private void vorschauToolStripMenuItem_Click(object sender, EventArgs e)


        /// <summary>
        /// Asks the user for a target path, remembers its folder for next time, writes the PDF and
        /// then shows a success notice. Cancelling the dialog ends the method before any setting is
        /// changed.
        /// </summary>
        private void pdfErstellenToolStripMenuItem_Click(object sender, EventArgs e) {
            Trace.WriteLine(string.Format("{0}: pdfErstellenToolStripMenuItem_Click 000", DateTime.Now));

            // get filename from user
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.RestoreDirectory = true;
            sfd.AddExtension = true;
            sfd.AutoUpgradeEnabled = true;
            sfd.CheckFileExists = false;
            sfd.CheckPathExists = true;
            // No overwrite question is asked when the chosen file already exists.
            sfd.OverwritePrompt = false;

            // default the path to the user's desktop
            if ((NormeZo.Properties.Settings.Default.PdfExportDirectory != null) && (NormeZo.Properties.Settings.Default.PdfExportDirectory.Length>0)) {
                sfd.InitialDirectory = NormeZo.Properties.Settings.Default.PdfExportDirectory;
            } else {
                sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            // Add the filetype extension name to the end of the filename
            var time = this.Script.StartTime;
            // Proposed name: client name, script name, then the start date and time, with month,
            // day, hour and minute padded to two digits (month 3 becomes "03"). Argument 5, the
            // second, is not used by the format, so the name ends with the minute.
            var fileName = string.Format("{8} - {7} - {0}-{1:00}-{2:00}_{3:00}-{4:00}.{6}", time.Year, time.Month, time.Day, time.Hour, time.Minute, time.Second, "pdf", this.Script.Name, this.Script.ClientName);
            sfd.FileName = fileName;

            if (sfd.ShowDialog() != DialogResult.OK) return;

            fileName = sfd.FileName;

            NormeZo.Properties.Settings.Default.PdfExportDirectory = Path.GetDirectoryName(fileName);
            NormeZo.Properties.Settings.Default.Save();

            // Exceptions thrown while writing leave this method, so the success notice below is
            // not shown.
            this.printPdf(fileName);

            Trace.WriteLine(string.Format("{0}: pdfErstellenToolStripMenuItem_Click 999", DateTime.Now));

            NotifyForm.Show(Resource.S_StatsModule_CreatePdfSuccessfully);
        }

        /// <summary>
        /// Renders the print pages into a Letter-sized PDF measured in inches. The PdfPrintDocument
        /// calls PrintPage for each page and stores each page as a 300 dpi JPEG image.
        /// </summary>
        public void printPdf(string fileName) {

            UnitOfMeasure uom = UnitOfMeasure.Inch;
            PaperType paperSize = PaperType.Letter;

            PdfDocument Pdf = new PdfDocument(paperSize, false, uom, fileName);

            PdfFileWriter.PdfImageControl pdfImageControl = new PdfFileWriter.PdfImageControl();
            pdfImageControl.Resolution = 300.0;
            pdfImageControl.SaveAs = SaveImageAs.Jpeg;


            PdfPrintDocument doc = new PdfPrintDocument(Pdf, pdfImageControl);
            doc.PrintPage += new PrintPageEventHandler(this.PrintPage);
            // Margins of one inch on every side; the crop rectangle below, also in inches, sets
            // the part of each rendered page that is kept.
            doc.SetMargins(1.0, 1.0, 1.0, 1.0);
            doc.PageCropRect = new RectangleF(0.95F, 0.95F, 6.6F, 9.1F);

            // This is the step that runs the PrintPage handler, which returns two pages through
            // HasMorePages.
            doc.AddPagesToPdfDocument();
            ((System.ComponentModel.Component)doc).Dispose();
            // The file is written only after every page has been added and the print document has
            // been disposed.
            Pdf.CreateFile();
        }

        /// <summary>
        /// Draws one of two pages, chosen by _ixPage. Page 0 holds the session charts in two
        /// columns, each with a numbered caption; page 1 holds the analysis screen scaled into the
        /// free area. Both pages get the same header, footer and client block.
        /// </summary>
        public void PrintPage(object sender, PrintPageEventArgs e) {
            var margins = e.MarginBounds;

            var children = new ArrayList();

            // Print elements are built fresh on every call from all print objects, in the order
            // OnLoad registered them: session charts first, analysis last.
            foreach (IPrintable item in this.PrintEngine.PrintObjects) {
                var element = new PrintElement(item);
                children.Add(element);
                item.Print(element);
            }

            var head = new PrintElement(null);
            // The page number shown is _ixPage + 1, so it reads 1 and then 2.
            head.AddText(Resource.S_StatsModule_PrintHeader + " " + (this._ixPage + 1));
            head.AddHorizontalRule();
            head.AddBlankLine();

            // The header height fixes where the drawing area below it starts.
            var headTop = head.CalculateHeight(this.PrintEngine, e.Graphics);
            head.Draw(PrintEngine, margins.Top, e.Graphics, margins);
            var footerTop = this.PrintEngine.Footer.CalculateHeight(this.PrintEngine, e.Graphics);
            PrintEngine.Footer.Draw(this.PrintEngine, margins.Bottom - footerTop, e.Graphics, margins);

            // Drawing area between the header and the footer; its height is the margin height
            // minus both of them.
            var graphicMargins = new Rectangle(margins.Left, (int)(margins.Top + headTop), margins.Width, (int)(margins.Height - footerTop - headTop));

            float top = graphicMargins.Top;

            var head2 = new PrintElement(null);
            // Bracketed names are left in the text as written; this method does not fill them in.
            head2.AddData(Resource.S_StatsModule_Client, "[FullClientName], " + Resource.S_StatsModule_Geb + " [ClientBirthday]");
            head2.AddData(Resource.S_StatsModule_MZP, ((PrintEngineFourScript)this.PrintEngine)._script.StartTime.ToString("G"));
            head2.AddText(((PrintEngineFourScript)this.PrintEngine)._script.Name);
            head2.AddBlankLine();
            head2.Draw(PrintEngine, top, e.Graphics, graphicMargins);

            top += head2.CalculateHeight(this.PrintEngine, e.Graphics);

            if (this._ixPage == 0) {

                const int space = 3;
                // Each chart gets the free height divided by (sessions / 2 + 0.5). With 4 sessions
                // the divisor is 2.5, so 900 units of free height give each chart 360. The extra
                // 0.5 leaves room for the caption rows.
                var partHeight = (int)((graphicMargins.Height - head2.CalculateHeight(this.PrintEngine, e.Graphics)) / (((PrintEngineFourScript)this.PrintEngine)._script.Sessions.Count / 2.0 + 0.5)); // add extra space for numbers
                var left = true;
                // Stops one short of the end, because the last element is the analysis, which goes
                // on page 1.
                for (int i = 0; i < children.Count - 1; i++) {
                    var child = (PrintElement)children[i];

                    // Each column is half the width minus 6, and the right column starts 3 units
                    // past the middle. With a width of 600 each chart is 294 wide and the right
                    // one starts at left + 303. The chart is pushed down 1.3 font heights so the
                    // caption has room above it.
                    var childMargins = new Rectangle(graphicMargins.Left + (left ? 0 : graphicMargins.Width / 2 + space),
                        (int)(top + ((PrintEngineFourScript)this.PrintEngine).PrintFont.GetHeight(e.Graphics) * 1.3), graphicMargins.Width / 2 - 2 * space, partHeight);

                    child.DrawScaled(this.PrintEngine, childMargins.Top, e.Graphics, childMargins);

                    // The caption uses the session at the same index, which works because the
                    // charts were registered in session order.
                    e.Graphics.DrawString("(" + (i + 1).ToString() + ") " + ((PrintEngineFourScript)this.PrintEngine)._script.Sessions[i].Type, ((PrintEngineFourScript)this.PrintEngine).PrintFont, ((PrintEngineFourScript)this.PrintEngine).PrintBrush, childMargins.Left, top);

                    if (left == false) {
                        // The row moves down only after its right-hand chart is drawn, by the
                        // chart height plus two font heights plus 6.
                        top += childMargins.Height + 2.0f * ((PrintEngineFourScript)this.PrintEngine).PrintFont.GetHeight(e.Graphics) + 2 * space;
                    }

                    left = !left;
                }

                // Requests page 1 and advances the counter, so the next call draws the analysis.
                e.HasMorePages = true;
                this._ixPage++;
            } else if (this._ixPage == 1) {
                var child = (PrintElement)children[children.Count - 1];

                // Moves the analysis below the client block; that block was already drawn at the
                // top of the drawing area.
                var space = (int)(head2.CalculateHeight(this.PrintEngine, e.Graphics));

                child.DrawScaled(this.PrintEngine, top, e.Graphics, new Rectangle(graphicMargins.X, graphicMargins.Y + space, graphicMargins.Width, graphicMargins.Height - space));
                top += child.CalculateHeight(this.PrintEngine, e.Graphics);

                e.HasMorePages = false;
                // Set back to 0, so the next print or PDF job starts again with the session
                // charts.
                this._ixPage = 0;
            }

        }

        private void seiteneinstellungenToolStripMenuItem_Click(object sender, EventArgs e) {
            this.PrintEngine.ShowPageSettings();
        } // end private void seiteneinstellungenToolStripMenuItem_Click( object sender, EventArgs e )

        private void druckenToolStripMenuItem1_Click(object sender, EventArgs e) {
            this.PrintEngine.ShowPrintDialog();
        } // end private void druckenToolStripMenuItem1_Click( object sender, EventArgs e )

        #endregion // PRINTING

        #region user events

        /// <summary>
        /// Saves size, position and splitter distance to the settings, then disposes all child
        /// controls and writes the memory still in use to the trace output.
        /// </summary>
        private void StatsDisplay_FormClosing(object sender, FormClosingEventArgs e) {
            // When the window is not in its normal state, RestoreBounds is saved instead, so the
            // next session opens at the normal size and not at a maximized or minimized one.
            Properties.Settings.Default.SM_SD4Bounds = this.WindowState == FormWindowState.Normal ? this.Bounds : this.RestoreBounds;
            Properties.Settings.Default.SM_SD4StartPosition = this.StartPosition;
            Properties.Settings.Default.SM_SD4Location = this.WindowState == FormWindowState.Normal ? this.Location : this.RestoreBounds.Location;
            Properties.Settings.Default.SM_SD4SplitterDistance = this.splitContainer1.SplitterDistance;

            // Copies the displayed-mode bits into a local mask, one bit per display mode value.
            uint displayedScreens = 0;
            for (int i = 0; i < Enum.GetValues(typeof(StatsDisplayMode)).Length; i++) {
                uint iBaseTwo = (uint)Math.Pow(2, i);
                if ((this.IsModeDisplayed & iBaseTwo) > 0) {
                    displayedScreens |= iBaseTwo;
                } // end if( ( this.IsModeDisplayed & iBaseTwo ) > 0 )
            }
            // SM_SDScreens belongs to the session window; this window never sets its modes.
            Properties.Settings.Default.Save();

            // Disposing a control removes it from the collection, so index 0 always holds the next
            // remaining control until none are left.
            while (this.Controls.Count > 0) {
                this.Controls[0].Dispose();
            }
            // Catching NotImplementedException lets the same code run on runtimes that lack this
            // call.
            try { GC.WaitForFullGCComplete(); } catch (NotImplementedException) { } // Mono has no full-GC notification

            // Passing true forces a collection first, so the traced number shows memory still held
            // after the controls were released.
            var memory = GC.GetTotalMemory(true);

            System.Diagnostics.Trace.WriteLine(string.Format("{0}: Closing StatsDisplayFourStep {1}, Memory used: {2}", DateTime.Now, this.Text, memory));

        } // end private void StatsDisplay_FormClosing( object sender, FormClosingEventArgs e )

        /// <summary>
        /// Catches the maximize action. The first one fills the client area less 42 pixels, the
        /// next one goes back to the bounds saved in ResizeBegin, or to those before the first
        /// maximize when none were saved. The window state is always set back to Normal.
        /// </summary>
        private void StatsDisplay_Resize(object sender, EventArgs e) {
            if (this.WindowState == FormWindowState.Maximized) {
                if (!this._windowMaximized) {
                    // The bounds from before the first maximize are kept only when the user has
                    // not resized the window yet.
                    if (this._savedBoundsRectangle.IsEmpty) this._savedBoundsRectangle = this.RestoreBounds;
                    this.Bounds = new Rectangle(0, 0, this.ClientRectangle.Size.Width, this.ClientRectangle.Size.Height - 42);
                    this._windowMaximized = !this._windowMaximized;
                    // Returning to Normal means the window never stays maximized, so every click
                    // on the maximize button comes through this handler again. The Resize raised
                    // by this change does nothing, because the outer check needs Maximized.
                    this.WindowState = FormWindowState.Normal;
                } else {
                    this.Bounds = this._savedBoundsRectangle;
                    this._windowMaximized = !this._windowMaximized;
                    this.WindowState = FormWindowState.Normal;
                } // end if/else( this._windowMaximized == false )
            } // end if( this.WindowState == FormWindowState.Maximized )
        } // end private void StatsDisplay_Resize( object sender, EventArgs e )

        /// <summary>
        /// Saves the bounds at the start of every user resize; the second maximize returns to them.
        /// </summary>
        private void StatsDisplay_ResizeBegin(object sender, EventArgs e) {
            this._savedBoundsRectangle = this.Bounds;
        } // end private void StatsDisplay_ResizeBegin( object sender, EventArgs e )


        #endregion // user events

        private void anzeigeToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        private void einstellungenToolStripMenuItem_Click(object sender, EventArgs e) {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing) {
            // Managed cleanup runs only when disposing is true. The boxes in both grids are
            // disposed with their chart children before the grids themselves. Errors on the right
            // side are ignored, but on the left side they are not caught.
            if (disposing) {
                if (this._tableLayoutRight != null) {
                    for (int i = 0; i < this._tableLayoutRight.Controls.Count; i++) {
                        try {
                            Control box = this._tableLayoutRight.Controls[i];
                            for (int j = 0; j < box.Controls.Count; j++) {
                                Control child = box.Controls[j];
                                if (child.GetType() == typeof(StatsDisplay)) {
                                    child.Dispose();
                                }
                            }
                            box.Dispose();
                        } catch {
                        }
                    }
                    this._tableLayoutRight.Dispose();
                }

                if (this._tableLayoutLeft != null) {
                    for (int i = 0; i < this._tableLayoutLeft.Controls.Count; i++) {
                        Control box = this._tableLayoutLeft.Controls[i];
                        for (int j = 0; j < box.Controls.Count; j++) {
                            Control child = box.Controls[j];
                            if (child.GetType() == typeof(StatsDisplay)) {
                                child.Dispose();
                            }
                        }
                        box.Dispose();
                    }
                    this._tableLayoutLeft.Dispose();
                }

                // The print engine drops its references to the screens before it is disposed.
                // Setting it to null makes a second Dispose call skip this block.
                if (this.PrintEngine != null) {
                    this.PrintEngine.clearPrintObjects();
                    this.PrintEngine.Dispose();
                    this.PrintEngine = null;
                }
            }

            // Releases the designer's components container, which owns the tool tip.
            if (disposing && (this.components != null)) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer-generated setup: it creates the split container with the left grid in Panel1
        /// and the right grid in Panel2, builds the menu strip, and hooks the print menu and window
        /// events. Panel2 is the fixed panel, so only the left side grows or shrinks when the
        /// window is resized.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatsDisplayScriptFourStep));
            this._tableLayoutLeft = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._tableLayoutRight = new System.Windows.Forms.TableLayoutPanel();
            this.StatsDisplayToolTips = new System.Windows.Forms.ToolTip(this.components);
            this._menuStrip = new System.Windows.Forms.MenuStrip();
            this._tsmiZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.druckenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.druckenToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.vorschauToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.seiteneinstellungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pdfErstellenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.einstellungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this._menuStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _tableLayoutLeft
            // 
            resources.ApplyResources(this._tableLayoutLeft, "_tableLayoutLeft");
            this._tableLayoutLeft.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this._tableLayoutLeft.Name = "_tableLayoutLeft";
            // 
            // splitContainer1
            // 
            resources.ApplyResources(this.splitContainer1, "splitContainer1");
            this.splitContainer1.FixedPanel = System.Windows.Forms.FixedPanel.Panel2;
            this.splitContainer1.Name = "splitContainer1";
            // 
            // splitContainer1.Panel1
            // 
            this.splitContainer1.Panel1.Controls.Add(this._tableLayoutLeft);
            // 
            // splitContainer1.Panel2
            // 
            this.splitContainer1.Panel2.Controls.Add(this._tableLayoutRight);
            // 
            // _tableLayoutRight
            // 
            resources.ApplyResources(this._tableLayoutRight, "_tableLayoutRight");
            this._tableLayoutRight.GrowStyle = System.Windows.Forms.TableLayoutPanelGrowStyle.FixedSize;
            this._tableLayoutRight.Name = "_tableLayoutRight";
            // 
            // _menuStrip
            // 
            this._menuStrip.BackColor = System.Drawing.SystemColors.Menu;
            this._menuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._tsmiZoom,
            this.druckenToolStripMenuItem,
            this.einstellungenToolStripMenuItem});
            resources.ApplyResources(this._menuStrip, "_menuStrip");
            this._menuStrip.Name = "_menuStrip";
            // 
            // _tsmiZoom
            // 
            this._tsmiZoom.Name = "_tsmiZoom";
            resources.ApplyResources(this._tsmiZoom, "_tsmiZoom");
            // 
            // druckenToolStripMenuItem
            // 
            this.druckenToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.druckenToolStripMenuItem1,
            this.vorschauToolStripMenuItem,
            this.seiteneinstellungenToolStripMenuItem,
            this.pdfErstellenToolStripMenuItem});
            this.druckenToolStripMenuItem.Name = "druckenToolStripMenuItem";
            resources.ApplyResources(this.druckenToolStripMenuItem, "druckenToolStripMenuItem");
            // 
            // druckenToolStripMenuItem1
            // 
            this.druckenToolStripMenuItem1.Name = "druckenToolStripMenuItem1";
            resources.ApplyResources(this.druckenToolStripMenuItem1, "druckenToolStripMenuItem1");
            this.druckenToolStripMenuItem1.Click += new System.EventHandler(this.druckenToolStripMenuItem1_Click);
            // 
            // vorschauToolStripMenuItem
            // 
            this.vorschauToolStripMenuItem.Name = "vorschauToolStripMenuItem";
            resources.ApplyResources(this.vorschauToolStripMenuItem, "vorschauToolStripMenuItem");
            this.vorschauToolStripMenuItem.Click += new System.EventHandler(this.vorschauToolStripMenuItem_Click);
            // 
            // seiteneinstellungenToolStripMenuItem
            // 
            this.seiteneinstellungenToolStripMenuItem.Name = "seiteneinstellungenToolStripMenuItem";
            resources.ApplyResources(this.seiteneinstellungenToolStripMenuItem, "seiteneinstellungenToolStripMenuItem");
            this.seiteneinstellungenToolStripMenuItem.Click += new System.EventHandler(this.seiteneinstellungenToolStripMenuItem_Click);
            // 
            // pdfErstellenToolStripMenuItem
            // 
            this.pdfErstellenToolStripMenuItem.Name = "pdfErstellenToolStripMenuItem";
            resources.ApplyResources(this.pdfErstellenToolStripMenuItem, "pdfErstellenToolStripMenuItem");
            this.pdfErstellenToolStripMenuItem.Click += new System.EventHandler(this.pdfErstellenToolStripMenuItem_Click);
            // 
            // einstellungenToolStripMenuItem
            // 
            this.einstellungenToolStripMenuItem.Name = "einstellungenToolStripMenuItem";
            resources.ApplyResources(this.einstellungenToolStripMenuItem, "einstellungenToolStripMenuItem");
            this.einstellungenToolStripMenuItem.Click += new System.EventHandler(this.einstellungenToolStripMenuItem_Click);
            // 
            // StatsDisplayScriptFourStep
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this._menuStrip);
            this.DoubleBuffered = true;
            this.MainMenuStrip = this._menuStrip;
            this.Name = "StatsDisplayScriptFourStep";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StatsDisplay_FormClosing);
            this.ResizeBegin += new System.EventHandler(this.StatsDisplay_ResizeBegin);
            this.Resize += new System.EventHandler(this.StatsDisplay_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this._menuStrip.ResumeLayout(false);
            this._menuStrip.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }

}
