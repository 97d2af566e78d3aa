using System;
using System.Collections.Generic;
using System.Windows.Forms;
// lokale Verweise auf Vorhandens-Dlls
using WeldezoManagerDll;
using DorleRio;

namespace NormeZo.DeviceInput.WELDEZO_DeviceInput {
  /// <summary>
  /// Zuständig für BIOFEEDBACK_DEVICE WELDEZO (Biograph und MyoScan)
  /// </summary>
  public class WeldezoConnectionManager : InputDataConnectionManager {
    #region private data
    private WeldezoManagerDll.WeldezoManager _weldezoManager;
    private List<DorleRio.FavoriteInfo> _favoriteInfoList;
    private Dictionary<int, string> _channelIdList = new Dictionary<int, string>();
    private System.Timers.Timer _timerLookForNewsamples = new System.Timers.Timer();
    
    private string _favoriteFileName;
    private string _favoriteDescription;
    private string _firstName;
    private string _lastName;
    private DateTime _birthday;
    private IntPtr _hWnd;
    private Int32 _screenWidth;
    private Int32 _screenHeight;

    private bool _isInitialized = false;

    #endregion

    #region private definitions
    private WeldezoConnectionView WeldezoView {
      get { return (WeldezoConnectionView)View; }
    }
    #endregion

    #region public definitions
    public bool IsWeldezoRunning {
      get { return _weldezoManager.IsWeldezoRunning; }
    }
    public static bool IsWeldezoInstalled {
      get { return (WeldezoManagerDll.WeldezoManager.IsWeldezoInstalled); }
    }
    #endregion


    #region  Dispose
    internal void Dispose() {
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.Dispose 000");
      _weldezoManager.Dispose();
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.Dispose 999");
    }
    #endregion


    #region public code

    /// <summary>
    /// Connect to BargraphV3.exe before any channels are used.
    /// Prepare the basic screen and all default parameters 
    /// </summary>
    /// <param name="view"></param>
    public WeldezoConnectionManager(InputDataConnectionView view)
      : base(view, "WELDEZO") {
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.ctor 000");
      // An installed copy with no detected language still creates the manager, but the connection
      // is marked unused.
      if (!WeldezoManagerDll.WeldezoManager.IsWeldezoInstalled || WeldezoManagerDll.WeldezoManager.WeldezoLanguage == WeldezoManagerDll.WeldezoManager.WeldezoLang.Unkown) {
        this.IsUsed = false;
      }

      _weldezoManager = new WeldezoManagerDll.WeldezoManager();

      _favoriteInfoList = new List<DorleRio.FavoriteInfo>();
      // Without an installation the list stays empty rather than null, so favorite lookups find
      // nothing.
      if (WeldezoManagerDll.WeldezoManager.IsWeldezoInstalled) {
        // listet alle enthaltenen Screens auf: Fkt. in einer Clientdatenbank
        List<string> allFavFiles = new List<string>();
        // Only this one favorite file is queried, so the combo box can only offer screens that it
        // contains.
        allFavFiles.Add("EvdeTia Universal 01.fvr");
        _favoriteInfoList = _weldezoManager.getFavoriteInfoList(allFavFiles);
      }

      _timerLookForNewsamples.Elapsed += new System.Timers.ElapsedEventHandler(lookForNewSamples_Tick);
      // The interval is 10 ms, but Start is called only in startRecording, so polling runs only
      // between start and stop.
      _timerLookForNewsamples.Interval = 10;

    }

    /// <summary>
    /// Runs on a System.Timers thread pool thread, not the UI thread, roughly every 10 ms while
    /// recording. It only reads the map and forwards samples, so the map should not be rebuilt
    /// while the timer is running.
    /// </summary>
    private void lookForNewSamples_Tick(object sender, System.Timers.ElapsedEventArgs e) {

      // Only the device channel count bounds the loop, because mapped indices need not be
      // contiguous from zero; indices without a map entry are skipped below.
      int maxCh = _weldezoManager.NbChannels;

      for (int j = 0; j < maxCh; j++) {
        if (_weldezoManager.MsgChannelNewSamples(j) == true) {
          WELDEZO.WeldezoSampleList bsl = _weldezoManager.getReceivedSamples(j);
          // A channel index can report new samples without being in the map; those samples are
          // fetched, which drains them, and then dropped.
          if (_channelIdList.ContainsKey(j)) {
            foreach ( WELDEZO.WeldezoSample bs in bsl ) {
              // WELDEZO time in sec: here WELDEZO.WeldezoSample.Time is convertet in InputDataStorageChannelSample.Time 
              this.addSampleToChannelByUniqueID(_channelIdList[j], new InputDataStorageChannelSample((float)bs.Time, (float)bs.Value));
            }
          }
        }
      }
    }

    /// <summary>
    /// Creates a basic list after start of WELDEZO but before any favorite is selected
    /// </summary>
    override internal void createInitialChannelList() {
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.createInitialChannelList 000");
      this.channelList_Clear();
      // now the channels are ready for creation ...
    }

