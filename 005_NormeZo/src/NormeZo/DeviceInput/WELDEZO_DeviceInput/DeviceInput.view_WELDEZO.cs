/*
 * Provides the settings panel for the WELDEZO input connection, adding a favorite combo box and a
 * favorite-lock checkbox to the inherited connection controls. Choosing a favorite makes the
 * WeldezoConnectionManager rebuild its channel list for that favorite's screen. The view then
 * refreshes its controls from the manager and raises a ResetChannels change. Before recording, the
 * favorite controls are disabled and the selected favorite, plus the active client's name,
 * birthday, main window handle and virtual screen size, are passed to the manager. The favorite
 * name is kept in ViewProperties so presets can store it and, when the lock is ticked, reject
 * presets made for another favorite.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DorleRio;
using WeldezoManagerDll;

namespace NormeZo.DeviceInput.WELDEZO_DeviceInput {
  /// <summary>
  /// Displays the WELDEZO-Yellow connection with the Dutch Screen
  /// </summary>
  public class WeldezoConnectionView : InputDataConnectionView {

    #region private definitions
    /// <summary>
    /// Re-entrancy guard for updateScreen, so a timer tick that arrives while an earlier one is
    /// still running returns at once.
    /// </summary>
    private volatile bool _isInAction = false;        // true, if communications partner is still busy
    /// <summary>
    /// True only while the favorite selection handler re-runs initializeGuiControlsFromManager, so
    /// the combo box is not cleared and refilled during its own selection event and the chosen
    /// entry stays selected.
    /// </summary>
    private bool _isInternal = false;
    /// <summary>
    /// Rebuilt on every initializeGuiControlsFromManager call, after the list is cleared, so the
    /// combo box and lock checkbox are never listed twice.
    /// </summary>
    private List<Control> _controlsDisabledDuringRecording = new List<Control>();
    #endregion

    #region ctor
    public WeldezoConnectionView() {
      InitializeComponent();

      _checkBoxFavoriteLock.Text = Resource.S_WeldezoConnectionView_FavoriteLock;
      _labelFavorite.Text = Resource.S_WeldezoConnectionView_Favorite + ":";

      // The manager must exist before initializeGuiControlsFromManager, which reads the favorite
      // descriptions through _weldezoManager, a cast of Manager.
      this.Manager = new WeldezoConnectionManager(this);
      initializeGuiControlsFromManager();

      // only visible the connection is hardware
      this._controlConnectionIsUsed.Enabled = (WeldezoConnectionManager.IsWeldezoInstalled);

      _cbFavorites.Enabled = (WeldezoConnectionManager.IsWeldezoInstalled);
      _checkBoxFavoriteLock.Enabled = (WeldezoConnectionManager.IsWeldezoInstalled);
      setStatusMessage();

      // The wrapping constructor resets FavoriteName to null, so it is set again from the combo
      // box. On first load the selection starts at -1, so it becomes null unless exactly one
      // favorite was found.
      Properties = new WeldezoConnectionView.ViewProperties(Properties);
      // init favname with sth valid ... only can load valid fav from list
      ((WeldezoConnectionView.ViewProperties)Properties).FavoriteName = (string)_cbFavorites.SelectedItem; // 160112

      // Starts the 25 ms designer timer that drives updateScreen.
      _updateTimer.Start();
    }
    #endregion

    #region private Definitions
    /// <summary>
    /// The cast holds because the constructor always assigns a WeldezoConnectionManager to Manager.
    /// </summary>
    private WeldezoConnectionManager _weldezoManager {
      get { return (WeldezoConnectionManager)Manager; }
    }
    #endregion


    #region public code


    public override void closeConnection() {
      base.closeConnection();
    }
    
    public override string getTabName() {
      return "Biograph";
    }

    public override void initializeGuiControlsFromManager() {
      // Inherited controls start below the lock checkbox. With the designer values this is 160 +
      // 17 + 10 = 187 pixels.
      this.YOffset = this._checkBoxFavoriteLock.Location.Y + this._checkBoxFavoriteLock.Height + 10;
      base.initializeGuiControlsFromManager();

      // controls to be disable onStart
      this._controlsDisabledDuringRecording.Clear();

      // The list is empty when WELDEZO is not installed, because the manager then loads no
      // favorites.
      List<string> favDescriptions = this._weldezoManager.getFavoriteDescriptions();
      if (!this._isInternal ) {
        int lastSelectedIndex = _cbFavorites.SelectedIndex;
        _cbFavorites.Items.Clear();
        _cbFavorites.Items.AddRange(favDescriptions.ToArray());
        // With a single favorite it is picked automatically. Otherwise the old index is restored,
        // or the selection is cleared to -1 if the list shrank below it.
        if (favDescriptions.Count == 1) {
          _cbFavorites.SelectedIndex = 0;
        }
        else {
          // Example: the old index was 2 and the list now has 2 entries, so 2 < 2 fails and the
          // selection becomes -1. With an initial index of -1, the -1 stays.
          _cbFavorites.SelectedIndex = (lastSelectedIndex < favDescriptions.Count) ? lastSelectedIndex : -1;  // keep last selection
        }
      }
      this._controlsDisabledDuringRecording.Add(this._cbFavorites);
      this._controlsDisabledDuringRecording.Add(this._checkBoxFavoriteLock);

    }

    /// <summary>
    /// While not recording some controls are enabled, while recordung no. 
    /// </summary>
    public override void prepareRecording() {
      // Runs the base preparation first, then locks the favorite controls, and only then pushes
      // the favorite and client data to the manager, so the selection cannot change after it has
      // been captured.
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.InformationalError, "WeldezoInputDataConnectionView.prepareRecording 000");
      base.prepareRecording();

      // und auch die Optionsbuttons deaktivieren
      foreach (Control c in this._controlsDisabledDuringRecording) {
        c.Enabled = false;
      }
      // to be taken from the selected combobox
      this.setRecordingParameterInManagerFromGui();
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.InformationalError, "WeldezoInputDataConnectionView.prepareRecording 999");
    }

    public override void startRecording() {
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoInputDataConnectionView.startRecording 000");

      base.startRecording();

      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoInputDataConnectionView.startRecording 999");
    }

    /// <summary>
    /// Tells GUI to give up rec state
    /// </summary>
    public override void stopRecording() {
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoInputDataConnectionView.stopRecording 000");
      base.stopRecording();

      // Optionsbuttons reaktivieren
      foreach (Control c in this._controlsDisabledDuringRecording) {
        // The controls are re-enabled only while the connection is used. An unused connection
        // leaves them disabled.
        c.Enabled = this.Manager.IsUsed;
      }

      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoInputDataConnectionView.stopRecording 999");
    }

    /// <summary>
    /// FavoriteName becomes null when nothing is selected.
    /// </summary>
    internal override void collectProperties() {
      base.collectProperties();

      ((WeldezoConnectionView.ViewProperties)this.Properties).FavoriteName = (string)_cbFavorites.SelectedItem;
    }

    /// <summary>
    /// The combo box is enabled or disabled from the preset's IsUsed flag before the base
    /// distribution runs.
    /// </summary>
    internal override void distributeProperties(InputDataConnectionView.ViewProperties idcProperty) {
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.distributeProperties 000 : " + idcProperty.Name);

      // by default the favoritensettigns are enabled 
      this._cbFavorites.Enabled = idcProperty.IsUsed;

      try {
        // A real change of selection runs _cbFavorites_SelectedIndexChanged, which rebuilds the
        // manager's channel list before the base call distributes the preset. The empty catch
        // ignores a preset that is not the WELDEZO properties type.
        this._cbFavorites.SelectedItem = ((WeldezoConnectionView.ViewProperties)idcProperty).FavoriteName;
      }
      catch {
      }

      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.distributeProperties 010 : " + idcProperty.Name);
      base.distributeProperties(idcProperty);

      // restricts disabling manually ticked channels
      if (!WeldezoConnectionManager.IsWeldezoInstalled) {
        // Without an installation the used checkbox is forced off, whatever the preset set through
        // the base call.
        this._controlConnectionIsUsed.Checked = false;
      }
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.distributeProperties 999 : " + idcProperty.Name);
    }
    #endregion

    #region public overrides

    /// <summary>
    /// The checks run in order. The base can veto, an unused connection or an unticked lock accepts
    /// any preset, and otherwise the preset's favorite name must equal the selected entry exactly,
    /// so null matches only null.
    /// </summary>
    override internal bool isPropertiesPresetUsable(InputDataConnectionView.ViewProperties idcProperty) {
      
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.isPropertiesPresetUsable 000 : " + idcProperty.Name);
      if (!base.isPropertiesPresetUsable(idcProperty)) {
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.isPropertiesPresetUsable 999 1: base decides : it is not usable");
        return false;
      }
      if (!Manager.IsUsed) {
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.isPropertiesPresetUsable 999 2: connection unused : it is usable");
        return true;
      }
      if (this._checkBoxFavoriteLock.Checked == false) {
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.isPropertiesPresetUsable 999 3: favorites not locked: it is usable");
        return true;
      }
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.isPropertiesPresetUsable 020 : check favorite name : prop:" + ((WeldezoConnectionView.ViewProperties)idcProperty).FavoriteName + " <-> cmbbox:" + (string)_cbFavorites.SelectedItem);
      if (((WeldezoConnectionView.ViewProperties)idcProperty).FavoriteName != (string)this._cbFavorites.SelectedItem) {
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.isPropertiesPresetUsable 999 3: wrong favorite name");
        return false;
      }
      Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.CallTracing, "WeldezoConnectionView.isPropertiesPresetUsable 999 9");
      return true;
    }


    override protected void controlConnectionIsUsed_CheckedChanged(object sender, EventArgs e) {
      base.controlConnectionIsUsed_CheckedChanged(sender, e);
      // The combo box follows the manager's used flag after the base has handled the checkbox
      // change.
      this._cbFavorites.Enabled = this.Manager.IsUsed;
    }
    #endregion

    #region protected overwritten definitions

    /// <summary>
    /// WeldeZo sets the channels in the manager, so evth must be used
    /// </summary>
    /// <returns></returns>
    override protected List<int> createIndexListOfUsedChannelsFromGUI() {
      // Every manager channel counts as used, so the result is simply the indices 0 to count-1,
      // e.g. [0, 1, 2] for three channels.
      int ChA1 = this._weldezoManager.channelList_Count();
      List<int> l = new List<int>();
      for (int a = 0; a < ChA1; a++) {
        l.Add(a);
      }
      return l;
    }
    #endregion

    #region message control - protected overwritten definitions

    /// <summary>
    /// This artificial fn allows each tab to set its own messages,
    /// either ok messages or error messages
    /// </summary>
    override protected void setStatusMessage() {
      // Four outcomes: connection unused; not ready because no favorite has built a channel list
      // yet (red); ready but no channel ticked (red); ready with at least one channel (normal
      // message).
      if (this.Manager.IsUsed) {
        Color colorDisturbanceCriticity = Color.Red;  
        if (_weldezoManager.isReadyForMeasurement()) {
          bool isOneSelected = false;
          // The scan stops at the first channel property marked as used.
          foreach ( ChannelInputViewController.ViewProperties ps in this.Properties.ChannelPropertyList) {
            if (ps.IsUsed) { isOneSelected = true; break;  }
          }
          if (isOneSelected) { 
            setStatusMessage(Resource.S_WeldezoConnectionView001);
          }
          else {
            setStatusMessage(Resource.S_WeldezoConnectionView002,colorDisturbanceCriticity);
          }
        }
        else {
          setStatusMessage(Resource.S_WeldezoConnectionView003,colorDisturbanceCriticity);
        }
      }
      else {
        // manager.isUsed = false
        setStatusMessage(Resource.S_WeldezoConnectionView004);
      }
    }
    #endregion

    #region event handling

    /// <summary>
    /// The order matters. The name is stored for presets, the manager builds the favorite's
    /// channels, the controls are refreshed from those channels, and finally listeners are told to
    /// reset their channels.
    /// </summary>
    private void _cbFavorites_SelectedIndexChanged(object sender, EventArgs e) {
      // Get the description of the favorite
      string favoriteDescription = (string)_cbFavorites.SelectedItem;

      // store the favorite name for saving it in presetxml
      try {
        ((WeldezoConnectionView.ViewProperties)this.Properties).FavoriteName = (string)_cbFavorites.SelectedItem;
      }
      catch {
      }

      // Pass it to manager
      _weldezoManager.createInitialChannelListForFavoriteByDescription(favoriteDescription);

      // With the new channels, update the REST: e.g. the listing of the channels: refresh of spinners and sampleratelists
      this._isInternal = true;   // to ensure, that name is being kept
      // Re-reads the new channel list into the inherited controls while _isInternal keeps the
      // combo box items untouched.
      this.initializeGuiControlsFromManager();
      this._isInternal = false;

      // simulate change also for manager to form a new channelList for favorite
      this.OnChangedConnection(ChangeMode.ResetChannels);
    }

    /// <summary>
    /// Transfers the GUI-selected parameters to the manager
    /// This fn calls the BIOFEEDBACK-Device Methode
    /// </summary>
    private void setRecordingParameterInManagerFromGui() {
      string favoriteDescription = (string)_cbFavorites.SelectedItem;
      // Without an active client nothing is passed, so the manager keeps whatever recording
      // parameters it held before.
      if (Program.MainWnd.ActiveClient == null) { return;	}

      string firstName = Program.MainWnd.ActiveClient.FirstName;
      string lastName = Program.MainWnd.ActiveClient.LastName;
      DateTime birthday = Program.MainWnd.ActiveClient.BirthDay;
      IntPtr hWnd = Program.MainWnd.Handle;
      // The virtual screen spans all monitors, not just the primary one.
      Int32 screenWidth = SystemInformation.VirtualScreen.Width;
      Int32 screenHeight = SystemInformation.VirtualScreen.Height;

      // The manager ignores this call when no favorite is selected. If both names are null, it
      // substitutes placeholder names.
      _weldezoManager.setRecordingParameter(favoriteDescription, firstName, lastName, birthday, hWnd, screenWidth, screenHeight);
    }


    /// <summary>
    /// Screeen transfer
    /// </summary>
    private void updateScreen() {
      // A tick that overlaps a running update is dropped rather than queued.
      if (_isInAction)
        return; // keine Neuankömmlinge mehr
      _isInAction = true;

      if (_weldezoManager.ErrorStateAsString.Length < 0) {
        System.Windows.Forms.MessageBox.Show("WELDEZO-Error: " + _weldezoManager.ErrorStateAsString);
      }
      _isInAction = false;
    }

    /// <summary>
    /// Update all the channelvalues
    /// </summary>
    private void updateTimer_Tick(object sender, EventArgs e) {
      // Runs on the UI thread every timer interval.
      updateScreen();
    }
    #endregion

    #region standard controls: dispose & initializeComponent
    /// <summary>
    /// An einem gewissen Punkt muss die Verbindung explizit geschlossen - noch nicht  werden.
    /// </summary>
    /// <param name="disposing"></param>
    protected override void Dispose(bool disposing) {
      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.InformationalError, "WeldezoInputDataConnectionView.Dispose 000");
      // The manager is disposed on every call, whatever the disposing flag, and before the base
      // dispose.
      _weldezoManager.Dispose();
      if (disposing && (components != null)){
        components.Dispose();
      }
      base.Dispose(disposing);

      Helper.Auxiliary.WriteLine((int)Config.DebugLevelEnum.InformationalError, "WeldezoInputDataConnectionView.Dispose 999");
    }

    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.ComboBox _cbFavorites;
    private System.Windows.Forms.Timer _updateTimer;
    private System.Windows.Forms.CheckBox _checkBoxFavoriteLock;
    private System.Windows.Forms.Label _labelFavorite;

    #region Windows Form Designer generated code
    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent() {
      this.components = new System.ComponentModel.Container();
      this._cbFavorites = new System.Windows.Forms.ComboBox();
      this._updateTimer = new System.Windows.Forms.Timer(this.components);
      this._checkBoxFavoriteLock = new System.Windows.Forms.CheckBox();
      this._labelFavorite = new System.Windows.Forms.Label();
      this.SuspendLayout();
      // 
      // _cbFavorites
      // 
      this._cbFavorites.FormattingEnabled = true;
      this._cbFavorites.Location = new System.Drawing.Point(15, 133);
      this._cbFavorites.Name = "_cbFavorites";
      this._cbFavorites.Size = new System.Drawing.Size(224, 21);
      this._cbFavorites.TabIndex = 1;
      this._cbFavorites.SelectedIndexChanged += new System.EventHandler(this._cbFavorites_SelectedIndexChanged);
      // 
      // _updateTimer
      // 
      this._updateTimer.Interval = 25;
      this._updateTimer.Tick += new System.EventHandler(this.updateTimer_Tick);
      // 
      // _checkBoxFavoriteLock
      // 
      this._checkBoxFavoriteLock.AutoSize = true;
      this._checkBoxFavoriteLock.Location = new System.Drawing.Point(15, 160);
      this._checkBoxFavoriteLock.Name = "_checkBoxFavoriteLock";
      this._checkBoxFavoriteLock.Size = new System.Drawing.Size(174, 17);
      this._checkBoxFavoriteLock.TabIndex = 2;
      this._checkBoxFavoriteLock.Text = "_only_Presets_forThis_Favorite";
      this._checkBoxFavoriteLock.UseVisualStyleBackColor = true;
      // 
      // _labelFavorite
      // 
      this._labelFavorite.AutoSize = true;
      this._labelFavorite.Location = new System.Drawing.Point(15, 114);
      this._labelFavorite.Name = "_labelFavorite";
      this._labelFavorite.Size = new System.Drawing.Size(63, 13);
      this._labelFavorite.TabIndex = 3;
      this._labelFavorite.Text = "_Favorite_ :";
      // 
      // WeldezoConnectionView
      // 
      this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.BackColor = System.Drawing.SystemColors.Control;
      this.Controls.Add(this._labelFavorite);
      this.Controls.Add(this._checkBoxFavoriteLock);
      this.Controls.Add(this._cbFavorites);
      this.Name = "WeldezoConnectionView";
      this.Size = new System.Drawing.Size(286, 777);
      this.Controls.SetChildIndex(this._controlConnectionIsUsed, 0);
      this.Controls.SetChildIndex(this._cbFavorites, 0);
      this.Controls.SetChildIndex(this._checkBoxFavoriteLock, 0);
      this.Controls.SetChildIndex(this._labelFavorite, 0);
      this.ResumeLayout(false);
      this.PerformLayout();

    }
    #endregion
    #endregion

    #region special settings

    /// <summary>
    /// these properties are stored in preset files
    /// </summary>
    [Serializable]
    new public class ViewProperties : InputDataConnectionView.ViewProperties {

      /// <summary>
      /// The base copy carries the shared settings, but FavoriteName always starts as null. Clone
      /// copies it separately.
      /// </summary>
      public ViewProperties(InputDataConnectionView.ViewProperties other)
        : base(other) {
        FavoriteName = null;
      }

      /// <summary>
      /// Copy all data into the clone-class serializable
      /// </summary>
      /// <returns></returns>
      override internal InputDataConnectionView.ViewProperties Clone() {
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.InformationalError, "WeldezoConnectionView.ViewProperties.Clone 000");
        InputDataConnectionView.ViewProperties p = base.Clone();

        // A failed base clone gives null, and the favorite name is then not copied.
        if (p == null) { return null; }

        WeldezoConnectionView.ViewProperties cp = new WeldezoConnectionView.ViewProperties(p);
        cp.FavoriteName = this.FavoriteName;
        Helper.Auxiliary.logprint((int)Config.DebugLevelEnum.InformationalError, "WeldezoConnectionView.ViewProperties.Clone 999");
        return cp;
      }

      /// <summary>
      /// Holds the favorite's description text, which is what the combo box shows and what the
      /// manager searches for.
      /// </summary>
      public string FavoriteName { get; set; }
    }
    #endregion
  }

}
