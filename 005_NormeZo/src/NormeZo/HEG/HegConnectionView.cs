/*
 * WinForms panel for HEG sensors: scan, connect and disconnect buttons, a list of found sensors
 * with battery levels, an LED trackbar and a status label. It creates its own HegConnectionManager
 * in the constructor and passes user actions to it. The manager calls back into addNewSensorEntry,
 * afterSearching, afterConnecting, newSensorConnected and disconnectingView, sometimes from non-UI
 * threads, which is why several of them marshal with Invoke. enableControls derives button states
 * from the used flag and the connection state. Recording disables the controls until stopRecording
 * restores them. After a Neuro sensor connects, a 10 s timer refreshes its battery value in the
 * list while no measurement runs.
 */
using NormeZo.DeviceInput;
using Helper;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Timers;
using System.Threading;
using System.Windows.Forms;
using static NormeZo.HEG.HegSensor;

namespace NormeZo.HEG
{
    /// <summary>
    /// InitializeComponent has to run before the manager is created, because the manager's first
    /// search calls back into these controls.
    /// </summary>
    public class HegConnectionView : InputDataConnectionView
    {
        #region Member

        #region GUIControls

        private System.ComponentModel.IContainer components;
        Button _scanButton;
        Button _connectButton;
        Button _disconnectButton;
        ListView _sensorsListView;
        System.Windows.Forms.TrackBar _ledValueTrackBar;
        Label _sensorStateLabel;

        #endregion

        /// <summary>
        /// The same object as the base Manager, typed so HEG-only members are reachable without
        /// casts.
        /// </summary>
        HegConnectionManager HegManager;

        /// <summary>
        /// Filled in initializeGuiControlsFromManager, disabled in prepareRecording and re-enabled
        /// from the used flag in stopRecording.
        /// </summary>
        List<Control> _controlsDisabledDuringRecording = new List<Control>();
        /// <summary>
        /// Fires every 10 s. It is hooked and started in afterConnecting for Neuro sensors, then
        /// unhooked and stopped in disconnectingView after a successful disconnect.
        /// </summary>
        System.Timers.Timer _timerBattery = new System.Timers.Timer(10000);


        #endregion

        #region Initialization

        public HegConnectionView()
        {
            InitializeComponent();

            // Manager
            Manager = new HegConnectionManager(this);
            HegManager = (HegConnectionManager)Manager;

            initializeGuiControlsFromManager();

            _scanButton.Text = Resource.S_HegConnectionView_Search;
            _connectButton.Text = Resource.S_HegConnectionView_Connect;
            _disconnectButton.Text = Resource.S_HegConnectionView_Disconnect;


            _sensorsListView.Columns.Add(Resource.S_HegConnectionView1, 170);
            _sensorsListView.Columns.Add(Resource.S_HegConnectionView2, 55);
            _sensorsListView.View = View.Details;
            _sensorsListView.GridLines = true;
            _sensorsListView.FullRowSelect = true;
            // Cancels every column resize and restores the old width, so the columns stay at 170
            // and 55 pixels.
            _sensorsListView.ColumnWidthChanging += delegate (object s, ColumnWidthChangingEventArgs e)
            {
                e.Cancel = true;
                e.NewWidth = _sensorsListView.Columns[e.ColumnIndex].Width;
            };
        }

        #region Überschriebene Funktionen

        public override string getTabName()
        {
            return "HEG";
           
        }

        public override void initializeGuiControlsFromManager()
        {
            Helper.Auxiliary.WriteLine(11, "HegConnectionView.initializeGuiControlsFromManager 000");
            // Base controls start 10 pixels below the status label; with the designer's label at y
            // 316 and height 13, YOffset is 339.
            YOffset = _sensorStateLabel.Location.Y + _sensorStateLabel.Height + 10;

            base.initializeGuiControlsFromManager();

            // Cleared first so that a repeated call does not add the controls twice.
            _controlsDisabledDuringRecording.Clear();
            _controlsDisabledDuringRecording.Add(_scanButton);
            _controlsDisabledDuringRecording.Add(_connectButton);
            _controlsDisabledDuringRecording.Add(_disconnectButton);
            _controlsDisabledDuringRecording.Add(_sensorsListView);
            _controlsDisabledDuringRecording.Add(_ledValueTrackBar);

            Helper.Auxiliary.WriteLine(11, "HegConnectionView.initializeGuiControlsFromManager 999");
        }

