/*
 * A WinForms panel that shows one input connection's channels as rows of style controls and turns
 * user edits into change notifications for the graph windows. Manager must be set before
 * initializeGuiControlsFromManager runs. That method rebuilds the rows from the manager's channel
 * ids, optionally grouped under collapsible category buttons, and refills Properties with each
 * row's property object. Row controllers report edits through channelInputViewControllerEvent,
 * which updates two GraphStyleManager instances that track area indices and channel-to-area links,
 * then raises ChangedConnection. distributeProperties replays saved ViewProperties onto the
 * existing rows, and the recording methods lock and unlock the controls.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Helper;

namespace NormeZo.DeviceInput
{
    /// <summary>
    /// Illustrate the input data of one input connection, there may be more
    /// than one ExamEntryRow per input connection.
    /// </summary>
    public partial class InputDataConnectionView : UserControl
    {
        #region properties

        /// <summary>
        /// Determines the behaviour of shown graphs
        /// </summary>
        public enum ChangeMode
        {
            /// <summary>
            /// Carried in ChangedConnectionEventArgs by OnChangedConnection, so subscribers of
            /// ChangedConnection can tell which kind of edit happened and adjust their graphs
            /// accordingly.
            /// </summary>
            None = 0,
            ConnectionUsed = 1,
            NewBargraph = 2,
            ResetChannels = 3,
            NewColor = 4,
            SecondaryAxis = 5,
            ShowValue = 6,
            ChangeLineGraph = 7,
            NewNumerical = 8,
            DontShow = 9,
            NewLinegraph = 10,
            ReadyForMeasurement = 11,
            CategoryVisibilityChanged = 12,
        }

        /// <summary>
        /// Defines a delegate with this signature
        /// </summary>
        public delegate void ChangedConnectionEventHandler(object sender, ChangedConnectionEventArgs args);

        /// <summary>
        /// An instance of this input view is always linked with a connection manager (data and behavior)
        /// </summary>
        public InputDataConnectionManager Manager { get; set; }

        /// <summary>
        /// Signals that the data in the input view has changed, there will be a reaction in the trend forms 
        /// </summary>
        public event ChangedConnectionEventHandler ChangedConnection;

        /// <summary>
        /// Serializable snapshot of the connection's GUI state, used to load and save a preset and
        /// later replayed by distributeProperties.
        /// </summary>
        [Serializable]
        public class ViewProperties
        {
            /// <summary>
            /// After initializeGuiControlsFromManager this list holds the very Properties objects
            /// of the rows, so edits made on a row are visible here without any copying.
            /// </summary>
            public List<ChannelInputViewController.ViewProperties> ChannelPropertyList { get; internal set; } = new List<ChannelInputViewController.ViewProperties>();

            public ViewProperties() { }
            /// <summary>
            /// Copies the list reference, so both instances share one channel list and a change
            /// through either one shows in both; use Clone for an independent copy.
            /// </summary>
            public ViewProperties(ViewProperties other)
            {
                ChannelPropertyList = other.ChannelPropertyList;
                IsUsed = other.IsUsed;
                Name = other.Name;
            }
            public bool IsUsed { get; internal set; }
            public string Name { get; set; }

            /// <summary>
            /// Deep copy: every non-null channel entry is cloned, null entries are dropped, and a
            /// null list yields an empty one. For example, a list [a, null, b] becomes [clone of a,
            /// clone of b].
            /// </summary>
            internal virtual ViewProperties Clone()
            {
                Helper.Auxiliary.logprint(1, "InputDataConnectionView.ViewProperties.Clone 000 : " + this.Name);
                ViewProperties rs = new ViewProperties();
                rs.IsUsed = this.IsUsed;
                rs.Name = this.Name;
                rs.ChannelPropertyList = new List<ChannelInputViewController.ViewProperties>();
                if (this.ChannelPropertyList != null)
                {
                    foreach (ChannelInputViewController.ViewProperties icvProp in this.ChannelPropertyList)
                    {
                        if (icvProp != null) rs.ChannelPropertyList.Add(icvProp.Clone());
                    }
                }
                Helper.Auxiliary.logprint(1, "InputDataConnectionView.ViewProperties.Clone 999");
                return rs;
            }
        }

        /// <summary>
        /// Collect all properties for loading and saving
        /// </summary>
        public ViewProperties Properties { get; set; } = new ViewProperties();

        /// <summary>
        /// Xposition of channels
        /// </summary>
        public int XOffset { get; protected set; }
        /// <summary>
        /// Yposition of channels
        /// </summary>
        public int YOffset { get; protected set; }
        protected CheckBox _controlConnectionIsUsed;    //!< tell if connection is used, default = true;
        private TextBox _ctrlStatusMessage;             //!< info text, populated from child classes

        /// <summary>
        /// The order of this list matches the order in which rows were built, and
        /// createIndexListOfUsedChannelsFromGUI reports positions in this list.
        /// </summary>
        private List<ChannelInputViewController> _channelInputControllerList = new List<ChannelInputViewController>(); //!< controller for each channel
        /// <summary>
        /// Line graphs and numerical displays get separate managers, so their indices are numbered
        /// independently and their tags differ, e.g. "P 1" versus "P N 1" for prefix "P".
        /// </summary>
        private GraphStyleManager _lineGraphManager = new GraphStyleManager(); //!< administration of number of linegraphs
        private GraphStyleManager _numericalManager = new GraphStyleManager(); //!< amdinistration of number of numericals
        private List<Label> _labelList = new List<Label>();
        /// <summary>
        /// -1 means the shared start color has not been captured yet;
        /// initializeGuiControlsFromManager sets it on its first run.
        /// </summary>
        private int _startColorIndex = -1;
        /// <summary>
        /// These widths are public and static, so a change affects every instance; here they space
        /// the header labels and size the category buttons.
        /// </summary>
        public static int xLabelNameLength = 230;
        public static int xComboGraphicStyleLength = 90;
        public static int xColorButtonLength = 40;
        public static int xcheckBtnSecondAxisLength = 50;
        public static int xcheckBtnShowValueLength = 50;
        /// <summary>
        /// Each button's Name is its category string, which is how clicks and distributeProperties
        /// find the rows belonging to it.
        /// </summary>
        private List<Button> _categoryButtonList = new List<Button>();
        #endregion

        #region constructor

        public InputDataConnectionView()
        {
            InitializeComponent();
            _ctrlStatusMessage.ForeColor = Color.Black;
            // Rows start below the status box; with the designer values this is 44 + 58 + 10 =
            // 112.
            YOffset = _ctrlStatusMessage.Location.Y + _ctrlStatusMessage.Height + 10;
            XOffset = 15;
        }
        #endregion

        #region method section

        /// <summary>
        /// Close the corresponding connection, override in childs
        /// </summary>
        public virtual void closeConnection()
        {
        }

        /// <summary>
        /// Text of the tab that shows this connection, override in childs
        /// </summary>
        public virtual string getTabName()
        {
            // Manager must already be assigned; the same prefix also starts every area tag built
            // by this view.
            return Manager.Prefix;
        }

        /// <summary>
        /// create controls of scales view after manager has been set
        /// </summary>
        public virtual void initializeGuiControlsFromManager()
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.initializeGuiControlsFromManager 000");
            // The channel list is cleared first because the loops below append one entry per row.
            this.Properties.Name = Manager.Prefix;
            this.Properties.IsUsed = this.Manager.IsUsed;
            this.Properties.ChannelPropertyList.Clear();

            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.initializeGuiControlsFromManager 010 : Name = " + this.Manager.Prefix);
            _controlConnectionIsUsed.Checked = this.Manager.IsUsed;
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.initializeGuiControlsFromManager 020 : Is used = {0}",this.Manager.IsUsed));

            // The five controls of every old row are taken off the panel before rebuilding, so
            // repeated calls do not stack duplicate controls.
            foreach (ChannelInputViewController cntrl in _channelInputControllerList)
            {
                this.Controls.Remove(cntrl._label);
                this.Controls.Remove(cntrl._cmbGraphicStyle);
                this.Controls.Remove(cntrl._btnColor);
                this.Controls.Remove(cntrl._chkSecondaryYAxis);
                this.Controls.Remove(cntrl._chkShowValue);
            }
            _channelInputControllerList.Clear();
            foreach (Button cd in _categoryButtonList)
            {
                this.Controls.Remove(cd);
            }
            _categoryButtonList.Clear();
            foreach (Label l in _labelList)
            {
                this.Controls.Remove(l);
            }

            // The first build records the shared static start color; every later rebuild writes
            // that value back, so each rebuild begins from the same
            // ChannelInputViewController._ixInitialColor.
            if (_startColorIndex == -1)
            {
                _startColorIndex = ChannelInputViewController._ixInitialColor;
            }
            else
            {
                ChannelInputViewController._ixInitialColor = _startColorIndex;
            }
            int yHeight = 17; // label height
            int xPos = XOffset;
            int yPos = YOffset;
            // Header labels appear only when the connection has channels. With defaults they sit
            // at y 112 and x 15 + 90 + 10 = 115 for color, 115 + 40 + 10 = 165 for the second axis
            // and 165 + 50 + 10 = 225 for the value.
            if (this.Manager.getUniqueChannelIdList().Count > 0)
            {
                xPos += xComboGraphicStyleLength + 10;
                Label lblColor = new Label() { Text = Resource.S_ChannelInputLabel_Color, Top = yPos, Left = xPos, Size = new Size(InputDataConnectionView.xColorButtonLength, yHeight) };
                Controls.Add(lblColor);
                _labelList.Add(lblColor);
                xPos += InputDataConnectionView.xColorButtonLength + 10;
                Label lblAxis = new Label() { Text = Resource.S_ChannelInputLabel_2ndAxis, Top = yPos, Left = xPos, Size = new Size(InputDataConnectionView.xcheckBtnSecondAxisLength, yHeight) };
                Controls.Add(lblAxis);
                _labelList.Add(lblAxis);
                xPos += InputDataConnectionView.xcheckBtnSecondAxisLength + 10;
                Label lblShowVal = new Label() { Text = Resource.S_ChannelInputLabel_Value, Top = yPos, Left = xPos, Size = new Size(InputDataConnectionView.xcheckBtnShowValueLength, yHeight) };
                Controls.Add(lblShowVal);
                _labelList.Add(lblShowVal);

            }
            // The first row or button starts one label height below the header, at 129 with the
            // default offsets.
            yPos += yHeight;
            xPos = XOffset;
            // each control has three lines with yHeight
            if (this.Manager.hasChannelCategories())
            {
                // An empty category gets no button, and its rows are placed directly. A non-empty
                // one adds a 17 pixel gap, puts a button 25 high (1.5 × 17 truncated) at e.g. y
                // 146, then moves 34 down so its first row starts at 180.
                foreach(string cat in this.Manager.getCategories())
                {
                    if (cat != "")
                    {
                        yPos += yHeight;
                        Button btn = new Button() { 
                            Location = new System.Drawing.Point(xPos, yPos),
                            Size = new System.Drawing.Size( InputDataConnectionView.xLabelNameLength, (int)(1.5*yHeight)),
                            Text = cat + " ▲",
                            Name = cat
                        };
                        btn.Click += new System.EventHandler(categoryButtonClick);
                        Controls.Add(btn);
                        _categoryButtonList.Add(btn);
                        yPos += 2*yHeight;
                    }
                    foreach (string idKey in this.Manager.getUniqueChannelIdListOfCategory(cat))
                    {
                        InputDataStorageChannel channel = this.Manager.getChannelByUniqueID(idKey);
                        ChannelInputViewController cntrl = new ChannelInputViewController(this);
                        // The row's controls start enabled or disabled from Manager.IsUsed, and
                        // the category string is kept on the row so buttons can find it later.
                        cntrl.create(channel, xPos, yPos, yHeight, this.Manager.IsUsed, cat);
                        cntrl.ChannelInputViewControllerEvent += new EventHandler<ChannelInputViewController.ChannelInputViewControllerEventArgs>(channelInputViewControllerEvent);
                        // Each row takes three label heights, 51 pixels, so rows sit at 180, 231,
                        // 282 and so on.
                        yPos += 3 * yHeight;

                        // add the controls
                        this.Controls.Add(cntrl._label);
                        this.Controls.Add(cntrl._cmbGraphicStyle);
                        this.Controls.Add(cntrl._btnColor);
                        this.Controls.Add(cntrl._chkSecondaryYAxis);
                        this.Controls.Add(cntrl._chkShowValue);
                        // Controller list and Properties list are filled in the same order,
                        // keeping their positions aligned.
                        _channelInputControllerList.Add(cntrl);
                        this.Properties.ChannelPropertyList.Add(cntrl.Properties);

                    }
                }

            }
            else
            {
                // Without categories every channel is stacked from y 129 in steps of 51, with no
                // buttons.
                foreach (string idKey in this.Manager.getUniqueChannelIdList())
                {
                    InputDataStorageChannel channel = this.Manager.getChannelByUniqueID(idKey);
                    ChannelInputViewController cntrl = new ChannelInputViewController(this);
                    cntrl.create(channel, xPos, yPos, yHeight, this.Manager.IsUsed, "");
                    cntrl.ChannelInputViewControllerEvent += new EventHandler<ChannelInputViewController.ChannelInputViewControllerEventArgs>(channelInputViewControllerEvent);
                    yPos += 3 * yHeight;

                    // add the controls
                    this.Controls.Add(cntrl._label);
                    this.Controls.Add(cntrl._cmbGraphicStyle);
                    this.Controls.Add(cntrl._btnColor);
                    this.Controls.Add(cntrl._chkSecondaryYAxis);
                    this.Controls.Add(cntrl._chkShowValue);
                    _channelInputControllerList.Add(cntrl);
                    this.Properties.ChannelPropertyList.Add(cntrl.Properties);

                }
            }
        }


        /// <summary>
        /// Category button has been clicked, set visibility of channels
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void categoryButtonClick(object sender, EventArgs e)
        {
            Button btn = (Button)sender;
            // The arrow is flipped and the text rebuilt from Name, so the label stays the plain
            // category followed by ▲ or ▼.
            if (btn.Text.Contains("▲")) btn.Text = btn.Name + " ▼";
            else if (btn.Text.Contains("▼")) btn.Text = btn.Name + " ▲";
            foreach(ChannelInputViewController cntrl in _channelInputControllerList)
            {
                // Each matching row inverts its own visibility instead of all rows getting one
                // shared state.
                if (btn.Name == cntrl.Properties.Category)
                {
                    cntrl.Visibility(!cntrl.IsVisible);
                }
            }
            // Positions are recomputed before subscribers are notified, so they react to the final
            // layout.
            setControlPositionsByCategoryVisibility();
            this.OnChangedConnection(ChangeMode.CategoryVisibilityChanged);
        }

        /// <summary>
        /// if some channels are made visible or invisible, so that the graphs have to be changed
        /// </summary>
        private void setControlPositionsByCategoryVisibility()
        {
            // Re-stacks everything from the first button's current Y: each button, then 34 down,
            // then 51 per visible row of its category. Example with button A at 146 and two
            // visible A rows: rows at 180 and 231, button B at 282. Hidden rows and rows whose
            // category has no button keep their position.
            int yHeight = 17; // label height
            int yPos = _categoryButtonList[0].Location.Y;
            foreach (Button btn in _categoryButtonList)
            {
                Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.setControlPositionsByCategoryVisibility 100          : button {0}  old yPos {1} new yPos:{2}",btn.Name, btn.Location.Y, yPos));
                btn.Location = new Point(btn.Location.X, yPos);
                yPos += 2*yHeight;
                foreach (ChannelInputViewController cntrl in _channelInputControllerList)
                {
                    Auxiliary.WriteLine(DebugLevel.InputDataHandling,
                        string.Format("InputDataConnectionView.setControlPositionsByCategoryVisibility 140      : cntrl {0,20}/{1,10}<->{5,10} vis:{4,5}",
                        cntrl.Properties.UserfriendlyName,
                        cntrl.Properties.Category,
                        cntrl._label.Location.Y,
                        yPos,
                        cntrl.IsVisible,
                        btn.Name
                        )
                    );
                    if (cntrl.Properties.Category == btn.Name && cntrl.IsVisible)
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.setControlPositionsByCategoryVisibility 150      : cntrl {0,20}/{1,10}       OLD yPos {2,5} NEW yPos:{3,5}",
                                        cntrl.Properties.UserfriendlyName,
                                        cntrl.Properties.Category,
                                        cntrl._label.Location.Y,
                                        yPos));
                        // yPos advances only for visible rows, so hidden rows leave no gap.
                        cntrl.setYLocation(yPos, yHeight);
                        yPos += 3*yHeight;
                    }
                }

                
            }
        }

        /// <summary>
        /// Tell the input connection, that the acquisition of test data is prepared
        /// </summary>
        public virtual void prepareRecording()
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.prepareRecording 000");
            // While recording is prepared the used checkbox and every row are disabled;
            // stopRecording turns them back on.
            _controlConnectionIsUsed.Enabled = false;
            foreach (ChannelInputViewController cntrl in _channelInputControllerList)
            {
                cntrl.setEnabled(false);
            }
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.prepareRecording 999");
        }

        /// <summary>
        /// Recording has started
        /// </summary>
        public virtual void startRecording()
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.startRecording 000");
            // do nothing
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.startRecording 999");
        }


        /// <summary>
        /// Shows that the recording has stopped
        /// </summary>
        public virtual void stopRecording()
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.stopRecording 000");
            // The checkbox is always re-enabled, but rows only when the connection is in use.
            _controlConnectionIsUsed.Enabled = true;
            // activate controls of channels if GUI enable has been given
            foreach (ChannelInputViewController cntrl in _channelInputControllerList)
            {
                cntrl.setEnabled(this.Manager.IsUsed);
            }
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.stopRecording 999");

        }

        /// <summary>
        /// create the current connection from storage object
        /// </summary>
        /// <param name="inputDataStorage"></param>
        internal void createChannelListFromStorage(InputDataStorage inputDataStorage)
        {
            this.Manager.createInitialChannelListFromStorage(inputDataStorage);
        }

        /// <summary>
        /// Create the current connection from the connection data of the GUI
        /// </summary>
        /// <returns></returns>
        internal virtual InputDataStorageChannelList createUsedChannelListFromGUI()
        {
            // The checkbox state is copied into the manager first because
            // createIndexListOfUsedChannelsFromGUI returns an empty list whenever Manager.IsUsed
            // is false.
            this.Manager.IsUsed = _controlConnectionIsUsed.Checked;
            List<int> usedIndices = this.createIndexListOfUsedChannelsFromGUI();
            return this.Manager.createUsedChannelList(usedIndices);
        }

        /// <summary>
        /// collect all properties of this connection and its channels
        /// </summary>
        internal virtual void collectProperties()
        {
            // Only name and used flag are refreshed; channel entries are already the rows' own
            // property objects from the last build.
            this.Properties.Name = Manager.Prefix;
            this.Properties.IsUsed = _controlConnectionIsUsed.Checked;
        }

        /// <summary>
        /// distribute the properties to controls and the manager
        /// </summary>
        /// <param name="idcProperty"></param>
        internal virtual void distributeProperties(ViewProperties idcProperty)
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 000 : " + idcProperty.Name);
            // The saved used flag goes to Properties, the manager and the checkbox; setting
            // Checked to a different value raises CheckedChanged and so runs
            // controlConnectionIsUsed_CheckedChanged.
            this.Properties.IsUsed = this.Manager.IsUsed = idcProperty.IsUsed;
            _controlConnectionIsUsed.Checked = this.Manager.IsUsed;
            // remember the used names, only those shall be set in comboboxes
            SortedSet<string> usedAreaSet = new SortedSet<string>();
            // Collects the area tags of saved line-graph rows; the set keeps each tag once, so
            // each saved area gets recreated a single time below.
            foreach (ChannelInputViewController.ViewProperties cntrlProp in idcProperty.ChannelPropertyList)
            {
                if (cntrlProp.IsLinegraph)
                {
                    usedAreaSet.Add(cntrlProp.SelectedItemText);
                }
            }
            // now distribute properties
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.distributeProperties 020 : nb ChannelInputControllers: {0}", this._channelInputControllerList.Count));
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.distributeProperties 021 : nb idcProperty.ChannelPropertyList: {0}", idcProperty.ChannelPropertyList.Count));
            foreach (ChannelInputViewController cntrl in this._channelInputControllerList)
            {
                foreach (ChannelInputViewController.ViewProperties cntrlProp in idcProperty.ChannelPropertyList)
                {
                    // Rows and saved entries are matched by UniqueChannelId; saved entries with no
                    // row are ignored, and rows with no saved entry keep their current settings.
                    if (cntrl.Properties.UniqueChannelId == cntrlProp.UniqueChannelId)
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 100 : distribute property " + cntrlProp.UniqueChannelId);
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 101 : selected item " + cntrlProp.SelectedItemText);
                        cntrl.setNewColor(cntrlProp.LineColor, this.Manager.IsUsed);
                        cntrl._chkSecondaryYAxis.Checked = cntrlProp.DoUseSecondaryYAxis;
                        cntrl._chkShowValue.Checked = cntrlProp.DoShowValue;
                        if (cntrlProp.IsLinegraph)
                        {
                            if (cntrlProp.SelectedItemText != null)
                            {
                                // The first row naming an area recreates it: the tag leaves the
                                // set, NewItemText is set and the "new line graph" entry is
                                // selected. Later rows with the same tag no longer find it and
                                // just select the existing item. Example: rows A and B saved with
                                // "P 1" — A creates "P 1", B then selects it.
                                if (usedAreaSet.Contains(cntrlProp.SelectedItemText))
                                {
                                    Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 120 : " + cntrl.Properties.UniqueChannelId+" : new line graph");
                                    usedAreaSet.Remove(cntrlProp.SelectedItemText);
                                    foreach (string str in usedAreaSet)
                                    {
                                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 121 : remaining non existingitem " + str);
                                    }
                                    Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 122 : set NewItemText = " + cntrlProp.SelectedItemText);
                                    cntrl.NewItemText = cntrlProp.SelectedItemText; // will cause NewLinegraph
                                    cntrl._cmbGraphicStyle.SelectedItem = Resource.S_GraphicStyleNewLineGraph;

                                }
                                else
                                {
                                    Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 130 : " + cntrl.Properties.UniqueChannelId + " : set selected item >>>" + cntrlProp.SelectedItemText+"<<<");
                                    // Selection is by text, so the item has to be present in this
                                    // row's combobox already.
                                    cntrl._cmbGraphicStyle.SelectedItem = cntrlProp.SelectedItemText;
                                    foreach(string item in cntrl._cmbGraphicStyle.Items)
                                    {
                                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 131 : item in combobox >>>" + item + "<<<");
                                    }
                                    Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.distributeProperties 135 : selected item    >>>{0}<<<",cntrl._cmbGraphicStyle.SelectedItem));
                                }
                            }
                        }
                        else if (cntrlProp.IsNumerical)
                        {
                            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 200 : " + cntrl.Properties.UniqueChannelId + " : numerical ###");
                            // Numerical rows just select the saved item text; no numerical area is
                            // recreated here.
                            cntrl._cmbGraphicStyle.SelectedItem = cntrlProp.SelectedItemText;
                        }
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.distributeProperties 299 : has categories {0}", this.Manager.hasChannelCategories()));
                        if (this.Manager.hasChannelCategories())
                        {
                            Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.distributeProperties 300 : {0} : visibility={1} ",cntrl.Properties.UserfriendlyName, cntrlProp.IsVisible));
                            // Visibility comes from the saved entry, and the category button's
                            // arrow follows it, so with several rows in one category the last one
                            // processed decides the arrow.
                            cntrl.Visibility(cntrlProp.IsVisible);
                            Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.distributeProperties 301 : {0} : visibility={1} ", cntrl.Properties.UserfriendlyName, cntrl.IsVisible));
                            Button btn = _categoryButtonList.Find(delegate (Button b) { return b.Name == cntrl.Properties.Category; });
                            if (btn != null)
                            {
                                if (cntrlProp.IsVisible)
                                {
                                    btn.Text = btn.Name + " ▲";
                                }
                                else
                                {
                                    btn.Text = btn.Name + " ▼";
                                }
                            }
                        }
                        
                        // Only the first saved entry with a matching id is applied; later
                        // duplicates are skipped.
                        break;
                    }
                }

            }
            if (this.Manager.hasChannelCategories())
            {
                // Relayout runs once, after all rows have their saved visibility.
                setControlPositionsByCategoryVisibility();
            }

            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.distributeProperties 999");
        }

        /// <summary>
        /// can the given properties be used by this device
        /// </summary>
        /// <param name="prop"></param>
        /// <returns></returns>
        internal virtual bool isPropertiesPresetUsable(ViewProperties prop)
        {
            Auxiliary.logprint(DebugLevel.InputDataHandling, "InputDataConnectionView.isPropertiesPresetUsable 000 : " + prop.Name);
            // The base view accepts any preset; derived views can override this to reject one.
            return true;
        }

        /// <summary>
        /// tool to get the correct index from the space separated enties in the name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal int getIndexFromLineGraphAreaTag(string name)
        {
            // Inverse of getLineGraphAreaTag: for "P 3" with prefix "P" the prefix and space are
            // skipped, "3" is parsed and 2 returned. int.Parse throws FormatException when the
            // rest is not a number.
            return int.Parse(name.ToString().Substring(this.Manager.Prefix.Length + 1)) - 1;
        }

        /// <summary>
        /// tool to get the correct index from the space separated enties in the name
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        internal int getIndexFromNumericalAreaTag(string name)
        {
            // Inverse of getNumericalAreaTag: for "P N 3" with prefix "P", Substring(3) leaves "
            // 3", which int.Parse accepts despite the leading space, so 2 is returned.
            return int.Parse(name.ToString().Substring(this.Manager.Prefix.Length + 2)) - 1;
        }

        /// <summary>
        /// get an individual string for the plot area
        /// </summary>
        /// <param name="ixArea"></param>
        /// <returns></returns>
        internal string getLineGraphAreaTag(int ixArea)
        {
            // Zero-based index shown one-based: index 0 gives "P 1" for prefix "P".
            return string.Format("{0} {1}", this.Manager.Prefix, ixArea + 1);
        }

        /// <summary>
        /// conveniently get the number of plot areas
        /// </summary>
        /// <returns></returns>
        public int NbLineGraphs { get { return _lineGraphManager.NbElements; } }

        /// <summary>
        /// identify an area by its channel ID
        /// </summary>
        /// <param name="uniqueChannelID"></param>
        /// <returns></returns>
        internal string getLineGraphAreaTagByChannelId(string uniqueChannelID)
        {
            // The dictionary indexer throws KeyNotFoundException when the channel has no
            // line-graph link yet.
            return _lineGraphManager.getAreaTagByChannelId(uniqueChannelID);
        }

        /// <summary>
        /// get an individual string for the plot area
        /// </summary>
        /// <param name="ixArea"></param>
        /// <returns></returns>
        internal string getNumericalAreaTag(int ixArea)
        {
            return string.Format("{0} N {1}", this.Manager.Prefix, ixArea+1);
        }

        /// <summary>
        /// identify an area by its unique ID
        /// </summary>
        /// <param name="uniqueChannelID"></param>
        /// <returns></returns>
        internal string getNumericalAreaTagByChannelId(string uniqueChannelID)
        {
            return _numericalManager.getAreaTagByChannelId(uniqueChannelID);
        }
        /// <summary>
        /// returns the ChannelStyle of a unique channel
        /// </summary>
        /// <param name="uniqueID">The channel with this UniqueID will be returned</param>
        /// <returns>null if not found</returns>
        internal ChannelInputViewController getVisualPropertiesOfChannel(string uniqueID)
        {
            // Linear search over the rows; the first row with the id wins, and null means no row
            // has it.
            foreach (ChannelInputViewController cntrl in _channelInputControllerList)
            {
                if (cntrl.Properties.UniqueChannelId == uniqueID) return cntrl;
            }
            return null;
        }

        /// <summary>
        /// remove an area from memory and name list
        /// </summary>
        /// <param name="areaName"></param>
        internal void removeLinegraph(string areaName)
        {
            // The tag is removed from every row's combobox with _isInternal raised only for that
            // removal. Then it is parsed back to its index, so it must follow the
            // getLineGraphAreaTag format; the index and all channel links to that area are
            // dropped, which frees the index for reuse.
            foreach (ChannelInputViewController cntrl in this._channelInputControllerList)
            {
                cntrl._isInternal = true;
                cntrl._cmbGraphicStyle.Items.Remove(areaName);
                cntrl._isInternal = false;
            }
            int ixArea = this.getIndexFromLineGraphAreaTag(areaName);
            this._lineGraphManager.removeElement(ixArea, areaName);
        }
        #endregion

        #region eventhandling

        /// <summary>
        /// the connection has been checked / unchecked
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected virtual void controlConnectionIsUsed_CheckedChanged(object sender, EventArgs e)
        {
            // The checkbox drives the manager, and every row's enabled state follows the manager's
            // flag before the change is announced.
            this.Manager.IsUsed = _controlConnectionIsUsed.Checked;
            foreach (ChannelInputViewController cntrl in this._channelInputControllerList)
            {
                cntrl.setEnabled(this.Manager.IsUsed);
            }

            OnChangedConnection(ChangeMode.ConnectionUsed);
            this.setStatusMessage();
        }

        /// <summary>
        /// find out all used channels
        /// </summary>
        /// <returns></returns>
        protected virtual List<int> createIndexListOfUsedChannelsFromGUI()
        {
            // Returns positions in _channelInputControllerList, not channel ids; e.g. rows 0 and 2
            // marked used give [0, 2], and an unused connection always gives an empty list.
            List<int> retVal = new List<int>();
            if (!this.Manager.IsUsed) return retVal;
            for (int ix = 0; ix < this._channelInputControllerList.Count; ix++)
            {
                if (this._channelInputControllerList[ix].Properties.IsUsed)
                {
                    retVal.Add(ix);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Signals a configuration change of the connection. May be notified to the calling Tab
        /// </summary>
        /// <param name="mode"></param>
        protected void OnChangedConnection(ChangeMode mode)
        {
            // With no subscribers nothing is raised and the status text is not refreshed here;
            // otherwise the virtual setStatusMessage hook runs after the event.
            if (this.ChangedConnection != null)
            {
                Helper.Auxiliary.WriteLine(Helper.DebugLevel.InputDataHandling, "InputDataConnectionView.OnChangedConnection 000");
                this.ChangedConnection(this, new ChangedConnectionEventArgs(mode));
                this.setStatusMessage();

            }
        }

        /// <summary>
        /// update the status text
        /// </summary>
        protected virtual void setStatusMessage()
        {
        }

        protected void setStatusMessage(string message, Color color)
        {
            // Calls from a non-UI thread are marshalled with Invoke, which waits until the UI
            // thread has applied color and text.
            if(_ctrlStatusMessage.InvokeRequired)
            {
                _ctrlStatusMessage.Invoke(new MethodInvoker( () =>
                {
                    _ctrlStatusMessage.ForeColor = color;
                    _ctrlStatusMessage.Text = message;
                }));
            }
            else
            {
                _ctrlStatusMessage.ForeColor = color;
                _ctrlStatusMessage.Text = message;
            }
            
        }

        protected void setStatusMessage(string message)
        {
            // Defaults the text color to black.
            setStatusMessage(message, System.Drawing.Color.Black);
        }

        /// <summary>
        /// of value of a ChannelInputView has changed somehow
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void channelInputViewControllerEvent(object sender, ChannelInputViewController.ChannelInputViewControllerEventArgs e)
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 000");
            // Most edit types are passed straight on as a ChangeMode. NewLineGraph is handled by
            // newLineGraph, which raises its own notification. ChangeLineGraph and NewNumerical
            // update a GraphStyleManager first. Unknown types are only logged, and the status text
            // is refreshed in every case.
            switch (e.Type)
            {
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.NewColor:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 100 : new color");
                        OnChangedConnection(ChangeMode.NewColor);
                        break;
                    }
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.SecondaryYAxis:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 150 : secondary y axis");
                        OnChangedConnection(ChangeMode.SecondaryAxis);
                        break;
                    }
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.ShowValue:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 160 : show value");
                        OnChangedConnection(ChangeMode.ShowValue);
                        break;
                    }
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.NewLineGraph:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 200 : new line graph");
                        this.newLineGraph((ChannelInputViewController)sender); 
                        break;
                    }
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.ChangeLineGraph:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 300 : change line graph");
                        // The event's GraphIndex is turned into a tag, e.g. 1 to "P 2", and the
                        // channel's link is moved to that existing area.
                        this.setChannelLineGraphConnection(
                            ((ChannelInputViewController)sender).Properties.UniqueChannelId,
                            this.getLineGraphAreaTag(e.GraphIndex)
                        );
                        this.OnChangedConnection(ChangeMode.ChangeLineGraph);
                        break;
                    }
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.NewBargraph:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 400 : new bargraph");
                        OnChangedConnection(ChangeMode.NewBargraph);
                        break;
                    }
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.NewNumerical:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 400 : new numerical");
                        // Each new numerical request takes the lowest free numerical index and
                        // registers it before linking, e.g. with {0, 1} in use the channel goes to
                        // index 2, tag "P N 3".
                        int ixArea = this.getNewNumericalIndex();
                        this.addNumericalIndex(ixArea);
                        this.setChannelNumericalConnection(
                            ((ChannelInputViewController)sender).Properties.UniqueChannelId,
                            this.getNumericalAreaTag(ixArea)
                        );
                        this.OnChangedConnection(ChangeMode.NewNumerical);
                        break;
                    }
                case ChannelInputViewController.ChannelInputViewControllerEventArgs.EventType.DontShowChannel:
                    {
                        Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 400 : Dont Show Channel");
                        OnChangedConnection(ChangeMode.DontShow);
                        break;
                    }
                default:
                    Auxiliary.WriteLine("InputDataConnectionView.channelInputViewControllerEvent 400 : unknown type");
                    break;
            }
            setStatusMessage();
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.channelInputViewControllerEvent 999");
        }

        #endregion

        #region privates
        private void addLinegraphIndex(int ixGraph)
        {
            // Marks the index as taken so getNewLinegraphIndex will not hand it out again.
            this._lineGraphManager.AddIndex(ixGraph);
        }

        private void addNumericalIndex(int ixGraph)
        {
            this._numericalManager.AddIndex(ixGraph);
        }

        /// <summary>
        /// Get a new index (number) for a line graph to enlarge its name
        /// </summary>
        /// <returns></returns>
        private int getNewLinegraphIndex()
        {
            return this._lineGraphManager.getNewIndex();
        }

        /// <summary>
        /// Get a new index (number) for a numerical-display to enlarge its name
        /// </summary>
        /// <returns></returns>
        private int getNewNumericalIndex()
        {
            return _numericalManager.getNewIndex();
        }

        /// <summary>
        /// create a new plot area and put it in the list
        /// </summary>
        /// <param name="cntrl"></param>
        private void newLineGraph(ChannelInputViewController cntrl)
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.newLineGraph 000");
            string newAreaTag = null; // initial value
            int ixGraph = -1;
            // Null means the user chose a new line graph, so the lowest free index is used.
            // Otherwise distributeProperties supplied a saved tag whose index is parsed back, and
            // NewItemText is cleared so the next new-graph choice on this row takes the first
            // path.
            if (cntrl.NewItemText == null)
            {
                Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.newLineGraph 010 : new item text from outside == null");
                ixGraph = this.getNewLinegraphIndex();
                newAreaTag = this.getLineGraphAreaTag(ixGraph);
                Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.newLineGraph 011 : item text = {0}, ixGraph = {1}", newAreaTag, ixGraph));

            }
            else // new line graph has been inserted from outside, gui must be prepared
            {
                Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.newLineGraph 020 : new item text from outside == " + cntrl.NewItemText);
                ixGraph = this.getIndexFromLineGraphAreaTag(cntrl.NewItemText);
                newAreaTag = cntrl.NewItemText;
                cntrl.NewItemText = null;
                Auxiliary.WriteLine(DebugLevel.InputDataHandling, string.Format("InputDataConnectionView.newLineGraph 021 : item text = {0}, ixGraph = {1}", newAreaTag, ixGraph));
            } 
            // add the items to all comboboxes
            foreach (ChannelInputViewController cnt in this._channelInputControllerList)
            {
                Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.newLineGraph 050 : Add item=" + newAreaTag+" to combobox "+cnt.Properties.UniqueChannelId);
                // The tag is added to every row, the caller included, before the caller's
                // selection is set, so that selection finds the item.
                cnt._cmbGraphicStyle.Items.Add(newAreaTag);
            }
            // after adding item to all comboboxes, set the item in the calling one
            cntrl.setLineGraph(newAreaTag);

             // save in the private list
            this.addLinegraphIndex(ixGraph);

            // change the link of this connection in the manager
            this.setChannelLineGraphConnection(
                cntrl.Properties.UniqueChannelId,
                this.getLineGraphAreaTag(ixGraph));

            // Subscribers are told only after the area, its index and the caller's link all exist.
            OnChangedConnection(ChangeMode.NewLinegraph);
        }

        /// <summary>
        /// change the area of one line graph connection
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="areaTag"></param>
        private void setChannelLineGraphConnection(string channelId, string areaTag)
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView.setChannelLineGraphConnection 000");
            // Adds or replaces this channel's single line-graph link.
            _lineGraphManager.setAreaChannelConnection(channelId, areaTag);
        }

        /// <summary>
        /// change the area of one numerical display
        /// </summary>
        /// <param name="channelId"></param>
        /// <param name="areaTag"></param>
        private void setChannelNumericalConnection(string channelId, string areaTag)
        {
            Auxiliary.WriteLine(DebugLevel.InputDataHandling, "InputDataConnectionView. setChannelNumericalConnection 000");
            _numericalManager.setAreaChannelConnection(channelId, areaTag);
        }



        #endregion

        /// <summary>
        /// This server saves indices of graphs and to which graphs a channel belongs
        /// </summary>
        private class GraphStyleManager
        {
            #region property section

            /// <summary>
            /// Maps a unique channel id to the area tag it is drawn in; each channel has at most
            /// one link per manager.
            /// </summary>
            private Dictionary<string, string> _lineGraphConnectionList = new Dictionary<string, string>();
            /// <summary>
            /// Indices currently in use, kept sorted; a missing number is a free slot for
            /// getNewIndex.
            /// </summary>
            private SortedSet<int> _lineGraphNumberList = new SortedSet<int>();
            /// <summary>
            /// Index of area ID to area
            /// </summary>
            /// <param name="uniqueChannelID"></param>
            /// <returns></returns>
            internal string getAreaTagByChannelId(string uniqueChannelID)
            {
                // Throws KeyNotFoundException when the channel has no link in this manager.
                return this._lineGraphConnectionList[uniqueChannelID];
            }

            /// <summary>
            /// Searches for the first available number for a new graph
            /// </summary>
            /// <returns></returns>
            internal int getNewIndex()
            {
                // Returns the lowest free index, checking up to Max + 1. {0, 1, 3} gives
                // NbElements 4 and returns 2; {0, 1, 2} returns 3; an empty set has Max 0, so
                // NbElements is 1 and 0 is returned.
                for (int i = 0; i <= this.NbElements; i++)
                {
                    if (!this._lineGraphNumberList.Contains(i)) return i;
                }
                return -1; // error
            }

            /// <summary>
            /// remove this element from the list and all links that may exist
            /// </summary>
            /// <param name="ixElement"></param>
            /// <param name="areaName"></param>
            internal void removeElement(int ixElement, string areaName)
            {
                // Link keys are collected first and removed afterwards because a Dictionary cannot
                // be changed while it is being enumerated.
                this._lineGraphNumberList.Remove(ixElement);
                List<string> idList = new List<string>();
                foreach (KeyValuePair<string, string>knp in this._lineGraphConnectionList)
                {
                    if(knp.Value == areaName)
                    {
                        idList.Add(knp.Key);
                    }
                }
                foreach (string uniqueId in idList)
                {
                    this._lineGraphConnectionList.Remove(uniqueId);
                }
            }

            /// <summary>
            /// Number of line graphs currently in the list
            /// </summary>
            public int NbElements { get { return this._lineGraphNumberList.Max + 1; } }

            internal void AddIndex(int ixGraph)
            {
                // SortedSet ignores an index that is already present, so re-adding one has no
                // effect.
                this._lineGraphNumberList.Add(ixGraph);
            }
            #endregion

            #region method section

            internal void setAreaChannelConnection(string channelId, string areaTag)
            {
                Helper.Auxiliary.WriteLine(Helper.DebugLevel.InputDataHandling, "GraphStyleManager.changeConnection 500 : change connection list");
                // Upsert: a channel already linked is moved to the new area rather than getting a
                // second entry.
                if (this._lineGraphConnectionList.ContainsKey(channelId))
                {
                    Helper.Auxiliary.WriteLine(Helper.DebugLevel.InputDataHandling, "GraphStyleManager.changeConnection 510 : change " + channelId + " to " + areaTag);
                    this._lineGraphConnectionList[channelId] = areaTag;
                }
                else
                {
                    Helper.Auxiliary.WriteLine(Helper.DebugLevel.InputDataHandling, "GraphStyleManager.changeConnection 520 : add " + channelId + ", " + areaTag);
                    this._lineGraphConnectionList.Add(channelId, areaTag);
                }
            }

            #endregion

        }
    }
}