    /// <summary>
    /// indicates whethe enough information has arrived
    /// </summary>
    /// <returns></returns>
    override internal bool isReadyForMeasurement() {
      // An unused connection must not block the measurement start, so it reports ready.
      if (!IsUsed) { return true; }

      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, string.Format("WeldezoConnectionManger.isReadyForMeasurement 000 : return {0}", _isInitialized));
      return (_isInitialized);
    }

    /// <summary>
    /// Gets the description for the favorite, selected by the user
    /// Updates the infolist of channels used by the favorite.
    /// </summary>
    /// <param name="description"></param>
    internal void createInitialChannelListForFavoriteByDescription(string description) {
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.createInitialChannelList by favorite 000 : " + description);
      DorleRio.FavoriteInfo fav;
      // Find returns null when no favorite has this description, and reading ScreenFileName then
      // throws. Descriptions are compared with ordinal, case-sensitive Equals, and the first match
      // wins when two are equal.
      fav = _favoriteInfoList.Find(delegate(FavoriteInfo item) { return item.Description.Equals(description); });

      List<DorleRio.CiChannelInfo> ctIiList = _weldezoManager.getChannelInfoListOfScreen(fav.ScreenFileName);

      // The categories are replaced, not merged, so a channel from the previously selected
      // favorite never stays in a category.
      _channelCategory["HEG"] = new HashSet<string>();
      _channelCategory["MyoScan"] = new HashSet<string>();
      _channelCategory["Resp"] = new HashSet<string>();
      _channelCategory["HR/BVP"] = new HashSet<string>();

      _channelIdList.Clear();
      // then the basic channel list should be cleared 
      this.channelList_Clear();
      // IDs are three-digit, zero-padded counters in screen order: the first channel gets "000"
      // and the twelfth gets "011". Past 999 they grow to four digits.
      int uniqueID = 0;
      foreach (CiChannelInfo ciItem in ctIiList){
        // form here: e.g. D HEG/1 or Q cEMG/2  ( D = diagram, Q = quazzi )
        string channelID = this.channelList_Add(ciItem.Channel.Description, string.Format("{0:000}", uniqueID++), ciItem.Channel.getSampleFrequency(), ciItem.Channel.Unit);

        // example: [{'alg':022},{'sens':4050},{'p1':8},{'p2':1},{'p3':31444}]
        // example: [{':022'},{':4050'},{':8'},{':1'},{':31444'}]
        string tree = ciItem.ChannelConfig.getTree().ToString();
        // The pattern needs the exact code between any single surrounding characters, so "022"
        // matches ':022' but "0022" or "22" does not. One tree can match several patterns and land
        // in more than one category.
        if (System.Text.RegularExpressions.Regex.IsMatch(tree, @"\[\{.\:.022.\}\]")) {
          this._channelCategory["HEG"].Add(channelID);
        }
        if (System.Text.RegularExpressions.Regex.IsMatch(tree, @"\[\{.\:.023.\}\]")) {
          this._channelCategory["HEG"].Add(channelID);
        }
        if (System.Text.RegularExpressions.Regex.IsMatch(tree, @"\[\{.\:.001.\}\]")) {
          this._channelCategory["MyoScan"].Add(channelID);
        }
        if (System.Text.RegularExpressions.Regex.IsMatch(tree, @"\[\{.\:.008.\}\]")) {
          this._channelCategory["Resp"].Add(channelID);
        }
        if (System.Text.RegularExpressions.Regex.IsMatch(tree, @"\[\{.\:.005.\}\]")) {
          this._channelCategory["HR/BVP"].Add(channelID);
        }

        // Add throws if two channel infos share a CiChannelIndex. The map from index to ID is what
        // the sample timer uses to route samples.
        this._channelIdList.Add(ciItem.CiChannelIndex, channelID);
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, string.Format("WeldezoConnectionManager.createInitialChannelList by favorite 010 : desc:{0} id:{1} ix:{2} ### conf:{3} ### tree:{4} ### ", ciItem.Channel.Description, channelID, ciItem.CiChannelIndex, ciItem.ChannelConfig, ciItem.ChannelConfig.getTree().ToString()));
      }
      // Set once any favorite has been loaded and never reset here, so later readiness checks stay
      // true after the first successful load.
      _isInitialized = true;
      // gui fills the missing channel infos from its own memory
    }

    /// <summary>
    /// Returns the "Description" for all loadad favs
    /// </summary>
    /// <returns></returns>
    internal List<string> getFavoriteDescriptions() {
      List<string> dsl = new List<string>();

      if (_favoriteInfoList != null) {
        foreach (DorleRio.FavoriteInfo fi in _favoriteInfoList) {
          dsl.Add(fi.Description);
        }
      }

      return dsl;
    }

    internal void setRecordingParameter(string favoriteDescription, string firstName, string lastName, DateTime birthday, IntPtr hWnd, Int32 screenWidth, Int32 screenHeight) {
      // dummy call - one favorite must be set in all cases. In other cases there is a design error
      if (favoriteDescription == null) { return; }

      DorleRio.FavoriteInfo fav = _favoriteInfoList.Find(delegate(FavoriteInfo item) { return item.Description.Equals(favoriteDescription); });
      // Only the file name is kept; the directory part of the favorite path is dropped.
      _favoriteFileName = System.IO.Path.GetFileName(fav.FavoriteFileName);
      _favoriteDescription = favoriteDescription;
      // Placeholder names are used only when both names are null; one missing name is passed on as
      // null.
      if (firstName == null && lastName == null) {
        _firstName = "_EvdeTia_";
        _lastName = "_Pro_";
      }
      else {
        _firstName = firstName;
        _lastName = lastName;
      }
      _birthday = birthday;
      _hWnd = hWnd;
      _screenWidth = screenWidth;
      _screenHeight = screenHeight;
    }

    /// <summary>
    /// Called on start to close only these channels that the user decided to use previously.
    /// </summary>
    override public void prepareRecording() {
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.prepareRecording 000");

      // inherited: call to view and setting of the channels to used
      base.prepareRecording();

      if (!this.IsUsed) {
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.prepareRecording 999 1 : not used");
        return;
      }
      // recreate all channels of the selected fav
      createInitialChannelListForFavoriteByDescription(this._favoriteDescription);

      _weldezoManager.prepareWeldezoForRecording(this._favoriteFileName, this._firstName, this._lastName, this._birthday, this._hWnd, this._screenWidth, this._screenHeight);
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.prepareRecording 999");
    }

    /// <summary>
    /// called on the beginn 
    /// </summary>
    override public void startRecording() {
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.startRecording 000");

      base.startRecording();
      
      if (!this.IsUsed) {
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.InformationalError, "WeldezoConnectionManager.startRecording 999 1");
        return;
      }
      // The timer starts before the measurement, so the first samples are polled as soon as they
      // arrive.
      this._timerLookForNewsamples.Start();
      _weldezoManager.startWeldezoMeasurement();

      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.startRecording 999 9");
    }

    /// <summary>
    /// Stops the measurement
    /// </summary>
    override public void stopRecording() {
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionManager.stopRecording 000");

      if (this.IsUsed) {
        // The measurement is closed before polling stops, so a final tick may still run against
        // the closed measurement.
        _weldezoManager.stopAndCloseWeldezoMeasurement();
        this._timerLookForNewsamples.Stop(); 
      }

      base.stopRecording();
      // The view is told last, after the base stop.
      this.View.stopRecording();
    }

    internal string ConnectionStateToString() {
      return _weldezoManager.ConnectionState.ToString();
    }

    // <summary>
    // Tries to get the description of currently running screen.
    // Only good for debugging to print out what was received
    // </summary>
    public string dbgScreenTitleFromWindow {
      get { return _weldezoManager.dbgScreenTitleFromWindow; }
    }

    public string ErrorStateAsString {
      get { return _weldezoManager.ErrorStateAsString; }
    }

    public bool IsConnected  {
      get { return _weldezoManager.IsConnected; }
    }

    public bool MsgChannelNumberChanged {
      get { return _weldezoManager.MsgChannelNumberChanged; }
    }

    public int NbChannels {
      get { return _weldezoManager.NbChannels; }
    }

    public bool MsgNewMessages {
      get { return _weldezoManager.MsgNewMessages; }
    }
    #endregion

    #region new

    /// <summary>
    /// indicates the WELDEZO_client which is needed by the input. used in diagapp for retrieving the PA-Scale
    /// </summary>
    /// <returns></returns>
    internal DorleRio.BgcClient getActiveClient() {
      return _weldezoManager.getActiveClient();
    }

    /// <summary>
    /// filename of the fav referred as TempScreen
    /// </summary>
    /// <returns></returns>
    internal string getActiveScreen01FileName() {
      return _weldezoManager.getActiveScreen01FileName();
    }

    /// <summary>
    /// gets the filename of the csf which refers to this app: e.g. c:\Business\test.csf
    /// </summary>
    /// <returns></returns>
    internal string getActiveChannelsetFilename() {
      return _weldezoManager.getActiveChannelsetFilename();
    }

    /// <summary>
    /// Tries to close the recording of weldezo
    /// </summary>
    internal void closeWELDEZO() {
      _weldezoManager.closeWeldezo();
    }

    /// <summary>
    /// This is used in cases where the diag app dows not close and this is has been walkaround, first used in MB Universal
    /// </summary>
    internal void killWELDEZO() {
      _weldezoManager.killWeldezo();
    }
    #endregion

    #region  channel specialities

    /// <summary>
    /// Tells us whether something has changed in the channel
    /// </summary>
    /// <param name="ixChannel"></param>
    /// <returns></returns>
    internal Boolean MsgChannelFormatChanged(int ixChannel) {
      return _weldezoManager.MsgChannelFormatChanged(ixChannel);
    }
    #endregion


    /// <summary>
    /// Methode needed by es and bs to collct and resend .0 command passed from WELDEZO
    /// </summary>
    /// <returns></returns>
    internal List<string> getNewMessages() {
      return _weldezoManager.getNewMessages();
    }
  }
}