        public override void prepareRecording()
        {
            Helper.Auxiliary.WriteLine(1, "HegConnectionView.prepareRecording 000");
            base.prepareRecording();
            // Scan, connect, disconnect, the list and the LED bar are all locked so the sensor
            // setup cannot change during a recording.
            foreach (Control item in _controlsDisabledDuringRecording)
            {
                item.Enabled = false;
            }
            Helper.Auxiliary.WriteLine(1, "HegConnectionView.prepareRecording 999");
        }
        public override void startRecording()
        {
            Helper.Auxiliary.logprint(11, "HegConnectionView.startRecording 000");


            base.startRecording();



            Helper.Auxiliary.logprint(11, "HegConnectionView.startRecording 999");
        }
        public override void stopRecording()
        {
            Helper.Auxiliary.logprint(11, "HegConnectionView.stopRecording 000");

            base.stopRecording();

            // After recording, the controls follow the "used" flag. This sets the list and LED
            // bar, and enableControls then narrows the buttons to the connection state.
            foreach (Control item in _controlsDisabledDuringRecording)
            {
                item.Enabled = Manager.IsUsed;
            }
            enableControls();




            Helper.Auxiliary.logprint(11, "HegConnectionView.stopRecording 999");
        }
        #endregion

        #endregion

        #region GuiEvents

        /// <summary>
        /// May be called from the manager's search or event threads. Invoke runs the add on the UI
        /// thread and waits until it is done.
        /// </summary>
        internal void addNewSensorEntry(double batteryvalue, string devicename)
        {
            if (_sensorsListView.InvokeRequired)
            {
                _sensorsListView.Invoke(new MethodInvoker(() =>
                {
                    addNewSensorEntryI(batteryvalue, devicename);
                }));
            }
            else
            {
                addNewSensorEntryI(batteryvalue, devicename);
            }
        }

        /// <summary>
        /// Battery 0 is shown as "---"; any other value is shown as, for example, "87%". A name
        /// already in the list is not added again, and its battery text stays as it was.
        /// </summary>
        internal void addNewSensorEntryI(double batteryvalue, string devicename)
        {
            string textBatteryValue;

            if (batteryvalue == 0)
                textBatteryValue = "---";
            else
                textBatteryValue = batteryvalue + "%";


            bool containKey = false;
            foreach (ListViewItem item in _sensorsListView.Items)
            {
                if (item.Text == devicename)
                {
                    containKey = true;
                    break;
                }
            }

            if (!containKey)
            {
                ListViewItem entry = new ListViewItem(new string[] { devicename, textBatteryValue });
                _sensorsListView.Items.Add(entry);
            }

        }

        /// <summary>
        /// Battery polling starts only for Neuro sensors. Each call adds the handler once, and
        /// disconnectingView removes one.
        /// </summary>
        internal void afterConnecting(string connectedDevice)
        {
            if (HegManager.ActiveSensor.Type == SensorType.HegNeuro)
            {
                _timerBattery.Elapsed += timer_Elapsed_Battery;
                _timerBattery.Start();
            }

            string text = string.Format(Resource.S_HegConnectionView_ConnectedWith, connectedDevice);
            Helper.Auxiliary.logprint(1, "HegConnectionView.afterConnecting 100 : Text=" + text);
            if (this.InvokeRequired)
            {
                _sensorStateLabel.Invoke(new MethodInvoker(() =>
                {
                    enableControls();
                    _sensorStateLabel.Text = text;
                }));
            }
            else
            {
                enableControls();
                _sensorStateLabel.Text = text;
            }

            // Raised after the label and buttons are updated, since the Invoke above waits for the
            // UI thread to finish.
            OnChangedConnection(ChangeMode.ReadyForMeasurement);
        }

        /// <summary>
        /// The text reads "1 sensor" or "N sensors". When a sensor is already connected, the text
        /// is only logged and the label keeps the connection message.
        /// </summary>
        internal void afterSearching()
        {
            string text;

            if (HegManager.NbUsableSensors == 1)
            {
                text = string.Format(Resource.S_HegConnectionView_Found1Sensor, HegManager.NbUsableSensors);
            }
            else
            {
                text = string.Format(Resource.S_HegConnectionView_FoundXSensors, HegManager.NbUsableSensors);
            }

             Helper.Auxiliary.logprint(1, "HegConnectionView.afterSearching 100 : Text=" + text);

            if (HegManager.IsSensorConnected)
            {
                return;
            }

            if (this.InvokeRequired)
            {
                // Two separate Invoke calls, each blocking until the UI thread has run it.
                _connectButton.Invoke(new MethodInvoker(() =>
                {
                    enableControls();
                }));
                _sensorStateLabel.Invoke(new MethodInvoker(() =>
                {
                    _sensorStateLabel.Text = text;
                }));
            }
            else
            {
                enableControls();
                _sensorStateLabel.Text = text;
            }



            setStatusMessage();
            Helper.Auxiliary.logprint(11, "HegConnectionView.afterSearching 999");


        }


