// The one Bluetooth LE HEG sensor of this stand-in (a HegNeuro-type head sensor), in place of
// real hardware. It carries the GATT services the HEG tab looks for and, while switched on with
// notifications enabled, sends a red/infrared sample 64 times a second from a steady generator.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Text;
using System.Threading;
using Windows.Devices.Bluetooth.GenericAttributeProfile;

namespace Windows.Devices.Bluetooth
{
    internal class StandInHegSensor
    {
        internal class ServiceInfo
        {
            internal Guid Uuid;
            internal Dictionary<Guid, GattCharacteristicProperties> Characteristics;
        }

        /// <summary> A 16-bit Bluetooth SIG id in the Bluetooth base UUID. </summary>
        private static Guid uuid16(ushort id)
        {
            return new Guid(id, 0x0000, 0x1000, 0x80, 0x00, 0x00, 0x80, 0x5f, 0x9b, 0x34, 0xfb);
        }

        internal static readonly Guid ValueCharacteristic = uuid16(0x1825);
        internal static readonly Guid LedCharacteristic = uuid16(0x1823);
        internal static readonly Guid OnOffCharacteristic = uuid16(0x1824);
        internal static readonly Guid BatteryCharacteristic = uuid16(0x2A19);
        internal static readonly Guid FirmwareCharacteristic = uuid16(0x2A26);

        internal static readonly ServiceInfo[] Services =
        {
            new ServiceInfo
            {
                Uuid = uuid16(0x1827),
                Characteristics = new Dictionary<Guid, GattCharacteristicProperties>
                {
                    { ValueCharacteristic, GattCharacteristicProperties.Notify },
                    { LedCharacteristic, GattCharacteristicProperties.Read | GattCharacteristicProperties.Write },
                    { OnOffCharacteristic, GattCharacteristicProperties.Write },
                }
            },
            new ServiceInfo
            {
                Uuid = uuid16(0x180F),
                Characteristics = new Dictionary<Guid, GattCharacteristicProperties> { { BatteryCharacteristic, GattCharacteristicProperties.Read } }
            },
            new ServiceInfo
            {
                Uuid = uuid16(0x180A),
                Characteristics = new Dictionary<Guid, GattCharacteristicProperties> { { FirmwareCharacteristic, GattCharacteristicProperties.Read } }
            },
        };

        internal static readonly StandInHegSensor Instance = new StandInHegSensor();

        internal const double SampleFrequency = 64.0;

        internal string Name { get { return "HEG neuro stand-in"; } }
        internal string Id { get { return "BluetoothLE#BluetoothLE00:00:00:00:00:00-48:45:47:00:00:01"; } }
        internal bool IsPaired { get { return false; } }

        private readonly object _lock = new object();
        private readonly DateTime _poweredOn = DateTime.UtcNow;
        private readonly List<GattCharacteristic> _subscribers = new List<GattCharacteristic>();
        private byte _ledBrightness = 4;
        private Timer _timer;
        private Stopwatch _clock;
        private long _nbSentSamples;

        /// <summary> Battery level in percent: full at start, 1 % less every 6 minutes. </summary>
        private byte BatteryLevel
        {
            get { return (byte)Math.Max(0, 100 - (int)(DateTime.UtcNow - _poweredOn).TotalMinutes / 6); }
        }

        internal byte[] read(Guid characteristic)
        {
            if (characteristic == BatteryCharacteristic)
                return new byte[] { BatteryLevel };
            if (characteristic == FirmwareCharacteristic)
                return Encoding.ASCII.GetBytes("1.0 stand-in");
            lock (_lock)
            {
                return new byte[] { _ledBrightness };
            }
        }

        /// <summary> LED: brightness byte; on/off: 2 starts the stream, 0 stops it. </summary>
        internal void write(Guid characteristic, byte[] value)
        {
            if (value.Length == 0)
                return;
            lock (_lock)
            {
                if (characteristic == LedCharacteristic)
                {
                    _ledBrightness = value[0];
                }
                else if (characteristic == OnOffCharacteristic)
                {
                    if (value[0] == 2 && _timer == null)
                    {
                        _nbSentSamples = 0;
                        _clock = Stopwatch.StartNew();
                        _timer = new Timer(sendDueSamples, null, 0, 10);
                    }
                    else if (value[0] == 0 && _timer != null)
                    {
                        _timer.Dispose();
                        _timer = null;
                    }
                }
            }
        }

        internal void setNotify(GattCharacteristic characteristic, bool isOn)
        {
            lock (_lock)
            {
                _subscribers.Remove(characteristic);
                if (isOn)
                    _subscribers.Add(characteristic);
            }
        }

        /// <summary>
        /// Sends every sample due by the clock since the start, so the rate stays 64 Hz on
        /// average whatever the timer's resolution.
        /// </summary>
        private void sendDueSamples(object state)
        {
            List<byte[]> samples = new List<byte[]>();
            GattCharacteristic[] subscribers;
            lock (_lock)
            {
                if (_timer == null)
                    return;
                long nbDue = (long)(_clock.Elapsed.TotalSeconds * SampleFrequency);
                for (; _nbSentSamples < nbDue; _nbSentSamples++)
                    samples.Add(createSample(_nbSentSamples));
                subscribers = _subscribers.ToArray();
            }
            foreach (byte[] sample in samples)
                foreach (GattCharacteristic characteristic in subscribers)
                    characteristic.notify(sample);
        }

        /// <summary>
        /// One notification: byte 0 time marker (1..255, then 1 again), bytes 1-3 red (24 bit),
        /// bytes 4-7 infrared (32 bit), both least significant byte first. The light received
        /// grows with the LED brightness; red swings by 2 % around infrared in 10 s, so the
        /// ratio red/infrared*200 swings between 196 and 204.
        /// </summary>
        internal byte[] createSample(long ixSample)
        {
            int infraRed = 20000 * Math.Max((int)_ledBrightness, 1);
            int red = (int)(infraRed * (1.0 + 0.02 * Math.Sin(2 * Math.PI * ixSample / (10 * SampleFrequency))));
            byte[] result = new byte[8];
            result[0] = (byte)(ixSample % 255 + 1);
            result[1] = (byte)red;
            result[2] = (byte)(red >> 8);
            result[3] = (byte)(red >> 16);
            BitConverter.GetBytes(infraRed).CopyTo(result, 4);
            return result;
        }
    }
}
