/*
 * Main MDI window that hosts the client, reading, training, statistics and input-data module
 * windows, the options dialog and an import progress window, and owns the balance board device
 * manager. The constructor loads reference data and localizes the controls. OnHandleCreated checks
 * the database, loads the clients and creates the USB device manager bound to this window's
 * handle. Load then creates the module windows, links them, synchronizes clients and restores or
 * receives the active client. WndProc forwards every message to the device manager, whose arrival,
 * removal, time-out and calibration events return here and are marshalled to the UI thread;
 * database imports run on a BackgroundWorker, and closing saves the selected client and the
 * settings.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Diagnostics;
using System.Runtime.InteropServices;
using NormeZo.License;
using NormeZo.MbpDevice;
using NormeZo.ExternConnectors;
using Helper;
using NormeZo.Properties;

namespace NormeZo
{
    public class MainWindow : Form
    {
        /// <summary>
        /// Each module window is created in MainWindow_Load with this form as MDI parent.
        /// ClientModule is replaced by a new instance on network installs and after a database
        /// import, so other code should read the property each time rather than keep an old
        /// reference.
        /// </summary>
        public ImportProgress DatabaseImportProgress { get; private set; }
        public ClientModule ClientModule { get; private set; }
        public ReadModule ReadModule { get; private set; }
        public TrainingsModule TrainingsModule { get; private set; }
        public StatsModule StatisticsModule { get; private set; }
        /// <summary>
        /// Receives this window through its constructor; MainWindow_Load does not set its
        /// MdiParent.
        /// </summary>
        public InputDataModuleView InputDataModule { get; private set; }

        public Form OptionsDialog { get; private set; }

        /// <summary>
        /// Null until OnHandleCreated runs and again after Dispose, which is why WndProc uses a
        /// null-conditional call.
        /// </summary>
        public MbpDeviceManager BalanceBoard { get; private set; }

        public delegate void ActiveClientChangedEventHandler(object sender, TrainingsModule.ActiveClientChangedEventArgs args);

        /// <summary>
        /// Raised from the ActiveClient setter before the backing field changes, so a handler
        /// reading ActiveClient still gets the previous client; the event args carry both the old
        /// and the new value.
        /// </summary>
        public event ActiveClientChangedEventHandler ActiveClientChanged;

        /// <summary>
        /// Last window state seen by MainWindow_Resize. It is updated only on Normal-to-Maximized
        /// and Maximized-to-Normal transitions, so a trip through Minimized leaves it at its
        /// earlier value.
        /// </summary>
        private FormWindowState _MainWindowState;

        private Client _activeClient;

        // The current active client
        public Client ActiveClient
        {
            get => _activeClient;
            set
            {
                // The event fires on every assignment, including assigning the client that is
                // already active, because no equality check is made.
                ActiveClientChanged?.Invoke(this, new TrainingsModule.ActiveClientChangedEventArgs(_activeClient, value));
                _activeClient = value;
                // The title is rebuilt from the new value, so assigning null shows the no-client
                // text.
                SetTitle(value);
                Trace.WriteLine($"{DateTime.Now}: MainWindow.ActiveProband.set : {(_activeClient == null ? "No active client" : _activeClient.ToString())}");
            }
        }

        // Sets the title of the main window
        // If no client is passed, the title of the main window will be reset to nothing selected
        // (Be aware that this method will not close any of the module windows that may itself have a client selected)
        private void SetTitle(Client client)
        {
            // A null client gives the localized placeholder text; otherwise first and last name
            // are joined with a single space.
            string clientstr = (client != null) ? client.FirstName + " " + client.LastName : Program.Resource.GetString("S_MainWindow_ActiveClientText", Program.Culture);
            // Result, for example: main text, three spaces, Program.Version, an optional bracketed
            // connector state, then " - " and the client text.
            string title = Program.Resource.GetString("S_MainWindow_Text", Program.Culture) + "   " + Program.Version;
            // The bracketed suffix appears only while the connector is connected; IsLogging
            // chooses which of the two resource texts is used.
            if (Program.ConnectorToDiagnosticManager.IsConnected)
                title += " (" + (Program.ConnectorToDiagnosticManager.IsLogging ? Resource.S_WithDiagnosticManagerConnected : Resource.S_NotWithDiagnosticManagerConnected) + ")";
            title += " - " + clientstr;
            Text = title;
        }

        /// <summary>
        /// The process current directory at construction time, which is not necessarily the
        /// executable's folder if the program was started from elsewhere.
        /// </summary>
        public string WorkingDir { get; private set; }

        /// <summary>
        /// Built once by string concatenation, so a later change of the current directory does not
        /// move it.
        /// </summary>
        public string DbPath { get; private set; }

        /// <summary>
        /// When non-null at FormClosed, the trace log is copied here and any existing file is
        /// overwritten.
        /// </summary>
        public string traceLogCopyPath;

        private Guid WceusbshGUID = new Guid(0x25dbce51, 0x6c8f, 0x4a72, 0x8a, 0x6d, 0xb5, 0x4c, 0x2b, 0x4f, 0xc8, 0x35);
        private Guid UsbDevicesGuid = new Guid("a5dcbf10-6530-11d2-901f-00c04fb951ed");

        /// <summary>
        /// Set to true only as the last step of MainWindow_Load; an initialization failure returns
        /// earlier and leaves it false.
        /// </summary>
        public bool IsLoaded;

        /// <summary>
        /// Initializes the MainWindow
        /// </summary>
        public MainWindow()
        {
            // The reference list and the PRS table are loaded before InitializeComponent, so both
            // loads run before any control of this window exists.
            Trace.WriteLine($"{DateTime.Now}: BEGIN MainWindow()");

            //Initializing variables
            _MainWindowState = WindowState;

            // Initialize the directories

            WorkingDir = System.IO.Directory.GetCurrentDirectory();
            DbPath = WorkingDir + @"\database.fdb";

            // Setup the NormefenStarterService communicator

            NormefenStarterServiceCommunicator.init(@"SOFTWARE\Normefen\EvdeTia Pro\" + Program.ShortVersion, "MBP");

            //
            // Load the statistic script reference list
            //
            ScriptStatistics.readReference(WorkingDir + @"\data\reference.txt");

            //
            // Load the PRS table
            //
            PrsValue.readPrsTableFromResource();

            // Creates all controls and wires most event handlers; every control assignment below
            // depends on this call having run first.
            InitializeComponent();

            _btnDeviceInput.Text = Resource.S_MainWindow_btnInputData_Text;
            // The input-data button follows the service subscription license; the license dialog
            // can enable it later, but nothing in this class disables it again.
            _btnDeviceInput.Enabled = Program.License.IsServiceSubscriptionLicenseValid;

            // localize text elements
            _toolStripMainMenu.Text = Program.Resource.GetString("S_MainWindow__toolStripMainMenu_Text", Program.Culture);
            _btnModRead.Text = Program.Resource.GetString("S_MainWindow__btnModRead_Text", Program.Culture);
            _btnModTraining.Text = Resource.S_MainWindow_btnModTraining_Text;
            _btnModStats.Text = Program.Resource.GetString("S_MainWindow__btnModStats_Text", Program.Culture);
            _btnModClient.Text = Program.Resource.GetString("S_MainWindow__btnModClient_Text", Program.Culture);

            blaToolStripMenuItem.Text = Program.Resource.GetString("S_MainWindow_blaToolStripMenuItem_Text", Program.Culture);
            überlappendToolStripMenuItem.Text = Program.Resource.GetString("S_MainWindow_überlappendToolStripMenuItem_Text", Program.Culture);
            gestapeltToolStripMenuItem.Text = Program.Resource.GetString("S_MainWindow_gestapeltToolStripMenuItem_Text", Program.Culture);
            nebeneinanderToolStripMenuItem.Text = Program.Resource.GetString("S_MainWindow_nebeneinanderToolStripMenuItem_Text", Program.Culture);
            alleSchließenToolStripMenuItem.Text = Program.Resource.GetString("S_MainWindow_alleSchließenToolStripMenuItem_Text", Program.Culture);

            // Sets the initial title with the no-client text, which already reads
            // Program.ConnectorToDiagnosticManager, so that object must exist before this form is
            // built.
            SetTitle(null);

            _buttonQuickClient.Text = Program.Resource.GetString("S_MainWindow_QuickButtonClient", Program.Culture);
            _buttonQuickRead.Text = Program.Resource.GetString("S_MainWindow_QuickButtonReading", Program.Culture);
            _buttonQuickPrint.Text = Program.Resource.GetString("S_MainWindow_QuickButtonPrint", Program.Culture);
            _buttonQuickStatistics.Text = Program.Resource.GetString("S_MainWindow_QuickButtonStats", Program.Culture);

            _btnHelp.Text = Program.Resource.GetString("S_MainWindow_btnHelp", Program.Culture);
            _helpDropDown.Text = Program.Resource.GetString("S_MainWindow_btnHelp", Program.Culture);
            _btnInfo.Text = Program.Resource.GetString("S_MainWindow_ButtonInfo", Program.Culture);

            _toolStripButtonCalibrate.Text = Resource.S_MainWindow_Calibrate;
            fehlerDateiErzeugenToolStripMenuItem.Text = Resource.S_MainWindow_ErrorLog_Text;
            lizenzverwaltungToolStripMenuItem.Text = Resource.S_LicenseDlg_Title;

            optionsDialog.Text = Resource.S_Settings_Text;
            _btnOptions.Text = Resource.S_OptionsDialog_Text;

            // Load Text for Menu File
            toolStripDropDownButtonFile.Text = Resource.S_MainWindow_File;
            _databaseImportToolStripMenuItem.Text = Resource.S_MainWindow_ImportDatabase;
            _calibrationDataImportToolStripMenuItem.Text = Resource.S_MainWindow_ImportCalibrationData;
            end2.Text = Program.Resource.GetString("S_MainWindow_ButtonCloseApp", Program.Culture);


            // Order of following events is important because of NullReferenceExceptions
            splitter1.SplitPosition = Settings.Default.MW_gbQuick_Splitter;
            // Shows or hides the quick-button group box and its splitter according to the setting,
            // after the splitter position has been restored.
            SetQuickButtons();

            // The mouse-mode button is disabled and hidden, matching UseMouseMode = false set on
            // the device manager in OnHandleCreated.
            _tsbMouseMode.Enabled = false;
            _tsbMouseMode.Visible = false;

            // Hide outdated options button
            _tsbOptions.Enabled = false;
            // The developer options button stays wired to _tsbOptions_Click but cannot be reached
            // while disabled and hidden.
            _tsbOptions.Visible = false;

            // Activation of an MDI child triggers a check that pulls the child back inside the
            // client area.
            MdiChildActivate += MainWindow_MdiChildActivate;

            Trace.WriteLine($"{DateTime.Now}: END MainWindow()");
        }


        /// <summary>
        /// Is called when the window handle of the MainWindow was created.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnHandleCreated(EventArgs e)
        {
            // Runs when the window handle is created, which WinForms does before Load; if the
            // handle is recreated, this runs again and builds a new device manager.
            Trace.WriteLine($"{DateTime.Now}: MainWindow.OnHandleCreated 000");
            base.OnHandleCreated(e);
            // The wait cursor covers the database check and client loading and is reset at the
            // next Cursor.Current assignment.
            Cursor.Current = Cursors.WaitCursor;

            // The database is checked before the clients are loaded from it.
            DBManager.checkDB();

            // Load all known clients from the database
            Program.clientsDb_Initialize();

            Trace.WriteLine($"{DateTime.Now}: MainWindow.OnHandleCreated 100 : ClientDb initialized successfully");

            Cursor.Current = Cursors.Default;

            // The device manager is given this window's handle and receives its messages through
            // WndProc; the stable-sample-rate flag passed here can be changed later from
            // optionsDialog_Click.
            BalanceBoard = new MbpDeviceManagerUSB(Handle, Program.UseStableSampleRate);
            BalanceBoard.UseMouseMode = false;

            // These events may arrive on a non-UI thread; deviceArrived and deviceRemoved marshal
            // themselves with Invoke before touching controls.
            BalanceBoard.DeviceArrived += deviceArrived;
            BalanceBoard.DeviceRemoved += deviceRemoved;
            BalanceBoard.DataTimeOut += mbpDataTimeOut;

            Trace.WriteLine($"{DateTime.Now}: MainWindow.OnHandleCreated 300 : DeviceManager created (BalanceBoard) successfully");

            Trace.WriteLine($"{DateTime.Now}: MainWindow.OnHandleCreated 999");
        }

        /// <summary>
        /// On a data time-out the read module's calibration-circle drawing is attached to the
        /// device's NewData event, using the remove-then-add pair below.
        /// </summary>
        private void mbpDataTimeOut(object sender, EventArgs args)
        {
            Trace.WriteLine($"{DateTime.Now}: MainWindow.mbpDataTimeOut 000 : TIME OUT - TIME OUT - TIME OUT - TIME OUT - TIME OUT - TIME OUT");
            // drawCalibCircle is subscribed once, however many time-outs occur.
            BalanceBoard.NewData -= ReadModule.drawCalibCircle;
            BalanceBoard.NewData += ReadModule.drawCalibCircle;
        }




        protected override void WndProc(ref Message m)
        {
            // The base form handles the message first, then the device manager sees every message
            // of this window; the null-conditional skips messages that arrive before
            // OnHandleCreated creates the device manager or after Dispose clears it.
            base.WndProc(ref m);
            BalanceBoard?.WndProc(ref m);
        } // End WndProc

        public bool canOpenAnotherWindow()
        {
            // MdiChildren lists hidden children too, so the six windows that MainWindow_Load
            // attaches with MdiParent already use six of the fifteen places.
            return (MdiChildren.Length < 15);
        }

        #region GUIEvents

        /// <summary>
        /// MainWindow_Load passes true, so the license flag is not consulted at this point; the
        /// splash screen receives this window as its owner reference.
        /// </summary>
        private void showSplashScreen(bool isLicenseValid)
        {
            SplashScreen splash = new SplashScreen(3000, isLicenseValid, this);
            splash.Show();
        }

        private void processInitializationError(Exception e)
        {
            // TargetSite can be null, so the null-conditionals keep the log line from throwing
            // while the error is being reported.
            Trace.WriteLine($"{DateTime.Now}: !! Error initialising {e.TargetSite?.DeclaringType?.Name} in {e.TargetSite?.Name} !!");
            Trace.WriteLine($"\t-> {e.Message}");
            Trace.WriteLine($"\tShutting down...");

            // Tell the user what happend and shut down...
            NotifyForm.Show(Resource.S_MainWindow_ErrorInitializing);
            // Application.Exit is requested after the notice; each caller returns right
            // afterwards, so the remaining module windows are never created.
            Application.Exit();
        }

        // Initializing all sub modules
        private void MainWindow_Load(object sender, EventArgs e)
        {
            // SplashScreen
            showSplashScreen(true);

            // Load the OptionsDialog
            OptionsDialog = new OptionsDialog
            {
                MdiParent = this
            };
            // The options dialog is created outside any try block, so an exception here leaves
            // Load directly instead of going through processInitializationError.
            OptionsDialog.Hide();

            // Import Database Box
            try
            {
                // Each module window is created in its own try block; the first failure logs,
                // notifies, exits and returns, leaving the later module properties null.
                DatabaseImportProgress = new ImportProgress();
                DatabaseImportProgress.MdiParent = this;
                DatabaseImportProgress.Hide();
            }
            catch (Exception err)
            {
                processInitializationError(err);
                return;
            }

            // Client Module

            try
            {
                ClientModule = new ClientModule();
                ClientModule.MdiParent = this;
                ClientModule.Hide();
            }
            catch (Exception err)
            {
                processInitializationError(err);
                return;
            }

            // Read Module

            try
            {
                ReadModule = new ReadModule();
                ReadModule.MdiParent = this;
                // The read module is the only module window shown unconditionally at start;
                // splashScreenFades later toggles its visibility.
                ReadModule.Show();
            }
            catch (Exception err)
            {
                processInitializationError(err);
                return;
            }

            // Training

            try
            {
                TrainingsModule = new TrainingsModule();
                TrainingsModule.MdiParent = this;
                // The training and statistics windows are shown at start only if their settings
                // say so; otherwise they are created hidden and are shown later by their toolbar
                // buttons.
                if (Properties.Settings.Default.MW_ShowTrainingsModuleAtStart)
                    TrainingsModule.Show();
                else
                    TrainingsModule.Hide();
            }
            catch (Exception err)
            {
                processInitializationError(err);
                return;
            }

            // Statistics

            try
            {
                StatisticsModule = new StatsModule();
                StatisticsModule.MdiParent = this;
                if (Properties.Settings.Default.MW_ShowStatisticModuleAtStart)
                    StatisticsModule.Show();
                else
                    StatisticsModule.Hide();
            }
            catch (Exception err)
            {
                processInitializationError(err);
                return;
            }

            try
            {
                InputDataModule = new InputDataModuleView(this);
                // Both the subscription license and the start-up setting must hold; if either
                // fails, the window is created hidden.
                if (Program.License.IsServiceSubscriptionLicenseValid && Properties.Settings.Default.MW_ShowInputModuleAtStart)
                    InputDataModule.Show();
                else
                    InputDataModule.Hide();
            }
            catch (Exception err)
            {
                processInitializationError(err);
                return;
            }

            // Establish connections

            ClientModule.ConnectWithOtherModules();
            // Linking runs only after every module window exists; only the client, read and
            // training modules are linked here.
            ReadModule.ConnectWithOtherModules();
            TrainingsModule.ConnectWithOtherModules();

            // The first quick-button layout pass uses the group box size set by the designer and
            // the splitter.
            adjustQuickButtonSize(0);


            // Notify, that subscription is over
            if (Program.License.IsServiceSubscriptionValidAndAlreadyCanceled)
                NotifyForm.Show(string.Format(Resource.S_Program_SubscriptionEndWarning, NormeZo.License.LicenseManager.getRemainingDays(Program.License.SubscriptionEndDate), Program.License.SubscriptionEndDate.ToShortDateString()));

            // First contact comes before the full synchronization, which is called with true.
            Program.clientsDb_FirstContact();
            Program.clientsDb_Synchronize(true);

            // Without a device the calibrate button stays disabled and a notice is shown; with a
            // device, automatic calibration calls the click handler directly, just like a user
            // click.
            if (BalanceBoard.IsDevicePresent)
            {
                _toolStripButtonCalibrate.Enabled = true;
                if (Settings.Default.MW_DoAutomaticCalibration)
                    _toolStripButtonCalibrate_Click(this, e);
            }
            else
            {
                _toolStripButtonCalibrate.Enabled = false; // no calibration button because no device is connected
                NotifyForm.Show(Resource.S_DeviceManager_Notconnected);
            }

            // Notify, that Diagnostic Manager is not connected
            if (Program.ConnectorToDiagnosticManager.IsInstalled && !Program.ConnectorToDiagnosticManager.IsConnected)
                NotifyForm.Show(Resource.S_DiagnosticManager_InstalledButNotconnected);

            // Is client-selection given from diagnostic manager?
            if (Program.ConnectorToDiagnosticManager.IsConnected)
            {
                // The change handler is attached before polling starts, so a client change
                // delivered by the first poll already has a receiver.
                Program.ConnectorToDiagnosticManager.ChangeClientEvent += changeClientByDiagnosticManager;
                Program.ConnectorToDiagnosticManager.StartPolling();
            }
            else if (Properties.Settings.Default.MW_LastSelectedClientIndex != -1)  // Select client from last session
            {
                // The stored value is ActiveClient.ID written in MainWindow_FormClosed, so
                // selectClient receives a client ID despite the setting's name; -1 means no client
                // was active.
                ClientModule.selectClient(Properties.Settings.Default.MW_LastSelectedClientIndex);
                // If the stored client can no longer be selected, no row is selected and the read
                // module is set to client index -1.
                if (ClientModule.dgvProbands.SelectedRows.Count > 0)
                {
                    Client client = new Client(ClientModule.dgvProbands.SelectedRows[0]);
                    ActiveClient = client;
                    ReadModule.setClient(ActiveClient);
                }
                else
                    ReadModule.setClientIndex(-1);

            }
            else
                ReadModule.setClientIndex(-1);
            // Reached only when every module was created; MainWindow_Load has returned earlier on
            // any initialization error.
            IsLoaded = true;
        }

        /// <summary>
        /// Handles a client pushed by the diagnostic manager connector: the request is refused
        /// while a reading or a training game runs, otherwise the client module switches the client
        /// and the connector is told the request was fulfilled.
        /// </summary>
        private void changeClientByDiagnosticManager(ConnectorToDiagnosticManager dm, Client c)
        {
            Trace.WriteLine($"{DateTime.Now}: New Client arrived by DiagnosticManager");
            // For a refusal the connector is answered first, the title is recomputed from the
            // unchanged active client, and a notice explains the cause.
            if (ReadModule.isRunningReading)
            {
                Program.ConnectorToDiagnosticManager.RequestRejected();
                SetTitle(ActiveClient);

                NotifyForm.Show(Resource.S_ChangeClient_ErrorSessionIsRunning);
                return;
            }

            if (TrainingsModule.isGameRunning)
            {
                Program.ConnectorToDiagnosticManager.RequestRejected();
                SetTitle(ActiveClient);

                NotifyForm.Show(Resource.S_CantChangeClient_ErrorTrainingIsRunning);
                return;
            }
            // The client module performs the switch; the title refresh below then reads
            // ActiveClient once the switch has been made.
            ClientModule.ChangeClientFromExtern(c);
            Program.ConnectorToDiagnosticManager.RequestFullfilled();

            SetTitle(ActiveClient);

            // The notice is the success text, a line break, the "new client" label, and the
            // client's first and last name.
            NotifyForm.Show(Resource.S_ChangeClient_Success + "\r\n" + Resource.S_ChangeClient_New + " " + c.FirstName + " " + c.LastName);
        }

        public void refreshDB()
        {
            // Defaults to a partial refresh, which touches only the active client when one is set.
            refreshDB(false);
        }

        // use refreshAll = true parameter if you do not know, that only one client can have changed
        public void refreshDB(bool refreshAll)
        {

            // With an active client and refreshAll false, statistics are reloaded for that
            // client's ID only; with no client, or refreshAll true, all statistics are reloaded.
            if (ActiveClient != null && !refreshAll)
                StatisticsModule.refreshSingleClient(ActiveClient.ID);
            else
                StatisticsModule.refreshDB();

            // The read module's client list is reloaded in both cases.
            ReadModule.getClients();
        }

        /// <summary>
        /// Exposes the current width of the quick-button group box.
        /// </summary>
        public int getGroupBoxQuickButtonsWidth() => _groupBoxQuickButtons.Size.Width;

        #endregion

        #region Events

        public void deviceConnected()
        {
        }

        private void MainWindow_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in InitializeComponent, so this form sees every key before the
            // focused control and forwards it to the training module.
            TrainingsModule.keyDown(e);
        }
        #endregion

        #region Window arrangement

        private void überlappendToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.Cascade);
        }

        private void gestapeltToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.TileHorizontal);
        }

        private void nebeneinanderToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.TileVertical);
        }

        private void iconsToolStripMenuItem_Click(object sender, EventArgs e)
        {
            LayoutMdi(MdiLayout.ArrangeIcons);
        }

        private void alleSchließenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // MdiChildren returns a new array, so closing children inside the loop does not
            // disturb the enumeration.
            foreach (Form childForm in MdiChildren)
            {
                // The four module windows, and the windows the main window keeps (a hidden form
                // without a handle is disposed by Close), are only hidden so that their instances
                // can be reused, while every other child window is closed.
                if (childForm == ClientModule ||
                    childForm == ReadModule ||
                    childForm == TrainingsModule ||
                    childForm == StatisticsModule ||
                    childForm == InputDataModule || childForm == OptionsDialog || childForm == DatabaseImportProgress)
                    childForm.Hide();
                else
                    childForm.Close();
            }
        }
        #endregion
        #region QuickButtons

        // Quick button Client: go to client module
        private void _buttonQuickClient_Click(object sender, EventArgs e)
        {
            // Delegates to the toolbar handler, so on network installs the quick button also
            // creates a new client module.
            _btnModClient_Click(sender, e);
        }

        // Quick button Read: choose Proband and start reading
        private void _buttonQuickRead_Click(object sender, EventArgs e)
        {
            // Quick reading is left entirely to the read module, including client choice and
            // start.
            ReadModule.QuickButtonPressed();
        }

        // Quick button Print: print last reading
        private void _buttonQuickPrint_Click(object sender, EventArgs e)
        {
            // Printing the last reading is handled by the statistics module.
            StatisticsModule.QuickPrint();
        }

        // Quick button Statistics: start showing last reading
        private void _buttonQuickStatistics_Click(object sender, EventArgs e)
        {
            // The statistics module shows the last reading itself.
            StatisticsModule.QuickStatistics();
        }
        #endregion

        #region Help functions (callback)

        /// <summary>
        /// Toggles rather than sets visibility: MainWindow_Load shows the read module, so a single
        /// call afterwards hides it and a second call shows it again.
        /// </summary>
        public void splashScreenFades()
        {
            ReadModule.Visible = !ReadModule.Visible;
        }

        #endregion

        #region AppBarCallback

        private void _btnHelp_Click(object sender, EventArgs e)
        {
            // The help file name ends with the two-letter language of Program.Culture, so en-US
            // yields a name ending in _en.chm; Process.Start opens the file with the viewer
            // associated with that extension.
            Process.Start(WorkingDir + "/EvdeTia Pro_" + Program.Culture.TwoLetterISOLanguageName + ".chm");
        }

        private void _tsbMouseMode_CheckedChanged(object sender, EventArgs e)
        {
        }

        public void notifyCalibrationState(NormeZo.MbpDevice.CalibrationState state)
        {
            Trace.WriteLine($"{DateTime.Now}: MainWindow.notifyCalibrationState 000 : {state}");
            // The flag is set before the message and cleared after it, so the device manager can
            // tell while a calibration notice is being shown.
            BalanceBoard._calibMsgShowing = true;
            // Six states are mapped to messages; any other value shows nothing but still sets and
            // clears the flag.
            switch (state)
            {
                case NormeZo.MbpDevice.CalibrationState.Start:
                    NotifyForm.Show(Program.Resource.GetString("S_MainWindow_NotifyFormCalibrationStart", Program.Culture));
                    break;
                case NormeZo.MbpDevice.CalibrationState.Origin:
                    NotifyForm.Show(Program.Resource.GetString("S_MainWindow_NotifyFormCalibrationOrigin", Program.Culture));
                    break;
                case NormeZo.MbpDevice.CalibrationState.HumanOrigin:
                    NotifyForm.Show(Program.Resource.GetString("S_MainWindow_NotifyFormCalibrationHumanOrigin", Program.Culture));
                    break;
                case NormeZo.MbpDevice.CalibrationState.TopLeft:
                    NotifyForm.Show(Program.Resource.GetString("S_MainWindow_NotifyFormCalibrationTopLeft", Program.Culture));
                    break;
                case NormeZo.MbpDevice.CalibrationState.BottomRight:
                    NotifyForm.Show(Program.Resource.GetString("S_MainWindow_NotifyFormCalibrationBottomRight", Program.Culture));
                    break;
                case NormeZo.MbpDevice.CalibrationState.Finished:
                    // The finished message comes from the typed resource class, unlike the other
                    // states, which are looked up with Program.Culture.
                    NotifyForm.Show(Resource.S_MainWindow_NotifyFormCalibrationDone);
                    break;
            }
            if (BalanceBoard != null)
                BalanceBoard._calibMsgShowing = false;
        }

        private void deviceArrived(object sender, EventArgs e)
        {
            Trace.WriteLine($"{DateTime.Now}: MainWindow.deviceArrived 000");
            // Called from the device manager's thread: Invoke re-runs this handler on the UI
            // thread and blocks until it finishes, and the original call then returns.
            if (InvokeRequired)
            {
                Invoke(new EventHandler(deviceArrived), new object[] { sender, e });
                return;
            }

            // A new device enables calibration, and with automatic calibration enabled it starts
            // right away.
            _toolStripButtonCalibrate.Enabled = true;

            if (Settings.Default.MW_DoAutomaticCalibration)
            {
                _toolStripButtonCalibrate_Click(this, e);
            }
        }

        private void deviceRemoved(object sender, EventArgs e)
        {
            Trace.WriteLine($"{DateTime.Now}: MainWindow.deviceRemoved 000");
            if (InvokeRequired)
            {
                // Marshalled the same way as deviceArrived; removal only disables the calibrate
                // button.
                Invoke(new EventHandler(deviceRemoved), new object[] { sender, e });
                return;
            }
            _toolStripButtonCalibrate.Enabled = false;
        }

        private void _toolStripButtonCalibrate_Click(object sender, EventArgs e)
        {
            // A running calibration is checked before any marshalling, so repeated clicks or
            // repeated device arrivals do not start a second run.
            if (BalanceBoard.IsCalibrating)
            {
                return;
            }
            if (InvokeRequired)
            {
                Invoke(new EventHandler(_toolStripButtonCalibrate_Click), new object[] { sender, e });
                return;
            }
            // The caption is saved before the progress text replaces it, and the progress handler
            // is attached for this run only; it detaches itself at the last step.
            _toolStripButtonCalibrate.Enabled = false;
            oldCalibText = _toolStripButtonCalibrate.Text;
            BalanceBoard.Calibrating += BalanceBoard_Calibrating;
            BalanceBoard.startCalibrate();
        }

        /// <summary>
        /// Calibrate button caption saved when a calibration starts, restored when it finishes.
        /// </summary>
        private string oldCalibText;

        private void BalanceBoard_Calibrating(object sender, CalibratingEventArgs args)
        {
            if (InvokeRequired)
            {
                try
                {
                    // With a stable sample rate the update is posted with BeginInvoke and the
                    // device thread does not wait; otherwise Invoke blocks it until the UI has
                    // updated.
                    if (Program.UseStableSampleRate)
                        BeginInvoke(new MbpDeviceManager.CalibratingEventHandler(BalanceBoard_Calibrating), new object[] { sender, args });
                    else
                        Invoke(new MbpDeviceManager.CalibratingEventHandler(BalanceBoard_Calibrating), new object[] { sender, args });
                }
                catch { }
                return;
            }

            // With NbSteps = 4, steps 0 to 3 update the percentage and step 4 detaches the
            // handler, restores the caption and re-enables the button.
            if (args.CurrentStep >= args.NbSteps)
            {
                BalanceBoard.Calibrating -= BalanceBoard_Calibrating;
                _toolStripButtonCalibrate.Text = oldCalibText;
                _toolStripButtonCalibrate.Enabled = true;
                return;
            }
            // One decimal in the current culture, so 42.06 shows as 42.1% or, with a comma
            // culture, 42,1%.
            _toolStripButtonCalibrate.Text = $"{BalanceBoard.CalibrationPercentage:f1}%";
        }
        #endregion

        #region Quickbuttons layout
        private void _groupBoxQuickButtons_SizeChanged(object sender, EventArgs e)
        {
        }

        // Adapt fontsize of button
        private void _buttonQuickClient_SizeChanged(object sender, EventArgs e)
        {
            // A width of 0 is skipped, so a collapsed button keeps its font.
            if (_buttonQuickClient.Width != 0)
            {
                // Point size is width / 11 in integer division, at least 1: width 138 gives 12pt
                // bold, and width 5 gives 0, raised to 1.
                _buttonQuickClient.Font = new Font(_buttonQuickClient.Font.FontFamily, Math.Max(1, _buttonQuickClient.Width / 11), FontStyle.Bold);
            }
        }

        private void MainWindow_SizeChanged(object sender, EventArgs e)
        {
        }

        // Adapt fontsize of button
        private void _buttonQuickRead_SizeChanged(object sender, EventArgs e)
        {
            // Same rule, guarded by the client button's width: width 110 gives 10pt bold.
            if (_buttonQuickClient.Width != 0)
            {
                _buttonQuickRead.Font = new Font(_buttonQuickRead.Font.FontFamily, Math.Max(1, _buttonQuickRead.Width / 11), FontStyle.Bold);
            }
        }

        // Adapt fontsize of button
        private void _buttonQuickPrint_SizeChanged(object sender, EventArgs e)
        {
            // Same rule, guarded by the client button's width: width 166 gives 15pt bold.
            if (_buttonQuickClient.Width != 0)
            {
                _buttonQuickPrint.Font = new Font(_buttonQuickPrint.Font.FontFamily, Math.Max(1, _buttonQuickPrint.Width / 11), FontStyle.Bold);
            }

        }

        // Adapt fontsize of button
        private void _buttonQuickStatistics_SizeChanged(object sender, EventArgs e)
        {
            // Same rule, guarded by the client button's width: width 80 gives 7pt bold.
            if (_buttonQuickClient.Width != 0)
            {
                _buttonQuickStatistics.Font = new Font(_buttonQuickStatistics.Font.FontFamily, Math.Max(1, _buttonQuickStatistics.Width / 11), FontStyle.Bold);
            }
        }

        // Adapt sizes of QuickButtons
        private void adjustQuickButtonSize(int counter)
        {
            // The counter limits the recursion below: from counter 0, at most four further calls
            // follow before it returns without placing the buttons.
            if (counter > 3)
                return;

            int margin_top, button_size_height, button_size_width, button_size;
            // The vertical gap is taken from the client button's margin, Padding(10) in the
            // designer, so it starts at 10.
            margin_top = _buttonQuickClient.Margin.All;

            // Room for four square buttons and five gaps: height 715 with gap 10 gives (715 - 50)
            // / 4 = 166 after truncation, and width 250 gives 250 - 20 = 230.
            button_size_height = (int)((_groupBoxQuickButtons.Size.Height - margin_top * 5) / 4.0f);
            button_size_width = (int)(_groupBoxQuickButtons.Size.Width - 2.0f * margin_top);

            button_size = 0;
            // The smaller of the two sizes is used, so the buttons stay square and fit both ways;
            // in the 250 x 715 example that is 166.
            if (button_size_height < button_size_width)
                button_size = button_size_height;
            else
                button_size = button_size_width;

            // If four buttons and five gaps overflow the height, the gap is shrunk so the five
            // gaps share what remains.
            if ((button_size * 4 + margin_top * 5) > _groupBoxQuickButtons.Size.Height)
                margin_top = (int)((_groupBoxQuickButtons.Size.Height - button_size * 4) / 5.0f);

            // The recursive call recomputes from the same margin and group box size, so a gap
            // above 30 here gives the same result until the counter limit is reached.
            if (margin_top > 30)
            {
                counter++;
                adjustQuickButtonSize(counter);
                return;
            }

            // Taken only when height limited the size, because a width-limited size equals width
            // minus two gaps and fails this test; in the example 250 > 186, x = (250 - 166) / 2 =
            // 42 and the tops are 10, 186, 362 and 538.
            if (_groupBoxQuickButtons.Size.Width > (2 * margin_top + button_size))
            {
                int xpos = (_groupBoxQuickButtons.Size.Width - button_size) / 2;
                _buttonQuickClient.Bounds = new Rectangle(xpos, margin_top, button_size, button_size);
                _buttonQuickRead.Bounds = new Rectangle(xpos, 2 * margin_top + button_size, button_size, button_size);
                _buttonQuickStatistics.Bounds = new Rectangle(xpos, 3 * margin_top + 2 * button_size, button_size, button_size);
                _buttonQuickPrint.Bounds = new Rectangle(xpos, 4 * margin_top + 3 * button_size, button_size, button_size);
                return;
            }
            // for small buttonQuick Area
            int xpos_2 = 0;
            // set margins
            if ((button_size) * 4 + 6 * margin_top < _groupBoxQuickButtons.Height)
            {
                margin_top = (_groupBoxQuickButtons.Height - 4 * button_size) / 5;
                xpos_2 = (_groupBoxQuickButtons.Size.Width - button_size) / 2;
            }

            // The four buttons are placed top to bottom as client, reading, statistics, print,
            // which is not the order in which the designer adds them.
            _buttonQuickClient.Bounds = new Rectangle(xpos_2, margin_top, button_size, button_size);
            _buttonQuickRead.Bounds = new Rectangle(xpos_2, 2 * margin_top + button_size, button_size, button_size);
            _buttonQuickStatistics.Bounds = new Rectangle(xpos_2, 3 * margin_top + 2 * button_size, button_size, button_size);
            _buttonQuickPrint.Bounds = new Rectangle(xpos_2, 4 * margin_top + 3 * button_size, button_size, button_size);
        }

        // Quickbutton layout resize
        private void MainWindow_ResizeEnd(object sender, EventArgs e)
        {
            // Relayout after the user finishes dragging the window size.
            adjustQuickButtonSize(0);
        }

        // Adapt the quick button layout when the window state changes between normal and maximized
        private void MainWindow_Resize(object sender, EventArgs e)
        {

            // Only Normal-to-Maximized and Maximized-to-Normal trigger a relayout here, since
            // these state changes do not raise ResizeEnd; restoring from Minimized to the earlier
            // state returns at this check.
            if (_MainWindowState == WindowState)
                return;

            if (_MainWindowState == FormWindowState.Normal && WindowState == FormWindowState.Maximized)
            {
                _MainWindowState = WindowState;
                adjustQuickButtonSize(0);
            }

            if ((WindowState == FormWindowState.Normal) && _MainWindowState == FormWindowState.Maximized)
            {
                _MainWindowState = WindowState;
                adjustQuickButtonSize(0);
            }
        }

        // Quickbutton layout resize
        private void _groupBoxQuickButtons_Resize(object sender, EventArgs e)
        {
            // The group box also resizes when the splitter is dragged or the window layout
            // changes, so this covers changes the window-level handlers miss.
            adjustQuickButtonSize(0);
        }


        #endregion
        #region Options
        private void splitter1_SplitterMoved(object sender, SplitterEventArgs e)
        {
            // The group box is moved to the splitter's location with its size unchanged; the new
            // position is stored only in memory and written when FormClosed saves the settings.
            _groupBoxQuickButtons.Bounds = new Rectangle(splitter1.Location, new Size(_groupBoxQuickButtons.Width, _groupBoxQuickButtons.Height));
            Settings.Default.MW_gbQuick_Splitter = splitter1.SplitPosition;
        }

        private void _tsbOptions_Click(object sender, EventArgs e)
        {
            // Expects BalanceBoard.DataFilter to be a DF_DepthPass; any other filter type makes
            // the cast throw.
            OptionsDevelopersDialog dlg = new OptionsDevelopersDialog(((DF_DepthPass)BalanceBoard.DataFilter).BufferLength, BalanceBoard.DoMirrorXAxis, BalanceBoard.DoMirrorYAxis, Settings.Default.DensityColouringSpeed);

            dlg.ShowDialog();

            // Cancel leaves the filter, the mirroring and the settings unchanged; OK replaces the
            // filter with a new one of the chosen buffer length, saves the settings, applies
            // mirroring and resets the filter.
            if (dlg.DialogResult == DialogResult.OK)
            {
                BalanceBoard.DataFilter = new DF_DepthPass(dlg.BufferLength);

                Settings.Default.DFBufferLength = dlg.BufferLength;
                Settings.Default.DensityColouringSpeed = dlg.DensityColouringSpeed;
                Settings.Default.Save();

                BalanceBoard.DoMirrorXAxis = dlg.MirrorXAxis;
                BalanceBoard.DoMirrorYAxis = dlg.MirrorYAxis;

                BalanceBoard.DataFilter.Reset();
            }
        }

        private void _tsbCloseApp_Click(object sender, EventArgs e)
        {
            // Closing raises FormClosed, which performs the saving steps of MainWindow_FormClosed.
            Close();
        }

        /// <summary>
        /// Shows information about the software
        /// </summary>
        private void _btnInfo_Click(object sender, EventArgs e)
        {
            // A new modeless info window opens on each click; it is not made an MDI child.
            InfoWindow info = new InfoWindow();
            info.Show();
        }

        // open the client module
        private void _btnModClient_Click(object sender, EventArgs e)
        {
            // On network installs every click builds and links a fresh client module and stores it
            // in ClientModule, which other modules then see through this window.
            if (Program.IsNetworkInstalled)
            {
                ClientModule = new ClientModule();
                ClientModule.MdiParent = this;
                ClientModule.ConnectWithOtherModules();
            }
            // A minimized module is restored to Normal before Show and BringToFront, so a hidden
            // or minimized module comes back in front.
            if (ClientModule.WindowState == FormWindowState.Minimized)
                ClientModule.WindowState = FormWindowState.Normal;
            ClientModule.Show();
            ClientModule.BringToFront();

        }

        // open the reading module
        private void _btnModRead_Click(object sender, EventArgs e)
        {
            // Same restore, show and bring-to-front sequence for the read module.
            if (ReadModule.WindowState == FormWindowState.Minimized)
                ReadModule.WindowState = FormWindowState.Normal;
            ReadModule.Show();
            ReadModule.BringToFront();
        }

        // open the therapy module
        private void _btnModTraining_Click(object sender, EventArgs e)
        {
            // Same sequence for the training module.
            if (TrainingsModule.WindowState == FormWindowState.Minimized)
                TrainingsModule.WindowState = FormWindowState.Normal;
            TrainingsModule.Show();
            TrainingsModule.BringToFront();
        }

        // open the Statistic module
        private void _btnModStats_Click(object sender, EventArgs e)
        {
            // Same sequence for the statistics module.
            if (StatisticsModule.WindowState == FormWindowState.Minimized)
                StatisticsModule.WindowState = FormWindowState.Normal;
            StatisticsModule.Show();
            StatisticsModule.BringToFront();
        }

        // open the device input
        private void _btnModDeviceInput_Click(object sender, EventArgs e)
        {
            // Same sequence for the input-data module; its toolbar button is enabled only while
            // the subscription license is valid.
            if (InputDataModule.WindowState == FormWindowState.Minimized)
                InputDataModule.WindowState = FormWindowState.Normal;
            InputDataModule.Show();
            InputDataModule.BringToFront();
        }
        #endregion

        #region FehlerProtokollErstellen
        private void fehlerDateiErzeugenToolStripMenuItem_Click(object sender, EventArgs e)
        {
            SaveFileDialog location = new SaveFileDialog();

            location.Filter = "txt files (*.txt)|*.txt";
            location.FilterIndex = 2;
            location.RestoreDirectory = true;

            location.AddExtension = true;
            location.AutoUpgradeEnabled = true;
            location.CheckFileExists = false;
            location.CheckPathExists = true;
            // With OverwritePrompt off and File.Copy called with overwrite true, an existing file
            // of the chosen name is replaced without asking.
            location.OverwritePrompt = false;
            // The last export folder is reused when set; otherwise the dialog opens on the
            // desktop.
            if (NormeZo.Properties.Settings.Default.TraceLogExportDirectory != null && NormeZo.Properties.Settings.Default.TraceLogExportDirectory.Length > 0)
            {
                location.InitialDirectory = NormeZo.Properties.Settings.Default.TraceLogExportDirectory;
            }
            else
                location.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

            DateTime insertDate = DateTime.Now;
            // Fills in to the report text, the application name, then year-month-day_hour-minute:
            // month 3, day 5, 09:07 give "-03-05_09-07.txt" after the year. Seconds are passed but
            // not used, so exports within the same minute get the same default name.
            string dateCodeFormat = @"{8} - {7} - {0}-{1:00}-{2:00}_{3:00}-{4:00}.{6}";
            string logFileName = string.Format(dateCodeFormat, insertDate.Year, insertDate.Month, insertDate.Day, insertDate.Hour, insertDate.Minute, insertDate.Second, "txt", Program.AppName,"Problembericht");

            location.FileName = logFileName;



            if (location.ShowDialog() != DialogResult.OK) return;
            logFileName = location.FileName;

            // The chosen folder is saved at once, so the next export starts there.
            NormeZo.Properties.Settings.Default.TraceLogExportDirectory = System.IO.Path.GetDirectoryName(logFileName);
            NormeZo.Properties.Settings.Default.Save();

            // Plain concatenation, so CommonAppFolderPath must end with a path separator.
            String traceLogPath = Program.CommonAppFolderPath + "tracelog.txt";

            File.Copy(traceLogPath, logFileName, true);
            NotifyForm.Show(Resource.S_MainWindow_ErrorLogCopy);
        }
        #endregion

        private delegate void MyCloseCallback(Object sender, FormClosedEventArgs e);

        public void MyClose(Object sender, FormClosedEventArgs e)
        {
            // Callable from any thread: the call is re-sent through Invoke, which blocks the
            // caller until the UI thread has finished the call to Close.
            if (InvokeRequired)
            {
                MyCloseCallback c = new MyCloseCallback(MyClose);
                object[] paramArray = { sender, e };
                Invoke(c, paramArray);
            }
            else
            {
                // Closes the window on the UI thread; FormClosed then runs the close-time saving.
                Close();
            }
        }

        public void MainWindow_FormClosed(object sender, FormClosedEventArgs e)
        {
            // The input-data module is told first, before the settings are saved.
            if (InputDataModule != null)
                InputDataModule.closedFromOutside();

            // Save the last selected client
            if (ActiveClient != null)
                Properties.Settings.Default.MW_LastSelectedClientIndex = ActiveClient.ID;
            else
                Properties.Settings.Default.MW_LastSelectedClientIndex = -1;


            if (ReadModule != null)
            {
                // Settings.Default.Save runs only in this branch, so if Load stopped before the
                // read module existed, no setting changed in this session is written.
                Properties.Settings.Default.MW_LastSelectedClientReadIndex = ReadModule.getClientIndex();

                // Save settings
                Settings.Default.Save();
            }

            // copy tracelog file to tracelog copy file if required
            String traceLogPath = Program.CommonAppFolderPath + "tracelog.txt";
            // The trace log is copied to traceLogCopyPath only when that path has been set,
            // replacing any file already there.
            if (traceLogCopyPath != null)
                File.Copy(traceLogPath, traceLogCopyPath, true);

            Trace.WriteLine($"{DateTime.Now}: MainWindow closed, reason -> {e.CloseReason.ToString()}, sender -> {sender.ToString()}");
        }

        private void MainWindow_MdiChildActivate(object sender, EventArgs e)
        {
            // Hack to move MdiChildren back if their locations are out of the ClientRectangle
            Form activeChildForm = ActiveMdiChild;
            if (activeChildForm != null)
            {
                // Contains requires the whole child rectangle inside the client area; a child
                // partly outside, for example at x = -50, is moved to two pixels from the top-left
                // corner.
                if (!ClientRectangle.Contains(activeChildForm.Bounds))
                {
                    Trace.WriteLine($"{DateTime.Now}: Moving MdiChildForm \"{activeChildForm.Text}\" into view.");
                    activeChildForm.Location = new Point(ClientRectangle.Left + 2, ClientRectangle.Top + 2);
                }
            }
        }


        private void lizenzverwaltungToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The license dialog is modal and disposed afterwards; a license that is valid
            // afterwards enables the input-data button.
            LicenseDialog licDialog = new LicenseDialog();
            licDialog.ShowDialog();
            licDialog.Dispose();
            if (Program.License.IsServiceSubscriptionLicenseValid)
                _btnDeviceInput.Enabled = true;
        }

        private void optionsDialog_Click(object sender, EventArgs e)
        {
            // The options dialog is modeless, so the sample-rate setting below is read when the
            // dialog is opened, not when the user changes it.
            OptionsDialog.Show();
            OptionsDialog.BringToFront();
            BalanceBoard.SetDoUseStableSampleRate(Settings.Default.UseStableSampleRate);
        }

        /// ############ Import Database from File

        private void importDatabaseToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // The IsBusy check keeps a second import from starting while the worker still runs.
            if (backgroundWorkerImportDB.IsBusy) return; // an import is still running
            OpenFileDialog dialog = new OpenFileDialog();
            dialog.Filter = "FDB files (*.FDB)|*.FDB";
            dialog.FilterIndex = 2;
            dialog.RestoreDirectory = true;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                // A manual import runs with the import marker off; the bulk import below turns it
                // on.
                DBManager.doSetImportMarker = false;
                // check database        
                if (MessageBox.Show(Resource.S_MainWindow_AskDatabaseImport, Resource.S_MainWindow_DatabaseImport, MessageBoxButtons.YesNoCancel) == DialogResult.Yes)
                {
                    // The file is added to the static list the worker reads, and the worker starts
                    // before the progress labels are set on the UI thread.
                    ImportDbList.Add(dialog.FileName);
                    DatabaseImportProgress.Show();
                    DatabaseImportProgress.BringToFront();
                    backgroundWorkerImportDB.WorkerReportsProgress = true;
                    // DoWork here never calls ReportProgress; the finished state appears only when
                    // a ProgressChanged value of 100 reaches this window.
                    backgroundWorkerImportDB.RunWorkerAsync();
                    DatabaseImportProgress.label1.Text = Resource.S_MainWindow_DatabaseImportRun;
                    DatabaseImportProgress.label2.Text = "";
                    DatabaseImportProgress.richTextBox1.Text = "";
                    DatabaseImportProgress.button1.Enabled = false;
                    DatabaseImportProgress.progressBar1.Style = ProgressBarStyle.Marquee;
                    // The progress window is kept small while the import runs and enlarged to show
                    // the log when it finishes.
                    DatabaseImportProgress.MinimumSize = DatabaseImportProgress.Size = new System.Drawing.Size(600, 110);
                }
            }
        }

        private void importCalibrationDataToolStripMenuItem_Click(object sender, EventArgs e)
        {
            OpenFileDialog dialog = new OpenFileDialog();
            // Two filter entries: calibration files with .txt or .csv extension, and all files;
            // FilterIndex 1 picks the first.
            dialog.Filter = Resource.S_MainWindow_CalFiles + "(*.txt;*.csv)|*.txt;*.csv" + "|" + Resource.S_MainWindow_AllFiles + "(*.*)|*.*";
            dialog.FilterIndex = 1;
            dialog.RestoreDirectory = true;

            if (dialog.ShowDialog() == DialogResult.OK)
            {
                DBManager.ImportCalibrationData(dialog.FileName);
            }
        }

        /// <summary>
        /// Static and shared by the two import entry points and the worker: filled on the UI
        /// thread, read and cleared on the worker thread.
        /// </summary>
        public static List<string> ImportDbList = new List<string>();
        public static List<string> GetAllFiles(string wildcard, string directory)
        {
            // Searches the whole subtree with the given pattern and returns the full paths as a
            // list.
            var csvFiles = Directory.GetFiles(directory, wildcard, SearchOption.AllDirectories).ToList();
            return csvFiles;
        }

        /// ############ Import Database

        private void importToolStripMenuItem_ClickSpecial(object sender, EventArgs e)
        {
            if (backgroundWorkerImportDB.IsBusy) return; // an import is still running
            // Collects every file with the fixed database name below a fixed folder, at any depth.
            var files = GetAllFiles("Database.fdb", @"H:\PROJEKTE\EvdeTia Pro\Dokumente MBP\Datenbanken");
            DBManager.doSetImportMarker = true;

            // Replaces the shared list rather than appending to it, so only the files found here
            // are imported.
            ImportDbList = files;

            DatabaseImportProgress.Show();
            DatabaseImportProgress.BringToFront();
            backgroundWorkerImportDB.WorkerReportsProgress = true;
            backgroundWorkerImportDB.RunWorkerAsync();
            DatabaseImportProgress.label1.Text = Resource.S_MainWindow_DatabaseImportRun;
            DatabaseImportProgress.label2.Text = "";
            DatabaseImportProgress.richTextBox1.Text = "";
            DatabaseImportProgress.button1.Enabled = false;
            DatabaseImportProgress.progressBar1.Style = ProgressBarStyle.Marquee;
            // Minimum and maximum size are both fixed, so this progress window cannot be resized
            // while the bulk import runs.
            DatabaseImportProgress.MinimumSize = DatabaseImportProgress.MaximumSize = DatabaseImportProgress.Size = new System.Drawing.Size(854, 128);
        }

        private void backgroundWorkerImportDatabase_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread; the counter restarts for each run and counts files as
            // they finish, and an exception from Import ends the loop before Clear runs.
            ixImportFile = 0;
            foreach (var importDB in ImportDbList)
            {
                DBManager.Import(importDB);
                ixImportFile++;
            }
            ImportDbList.Clear();
        }


        /// <summary>
        /// Number of files imported so far in the current run; written on the worker thread.
        /// </summary>
        int ixImportFile;

        private void backgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // -1 switches the bar to marquee mode for a step of unknown length; any other value is
            // written to the bar as is.
            if (e.ProgressPercentage == -1)
            {
                DatabaseImportProgress.progressBar1.Style = ProgressBarStyle.Marquee;
                return;
            }

            DatabaseImportProgress.progressBar1.Value = e.ProgressPercentage;
            DatabaseImportProgress.progressBar1.Style = ProgressBarStyle.Blocks;

            // 100 marks the end: the client module is rebuilt, every client is refreshed, and the
            // import log is shown with the close button enabled.
            if (e.ProgressPercentage == 100)
            {
                // After an import the client module is closed through its closing handler, disposed
                // and recreated, and then all data is reloaded.
                ClientModule.ClientModule_FormClosing(null, new FormClosingEventArgs(CloseReason.UserClosing, true));
                ClientModule.Dispose();
                ClientModule = new ClientModule();
                ClientModule.MdiParent = this;
                ClientModule.ConnectWithOtherModules();
                // refreshAll is true because the import can have changed any client, not only the
                // active one.
                refreshDB(true);
                DatabaseImportProgress.button1.Enabled = true;
                DatabaseImportProgress.label1.Text = Resource.S_MainWindow_DatabaseImportReady01;
                DatabaseImportProgress.label2.Text = Resource.S_MainWindow_DatabaseImportReady02;
                DatabaseImportProgress.richTextBox1.Text = DBManager.Importlog;
                DatabaseImportProgress.progressBar1.Style = ProgressBarStyle.Blocks;
                DatabaseImportProgress.MinimumSize = DatabaseImportProgress.Size = new System.Drawing.Size(600, 500);
            }
        }

        // Show or hide QuickButtons
        internal void SetQuickButtons()
        {
            // The splitter is shown and hidden together with the group box, so it never appears
            // without the panel it resizes.
            if (Settings.Default.MW_ShowQuickButtons)
            {
                _groupBoxQuickButtons.Show();
                splitter1.Show();                
            }
            else
            {
                _groupBoxQuickButtons.Hide();
                splitter1.Hide();
            }
        }

        // displays a costum dialog
        public static uint ShowCustomDialog(string caption, string text, int width, string[] replys)
        {
            // Returns the 1-based position of the clicked reply, or 0 if the dialog is closed any
            // other way; with no replies it has no buttons and returns 0.
            Form prompt = new Form()
            {
                Width = width,
                Text = caption,
                FormBorderStyle = FormBorderStyle.FixedDialog,
                MaximizeBox = false,
                MinimizeBox = false
            };

            Label textLabel = new Label() { Left = 20, Top = 10, Width = prompt.Width - 40, Text = text };


            // Measuring with the label width wraps the text, so a long text raises the height of
            // both label and dialog to 100 plus the text height.
            using (System.Drawing.Graphics tempGraph = textLabel.CreateGraphics())
            {
                SizeF textBoundary = tempGraph.MeasureString(text, textLabel.Font, textLabel.Width);
                textLabel.Height = prompt.Height = 100 + (int)textBoundary.Height;
            }

            uint retValue = 0;

            for(int i = 0; i < replys.Length; ++i)
            {
                const int marginLeftRight = 20;
                const int marginButtons = 5;
                // With a client width of 384 and three replies, each button is (384 - 10 - 40) / 3
                // = 111 wide, at lefts 20, 136 and 252.
                int buttonWidth = (prompt.ClientSize.Width - marginButtons * (replys.Length-1) - 2 * marginLeftRight) / replys.Length;
                Button tempButton = new Button() { Text = replys[i], Left = marginLeftRight + marginButtons*i + buttonWidth*i, Top = prompt.ClientSize.Height - 30, Width = buttonWidth };
                // The loop variable is shared by all iterations of a for loop, so the
                // per-iteration copy is what lets each button's lambda return its own number.
                uint temp = (uint)i + 1;
                tempButton.Click += (sender, e) =>
                {
                    retValue = temp;
                    prompt.Close();
                };
                prompt.Controls.Add(tempButton);
            }

            prompt.Controls.Add(textLabel);

            // Modal; the call returns after a button handler has stored its number and closed the
            // dialog, or after the user has closed it.
            prompt.ShowDialog();
            return retValue;
        }

        protected override void Dispose(bool disposing)
        {
            // The device manager is shut down and disposed whatever the disposing flag, then
            // cleared so a second Dispose call skips it.
            if (BalanceBoard != null)
            {
                BalanceBoard.finalize();
                BalanceBoard.Dispose();
                BalanceBoard = null;
            }

            if (disposing && (components != null))
            {
                components.Dispose();
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.ToolStripButton _btnModClient;
        private System.Windows.Forms.ToolStripButton _btnModRead;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator1;
        private System.Windows.Forms.ToolStripButton _btnModTraining;
        private System.Windows.Forms.ToolStripButton _btnModStats;
        private System.Windows.Forms.ContextMenuStrip _cmsMainWindowContext;
        private System.Windows.Forms.ToolStripMenuItem blaToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem überlappendToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem gestapeltToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem nebeneinanderToolStripMenuItem;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator3;
        private System.Windows.Forms.ToolStripMenuItem alleSchließenToolStripMenuItem;
        private System.Windows.Forms.ToolStrip _toolStripMainMenu;
        private System.Windows.Forms.ToolStripButton _tsbMouseMode;
        private System.Windows.Forms.ToolStripButton _toolStripButtonCalibrate;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator4;
        private System.Windows.Forms.Button _buttonQuickStatistics;
        private System.Windows.Forms.Button _buttonQuickPrint;
        private System.Windows.Forms.Button _buttonQuickRead;
        private System.Windows.Forms.Button _buttonQuickClient;
        private System.Windows.Forms.Splitter splitter1;
        private System.Windows.Forms.ToolStripButton _tsbOptions;
        private System.Windows.Forms.ToolStripSeparator toolStripSeparator2;
        private System.Windows.Forms.ToolStripDropDownButton _helpDropDown;
        private System.Windows.Forms.ToolStripMenuItem _btnInfo;
        private System.Windows.Forms.ToolStripMenuItem _btnHelp;
        private System.Windows.Forms.ToolStripMenuItem _btnOptions;
        /// <summary>
        /// Public, as is the import worker further down, so other classes can reach these controls
        /// directly.
        /// </summary>
        public System.Windows.Forms.GroupBox _groupBoxQuickButtons;
        private System.Windows.Forms.ToolStripMenuItem fehlerDateiErzeugenToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem lizenzverwaltungToolStripMenuItem;
        private System.Windows.Forms.ToolStripDropDownButton optionsDialog;
        private System.Windows.Forms.ToolStripDropDownButton toolStripDropDownButtonFile;
        private System.Windows.Forms.ToolStripMenuItem end2;
        private System.Windows.Forms.ToolStripMenuItem _databaseImportToolStripMenuItem;
        public System.ComponentModel.BackgroundWorker backgroundWorkerImportDB;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem2;
        private System.Windows.Forms.ToolStripSeparator toolStripMenuItem1;
        private System.Windows.Forms.ToolStripMenuItem _calibrationDataImportToolStripMenuItem;
        private System.Windows.Forms.ToolStripButton _btnDeviceInput;

        /// <summary>
        /// Besides the layout, this is where most click, resize, size-changed, load, closed and key
        /// handlers are attached, so a handler renamed above must be renamed here too.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(MainWindow));
            this._toolStripMainMenu = new System.Windows.Forms.ToolStrip();
            this.toolStripDropDownButtonFile = new System.Windows.Forms.ToolStripDropDownButton();
            this._databaseImportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._calibrationDataImportToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.end2 = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this._btnModClient = new System.Windows.Forms.ToolStripButton();
            this._btnModRead = new System.Windows.Forms.ToolStripButton();
            this._btnModTraining = new System.Windows.Forms.ToolStripButton();
            this._btnDeviceInput = new System.Windows.Forms.ToolStripButton();
            this._btnModStats = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this._toolStripButtonCalibrate = new System.Windows.Forms.ToolStripButton();
            this._tsbMouseMode = new System.Windows.Forms.ToolStripButton();
            this._tsbOptions = new System.Windows.Forms.ToolStripButton();
            this.toolStripSeparator4 = new System.Windows.Forms.ToolStripSeparator();
            this.optionsDialog = new System.Windows.Forms.ToolStripDropDownButton();
            this._btnOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.lizenzverwaltungToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._helpDropDown = new System.Windows.Forms.ToolStripDropDownButton();
            this._btnHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem2 = new System.Windows.Forms.ToolStripSeparator();
            this.fehlerDateiErzeugenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripMenuItem1 = new System.Windows.Forms.ToolStripSeparator();
            this._btnInfo = new System.Windows.Forms.ToolStripMenuItem();
            this._cmsMainWindowContext = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.blaToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.überlappendToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gestapeltToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.nebeneinanderToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.alleSchließenToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this._groupBoxQuickButtons = new System.Windows.Forms.GroupBox();
            this._buttonQuickStatistics = new System.Windows.Forms.Button();
            this._buttonQuickPrint = new System.Windows.Forms.Button();
            this._buttonQuickRead = new System.Windows.Forms.Button();
            this._buttonQuickClient = new System.Windows.Forms.Button();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.backgroundWorkerImportDB = new System.ComponentModel.BackgroundWorker();
            this._toolStripMainMenu.SuspendLayout();
            this._cmsMainWindowContext.SuspendLayout();
            this._groupBoxQuickButtons.SuspendLayout();
            this.SuspendLayout();
            // 
            // _toolStripMainMenu
            // 
            this._toolStripMainMenu.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._toolStripMainMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.toolStripDropDownButtonFile,
            this.toolStripSeparator2,
            this._btnModClient,
            this._btnModRead,
            this._btnModTraining,
            this._btnDeviceInput,
            this._btnModStats,
            this.toolStripSeparator1,
            this._toolStripButtonCalibrate,
            this._tsbMouseMode,
            this._tsbOptions,
            this.toolStripSeparator4,
            this.optionsDialog,
            this._helpDropDown});
            this._toolStripMainMenu.Location = new System.Drawing.Point(0, 0);
            this._toolStripMainMenu.Name = "_toolStripMainMenu";
            this._toolStripMainMenu.Size = new System.Drawing.Size(842, 25);
            this._toolStripMainMenu.TabIndex = 0;
            // 
            // toolStripDropDownButtonFile
            // 
            this.toolStripDropDownButtonFile.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.toolStripDropDownButtonFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._databaseImportToolStripMenuItem,
            this._calibrationDataImportToolStripMenuItem,
            this.end2});
            this.toolStripDropDownButtonFile.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripDropDownButtonFile.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.toolStripDropDownButtonFile.Name = "toolStripDropDownButtonFile";
            this.toolStripDropDownButtonFile.Size = new System.Drawing.Size(38, 22);
            this.toolStripDropDownButtonFile.Text = "File";
            // 
            // _databaseImportToolStripMenuItem
            // 
            this._databaseImportToolStripMenuItem.Name = "_databaseImportToolStripMenuItem";
            this._databaseImportToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this._databaseImportToolStripMenuItem.Text = "DatabaseImport";
            this._databaseImportToolStripMenuItem.Click += new System.EventHandler(this.importDatabaseToolStripMenuItem_Click);
            // 
            // _calibrationDataImportToolStripMenuItem
            // 
            this._calibrationDataImportToolStripMenuItem.Name = "_calibrationDataImportToolStripMenuItem";
            this._calibrationDataImportToolStripMenuItem.Size = new System.Drawing.Size(192, 22);
            this._calibrationDataImportToolStripMenuItem.Text = "CalibrationDataImport";
            this._calibrationDataImportToolStripMenuItem.Click += new System.EventHandler(this.importCalibrationDataToolStripMenuItem_Click);
            // 
            // end2
            // 
            this.end2.Name = "end2";
            this.end2.Size = new System.Drawing.Size(192, 22);
            this.end2.Text = "End";
            this.end2.Click += new System.EventHandler(this._tsbCloseApp_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(6, 25);
            // 
            // _btnModClient
            // 
            this._btnModClient.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._btnModClient.Image = global::NormeZo.Properties.Resources.klientenverwaltung;
            this._btnModClient.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._btnModClient.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnModClient.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this._btnModClient.Name = "_btnModClient";
            this._btnModClient.Size = new System.Drawing.Size(23, 22);
            this._btnModClient.Click += new System.EventHandler(this._btnModClient_Click);
            // 
            // _btnModRead
            // 
            this._btnModRead.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._btnModRead.Image = global::NormeZo.Properties.Resources.messmodul;
            this._btnModRead.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._btnModRead.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnModRead.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this._btnModRead.Name = "_btnModRead";
            this._btnModRead.Size = new System.Drawing.Size(23, 22);
            this._btnModRead.TextDirection = System.Windows.Forms.ToolStripTextDirection.Horizontal;
            this._btnModRead.Click += new System.EventHandler(this._btnModRead_Click);
            // 
            // _btnModTraining
            // 
            this._btnModTraining.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._btnModTraining.Image = global::NormeZo.Properties.Resources.therapiemodul;
            this._btnModTraining.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._btnModTraining.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnModTraining.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this._btnModTraining.Name = "_btnModTraining";
            this._btnModTraining.Size = new System.Drawing.Size(23, 22);
            this._btnModTraining.Click += new System.EventHandler(this._btnModTraining_Click);
            // 
            // _btnDeviceInput
            // 
            this._btnDeviceInput.Image = global::NormeZo.Properties.Resources.Eingabe_Manager;
            this._btnDeviceInput.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnDeviceInput.Name = "_btnDeviceInput";
            this._btnDeviceInput.Size = new System.Drawing.Size(23, 22);
            this._btnDeviceInput.Tag = "test";
            this._btnDeviceInput.Click += new System.EventHandler(this._btnModDeviceInput_Click);
            // 
            // _btnModStats
            // 
            this._btnModStats.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this._btnModStats.Image = global::NormeZo.Properties.Resources.auswertemodul;
            this._btnModStats.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this._btnModStats.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._btnModStats.Margin = new System.Windows.Forms.Padding(1, 1, 1, 2);
            this._btnModStats.Name = "_btnModStats";
            this._btnModStats.Size = new System.Drawing.Size(23, 22);
            this._btnModStats.Click += new System.EventHandler(this._btnModStats_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(6, 25);
            // 
            // _toolStripButtonCalibrate
            // 
            this._toolStripButtonCalibrate.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._toolStripButtonCalibrate.Image = ((System.Drawing.Image)(resources.GetObject("_toolStripButtonCalibrate.Image")));
            this._toolStripButtonCalibrate.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._toolStripButtonCalibrate.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this._toolStripButtonCalibrate.Name = "_toolStripButtonCalibrate";
            this._toolStripButtonCalibrate.Size = new System.Drawing.Size(67, 22);
            this._toolStripButtonCalibrate.Text = "Kalibrieren";
            this._toolStripButtonCalibrate.Click += new System.EventHandler(this._toolStripButtonCalibrate_Click);
            // 
            // _tsbMouseMode
            // 
            this._tsbMouseMode.CheckOnClick = true;
            this._tsbMouseMode.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._tsbMouseMode.Image = ((System.Drawing.Image)(resources.GetObject("_tsbMouseMode.Image")));
            this._tsbMouseMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbMouseMode.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this._tsbMouseMode.Name = "_tsbMouseMode";
            this._tsbMouseMode.Size = new System.Drawing.Size(88, 22);
            this._tsbMouseMode.Text = "Maus als Input";
            this._tsbMouseMode.CheckedChanged += new System.EventHandler(this._tsbMouseMode_CheckedChanged);
            // 
            // _tsbOptions
            // 
            this._tsbOptions.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._tsbOptions.Image = ((System.Drawing.Image)(resources.GetObject("_tsbOptions.Image")));
            this._tsbOptions.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._tsbOptions.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this._tsbOptions.Name = "_tsbOptions";
            this._tsbOptions.Size = new System.Drawing.Size(61, 22);
            this._tsbOptions.Text = "Optionen";
            this._tsbOptions.Click += new System.EventHandler(this._tsbOptions_Click);
            // 
            // toolStripSeparator4
            // 
            this.toolStripSeparator4.Name = "toolStripSeparator4";
            this.toolStripSeparator4.Size = new System.Drawing.Size(6, 25);
            // 
            // optionsDialog
            // 
            this.optionsDialog.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this.optionsDialog.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnOptions,
            this.lizenzverwaltungToolStripMenuItem});
            this.optionsDialog.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.optionsDialog.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.optionsDialog.Name = "optionsDialog";
            this.optionsDialog.Size = new System.Drawing.Size(96, 22);
            this.optionsDialog.Text = "OptionsDialog";
            // 
            // _btnOptions
            // 
            this._btnOptions.Name = "_btnOptions";
            this._btnOptions.Size = new System.Drawing.Size(165, 22);
            this._btnOptions.Text = "Optionen";
            this._btnOptions.Click += new System.EventHandler(this.optionsDialog_Click);
            // 
            // lizenzverwaltungToolStripMenuItem
            // 
            this.lizenzverwaltungToolStripMenuItem.Name = "lizenzverwaltungToolStripMenuItem";
            this.lizenzverwaltungToolStripMenuItem.Size = new System.Drawing.Size(165, 22);
            this.lizenzverwaltungToolStripMenuItem.Text = "Lizenzverwaltung";
            this.lizenzverwaltungToolStripMenuItem.Click += new System.EventHandler(this.lizenzverwaltungToolStripMenuItem_Click);
            // 
            // _helpDropDown
            // 
            this._helpDropDown.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._helpDropDown.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._btnHelp,
            this.toolStripMenuItem2,
            this.fehlerDateiErzeugenToolStripMenuItem,
            this.toolStripMenuItem1,
            this._btnInfo});
            this._helpDropDown.ImageTransparentColor = System.Drawing.Color.Magenta;
            this._helpDropDown.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this._helpDropDown.Name = "_helpDropDown";
            this._helpDropDown.Size = new System.Drawing.Size(45, 22);
            this._helpDropDown.Text = "Help";
            // 
            // _btnHelp
            // 
            this._btnHelp.Name = "_btnHelp";
            this._btnHelp.Size = new System.Drawing.Size(184, 22);
            this._btnHelp.Text = "Hilfe";
            this._btnHelp.Click += new System.EventHandler(this._btnHelp_Click);
            // 
            // toolStripMenuItem2
            // 
            this.toolStripMenuItem2.Name = "toolStripMenuItem2";
            this.toolStripMenuItem2.Size = new System.Drawing.Size(181, 6);
            // 
            // fehlerDateiErzeugenToolStripMenuItem
            // 
            this.fehlerDateiErzeugenToolStripMenuItem.Name = "fehlerDateiErzeugenToolStripMenuItem";
            this.fehlerDateiErzeugenToolStripMenuItem.Size = new System.Drawing.Size(184, 22);
            this.fehlerDateiErzeugenToolStripMenuItem.Text = "FehlerDatei erzeugen";
            this.fehlerDateiErzeugenToolStripMenuItem.Click += new System.EventHandler(this.fehlerDateiErzeugenToolStripMenuItem_Click);
            // 
            // toolStripMenuItem1
            // 
            this.toolStripMenuItem1.Name = "toolStripMenuItem1";
            this.toolStripMenuItem1.Size = new System.Drawing.Size(181, 6);
            // 
            // _btnInfo
            // 
            this._btnInfo.Name = "_btnInfo";
            this._btnInfo.Size = new System.Drawing.Size(184, 22);
            this._btnInfo.Text = "Info";
            this._btnInfo.Click += new System.EventHandler(this._btnInfo_Click);
            // 
            // _cmsMainWindowContext
            // 
            this._cmsMainWindowContext.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.blaToolStripMenuItem,
            this.toolStripSeparator3,
            this.alleSchließenToolStripMenuItem});
            this._cmsMainWindowContext.Name = "_cmsMainWindowContext";
            this._cmsMainWindowContext.Size = new System.Drawing.Size(68, 54);
            // 
            // blaToolStripMenuItem
            // 
            this.blaToolStripMenuItem.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.überlappendToolStripMenuItem,
            this.gestapeltToolStripMenuItem,
            this.nebeneinanderToolStripMenuItem});
            this.blaToolStripMenuItem.Name = "blaToolStripMenuItem";
            this.blaToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            // 
            // überlappendToolStripMenuItem
            // 
            this.überlappendToolStripMenuItem.Name = "überlappendToolStripMenuItem";
            this.überlappendToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            this.überlappendToolStripMenuItem.Click += new System.EventHandler(this.überlappendToolStripMenuItem_Click);
            // 
            // gestapeltToolStripMenuItem
            // 
            this.gestapeltToolStripMenuItem.Name = "gestapeltToolStripMenuItem";
            this.gestapeltToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            this.gestapeltToolStripMenuItem.Click += new System.EventHandler(this.gestapeltToolStripMenuItem_Click);
            // 
            // nebeneinanderToolStripMenuItem
            // 
            this.nebeneinanderToolStripMenuItem.Name = "nebeneinanderToolStripMenuItem";
            this.nebeneinanderToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            this.nebeneinanderToolStripMenuItem.Click += new System.EventHandler(this.nebeneinanderToolStripMenuItem_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(64, 6);
            // 
            // alleSchließenToolStripMenuItem
            // 
            this.alleSchließenToolStripMenuItem.Name = "alleSchließenToolStripMenuItem";
            this.alleSchließenToolStripMenuItem.Size = new System.Drawing.Size(67, 22);
            this.alleSchließenToolStripMenuItem.Click += new System.EventHandler(this.alleSchließenToolStripMenuItem_Click);
            // 
            // _groupBoxQuickButtons
            // 
            this._groupBoxQuickButtons.BackColor = System.Drawing.Color.GhostWhite;
            this._groupBoxQuickButtons.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this._groupBoxQuickButtons.Controls.Add(this._buttonQuickStatistics);
            this._groupBoxQuickButtons.Controls.Add(this._buttonQuickPrint);
            this._groupBoxQuickButtons.Controls.Add(this._buttonQuickRead);
            this._groupBoxQuickButtons.Controls.Add(this._buttonQuickClient);
            this._groupBoxQuickButtons.Dock = System.Windows.Forms.DockStyle.Right;
            this._groupBoxQuickButtons.Location = new System.Drawing.Point(592, 25);
            this._groupBoxQuickButtons.Margin = new System.Windows.Forms.Padding(0);
            this._groupBoxQuickButtons.MinimumSize = new System.Drawing.Size(100, 0);
            this._groupBoxQuickButtons.Name = "_groupBoxQuickButtons";
            this._groupBoxQuickButtons.Size = new System.Drawing.Size(250, 715);
            this._groupBoxQuickButtons.TabIndex = 11;
            this._groupBoxQuickButtons.TabStop = false;
            this._groupBoxQuickButtons.Resize += new System.EventHandler(this._groupBoxQuickButtons_Resize);
            // 
            // _buttonQuickStatistics
            // 
            this._buttonQuickStatistics.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonQuickStatistics.BackgroundImage = global::NormeZo.Properties.Resources.letzte_messung;
            this._buttonQuickStatistics.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._buttonQuickStatistics.FlatAppearance.BorderSize = 0;
            this._buttonQuickStatistics.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._buttonQuickStatistics.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._buttonQuickStatistics.Location = new System.Drawing.Point(27, 332);
            this._buttonQuickStatistics.Margin = new System.Windows.Forms.Padding(10);
            this._buttonQuickStatistics.Name = "_buttonQuickStatistics";
            this._buttonQuickStatistics.Size = new System.Drawing.Size(100, 100);
            this._buttonQuickStatistics.TabIndex = 2;
            this._buttonQuickStatistics.Text = "Quick Stats";
            this._buttonQuickStatistics.UseVisualStyleBackColor = true;
            this._buttonQuickStatistics.SizeChanged += new System.EventHandler(this._buttonQuickStatistics_SizeChanged);
            this._buttonQuickStatistics.Click += new System.EventHandler(this._buttonQuickStatistics_Click);
            // 
            // _buttonQuickPrint
            // 
            this._buttonQuickPrint.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonQuickPrint.BackgroundImage = global::NormeZo.Properties.Resources.messung_drucken;
            this._buttonQuickPrint.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._buttonQuickPrint.FlatAppearance.BorderSize = 0;
            this._buttonQuickPrint.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._buttonQuickPrint.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._buttonQuickPrint.Location = new System.Drawing.Point(27, 480);
            this._buttonQuickPrint.Margin = new System.Windows.Forms.Padding(10);
            this._buttonQuickPrint.MaximumSize = new System.Drawing.Size(300, 300);
            this._buttonQuickPrint.Name = "_buttonQuickPrint";
            this._buttonQuickPrint.Size = new System.Drawing.Size(100, 100);
            this._buttonQuickPrint.TabIndex = 2;
            this._buttonQuickPrint.Text = "Quick Print";
            this._buttonQuickPrint.UseVisualStyleBackColor = true;
            this._buttonQuickPrint.SizeChanged += new System.EventHandler(this._buttonQuickPrint_SizeChanged);
            this._buttonQuickPrint.Click += new System.EventHandler(this._buttonQuickPrint_Click);
            // 
            // _buttonQuickRead
            // 
            this._buttonQuickRead.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonQuickRead.BackgroundImage = global::NormeZo.Properties.Resources.messung_starten;
            this._buttonQuickRead.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._buttonQuickRead.FlatAppearance.BorderSize = 0;
            this._buttonQuickRead.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._buttonQuickRead.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._buttonQuickRead.Location = new System.Drawing.Point(27, 194);
            this._buttonQuickRead.Margin = new System.Windows.Forms.Padding(10);
            this._buttonQuickRead.Name = "_buttonQuickRead";
            this._buttonQuickRead.Size = new System.Drawing.Size(138, 89);
            this._buttonQuickRead.TabIndex = 2;
            this._buttonQuickRead.Text = "Quick Reading";
            this._buttonQuickRead.UseVisualStyleBackColor = true;
            this._buttonQuickRead.SizeChanged += new System.EventHandler(this._buttonQuickRead_SizeChanged);
            this._buttonQuickRead.Click += new System.EventHandler(this._buttonQuickRead_Click);
            // 
            // _buttonQuickClient
            // 
            this._buttonQuickClient.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this._buttonQuickClient.BackgroundImage = global::NormeZo.Properties.Resources.klienten_auswaehlen;
            this._buttonQuickClient.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Stretch;
            this._buttonQuickClient.FlatAppearance.BorderSize = 0;
            this._buttonQuickClient.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this._buttonQuickClient.Font = new System.Drawing.Font("Tahoma", 20.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this._buttonQuickClient.Location = new System.Drawing.Point(27, 19);
            this._buttonQuickClient.Margin = new System.Windows.Forms.Padding(10);
            this._buttonQuickClient.Name = "_buttonQuickClient";
            this._buttonQuickClient.Size = new System.Drawing.Size(138, 155);
            this._buttonQuickClient.TabIndex = 2;
            this._buttonQuickClient.Text = "Quick Client";
            this._buttonQuickClient.UseVisualStyleBackColor = true;
            this._buttonQuickClient.SizeChanged += new System.EventHandler(this._buttonQuickClient_SizeChanged);
            this._buttonQuickClient.Click += new System.EventHandler(this._buttonQuickClient_Click);
            // 
            // splitter1
            // 
            this.splitter1.BackColor = System.Drawing.SystemColors.Control;
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Right;
            this.splitter1.Location = new System.Drawing.Point(589, 25);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(3, 715);
            this.splitter1.TabIndex = 12;
            this.splitter1.TabStop = false;
            this.splitter1.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter1_SplitterMoved);
            // 
            // backgroundWorkerImportDB
            // 
            this.backgroundWorkerImportDB.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backgroundWorkerImportDatabase_DoWork);
            this.backgroundWorkerImportDB.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backgroundWorker1_ProgressChanged);
            // 
            // MainWindow
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.SteelBlue;
            this.ClientSize = new System.Drawing.Size(842, 740);
            this.ContextMenuStrip = this._cmsMainWindowContext;
            this.Controls.Add(this.splitter1);
            this.Controls.Add(this._groupBoxQuickButtons);
            this.Controls.Add(this._toolStripMainMenu);
            this.DoubleBuffered = true;
            this.HelpButton = true;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.IsMdiContainer = true;
            this.KeyPreview = true;
            this.MinimumSize = new System.Drawing.Size(800, 599);
            this.Name = "MainWindow";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.MainWindow_FormClosed);
            this.Load += new System.EventHandler(this.MainWindow_Load);
            this.MdiChildActivate += new System.EventHandler(this.MainWindow_MdiChildActivate);
            this.ResizeEnd += new System.EventHandler(this.MainWindow_ResizeEnd);
            this.SizeChanged += new System.EventHandler(this.MainWindow_SizeChanged);
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MainWindow_KeyDown);
            this.Resize += new System.EventHandler(this.MainWindow_Resize);
            this._toolStripMainMenu.ResumeLayout(false);
            this._toolStripMainMenu.PerformLayout();
            this._cmsMainWindowContext.ResumeLayout(false);
            this._groupBoxQuickButtons.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

    } // End class
} // End namespace