        /// <summary>
        /// state is the outcome of the manager's disconnect. Only success stops battery polling;
        /// both outcomes re-evaluate the buttons, status and readiness.
        /// </summary>
        internal void disconnectingView(bool state)
        {

            if (state)
            {
                _sensorStateLabel.Text = Resource.S_HegConnectionView_Disconnected;

                _timerBattery.Elapsed -= timer_Elapsed_Battery;
                _timerBattery.Stop();

            }
            else
            {
                _sensorStateLabel.Text = Resource.S_HegConnectionView_DisconnectionFailed;
            }

            enableControls();
            setStatusMessage();
            OnChangedConnection(ChangeMode.ReadyForMeasurement);
        }

        /// <summary>
        /// The designer range is 1 to 9 with a default of 4; the manager sends this value to the
        /// sensor in prepareRecording.
        /// </summary>
        internal int getLedValue()
        {
            return _ledValueTrackBar.Value;
        }

        /// <summary>
        /// Remembers the selected row index. An empty
        /// result tells startConnecting to do nothing.
        /// </summary>
        internal string getNameOfChosenSensor()
        {
            // Returns the first selected row's name and shows the connecting message. With no
            // selection it shows a hint and returns an empty string. It writes the label directly,
            // so it must be called on the UI thread.
            if (_sensorsListView.SelectedItems.Count > 0)
            {
                _sensorStateLabel.Text = Resource.S_HegConnectionView_EstablishConnection;
                string nameofsensor = _sensorsListView.SelectedItems[0].Text;
                return nameofsensor;
            }
            else
            {
                _sensorStateLabel.Text = Resource.S_HegConnectionView_NoSensorChosen;
            }

            return "";
        }

