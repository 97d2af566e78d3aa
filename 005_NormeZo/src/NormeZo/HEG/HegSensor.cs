/*
 * Manages one heart-rate-style optical sensor over Bluetooth LE, in either Arduino or HegNeuro
 * form, and turns its notification packets into a buffer of HegSample values. ConnectCheck must
 * run first: it opens the device, finds the fitness and device-information services and picks the
 * characteristics for the sensor type. startMeasurement then enables notifications and arms a 3 s
 * watchdog timer, which each incoming packet restarts. Characteristic_ValueChanged_HEG decodes
 * each packet, fills gaps in HegNeuro time markers by interpolation, and appends to a list guarded
 * by _hegSampleLock. A consumer drains that list with getReceivedPointsBuffer, and disconnecting
 * releases the GATT objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Timers;
using Windows.Devices.Bluetooth;
using Windows.Devices.Bluetooth.GenericAttributeProfile;
using Windows.Storage.Streams;
using Helper;

namespace NormeZo.HEG
{
    public class HegSensor
    {
        /// <summary>
        /// Connection lifecycle: ConnectCheck sets IsConnected, disconnecting sets IsUsable;
        /// IsMeasuring only appears here through ChangeState or the public setter.
        /// </summary>
        public enum SensorState
        {
            None,
            IsUsable,
            IsConnected,
            IsMeasuring
        };

        /// <summary>
        /// Chooses the packet layout in convertBytesToHegSample, the characteristics resolved in
        /// ConnectCheck and the sample rate set by the Type setter.
        /// </summary>
        public enum SensorType
        {
            None,
            Arduino,
            HegNeuro
        }

        /// <summary>
        /// NoNewData is set only by the watchdog timer when no packet arrives within its interval;
        /// ConnectCheck and disconnecting reset it to NoError.
        /// </summary>
        public enum Error
        {
            NoError,
            NoNewData
        }

        /// <summary>
        /// UUIDs are compared with Guid.ToString(), which yields lowercase hyphenated text, so
        /// these constants must stay lowercase in that same form to match; all use the Bluetooth
        /// base UUID suffix.
        /// </summary>
        private static string HEG_Service_fitness = "00001827-0000-1000-8000-00805f9b34fb";
        private static string HEG_Arduino_Characteristic_fitness_Notify = "00001855-0000-1000-8000-00805f9b34fb";
        private static string HEG_MiniBLE_Characteristic_fitness_Notify = "00001825-0000-1000-8000-00805f9b34fb";
        private static string HEG_Characteristic_fitness_brightness = "00001823-0000-1000-8000-00805f9b34fb";
        private static string HEG_Characteristic_fitness_ON_OFF = "00001824-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Battery Service and its Battery Level characteristic from the Bluetooth standard, read
        /// as a single byte in getBatteryValue.
        /// </summary>
        private static string HEG_Service_battery = "0000180f-0000-1000-8000-00805f9b34fb";
        private static string HEG_Characteristic_battery = "00002a19-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Device Information Service and its Firmware Revision String characteristic, read in
        /// getVersion.
        /// </summary>
        private static string HEG_Service_FirmwareVersion = "0000180a-0000-1000-8000-00805f9b34fb";
        private static string HEG_Characteristic_FirmwareVersion = "00002a26-0000-1000-8000-00805f9b34fb";
        /// <summary>
        /// Set for the whole of disconnecting so that a concurrent getBatteryValue returns 0 at
        /// once instead of opening the device; volatile because it is read from other threads.
        /// </summary>
        private volatile bool _isDisconnecting;
        /// <summary>
        /// Once true, ConnectCheck returns true without touching Bluetooth; only disconnecting
        /// clears it, so a reconnect needs a prior successful disconnecting.
        /// </summary>
        private bool _isConnectChecked;
        /// <summary>
        /// Guards _hegSamples, which the notification callback fills on a Bluetooth thread while
        /// getReceivedPointsBuffer and getNbReceivedPointsInBuffer read it from the consumer.
        /// </summary>
        private object _hegSampleLock = new object();
        private GattDeviceServicesResult _service = null;
        private GattDeviceService _fitnessService = null;
        private GattDeviceService _deviceInformationService = null;
        private BluetoothLEDevice _bluetoothLeDevice = null;
        private byte[] _bytesHegValue;
        /// <summary>
        /// Watchdog for the measurement stream: startMeasurement arms it with a 3000 ms interval
        /// and every notification stops and restarts it.
        /// </summary>
        private System.Timers.Timer _timerTimeOutError = new System.Timers.Timer();
        /// <summary>
        /// Last HegNeuro time marker seen, with 255 stored as 0; -1 means no packet yet since
        /// startMeasurement, which turns off duplicate and gap checks for the first packet.
        /// </summary>
        private int _oldTimeMarker = -1;
        private byte[] _OldbytesHegValue = new byte[8];
        GattCharacteristic _startStopCharacteristic = null;
        GattCharacteristic _brightnessCharacteristic = null;
        GattCharacteristic _batteryCharacteristic = null;
        GattCharacteristic _valueHegMiniBleCharacteristic = null;
        GattCharacteristic _firmwareVersionCharacteristic;
        GattCharacteristic _valueHegArduino = null;
        /// <summary>
        /// Samples received but not yet collected; interpolated samples for missing markers are
        /// inserted here ahead of the sample that revealed the gap.
        /// </summary>
        private List<HegSample> _hegSamples = new List<HegSample>();
        public int LedCurrentValue { get; private set; }
        public double BatteryState { get; private set; }
        public bool IsMeasurementRunning { get; private set; }
        public string FirmwareVersion { get; private set; }
        public double SampleFrequency { get; private set; }
        public double SampleTimeDiff { get; private set; }
        public string SensorName { get; set; }
        public string SensorId { get; set; }
        public bool IsConnected
        {
            get
            {
                return ((State == SensorState.IsConnected) || (State == SensorState.IsMeasuring));
            }
        }
        private SensorState _state;
        /// <summary>
        /// Public setter bypasses ConnectCheck and disconnecting, so IsConnected reflects whatever
        /// was last assigned.
        /// </summary>
        public SensorState State
        {
            get { return _state; }
            set { _state = value; }
        }
        public void ChangeState(SensorState newstate)
        {
            _state = newstate;
        }

        private SensorType _sensorType;
        public SensorType Type
        {
            get { return _sensorType; }
            // Derives the sample rate from the type: HegNeuro gives 64 Hz and SampleTimeDiff 1/64
            // = 0.015625 s, Arduino 30 Hz and about 0.0333 s. For None the frequency is left as it
            // was, which is 0 on a new instance, making SampleTimeDiff positive infinity.
            private set
            {
                _sensorType = value;
                switch (value)
                {
                    case SensorType.Arduino:
                        SampleFrequency = 30.0;
                        break;
                    case SensorType.HegNeuro:
                        SampleFrequency = 64.0;
                        break;
                }
                SampleTimeDiff = 1.0 / SampleFrequency;
            }
        }

        public bool IsArduino
        {
            get { return (Type == SensorType.Arduino); }
        }

        public bool IsMiniBle
        {
            get { return (Type == SensorType.HegNeuro); }
        }
        public Error ErrorState { get; internal set; }

        public HegSensor()
        {
        }

        /// <summary>
        /// Tabs in the name are replaced by spaces; setting Type last through the property also
        /// fills SampleFrequency and SampleTimeDiff.
        /// </summary>
        public HegSensor(string sensorname, string sensorid, SensorType sensorType)
        {
            SensorId = sensorid;
            SensorName = sensorname.Replace('\t', ' ');
            Type = sensorType;
        }

        /// <summary>
        /// Opens its own BluetoothLEDevice from SensorId rather than reusing the connection from
        /// ConnectCheck, so it can be called without a prior ConnectCheck. BatteryState keeps its
        /// last value whenever the service, characteristic or read is missing or fails, and that
        /// value is returned.
        /// </summary>
        public async System.Threading.Tasks.Task<double> getBatteryValue(int nbRetries = 10)
        {
            if (_isDisconnecting)
                return 0;

            BluetoothLEDevice batteryDevice = await BluetoothLEDevice.FromIdAsync(SensorId);
            GattDeviceServicesResult batteryServices = await batteryDevice.GetGattServicesAsync();

            if (batteryServices.Status == GattCommunicationStatus.Success)
            {
                var services = batteryServices.Services;

                // Usual Service UUID
                GattDeviceService batteryService = services.FirstOrDefault(y => y.Uuid.ToString() == HEG_Service_battery);
                try
                { 
                    if (batteryService != null)
                    {
                        var characteristics = await batteryService.GetCharacteristicsAsync();

                        if (characteristics.Status == GattCommunicationStatus.Success)
                        {
                            var characteristics2 = characteristics.Characteristics;

                            _batteryCharacteristic = characteristics2.FirstOrDefault(y => y.Uuid.ToString() == HEG_Characteristic_battery);

                            GattCharacteristicProperties props = _batteryCharacteristic.CharacteristicProperties;

                            if (props.HasFlag(GattCharacteristicProperties.Read))
                            {
                                var result2 = await _batteryCharacteristic.ReadValueAsync();
                                if (result2.Status == GattCommunicationStatus.Success)
                                {
                                    DataReader reader = DataReader.FromBuffer(result2.Value);
                                    // Battery Level is one unsigned byte, normally a percentage
                                    // from 0 to 100, stored here as a double.
                                    BatteryState = Convert.ToDouble(reader.ReadByte());
                                }
                            }
                            batteryDevice.Dispose();
                            batteryService.Dispose();
                        }
                    }
                }
                catch
                {
                    // On any exception the read is retried after 500 ms by awaiting a new call, at
                    // most nbRetries times, until it succeeds or the sensor is disconnecting; after
                    // that the last value read is returned.
                    if (nbRetries == 0)
                        return BatteryState;
                    await System.Threading.Tasks.Task.Delay(500);
                    System.Threading.Tasks.Task<double> experimenttask = getBatteryValue(nbRetries - 1);
                    return await experimenttask;
                }
            }

            return BatteryState;
        }

        /// <summary>
        /// Resolves the services and characteristics that all later calls depend on. It returns
        /// false if listing services or fitness characteristics fails; State becomes IsConnected
        /// only on success, while a failed device-information listing just leaves FirmwareVersion
        /// unread.
        /// </summary>
        public async System.Threading.Tasks.Task<bool> ConnectCheck()
        {
            if (_isConnectChecked)
                return true;

            _bluetoothLeDevice = await BluetoothLEDevice.FromIdAsync(SensorId);
            _service = await _bluetoothLeDevice.GetGattServicesAsync();

            if (_service.Status == GattCommunicationStatus.Success)
            {
                // Usual Service UUID
                _fitnessService = _service.Services.FirstOrDefault(x => x.Uuid.ToString() == HEG_Service_fitness);
                _deviceInformationService = _service.Services.FirstOrDefault(x => x.Uuid.ToString() == HEG_Service_FirmwareVersion);

                // Characteristic for Notify
                GattCharacteristicsResult characteristics = await _fitnessService.GetCharacteristicsAsync();
                GattCharacteristicsResult characteristics2 = await _deviceInformationService.GetCharacteristicsAsync();

                if (characteristics.Status == GattCommunicationStatus.Success)
                {
                    // Set before the firmware read so the sensor counts as connected even if
                    // reading the version is slow.
                    State = SensorState.IsConnected;
                    ErrorState = Error.NoError;

                    if (characteristics2.Status == GattCommunicationStatus.Success)
                    {
                        _firmwareVersionCharacteristic = characteristics2.Characteristics.FirstOrDefault(x => x.Uuid.ToString() == HEG_Characteristic_FirmwareVersion);
                        await getVersion();
                    }

                    var fitnessCharacteristics = characteristics.Characteristics;

                    // HegNeuro gets start/stop, brightness and notify characteristics; Arduino
                    // only a notify characteristic, so _startStopCharacteristic and
                    // _brightnessCharacteristic stay null for it.
                    if (Type == SensorType.HegNeuro)
                    {
                        _startStopCharacteristic = fitnessCharacteristics.FirstOrDefault(x => x.Uuid.ToString() == HEG_Characteristic_fitness_ON_OFF);
                        _brightnessCharacteristic = fitnessCharacteristics.FirstOrDefault(x => x.Uuid.ToString() == HEG_Characteristic_fitness_brightness);
                        _valueHegMiniBleCharacteristic = fitnessCharacteristics.FirstOrDefault(x => x.Uuid.ToString() == HEG_MiniBLE_Characteristic_fitness_Notify);
                    }
                    else if (Type == SensorType.Arduino)
                    {
                        _valueHegArduino = fitnessCharacteristics.FirstOrDefault(x => x.Uuid.ToString() == HEG_Arduino_Characteristic_fitness_Notify);
                    }

                    _isConnectChecked = true;

                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Tears down only when State is exactly IsConnected and the link reports Connected;
        /// otherwise it returns false and leaves everything in place. On success it blocks the
        /// calling thread for 6 s before marking the sensor IsUsable, so callers should not run it
        /// on a UI thread.
        /// </summary>
        public bool disconnecting()
        {
            Auxiliary.logprint(1, "HegSensor.disconnecting 000");

            _isDisconnecting = true;
            if ((State == SensorState.IsConnected) && (_bluetoothLeDevice.ConnectionStatus == BluetoothConnectionStatus.Connected))
            {
                if (Type == SensorType.HegNeuro)
                {
                    // Stops the stream and watchdog before the GATT objects are disposed; the
                    // start/stop write is async and is not awaited here.
                    trystopMeasurement();
                }
                Auxiliary.logprint(1, "HegSensor.disconnecting 100");

                _isConnectChecked = false;

                if (_fitnessService != null) 
                    _fitnessService.Dispose();
                if (_deviceInformationService != null) 
                    _deviceInformationService.Dispose();
                if (_bluetoothLeDevice != null)
                    _bluetoothLeDevice.Dispose();

                // Each service in the full list is disposed with its session as well, beyond the
                // two kept in fields.
                foreach (GattDeviceService service in _service.Services)
                {
                    service?.Session?.Dispose();
                    service?.Dispose();
                }
                _service = null;
                Auxiliary.logprint(1, "HegSensor.disconnecting 200");
                System.Threading.Thread.Sleep(6 * 1000);
                Auxiliary.logprint(1, "HegSensor.disconnecting 201");
                _bluetoothLeDevice = null;
                State = SensorState.IsUsable;
                ErrorState = Error.NoError;
                _isDisconnecting = false;
                Auxiliary.logprint(1, "HegSensor.disconnecting 999 9");
                return true;
            }
            _isDisconnecting = false;
            Auxiliary.logprint(1, "HegSensor.disconnecting 999 1");
            return false;
        }

        /// <summary>
        /// Only sets the LED current; on Arduino the write is skipped because there is no
        /// brightness characteristic.
        /// </summary>
        public void prepareMeasurement(int ledValue)
        {
            setLedCurrent(ledValue);
        }

        /// <summary>
        /// Needs ConnectCheck first, since it writes to and subscribes on characteristics resolved
        /// there. Resetting _oldTimeMarker makes the first packet of a new run start a fresh marker
        /// sequence rather than being compared with the previous run.
        /// </summary>
        public void startMeasurement()
        {
            IsMeasurementRunning = true;
            _timerTimeOutError.Interval = 3000;
            // Paired with the removal in trystopMeasurement; calling start twice without a stop
            // would attach the handler twice.
            _timerTimeOutError.Elapsed += timerTimeOutErrorEvent;
            _timerTimeOutError.Start();
            _oldTimeMarker = -1;
            if (Type == SensorType.HegNeuro)
            {
                // Writing 2 to the start/stop characteristic starts streaming on HegNeuro; Arduino
                // needs no command and streams once notifications are enabled.
                writeStartStop(2);
            }
            setNotifyHegValueEventHandler();
        }
        
        /// <summary>
        /// Clears the running flag and detaches and stops the watchdog before writing 0 to the
        /// start/stop characteristic; notifications stay subscribed.
        /// </summary>
        public void trystopMeasurement()
        {
            IsMeasurementRunning = false;
            _timerTimeOutError.Elapsed -= timerTimeOutErrorEvent;
            _timerTimeOutError.Stop();
            writeStartStop(0);
        }

        public void setLedCurrent(int value)
        {
            LedCurrentValue = value;
            writeLedValue(value);
        }

        /// <summary>
        /// async void, so callers do not wait for the write. The value is cast to a byte, so only 0
        /// to 255 is carried unchanged: 300 is sent as 44.
        /// </summary>
        public async void writeLedValue(int value)
        {
            if (_brightnessCharacteristic == null) return; // Arduino sensors have no LED characteristic
            var writer = new DataWriter();
            writer.WriteByte((byte)value);
            await _brightnessCharacteristic.WriteValueAsync(writer.DetachBuffer());
        }

        public int getLedCurrent()
        {
            return (LedCurrentValue);
        }

        /// <summary>
        /// Requires _firmwareVersionCharacteristic, which ConnectCheck assigns. The bytes are
        /// decoded with the platform default encoding; after a readable attempt the
        /// device-information service is disposed, so a second call cannot read again.
        /// </summary>
        public async System.Threading.Tasks.Task<string> getVersion()
        {
            var charProperties = _firmwareVersionCharacteristic.CharacteristicProperties;

            if (charProperties.HasFlag(GattCharacteristicProperties.Read))
            {
                var result2 = await _firmwareVersionCharacteristic.ReadValueAsync();
                if (result2.Status == GattCommunicationStatus.Success)
                {
                    DataReader reader = DataReader.FromBuffer(result2.Value);
                    byte[] input = new byte[reader.UnconsumedBufferLength];
                    reader.ReadBytes(input);
                    FirmwareVersion = System.Text.Encoding.Default.GetString(input);
                }
                _deviceInformationService.Dispose();
            }
            return (FirmwareVersion);
        }

        /// <summary>
        /// Any exception, including a null characteristic on Arduino, is swallowed, and as async
        /// void the write finishes after the caller returns.
        /// </summary>
        private async void writeStartStop(int startStopValue)
        {
            try
            {
                var writer = new DataWriter();
                writer.WriteByte((byte)startStopValue);
                await _startStopCharacteristic.WriteValueAsync(writer.DetachBuffer());
            }
            catch
            {
            }
        }

        /// <summary>
        /// Writes the Client Characteristic Configuration descriptor to request notifications, then
        /// subscribes the packet handler only if that write succeeds. Runs as async void, so
        /// startMeasurement returns before notifications are active.
        /// </summary>
        public async void setNotifyHegValueEventHandler()
        {
            if (Type == SensorType.HegNeuro)
            {
                //set the notify enable bit to enable indication/notification
                GattCharacteristicProperties properties = _valueHegMiniBleCharacteristic.CharacteristicProperties;

                if (properties.HasFlag(GattCharacteristicProperties.Notify))
                {
                    if (
                        await
                            _valueHegMiniBleCharacteristic.WriteClientCharacteristicConfigurationDescriptorAsync(
                                GattClientCharacteristicConfigurationDescriptorValue.Notify) ==
                        GattCommunicationStatus.Success)
                    {
                        //register ValueChanged event handler here (once, also when started again)
                        _valueHegMiniBleCharacteristic.ValueChanged -= Characteristic_ValueChanged_HEG;
                        _valueHegMiniBleCharacteristic.ValueChanged += Characteristic_ValueChanged_HEG;

                    }
                }
            }
            else if (Type == SensorType.Arduino)
            {
                //set the notify enable bit to enable indication/notification
                GattCharacteristicProperties properties = _valueHegArduino.CharacteristicProperties;

                if (properties.HasFlag(GattCharacteristicProperties.Notify))
                {
                    if (await _valueHegArduino.WriteClientCharacteristicConfigurationDescriptorAsync(
                            GattClientCharacteristicConfigurationDescriptorValue.Notify) ==
                        GattCommunicationStatus.Success)
                    {
                        //register ValueChanged event handler here (once, also when started again)
                        _valueHegArduino.ValueChanged -= Characteristic_ValueChanged_HEG;
                        _valueHegArduino.ValueChanged += Characteristic_ValueChanged_HEG;

                    }
                }
            }
        }

        /// <summary>
        /// Runs on a timer thread when 3000 ms pass without a packet: it stops the timer so it
        /// fires once, then flags NoNewData and clears IsMeasurementRunning.
        /// </summary>
        private void timerTimeOutErrorEvent(object sender, ElapsedEventArgs e)
        {
            _timerTimeOutError.Stop();

            ErrorState = Error.NoNewData;
            IsMeasurementRunning = false;
            throw new Exception("HEG TimeOutError");
        }

        /// <summary>
        /// Decodes one battery byte from a notification, the same way getBatteryValue decodes a
        /// read.
        /// </summary>
        public void Characteristic_ValueChanged_Battery(GattCharacteristic sender, GattValueChangedEventArgs args)
        {
            DataReader reader = DataReader.FromBuffer(args.CharacteristicValue);
            BatteryState = Convert.ToDouble(reader.ReadByte());
        }

        /// <summary>
        /// Runs on a Bluetooth callback thread for each packet. It restarts the watchdog, decodes
        /// the packet, and for HegNeuro drops repeats and interpolates over skipped time markers
        /// before appending the sample.
        /// </summary>
        public void Characteristic_ValueChanged_HEG(GattCharacteristic sender,
            GattValueChangedEventArgs args)
        {
            DataReader reader = DataReader.FromBuffer(args.CharacteristicValue);
            _bytesHegValue = new byte[args.CharacteristicValue.Length];
            reader.ReadBytes(_bytesHegValue);

            _timerTimeOutError.Stop();
            _timerTimeOutError.Start();
            // Bytes are reversed only when the reader reports little-endian order; otherwise they
            // go to the decoder in received order.
            if (reader.ByteOrder == ByteOrder.LittleEndian)
            {
                Array.Reverse(_bytesHegValue);
            }
            HegSample curSample = convertBytesToHegSample(_bytesHegValue);

            if (IsMiniBle)
            {
                if (_oldTimeMarker != -1)
                {
                    // A marker equal to the last one is a repeat. Since a stored 255 becomes 0, a
                    // new 255 after a stored 0 is treated the same way.
                    if ((_oldTimeMarker == curSample._timeMarker) || ((_oldTimeMarker == 0) && (curSample._timeMarker == 255)))
                    {
                        // skip it, it is a redundant sample
                        return;
                    }
                }
                if (_oldTimeMarker != -1)
                {
                    // A gap is filled only when there is a buffered sample to interpolate from; if
                    // the consumer has just drained the buffer, the missing markers are skipped
                    // without fill.
                    if (_oldTimeMarker != curSample._timeMarker - 1 && _hegSamples.Count > 0) 
                    { 
                        //over wrap
                        int numberdMissedSamples = 0;
                        // Markers wrap after 255. For example, old 250 and new 3 give 3 - 250 +
                        // 255 = 8 missing markers: 251 to 255, then 0, 1 and 2. Old 10 and new 14
                        // give 14 - 10 - 1 = 3 missing: 11, 12 and 13.
                        if ((curSample._timeMarker - _oldTimeMarker) < 0)
                        {
                            numberdMissedSamples = curSample._timeMarker - _oldTimeMarker + 255;
                        }
                        else
                        {
                            numberdMissedSamples = curSample._timeMarker - _oldTimeMarker - 1;
                        }

                        float newampratio = curSample._ratio;
                        float newred = curSample._redValue;
                        float newinfra = curSample._infraRedValue;
                        float oldampratio = _hegSamples[_hegSamples.Count - 1]._ratio;
                        float oldred = _hegSamples[_hegSamples.Count - 1]._redValue;
                        float oldinfra = _hegSamples[_hegSamples.Count - 1]._infraRedValue;
                        // Linear steps over missed + 1 intervals: with old red 100, new red 140
                        // and 3 missed, the step is 40 / 4 = 10, giving 110, 120 and 130.
                        float deltaampratio = (newampratio - oldampratio) / (numberdMissedSamples + 1);
                        float deltared = (newred - oldred) / (numberdMissedSamples + 1);
                        float deltainfra = (newinfra - oldinfra) / (numberdMissedSamples + 1);

                        for (int i = 1; i <= numberdMissedSamples ; ++i)
                        {
                            HegSample exampleSample;
                            // Markers past 255 wrap by subtracting 256, so 250 + 6 = 256 becomes
                            // 0.
                            if (_oldTimeMarker +  i <= 255)
                            {
                                exampleSample = new HegSample(_oldTimeMarker + i, (oldred+ deltared*i), (oldinfra + deltainfra * i), (oldampratio + deltaampratio * i));
                            }
                            else
                            {
                                exampleSample = new HegSample(_oldTimeMarker + i - 256, (oldred + deltared * i), (oldinfra + deltainfra * i), (oldampratio + deltaampratio * i));
                            }

                            lock (_hegSampleLock)
                            {
                                _hegSamples.Add(exampleSample);
                            }

                        }
                        Auxiliary.WriteLine(1, $" old marker={_oldTimeMarker} new marker={curSample._timeMarker} ");
                    }
                }
                _oldTimeMarker = curSample._timeMarker;
                // 255 is stored as 0 so the next packet, marker 0, is recognised as a repeat of
                // it.
                if (_oldTimeMarker == 255) _oldTimeMarker = 0;
              }

            lock (_hegSampleLock)
            {
                _hegSamples.Add(curSample);
            }
        }

        internal int getNbReceivedPointsInBuffer()
        {
            lock (_hegSampleLock)
            {
                return _hegSamples.Count;
            }
        }

        /// <summary>
        /// Returns a copy and empties the shared list in one locked step, so each sample is handed
        /// out exactly once; the next gap fill then has no previous sample to start from.
        /// </summary>
        public List<HegSample> getReceivedPointsBuffer()
        {
            List<HegSample> result = new List<HegSample>();            
            lock (_hegSampleLock)
            {
                result.AddRange(_hegSamples);
                _hegSamples.Clear();
            }
            return result;
        }

        /// <summary>
        /// Decodes from _bytesHegValue, the array just filled by the notification handler, and
        /// copies it into an 8-byte buffer, so packets longer than 8 bytes cannot be copied.
        /// BitConverter reads in host byte order, little-endian on usual Windows hardware.
        /// </summary>
        private HegSample convertBytesToHegSample(byte[] bytesHegValue)
        {
            HegSample result = null;
            byte[] tempBytes = new byte[8];
            
            _bytesHegValue.CopyTo(tempBytes,0);
            if (Type == SensorType.Arduino)
            {
                // Arduino layout: bytes 0 and 1 form red, moved bytes 2 and 3 form infrared. With
                // bytes 0x10 and 0x02, red is 0x0210 = 528, times 0.85 = 448.8; infrared 400
                // becomes 400 * 1.25 + 500 = 1000.
                tempBytes[4] = _bytesHegValue[2];
                tempBytes[5] = _bytesHegValue[3];
                tempBytes[2] = 0;
                tempBytes[3] = 0;
                float redValue = ((float)BitConverter.ToInt32(tempBytes, 0)) * 0.85f;
                float infraRedValue = ((float)BitConverter.ToInt32(tempBytes, 4)) * 1.25f + 500.0f;

                // Ratio is red over infrared times 200: 448.8 / 1000 * 200 = 89.76; an infrared
                // value of 0 yields infinity or NaN rather than an exception.
                float ratio = redValue / infraRedValue * 200.0f;

                result = new HegSample(redValue, infraRedValue, ratio);
            }
            else if (Type == SensorType.HegNeuro)
            {
                // HegNeuro layout: byte 0 is the time marker, bytes 1 to 3 form a 24-bit red value
                // with the top byte zeroed, and infrared comes from bytes 4 to 7 as copied from
                // the packet.
                byte timeMarker = _bytesHegValue[0];
                tempBytes[0] = _bytesHegValue[1];
                tempBytes[1] = _bytesHegValue[2];
                tempBytes[2] = _bytesHegValue[3];
                tempBytes[3] = 0;

                float redValue = ((float)BitConverter.ToInt32(tempBytes, 0));
                float infraRedValue = ((float)BitConverter.ToInt32(tempBytes, 4));

                float ratio = redValue / infraRedValue * 200.0f;

                result = new HegSample(timeMarker, redValue, infraRedValue, ratio);
            }
            return result;
        }
    }
}
