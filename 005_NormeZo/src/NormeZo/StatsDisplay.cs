/*
 * Shows the statistics screens of one reading session in a form split into two table layouts:
 * screens of mode Data go into the right table, which holds up to two, and every other mode goes
 * into the left table, which holds up to eight. Each item in the display menu carries a
 * power-of-two mode flag as its tag, and clicking it toggles that mode through addDisplay or
 * removeDisplay. Both rebuild the affected table sorted by screen Position, update the
 * IsModeDisplayed bitmask and the item's check mark, refill the print engine and collapse
 * whichever split panels are empty. Printing and PDF export draw the screens held by the print
 * engine, and PrintPage spreads them over pages using the shared _printIndex and seite counters.
 * On closing, the window bounds, splitter distance and displayed-mode mask are written to the
 * settings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using NormeZo;
using System.Drawing.Printing;
using PdfFileWriter;

namespace NormeZo
{
    /// <summary>
    /// Window for one session; the screens shown are driven by the display menu, and the same
    /// screens feed printing and PDF export.
    /// </summary>
    public class StatsDisplay : Form
    {
        /// <summary>
        /// Becomes true only when the constructor or an addDisplay call finishes without an
        /// exception; it is false while addDisplay runs and after any exception that is swallowed
        /// there.
        /// </summary>
        private Boolean _isCompletelyLoaded = false;
        public Boolean IsCompletelyLoaded
        {
            get
            {
                return _isCompletelyLoaded;
            }
        }
        /// <summary>
        /// Flips on every intercepted maximize, so StatsDisplay_Resize alternates between its two
        /// sizes.
        /// </summary>
        private Boolean _windowMaximized = false;
        /// <summary>
        /// Overwritten at every ResizeBegin. It stays empty until then, and in that case the first
        /// maximize stores RestoreBounds here.
        /// </summary>
        private System.Drawing.Rectangle _savedBoundsRectangle;
        /// <summary>
        /// The session start time in DateTime.ToBinary form, set once in the constructor.
        /// </summary>
        public long StartTime { get; protected set; }
        /// <summary>
        /// Bitmask of the StatsDisplayMode flags whose screens are currently shown.
        /// addToTableLayout sets a bit and removeFromTableLayout clears it; for example, showing
        /// the modes with flags 1 and 4 gives 5.
        /// </summary>
        public uint IsModeDisplayed { get; protected set; }
        /// <summary>
        /// The constructor assigns a PrintEngineSingle. printPdf and PrintPage reach _printIndex,
        /// the fonts and the session through an as-cast to that type, so they depend on the engine
        /// being of that type.
        /// </summary>
        public Printing.PrintEngine PrintEngine { get; set; }
        public ReadingSession Session { get; protected set; }
        /// <summary>
        /// Page counter for PDF export. printPdf resets it to 0, each page headline prints seite +
        /// 1, and each PrintPage call increments it at the end.
        /// </summary>
        int seite;

        /// <summary>
        /// Owns the ToolTip component and is disposed at the end of Dispose.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.SplitContainer splitContainer1;
        private System.Windows.Forms.TableLayoutPanel _tableLayoutRight;
        public System.Windows.Forms.TableLayoutPanel _tableLayoutLeft;
        private System.Windows.Forms.MenuStrip menuStrip1;
        private System.Windows.Forms.ToolStripMenuItem druckenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem druckenToolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem vorschauToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem seiteneinstellungenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem anzeigeToolStripMenuItem;
        private System.Windows.Forms.ToolTip StatsDisplayToolTips;
        private System.Windows.Forms.ToolStripMenuItem _tsmiZoom;
        private System.Windows.Forms.ToolStripMenuItem pDFErstellenToolStripMenuItem;

        /// <summary>
        /// Opens the window at the bounds last saved in SM_SDBounds.
        /// </summary>
        public StatsDisplay(ReadingSession session)
            : this(session, NormeZo.Properties.Settings.Default.SM_SDBounds)
        {
        }

        /// <summary>
        /// Builds the menus and sets up the window state. Any exception during setup is swallowed
        /// and leaves IsCompletelyLoaded false, so callers can check that property to learn whether
        /// setup completed. The font pass after the try block runs in either case.
        /// </summary>
        public StatsDisplay(ReadingSession session, Rectangle displayBounds)
        {
            try
            {
                InitializeComponent();

                this.Font = Program.StandardFont;
                // The format index order produces "ClientName - Type - StartTime".
                Text = string.Format("{2} - {0} - {1}", session.Type, session.StartTime.ToString(), session.ClientName);
                if (session.Type.Contains(Resource.S_TypeModifier_Game))
                {
                    Text = string.Format("{2} - {0} - {1}", session.Type, session.StartTime.ToString(), session.ClientName);
                }
                druckenToolStripMenuItem.Text = Program.Resource.GetString("S_StatsDisplay_Print", Program.Culture);
                druckenToolStripMenuItem.Font = Program.StandardFont;
                druckenToolStripMenuItem1.Text = Resource.S_StatsDisplay_Print_Print;
                druckenToolStripMenuItem1.Font = Program.StandardFont;
                vorschauToolStripMenuItem.Text = Resource.S_StatsDisplay_Print_PrintPreview;
                vorschauToolStripMenuItem.Font = Program.StandardFont;
                seiteneinstellungenToolStripMenuItem.Text = Resource.S_StatsDisplay_Print_PageSettings;
                seiteneinstellungenToolStripMenuItem.Font = Program.StandardFont;
                anzeigeToolStripMenuItem.Text = Program.Resource.GetString("S_StatsDisplay_Display", Program.Culture);
                anzeigeToolStripMenuItem.Font = Program.StandardFont;
                pDFErstellenToolStripMenuItem.Text = Resource.S_StatsModule_CreatePdf;
                // PDF export can be clicked only under a full license.
                pDFErstellenToolStripMenuItem.Enabled = Program.License.IsFullLicense;
                pDFErstellenToolStripMenuItem.Font = Program.StandardFont;

                _tsmiZoom.Text = Resource.S_StatsDisplay_Zoom;

                // Setting StartPosition to Manual and then the Location makes the form open at the
                // saved position instead of a position chosen by Windows.
                Bounds = displayBounds;
                StartPosition = FormStartPosition.Manual;
                Location = new Point(displayBounds.X, displayBounds.Y);
                Session = session;
                StartTime = Session.StartTime.ToBinary();
                IsModeDisplayed = 0;
                // The mode items are added before anything else, so each mode item's index in
                // DropDownItems equals the log base 2 of its flag. addToTableLayout and
                // removeFromTableLayout find the item through Math.Log and rely on this. The
                // "Alle" and "Keine" items are appended afterwards, so they do not shift those
                // indices.
                StatsDisplay.addScreenItems(anzeigeToolStripMenuItem, new EventHandler(item_Click));
                // The string tags "ALL" and "NONE" let item_Click tell these two bulk items apart
                // from the mode items, whose tags are uint.
                if (Program.License.IsServiceSubscriptionLicenseValid)
                {
                    System.Windows.Forms.ToolStripMenuItem tsmi = new ToolStripMenuItem("Alle");
                    tsmi.Tag = "ALL";
                    tsmi.Click += new EventHandler(item_Click);
                    anzeigeToolStripMenuItem.DropDownItems.Add(tsmi);
                    System.Windows.Forms.ToolStripMenuItem tsmi2 = new ToolStripMenuItem("Keine");
                    tsmi2.Tag = "NONE";
                    tsmi2.Click += new EventHandler(item_Click);
                    anzeigeToolStripMenuItem.DropDownItems.Add(tsmi2);
                }
                // The engine is bound to this session, and fillPrintEngine fills it with the
                // screens.
                PrintEngine = new NormeZo.Printing.PrintEngineSingle(session);
                // Both panels start visible. setPanelsCollapsedStatus collapses the empty ones
                // after the first add or remove.
                splitContainer1.Panel2Collapsed = false;
                splitContainer1.Panel1Collapsed = false;
                this.DoubleBuffered = true;
                this.ResizeRedraw = true;

                // One zoom entry is created per ZoomLevels value, with the enum value stored in
                // Tag. The click handler applies it to every screen in the left table.
                _tsmiZoom.DropDownItemClicked += _tsmiZoom_DropDownItemClicked;
                foreach (ZoomLevels zoom in Enum.GetValues(typeof(ZoomLevels)))
                {
                    var levelItem = new ToolStripMenuItem(zoom.ToString());
                    levelItem.Name = zoom.ToString();
                    // If the resource lookup returns null, the enum name is used as the text.
                    levelItem.Text = Program.Resource.GetString("S_StatsDisplay_Zoom_" + zoom.ToString()) ?? zoom.ToString();
                    levelItem.Tag = zoom;

                    _tsmiZoom.DropDownItems.Add(levelItem);
                }

                _isCompletelyLoaded = true;
            }
            catch
            {
                // The exception is swallowed. The form is still usable, but IsCompletelyLoaded
                // reports the failure.
                _isCompletelyLoaded = false;
            }

            // Runs even when setup failed. It sets the font only on the form and its direct
            // children, and nested controls inherit it unless they set their own.
            this.Font = Program.StandardFont;
            foreach (Control control in Controls)
            {
                control.Font = Program.StandardFont;
            }
        }

        /// <summary>
        /// Adds one menu item per StatsDisplayMode name and assumes the enum values are consecutive
        /// powers of two starting at 1: the i-th item gets tag 2^i, so three names give tags 1, 2
        /// and 4. Each text comes from the resource "S_StatisticsModule_cb" + mode name + "_Text",
        /// the same key addToTableLayout uses for group box titles.
        /// </summary>
        internal static void addScreenItems(System.Windows.Forms.ToolStripMenuItem anzeigeToolStripMenuItem, EventHandler itemClickEventHandler)
        {
            int n = Enum.GetNames(typeof(StatsDisplayMode)).Length;
            for (int i = 0; i < n; i++)
            {
                // Math.Pow returns a double, and the cast to uint is exact for these small powers.
                uint e = (uint)Math.Pow(2.0, i);
                string modeName = ((StatsDisplayMode)e).ToString();
                ToolStripMenuItem tsmi = new ToolStripMenuItem(Program.Resource.GetString("S_StatisticsModule_cb" + modeName + "_Text", Program.Culture));
                tsmi.Tag = e;
                tsmi.Checked = false;
                // Wrapping the handler's Invoke in a new delegate lets any EventHandler passed in
                // serve as the click target.
                tsmi.Click += new EventHandler(itemClickEventHandler.Invoke);
                // Without a full license, the item whose flag is 64 is shown but disabled.
                if (e == 64u && !Program.License.IsFullLicense)
                {
                    tsmi.Enabled = false;
                }

                anzeigeToolStripMenuItem.DropDownItems.Add(tsmi);
            }
        }

        /// <summary>
        /// Applies the chosen zoom only to screens in the left table; Data screens in the right
        /// table are left unchanged. Each left cell must be a group box whose first child is the
        /// StatScreen, which addToTableLayout guarantees.
        /// </summary>
        private void _tsmiZoom_DropDownItemClicked(object sender, ToolStripItemClickedEventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)e.ClickedItem;

            foreach (GroupBox groupBox in _tableLayoutLeft.Controls)
            {
                StatScreen ctrl = (StatScreen)groupBox.Controls[0];
                ctrl.SetZoomLevel((ZoomLevels)tsmi.Tag);
            }
        }

        /// <summary>
        /// Handles three cases: "ALL" shows every missing mode, "NONE" hides every shown mode, and
        /// any other item toggles its own mode flag.
        /// </summary>
        private void item_Click(object sender, EventArgs e)
        {
            ToolStripMenuItem tsmi = (ToolStripMenuItem)sender;

            // Items whose tag is not uint, such as "ALL" and "NONE" themselves, are skipped.
            // Disabled items and modes already in the mask are skipped too. Each addDisplay call
            // rebuilds the layout, so adding n modes rebuilds it n times.
            if (tsmi.Tag is string && tsmi.Tag.ToString() == "ALL")
            {
                foreach (ToolStripMenuItem item in anzeigeToolStripMenuItem.DropDownItems)
                {
                    if (item.Tag is uint)
                    {
                        if (!item.Checked)
                        {
                            if (item.Enabled && (IsModeDisplayed & (uint)item.Tag) == 0)
                            {
                                addDisplay((StatsDisplayMode)item.Tag, false);
                                // Sets the check mark from the mask, so a screen that failed to be
                                // added stays unchecked.
                                item.Checked = ((IsModeDisplayed & (uint)item.Tag) != 0);
                            }
                        }
                    }
                }
                return;

            }

            if (tsmi.Tag is string && tsmi.Tag.ToString() == "NONE")
            {
                for (int i = 0; i < anzeigeToolStripMenuItem.DropDownItems.Count; i++)
                {
                    ToolStripMenuItem item = (ToolStripMenuItem)anzeigeToolStripMenuItem.DropDownItems[i];
                    if (item.Tag is uint)
                    {
                        if (item.Checked)
                        {
                            // For a uint, "> 0" is the same test as "!= 0": the mode is currently
                            // shown.
                            if (item.Enabled && (IsModeDisplayed & (uint)item.Tag) > 0)
                            {
                                removeDisplay((StatsDisplayMode)item.Tag, false);
                                item.Checked = ((IsModeDisplayed & (uint)item.Tag) != 0);
                            }
                        }
                    }
                }
                return;

            }

            // Any item that reaches this point must carry a uint flag in its Tag, or the cast
            // throws.
            if ((IsModeDisplayed & (uint)tsmi.Tag) > 0)
            {
                removeDisplay((StatsDisplayMode)tsmi.Tag, false);
            }
            else
            {
                addDisplay((StatsDisplayMode)tsmi.Tag, false);
            }

            // Sets the check mark from the mask rather than simply flipping it, so a failed add or
            // remove leaves the menu consistent with what is shown.
            tsmi.Checked = ((IsModeDisplayed & (uint)tsmi.Tag) != 0);
        }

        /// <summary>
        /// doReloadSettings is passed through to setPanelsCollapsedStatus, which then restores the
        /// saved splitter distance when both panels are visible.
        /// </summary>
        public void removeDisplay(StatsDisplayMode mode, bool doReloadSettings)
        {
            removeFromTableLayout(mode, doReloadSettings);
        }

        /// <summary>
        /// Disables the display menu and shows a wait cursor while the screen is built and placed,
        /// and re-enables both afterwards whether or not an exception occurred. Exceptions are
        /// swallowed and leave IsCompletelyLoaded false.
        /// </summary>
        public void addDisplay(StatsDisplayMode mode, bool doReloadSettings)
        {
            anzeigeToolStripMenuItem.Enabled = false;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.WaitCursor;

            _isCompletelyLoaded = false;
            try
            {
                StatScreen ctrl = createScreen(mode, Session);

                ctrl.Dock = DockStyle.Fill;
                addToTableLayout(mode, ctrl, doReloadSettings);

                _isCompletelyLoaded = true;
            }
            catch
            {
                _isCompletelyLoaded = false;
            }

            anzeigeToolStripMenuItem.Enabled = true;
            System.Windows.Forms.Cursor.Current = System.Windows.Forms.Cursors.Default;
        }

        /// <summary>
        /// Maps a mode to its StatScreen subclass for the given session. Any value not listed,
        /// including a combination of flags, gets a line graph.
        /// </summary>
        public static StatScreen createScreen(StatsDisplayMode mode, ReadingSession session)
        {
            StatScreen ctrl;
            switch (mode)
            {
                case StatsDisplayMode.DensityGraph:
                    ctrl = new StatScreen_DensityGraph(session);
                    break;
                case StatsDisplayMode.Data:
                    ctrl = new StatScreen_Data(session);
                    break;
                case StatsDisplayMode.DistanceOverTime:
                    ctrl = new StatScreen_DistanceOverTime(session);
                    break;
                case StatsDisplayMode.LineGraph:
                    ctrl = new StatScreen_LineGraph(session);
                    break;
                case StatsDisplayMode.Area:
                    ctrl = new StatScreen_Area2(session);
                    break;
                case StatsDisplayMode.FluctuationAnalysis:
                    ctrl = new StatScreen_FluctuationAnalysis(session);
                    break;
                case StatsDisplayMode.Symmetry:
                    ctrl = new StatScreen_Symmetry(session);
                    break;
                case StatsDisplayMode.Notes:
                    ctrl = new StatScreen_Notes(session);
                    break;

                default:
                    ctrl = new StatScreen_LineGraph(session);
                    break;
            }

            return ctrl;
        }

        /// <summary>
        /// Collapses each split panel whose table is empty and shows each panel that has screens.
        /// </summary>
        private void setPanelsCollapsedStatus(bool doReloadSettings)
        {
            if (_tableLayoutLeft.Controls.Count == 0 && _tableLayoutRight.Controls.Count == 0)
            {
                splitContainer1.Panel1Collapsed = true;
                splitContainer1.Panel2Collapsed = true;
            }
            else if (_tableLayoutLeft.Controls.Count == 0 && _tableLayoutRight.Controls.Count != 0)
            {
                splitContainer1.Panel1Collapsed = true;
                splitContainer1.Panel2Collapsed = false;
            }
            else if (_tableLayoutLeft.Controls.Count != 0 && _tableLayoutRight.Controls.Count == 0)
            {
                splitContainer1.Panel1Collapsed = false;
                splitContainer1.Panel2Collapsed = true;
            }
            else if (_tableLayoutLeft.Controls.Count != 0 && _tableLayoutRight.Controls.Count != 0)
            {
                splitContainer1.Panel1Collapsed = false;
                splitContainer1.Panel2Collapsed = false;

                // The saved splitter distance is restored only when both panels are visible and a
                // reload was requested. A saved value of 0 means "none saved", and the fallback is
                // the width minus 300, floored at 0: a width of 1000 gives 700, and a width of 250
                // gives 0.
                if (doReloadSettings)
                {
                    splitContainer1.SplitterDistance = NormeZo.Properties.Settings.Default.SM_SDSplitterDistance != 0 ? NormeZo.Properties.Settings.Default.SM_SDSplitterDistance : (Math.Max(0, splitContainer1.Width - 300));
                }
            }
        }

        /// <summary>
        /// Clears the left table and builds a grid for the given screen count: 1 gives 1×1, 2 gives
        /// one column and two rows, 3 gives three columns in one row, 4 gives 2×2, 5 or 6 give 3×2,
        /// and 7 or 8 give 4×2. Any other count throws. With FixedSize growth, the table rejects
        /// more controls than it has cells.
        /// </summary>
        private void changeLayoutLeft(int nbScreens)
        {
            // Clear detaches the controls without disposing them. Callers keep them in a list
            // first and add them back in sorted order.
            _tableLayoutLeft.Controls.Clear();
            _tableLayoutLeft.ColumnStyles.Clear();
            _tableLayoutLeft.RowStyles.Clear();

            switch (nbScreens)
            {
                case 0:
                    _tableLayoutLeft.ColumnCount = 0;
                    _tableLayoutLeft.RowCount = 0;
                    break;
                case 1:
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    _tableLayoutLeft.ColumnCount = 1;
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                    _tableLayoutLeft.RowCount = 1;
                    break;
                case 2:
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    _tableLayoutLeft.ColumnCount = 1;
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowCount = 2;
                    break;
                case 3:
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                    _tableLayoutLeft.RowCount = 1;

                    // Three equal columns of one third each.
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333f));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333f));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333f));
                    _tableLayoutLeft.ColumnCount = 3;
                    break;
                case 4:
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.ColumnCount = 2;
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowCount = 2;
                    break;
                case 5:
                case 6:
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowCount = 2;

                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333f));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333f));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 33.333f));
                    _tableLayoutLeft.ColumnCount = 3;
                    break;
                case 7:
                case 8:
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutLeft.RowCount = 2;
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
                    _tableLayoutLeft.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 25));
                    _tableLayoutLeft.ColumnCount = 4;
                    break;
                default:
                    // Nine or more screens have no layout. The exception reaches
                    // addToTableLayout's catch, and the mode is then not marked as shown.
                    throw new ArgumentOutOfRangeException("nbScreens", "There is no layout defined for this number of screens.");
            }
            _tableLayoutLeft.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
        }

        /// <summary>
        /// Same as changeLayoutLeft but for the right table, which allows 0, 1 or 2 screens stacked
        /// in one column.
        /// </summary>
        private void changeLayoutRight(int nbScreens)
        {
            _tableLayoutRight.Controls.Clear();
            _tableLayoutRight.ColumnStyles.Clear();
            _tableLayoutRight.RowStyles.Clear();

            switch (nbScreens)
            {
                case 0:
                    _tableLayoutRight.ColumnCount = 0;
                    _tableLayoutRight.RowCount = 0;
                    break;
                case 1:
                    _tableLayoutRight.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    _tableLayoutRight.ColumnCount = 1;
                    _tableLayoutRight.RowStyles.Add(new RowStyle(SizeType.Percent, 100));
                    _tableLayoutRight.RowCount = 1;
                    break;
                case 2:
                    _tableLayoutRight.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
                    _tableLayoutRight.ColumnCount = 1;
                    _tableLayoutRight.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutRight.RowStyles.Add(new RowStyle(SizeType.Percent, 50));
                    _tableLayoutRight.RowCount = 2;
                    break;
                default:
                    throw new ArgumentOutOfRangeException("nbScreens", "There is no layout defined for this number of screens.");
            }
            _tableLayoutRight.GrowStyle = TableLayoutPanelGrowStyle.FixedSize;
        }

        /// <summary>
        /// Vergleichsfunktion, welche für Sortierung der StatScreens nach Position verwendet wird.
        /// </summary>
        /// <param name="left">Erstes Objekt der Vergleichsopeation</param>
        /// <param name="right">Zweites Objekt der Vergleichsopeation</param>
        /// <returns> 0 wenn left gleich right, -1 wenn left vor right sortiert ist und 1 wenn right vor left sortiert ist.</returns>
        private int compareStatScreensByPosition(StatScreen left, StatScreen right)
        {
            if (left.Position < right.Position) return -1;
            if (left.Position > right.Position) return 1;
            return 0;
        }

        /// <summary>
        /// Vergleichsfunktion, welche für Sortierung der StatScreens anhand der Position in GroupBoxen verwendet wird.
        /// </summary>
        /// <param name="left">Erstes Objekt der Vergleichsopeation</param>
        /// <param name="right">Zweites Objekt der Vergleichsopeation</param>
        /// <returns> 0 wenn left gleich right, -1 wenn left vor right sortiert ist und 1 wenn right vor left sortiert ist.</returns>
        private int compareStatScreenBoxByPosition(GroupBox left, GroupBox right)
        {
            // Compares the StatScreen held as the first child of each group box, in ascending
            // Position. List.Sort is not stable, so boxes with equal Positions can change their
            // relative order.
            if (((StatScreen)left.Controls[0]).Position < ((StatScreen)right.Controls[0]).Position) return -1;
            if (((StatScreen)left.Controls[0]).Position > ((StatScreen)right.Controls[0]).Position) return 1;
            return 0;
        }

        /// <summary>
        /// Rebuilds the print engine's object list from scratch. Screens from the right table are
        /// added before those from the left, and each table keeps its Position order. It is called
        /// after every add and every remove, so printing always matches what is displayed.
        /// </summary>
        private void fillPrintEngine()
        {
            PrintEngine.clearPrintObjects();
            if (_tableLayoutRight.Controls.Count > 0)
            {
                foreach (Control c in _tableLayoutRight.Controls)
                {
                    PrintEngine.AddPrintObject((StatScreen)c.Controls[0]);
                }
            }
            if (_tableLayoutLeft.Controls.Count > 0)
            {
                foreach (Control c in _tableLayoutLeft.Controls)
                {
                    PrintEngine.AddPrintObject((StatScreen)c.Controls[0]);
                }
            }
        }

        /// <summary>
        /// Wraps the new screen in a CustomGroupBox titled with the mode's resource text, merges it
        /// with the boxes already in the target table, sorts all of them by Position, rebuilds the
        /// grid for the new count and adds them back. Only after this succeeds are the mode bit and
        /// check mark set. On an exception, a message is shown, and the print engine and panel
        /// states are refreshed anyway.
        /// </summary>
        private void addToTableLayout(StatsDisplayMode mode, StatScreen ctrl, bool doReloadSettings)
        {
            try
            {
                // Data screens go to the right table, and all other modes go to the left table.
                if (mode == StatsDisplayMode.Data)
                {
                    List<GroupBox> sortedGroupBoxes = new List<GroupBox>(_tableLayoutRight.Controls.Count);

                    foreach (Control c in _tableLayoutRight.Controls)
                    {
                        sortedGroupBoxes.Add((GroupBox)c);
                    }

                    var groupBox = new CustomGroupBox();
                    // removeFromTableLayout later finds this box by its title, so the title must
                    // stay equal to this resource text.
                    groupBox.Text = Program.Resource.GetString("S_StatisticsModule_cb" + mode.ToString() + "_Text", Program.Culture);
                    groupBox.Font = Program.StandardFont;
                    groupBox.Dock = DockStyle.Fill;
                    groupBox.Controls.Add(ctrl);

                    sortedGroupBoxes.Add(groupBox);
                    sortedGroupBoxes.Sort(new Comparison<GroupBox>(compareStatScreenBoxByPosition));

                    // The list holds the only references while changeLayoutRight clears the table.
                    // A third Data screen makes changeLayoutRight throw before anything is added
                    // back, and the mode is then not marked as shown.
                    changeLayoutRight(sortedGroupBoxes.Count);
                    foreach (Control c in sortedGroupBoxes)
                    {
                        _tableLayoutRight.Controls.Add(c);
                    }
                }
                else
                {
                    List<GroupBox> sortedGroupBoxes = new List<GroupBox>(_tableLayoutLeft.Controls.Count);

                    foreach (Control c in _tableLayoutLeft.Controls)
                    {
                        sortedGroupBoxes.Add((GroupBox)c);
                    }

                    var groupBox = new CustomGroupBox();
                    groupBox.Text = Program.Resource.GetString("S_StatisticsModule_cb" + mode.ToString() + "_Text", Program.Culture);
                    groupBox.Font = Program.StandardFont;
                    groupBox.Dock = DockStyle.Fill;
                    groupBox.Controls.Add(ctrl);

                    sortedGroupBoxes.Add(groupBox);
                    sortedGroupBoxes.Sort(new Comparison<GroupBox>(compareStatScreenBoxByPosition));

                    changeLayoutLeft(sortedGroupBoxes.Count);
                    foreach (Control c in sortedGroupBoxes)
                    {
                        _tableLayoutLeft.Controls.Add(c);
                    }
                }

                // The menu item's index is taken as the log base 2 of the flag, following the
                // order addScreenItems used; for example, flag 2 gives index 1.
                IsModeDisplayed |= (uint)mode;
                ((ToolStripMenuItem)anzeigeToolStripMenuItem.DropDownItems[(int)Math.Log((uint)mode, 2.0)]).Checked = true;
            }
            catch (Exception exc)
            {
                // The message is shown, and execution continues to the refresh steps below.
                NotifyForm.Show(exc.Message + "\r\nUuuhhh... you're not supposed to see this. Look away! Now!");
            }
            // Runs whether or not adding succeeded, so the print list and panels match the table's
            // actual contents.
            fillPrintEngine();
            setPanelsCollapsedStatus(doReloadSettings);
        }

        /// <summary>
        /// Finds the mode's group box by comparing its title with the mode's resource text,
        /// disposes it, clears the mode bit and unchecks its menu item, then rebuilds the grid from
        /// the boxes that remain. If no title matches, the grid is rebuilt with the same boxes and
        /// the mask is left unchanged.
        /// </summary>
        private void removeFromTableLayout(StatsDisplayMode mode, bool doReloadSettings)
        {
            if (mode == StatsDisplayMode.Data)
            {
                // The controls are copied first because changeLayoutRight clears the table before
                // they are added back.
                List<Control> sortedGroupBoxes = new List<Control>(_tableLayoutRight.Controls.Count);

                foreach (Control c in _tableLayoutRight.Controls)
                {
                    sortedGroupBoxes.Add(c);
                }
                foreach (Control c in sortedGroupBoxes)
                {
                    if (((CustomGroupBox)c).Text == Program.Resource.GetString("S_StatisticsModule_cb" + mode.ToString() + "_Text", Program.Culture))
                    {
                        // The loop stops right after Remove, because continuing to enumerate a
                        // List after changing it throws InvalidOperationException.
                        sortedGroupBoxes.Remove(c);
                        // Disposing the group box also disposes the StatScreen it contains.
                        c.Dispose();
                        IsModeDisplayed &= ~((uint)mode);
                        ((ToolStripMenuItem)anzeigeToolStripMenuItem.DropDownItems[(int)Math.Log((uint)mode, 2.0)]).Checked = false;
                        break;
                    }
                }

                changeLayoutRight(sortedGroupBoxes.Count);
                foreach (Control c in sortedGroupBoxes)
                {
                    _tableLayoutRight.Controls.Add(c);
                }
            }
            else
            {
                List<Control> sortedGroupBoxes = new List<Control>(_tableLayoutLeft.Controls.Count);

                foreach (Control c in _tableLayoutLeft.Controls)
                {
                    sortedGroupBoxes.Add(c);
                }
                foreach (Control c in sortedGroupBoxes)
                {
                    if (((CustomGroupBox)c).Text == Program.Resource.GetString("S_StatisticsModule_cb" + mode.ToString() + "_Text", Program.Culture))
                    {
                        sortedGroupBoxes.Remove(c);
                        c.Dispose();
                        IsModeDisplayed &= ~((uint)mode);
                        ((ToolStripMenuItem)anzeigeToolStripMenuItem.DropDownItems[(int)Math.Log((uint)mode, 2.0)]).Checked = false;
                        break;
                    }
                }

                // The remaining boxes are still in the same order as before, so no new sort is
                // needed.
                changeLayoutLeft(sortedGroupBoxes.Count);
                foreach (Control c in sortedGroupBoxes)
                {
                    _tableLayoutLeft.Controls.Add(c);
                }
            }
            fillPrintEngine();
            setPanelsCollapsedStatus(doReloadSettings);
        }

        #region Print
        /// <summary>
        /// Die angezeigten Statistiken als PDF-Datei speichern
        /// </summary>
        private void pdfErstellenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Asks for a target file, starting in the last export directory or on the desktop,
            // then remembers the chosen directory and writes the PDF. With OverwritePrompt off,
            // choosing an existing file gives no warning.
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.RestoreDirectory = true;
            sfd.AddExtension = true;
            sfd.AutoUpgradeEnabled = true;
            sfd.CheckFileExists = false;
            sfd.CheckPathExists = true;
            sfd.OverwritePrompt = false;
            if (NormeZo.Properties.Settings.Default.PdfExportDirectory != null && NormeZo.Properties.Settings.Default.PdfExportDirectory.Length > 0)
            {
                sfd.InitialDirectory = NormeZo.Properties.Settings.Default.PdfExportDirectory;
            }
            else
            {
                sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            }

            // Builds "ClientName - Type - year-month-day_hour-minute.pdf" with two-digit month,
            // day, hour and minute; for example, month 3 and minute 7 appear as 03 and 07.
            var filename = string.Format("{8} - {7} - {0}-{1:00}-{2:00}_{3:00}-{4:00}.{6}",
                            Session.StartTime.Year,
                            Session.StartTime.Month,
                            Session.StartTime.Day,
                            Session.StartTime.Hour,
                            Session.StartTime.Minute,
                            Session.StartTime.Second,
                            "pdf",
                            Session.Type, Session.ClientName);

            sfd.FileName = filename;

            // Cancelling leaves the settings and the file untouched.
            if (sfd.ShowDialog() != DialogResult.OK)
            {
                return;
            }

            filename = sfd.FileName;
            // Only the directory is stored, and it is saved right away so the next export starts
            // there.
            NormeZo.Properties.Settings.Default.PdfExportDirectory = System.IO.Path.GetDirectoryName(filename);
            NormeZo.Properties.Settings.Default.Save();


            printPdf(filename);
            System.Diagnostics.Trace.WriteLine(string.Format("{0}: pdfErstellenToolStripMenuItem_Click 999", DateTime.Now));
            NotifyForm.Show(Resource.S_StatsModule_CreatePdfSuccessfully);
        }

        /// <summary>
        /// Writes every screen in the print engine into a Letter-size PDF. PdfPrintDocument raises
        /// PrintPage once per page until HasMorePages is false, and each page is stored as a 300
        /// dpi JPEG image.
        /// </summary>
        public void printPdf(string fileName)
        {
            PdfFileWriter.PdfDocument document = new PdfFileWriter.PdfDocument(PaperType.Letter, false, UnitOfMeasure.Inch, fileName); // Letter portrait
            var imageControl = new PdfFileWriter.PdfImageControl(); // Renders the PrintDoc pages to images for embedding in pdf
            imageControl.Resolution = 300;
            imageControl.SaveAs = SaveImageAs.Jpeg;
            ((PrintEngine as Printing.PrintEngineSingle))._printIndex = 0;
            seite = 0;
            var doc = new PdfPrintDocument(document, imageControl);
            doc.PrintPage += this.PrintPage;
            doc.SetMargins(1, 1, 1, 1); //   Print margins
            doc.PageCropRect = new RectangleF(0.95f, 0.95f, 6.6f, 9.1f); // Crop page
            doc.AddPagesToPdfDocument(); // Finally writes pages to pdf document
            doc.Dispose();
            document.CreateFile(); // Write the pdf document to disk
        }

        /// <summary>
        /// Eine einzelne Seite in den zur Verfügung gestellten Bildbereich rendern
        /// </summary>
        public void PrintPage(Object sender, PrintPageEventArgs e)
        {
            // Draws one page: a headline with the page number at the top, the engine's footer at
            // the bottom, the session data block, and then screens taken from _printIndex onward,
            // two per row, until one no longer fits. It then sets HasMorePages and advances seite.
            Rectangle printArea = e.MarginBounds;

            // Every call asks all print objects to fill fresh PrintElements, including those
            // already printed on earlier pages. Only the entries from _printIndex onward are
            // drawn.
            ArrayList screens = new ArrayList();

            foreach (Printing.IPrintable pObj in PrintEngine.PrintObjects)
            {
                Printing.PrintElement pElement = new Printing.PrintElement(pObj);
                screens.Add(pElement);
                pObj.Print(pElement);
            }

            Printing.PrintElement headline = new Printing.PrintElement(null);
            // The page number is seite + 1 because seite starts at 0.
            headline.AddText(Resource.S_StatsModule_PrintHeader + " " + (seite + 1));
            headline.AddHorizontalRule();
            headline.AddBlankLine();

            float headlineHeight = headline.CalculateHeight(PrintEngine, e.Graphics);
            headline.Draw(PrintEngine, printArea.Top, e.Graphics, printArea);

            // The footer's top is placed at the margin bottom minus its height, so the footer ends
            // exactly at the bottom margin.
            float footerHeight = PrintEngine.Footer.CalculateHeight(PrintEngine, e.Graphics);
            PrintEngine.Footer.Draw(PrintEngine, printArea.Bottom - footerHeight, e.Graphics, printArea);

            // The area for screens is the margin area minus the headline and footer. For example,
            // a margin height of 900 with a 60-high headline and a 40-high footer gives an area
            // 800 high that starts 60 below the top margin.
            Rectangle screensArea = new Rectangle(printArea.Left,
                                    (int)(printArea.Top + headlineHeight),
                                    printArea.Width,
                                    (int)(printArea.Height - footerHeight - headlineHeight));

            float screensPosition = screensArea.Top; // Verschiebung der Bildschirmausgabe

            Printing.PrintElement data = new Printing.PrintElement(null);
            // The client, measurement time (in "G" format) and session type are repeated on every
            // page, above the screens.
            data.AddData(Resource.S_StatsModule_Client, "[FullClientName], " + Resource.S_StatsModule_Geb + " [ClientBirthday]");
            data.AddData(Resource.S_StatsModule_MZP, (PrintEngine as Printing.PrintEngineSingle)._session.StartTime.ToString("G"));
            data.AddData(Resource.S_StatsModule_Type, (PrintEngine as Printing.PrintEngineSingle)._session.Type);
            data.AddBlankLine();
            data.Draw(PrintEngine, screensPosition, e.Graphics, screensArea);
            screensPosition += data.CalculateHeight(PrintEngine, e.Graphics);

            // Becomes true only when a screen does not fit on this page, which then requests
            // another page.
            bool continue_print = false;
            int count = 0;

            int pad = 10; // Padding between print element + sub-heading in pt
            // A width of 610 with pad 10 gives half-width cells of 300. Because fullheight equals
            // halfwidth, the default cells are square.
            int halfwidth = (screensArea.Width - pad) / 2; // Half width of the PrintArea
            int fullheight = halfwidth; // Default height of the PrintArea (if PrintElement doesn't specify)
            bool left_print = true; // Print next screen on left?
            while ((PrintEngine as Printing.PrintEngineSingle)._printIndex < screens.Count) // printIndex keeps track of which screen we're on
            {

                Printing.PrintElement pObj = (Printing.PrintElement)screens[(PrintEngine as Printing.PrintEngineSingle)._printIndex];
                // Get the string height of the sub-heading
                SizeF subheadingsize = e.Graphics.MeasureString(pObj.Name, PrintEngine.PrintFont);
                // Each screen is placed below its subheading, offset by the subheading's height
                // plus a third of pad.
                Rectangle screenArea = new Rectangle(screensArea.Left,
                                        (int)(screensPosition + subheadingsize.Height + pad / 3f),
                        halfwidth, fullheight);
                // A right-column screen starts halfwidth + pad to the right; with a left edge of
                // 100 and halfwidth 300, that is x = 410.
                if (left_print == false) // Screen is on the right
                    screenArea.X += halfwidth + pad;

                // A positive height means the element sets its own height, so it spans the full
                // width. If a left-column element is waiting in the current row, the position
                // first moves down one row. Setting left_print to false makes the row advance
                // after drawing, and the toggle at the end of the loop starts the next screen on
                // the left.
                float f = pObj.CalculateHeight(PrintEngine, e.Graphics);
                if (f > 0) // Overrides
                {
                    if (left_print == false) // A left element still occupies this row
                    {
                        // pad / 3 is integer division and gives 3, while the Y position uses pad /
                        // 3f.
                        screensPosition += subheadingsize.Height + (pad / 3) + fullheight + pad;
                        screenArea.Y = (int)(screensPosition + subheadingsize.Height + pad / 3f);
                    }
                    left_print = false;
                    screenArea.X = screensArea.Left;
                    screenArea.Width = screensArea.Width;
                    screenArea.Height = (int)f;
                }
                // A screen is deferred to the next page when its bottom plus pad would pass the
                // area's bottom. The count != 0 condition makes sure every page prints at least
                // one screen, so a screen taller than a page is still drawn alone instead of being
                // deferred forever.
                if (screensPosition + subheadingsize.Height + (pad / 3) + screenArea.Height + pad > screensArea.Bottom && count != 0) // if you're past the bottom of the print area, try the next page
                {
                    continue_print = true;
                    break;
                }
                // PrintFont is shared engine state. It is switched to the subheading font only for
                // the name and restored to the text font before the screen is drawn.
                PrintEngine.PrintFont = (PrintEngine as Printing.PrintEngineSingle)._subHeadlineFont;
                e.Graphics.DrawString(pObj.Name, PrintEngine.PrintFont, PrintEngine.PrintBrush, screenArea.Left, screensPosition);
                PrintEngine.PrintFont = (PrintEngine as Printing.PrintEngineSingle)._textFont;
                pObj.DrawScaled(PrintEngine, screensPosition, e.Graphics, screenArea);
                // The position moves down only after a right-column or full-width element, so a
                // left screen and the right screen next to it share the same top.
                if (left_print == false)
                    screensPosition += subheadingsize.Height + (pad / 3) + screenArea.Height + pad;
                (PrintEngine as Printing.PrintEngineSingle)._printIndex++;
                count++;
                left_print = !left_print;
            }
            e.HasMorePages = continue_print;
            // The counter advances once per page drawn.
            seite++;
        }
        /// <summary>
        /// Eine Vorschau der zu druckenden Seiten anzeigen
        /// </summary>
        private void vorschauToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Uses the print objects last set by fillPrintEngine, so the preview follows the
            // screens currently displayed.
            PrintEngine.ShowPreview();
        }
        /// <summary>
        /// Die Einstellungen für die zu druckenden Seiten anzeigen (nicht den Drucken-Dialog!)
        /// </summary>
        private void seiteneinstellungenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            PrintEngine.ShowPageSettings();
        }
        /// <summary>
        /// Dem Benutzer einen Druckdialog anzeigen
        /// </summary>
        private void druckenToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            PrintEngine.ShowPrintDialog();
        }
        #endregion

        /// <summary>
        /// Saves the window geometry, splitter distance and shown-mode mask to the settings, then
        /// disposes all child controls and logs the managed memory still in use.
        /// </summary>
        private void StatsDisplay_FormClosing(object sender, FormClosingEventArgs e)
        {

            // When the window is not Normal (maximized or minimized), RestoreBounds supplies its
            // normal size and position instead.
            NormeZo.Properties.Settings.Default.SM_SDBounds = WindowState == FormWindowState.Normal ? Bounds : RestoreBounds;
            NormeZo.Properties.Settings.Default.SM_SDStartPosition = StartPosition;
            NormeZo.Properties.Settings.Default.SM_SDLocation = WindowState == FormWindowState.Normal ? Location : RestoreBounds.Location;
            NormeZo.Properties.Settings.Default.SM_SDSplitterDistance = splitContainer1.SplitterDistance;

            // Rebuilds the mask one flag at a time, for as many powers of two as the enum has
            // values, so bits outside that range are not saved. For example, a mask of 5 with at
            // least three modes is saved as 5.
            uint lastScreens = 0;

            for (int i = 0; i < Enum.GetValues(typeof(StatsDisplayMode)).Length; i++)
            {
                uint curValue = (uint)Math.Pow(2, i);
                if ((IsModeDisplayed & curValue) > 0)
                {
                    lastScreens |= curValue;
                }
            }

            NormeZo.Properties.Settings.Default.SM_SDScreens = lastScreens;
            NormeZo.Properties.Settings.Default.Save();

            // Disposing a control removes it from its parent's Controls collection, so index 0
            // always holds the next control, and the count reaches 0.
            while (Controls.Count > 0)
            {
                Controls[0].Dispose();
            }

            try { GC.WaitForFullGCComplete(); } catch (NotImplementedException) { } // Mono has no full-GC notification

            // Passing true forces a collection before measuring, so the logged value reflects
            // memory that is still reachable.
            var startMemory = GC.GetTotalMemory(true);

            System.Diagnostics.Trace.WriteLine(string.Format("{0}: Closing StatsDisplay {1}, Memory used: {2}", DateTime.Now, Text, startMemory));
        }

        private void StatsDisplay_Resize(object sender, EventArgs e)
        {
            // Maximize is intercepted and turned back into a Normal window, alternating between
            // two sizes. The first time, the window covers the client size minus 42 px at the
            // origin; the next time, it returns to the bounds saved at the last ResizeBegin, or to
            // the bounds before the first maximize when none were saved.
            if (WindowState == FormWindowState.Maximized)
            {
                if (_windowMaximized == false)
                {
                    // RestoreBounds is stored only when no bounds were saved by a ResizeBegin.
                    if (_savedBoundsRectangle.IsEmpty)
                        _savedBoundsRectangle = RestoreBounds;
                    Bounds = new Rectangle(0, 0,
                        this.ClientRectangle.Size.Width,
                        this.ClientRectangle.Size.Height - 42);

                    _windowMaximized = !_windowMaximized;
                    // Setting WindowState back to Normal raises Resize again, but the state is
                    // then no longer Maximized, so this handler does nothing on that call.
                    WindowState = FormWindowState.Normal;
                }
                else
                {
                    Bounds = _savedBoundsRectangle;
                    _windowMaximized = !_windowMaximized;
                    WindowState = FormWindowState.Normal;
                }
            }


        }

        /// <summary>
        /// Captures the bounds before each user resize or move, and the second maximize returns to
        /// them.
        /// </summary>
        private void StatsDisplay_ResizeBegin(object sender, EventArgs e)
        {
            _savedBoundsRectangle = this.Bounds;
        }

        /// <summary>
        /// Disposes the form once it has closed and then forces a garbage collection.
        /// </summary>
        private void StatsDisplay_FormClosed(object sender, FormClosedEventArgs e)
        {
            this.Dispose();
            GC.Collect();
        }

        /// <summary>
        /// Disposes the children of both tables, each inside its own block that ignores exceptions.
        /// It then clears and releases the print engine, disposes the tables and zoom menu, and
        /// drops the session reference before the designer components and the base form are
        /// disposed.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                try
                {
                    if (_tableLayoutRight != null)
                    {
                        for (int i = 0; i < _tableLayoutRight.Controls.Count; i++)
                        {
                            Control c = Controls[i];
                            for (int j = 0; j < c.Controls.Count; j++)
                            {
                                Control s = c.Controls[j];
                                if (s.GetType() == typeof(NormeZo.StatsDisplay))
                                {
                                    s.Dispose();
                                    s = null;
                                }
                            }
                            c.Dispose();
                            c = null;
                        }
                        _tableLayoutRight.Dispose();
                    }
                }
                catch { }
                try
                {
                    if (_tableLayoutLeft != null)
                    {
                        for (int i = 0; i < _tableLayoutLeft.Controls.Count; i++)
                        {
                            Control c = Controls[i];
                            for (int j = 0; j < c.Controls.Count; j++)
                            {
                                Control s = c.Controls[j];
                                if (s.GetType() == typeof(NormeZo.StatsDisplay))
                                {
                                    s.Dispose();
                                    s = null;
                                }
                            }
                            c.Dispose();
                            c = null;
                        }
                        _tableLayoutLeft.Dispose();
                    }
                }
                catch { }
                // Setting the engine to null makes any later Dispose call skip this block.
                if (PrintEngine != null)
                {
                    PrintEngine.clearPrintObjects();
                    PrintEngine.Dispose();
                    PrintEngine = null;
                }
                if (_tableLayoutLeft != null)
                {
                    _tableLayoutLeft.Dispose();
                }
                if (_tableLayoutRight != null)
                {
                    _tableLayoutRight.Dispose();
                }
                if (_tsmiZoom != null)
                {
                    _tsmiZoom.Dispose();
                }
                if (Session != null)
                {
                    Session = null;
                }
                try { GC.WaitForFullGCComplete(); } catch (NotImplementedException) { } // Mono has no full-GC notification
            }
            // components holds the ToolTip created in InitializeComponent.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the menu, split container and both tables, applies their settings from the
        /// form's resources, and connects the print-menu handlers and the form's closing and resize
        /// events. Panel2 is the fixed panel, so resizing the form changes only the left panel's
        /// width. The display and zoom drop-downs are filled later by the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StatsDisplay));
            this._tableLayoutLeft = new System.Windows.Forms.TableLayoutPanel();
            this.splitContainer1 = new System.Windows.Forms.SplitContainer();
            this._tableLayoutRight = new System.Windows.Forms.TableLayoutPanel();
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.anzeigeToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._tsmiZoom = new System.Windows.Forms.ToolStripMenuItem();
            this.druckenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.druckenToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.vorschauToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.seiteneinstellungenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pDFErstellenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.StatsDisplayToolTips = new System.Windows.Forms.ToolTip(this.components);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).BeginInit();
            this.splitContainer1.Panel1.SuspendLayout();
            this.splitContainer1.Panel2.SuspendLayout();
            this.splitContainer1.SuspendLayout();
            this.menuStrip1.SuspendLayout();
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
            // menuStrip1
            // 
            this.menuStrip1.BackColor = System.Drawing.SystemColors.Menu;
            resources.ApplyResources(this.menuStrip1, "menuStrip1");
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.anzeigeToolStripMenuItem,
            this._tsmiZoom,
            this.druckenToolStripMenuItem});
            this.menuStrip1.Name = "menuStrip1";
            // 
            // anzeigeToolStripMenuItem
            // 
            this.anzeigeToolStripMenuItem.Name = "anzeigeToolStripMenuItem";
            resources.ApplyResources(this.anzeigeToolStripMenuItem, "anzeigeToolStripMenuItem");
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
            this.pDFErstellenToolStripMenuItem});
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
            // pDFErstellenToolStripMenuItem
            // 
            this.pDFErstellenToolStripMenuItem.Name = "pDFErstellenToolStripMenuItem";
            resources.ApplyResources(this.pDFErstellenToolStripMenuItem, "pDFErstellenToolStripMenuItem");
            this.pDFErstellenToolStripMenuItem.Click += new System.EventHandler(this.pdfErstellenToolStripMenuItem_Click);
            // 
            // StatsDisplay
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.splitContainer1);
            this.Controls.Add(this.menuStrip1);
            this.DoubleBuffered = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "StatsDisplay";
            this.ShowIcon = false;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.StatsDisplay_FormClosing);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.StatsDisplay_FormClosed);
            this.ResizeBegin += new System.EventHandler(this.StatsDisplay_ResizeBegin);
            this.Resize += new System.EventHandler(this.StatsDisplay_Resize);
            this.splitContainer1.Panel1.ResumeLayout(false);
            this.splitContainer1.Panel2.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.splitContainer1)).EndInit();
            this.splitContainer1.ResumeLayout(false);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