        internal void newSensorConnected()
        {
            Helper.Auxiliary.logprint(1, "HegConnectionView.newSensorConnected 000");
            // Shows the active sensor's own name and raises ReadyForMeasurement again, after
            // afterConnecting already did once for the same connect.
            string text = string.Format(Resource.S_HegConnectionView_ConnectedWith, HegManager.ActiveSensor.SensorName);
            Helper.Auxiliary.logprint(1, "HegConnectionView.newSensorConnected 100 : text = " + text);
            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(() =>
                {

                    _sensorStateLabel.Text = text;

                }));
            }
            else
            {
                _sensorStateLabel.Text = text;
            }
            OnChangedConnection(ChangeMode.ReadyForMeasurement);

        }

        /// <summary>
        /// Clears the list before a new search. Rows are re-added as results come in.
        /// </summary>
        internal void startSearching()
        {
            Helper.Auxiliary.WriteLine(11, "HegConnectionView.startSearching 000");
            // Connect and scan stay disabled until enableControls runs again.
            _connectButton.Enabled = false;
            _scanButton.Enabled = false;
            _sensorsListView.Items.Clear();
            _sensorStateLabel.Text = Resource.S_HegConnectionView_SensorSearch;
            Helper.Auxiliary.WriteLine(11, "HegConnectionView.startSearching 999");
        }
        #endregion

        /// <summary>
        /// Picks one of five messages. Unused gives a plain note. Ready with at least one channel
        /// used gives a normal message. Ready with no channel used is shown in red. Not ready with
        /// no sensors found is red, and so is not ready with sensors found.
        /// </summary>
        protected override void setStatusMessage()
        {
            if(Manager.IsUsed)
            {
                if(Manager.isReadyForMeasurement())
                {
                    bool isSomethingUsed = false;
                    foreach (ChannelInputViewController.ViewProperties item in Properties.ChannelPropertyList)
                    {
                        if(item.IsUsed)
                        {
                            isSomethingUsed = true;
                            break;
                        }
                    }

                    if(isSomethingUsed)
                    {
                        setStatusMessage(Resource.S_HegConnectionView001);
                        return;
                    }
                    else
                    {
                        setStatusMessage(Resource.S_HegConnectionView002, Color.Red);
                        return;
                    }
                }
                else
                {
                    if(HegManager.NbUsableSensors == 0)
                    {
                        setStatusMessage(Resource.S_HegConnectionView003, Color.Red);
                        return;
                    }
                    else
                    {
                        setStatusMessage(Resource.S_HegConnectionView004, Color.Red);
                        return;
                    }
                }
            }
            else
            {
                setStatusMessage(Resource.S_HegConnectionView005);
                return;
            }
        }

        #region GuiEvents
        /// <summary>
        /// Re-evaluates the buttons whenever the "used" checkbox changes.
        /// </summary>
        protected override void controlConnectionIsUsed_CheckedChanged(object sender, EventArgs e)
        {
            base.controlConnectionIsUsed_CheckedChanged(sender, e);
            enableControls();
        }

        private void ConnectButton_Click(object sender, EventArgs e)
        {
            ((HegConnectionManager)Manager).startConnecting();
        }

        private void DisconnectButton_Click(object sender, EventArgs e)
        {
            _sensorStateLabel.Text = Resource.S_HegConnectionView_TryToDisconnect;
            ((HegConnectionManager)Manager).Disconnecting();
        }

        /// <summary>
        /// Connect needs the used flag, at least one found sensor and no connection. Disconnect
        /// needs the used flag and a connection. Scan, the LED bar and the list need only the used
        /// flag. Example: used, 2 sensors found and not connected gives connect on and disconnect
        /// off.
        /// </summary>
        private void enableControls()
        {
            _connectButton.Enabled = Manager.IsUsed && (HegManager.NbUsableSensors != 0 && !HegManager.IsSensorConnected);
            _disconnectButton.Enabled = Manager.IsUsed && HegManager.IsSensorConnected;
            _scanButton.Enabled = Manager.IsUsed;
            _ledValueTrackBar.Enabled = Manager.IsUsed;

            _sensorsListView.Enabled = Manager.IsUsed;
        }

        /// <summary>
        /// false: a manual scan lists sensors but leaves connecting to the user.
        /// </summary>
        private void ScanButton_Click(object sender, EventArgs e)
        {
            ((HegConnectionManager)Manager).startSearching(false);

        }

        private void StartMeasurButton_Click(object sender, EventArgs e)
        {
            // Prepare runs before start, so the LED value reaches the sensor before the
            // measurement begins.
            Program.MainWnd.InputDataModule.prepareRecording();
            Program.MainWnd.InputDataModule.startRecording();
        }

        private void StopMeasurButton_Click(object sender, EventArgs e)
        {
            Program.MainWnd.InputDataModule.stopRecording();
        }

        /// <summary>
        /// Runs on a timer thread every 10 s. It skips the read while a measurement runs; otherwise
        /// it waits for the battery value, then writes it to the list on the UI thread.
        /// </summary>
        private void timer_Elapsed_Battery(object sender, ElapsedEventArgs e)
        {
            if (HegManager.ActiveSensor.IsMeasurementRunning)
                return;
            var batteryTask = HegManager.ActiveSensor.getBatteryValue();

            batteryTask.Wait();
            double batteryvalue = batteryTask.Result;

            if (this.InvokeRequired)
            {
                Invoke(new Action(() =>
                {
                    // Writes to the row whose name matches the active sensor.
                    setActiveSensorBattery(batteryvalue);

                }));
            }
            else
            {
                setActiveSensorBattery(batteryvalue);
            }

        }

        /// <summary>
        /// Unlike addNewSensorEntryI, writes the raw value even when it is 0, giving "0%".
        /// </summary>
        private void setActiveSensorBattery(double batteryvalue)
        {
            foreach (ListViewItem item in _sensorsListView.Items)
            {
                if (item.Text == HegManager.ActiveSensor.SensorName)
                    item.SubItems[1].Text = batteryvalue.ToString() + "%";
            }
        }

        /// <summary>
        /// Reads each listed name containing "neuro" in turn, waits for its battery, and writes
        /// "---" for 0 or the value with "%" into that row.
        /// </summary>
        private void timer_Elapsed_BatteryI(object sender, ElapsedEventArgs e)
        {
            for (int i = 0; i < _sensorsListView.Items.Count; i++)
            {
                string devicename = _sensorsListView.Items[i].Text;
                if (devicename.ToLower().Contains("neuro"))
                {
                    var batteryTask = HegManager.getBatteryValueManager(devicename);
                    batteryTask.Wait();
                    double batterieValue = batteryTask.Result;
                    string textBatteryValue;

                    if (batterieValue == 0)
                        textBatteryValue = "---";
                    else
                        textBatteryValue = batterieValue + "%";
                    _sensorsListView.Items[i].SubItems[1].Text = textBatteryValue;

                }


            }
        }
        #endregion

        #region VisualElements

        #region Windowsdesigner
        /// <summary>
        /// Disposes the designer's components only when disposing is true, then lets the base
        /// dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. The default button texts are replaced in the constructor, and the
        /// trackbar is set between BeginInit and EndInit so its Minimum, Maximum and Value apply
        /// together.
        /// </summary>
        private void InitializeComponent()
        {
            this._scanButton = new System.Windows.Forms.Button();
            this._connectButton = new System.Windows.Forms.Button();
            this._disconnectButton = new System.Windows.Forms.Button();
            this._sensorsListView = new System.Windows.Forms.ListView();
            this._ledValueTrackBar = new System.Windows.Forms.TrackBar();
            this._sensorStateLabel = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this._ledValueTrackBar)).BeginInit();
            this.SuspendLayout();
            // 
            // _scanButton
            // 
            this._scanButton.Location = new System.Drawing.Point(18, 114);
            this._scanButton.Name = "_scanButton";
            this._scanButton.Size = new System.Drawing.Size(67, 23);
            this._scanButton.TabIndex = 1;
            this._scanButton.Text = "Suchen";
            this._scanButton.UseVisualStyleBackColor = true;
            this._scanButton.Click += new System.EventHandler(this.ScanButton_Click);
            // 
            // _connectButton
            // 
            this._connectButton.Location = new System.Drawing.Point(107, 114);
            this._connectButton.Name = "_connectButton";
            this._connectButton.Size = new System.Drawing.Size(70, 23);
            this._connectButton.TabIndex = 2;
            this._connectButton.Text = "Verbinden";
            this._connectButton.UseVisualStyleBackColor = true;
            this._connectButton.Click += new System.EventHandler(this.ConnectButton_Click);
            // 
            // _disconnectButton
            // 
            this._disconnectButton.Location = new System.Drawing.Point(194, 114);
            this._disconnectButton.Name = "_disconnectButton";
            this._disconnectButton.Size = new System.Drawing.Size(72, 23);
            this._disconnectButton.TabIndex = 3;
            this._disconnectButton.Text = "Trennen";
            this._disconnectButton.UseVisualStyleBackColor = true;
            this._disconnectButton.Click += new System.EventHandler(this.DisconnectButton_Click);
            // 
            // _sensorsListView
            // 
            this._sensorsListView.HideSelection = false;
            this._sensorsListView.Location = new System.Drawing.Point(19, 147);
            this._sensorsListView.Name = "_sensorsListView";
            this._sensorsListView.Size = new System.Drawing.Size(247, 116);
            this._sensorsListView.TabIndex = 6;
            this._sensorsListView.UseCompatibleStateImageBehavior = false;
            // 
            // _ledValueTrackBar
            // 
            this._ledValueTrackBar.Location = new System.Drawing.Point(18, 269);
            this._ledValueTrackBar.Maximum = 9;
            this._ledValueTrackBar.Minimum = 1;
            this._ledValueTrackBar.Name = "_ledValueTrackBar";
            this._ledValueTrackBar.Size = new System.Drawing.Size(147, 45);
            this._ledValueTrackBar.TabIndex = 9;
            this._ledValueTrackBar.Value = 4;
            // 
            // _sensorStateLabel
            // 
            this._sensorStateLabel.AutoSize = true;
            this._sensorStateLabel.Location = new System.Drawing.Point(22, 316);
            this._sensorStateLabel.Name = "_sensorStateLabel";
            this._sensorStateLabel.Size = new System.Drawing.Size(91, 13);
            this._sensorStateLabel.TabIndex = 13;
            this._sensorStateLabel.Text = "SensorStateLabel";
            // 
            // HegConnectionView
            // 
            this.Controls.Add(this._sensorStateLabel);
            this.Controls.Add(this._ledValueTrackBar);
            this.Controls.Add(this._sensorsListView);
            this.Controls.Add(this._disconnectButton);
            this.Controls.Add(this._connectButton);
            this.Controls.Add(this._scanButton);
            this.Name = "HegConnectionView";
            this.Size = new System.Drawing.Size(288, 641);
            this.Controls.SetChildIndex(this._controlConnectionIsUsed, 0);
            this.Controls.SetChildIndex(this._scanButton, 0);
            this.Controls.SetChildIndex(this._connectButton, 0);
            this.Controls.SetChildIndex(this._disconnectButton, 0);
            this.Controls.SetChildIndex(this._sensorsListView, 0);
            this.Controls.SetChildIndex(this._ledValueTrackBar, 0);
            this.Controls.SetChildIndex(this._sensorStateLabel, 0);
            ((System.ComponentModel.ISupportInitialize)(this._ledValueTrackBar)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
        #endregion
    }

}
