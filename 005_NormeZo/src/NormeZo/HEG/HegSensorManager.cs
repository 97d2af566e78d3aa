/*
 * Finds Bluetooth LE devices whose names start with "HEG", keeps the ones that pass a connection
 * check, and tracks one of them as the active sensor. searchForSensors creates and starts a
 * DeviceWatcher. Its Added callback builds a HegSensor for each matching device, waits for
 * ConnectCheck, and appends the sensor to _usableSensors when no sensor with that name is listed
 * yet, raising FoundNewSensor. EnumerationCompleted raises NoSensorsFound if the list is still
 * empty by then. Callers choose a sensor by name through Connecting, which makes it the active
 * sensor, and read names, IDs or battery voltage from the same list that the watcher callbacks
 * fill.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Windows.Devices.Bluetooth;
using Windows.Devices.Enumeration;
using Windows.Foundation;
using Windows.Storage.Streams;

using Windows.Storage;

using System.Runtime.InteropServices.WindowsRuntime;

using Helper;
using System.Runtime.CompilerServices;

namespace NormeZo.HEG {
    public class HegSensorManager {

        /// <summary>
        /// Sensors that passed ConnectCheck, one per SensorName; the lookups by name or ID below
        /// take the first match.
        /// </summary>
        List<HegSensor>                       _usableSensors    = new List<HegSensor>();
        Dictionary<string, double>            foundDevicesValues = new Dictionary<string, double>();

        public class HegSensorManagerEventArgs : EventArgs {
            public HegSensorManagerEventArgs(EventMessage message) { Message = message; }
            public EventMessage Message { get; private set; }
        }

        public enum EventMessage {
            None = 0,
            FoundNewSensor = 1,
            NoSensorsFound = 2
        }

        public delegate void HegSensorManagerEventHandler(object sender, HegSensorManagerEventArgs e);
        public delegate void NoSensorsFoundEventHandler(object sender, EventArgs e);

        //---------------------------------------------------------

        public event HegSensorManagerEventHandler EventHandler;

        /// <summary>
        /// Raises EventHandler with the given message; nothing happens when no handler is
        /// subscribed.
        /// </summary>
        void OnHegSensorManagerEvent(EventMessage message) {
            if (EventHandler != null)
                EventHandler(this, new HegSensorManagerEventArgs(message));
        }


        #region 

        /// <summary>
        /// True only when a sensor has been made active and that sensor reports itself connected.
        /// </summary>
        public bool IsSensorConnected {
            get {
                return ((_activeSensor != null && _activeSensor.IsConnected));
            }
        }

        DeviceWatcher  _deviceWatcher;
        HegSensor      _activeSensor;


        void DeviceWatcher_Stopped(DeviceWatcher sender, object args) {
            Auxiliary.logprint(1, "HegSensorManager.DeviceWatcher_Stopped 000");
        }


        /// <summary>
        /// Fires once the watcher has finished its first pass; if no sensor has been accepted by
        /// then, subscribers get NoSensorsFound.
        /// </summary>
        void DeviceWatcher_EnumerationCompleted(DeviceWatcher sender, object args) {
            if (_usableSensors.Count == 0) { 
                OnHegSensorManagerEvent(EventMessage.NoSensorsFound);
            }
        }

        void DeviceWatcher_Removed(DeviceWatcher sender, DeviceInformationUpdate args) {
            Auxiliary.logprint(11, string.Format("HegSensorManager.DeviceWatcher_Removed 000 : {0} {1}", args.Id, args.Kind));
        }

        void DeviceWatcher_Updated(DeviceWatcher sender, DeviceInformationUpdate args) {
            Auxiliary.logprint(11, string.Format("HegSensorManager.DeviceWatcher_Updated 000 : {0} {1}", args.Id, args.Kind));
        }

        void DeviceWatcher_Added(DeviceWatcher sender, DeviceInformation deviceInfo) {
            
            // Endpoints with an empty name are ignored.
            if (deviceInfo.Name != "") {
                Helper.Auxiliary.logprint(11, "HegSensorManager.DeviceWatcher_Added 010 : device name = " + deviceInfo.Name);
                Helper.Auxiliary.logprint(11, "HegSensorManager.DeviceWatcher_Added 010 : device name = " + deviceInfo.Id);

                // The prefix test is case-sensitive, while the type test below ignores case: "HEG
                // Neuro 2" becomes HegNeuro, and "HEG-01" becomes Arduino.
                if (deviceInfo.Name.StartsWith("HEG", StringComparison.Ordinal)) {

                    HegSensor newSensor = null;

                    if (deviceInfo.Name.ToLower().Contains("neuro")) {
                        newSensor = new HegSensor(deviceInfo.Name, deviceInfo.Id, HegSensor.SensorType.HegNeuro);
                    } else {
                        newSensor = new HegSensor(deviceInfo.Name, deviceInfo.Id, HegSensor.SensorType.Arduino);
                    }
                    newSensor.ChangeState(HegSensor.SensorState.IsUsable);
                    // The duplicate check is by name, so a second device with a listed name is
                    // dropped even if its connection check succeeds.
                    int ix = _usableSensors.FindIndex(hegDevice => hegDevice.SensorName.Equals(newSensor.SensorName));

                    Task<bool> tb = newSensor.ConnectCheck();
                    // Blocks this callback until the connection check completes, so its result is
                    // known before the sensor is added.
                    tb.Wait();
                    Helper.Auxiliary.logprint(11, string.Format("HegSensorManager.DeviceWatcher_Added 500 : ix == -1:{0}, tb.Result:{1}", (ix == -1), tb.Result));

                    // A sensor is kept and announced only when its name is new and the check
                    // returned true.
                    if ((ix == -1) && tb.Result) {
                        _usableSensors.Add(newSensor);
                        Helper.Auxiliary.logprint(11, "HegSensorManager.DeviceWatcher_Added 900");
                        OnHegSensorManagerEvent(EventMessage.FoundNewSensor);
                    }
                }
            }
        }

        /// <summary>
        /// Each call builds a new watcher for unpaired Bluetooth LE association endpoints and asks
        /// for their address and connection properties.
        /// </summary>
        public void searchForSensors() {
            Auxiliary.logprint(1, "HegSensorManager.searchForSensors 000");

            string[] requestedProperties = { "System.Devices.Aep.DeviceAddress", "System.Devices.Aep.IsConnected", "System.Devices.Aep.Bluetooth.Le.IsConnectable" };

            _deviceWatcher = DeviceInformation.CreateWatcher(BluetoothLEDevice.GetDeviceSelectorFromPairingState(false),
                                                             requestedProperties,
                                                             DeviceInformationKind.AssociationEndpoint);

            // Register event handlers before starting the watcher.
            _deviceWatcher.Added   += DeviceWatcher_Added;
            _deviceWatcher.Updated += DeviceWatcher_Updated;
            _deviceWatcher.Removed += DeviceWatcher_Removed;
            _deviceWatcher.EnumerationCompleted += DeviceWatcher_EnumerationCompleted;
            _deviceWatcher.Stopped += DeviceWatcher_Stopped;

            Auxiliary.logprint(1, "HegSensorManager.searchForSensors 100");
            // Start the watcher.
            _deviceWatcher.Start();
            // Holds the caller for one second after Start; discovered sensors are still reported
            // through FoundNewSensor events, which may also come after this method returns.
            Thread.Sleep(1000);
            Auxiliary.logprint(1, "HegSensorManager.searchForSensors 999");
        }


        /// <summary>
        /// Looks the sensor up by its exact name and repeats the connection check; only on success
        /// does it become active, which is then looked up again by its ID.
        /// </summary>
        public async Task<Boolean> Connecting(string sensorname) {
            HegSensor sensor = _usableSensors.FirstOrDefault(hegDevice => hegDevice.SensorName == sensorname);

            if (!await sensor.ConnectCheck()) {
                return false;
            }

            setActiveSensor(sensor.SensorId);
            return true;
        }

        /// <summary>
        /// Releases the active sensor; false when there is none or it was not released.
        /// </summary>
        public bool Disconnecting() {
            // The active sensor stays assigned after disconnecting, so IsSensorConnected then
            // depends on the sensor's own IsConnected.
            return _activeSensor != null && _activeSensor.disconnecting();
        }

        /// <summary>
        /// If no listed sensor has this ID, the active sensor becomes null and IsSensorConnected
        /// returns false.
        /// </summary>
        public void setActiveSensor(string sensorID) {
            _activeSensor = _usableSensors.FirstOrDefault(hegDevice => hegDevice.SensorId == sensorID);
        }

        public HegSensor getActiveSensor() {
            return _activeSensor;
        }

        /// <summary>
        /// Returns 0.0 without reading anything when the sensor is not a mini BLE device.
        /// </summary>
        public async Task<double> getBatteryValueManager(string sensorname) {
            double voltage = 0.0;
            HegSensor hg = _usableSensors.FirstOrDefault(hegDevice => hegDevice.SensorName == sensorname);

            if (hg.IsMiniBle) {
                voltage = await hg.getBatteryValue();
            }

            return voltage;
        }


        /// <summary>
        /// Names come in list order, like the IDs from getUsableSensorsIDs, so index i of both
        /// arrays refers to the same sensor while the list is unchanged.
        /// </summary>
        public string[] getUsableSensorsNames() {
            string[] deviceNames = new string[_usableSensors.Count];
            int      index       = 0;

            foreach (HegSensor hg in _usableSensors) {
                deviceNames[index] = hg.SensorName;
                index++;
            }
            return deviceNames;
        }

        public string[] getUsableSensorsIDs() {
            string[] deviceNames = new string[_usableSensors.Count];
            int index = 0;

            foreach (HegSensor hg in _usableSensors) {
                deviceNames[index] = hg.SensorId;
                index++;
            }
            return deviceNames;
        }

        /// <summary>
        /// Returns null instead of an empty dictionary, so callers must test for null.
        /// </summary>
        public Dictionary<string, double> foundDevices() {

            if (foundDevicesValues.Count == 0) {
                return null;
            }

            return foundDevicesValues;
        }
        #endregion

    } // End class
} // End: namespace NormeZo.HEG
