/*
 * Connects the app to HEG sensors through a HegSensorManager and turns their samples into four
 * channels during a recording. A search fills the view's sensor list with each usable name. Names
 * containing "neuro" also get a battery reading. A search runs at construction when no input
 * module exists, or from the view's scan button. With auto-connect on, the search then connects to
 * the sensor with the highest battery. A successful connect sets _isConnected, rebuilds the
 * channels from the active sensor's sample frequency and updates the view. Recording runs
 * prepareRecording, startRecording, stopRecording; start hooks a 10 ms timer that drains the
 * sensor's buffer into the channels, and stop unhooks it.
 */
using NormeZo.DeviceInput;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace NormeZo.HEG
{
    /// <summary>
    /// Talks to hardware only through _sensorManager and reports to the view through HegView, the
    /// same object the base receives as view.
    /// </summary>
    class HegConnectionManager : InputDataConnectionManager
    {
        #region ChannelIds

        /// <summary>
        /// Unique IDs returned by channelList_Add in createInitialChannelList; the timer uses them
        /// to route each sample to its channel, so they are unset until that method has run.
        /// </summary>
        string IdChannelHegRatioDamper;
        string IdChannelHegRatio;
        string IdChannelHegRed;
        string IdChannelHegInfrared;

        #endregion

        #region PropertiesForStateHandling

        HegConnectionView HegView { get; set; }
        /// <summary>
        /// Each property asks the sensor manager afresh on every read. ActiveSensor can be null, as
        /// createInitialChannelList and startRecording test for.
        /// </summary>
        public HegSensor ActiveSensor { get { return _sensorManager.getActiveSensor(); } }
        public string[] UsableSensorNameList { get { return _sensorManager.getUsableSensorsNames(); } }

        /// <summary>
        /// Calls getUsableSensorsNames again on each read, so the count follows the latest search
        /// and is 0 after a search that found nothing.
        /// </summary>
        public int NbUsableSensors { get { return _sensorManager.getUsableSensorsNames().Length; } }
        public bool IsSensorConnected { get { return _sensorManager.IsSensorConnected; } }

        #endregion

        /// <summary>
        /// Subscribes to the sensor manager's events before starting a search, so results raised by
        /// the first search reach sensorManagerEventHandler.
        /// </summary>
        public HegConnectionManager(InputDataConnectionView view) : base(view, "HEG")
        {
            // Event for changes in the connection state
            _sensorManager.EventHandler += sensorManagerEventHandler;
            // The view passed in must be a HegConnectionView; any other type makes this cast throw
            // InvalidCastException.
            HegView = (HegConnectionView)view;

            // The first search always passes doConnect true, so starting up connects automatically
            // to the best-charged sensor if one is found. Viewers of stored sessions do not search.
            if (Program.MainWnd?.InputDataModule == null)
            Task.Run(() =>
            {
                // Runs on a thread-pool thread, so the constructor returns before the search and
                // any automatic connect finish.
                BeginnStart();
            });
        }
        #region CloserEventHandeler

        /// <summary>
        /// Reacts to the manager's search results. FoundNewSensor lists every usable sensor, then
        /// auto-connects if the last search asked for it and nothing is connected yet.
        /// NoSensorsFound only updates the view. Any other message is ignored.
        /// </summary>
        private void sensorManagerEventHandler(object sender, HegSensorManager.HegSensorManagerEventArgs e)
        {
            HegSensorManager.EventMessage message = e.Message;

            switch (message)
            {
                case HegSensorManager.EventMessage.FoundNewSensor:

                    Helper.Auxiliary.logprint(1, "HegConnectionManager.newSensorFound 000");

                    foreach (var devicename in _sensorManager.getUsableSensorsNames())
                    {

                        if (devicename.ToLower().Contains("neuro"))
                        {
                            var batteryTask = _sensorManager.getBatteryValueManager(devicename);
                            // Blocks the thread that raised the event until the battery value
                            // arrives.
                            batteryTask.Wait();
                            double batterieValue = batteryTask.Result;
                            HegView.addNewSensorEntry(batterieValue, devicename);
                        }
                        else
                        {
                            // A value of 0 is shown as "---", because addNewSensorEntryI treats 0
                            // as no battery reading.
                            HegView.addNewSensorEntry(0, devicename);
                        }


                    }

                    // _doAutoConnect holds the flag of the last startSearching call, so after a
                    // manual scan (false) this handler never connects.
                    if (_doAutoConnect && !_sensorManager.IsSensorConnected)
                    {
                        automaticConnect();
                    }

                    HegView.afterSearching();
                    break;
                case HegSensorManager.EventMessage.NoSensorsFound:
                    HegView.afterSearching();
                    break;
            }
        }
        #endregion

        #region connectingAndSearch

        /// <summary>
        /// Created by the field initializer, so it already exists when the constructor body
        /// subscribes to its events.
        /// </summary>
        private HegSensorManager _sensorManager = new HegSensorManager();
        /// <summary>
        /// 10 ms interval; started only in startRecording and stopped in stopRecording.
        /// </summary>
        private System.Timers.Timer _timerReceiveSamples = new System.Timers.Timer(10);

        /// <summary>
        /// Rebuilds the four channels from scratch. Their sample frequency is the active sensor's,
        /// or 0 when no sensor is active.
        /// </summary>
        internal override void createInitialChannelList()
        {
            Helper.Auxiliary.logprint(11, "HegConnectionManager.createInitialChannelList 000");
            channelList_Clear();

            double sampleFrequency = _sensorManager.getActiveSensor() != null ? _sensorManager.getActiveSensor().SampleFrequency : 0;

            // The returned IDs replace any earlier ones, so samples after a reconnect go to the
            // newly created channels.
            IdChannelHegRatioDamper = channelList_Add("Ratio Damper", "001", sampleFrequency);
            IdChannelHegRatio = channelList_Add("Ratio", "002", sampleFrequency);
            IdChannelHegRed = channelList_Add("Red", "003", sampleFrequency);
            IdChannelHegInfrared = channelList_Add("IR", "004", sampleFrequency);

            Helper.Auxiliary.logprint(11, "HegConnectionManager.createInitialChannelList 999");
        }
        public void BeginnStart()
        {
            startSearching(true);
        }
        /// <summary>
        /// async void, so callers cannot await it; it returns to its caller at the first await that
        /// has not completed. _doAutoConnect is set before the search so that a FoundNewSensor
        /// event raised by it sees the current choice.
        /// </summary>
        public async void startSearching(bool doConnect)
        {
            Helper.Auxiliary.logprint(1, string.Format("HegConnectionManager.startSearching 000 : doConenct={0}", doConnect));

            _doAutoConnect = doConnect;
            HegView.startSearching();
            // The loop below reads whatever usable names the manager holds after this call. The
            // event handler may add the same names again, and addNewSensorEntryI skips those as
            // duplicates.
            _sensorManager.searchForSensors();

            foreach (var devicename in _sensorManager.getUsableSensorsNames())
            {

                if (devicename.ToLower().Contains("neuro"))
                {
                    var batteryTask = _sensorManager.getBatteryValueManager(devicename);
                    // Awaited here, while the event handler and automaticConnect block with Wait
                    // for the same call.
                    double batterieValue = await batteryTask;
                    HegView.addNewSensorEntry(batterieValue, devicename);
                }
                else
                {
                    HegView.addNewSensorEntry(0, devicename);
                }


            }

            Helper.Auxiliary.logprint(1, "HegConnectionManager.startSearching 100 : before HegView.afterSearching()");
            // Called before and again after the auto-connect attempt. Once a sensor is connected,
            // afterSearching returns early and leaves the label showing the connection.
            HegView.afterSearching();

            // Manual scans pass false and leave the choice to the user; a sensor connected meanwhile stays.
            if (doConnect && !_sensorManager.IsSensorConnected)
            {
                Helper.Auxiliary.logprint(1, "HegConnectionManager.startSearching 110");
                automaticConnect();
            }

   
            HegView.afterSearching();

            Helper.Auxiliary.logprint(1, "HegConnectionManager.startSearching 999");
        }

        /// <summary>
        /// Picks the usable sensor with the highest battery and connects to it. Example: {A: 80, B:
        /// 95, C: 0} gives a maximum of 95 and picks B. On equal maxima, FirstOrDefault takes the
        /// first match in dictionary enumeration order. Names without "neuro" count as 0, so one of
        /// them wins only when every value is 0.
        /// </summary>
        private void automaticConnect()
        {
            Helper.Auxiliary.logprint(1, "HegConnectionManager.automaticConnect 000");

            Dictionary<string, double> BatterieValuesOfDivices = new Dictionary<string, double>();


            Helper.Auxiliary.logprint(1, String.Format("HegConnectionManager.automaticConnect 120 : {0} sensors", _sensorManager.getUsableSensorsNames().Length));
            foreach (var devicename in _sensorManager.getUsableSensorsNames())
            {

                if (devicename.ToLower().Contains("neuro"))
                {
                    var batteryTask = _sensorManager.getBatteryValueManager(devicename);
                    batteryTask.Wait();
                    double batterieValue = batteryTask.Result;
                    // Dictionary.Add throws ArgumentException if the same name appears twice in
                    // the usable list.
                    BatterieValuesOfDivices.Add(devicename, batterieValue);
                }
                else
                {
                    BatterieValuesOfDivices.Add(devicename, 0);
                }
            }

            Helper.Auxiliary.logprint(1, String.Format("HegConnectionManager.automaticConnect 130 : {0} sensors", BatterieValuesOfDivices.Count));
            // With no usable sensors nothing is attempted, which also keeps Max from throwing on
            // an empty sequence.
            if (BatterieValuesOfDivices.Count != 0)
            {
                double maxBatteryValue = BatterieValuesOfDivices.Values.Max();
                string sensorNameMaxBattery = BatterieValuesOfDivices.FirstOrDefault(x => x.Value == maxBatteryValue).Key;

                Helper.Auxiliary.logprint(1, "HegConnectionManager.automaticConnect 200 : before startConnecting");
                startConnecting(sensorNameMaxBattery);
            }




            Helper.Auxiliary.logprint(1, "HegConnectionManager.automaticConnect 999");
        }
        private bool _doAutoConnect;
        /// <summary>
        /// Connects by name. An empty name, meaning no selection in the view, skips the attempt and
        /// leaves ok false. On failure nothing is changed or shown here. Being async void, callers
        /// learn of success only through the view updates below.
        /// </summary>
        public async void startConnecting(string sensorName)
        {
            Helper.Auxiliary.logprint(1, "HegConnectionManager.startConnecting 000");
            bool ok = false;

            if (sensorName != "")
            {
                Helper.Auxiliary.logprint(1, "HegConnectionManager.startConnecting 100");
                ok = await _sensorManager.Connecting(sensorName);
            }

            if (ok)
            {
                Helper.Auxiliary.logprint(1, "HegConnectionManager.startConnecting 200");
                // Set before the view updates so that isReadyForMeasurement already reports true
                // when afterConnecting raises ReadyForMeasurement.
                _isConnected = true;
                Helper.Auxiliary.logprint(1, "HegConnectionManager.startConnecting 210");
                HegView.afterConnecting(sensorName);
                // The channels are built only now, because their sample frequency comes from the
                // sensor that just became active.
                createInitialChannelList();
                HegView.newSensorConnected();

            }


            Helper.Auxiliary.logprint(1, "HegConnectionManager.startConnecting 999");
        }



        #endregion

        #region Properties

        bool _isConnected = false;
        /// <summary>
        /// An unused connection never blocks a measurement. Otherwise readiness means a connect has
        /// succeeded since the last successful disconnect.
        /// </summary>
        internal override bool isReadyForMeasurement()
        {
            if (!IsUsed)
                return true;

            Helper.Auxiliary.logprint(11, string.Format("HegConnectionManger.isReadyForMeasurement 000 : return {0}", _isConnected));
            return _isConnected;
        }

        /// <summary>
        /// Button path: reads the chosen row's name from the view. With no selection that name is
        /// empty and the overload above does nothing.
        /// </summary>
        public void startConnecting()
        {
            string nameofsensor = HegView.getNameOfChosenSensor();
            startConnecting(nameofsensor);

        }

        #endregion
        #region Disconnecting
        /// <summary>
        /// Only a successful disconnect clears _isConnected; in both cases the view is told the
        /// outcome.
        /// </summary>
        public void Disconnecting()
        {
            Helper.Auxiliary.logprint(1, "HegConnectionManager.Disconnecting 000");

            if (_sensorManager.Disconnecting())
            {
                Helper.Auxiliary.logprint(1, "HegConnectionManager.Disconnecting 100 : _isConnected = false;");
                _isConnected = false;
                HegView.disconnectingView(true);
            }
            else
            {
                HegView.disconnectingView(false);
            }

            Helper.Auxiliary.logprint(1, "HegConnectionManager.Disconnecting 999");
        }

        #endregion
        #region Preparation/Start/Stop-Measurement 

        /// <summary>
        /// Sends the LED value from the view's trackbar to the connected sensor before recording
        /// starts; nothing is sent when the connection is unused.
        /// </summary>
        public override void prepareRecording()
        {
            Helper.Auxiliary.logprint(1, "HegConnectionManager.prepareRecording 000");
            base.prepareRecording();

            if(!IsUsed)
            {
                Helper.Auxiliary.logprint(1, "HegConnectionManager.prepareRecording 999 1 : not used");
                return;
            }

            // do settings:
            if (_sensorManager.getActiveSensor().State == HegSensor.SensorState.IsConnected)
            {
                _sensorManager.getActiveSensor().prepareMeasurement(HegView.getLedValue());
            }

            Helper.Auxiliary.logprint(1, "HegConnectionManager.prepareRecording 999");
        }
        /// <summary>
        /// _sampleCounter numbers the samples since startRecording and gives their time.
        /// _hegRatioDamperBuffer holds the recent ratios for the moving average.
        /// _nbMaxRationDamperBuffer is its size limit, set in startRecording.
        /// </summary>
        int _sampleCounter;
        Queue<float> _hegRatioDamperBuffer = new Queue<float>();
        double _nbMaxRationDamperBuffer;

        public override void startRecording()
        {
            Helper.Auxiliary.logprint(1, "HegConnectionManager.startRecording 000");

            base.startRecording();

            if (!IsUsed)
            {
                Helper.Auxiliary.logprint(1, "HegConnectionManager.startRecording 999 1");
                return;
            }

            // Reset before every recording, so sample time starts again at 0 and no ratios from an
            // earlier run enter the average.
            _sampleCounter = 0;
            _hegRatioDamperBuffer.Clear();
            if (_sensorManager.getActiveSensor() != null)
            {
                // Four seconds' worth of samples: at 10 Hz the limit is 40. Because the check uses
                // >= right after Enqueue, the queue then holds at most 39 values.
                _nbMaxRationDamperBuffer = 4 * _sensorManager.getActiveSensor().SampleFrequency;

                if (_sensorManager.getActiveSensor().State == HegSensor.SensorState.IsConnected)
                {
                    _sensorManager.getActiveSensor().startMeasurement();
                    // The handler is added on every start and removed in stopRecording, so each
                    // start needs a matching stop to avoid a second subscription.
                    _timerReceiveSamples.Elapsed += timer_Elapsed_Heg_Value;
                    _timerReceiveSamples.Start();
                }
                else
                {
                    return;
                }

            }
            else
            {
                return;
            }



            Helper.Auxiliary.logprint(1, "HegConnectionManager.startRecording 999");
        }

        internal Task<double> getBatteryValueManager(string devicename)
        {
            return _sensorManager.getBatteryValueManager(devicename);
        }

        /// <summary>
        /// Stops the sensor's measurement when it is connected, then the sample timer, base and
        /// view (the base stops the view).
        /// </summary>
        public override void stopRecording()
        {
            Helper.Auxiliary.logprint(1, "HegConnectionManager.stopRecording 000");

            if(IsUsed)
            {

                if (_sensorManager.getActiveSensor() != null)
                {
                    if (_sensorManager.getActiveSensor().State == HegSensor.SensorState.IsConnected)
                    {
                        if (_sensorManager.getActiveSensor().Type == HegSensor.SensorType.HegNeuro)
                        {
                            _sensorManager.getActiveSensor().trystopMeasurement();
                        }
                        else
                        {
                            _sensorManager.getActiveSensor().trystopMeasurement();
                        }
                    }

                }
                // Stopping the timer before unhooking keeps new ticks from starting, though a tick
                // already running can still finish.
                _timerReceiveSamples.Stop();
                _timerReceiveSamples.Elapsed -= timer_Elapsed_Heg_Value;

            }

          



            // Runs whether or not the connection is used, so the base always stops.
            base.stopRecording();



            Helper.Auxiliary.logprint(1, "HegConnectionManager.stopRecording 999");
        }


        /// <summary>
        /// For each buffered sample, writes ratio, red and IR at time counter × SampleTimeDiff,
        /// then the mean of the queued ratios to the damper channel. Example: SampleTimeDiff 0.1
        /// and counter 25 give 2.5 s. Ratios 1.0, 2.0 and 3.0 in the queue give a damper value of
        /// 2.0.
        /// </summary>
        private void timer_Elapsed_Heg_Value(object sender, System.Timers.ElapsedEventArgs e)
        {
            // A tick that overruns the 10 ms interval overlaps the next one: one at a time takes
            // the buffer and adds its samples, so the counter and the average stay in order.
            lock (_hegRatioDamperBuffer)
            {
                List<HegSample> buffer = _sensorManager.getActiveSensor().getReceivedPointsBuffer();
                bool erorrstate = _sensorManager.getActiveSensor().ErrorState != HegSensor.Error.NoError;
                // An empty read returns without touching the counter, so time advances only with
                // real samples.
                if (buffer.Count == 0)
                    return;


                foreach (HegSample p in buffer)
                {
                    float timeInSeconds = _sampleCounter * (float)_sensorManager.getActiveSensor().SampleTimeDiff;
                    addSampleToChannelByUniqueID(IdChannelHegRatio, timeInSeconds, p._ratio);
                    addSampleToChannelByUniqueID(IdChannelHegRed, timeInSeconds, p._redValue);
                    addSampleToChannelByUniqueID(IdChannelHegInfrared, timeInSeconds, p._infraRedValue);

                    _hegRatioDamperBuffer.Enqueue(p._ratio);
                    if (_hegRatioDamperBuffer.Count >= _nbMaxRationDamperBuffer)
                        _hegRatioDamperBuffer.Dequeue();
                    float average = 0;
                    foreach (var item in _hegRatioDamperBuffer)
                        average += item;
                    average = average / _hegRatioDamperBuffer.Count;
                    addSampleToChannelByUniqueID(IdChannelHegRatioDamper, timeInSeconds, average);

                    _sampleCounter++;
                }
            }
        }

        #endregion
    }
}
